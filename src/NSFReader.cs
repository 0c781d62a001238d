/*
 * Part of a reader for Notes databases: it binds native entry points in nnotes.dll for opening
 * databases and notes, decrypting, converting to MIME and working with unread tables, and holds
 * the state the reader's other parts share. The constructors only record the source path, output
 * folder, reader id and demo flag, so native handles start at zero and Domino objects start null.
 * Native handles are passed as UIntPtr, and most of these calls return a ushort result. The two
 * protected helpers read item values from a Domino NotesDocument and fall back to a default
 * instead of returning null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TORTEZA.SysMessagingItems;
using System.Runtime.InteropServices;
using System.Text;
using TORTEZA.MailExaminerCommon;
using TORTEZA.ICSWriter;
using TORTEZA.Reader;
using TORTEZA.MessagingHelper;
using Domino;



namespace TORTEZA.NSFReader
{
	public partial class NSFReader
	{
		/// <summary>
		/// The native side writes the opened database handle back through phDB.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFDbOpen([MarshalAs(UnmanagedType.LPStr)] string path, ref UIntPtr phDB);

		/// <summary>
		/// The joined path is written into sbPathName, so the StringBuilder needs enough capacity
		/// before the call.
		/// </summary>
		[DllImport("nnotes.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern ushort OSPathNetConstruct(UIntPtr PortName, [MarshalAs(UnmanagedType.LPStr)] string ServerName, [MarshalAs(UnmanagedType.LPStr)] string FileName, StringBuilder sbPathName);

		/// <summary>
		/// The opened note handle comes back through rethNote.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFNoteOpenExt(UIntPtr hDb, uint NoteID, uint flags, ref UIntPtr rethNote);

		/// <summary>
		/// name_len is passed separately from item_name.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFItemDelete(UIntPtr note_handle, [MarshalAs(UnmanagedType.LPStr)] string item_name, ushort name_len);

		//Check If note is Signed or Sealed
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern bool NSFNoteIsSignedOrSealed(UIntPtr note_handle, ref bool signed_flag_ptr, ref bool sealed_flag_ptr);

		/// <summary>
		/// The key for the note's attachments is returned through retKeyForAttachments.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFNoteDecrypt(UIntPtr hNote, ushort DecryptFlags, ref UIntPtr retKeyForAttachments);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern bool NSFNoteHasMIMEPart(UIntPtr hNote);

		/// <summary>
		/// The handle returned here is what MIMEConvertCDParts and MMSetMessageContentEncoding
		/// take, and it is released with MMDestroyConvControls.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort MMCreateConvControls(ref UIntPtr phCC);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern void MMSetMessageContentEncoding(UIntPtr phCC, ushort wMessageContentEncoding);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern void NSFNoteGetInfo(UIntPtr note_handle, ushort note_member, ref ushort value_ptr);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort MIMEConvertCDParts(UIntPtr note_handle, bool bCanonical, bool bIsMIME, UIntPtr phCC);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFNoteUpdate(UIntPtr hNote, ushort wUpdateFlags);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort MMDestroyConvControls(UIntPtr phCC);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFNoteClose(UIntPtr note_handle);

		/// <summary>
		/// OutString is passed by reference and OutputLen gives the room available in it.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort OSTranslate(ushort TranslateMode, [MarshalAs(UnmanagedType.LPStr)] string InString, ushort InputLen, [MarshalAs(UnmanagedType.LPStr)] ref StringBuilder OutString, ushort OutputLen);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFDbClose(UIntPtr hDb);

		/// <summary>
		/// This is the only binding declared Cdecl; the caller's StringBuilder must already have
		/// room for the user name.
		/// </summary>
		[DllImport("nnotes.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public static extern ushort SECKFMGetUserName(System.Text.StringBuilder user_name);

		/// <summary>
		/// The unread table handle comes back through rethUnreadList. IDScan, IDIsPresent and
		/// NSFDbUpdateUnread read or apply it, and IDDestroyTable releases it.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFDbGetUnreadNoteTable(UIntPtr db_handle, [MarshalAs(UnmanagedType.LPStr)] string user_name, ushort UserNameLength, bool fCreateIfNotAvailable, ref UIntPtr rethUnreadList);

		/// <summary>
		/// When fFirst is true the scan starts from the beginning; the found id is written to retID
		/// and the bool result reports whether one was found.
		/// </summary>
		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern bool IDScan(UIntPtr hTable, bool fFirst, ref uint retID);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort NSFDbUpdateUnread(UIntPtr db_handle, UIntPtr rethUnreadList);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern ushort IDDestroyTable(UIntPtr rethUnreadList);

		[DllImport("nnotes.dll", CharSet = CharSet.Ansi)]
		public static extern bool IDIsPresent(UIntPtr rethUnreadList, uint note_id);

		[DllImport("nnotes.dll")]
		public static extern ushort OSMemFree(UIntPtr h);

		/// <summary>
		/// These handles stay zero until a database or unread table is opened, so zero means
		/// nothing is held.
		/// </summary>
		UIntPtr m_dbHandle = UIntPtr.Zero;
		UIntPtr m_dbTempHandle = UIntPtr.Zero;
		UIntPtr m_thUnreadList = UIntPtr.Zero;
		public event NSFCalendarFound eCalendarFound;
		public event NSFContactFound eContactFound;
		public event NSFDistListFound eDistListFound;
		public event NSFTaskFound eTaskFound;
		public event NSFEmailFound eEmailFound;
		public event NSFJournalFound eJournalFound;
		public event GetPercent eGetPercent;
		public event AttachmentFound OnAttachmentFound;
		public event FolderCompletion OnFolderCompletion;
		public event FolderFound e_FolderFound;

		/// <summary>
		/// Static, so one logger is shared by every instance; readDates uses it and fails if it has
		/// not been set.
		/// </summary>
		public static Logger.ExceptionLogger m_objLogFile;
		public string CLASS_NAME = "NsfReader Class -> ";
		/// <summary>
		/// Static, so all readers share one Notes session.
		/// </summary>
		public static Domino.NotesSession m_lotusNotesSession;
		public Domino.NotesDatabase m_objNotesDB = null;
		public Domino.NotesDatabase m_objTempNotesDB = null;
		private Hashtable m_objHashTimeZone = new Hashtable();
		private ArrayList m_objListOfAppt = new ArrayList();
		private ArrayList m_objListOfToDoUNID = new ArrayList();
		private Random m_objRandom = new System.Random();
		public string m_strNSFName = string.Empty;
		public string m_strTempNSFName = string.Empty;
		private string m_domainName = string.Empty;
		private string m_strEmlFolder = string.Empty;
		private int m_siAttachCnt = 0;
		internal int m_intTotalItemCount;
		internal int m_CurrentItemCount;
		/// <summary>
		/// Volatile so a stop request set from another thread is seen by a running scan.
		/// </summary>
		public volatile bool m_bStopFlag = false;
		public bool m_bIsScanCompleted = true;
		public bool m_blIsAddCSV = false;
		private bool m_IsDemoVersion = false;
		public string m_strAttachmentPath = null;
		/// <summary>
		/// Keys and values are both strings.
		/// </summary>
		public Dictionary<string, string> _dictionary_DupeNoteIds = new Dictionary<string, string>();
		private string m_ReaderID = string.Empty;
		public string m_MailBoxName = null;
		public string m_NewEmlPath = null;
		private bool m_ISDominoServer = false;
		private string m_strDominoServerName = "";
		private string m_strDominoClientPassword = "";
		private System.Collections.ArrayList m_objListOfDupCont = new System.Collections.ArrayList();

		public CheckLDAP.SetSMTPFormat m_objSetSMTPFormat = null;

		private Mode m_objMode;
		private int m_folderCount;
		private MailManipulator _objMailmanipulator;
		private Dictionary<string, FolderID> m_FolderDict = new Dictionary<string, FolderID>();
		private Dictionary<string, MailItem> m_FolderObjDict = null;

		public string MailSenderName = string.Empty;
		public string OnBehalfOfSenderName = string.Empty;
		/// <summary>
		/// Leaves the source path, output folder and reader id empty.
		/// </summary>
		public NSFReader()
		{
		}

		/// <summary>
		/// The Guid is stored as its string form.
		/// </summary>
		public NSFReader(string p_strSourcePath, string p_strEmlFolder, Guid p_ReaderId)
		{
			m_strNSFName = p_strSourcePath;
			m_strEmlFolder = p_strEmlFolder;
			m_ReaderID = p_ReaderId.ToString();
		}
		public NSFReader(string p_strSourcePath, string p_strEmlFolder, Guid p_ReaderId, bool p_IsDemoVersion)
		{
			m_strNSFName = p_strSourcePath;
			m_strEmlFolder = p_strEmlFolder;
			m_IsDemoVersion = p_IsDemoVersion;
			m_ReaderID = p_ReaderId.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected string readAttribute(NotesDocument NoteDocument, string key)
		{
			// A null from ReadAttribute becomes an empty string, so callers never receive null.
			return ReadAttribute(NoteDocument, key) ?? string.Empty;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected DateTime readDates(NotesDocument NoteDocument, string key)
		{
			// DateTime.MinValue is the result when the item is missing or empty, when its first
			// value is not a DateTime, or when reading throws.
			DateTime result = DateTime.MinValue;
			try
			{
				// Only the first element is used; for example, a two-date item yields its first
				// date.
				object[] values = NoteDocument.GetItemValue(key) as object[];
				if (values != null && values.Length != 0 && values[0] is DateTime)
					result = (DateTime)values[0];
			}
			catch (Exception ex)
			{
				// The exception is logged with the item key and swallowed, so the method still
				// returns the default.
				m_objLogFile.LogError(CLASS_NAME, "readDates() " + key, ex);
			}
			return result;
		}
	}
}
