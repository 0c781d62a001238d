/*
 * Sets up and tears down access to a Notes mailbox through both the Domino COM objects and the
 * Notes C API, and collects its folder names. A constructor stores the source path, output folder,
 * reader id and connection options. LoadDominoAssembly then creates one shared NotesSession, and
 * initialiseNotesDB (or initialiseTempNotesDB) opens the same database twice: as a COM
 * NotesDatabase and as a C API handle. getFolders and GetAllFolder open the database through
 * InitNoteDB, pass each folder name to ReturnFolderID and return m_FolderDict. CloseSession
 * releases the handles and COM objects and deletes the temporary database. checkLDAPAddress turns
 * Notes distinguished names into name@domain addresses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using static Logger.ExceptionLogger;
using Logger;
using log4net;
using log4net.Config;
using Domino;
using CheckLDAP;
using System.Data.SqlClient;
using TORTEZA.ICSWriter;
using TORTEZA.MessagingHelper;


namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region Constructor

        /// <summary>
        /// Constructor for a local NSF file. Every handle is zeroed so that NSFDbOpen and
        /// CloseSession start from a known empty state. m_ISDominoServer keeps its default, so the
        /// initialise methods pass an empty server name and open the path locally.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NSFReader(string p_strSourcePath, string p_strEmlFolder, Guid p_ReaderId, bool p_IsDemoVersion, string p_DominoClientPassword)
        {
            unsafe
            {
                m_dbHandle = UIntPtr.Zero;
                m_dbTempHandle = UIntPtr.Zero;
                this.m_thUnreadList = UIntPtr.Zero;

            }
            m_strNSFName = p_strSourcePath;
            m_strEmlFolder = p_strEmlFolder;
            this.m_IsDemoVersion = p_IsDemoVersion; //Added Demo version
            this.m_ReaderID = p_ReaderId.ToString();
            m_strDominoClientPassword = p_DominoClientPassword;
        }

        /// <summary>
        /// Constructor for a server mailbox. Setting m_ISDominoServer makes the initialise methods
        /// pass m_strDominoServerName to GetDatabase and build a network path with
        /// OSPathNetConstruct before the C API open. It also forces the password to be passed to
        /// Initialize even when it is empty.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NSFReader(string p_strSourcePath, string p_strEmlFolder, Guid p_ReaderId, string p_DominoServerName, string p_DominoClientPassword, bool p_IsDemoVersion)
        {
            unsafe
            {
                m_dbHandle = UIntPtr.Zero;
                m_dbTempHandle = UIntPtr.Zero;
                this.m_thUnreadList = UIntPtr.Zero;
            }
            m_strNSFName = p_strSourcePath;
            m_strEmlFolder = p_strEmlFolder;
            this.m_IsDemoVersion = p_IsDemoVersion; //Added Demo version
            this.m_ReaderID = p_ReaderId.ToString();
            m_ISDominoServer = true;
            m_strDominoServerName = p_DominoServerName;
            m_strDominoClientPassword = p_DominoClientPassword;
        }

        /// <summary>
        /// to test LDAP resolution of Addresses
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public NSFReader(bool LDAPCheck, string DomainName, string p_strNSFFile, Guid p_ReaderId)
        {
            unsafe
            {
                m_dbHandle = UIntPtr.Zero;
                m_dbTempHandle = UIntPtr.Zero;
                m_thUnreadList = UIntPtr.Zero;
            }
            // This domain is what checkLDAPAddress appends after "@". This constructor sets no
            // output folder, password or server mode, so the instance opens the file locally.
            this.m_domainName = DomainName;
            m_strNSFName = p_strNSFFile;
            this.m_ReaderID = p_ReaderId.ToString();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string ReadRegistry()
        {
            string strMethodName = "ReadRegistry()";
            string strCurrentVer = string.Empty;
            // The CurVer subkey of the Notes session class under HKEY_CLASSES_ROOT names the
            // registered version; a missing key yields an empty string rather than an error.
            string strKey = @"Lotus.NotesSession\CurVer";
            try
            {
                RegistryKey regObj = Registry.ClassesRoot.OpenSubKey(strKey);
                if (regObj == null)
                {
                    //If the registry key doesn't exist just return an empty version.
                    return strCurrentVer;
                }
                //Get Current Version
                string[] names = regObj.GetValueNames();
                // Only the first value name returned is read, then the loop breaks. A key with no
                // values leaves the result empty.
                foreach (string name in names)
                {
                    // If the value data is null, ToString throws; the exception is caught and
                    // logged and the empty default is returned.
                    strCurrentVer = regObj.GetValue(name).ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }
            return strCurrentVer;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Domino.NotesSession LoadDominoAssembly(string p_strNotesVersion)
        {
            string strMethodName = "LoadDominoAssembly()";
            try
            {
                // The session is created only once per reader. Later calls return the cached
                // session whatever p_strNotesVersion holds, because the parameter is not read.
                if (m_lotusNotesSession == null)
                {
                    m_lotusNotesSession = new Domino.NotesSession();

                    // The password is passed in server mode or when one was supplied; otherwise
                    // Initialize gets null.
                    if (m_ISDominoServer || !string.IsNullOrEmpty(m_strDominoClientPassword))
                        m_lotusNotesSession.Initialize(m_strDominoClientPassword);
                    else
                        m_lotusNotesSession.Initialize(null);

                    // With ConvertMime off, MIME items are read as stored instead of being
                    // converted to rich text. CloseSession turns it back on before releasing the
                    // session.
                    m_lotusNotesSession.ConvertMime = false;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
                // On any failure the cached session is cleared, so this call returns null and the
                // next call tries to create it again.
                m_lotusNotesSession = null;
            }
            return m_lotusNotesSession;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string str_LDAPreplace(string f_strEmailAddr)
        {
            string strMEthodName = "str_LDAPreplace()";
            string str_address = "";
            try
            {
                // Each space becomes a dot and every other character is kept, so "first last"
                // becomes "first.last". A null input throws, is logged, and returns "".
                char[] ch = f_strEmailAddr.ToCharArray();
                for (int k1 = 0; k1 < ch.Length; k1++)
                {
                    if (!(ch[k1].Equals(' ')))
                        str_address += ch[k1].ToString();
                    else
                        str_address += ".";
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMEthodName, ex);
            }

            return str_address;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string checkLDAPAddress(string f_strEmailAddress, bool p_bIsLDAP)
        {
            string strMethodName = "checkLDAPAddress()";
            string f_strOutEmail = "";
            try
            {
                // Outside LDAP mode the address comes back unchanged, even if it is null.
                if (!p_bIsLDAP)
                    return f_strEmailAddress;

                if (f_strEmailAddress.Contains("CN="))
                {
                    if (f_strEmailAddress.Contains("/"))
                    {
                        // The text between "CN=" and the first "/" is taken. For "CN=first
                        // last/O=org", IndexOf("CN=") is 0 and IndexOf("/") is 13, so Substring(3,
                        // 10) gives "first last". If the slash comes before "CN=", the length is
                        // negative and Substring throws; the catch logs the error and an empty
                        // string is returned.
                        string f_strTempStr = f_strEmailAddress.Substring(f_strEmailAddress.IndexOf("CN=") + 3, f_strEmailAddress.IndexOf("/") - f_strEmailAddress.IndexOf("CN=") - 3);
                        if (f_strTempStr != "")
                        {
                            // Spaces become dots and the stored domain is appended, giving
                            // "first.last@" followed by m_domainName.
                            f_strTempStr = str_LDAPreplace(f_strTempStr);
                            f_strTempStr += "@";
                            f_strTempStr += m_domainName;
                            f_strOutEmail += f_strTempStr;
                        }
                        else
                        {
                            // An empty common name, as in "CN=/O=org", falls back to the full
                            // original address.
                            f_strOutEmail += f_strEmailAddress;
                        }
                    }
                    else
                    {
                        f_strOutEmail += f_strEmailAddress;
                    }
                }
                else
                {
                    f_strOutEmail += f_strEmailAddress;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }
            return f_strOutEmail;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal bool CloseSession()
        {
            // Teardown order: the main C API handle is closed first, then the main COM database is
            // released. Next the temporary database is closed, removed and released. The session
            // is released last, because the databases belong to it. Each stage has its own try, so
            // a failure in one does not skip the later stages.
            UInt16 iError = 0;
            string tempFilePath = string.Empty;
            try
            {
                try
                {
                    unsafe
                    {
                        iError = NSFDbClose(m_dbHandle);
                        m_dbHandle = UIntPtr.Zero;
                    }
                    if (m_objNotesDB != null)
                    {
                        Marshal.ReleaseComObject(m_objNotesDB);
                    }
                    m_objNotesDB = null;
                    if (m_objTempNotesDB != null)
                    {
                        // The path is read before Remove and ReleaseComObject, because the COM
                        // object cannot be used after them. It is used below to delete any file
                        // left on disk.
                        tempFilePath = m_objTempNotesDB.FilePath;
                        try
                        {
                            unsafe
                            {
                                NSFDbClose(m_dbTempHandle);
                                m_dbTempHandle = UIntPtr.Zero;
                            }

                            // Remove deletes the temporary database through Notes. Errors in this
                            // block are swallowed, so the temp handle and object may stay set if
                            // it fails.
                            m_objTempNotesDB.Remove();
                            Marshal.ReleaseComObject(m_objTempNotesDB);
                            m_objTempNotesDB = null;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ClosSession ", ex);
                }
                try
                {
                    if (m_lotusNotesSession != null)
                    {
                        // This restores the ConvertMime setting that LoadDominoAssembly and the
                        // initialise methods turned off, before the session object is released.
                        m_lotusNotesSession.ConvertMime = true;
                        Marshal.ReleaseComObject(m_lotusNotesSession);
                        m_lotusNotesSession = null;
                    }
                    // File.Delete runs only when Remove left the file behind and a temporary
                    // database existed.
                    if (!string.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
                        File.Delete(tempFilePath);
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ClosSession ", ex);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "ClosSession ", ex);
            }
            finally
            {
                unsafe
                {
                    m_dbHandle = UIntPtr.Zero;
                    // A forced collection lets the released runtime callable wrappers be finalized
                    // soon, rather than at some later collection.
                    GC.Collect();
                    m_objLogFile.LogError(CLASS_NAME, "Start WaitForPendingFinalizers  ", "");
                    m_objLogFile.LogError(CLASS_NAME, "Done WaitForPendingFinalizers ", "");
                }
            }
            // The result is true in every case; failures appear only in the log.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal bool initialiseNotesDB(string p_strFilePath)
        {

            string strMethodName = "initialiseNotesDB()";
            try
            {
                // Without a loaded session the COM open is skipped. The result then depends on
                // whatever m_objNotesDB already holds, because this method does not clear it.
                if (m_lotusNotesSession != null)
                {
                    if (m_ISDominoServer)
                    {
                        // The false argument tells GetDatabase not to create the database; the
                        // object is opened below if it is not already open.
                        m_objNotesDB = m_lotusNotesSession.GetDatabase(m_strDominoServerName, p_strFilePath, false);
                        m_objLogFile.LogError(CLASS_NAME, strMethodName, " Online Mailbox.  ");
                    }
                    else
                    {
                        m_objNotesDB = m_lotusNotesSession.GetDatabase("", p_strFilePath, false);
                        m_objLogFile.LogError(CLASS_NAME, strMethodName, "Offline NSF file. ");
                    }
                    if (!m_objNotesDB.IsOpen)
                    {
                        m_objNotesDB.Open();
                    }
                    m_lotusNotesSession.ConvertMime = false;
                }

                UInt16 iError = 0;
                if (m_ISDominoServer)
                {
                    // In server mode the C API needs a network path built from the server and file
                    // names. It is written into a buffer with room for 256 characters and replaces
                    // p_strFilePath.
                    StringBuilder sbPathName = new StringBuilder(256);
                    ushort retval = OSPathNetConstruct(UIntPtr.Zero, m_strDominoServerName, p_strFilePath, sbPathName);
                    p_strFilePath = sbPathName.ToString();
                }
                unsafe
                {
                    // The C API handle lands in m_dbHandle, which CloseSession passes to
                    // NSFDbClose.
                    iError = NSFDbOpen(p_strFilePath, ref m_dbHandle);
                }
                // A C API open failure is only logged. The return value reflects just the COM
                // database, so callers may get true while m_dbHandle stays zero.
                if (iError != 0)
                {
                    m_objLogFile.LogError(CLASS_NAME, strMethodName, "NSFDbOpen-> Failed to open database using CAPI");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
                return false;
            }
            if (m_objNotesDB != null)
                return true;
            else
                return false;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal bool initialiseTempNotesDB(string p_strFilePath)
        {
            string strMethodName = "initialiseTempNotesDB()";
            try
            {
                // An empty path returns false before any session or handle state is touched.
                if (string.IsNullOrEmpty(p_strFilePath))
                    return false;
                if (m_lotusNotesSession != null)
                {
                    if (m_ISDominoServer)
                    {
                        // This mirrors initialiseNotesDB but fills m_objTempNotesDB and
                        // m_dbTempHandle. CloseSession removes this database and deletes its file,
                        // so it must hold only temporary data.
                        m_objTempNotesDB = m_lotusNotesSession.GetDatabase(m_strDominoServerName, p_strFilePath, false);
                        m_objLogFile.LogError(CLASS_NAME, strMethodName, " Online Mailbox.  ");
                    }
                    else
                    {
                        m_objTempNotesDB = m_lotusNotesSession.GetDatabase("", p_strFilePath, false);
                        m_objLogFile.LogError(CLASS_NAME, strMethodName, "Offline NSF file. ");
                    }
                    if (!m_objTempNotesDB.IsOpen)
                    {
                        m_objTempNotesDB.Open();
                    }
                    m_lotusNotesSession.ConvertMime = false;
                }

                UInt16 iError = 0;
                if (m_ISDominoServer)
                {
                    StringBuilder sbPathName = new StringBuilder(256);
                    ushort retval = OSPathNetConstruct(UIntPtr.Zero, m_strDominoServerName, p_strFilePath, sbPathName);
                    p_strFilePath = sbPathName.ToString();
                }
                unsafe
                {
                    // The temporary C API handle is kept separate from m_dbHandle, so both
                    // databases can be open at once.
                    iError = NSFDbOpen(p_strFilePath, ref m_dbTempHandle);
                }
                if (iError != 0)
                {
                    m_objLogFile.LogError(CLASS_NAME, strMethodName, "NSFDbOpen-> Failed to open database using CAPI");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
                return false;
            }
            if (m_objTempNotesDB != null)
                return true;
            else
                return false;
        }
        #endregion
        #region Methods
        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void Search()
        {
            try
            {
                // If the open fails, m_objNotesDB is cleared and the Search call below throws. The
                // empty catch makes the method return silently.
                if (!initialiseNotesDB(m_strNSFName))
                { m_objNotesDB = null; }

                Domino.NotesDateTime objDate = m_lotusNotesSession.CreateDateTime("14-01-2019 04:02:06");
                // The formula selects documents with Form "Note" whose PostedDate falls between
                // the two quoted bounds. The NotesDateTime argument also limits results to
                // documents modified after that time.
                string oTest = "{Form = 'Note' & (PostedDate<='15-01-2019 04:02:06 PM') & (PostedDate>'15-01-2018 04:02:06 PM')}";

                // The third argument is the maximum number of documents, so at most one document
                // is returned.
                Domino.NotesDocumentCollection objColl = m_objNotesDB.Search(oTest, objDate, 1);

                // NotesDocumentCollection positions are 1-based, so the loop runs from 1 to Count
                // inclusive.
                for (int i = 1; i <= objColl.Count; i++)
                {
                    Domino.NotesDocument currDoc = objColl.GetNthDocument(i);
                    // The first value of the Subject item is read into a local variable that is
                    // not used afterwards.
                    object strTemp = ((object[])currDoc.GetItemValue("Subject"))[0];
                }
            }
            catch (Exception)
            {
            }
        }
        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal Dictionary<string, TORTEZA.SysMessagingItems.FolderID> GetAllFolder(
            TORTEZA.SysMessagingItems.MailboxID p_objMailBoxID, ref bool p_bSuccess, string p_MailboxName, string p_operation, Filter p_objFilter, ref Dictionary<string, MailItem> m_FolderObjDict)
        {
            try
            {
                // InitNoteDB clears m_objNotesDB on failure, so the null check below is the only
                // test needed.
                InitNoteDB();
                if (m_objNotesDB == null)
                {
                    p_bSuccess = false;
                    m_objLogFile.LogDebug("\n\n************************ " + CLASS_NAME + " InitNoteDB  [Database object is null] **********************:\n");
                    // On an open failure callers get null. On later exceptions they get
                    // m_FolderDict with p_bSuccess set to false.
                    return null;
                }
                // Unlike getFolders, only the "($All)" view is processed here.
                ReturnFolderID("($All)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
            }
            catch (Exception ex)
            {
                p_bSuccess = false;
                m_objLogFile.LogError(CLASS_NAME, " GetAllFolder ", ex);
            }
            return m_FolderDict;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void InitNoteDB()
        {
            try
            {
                m_objLogFile.LogDebug("initiolizing DB");
                // A false result from initialiseNotesDB explicitly clears m_objNotesDB, even if an
                // earlier open had set it.
                if (!initialiseNotesDB(m_strNSFName))
                { m_objNotesDB = null; }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " InitNoteDB ", ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal Dictionary<string, TORTEZA.SysMessagingItems.FolderID> getFolders
                (TORTEZA.SysMessagingItems.MailboxID p_objMailBoxID, ref bool p_bSuccess, string p_MailboxName, string p_operation, Filter p_objFilter, ref Dictionary<string, MailItem> m_FolderObjDict)
        {
            string strMethodName = "getFolders()";
            try
            {

                InitNoteDB();
                if (m_objNotesDB == null)
                {
                    p_bSuccess = false;
                    m_objLogFile.LogDebug("\n\n************************ " + CLASS_NAME + " InitNoteDB  [Database object is null] **********************:\n");
                    return null;
                }

                // Views is read once as an object array. If the cast fails the result is null, and
                // the fallback branch below is taken.
                object[] arrViews = null;

                if (m_objNotesDB != null)
                {
                    arrViews = m_objNotesDB.Views as object[];
                }

                m_objLogFile.LogDebug("getting Default Folder");
                // The built-in views are processed in a fixed order before any user folder. Views
                // that need a specific type pass a FolderType; the others use the overload without
                // one.
                ReturnFolderID("($All)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($Sent)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($Follow-Up)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($Trash)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($Inbox)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($Journal)", p_objMailBoxID, TORTEZA.SysMessagingItems.FolderType.INTERNAL_CALENDAR, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($JunkMail)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($Drafts)", p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($Meetings)", p_objMailBoxID, TORTEZA.SysMessagingItems.FolderType.PRIVATE_CALENDAR, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($People)", p_objMailBoxID, TORTEZA.SysMessagingItems.FolderType.CONTACT, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                ReturnFolderID("($ToDo)", p_objMailBoxID, TORTEZA.SysMessagingItems.FolderType.SHARED_NOTES, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                m_objLogFile.LogDebug("getting Default Folder Complete");
                // When no views could be read, "($All)" is still added with a null value so the
                // dictionary is not missing that entry.
                if (arrViews == null)
                {
                    if (!m_FolderDict.ContainsKey("($All)"))
                        m_FolderDict.Add("($All)", null);
                    m_objLogFile.LogDebug("**************************************                     docColl is null ****************************************");
                }
                else
                {
                    for (int i = 0; i < arrViews.Length; i++)
                    {
                        Domino.NotesView objCurrentView = null;
                        try
                        {
                            objCurrentView = arrViews[i] as Domino.NotesView;

                            try
                            {
                                if (objCurrentView != null)
                                {
                                    // User folders are views that are folders and whose names are
                                    // not wrapped in parentheses. For example, "Projects" is
                                    // processed, while "($Inbox)", already handled above, and
                                    // "(Rules)" are skipped.
                                    if (!objCurrentView.Name.StartsWith("($") && !(objCurrentView.Name.StartsWith("(") && objCurrentView.Name.EndsWith(")")) && objCurrentView.IsFolder)
                                    {
                                        // The ContainsKey check on m_FolderDict keeps a name
                                        // already added, such as one of the built-in views, from
                                        // being processed twice.
                                        if (!m_FolderDict.ContainsKey(objCurrentView.Name)) // To remove duplicate entry
                                        {
                                            ReturnFolderID(objCurrentView.Name, p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                                        }
                                    }
                                    else if (string.Compare(objCurrentView.Name, "(Recent Contacts)") == 0 || objCurrentView.Name.Contains("My Contacts"))
                                    {
                                        if (!m_FolderDict.ContainsKey(objCurrentView.Name)) // To remove duplicate entry
                                        {

                                            ReturnFolderID(objCurrentView.Name, p_objMailBoxID, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex1)
                            {
                                m_objLogFile.LogError("************************* ", strMethodName, ex1.Message);
                                // An "External component has thrown an exception." message marks
                                // the run as failed and stops the view loop. Any other error for
                                // one view is logged, and the loop moves on to the next view.
                                if (ex1.Message.Contains("External component has thrown an exception."))
                                {
                                    p_bSuccess = false;
                                    break;
                                }
                            }
                            if (objCurrentView != null)
                            {
                                // Each view's wrapper is released within its own iteration, so COM
                                // references do not build up across large view lists.
                                Marshal.ReleaseComObject(objCurrentView);
                                objCurrentView = null;
                            }
                        }
                        catch (Exception exInnner)
                        {
                            // A failure outside the per-view block marks the run failed and
                            // releases and clears the shared database object. The loop still
                            // continues over the remaining entries in arrViews.
                            p_bSuccess = false;
                            m_objLogFile.LogDebug("Inside catch block 1");
                            if (m_objNotesDB != null)
                                Marshal.ReleaseComObject(m_objNotesDB);
                            m_objNotesDB = null;
                            m_objLogFile.LogError(CLASS_NAME, strMethodName + "getFolders-> [For Loop] :", exInnner);
                        }
                    }
                }
                // "Groups" is processed last as a distribution list, whether or not views were
                // found, unless an exception above ended the try early.
                ReturnFolderID("Groups", p_objMailBoxID, TORTEZA.SysMessagingItems.FolderType.DISTRIBUTIONLIST, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
            }

            catch (Exception ex)
            {
                p_bSuccess = false;
                m_objLogFile.LogDebug("Inside catch block 2");
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }
            // m_FolderDict is returned even after failures, so callers must check p_bSuccess to
            // tell a partial result from a complete one.
            return m_FolderDict;
        }
        #endregion

    }
}
