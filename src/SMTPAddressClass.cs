/*
 * Collects contact SMTP addresses and folder identifiers from one Notes database file. The
 * constructor calls LoginToNamesNSF, which gets a session through LoadDominoAssembly, opens the
 * database at m_FilePath into m_TempNotesDBobj and fills m_dictSMTP with lowercased full names
 * mapped to addresses read from the contact views. getContactSMTP later uses that map to turn a
 * hierarchical "CN=name/..." value into an address, and falls back to the input when it finds
 * none. getFolders reuses the same database handle: it registers the fixed system views and then
 * the user folders through ReturnFolderID, which gives each one a new GUID-based FolderID and adds
 * its entry count to a running total.
 */
#region [Using]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Domino;
using System.IO;
using Logger;
using TORTEZA.SysMessagingItems;
using System.Text.RegularExpressions;
using System.Net.Mail;
#endregion

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// This class serves to fetch the AddressBook entries.
    /// </summary>
    public class SMTPAddressClass
    {
        /// <summary>
        /// Logger shared by all instances; the methods here catch their own exceptions and report
        /// them through it instead of throwing.
        /// </summary>
        public static ExceptionLogger m_objLogFile = new ExceptionLogger("NsfReader");
        #region [Declarations]
        private string CLASS_NAME;

        /// <summary>
        /// Only initialiseNotesDB uses this server name; LoginToNamesNSF opens the file without it.
        /// </summary>
        private string m_DominoServerName;
        /// <summary>
        /// If non-empty, this is passed to the session's Initialize; otherwise Initialize is called
        /// with no arguments.
        /// </summary>
        private string m_Password;
        private string m_FilePath = null;
        /// <summary>
        /// LoadDominoAssembly creates this at most once per instance, and it is kept for later
        /// database opens.
        /// </summary>
        private NotesSession m_objNotesSession;
        /// <summary>
        /// Supplies the value from ReadRegistry during login.
        /// </summary>
        private NSFReader m_objNsfReader;
        /// <summary>
        /// Maps a lowercased full name to an SMTP address. It stays null if login fails before the
        /// contact views are read, and getContactSMTP then returns its input.
        /// </summary>
        public Dictionary<string, string> m_dictSMTP;
        /// <summary>
        /// The open database shared by the folder and contact methods. getFolders releases and
        /// clears it when a folder cannot be read, after which later view lookups find nothing.
        /// </summary>
        public NotesDatabase m_TempNotesDBobj;
        /// <summary>
        /// Running total of view entries, increased by each ReturnFolderID call that finds its
        /// view; it is never reset, so repeated getFolders calls keep adding to it.
        /// </summary>
        int m_intTotalItemCount = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// Stores the settings and then logs in and reads the contacts at once, so building the
        /// object does Notes work and any errors appear only in the log.
        /// </summary>
        public SMTPAddressClass(string p_DominoServerName, string p_Password, string p_FilePath, NSFReader p_objNsfReader)
        {

            CLASS_NAME = "SMTPAddressClass";
            m_DominoServerName = null;
            m_Password = null;
            m_FilePath = null;
            m_objNotesSession = null;
            m_objNsfReader = null;
            m_dictSMTP = null;
            m_TempNotesDBobj = null;

            m_DominoServerName = p_DominoServerName;
            m_Password = p_Password;
            m_FilePath = p_FilePath;
            m_objNsfReader = p_objNsfReader;


            LoginToNamesNSF();
        }
        #endregion

        /// <summary>

        /// Initialize the notes DB specified in the path. 

        /// </summary>

        /// <param name="p_strFilePath"></param>

        /// <returns></returns>

        internal Boolean initialiseNotesDB(String p_strFilePath)
        {
            string METHOD_NAME = "initialiseNotesDB()";
            try
            {
                // Without a session the previous handle is kept, so the result then reflects the
                // database already open rather than p_strFilePath.
                if (m_objNotesSession != null)
                {
                    // Replaces the shared handle; a path that cannot be opened leaves it null, and
                    // the method returns false.
                    m_TempNotesDBobj = m_objNotesSession.GetDatabase(m_DominoServerName, p_strFilePath, false);
                }
                m_objLogFile.LogDebug(CLASS_NAME + " " + METHOD_NAME + " GetDatabase-> ");
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
                return false;
            }
            if (m_TempNotesDBobj != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// To return the FolderId entry of a View.
        /// </summary>
        /// <param name="p_strKey"></param>
        /// <param name="p_objMailBoxID"></param>
        /// <param name="p_objFoldDic"></param>
        public void ReturnFolderID(string p_strKey, MailboxID p_objMailBoxID, ref Dictionary<string, FolderID> p_objFoldDic)
        {
            string METHOD_NAME = "ReturnFolderID";
            FolderID l_objFolderID = null;
            NotesView tempView = null;

            try
            {
                // A failing GetView is logged and treated like a missing view, so nothing is added
                // for this key.
                if (m_TempNotesDBobj != null)
                {
                    try
                    {
                        tempView = m_TempNotesDBobj.GetView(p_strKey);
                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
                        tempView = null;
                    }
                }

                if (tempView != null)
                {
                    try
                    {
                        // A failed count is logged and the folder is still registered; in the
                        // typed overload, a failed count skips registration.
                        m_intTotalItemCount = m_intTotalItemCount + tempView.AllEntries.Count;
                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.LogDebug("getting problem while get count of " + tempView.Name + " folder");
                        m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
                    }

                    // A new GUID is made even when the key already exists. The dictionary keeps
                    // the first FolderID added for each key, so a later call cannot change its
                    // type. This overload always uses the MAIL type.
                    string l_guid = Guid.NewGuid().ToString();
                    l_objFolderID = new FolderID(p_objMailBoxID.m_strReaderID, p_objMailBoxID.m_strMailboxID, l_guid, FolderType.MAIL);
                    if (!p_objFoldDic.ContainsKey(p_strKey))
                        p_objFoldDic.Add(p_strKey, l_objFolderID);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
            }
            finally
            {
                // The view is released on every path, including after a logged failure.
                if (tempView != null)
                    Marshal.ReleaseComObject(tempView);
                tempView = null;
            }
        }

        /// <summary>
        /// To return the FolderId entry of a View.
        /// </summary>
        /// <param name="p_strKey"></param>
        /// <param name="p_objMailBoxID"></param>
        /// <param name="p_objFoldDic"></param>
        /// <param name="p_FolderType"></param>
        public void ReturnFolderID(string p_strKey, MailboxID p_objMailBoxID, ref Dictionary<string, FolderID> p_objFoldDic, FolderType p_FolderType)
        {
            // Registers folders the same way as the other overload but with the caller's folder
            // type. Here, a failure while reading the view or its count goes to the single catch,
            // so the folder is not added.
            string METHOD_NAME = "ReturnFolderID";
            FolderID l_objFolderID = null;
            NotesView tempView = null;
            try
            {
                if (m_TempNotesDBobj != null)
                    tempView = m_TempNotesDBobj.GetView(p_strKey);
                m_objLogFile.LogDebug("After getting View -> " + p_FolderType.ToString());

                if (tempView != null)
                {
                    m_intTotalItemCount = m_intTotalItemCount + tempView.AllEntries.Count;
                    string l_guid = Guid.NewGuid().ToString();

                    l_objFolderID = new FolderID(p_objMailBoxID.m_strReaderID, p_objMailBoxID.m_strMailboxID, l_guid, p_FolderType);
                    if (!p_objFoldDic.ContainsKey(p_strKey))
                    {
                        p_objFoldDic.Add(p_strKey, l_objFolderID);
                    }
                    m_objLogFile.LogDebug("Folder complete-" + tempView.Name);
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
            }
            finally
            {
                if (tempView != null)
                    Marshal.ReleaseComObject(tempView);
                tempView = null;
            }
        }

        /// <summary>
        /// Function to get all folders .
        /// </summary>
        /// <param name="p_objMailBoxID"></param>
        /// <returns></returns>
        public Dictionary<string, FolderID> getFolders(MailboxID p_objMailBoxID, ref bool p_bSuccess)
        {
            // Returns null with p_bSuccess false when no database is open; otherwise returns the
            // built map, or null after a folder read failure ends the scan. p_bSuccess is only
            // ever set to false here, so the caller must start it as true.
            string METHOD_NAME = "getFolders()";
            Dictionary<string, FolderID> l_objFoldDic = new Dictionary<string, FolderID>();
            FolderID l_objFolderID = null;
            NotesView tempView = null;
            object[] Folders = null;

            try
            {
                try
                {
                    l_objFolderID = new FolderID();
                    FileInfo fi = new FileInfo(m_FilePath);
                    int retValue;
                    int.TryParse(fi.Length.ToString(), out retValue);
                    IntPtr file_ptr = Marshal.AllocCoTaskMem(retValue);
                    Marshal.FreeCoTaskMem(file_ptr);
                }
                catch (Exception e)
                {
                }
                m_objLogFile.LogDebug("initiolizing DB");

                if (m_TempNotesDBobj == null)
                {
                    p_bSuccess = false;
                    m_objLogFile.LogDebug("\n\n************************ " + CLASS_NAME + METHOD_NAME + " [Database object is null] **********************:\n");
                    return null;
                }
                Folders = null;
                if (m_TempNotesDBobj != null)
                {
                    // The view list is read before the fixed views are registered; a result that
                    // is not an object array leaves Folders null.
                    Folders = m_TempNotesDBobj.Views as object[];
                }
                m_objLogFile.LogDebug("getting Default Folder");

                // The fixed system views are registered first so they keep their intended types.
                // For example, ($People) is stored as CONTACTS, and the folder loop below cannot
                // replace it because it only adds keys that are absent. Views missing from the
                // database are left out.
                ReturnFolderID("($All)", p_objMailBoxID, ref l_objFoldDic);
                ReturnFolderID("($Sent)", p_objMailBoxID, ref l_objFoldDic);
                ReturnFolderID("($Trash)", p_objMailBoxID, ref l_objFoldDic);
                ReturnFolderID("($Inbox)", p_objMailBoxID, ref l_objFoldDic);
                ReturnFolderID("($Journal)", p_objMailBoxID, ref l_objFoldDic, FolderType.JOURNAL);
                ReturnFolderID("($JunkMail)", p_objMailBoxID, ref l_objFoldDic);
                ReturnFolderID("($Drafts)", p_objMailBoxID, ref l_objFoldDic);
                ReturnFolderID("($Meetings)", p_objMailBoxID, ref l_objFoldDic, FolderType.CALENDER);
                ReturnFolderID("($People)", p_objMailBoxID, ref l_objFoldDic, FolderType.CONTACTS);
                ReturnFolderID("($ToDo)", p_objMailBoxID, ref l_objFoldDic, FolderType.TASKS);
                m_objLogFile.LogDebug("getting Default Folder Complete");

                // Without a view list, ($All) is still added as a key, with a null FolderID if the
                // view itself was not found above.
                if (Folders == null)
                {
                    if (!l_objFoldDic.ContainsKey("($All)"))
                        l_objFoldDic.Add("($All)", null);
                    m_objLogFile.LogDebug("**************************************  docColl is null ****************************************");
                }
                if (Folders != null)
                {
                    foreach (object fold in Folders)
                    {
                        NotesView objFolderView = null;
                        try
                        {
                            objFolderView = fold as NotesView;
                            string name = objFolderView.Name;
                            bool isFold = objFolderView.IsFolder;
                            if (objFolderView != null)
                            {
                                // These two contact views are registered under their own names
                                // with the MAIL type from the untyped overload, whether or not
                                // they are folders.
                                if (objFolderView.Name == "(Recent Contacts)" || objFolderView.Name == "My Contacts")
                                {
                                    if (!l_objFoldDic.ContainsKey(objFolderView.Name))
                                    {
                                        ReturnFolderID(objFolderView.Name, p_objMailBoxID, ref l_objFoldDic);
                                    }
                                    m_objLogFile.LogDebug("Recent Contacts complete");
                                }

                                try
                                {
                                    if (objFolderView != null && objFolderView.IsFolder)
                                    {
                                        // Skips names that begin with "($" or are wrapped in
                                        // parentheses; for example "Projects" is added, while
                                        // "(Rules)" and "($Alarms)" are not.
                                        if (!objFolderView.Name.StartsWith("($") && !(objFolderView.Name.StartsWith("(") && objFolderView.Name.EndsWith(")")))
                                        {
                                            if (!l_objFoldDic.ContainsKey(objFolderView.Name))
                                            {
                                                ReturnFolderID(objFolderView.Name, p_objMailBoxID, ref l_objFoldDic);
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    m_objLogFile.LogError("************************* ", METHOD_NAME, e.Message);
                                    // Only this message ends the whole scan with a null result;
                                    // other errors for a single folder are logged and the loop
                                    // continues.
                                    if (e.Message.Contains("External component has thrown an exception."))
                                    {
                                        p_bSuccess = false;
                                        l_objFoldDic = null;
                                        break;
                                    }
                                }

                                if (objFolderView != null)
                                {
                                    // Each folder view from the list is released after use.
                                    Marshal.ReleaseComObject(objFolderView);
                                    objFolderView = null;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any other failure for a folder releases and clears the shared
                            // database handle, so later ReturnFolderID calls on this instance find
                            // no views.
                            p_bSuccess = false;
                            m_objLogFile.LogDebug("Inside catch block 1");
                            if (m_TempNotesDBobj != null)
                                Marshal.ReleaseComObject(m_TempNotesDBobj);
                            m_TempNotesDBobj = null;
                            l_objFoldDic = null;
                            m_objLogFile.LogError(CLASS_NAME, METHOD_NAME + "getFolders-> [For Loop] :", e);
                            break;
                        }
                    }
                }

                // Registered after the folders; if the database handle was cleared above, no view
                // is found and nothing is added.
                ReturnFolderID("Groups", p_objMailBoxID, ref l_objFoldDic, FolderType.CHAT);
            }
            catch (Exception exp)
            {
                p_bSuccess = false;
                m_objLogFile.LogDebug("Inside catch block 2");
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
            }
            return l_objFoldDic;
        }

        /// <summary>
        /// Function to add notessession object  .
        /// </summary>
        /// <returns></returns>
        public NotesSession LoadDominoAssembly(string p_strNotesVersion)
        {
            // Loads Interop.Domino.dll from the application's base directory and creates the
            // session from the type named NotesSessionClass found there; an existing session is
            // returned unchanged. Failures are logged, and the current field value, which may be
            // null, is returned.
            string METHOD_NAME = "LoadDominoAssembly()";
            try
            {
                Assembly l_objAssembly = null;
                l_objAssembly = System.Reflection.Assembly.LoadFrom(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Interop.Domino.dll"));
                Type[] l_objInfo = l_objAssembly.GetTypes();
                Type l_objTypes = null;
                foreach (Type l_objType in l_objInfo)
                {
                    if (l_objType.Name == "NotesSessionClass")
                    {
                        l_objTypes = l_objType;
                        break;
                    }
                }

                if (m_objNotesSession == null)
                {
                    m_objNotesSession = (NotesSession)Activator.CreateInstance(l_objTypes);
                    if (!string.IsNullOrEmpty(m_Password))
                        m_objNotesSession.Initialize(m_Password);
                    else
                        m_objNotesSession.Initialize();
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
            }

            return m_objNotesSession;
        }

        /// <summary>
        /// Opens the database file and fills the contact map from ($People), or from ($Contacts)
        /// when ($People) is absent, and then from (Recent Contacts). ListContactItems keeps the
        /// first address seen for each name, so entries from the main contact view win over recent
        /// contacts. If no session could be created, the GetDatabase call on null throws, the error
        /// is logged and m_dictSMTP stays null.
        /// </summary>
        public void LoginToNamesNSF()
        {
            string METHOD_NAME = "LoginToNamesNSF";
            NotesView tempView = null;
            try
            {
                string l_strNotesVersion = string.Empty;
                l_strNotesVersion = m_objNsfReader.ReadRegistry();
                m_objNotesSession = LoadDominoAssembly(l_strNotesVersion);
                m_TempNotesDBobj = m_objNotesSession.GetDatabase("", m_FilePath, false);
                if (m_TempNotesDBobj == null)
                    return;



                m_dictSMTP = new Dictionary<string, string>();
                tempView = m_TempNotesDBobj.GetView("($People)");
                if (tempView == null && m_TempNotesDBobj != null)
                {
                    tempView = m_TempNotesDBobj.GetView("($Contacts)");
                }

                if (tempView != null)
                {
                    ListContactItems(tempView);
                    Marshal.ReleaseComObject(tempView);
                    tempView = null;
                }


                tempView = m_TempNotesDBobj.GetView("(Recent Contacts)");

                if (tempView != null)
                {
                    ListContactItems(tempView);
                    Marshal.ReleaseComObject(tempView);
                    tempView = null;
                }
            }
            catch (System.Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
            }
        }

        #region Functionheader
        /*------------------------------------------------------------------*\
        Name        :   ListContactItems()
        Purpose	    :   This method is used to collect the SMTP addresses of all the contacts in a folder
        In Params   :   p_NotesView
        Out Params  :   None
        Notes       :   None
        \*------------------------------------------------------------------*/
        #endregion Functionheader

        private void ListContactItems(NotesView p_NotesView)
        {
            string METHOD_NAME = "ListContactItems";
            NotesDocument l_objNotesDoc = null;
            string l_strFullName = "";
            string l_strSmtpAddress = "";

            try
            {
                // Walks as many documents as the view's entry count, reading the first value of
                // FullName and of MailAddress, and falling back to InternetAddress when
                // MailAddress is empty.
                if (p_NotesView != null && p_NotesView.AllEntries.Count > 0)
                {
                    l_objNotesDoc = p_NotesView.GetFirstDocument();
                    int l_iCount = p_NotesView.AllEntries.Count;
                    for (int i = 0; i < l_iCount; i++)
                    {
                        l_strFullName = ((object[])l_objNotesDoc.GetItemValue("FullName"))[0] as string;
                        l_strSmtpAddress = ((object[])l_objNotesDoc.GetItemValue("MailAddress"))[0] as string;
                        if (string.IsNullOrEmpty(l_strSmtpAddress))
                        {
                            l_strSmtpAddress = ((object[])l_objNotesDoc.GetItemValue("InternetAddress"))[0] as string;
                        }

                        if (!string.IsNullOrEmpty(l_strFullName))
                        {
                            // Names are lowercased so lookups in getContactSMTP ignore case; for
                            // example "Full Name" is stored as "full name".
                            l_strFullName = l_strFullName.ToLower();
                        }

                        // A name already in the map keeps its first address, and entries with an
                        // empty name or address are skipped.
                        if (!string.IsNullOrEmpty(l_strFullName) && !m_dictSMTP.ContainsKey(l_strFullName) && !string.IsNullOrEmpty(l_strSmtpAddress))
                        {
                            // The pattern is matched case-insensitively against the whole string.
                            // It needs a local part, an "@" and a domain of at least two
                            // dot-separated labels, each starting and ending with a letter or
                            // digit, so an address with no dot after the "@" is not stored.
                            bool match = Regex.IsMatch(l_strSmtpAddress, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@" + @"(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
                            if (match)
                                m_dictSMTP.Add(l_strFullName, l_strSmtpAddress);
                        }
                        NotesDocument temp = l_objNotesDoc;
                        // The next document is fetched before the current one is released, because
                        // GetNextDocument uses the current document as its starting point.
                        l_objNotesDoc = p_NotesView.GetNextDocument(l_objNotesDoc);
                        Marshal.ReleaseComObject(temp);
                        temp = null;
                    }
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
            }
            finally
            {
                // Releases the document still held when an exception ends the walk early.
                if (l_objNotesDoc != null)
                {
                    Marshal.ReleaseComObject(l_objNotesDoc);
                    l_objNotesDoc = null;
                }
            }
        }

        /// <summary>
        /// Turns a value containing both "CN=" and "/" into the address stored for the name between
        /// them; otherwise it returns the input unchanged. For "CN=Some User/O=Unit", the start
        /// index is 0 and the slash index is 12, so Substring(3, 9) gives "Some User", which is
        /// looked up as "some user". If the slash comes before "CN=", the negative length makes
        /// Substring throw and the catch returns the input. An empty name, as in "CN=/O=Unit",
        /// returns the initial empty result.
        /// </summary>
        internal string getContactSMTP(string p_strContact)
        {
            string METHOD_NAME = "getContactSMTP";
            string l_strAddress = "";
            try
            {
                if (!string.IsNullOrEmpty(p_strContact) && p_strContact.Contains("CN=") && m_dictSMTP != null)
                {
                    if (p_strContact.Contains("/"))
                    {
                        int l_intStartIndex = p_strContact.IndexOf("CN=");

                        int l_intEndIndex = p_strContact.IndexOf("/");

                        string l_strName = p_strContact.Substring(l_intStartIndex + 3, l_intEndIndex - l_intStartIndex - 3);

                        if (!string.IsNullOrEmpty(l_strName))
                        {
                            l_strName = l_strName.ToLower();
                            if (m_dictSMTP.ContainsKey(l_strName) && !string.IsNullOrEmpty(m_dictSMTP[l_strName]))
                                l_strAddress = m_dictSMTP[l_strName];
                            else
                                l_strAddress = p_strContact;
                        }

                    }
                    else
                    {
                        l_strAddress = p_strContact;
                    }
                }
                else
                {
                    l_strAddress = p_strContact;
                }
            }
            catch (Exception exp)
            {
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, exp);
                l_strAddress = p_strContact;
            }
            return l_strAddress;
        }

    }
}
