/*
 * Declares managed views of COM interfaces for documents, MIME entities, streams, rich-text
 * navigation and sessions, plus three enums whose numeric values must match what the COM side
 * sends and expects. Each interface is ComImport with a fixed Guid, so the runtime forwards every
 * call to the underlying COM object instead of a managed body, as the InternalCall marks also
 * state. Session members hand out databases, streams and exporters; a document yields items and
 * MIME entities, and a MIME entity takes its content from a stream and reports its encoding as a
 * MIME_ENCODING value. Strings cross as BSTRs, object and dynamic results as VARIANTs, and other
 * COM objects as interface pointers.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.CSharp;

namespace Domino
{
	/// <summary>
	/// With no InterfaceType attribute the interface is treated as dual, so declaration order fixes
	/// the vtable slot each early-bound call uses and each DispId fixes the member for late-bound
	/// calls; reordering members or editing a DispId routes calls to a different COM member. The
	/// Guid is the IID requested through QueryInterface when a COM object is cast to this type, so
	/// the cast fails if the object does not support it. DefaultMember and DispId 0 both point at
	/// UniversalID.
	/// </summary>
	[ComImport, Guid("29131567-2EED-1069-BF5D-00DD011186B7"), DefaultMember("UniversalID")]
	public interface IDocument
	{
		/// <summary>
		/// Created arrives as a VARIANT typed dynamic, so members used on the result are bound at
		/// run time by the C# runtime binder, and a wrong member name fails only when that line
		/// executes.
		/// </summary>
		[DispId(1610743810)]
		dynamic Created { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743810)][return: MarshalAs(UnmanagedType.Struct)] get; }

		[DispId(1610743820)]
		bool IsDeleted { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743820)]get; }

		/// <summary>
		/// Items and LastAccessed come back as plain object VARIANTs, so callers must cast or
		/// inspect the result themselves.
		/// </summary>
		[DispId(1610743827)]
		object Items { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743827)][return: MarshalAs(UnmanagedType.Struct)] get; }

		[DispId(1610743829)]
		object LastAccessed { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743829)][return: MarshalAs(UnmanagedType.Struct)]get; }

		[DispId(1610743830)]
		dynamic LastModified
		{
			[DispId(1610743830), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)]
			get;
		}

		[DispId(1610743832)]
		string NoteID { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743832)][return: MarshalAs(UnmanagedType.BStr)]get; }
		[DispId(1610743834)]
		NotesDatabase ParentDatabase { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743834)][return: MarshalAs(UnmanagedType.Interface)]get; }

		[DispId(1610743836)]
		NotesView ParentView { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743836)][return: MarshalAs(UnmanagedType.Interface)]get; }

		[DispId(1610743844)]
		int Size { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743844)]get; }

		[DispId(0)]
		string UniversalID { [DispId(0)][return: MarshalAs(UnmanagedType.BStr)][MethodImpl(MethodImplOptions.InternalCall)]get; [DispId(0)][MethodImpl(MethodImplOptions.InternalCall)][param: In][param: MarshalAs(UnmanagedType.BStr)]set; }

		[DispId(1610743852)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		NotesDocument CopyToDatabase([In][MarshalAs(UnmanagedType.Interface)] NotesDatabase pIDb);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743856)]
		[return: MarshalAs(UnmanagedType.Interface)]
		NotesEmbeddedObject GetAttachment([In][MarshalAs(UnmanagedType.BStr)] string pFilename);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[DispId(1610743857)]
		NotesItem GetFirstItem([In][MarshalAs(UnmanagedType.BStr)] string pName);
		/// <summary>
		/// GetItemValue also returns a dynamic VARIANT; its shape depends on the item, and any
		/// member access on it is resolved at run time.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743858)]
		[return: MarshalAs(UnmanagedType.Struct)]
		dynamic GetItemValue([In][MarshalAs(UnmanagedType.BStr)] string pName);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1610743859)]
		Boolean HasItem([In][MarshalAs(UnmanagedType.BStr)] string pName);
		[DispId(1610743862)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		Boolean Remove([In]bool bForce);

		[DispId(1610743864)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RemoveItem([In][MarshalAs(UnmanagedType.BStr)] string pName);
		/// <summary>
		/// Only bMarkread is optional and becomes false when omitted; bForce and bMakeresponse must
		/// always be passed.
		/// </summary>
		[DispId(1610743867)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		Boolean Save([In]bool bForce, [In]bool bMakeresponse, [In]bool bMarkread = false);


		/// <summary>
		/// When no name is given, both MIME calls use the item named "Body"; pass a name to reach
		/// another item.
		/// </summary>
		[DispId(1610743871)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		NotesMIMEEntity CreateMIMEEntity([In][MarshalAs(UnmanagedType.BStr)] string pName = "Body");
		[DispId(1610743872)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		NotesMIMEEntity GetMIMEEntity([In][MarshalAs(UnmanagedType.BStr)] string pName = "Body");
		[DispId(1610743877)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		Boolean RemovePermanently([In]bool bForce);

		[DispId(1610743882)]
		bool IsEncrypted { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743882)]get; }

	}

	/// <summary>
	/// GetFirstChildEntity and GetNextSibling each return another NotesMIMEEntity, so a caller
	/// walks a MIME tree by taking the first child and then following siblings.
	/// </summary>
	[ComImport, Guid("2913157E-2EED-1069-BF5D-00DD011186B7")]
	public interface IMIMEEntity
	{
		[DispId(1610743809)]
		string ContentType  { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743809)][return: MarshalAs(UnmanagedType.BStr)] get; }

		[DispId(1610743810)]
		string ContentAsText { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743810)][return: MarshalAs(UnmanagedType.BStr)] get; }


        [DispId(1610743811)]
        string Headers { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743811)][return: MarshalAs(UnmanagedType.BStr)] get; }

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743813)][return: MarshalAs(UnmanagedType.Interface)]
		NotesMIMEEntity GetFirstChildEntity();

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743814)][return: MarshalAs(UnmanagedType.Interface)]
		NotesMIMEEntity GetNextSibling();

		[DispId(1610743816)]
		string BoundaryStart { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743816)][return: MarshalAs(UnmanagedType.BStr)] get; }

		[DispId(1610743817)]
		string BoundaryEnd { [MethodImpl(MethodImplOptions.InternalCall), DispId(1610743817)][return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// The integer from COM is read directly as MIME_ENCODING, so a value outside 1725 to 1731
		/// still arrives but matches no named member.
		/// </summary>
		[DispId(1610743819)]
		MIME_ENCODING Encoding { [MethodImpl(MethodImplOptions.InternalCall)][DispId(1610743819)]get; }

		[DispId(1610743821)]
		string Preamble
		{
			[DispId(1610743821)]
			[return: MarshalAs(UnmanagedType.BStr)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1610743821)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743826)]
		void DecodeContent();

		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743827)]
		void EncodeContent([In]MIME_ENCODING lEnc);

		/// <summary>
		/// Header filters are passed by reference as a VARIANT and are optional; bInclusive
		/// defaults to false when omitted.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743835)][return: MarshalAs(UnmanagedType.BStr)]
		string GetSomeHeaders([In][Optional][DefaultParameterValue("")][MarshalAs(UnmanagedType.Struct)] ref object pHeaderFilters, [In] bool bInclusive = false);

		/// <summary>
		/// The stream argument has the type that ISession.CreateStream returns and
		/// INotesStream.WriteText fills, and the encoding is passed as its raw MIME_ENCODING
		/// number.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743838)]
		void SetContentFromText([In][MarshalAs(UnmanagedType.Interface)] NotesStream pINotesStream, [In][MarshalAs(UnmanagedType.BStr)] string pContentType, [In] MIME_ENCODING lEnc);
	}
	[ComImport, Guid("29131580-2EED-1069-BF5D-00DD011186B7")]
	public interface INotesStream
	{


		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743815)]
		void Close();

		/// <summary>
		/// The line-ending argument defaults to EOL_TYPE.EOL_NONE when omitted; the int result is
		/// returned as the COM side gives it.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743821)]
		int WriteText([In][MarshalAs(UnmanagedType.BStr)] string pText, [In] EOL_TYPE lEOL = EOL_TYPE.EOL_NONE);

	}
	[ComImport, Guid("29131584-2EED-1069-BF5D-00DD011186B7")]
	public interface IRichTextNavigator
	{
		[DispId(1610743809), MethodImpl(MethodImplOptions.InternalCall)]
		bool FindFirstElement([In] RT_ELEM lType);

		[DispId(1610743815), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)]
		object GetFirstElement([In] RT_ELEM lType);


		/// <summary>
		/// When the caller omits the type, 65535 cast to RT_ELEM is sent, a number that matches
		/// none of the declared members, together with an occurrence of 0.
		/// </summary>
		[DispId(1610743816), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Struct)]
		object GetNextElement([In] RT_ELEM lType = (RT_ELEM)65535, [In] int lOccurrence = 0);
	}
	/// <summary>
	/// As with IDocument, DefaultMember and DispId 0 both name the same property, here UserName.
	/// </summary>
	[ComImport, Guid("29131578-2EED-1069-BF5D-00DD011186B7"), DefaultMember("UserName")]
	public interface ISession
	{
		/// <summary>
		/// ConvertMime can be read and written; the setter sends the new bool straight to the COM
		/// object.
		/// </summary>
		[DispId(1610743816)]
		bool ConvertMime
		{
			[DispId(1610743816), MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1610743816), MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(1610743821)]
		int NotesBuildVersion { [DispId(1610743821)][MethodImpl(MethodImplOptions.InternalCall)]get; }
		[DispId(0)]
		string UserName
		{
			[DispId(0)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(1610743832), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
		NotesDateTime CreateDateTime([In][MarshalAs(UnmanagedType.BStr)] string pDate);

		/// <summary>
		/// bCreateonfail becomes true when the caller leaves it out, so pass false explicitly to
		/// get the other behaviour.
		/// </summary>
		[DispId(1610743841), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
		NotesDatabase GetDatabase([In][MarshalAs(UnmanagedType.BStr)] string pServer, [In][MarshalAs(UnmanagedType.BStr)] string pFile, [In] bool bCreateonfail = true);

		[DispId(1610743842), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
		NotesDbDirectory GetDbDirectory([In][MarshalAs(UnmanagedType.BStr)] string pServer);


		/// <summary>
		/// The password is passed as a BSTR and may be omitted, in which case the declared default
		/// is sent.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1610743845)]
		void Initialize([In][MarshalAs(UnmanagedType.BStr)] string pPassword = "");

		[DispId(1610743848)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void UpdateProcessedDoc([In][MarshalAs(UnmanagedType.Interface)] NotesDocument pIDoc);


		/// <summary>
		/// CreateStream supplies the NotesStream objects that IMIMEEntity.SetContentFromText
		/// accepts.
		/// </summary>
		[DispId(1610743852)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		NotesStream CreateStream();

		[DispId(1610743855)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		NotesDXLExporter CreateDXLExporter();

	}
    /// <summary>
    /// Mixes hex and decimal values, but all of them are distinct, so each value converts back to
    /// exactly one name; default(IT_TYPE) is 0, which reads as UNKNOWN.
    /// </summary>
    public enum IT_TYPE
    {
        ERRORITEM = 0x0100,
        UNAVAILABLE = 0x0200,
        TEXT = 0x0500,
        NUMBERS = 0x0300,
        DATETIMES = 0x0400,
        NAMES = 0x0432,
        READERS = 0x0433,
        AUTHORS = 0x0434,
        RICHTEXT = 1,
        USERID = 0x0700,
        FORMULA = 0x0600,
        COLLATION = 2,
        NOTEREFS = 4,
        NOTELINKS = 7,
        ATTACHMENT = 0x043C,
        OTHEROBJECT = 0x043D,
        UNKNOWN = 0,
        ICON = 6,
        SIGNATURE = 8,
        USERDATA = 14,
        EMBEDDEDOBJECT = 0x0442,
        QUERYCD = 15,
        ACTIONCD = 16,
        ASSISTANTINFO = 17,
        VIEWMAPDATA = 18,
        VIEWMAPLAYOUT = 19,
        LSOBJECT = 20,
        HTML = 21,
        MIME_PART = 25,
        RFC822TEXT = 0x0502
    }
    /// <summary>
    /// The seven members are consecutive, from 0x06bd (1725) to 0x06c3 (1731);
    /// default(MIME_ENCODING) is 0 and matches no member.
    /// </summary>
    public enum MIME_ENCODING
    {
        ENC_NONE = 0x06bd,
        ENC_QUOTED_PRINTABLE = 0x06be,
        ENC_BASE64 = 0x06bf,
        ENC_IDENTITY_7BIT = 0x06c0,
        ENC_IDENTITY_8BIT = 0x06c1,
        ENC_IDENTITY_BINARY = 0x06c2,
        ENC_EXTENSION = 0x06c3
    }
    /// <summary>
    /// The values run 1 and then 3 through 11, so 2 has no name, and default(RT_ELEM), which is 0,
    /// matches no member either.
    /// </summary>
    public enum RT_ELEM
    {
        RTELEM_TYPE_TABLE = 1,
        RTELEM_TYPE_TEXTRUN = 3,
        RTELEM_TYPE_TEXTPARAGRAPH = 4,
        RTELEM_TYPE_DOCLINK = 5,
        RTELEM_TYPE_SECTION = 6,
        RTELEM_TYPE_TABLECELL = 7,
        RTELEM_TYPE_FILEATTACHMENT = 8,
        RTELEM_TYPE_OLE = 9,
        RTELEM_TYPE_TEXTPOSITION = 10,
        RTELEM_TYPE_TEXTSTRING = 11
    }
}
