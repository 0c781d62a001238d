/*
 * Wraps an inner NSF reader behind the IReader and IReader2 interfaces and turns a Notes database
 * file into mailboxes, folders, mails, calendar entries, contacts, tasks, journals and
 * attachments, all delivered through events. Each constructor records the source and destination
 * paths, creates an Attachments folder, builds the inner reader, loads the Domino session and
 * subscribes to the inner reader's events, which this class raises again with typed items. Scan
 * opens the database, raises the mailbox and builds the folder tables. For an advanced scan it
 * also walks every folder, so that mails are written out as EML files and recorded per folder.
 * Later item and attachment requests are answered from the inner reader or, after an advanced
 * scan, by converting those recorded EML files. Serialize and DeSerialize save and restore the
 * folder table and paths, so a restored instance can serve EML-backed items from the saved table.
 */
using System;
using TORTEZA.MailExaminerCommon;
using Logger;
using TORTEZA.SysMessagingItems;
using TORTEZA.Reader;
using System.Reflection;
using CheckLDAP;
using TORTEZA.Reader.Reader2;
using Domino;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Collections.Concurrent;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// Holds one source database per instance: every constructor but the parameterless one binds
    /// the instance to a single source path, and all folder and item tables below describe that
    /// file only.
    /// </summary>
    public class ReadNSF : IReader2, IReader
    {
        /// <summary>
        /// Every failure in this class is caught and written here rather than thrown, so most
        /// public members return null, zero or false instead of raising an exception.
        /// </summary>
        public ExceptionLogger m_objLogFile = new ExceptionLogger("ReadNSF Class");
        public string CLASS_NAME = "ReadNSF Class -> ";
        /// <summary>
        /// Every database read goes through this inner reader. The constructors replace it, and
        /// Scan sets it to null in its finally block when the scan type is not the enum default, so
        /// calls that use it after such a scan fail inside their own catch blocks.
        /// </summary>
        private NSFReader m_objNsfReader = null;
        /// <summary>
        /// Path of the database actually read. RemoveEncryption redirects it to a decrypted copy,
        /// and its hash code becomes the second part of every MailboxID built here.
        /// </summary>
        private string m_strNSFFile = string.Empty;
        /// <summary>
        /// Read and written only through the IReader.m_strDestFolderPath property; the constructors
        /// fill m_strEmlFolder instead.
        /// </summary>
        private string m_strDestPath = string.Empty;
        /// <summary>
        /// Destination folder from the create parameters. An Attachments subfolder is created
        /// beneath it, and the EML conversion helpers receive it together with the source path.
        /// </summary>
        private string m_strEmlFolder = string.Empty;
        private Domino.NotesSession m_objNotesSession = null;
        /// <summary>
        /// Reader identity: replaced by a fresh GUID in the source-path constructors, by the saved
        /// value in DeSerialize, or through the IReader.m_ReaderGuid setter.
        /// </summary>
        System.Guid m_objGuid = new Guid();
        /// <summary>
        /// Keeps the source path as first given, even after RemoveEncryption points m_strNSFFile at
        /// a copy, so mailbox and folder names still come from the original file name.
        /// </summary>
        private String SrcNSFFile = "";
        /// <summary>
        /// Set only by the server constructor. CheckAllDocumentOption then opens the database on
        /// m_strDominoServerName instead of locally.
        /// </summary>
        bool m_ISDominoServer = false;
        string m_strDominoServerName = "";
        string m_strDominoClientPassword = "";
        bool m_IsDemoVersion = false;
        /// <summary>
        /// Static, so all instances share it; each Scan replaces it with one built from this
        /// instance's server, password, file and inner reader.
        /// </summary>
        public static SMTPAddressClass m_objSMTPAddrCls;
        /// <summary>
        /// Maps folder or view names (nested ones written with backslashes) to their FolderIDs.
        /// getNSFFolders fills it, and getParentFolderID adds generated entries for missing
        /// parents.
        /// </summary>
        Dictionary<string, FolderID> m_FolderDict = new Dictionary<string, FolderID>();
        /// <summary>
        /// Maps a folder ID string to a MailItem holding the Folder object and its MailList, a
        /// table from mail unique ID to EML file path. Advanced-scan reads, attachment lookups and
        /// Serialize all depend on it.
        /// </summary>
        Dictionary<String, MailItem> m_FolderObjDict = new Dictionary<string, MailItem>();
        /// <summary>
        /// Read mode passed to the inner reader's folder reads; SetProperties and
        /// IReader2.GetFolderItems overwrite it from their parameters.
        /// </summary>
        private Mode m_Mode = Mode.BASIC;
        /// <summary>
        /// Set by RaiseMailBox. getParentFolderID takes reader and mailbox IDs from it, so it must
        /// be raised before parents are generated.
        /// </summary>
        Mailbox m_MailBoxObj = null;
        /// <summary>
        /// True after an advanced Scan or restored from a saved state. While it is set, folder item
        /// requests are served from the recorded EML files instead of the database.
        /// </summary>
        bool m_IsAdvancedScan = false;
        public static bool IsRemainingQuota = false;
        # region events

        public event CalendarFound eventCalendarFound;
        public event ContactFound eventContactFound;
        public event TaskFound eventTaskFound;
        public event NoteFound eventNoteFound;
        public event JournalFound eventJournalFound;
        public event DistributionListFound eventDistListFound;
        public event MailboxFound eGetMailbox;
        public event FolderFound eGetFolder;
        public event MailFound eGetMail;
        public event AttachmentFound eGetAttachment;
        public event UpdatePercentage eGetPercentage;
        public event FolderItemsCompletion eFolderItemsCompletion;
        public event FolderFoundDel eFolderFound;
        /// <summary>
        /// Signature of the eFolderFound event, which takes a single Folder.
        /// </summary>
        public delegate void FolderFoundDel(Folder objFol);

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadNSF"/> class.
        /// </summary>
        public ReadNSF()
        {
            // Builds only the inner reader. No paths, GUID, session or event subscriptions are set
            // up, so scanning needs one of the parameterised constructors.
            m_objNsfReader = new NSFReader();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadNSF"/> class.
        /// </summary>
        /// <param name="Params">The create parameter.</param>
        /// <param name="p_Key">The key.</param>
        public ReadNSF(CreateParam Params, String p_Key)
        {
            string MethodName = "ReadNSF() [CTR-1] :";
            try
            {
                // A missing key throws here, but the outer catch logs it, so construction still
                // returns an instance whose inner reader stays null.
                if (string.IsNullOrEmpty(p_Key))
                    throw new ArgumentNullException(p_Key);

                // The log line has its own try so that a failure while formatting the path does
                // not skip the setup that follows.
                try
                {
                    m_objLogFile.LogError(CLASS_NAME, MethodName, "Path::" + Params.m_strSourcePath);
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ReadNSF() [CTR] :", ex);

                }
                m_IsDemoVersion = Params.m_IsDemoVersion;
                m_strEmlFolder = Params.m_strDestinationPath;
                // Creates "<destination>\Attachments"; the returned path is not used, and the
                // inner reader below receives the destination folder itself.
                CreateAttachmentFolder();
                m_strNSFFile = Params.m_strSourcePath;
                m_objGuid = System.Guid.NewGuid();
                // A new GUID per instance goes into the inner reader, so readers built for
                // different files never share an identity.
                m_objNsfReader = new NSFReader(Params.m_strSourcePath, m_strEmlFolder, m_objGuid,m_IsDemoVersion);
                SrcNSFFile = Params.m_strSourcePath;
                // The Domino session is loaded before the events are wired; RegisterEvents only
                // needs the inner reader, but Scan later loads the session again before reading.
                LoadDLLOnce();
                RegisterEvents();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
        }


        /// <summary>
        /// Raises the mailbox whenever a replica ID is given, and returns true on every path,
        /// including after an exception, so CheckAllDocumentOption continues with the scan in every
        /// case.
        /// </summary>
        private bool UpdateLicense(string FileReplicaID) {
            try
            {
                // Pairs the replica ID with the hash of the source path string, so two files with
                // one replica ID still get distinct mailbox IDs while the path hashes differ.
                MailboxID MBid = new MailboxID(FileReplicaID, Convert.ToString(m_strNSFFile.GetHashCode()));

                
                if (FileReplicaID != null)

                {
                    RaiseMailBox(MBid);
                }

            }
            catch (Exception ex) {
                m_objLogFile.LogError(CLASS_NAME, "->UpdateLicense: \n Message: " +  ex.Message, ex);
                return true; }
            return true;
        }

        /// <summary>
        /// Ensures "&lt;m_strEmlFolder&gt;\Attachments" exists. A failure is only logged, and the
        /// path is returned whether or not the folder could be created.
        /// </summary>
        private string CreateAttachmentFolder()
        {
            try
            {
                // Directory.CreateDirectory also creates a missing destination folder itself, so
                // one call covers both levels.
                if (!Directory.Exists(m_strEmlFolder + "\\Attachments"))
                    Directory.CreateDirectory(m_strEmlFolder + "\\Attachments");
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " -- CreateAttachmentFolder", ex);
            }
            return m_strEmlFolder + "\\Attachments";

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadNSF"/> class.
        /// </summary>
        /// <param name="Params">The parameter.</param>
        /// <param name="p_Key">The key.</param>
        /// <param name="p_DominoClientPassword">The domino client password.</param>
        public ReadNSF(CreateParam Params, String p_Key, string p_DominoClientPassword)
        {
            // Same setup as the first source-path constructor, except that the Domino client
            // password is kept and passed to the inner reader, and the source path is not logged
            // first.
            string MethodName = "ReadNSF() [CTR-2] :";
            try
            {
                if (string.IsNullOrEmpty(p_Key))
                    throw new ArgumentNullException(p_Key);

                m_strDominoClientPassword = p_DominoClientPassword;
                m_IsDemoVersion = Params.m_IsDemoVersion;
                m_strEmlFolder = Params.m_strDestinationPath;
                CreateAttachmentFolder();
                m_strNSFFile = Params.m_strSourcePath;
                m_objGuid = System.Guid.NewGuid();
                m_objNsfReader = new NSFReader(Params.m_strSourcePath, m_strEmlFolder, m_objGuid,m_IsDemoVersion, m_strDominoClientPassword);
                SrcNSFFile = Params.m_strSourcePath;

                LoadDLLOnce();
                RegisterEvents();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
        }

        /// <summary>
        /// Forwards a distribution list from the inner reader. An object of another type makes the
        /// cast throw, which is logged, and nothing is raised.
        /// </summary>
        private void m_objNsfReader_eDistListFound(object p_obj)
        {
            try
            {
                eventDistListFound?.Invoke((DistListItem)p_obj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "m_objNsfReader_eDistListFound() ", ex);
            }
        }

        /// <summary>
        /// Server variant: marks the reader as server-backed so the database is opened on the given
        /// server name, and passes server and password to the inner reader in its own argument
        /// order.
        /// </summary>
        public ReadNSF(NSFCreateParam Params,string p_Key,string p_DominoServerName,string p_DominoClientPassword)
        {
            string MethodName = "ReadNSF() [CTR-3] :";
            try
            {
                if (string.IsNullOrEmpty(p_Key))
                    throw new ArgumentNullException(p_Key);

                m_ISDominoServer = true;
                m_strDominoServerName = p_DominoServerName;
                m_strDominoClientPassword = p_DominoClientPassword;
                m_IsDemoVersion = Params.m_IsDemoVersion;
                m_strEmlFolder = Params.m_strDestinationPath;
                CreateAttachmentFolder();
                m_strNSFFile = Params.m_strSourcePath;
                m_objGuid = System.Guid.NewGuid();
                // The inner reader takes the server name and password before the demo flag here,
                // unlike the password-only constructor, which takes the demo flag first.
                m_objNsfReader = new NSFReader(Params.m_strSourcePath, m_strEmlFolder, m_objGuid,m_strDominoServerName, m_strDominoClientPassword,m_IsDemoVersion);
                SrcNSFFile = Params.m_strSourcePath;
                LoadDLLOnce();
                RegisterEvents();

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ReadNSF"/> class.
        /// </summary>
        /// <param name="Params">The parameter that specifies the location of the object to be </param>
        /// <param name="p_Key">The key.</param>
        public ReadNSF(DeSerialiseParams Params, String p_Key, ref String srcPath, ref String DestPath)
        {
            // Restores a saved reader instead of opening a new source. The state file supplies the
            // GUID, folder table, paths and scan mode.
            string MethodName = "ReadNSF() [CTR-4] :";
            try
            {
                if (string.IsNullOrEmpty(p_Key))
                    throw new ArgumentNullException(p_Key);

                // With no state file this returns before any inner reader is built, and srcPath
                // and DestPath keep whatever the caller passed in.
                if (String.IsNullOrEmpty(Params.m_strDeserialiseFilePath))
                    return;
                // Must run before the lines below, because it fills m_strNSFFile, m_strEmlFolder
                // and m_objGuid, which they use. A failed restore leaves those fields null.
                DeSerialize(Params.m_strDeserialiseFilePath);
                m_objLogFile.LogError(CLASS_NAME, MethodName, "Path::" + Params.m_strSourcePath);
                if (!Directory.Exists(m_strEmlFolder + "\\Attachments"))
                    Directory.CreateDirectory(m_strEmlFolder + "\\Attachments");
                // Unlike the other constructors, this passes the Attachments subfolder as the
                // inner reader's destination and does not load the Domino session.
                m_objNsfReader = new NSFReader(m_strNSFFile, m_strEmlFolder + "\\Attachments", m_objGuid,m_IsDemoVersion);
                RegisterEvents();
                // Reports the restored source and destination paths back to the caller through the
                // ref parameters.
                srcPath = m_strNSFFile;
                DestPath = m_strEmlFolder;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
        }


        /// <summary>
        /// Registers the events.
        /// </summary>
        private void RegisterEvents()
        {
            // Subscribes this reader's forwarding handlers to the inner reader. Each handler is
            // first removed and then added, so calling this again on the same inner reader leaves
            // one subscription per event, not two.
            try
            {

                m_objNsfReader.eEmailFound -= new NSFReader.NSFEmailFound(ObjNsfReader_eEmailFound);
                m_objNsfReader.eEmailFound += new NSFReader.NSFEmailFound(ObjNsfReader_eEmailFound);
                m_objNsfReader.eCalendarFound -= new NSFReader.NSFCalendarFound(ObjNsfReader_eCalendarFound);
                m_objNsfReader.eCalendarFound += new NSFReader.NSFCalendarFound(ObjNsfReader_eCalendarFound);
                m_objNsfReader.eTaskFound -= new NSFReader.NSFTaskFound(ObjNsfReader_eTaskFound);
                m_objNsfReader.eTaskFound += new NSFReader.NSFTaskFound(ObjNsfReader_eTaskFound);
                m_objNsfReader.eContactFound -= new NSFReader.NSFContactFound(ObjNsfReader_eContactFound);
                m_objNsfReader.eContactFound += new NSFReader.NSFContactFound(ObjNsfReader_eContactFound);
                m_objNsfReader.eDistListFound -= new NSFReader.NSFDistListFound(m_objNsfReader_eDistListFound);
                m_objNsfReader.eDistListFound += new NSFReader.NSFDistListFound(m_objNsfReader_eDistListFound);
                m_objNsfReader.eJournalFound -= new NSFReader.NSFJournalFound(ObjNsfReader_eJournalFound);
                m_objNsfReader.eJournalFound += new NSFReader.NSFJournalFound(ObjNsfReader_eJournalFound);
                m_objNsfReader.eGetPercent -= new NSFReader.GetPercent(ObjNsfReader_eGetPercent);
                m_objNsfReader.eGetPercent += new NSFReader.GetPercent(ObjNsfReader_eGetPercent);
                m_objNsfReader.OnAttachmentFound -= new NSFReader.AttachmentFound(m_objNsfReader_OnAttachmentFound);
                m_objNsfReader.OnAttachmentFound += new NSFReader.AttachmentFound(m_objNsfReader_OnAttachmentFound);
                m_objNsfReader.OnFolderCompletion -= new NSFReader.FolderCompletion(m_objNsfReader_OnFolderCompletion);
                m_objNsfReader.OnFolderCompletion += new NSFReader.FolderCompletion(m_objNsfReader_OnFolderCompletion);
                // Only this subscription is added without removing it first, unlike the pairs
                // above.
                m_objNsfReader.e_FolderFound += new NSFReader.FolderFound(ObjNsfReader_eFolderFound);


            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "--> RegisterEvents", ex);
            }
        }

        /// <summary>
        /// Forwards a folder found by the inner reader. When the filter carries an include list,
        /// only folders that IsFolderInclude accepts for the view name are passed on; otherwise
        /// every folder is.
        /// </summary>
        private void ObjNsfReader_eFolderFound(object p_obj, Filter p_objFilter, String strView)
        {
            try
            {
                if (p_objFilter != null && p_objFilter.bIsIncludeFoldList)
                {
                    if (IsFolderInclude(p_objFilter, strView))
                        eGetFolder(p_obj);
                }
                else
                    eGetFolder(p_obj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "--> M_objNsfReader_e_FolderFound", ex);

            }
        }

        /// <summary>
        /// Folder completion and attachment events pass through unchanged, and nothing is raised
        /// when no handler is attached.
        /// </summary>
        void m_objNsfReader_OnFolderCompletion(ClsFolderCompletion p_obj)
        {
            eFolderItemsCompletion?.Invoke(p_obj);
        }
        void m_objNsfReader_OnAttachmentFound(Attachment p_obj)
        {
            eGetAttachment?.Invoke(p_obj);
        }

        /// <summary>
        /// Handles the eGetPercent event of the m_objNsfReader control.
        /// </summary>
        /// <param name="p_intPercent">The percentage.</param>
        private void ObjNsfReader_eGetPercent(int p_intPercent)
        {
            // Relays progress values; CopyNsfFiles also sends -100 through this event to report
            // lack of disk space.
            try
            {
                eGetPercentage?.Invoke(p_intPercent);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " m_objNsfReader_eGetPercent() ", ex);
            }
        }

        private void ObjNsfReader_eJournalFound(object p_obj)
        {
            try
            {
                // Journal, contact, task and mail handlers all cast the untyped item to the
                // expected type; a mismatched object throws InvalidCastException, which is logged,
                // and the item is dropped.
                eventJournalFound?.Invoke((JournalItem)p_obj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " m_objNsfReader_eJournalFound() ", ex);
            }
        }

        private void ObjNsfReader_eContactFound(object p_obj)
        {
            try
            {
                eventContactFound?.Invoke((ContactItem)p_obj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " m_objNsfReader_eContactFound() ", ex);
            }
        }

        private void ObjNsfReader_eTaskFound(object p_obj)
        {
            try
            {
                eventTaskFound?.Invoke((TaskItem)p_obj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " m_objNsfReader_eTaskFound() ", ex);
            }
        }

        /// <summary>
        /// Calendar items get their item class set to the appointment class, both as a string and
        /// as the enum, before they are forwarded, so consumers see a consistent type whatever the
        /// inner reader filled in.
        /// </summary>
        private void ObjNsfReader_eCalendarFound(object p_obj)
        {
            try
            {
                AppointmentItem obj = (AppointmentItem)p_obj;
                obj.IPMClass = IPMClassType.IPM_Appointment.ToString();
                obj.m_objIPMClassType = IPMClassType.IPM_Appointment;
                eventCalendarFound?.Invoke(obj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " m_objNsfReader_eCalendarFound() ", ex);
            }
        }

        private void ObjNsfReader_eEmailFound(object p_obj)
        {
            try
            {
                eGetMail?.Invoke((Mail)p_obj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " m_objNsfReader_eEmailFound() ", ex);
            }
        }

        /// <summary>
        /// Sets the filter.
        /// </summary>
        /// <param name="p_objFilterOption">The p_obj filter option.</param>
        /// <returns>Filter</returns>
        private Filter SetFilter(FilterOption p_objFilterOption)
        {
            // Converts the caller's FilterOption into the inner reader's Filter. A null option
            // yields a default filter with every item type checked and HTML on; every other flag
            // keeps the Filter's own defaults.
            string MethodName = "SetFilter()";
            Filter objFilter = null;
            try
            {
                if (p_objFilterOption != null)
                {
                    // Field by field copy: date ranges, exclusion flags, SMTP settings, CSV
                    // mapping, folder mapping and the include list all pass through unchanged.
                    objFilter = new Filter();
                    objFilter.bAllDocument = p_objFilterOption.bAllDocument;
                    objFilter.bIsHTML = p_objFilterOption.bIsHTML;
                    objFilter.bInternetHeader = p_objFilterOption.bInternetHeader;
                    objFilter.bIsEncryption = p_objFilterOption.bIsEncryption;
                    objFilter.bIsDocLink = p_objFilterOption.bIsDockLink;
                    objFilter.bExcludeDelItem = p_objFilterOption.bExcludeDelItem;
                    objFilter.bExcludeSentItem = p_objFilterOption.bExcludeSentItem;
                    objFilter.bIsEmailFilter = p_objFilterOption.bIsEmailFilter;
                    objFilter.bIsCalFilter = p_objFilterOption.bIsCalFilter;
                    objFilter.bIsTaskFilter = p_objFilterOption.bIsTaskFilter;
                    objFilter.bIsJournalFilter = p_objFilterOption.bIsJournalFilter;
                    objFilter.bIsExcludeDupContacts = p_objFilterOption.bIsExcludeDupContacts;
                    objFilter.ObjDateCalFrom = p_objFilterOption.ObjDateCalFrom;
                    objFilter.ObjDateCalTo = p_objFilterOption.ObjDateCalTo;
                    objFilter.ObjDateMailFrom = p_objFilterOption.ObjDateMailFrom;
                    objFilter.ObjDateMailTo = p_objFilterOption.ObjDateMailTo;
                    objFilter.ObjDateTaskFrom = p_objFilterOption.ObjDateTaskFrom;
                    objFilter.ObjDateTaskTo = p_objFilterOption.ObjDateTaskTo;
                    objFilter.ObjDateJournalFrom = p_objFilterOption.ObjJournalFrom;
                    objFilter.ObjDateJournalTo = p_objFilterOption.ObjJournalTo;
                    objFilter.DupContactFields = p_objFilterOption.DupContactFields;
                    // ObjChkItemType must be set on a non-null option. If it is null, the read
                    // throws, the catch logs it, and the filter is returned with the fields above
                    // copied but with no item-type checks or later settings.
                    CheckItemType objItem = new CheckItemType();
                    objItem.bCkhCalendar = p_objFilterOption.ObjChkItemType.bCkhCalendar;
                    objItem.bCkhContact = p_objFilterOption.ObjChkItemType.bCkhContact;
                    objItem.bCkhJournal = p_objFilterOption.ObjChkItemType.bCkhJournal;
                    objItem.bCkhMail = p_objFilterOption.ObjChkItemType.bCkhMail;
                    objItem.bCkhTask = p_objFilterOption.ObjChkItemType.bCkhTask;
                    objItem.bCkhAll = p_objFilterOption.ObjChkItemType.bChkAll;
                    objFilter.ObjChkItem = objItem;
                    objFilter.bIsSetSMTP = p_objFilterOption.bIsSetSMTP;
                    objFilter.SMTPFormat = p_objFilterOption.SMTPFormat;
                    objFilter.DomainName = p_objFilterOption.DomainName;
                    objFilter.bIsAddCSV = p_objFilterOption.bIsAddCSV;
                    objFilter.CSVFilePath = p_objFilterOption.CSVFilePath;
                    objFilter.CSVDictionary = p_objFilterOption.CSVDictionary;
                    objFilter.bIsFolderMapping = p_objFilterOption.bIsFolderMapping;
                    objFilter.objMapFoldDictionary = p_objFilterOption.objMapFoldDictionary;
                    objFilter.bIsIncludeFoldList = p_objFilterOption.bIsIncludeFolder;
                    objFilter.IncludeFoldList = p_objFilterOption.IncludeFoldList;

                }
                else
                {
                    // Default filter for a null option: all five item types plus the "all" flag
                    // are checked and HTML output is enabled.
                    objFilter = new Filter();
                    CheckItemType objItem = new CheckItemType();

                    objItem.bCkhCalendar = true;

                    objItem.bCkhContact = true;

                    objItem.bCkhJournal = true;

                    objItem.bCkhMail = true;

                    objItem.bCkhTask = true;

                    objItem.bCkhAll = true;
                    objFilter.ObjChkItem = objItem;
                    objFilter.bIsHTML = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            // Returns null only if creating the Filter itself failed; every other failure returns
            // a partly filled filter.
            return objFilter;
        }


        /// <summary>
        /// Loads the dll once.
        /// </summary>
        /// <returns>Notes Session objeect</returns>
        internal NotesSession LoadDLLOnce()
        {
            // Reads the Domino install location from the registry and loads the session through
            // the inner reader. On failure the previously stored session is kept and returned.
            try
            {
                m_objNotesSession = m_objNsfReader.LoadDominoAssembly(m_objNsfReader.ReadRegistry());
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " LoadDLLOnce ", ex);
            }
            return m_objNotesSession;
        }

        
        internal NotesSession LoadDLLOnce(string p_DominoClientPassword)
        {
            // Performs the same registry read and session load as the parameterless overload,
            // keeping the registry value in a local first.
            string MethodName = "LoadDLLOnce()";
            String strRegistry = string.Empty ;
            try
            {
                strRegistry = m_objNsfReader.ReadRegistry();
                m_objNotesSession = m_objNsfReader.LoadDominoAssembly(strRegistry);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return m_objNotesSession;
        }
        
        /// <summary>
        /// Has the inner reader load the system time zones. Scan calls this for advanced scans
        /// before folders are walked, and for other scans after the folders are read.
        /// </summary>
        private void ReadSystemTimeZones()
        {
            string MethodName = "ReadSystemTimeZones() :";
            try
            {
                m_objNsfReader.GetAllTimeZones();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
        }
        #region Encryption

        /// <summary>
        /// Copies the database beside the executing assembly, switches m_strNSFFile to the copy,
        /// and then removes encryption from the copy, so the source file is never changed. If no
        /// copy exists, the path stays as it was and nothing is decrypted.
        /// </summary>
        internal void RemoveEncryption(String p_strNsfFileName, string Password)
        {
            String strFile = null;
            try
            {
                strFile = CopyNsfFiles(p_strNsfFileName);
                // CopyNsfFiles returns a target path even when the copy was skipped for lack of
                // space, and null if it failed early. File.Exists is false in both cases, so the
                // reader keeps using the original file.
                if (!File.Exists(strFile))
                    return;
                m_strNSFFile = strFile;
                RemoveEncryptionNsfFiles(strFile, Password);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "RemoveEncryption", ex);
            }


        }

        /// <summary>
        /// Builds a timestamped target name in an "EncryptFolderName" folder next to this assembly
        /// and copies the file there only if the free-space check allows it.
        /// </summary>
        private string CopyNsfFiles(string p_strNsfFileName)
        {
            string MethodName = "CopyNsfFiles";
            string strDir = null;
            string strTargetPath = null;
            string strNewFilePath = null;
            string strDrive = null;
            bool bCanCopy = false;
            try
            {
                strDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "EncryptFolderName");

                if (!Directory.Exists(strDir))
                {
                    Directory.CreateDirectory(strDir);
                }
                // For a source "mail.nsf" the copy is named "mail_" followed by the timestamp
                // suffix and ".nsf", so repeated runs do not collide within the same second.
                strNewFilePath = Path.GetFileNameWithoutExtension(p_strNsfFileName) + "_" + this.getTimestampSuffix() + ".nsf";
                strTargetPath = strDir + "\\" + strNewFilePath;
                // Must run before the copy: File.Copy throws if the target exists and would fail
                // part-way on a full disk.
                checkFreeSpace(p_strNsfFileName, out bCanCopy, out strDrive);
                if (bCanCopy)
                {
                    File.Copy(p_strNsfFileName, strTargetPath);

                }
                else
                {
                    // Reports -100 through the percentage event to signal insufficient space, then
                    // still returns the unused target path.
                    eGetPercentage(-100);
                    m_objLogFile.LogDebug("Not enough space available in " + strDrive + "Drive.");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            finally
            {
                MethodName = null;
                strDrive = null;
                strDir = null;
            }
            return strTargetPath;

        }

        /// <summary>
        /// Runs the encryption removal with the session this reader already loaded, so LoadDLLOnce
        /// must have produced a session before this is reached.
        /// </summary>
        private void RemoveEncryptionNsfFiles(string EncryptedNsfFileName, string Password)
        {
            RemoveEncryption objRemoveEncrypt = null;
            try
            {
                objRemoveEncrypt = new RemoveEncryption();
                objRemoveEncrypt._EncryptionNotesSession = m_objNotesSession;
                objRemoveEncrypt.removeEncryption(EncryptedNsfFileName, Password);

            }

            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "RemoveEncryptionNsfFiles", ex);
            }
            objRemoveEncrypt = null;
        }

        /// <summary>
        /// Measures free space on the drive that holds the application's startup folder and allows
        /// the copy only when the file is strictly smaller. For example, a 500 MB file with 400 MB
        /// free gives false, and so does any failure reading the file or drive.
        /// </summary>
        private void checkFreeSpace(string f_strNsfFilePath, out bool bCanCopy, out string DriveName)
        {
            string MethodName = "checkFreeSpace";
            bCanCopy = false;
            DriveName = null;
            long nFreeBytesAvailable = 0;
            long lFileLenght = 0;
            try
            {
                DriveName = Path.GetPathRoot(Application.StartupPath);
                FileInfo objFile = new FileInfo(f_strNsfFilePath);
                lFileLenght = objFile.Length;
                DriveInfo driveInfo = new DriveInfo(DriveName);
                nFreeBytesAvailable = driveInfo.AvailableFreeSpace;
                if (lFileLenght < nFreeBytesAvailable)
                {
                    // copy the nsf file to the EncryptFolderName folder
                    bCanCopy = true;

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }

        }

        /// <summary>
        /// Turns the current local time into a file-name-safe suffix by replacing spaces with "_"
        /// and colons and slashes with "-". The result follows the current culture's date format,
        /// so its layout differs between machines; null is returned if formatting fails.
        /// </summary>
        private string getTimestampSuffix()
        {
            string MethodName = "getNextSequence";
            string strReplace = null;
            string strOldDate = null;
            try
            {
                strOldDate = DateTime.Now.ToString();
                strReplace = strOldDate.Replace(" ", "_");
                strReplace = strReplace.Replace(":", "-");
                strReplace = strReplace.Replace("/", "-");

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return strReplace;
        }
        #endregion

        /// <summary>
        /// Gets the NSF folders.
        /// </summary>
        /// <param name="p_objMailBoxId">The mail box ID.</param>
        /// <param name="p_MailboxName">Name of the mail box.</param>
        /// <param name="p_operation">The operation.</param>
        /// <param name="p_objFilter">The filter.</param>
        /// <param name="journalTemplate">if set to <c>true</c> [journal template].</param>
        /// <returns>bool - true if found else false</returns>
        public bool getNSFFolders(MailboxID p_objMailBoxId, string p_MailboxName,
            String p_operation, Filter p_objFilter, bool journalTemplate = false)
        {
            // Fills m_FolderDict and m_FolderObjDict from the database through the inner reader.
            // Returns the inner reader's read flag, or false when no folder table came back or a
            // "Join" scan found no folders.
            bool blIsFolderListRead = true;
            string strLogMethod = "getNSFFolders()";
            try
            {
                m_objLogFile.LogError(CLASS_NAME, strLogMethod, "getFolders() calling");
                // Journal and notebook templates use GetAllFolder, which takes the same arguments;
                // every other database goes through getFolders.
                if (journalTemplate)
                    m_FolderDict = m_objNsfReader.GetAllFolder(p_objMailBoxId, ref blIsFolderListRead, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);

                else
                {
                    m_FolderDict = m_objNsfReader.getFolders(p_objMailBoxId, ref blIsFolderListRead, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
                }
                // An empty table counts as failure only for "Join" scans; a "Merge" scan with no
                // folders still returns the read flag.
                if (m_FolderDict == null || (m_FolderDict.Count == 0 && p_operation == "Join"))
                {
                    m_objLogFile.LogDebug("yes error");
                    return false;
                }
            }
            catch (Exception e)
            {
                blIsFolderListRead = false;
                m_objLogFile.LogError(CLASS_NAME, strLogMethod, e);
            }

            return blIsFolderListRead;
        }


        /// <summary>
        /// Builds the Folder for one view name: display name, parent ID, type, system flag and full
        /// path. It records the folder in m_FolderObjDict and raises it. Returns false for a
        /// skipped "($All)" view or any failure.
        /// </summary>
        private bool WorkOnFolder(string StrView, Filter p_objFilter, MailboxID p_objMailBoxId,
            string p_MailboxName)
        {
            NotesView oView = null;
            bool retval = false;
            try
            {
                try
                {
                    // The "($All)" view is skipped only when a filter is given that excludes all
                    // documents; with no filter it is processed.
                    if (StrView == "($All)")
                    {
                        if (p_objFilter != null && p_objFilter.bAllDocument == false)
                            return false;
                    }
                    // A view lookup failure is swallowed; the Folder is still built, and oView
                    // simply stays null, so no COM release is needed.
                    oView = m_objNsfReader.m_objNotesDB.GetView(StrView);
                }
                catch (Exception ex) { }


                Folder objFolder = new Folder();
                objFolder.m_folderPath = StrView;
                try
                {
                    // A view missing from m_FolderDict leaves m_objFolderID null, and reading its
                    // ID further down then throws, so the method returns false without raising the
                    // folder.
                    objFolder.m_objFolderID = m_FolderDict[StrView];
                }
                catch (Exception ex) { }
                objFolder.m_strMailboxName = Path.GetFileNameWithoutExtension(SrcNSFFile);

                string key;
                MailItem objMailItem;
                // Nested views are named with backslashes: the text after the last one is the
                // folder name, and the text before it names the parent.
                if (StrView.Contains("\\"))
                {
                    int Index = StrView.LastIndexOf("\\");

                    objFolder.m_strFolderName = StrView.Substring(Index + 1);
                    FolderID objParentFolderId = null;
                    // The parent lookup may generate and store a new ID for a parent that has no
                    // view of its own; see getParentFolderID.
                    objParentFolderId = getParentFolderID(StrView.Substring(0, Index));
                    if (objParentFolderId != null)
                        objFolder.m_parentFolderID = objParentFolderId.m_strFolderID;
                    else
                    {
                        m_objLogFile.LogError(CLASS_NAME, "", "parent folder is null of folder" + StrView);
                    }
                    if (p_objFilter != null && p_objFilter.bIsFolderMapping)
                    {
                        #region -FolderMapping
                        // Mapping keys are matched in upper case, so the map's keys must be stored
                        // upper-cased for any rename to apply.
                        string folder = objFolder.m_strFolderName.ToUpper();

                        string MappedFolder = "";

                        if (p_objFilter.objMapFoldDictionary.ContainsKey(folder))
                            MappedFolder = p_objFilter.objMapFoldDictionary[folder];
                        else
                            MappedFolder = objFolder.m_strFolderName;

                        // Each path part is mapped on its own. For example, "Projects\Old" with
                        // the map {"OLD": "Archive"} becomes the path "Projects\Archive", and the
                        // folder name becomes "Archive".
                        string[] FolderList = objFolder.m_folderPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);


                        string strMappedPath = "";
                        string strPathPart = string.Empty;

                        for (int index = 0; index < FolderList.Length; index++)
                        {
                            strPathPart = FolderList[index].ToUpper();
                            if (p_objFilter.objMapFoldDictionary.ContainsKey(strPathPart))
                                strMappedPath = strMappedPath + p_objFilter.objMapFoldDictionary[strPathPart] + "\\";
                            else
                                strMappedPath = strMappedPath + FolderList[index] + "\\";
                        }

                        strMappedPath = strMappedPath.TrimEnd('\\');

                        objFolder.m_strFolderName = MappedFolder;
                        objFolder.m_folderPath = strMappedPath;
                        #endregion
                    }
                }
                else
                {
                    objFolder.m_strFolderName = StrView;

                    
                    // System views in the form "($Name)" lose their brackets and dollar sign, so
                    // "($Inbox)" becomes "Inbox" before the renames below.
                    if (objFolder.m_strFolderName.Contains("($") && objFolder.m_strFolderName.Contains(")"))
                    {
                        objFolder.m_strFolderName = objFolder.m_strFolderName.TrimEnd(')');
                        objFolder.m_strFolderName = objFolder.m_strFolderName.TrimStart('(');
                        objFolder.m_strFolderName = objFolder.m_strFolderName.TrimStart('$');
                    }
                    // These renames apply only to top-level views, turning the Notes names into
                    // the usual mailbox folder names.
                    if (objFolder.m_strFolderName == "Meetings")
                        objFolder.m_strFolderName = "Calendar";
                    if (objFolder.m_strFolderName == "People")
                        objFolder.m_strFolderName = "Contacts";
                    if (objFolder.m_strFolderName == "Sent")
                        objFolder.m_strFolderName = "Sent Items";
                    if (objFolder.m_strFolderName == "All")
                        objFolder.m_strFolderName = "All Documents";

                    if (p_objFilter != null && p_objFilter.bIsFolderMapping)
                    {
                        if (p_objFilter.objMapFoldDictionary.ContainsKey(objFolder.m_strFolderName.ToUpper()))
                            objFolder.m_strFolderName = p_objFilter.objMapFoldDictionary[objFolder.m_strFolderName.ToUpper()];

                    }

                    objFolder.m_folderPath = objFolder.m_strFolderName;
                    // Top-level folders take the mailbox ID as their parent ID, so they hang
                    // directly under the mailbox.
                    objFolder.m_parentFolderID = p_objMailBoxId.m_strMailboxID;
                }

                // The type is chosen from the original view name, not the mapped display name, so
                // folder mapping never changes a folder's type.
                switch (StrView)
                {
                    case "Calendar":
                    case "($Meetings)":
                        objFolder.m_FolderType = FolderType.Calendar;
                        break;
                    case "($Contacts)":
                    case "My Contacts":
                    case "($People)":
                    case "(My Contacts)":
                    case "(Recent Contacts)":
                        objFolder.m_FolderType = FolderType.Contact;
                        break;
                    case "Groups":
                        objFolder.m_FolderType = FolderType.DistributionList;
                        break;
                    case "($Journal)":
                        objFolder.m_FolderType = FolderType.Journal;
                        break;
                    case "($All)":
                        objFolder.m_FolderType = FolderType.Folder;
                        break;
                    case "($ToDo)":
                        objFolder.m_FolderType = FolderType.ToDo;
                        break;
                    default:
                        objFolder.m_FolderType = FolderType.Folder;
                        break;
                }
                key = objFolder.m_objFolderID.m_strFolderID;
                objMailItem = new MailItem();
                // The full path is wrapped as "\\<mailbox>\<path>\", for example
                // "\\mail.nsf\Inbox\" for the Inbox of mail.nsf.
                objFolder.m_folderPath = "\\\\" + p_MailboxName + "\\" + objFolder.m_folderPath + "\\";
                objMailItem.FolderObj = objFolder;
                m_objLogFile.LogInformation("folder id-----" + key + "  Name= " + StrView);
                // The first entry for a folder ID is kept; a later view with the same ID neither
                // replaces it nor fails.
                if (!m_FolderObjDict.ContainsKey(key))
                    m_FolderObjDict.Add(key, objMailItem);
                // Set to the number of known folders minus one, not to a count of items in this
                // folder.
                objFolder.FolderItemCount = (m_FolderDict.Count - 1);
                if (eGetFolder != null)
                {
                    // Marks the built-in Notes views as system folders; everything else, including
                    // user folders and "($All)", is not.
                    switch (StrView)
                    {
                        case "($Alarms)":
                        case "($Calendar)":
                        case "($Drafts)":
                        case "($Inbox)":
                        case "($Inbox-Catagorized1)":
                        case "($Journal)":
                        case "($JunkMail)":
                        case "($Meetings)":
                        case "($MAPIUseContacts)":
                        case "($People)":
                        case "($Sent)":
                        case "($Trash)":
                        case "($ToDo)":
                        case "Groups":
                        case "(Groups Calendars)":
                        case "(Rules)":
                            objFolder.m_isSystemFolder = true;
                            break;
                        default:
                            objFolder.m_isSystemFolder = false;
                            break;
                    }
                    if (p_objFilter != null && p_objFilter.bIsIncludeFoldList)
                    {
                        if (IsFolderInclude(p_objFilter, StrView))
                            eGetFolder(objFolder);
                    }
                    else
                        eGetFolder(objFolder);
                }
                else
                {
                    m_objLogFile.LogError(CLASS_NAME, " WorkOnFolder ", "eGetFolder event is null :");
                }

                // Releases the COM view so the Notes object is not held until garbage collection.
                if (oView != null)
                {
                    Marshal.ReleaseComObject(oView);
                }
                oView = null;
                retval = true;
            }
            catch (Exception ex)
            {
                retval = false;
                m_objLogFile.LogError(CLASS_NAME, " WorkOnFolder [For Loop] :", ex);
            }
            return retval;
        }
        /// <summary>
        /// Returns the FolderID for a parent path, walking up one level at a time until a known
        /// folder is found. For "A\B\C" with none known, it tries "A\B" and then "A", creates a new
        /// ID for "A" and stores it. An empty path or a failure yields null.
        /// </summary>
        private FolderID getParentFolderID(String p_ParentFolder)
        {
            FolderID objFolderID = null;
            string FolderID = string.Empty;
            try
            {
                if (!String.IsNullOrEmpty(p_ParentFolder))
                {
                    if (m_FolderDict.ContainsKey(p_ParentFolder))
                    {
                        objFolderID = m_FolderDict[p_ParentFolder];
                    }
                    else
                    {
                        if (p_ParentFolder.Contains("\\"))
                        {
                            string subStr = p_ParentFolder.Substring(0, p_ParentFolder.LastIndexOf("\\"));
                            objFolderID = getParentFolderID(subStr);
                        }
                        else
                        {
                            // A generated ID needs m_MailBoxObj; if no mailbox has been raised,
                            // this throws, the catch swallows it, and null is returned.
                            FolderID = Guid.NewGuid().ToString();
                            objFolderID = new FolderID(m_MailBoxObj.m_objMailboxID.m_strReaderID, m_MailBoxObj.m_objMailboxID.m_strMailboxID, FolderID, FolderType.Folder);
                            m_FolderDict.Add(p_ParentFolder, objFolderID);
                        }
                    }
                }

            }
            catch (Exception ex) { }
            return objFolderID;
        }
        #region IReader2 Members

        /// <summary>
        ///  Gets the mail.
        /// </summary>
        /// <param name="p_objParams">The obj param.</param>
        /// <param name="p_objMailID">The obj mail I d.</param>
        /// <returns>mail</returns>
        Mail IReader2.GetMail(GetParams p_objParams, MailID p_objMailID)
        {
            // Builds one mail from its recorded EML file; the attachment filter applies only when
            // parameters are given.
            String MethodName = "IReader.GetMail()";
            Mail ObjMailContent = null;
            string mailUniqualId = string.Empty;
            string Guid = string.Empty;
            string folderId = string.Empty;
            AttachFilterOptions objAttach = null;
            try
            {
                if (p_objParams != null)
                {
                    objAttach = p_objParams.AttachFilter;
                }

                // The folder ID selects the MailItem whose MailList holds the EML path, so this
                // works only for mails recorded by an advanced scan or restored state.
                folderId = p_objMailID.m_objFolderID.m_strFolderID;
                mailUniqualId = p_objMailID.GetUniqueID();
                ObjMailContent = convertToMail(mailUniqualId, folderId, objAttach);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return ObjMailContent;

        }

        /// <summary>
        /// Gets the mail list.
        /// </summary>
        /// <param name="p_objMailIDs">The obj mail I ds.</param>
        /// <returns></returns>
        uint IReader2.GetMailList(GetParams p_objParams, MailID[] p_objMailIDs)
        {
            // Raises each mail that could be converted, but returns the length of the input array,
            // so the count includes IDs that produced no mail.
            String MethodName = "IReader.GetMailList()";
            string folderId = string.Empty;
            string mailUniqualId = string.Empty;
            uint count = 0;
            AttachFilterOptions objAttach = null;
            try
            {
                count = (uint)p_objMailIDs.Length;

                if (p_objParams != null)
                {
                    objAttach = p_objParams.AttachFilter;
                }
                foreach (MailID MailID in p_objMailIDs)
                {
                    folderId = MailID.m_objFolderID.m_strFolderID;
                    mailUniqualId = MailID.GetUniqueID();
                    Mail objMail = convertToMail( mailUniqualId,folderId,objAttach);
                    if (eGetMail != null && objMail != null)
                        eGetMail(objMail);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return count;
        }

        /// <summary>
        /// Gets the calendar.
        /// </summary>
        /// <param name="p_objParams">The p_obj params.</param>
        /// <param name="p_objCalendarID">The p_obj calendar ID.</param>
        /// <returns>returns the calendar</returns>
        AppointmentItem IReader2.GetCalendar(GetParams p_objParams, AppointmentID p_objCalendarID)
        {
            String MethodName = "IReader2.GetCalendar()";
            AppointmentItem ObjCalContent = null;
            try
            {
                // p_objParams must be non-null: its mode is read first, and a null makes the call
                // log the error and return null.
                Mode mode = p_objParams.EnumMode;
                ObjCalContent = m_objNsfReader.GetCalendarFromID(p_objCalendarID, false, mode);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return ObjCalContent;
        }

        /// <summary>
        /// Gets the calendar list.
        /// </summary>
        /// <param name="p_objCalendarIDs">The AppointmentID.</param>
        /// <returns>returns calendar list</returns>
        uint IReader2.GetCalendarList(GetParams p_objParams, AppointmentID[] p_objCalendarIDs)
        {
            String MethodName = "IReader2.GetCalendarList()";
            try
            {
                Mode mode = p_objParams.EnumMode;
                foreach (AppointmentID CalID in p_objCalendarIDs)
                {
                    // List variants pass true where single lookups pass false, and discard the
                    // returned item, so these items reach callers only through the inner reader's
                    // events.
                    m_objNsfReader.GetCalendarFromID(CalID, true, mode);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            // Returns the number of IDs requested, not the number found. This line is outside the
            // try, so a null array throws NullReferenceException to the caller.
            return (uint)p_objCalendarIDs.Length;
        }
        /// <summary>
        /// Gets the contact.
        /// </summary>
        /// <param name="p_objParams">The p_obj params.</param>
        /// <param name="p_objContactID">The p_obj contact ID.</param>
        /// <returns></returns>
        ContactItem IReader2.GetContact(GetParams p_objParams, ContactID p_objContactID)
        {
            String MethodName = "IReader2.GetContact()";
            ContactItem ObjContactContent = null;
            try
            {
                Mode mode = p_objParams.EnumMode;
                // Contacts, like calendar entries, need the mode from the parameters; journals and
                // tasks below are fetched without a mode.
                ObjContactContent = m_objNsfReader.GetContactFromID(p_objContactID, false, mode);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }

            return ObjContactContent;


        }

        /// <summary>
        /// Gets the contact list.
        /// </summary>
        /// <param name="p_objContactIDs">The contact ids.</param>
        /// <returns></returns>
        uint IReader2.GetContactList(GetParams p_objParams, ContactID[] p_objContactIDs)
        {
            String MethodName = "IReader2.GetContactList()";
            try
            {
                Mode mode = p_objParams.EnumMode;
                foreach (ContactID ContactID in p_objContactIDs)
                {
                    m_objNsfReader.GetContactFromID(ContactID, true, mode);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return (uint)p_objContactIDs.Length;
        }

        JournalItem IReader2.GetJournal(GetParams p_objParams, JournalID p_objJournalID)
        {
            String MethodName = "IReader2.GetJournal()";
            JournalItem ObjJournalContent = null;
            try
            {
                // Unlike calendar and contact lookups, this needs no parameters, so a null
                // p_objParams works here.
                ObjJournalContent = m_objNsfReader.GetJournalFromID(p_objJournalID, false);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return ObjJournalContent;
        }

        uint IReader2.GetJournalList(GetParams p_objParams, JournalID[] p_objJournalIDs)
        {
            String MethodName = "IReader2.GetJournalList()";
            try
            {
                foreach (JournalID JID in p_objJournalIDs)
                {
                    m_objNsfReader.GetJournalFromID(JID, true);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return (uint)p_objJournalIDs.Length;
        }

        /// <summary>
        /// Gets the note.
        /// </summary>
        /// <param name="p_objNoteID">The note object Id.</param>
        /// <returns>NoteObject</returns>
        NoteItem IReader2.GetNote(GetParams p_objParams, NoteID p_objNoteID)
        {
            // Notes are not read from NSF files by this reader; both note members always throw
            // NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the note list.
        /// </summary>
        /// <param name="p_objNotesIDs">The note i ds.</param>
        /// <returns></returns>
        uint IReader2.GetNoteList(GetParams p_objParams, NoteID[] p_objNotesIDs)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the task.
        /// </summary>
        /// <param name="p_objTaskID">The task id.</param>
        /// <returns>The Task Object</returns>
        TaskItem IReader2.GetTask(GetParams p_objParams, TaskID p_objTaskID)
        {
            String MethodName = "IReader2.GetTask()";
            TaskItem ObjTaskContent = null;
            try
            {
                ObjTaskContent = m_objNsfReader.GetTaskFromID(p_objTaskID, false);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return ObjTaskContent;
        }

        /// <summary>
        /// Gets the task list.
        /// </summary>
        /// <param name="p_objTaskIDs">The task ids.</param>
        /// <returns>The number of Tasks</returns>
        uint IReader2.GetTaskList(GetParams p_objParams, TaskID[] p_objTaskIDs)
        {
            String MethodName = "IReader2.GetTaskList()";
            try
            {
                foreach (TaskID TID in p_objTaskIDs)
                {
                    m_objNsfReader.GetTaskFromID(TID, true);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return (uint)p_objTaskIDs.Length;
        }

        /// <summary>
        /// Gets the folder items.
        /// </summary>
        /// <param name="p_objFolderID">The folder id.</param>
        /// <returns>Count</returns>
        uint IReader2.GetFolderItems(GetParams p_objGetParam, FolderID p_objFolderID)
        {
            // Reads one folder's items: from the database through the inner reader for a normal
            // scan, or from the recorded EML files after an advanced scan.
            String MethodName = "IReader2.GetFolderItems()";
            Filter objfilter = null;
            string folderUniqID = string.Empty;
            uint count = 0;
            Dictionary<string, MailItem> dictionary = null;
            AttachFilterOptions objAttach = null;
            try
            {
                // A null parameter object gives the default all-types filter, so folder reads
                // still work without parameters.
                objfilter = SetFilter(p_objGetParam != null ? p_objGetParam.ObjectFilter : null);
                folderUniqID = p_objFolderID.m_strFolderID;
                if (p_objGetParam != null)
                {
                    // The mode given here is kept in m_Mode and also applies to later
                    // IReader.GetFolderItems calls.
                    m_Mode = p_objGetParam.EnumMode;
                    objAttach = p_objGetParam.AttachFilter;
                }
                dictionary = new Dictionary<string, MailItem>();
                if (!m_IsAdvancedScan)
                {
                    if (p_objFolderID != null)
                    {
                        String key = p_objFolderID.m_strFolderID;
                        // Only folders recorded in m_FolderObjDict are read; an unknown ID returns
                        // zero without touching the database.
                        if (m_FolderObjDict.ContainsKey(key))
                        {
                            MailItem objMailItem = m_FolderObjDict[key];
                            Folder objFolder = objMailItem.FolderObj;
                            string FolderPath = string.Empty;
                            // Prefers the database view name found in m_FolderDict; the display
                            // path built by WorkOnFolder is only the fallback.
                            FolderPath = GetFolderPathFromID(p_objFolderID);
                            if (String.IsNullOrEmpty(FolderPath))
                            {
                                FolderPath = objFolder.m_folderPath;
                            }
                            // Sent or trash folders excluded by the filter return zero here.
                            if (!IsFolderExclude(objfilter, p_objFolderID))
                                count = m_objNsfReader.GetFolderItems(p_objFolderID, objfilter, m_Mode, FolderPath, ref dictionary, objAttach);
                        }
                    }
                }
                else
                {
                    count = convertToMail(p_objFolderID, p_objGetParam);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            finally
            {
                dictionary = null;
            }
            return count;


        }

        /// <summary>
        /// Searches m_FolderDict for the entry whose FolderID equals the given one under the ==
        /// operator and returns its view name, or null when none matches.
        /// </summary>
        private string GetFolderPathFromID(FolderID p_objFolderID)
        {
            try
            {
                if (m_FolderDict == null)
                    return null;
                foreach (KeyValuePair<string, FolderID> Key in m_FolderDict)
                {
                    if (Key.Value == p_objFolderID)
                    {
                        return Key.Key.ToString();
                    }
                }
            }
            catch (Exception ex) {
                m_objLogFile.LogError(CLASS_NAME, "GetKeyFromDictonary ", ex);
            }
            return null;
        }

        /// <summary>
        /// Advanced-scan folder read: converts each EML recorded for the folder into a Mail and
        /// raises it, and then raises a completion event. The returned count covers only mails
        /// raised, so it is zero when no mail handler is attached.
        /// </summary>
        private uint convertToMail(FolderID p_FolderID, GetParams p_GetParmsobj)
        {
            string MethodName = "converToMail";
            Mail mailObject = null;
            Conversion ObjConverObj = null;
            int count = 0;
            int IntTotalCount = 0;
            string folderId = string.Empty;

            AttachFilterOptions objAttach = null;
            try
            {
                // The converter needs both the source file and the EML folder; one instance serves
                // the whole folder.
                ObjConverObj = new Conversion(m_strNSFFile, m_strEmlFolder);

                if (p_GetParmsobj != null)
                {
                    objAttach = p_GetParmsobj.AttachFilter;
                }
                if (p_FolderID != null)
                {
                    folderId = p_FolderID.m_strFolderID;
                    if (m_FolderObjDict.ContainsKey(folderId))
                    {
                        MailItem objMailItem = null;
                        objMailItem = m_FolderObjDict[folderId];
                        Dictionary<String, String> dictUniqIdToEmlPath = new Dictionary<string, string>();
                        dictUniqIdToEmlPath = objMailItem.MailList;
                        // The completion event reports the number of recorded mails, which can
                        // differ from the returned count when no mail handler is attached.
                        count = dictUniqIdToEmlPath.Count;
                        if (count != 0)
                        {
                            foreach (String uniqmailId in dictUniqIdToEmlPath.Keys)
                            {
                                String  strEmlPath = dictUniqIdToEmlPath[uniqmailId];

                                mailObject = ObjConverObj.EMlToMailObject(strEmlPath, uniqmailId, objAttach);
                                if (eGetMail != null)
                                {
                                    eGetMail(mailObject);
                                    IntTotalCount++;
                                }
                            }

                        }
                    }
                    // Completion is raised even for a folder ID missing from m_FolderObjDict, with
                    // a count of zero.
                    if (eFolderItemsCompletion != null)
                    {
                        ClsFolderCompletion objCom = new ClsFolderCompletion();
                        objCom.m_objFolderID = p_FolderID;
                        objCom.m_uiFolderItemsCnt = (uint)count;
                        eFolderItemsCompletion(objCom);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, "advance scan ", ex);
            }
            finally
            {
                ObjConverObj = null;
            }
            return (uint)IntTotalCount;
        }

        /// <summary>
        /// Converts one recorded EML into a Mail and stamps it with a MailID rebuilt from the
        /// unique ID and the folder's display path. Returns null when the folder or mail is not
        /// recorded, or when conversion fails.
        /// </summary>
        private Mail convertToMail(string p_UniqMailId, string p_FolderID, AttachFilterOptions p_ObjAttach)
        {
            string MethodName = "converToMail";
            string strEmlPath = string.Empty;
            Mail mailObject = null;
            Conversion ObjConverObj = new Conversion(m_strNSFFile, m_strEmlFolder);
            Dictionary<String, String> dictUniqIdToEmlPath = new Dictionary<string, string>();
            try
            {
                if (m_FolderObjDict.ContainsKey(p_FolderID))
                {
                    MailItem objMailItem = null;
                    objMailItem = m_FolderObjDict[p_FolderID];
                    dictUniqIdToEmlPath = objMailItem.MailList;
                    if (dictUniqIdToEmlPath.ContainsKey(p_UniqMailId))
                    {
                        strEmlPath = dictUniqIdToEmlPath[p_UniqMailId];

                        mailObject = ObjConverObj.EMlToMailObject(strEmlPath, p_UniqMailId, p_ObjAttach);
                        // The ID is rebuilt from the unique ID string so the returned mail carries
                        // the same identity the caller used to request it.
                        mailObject.m_objMail_ID = TORTEZA.SysMessagingItems.MailID.GetMailIDObject(p_UniqMailId);                        
                        mailObject.m_strFolderPath = objMailItem.FolderObj.m_folderPath;
                    }

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, "advance scan ", ex);
            }
            finally
            {
                ObjConverObj = null;
            }
            return mailObject;
        }

        /// <summary>
        /// Forwarding handlers for conversion events: a mail or attachment is passed on only when a
        /// handler is attached.
        /// </summary>
        void ConversionObj_OnMailFound(Mail p_MailObj)
        {
            if (eGetMail != null)
            {
                eGetMail(p_MailObj);
            }
        }
        void ConversionObj_OnAttachmentFound(Attachment p_AttachObj)
        {
            if (eGetAttachment != null)
            {
                eGetAttachment(p_AttachObj);
            }
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// Resets this instance.
        /// </summary>
        void IReader.Reset()
        {
            // Clears the inner reader's stop flag so a reader halted by StopProcess can scan
            // again.
            String MethodName = "Reset";
            try
            {
                m_objNsfReader.m_bStopFlag = false;
            }
            catch (Exception eX)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, eX);
            }
        }

        /// <summary>
        /// Gets the attachment for the Attachment ID.
        /// </summary>
        /// <param name="p_objAttachmentID">The attachment ID object.</param>
        /// <returns>Attachment Object</returns>
        Attachment IReader.GetAttachment(AttachmentID p_objAttachmentID)
        {
            // Finds the EML file of the owning mail by its unique ID and extracts the requested
            // attachment from it. Returns null when no EML is recorded for that mail.
            String MethodName = "IReader.GetAttachment()";
            Attachment AttachObj = null;
            string attachUid = string.Empty;
            string Emailid = string.Empty;
            string emlPath = string.Empty;

            try
            {
                attachUid = p_objAttachmentID.m_strAttachmentID;
                // The item ID must be a MailID; attachments of other item types throw here, which
                // is logged, and null is returned.
                MailID objMailID = (MailID)p_objAttachmentID.m_objItemID;
                Emailid = objMailID.GetUniqueID();
                emlPath = getEmlPathFromMailId(Emailid);
                Conversion ObjConvObj = new Conversion(m_strNSFFile, m_strEmlFolder);
                if (!string.IsNullOrEmpty(emlPath))
                    AttachObj = ObjConvObj.getAttachmentFromID(p_objAttachmentID, emlPath);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return AttachObj;
        }

        /// <summary>
        /// Searches every folder's MailList for the mail and returns the first EML path found, or
        /// an empty string when the ID is empty or unknown.
        /// </summary>
        private string getEmlPathFromMailId(String p_MailID)
        {
            string MethodName = "getEmlPathFromMailId()";
            String EmlPath = string.Empty;
            try
            {
                if (!String.IsNullOrEmpty(p_MailID))
                {
                    if (m_FolderObjDict != null && m_FolderObjDict.Count != 0)
                    {
                        foreach (MailItem MailItemObj in m_FolderObjDict.Values)
                        {
                            Dictionary<String, String> dictUniqIdToEmlPath = new Dictionary<string, string>();
                            dictUniqIdToEmlPath = MailItemObj.MailList;
                            if (dictUniqIdToEmlPath.ContainsKey(p_MailID))
                            {
                                EmlPath = dictUniqIdToEmlPath[p_MailID];
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {

                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            
            }
            return EmlPath;
        }

        /// <summary>
        /// Raises every attachment that could be extracted; the count includes only attachments
        /// actually raised, so it is zero when no handler is attached.
        /// </summary>
        uint IReader.GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds)
        {
            Conversion ObjConvObj = null;
            Attachment objAttach = null;
            uint counter = 0;
            String MethodName = "IReader.GetAttachmentsFromAttachmentIds()";
            string EmailId = string.Empty;
            string EmlPath = string.Empty;
            try
            {
                ObjConvObj = new Conversion(m_strNSFFile, m_strEmlFolder);

                foreach (AttachmentID ID in p_objAttachmentIds)
                {
                    objAttach = null;
                    MailID MailId = (MailID)ID.m_objItemID;
                    EmailId = MailId.GetUniqueID();
                    EmlPath = getEmlPathFromMailId(EmailId);
                    if (!String.IsNullOrEmpty(EmlPath))
                        objAttach = ObjConvObj.getAttachmentFromID(ID, EmlPath);
                   
                    if (eGetAttachment != null && objAttach != null)
                    {
                        eGetAttachment(objAttach);
                        counter++;
                    }
                }
            }

            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return counter;
        }
        /// <summary>
        /// Gets the folder items.
        /// </summary>
        /// <param name="p_objFolderID">The folder id.</param>
        /// <returns>count</returns>
        uint IReader.GetFolderItems(FolderID p_objFolderID)
        {
            // Same two paths as the IReader2 variant, but with the default all-types filter and no
            // attachment filter, and with no sent or trash exclusion check.
            String MethodName = "IReader.GetFolderItems()";
            uint count = 0;
            try
            {
                if (p_objFolderID != null)
                {
                    String key = p_objFolderID.m_strFolderID;
                    if (m_FolderObjDict.ContainsKey(key))
                    {
                        MailItem objMailItem = m_FolderObjDict[key];
                        Folder objFolder = objMailItem.FolderObj;
                        // Falls back to the folder's display path when the view name is not found
                        // in m_FolderDict.
                        string FolderPath = GetFolderPathFromID(p_objFolderID) ?? objFolder.m_folderPath;
                        Dictionary<string, MailItem> dictionary = new Dictionary<string, MailItem>();
                        if (!m_IsAdvancedScan)
                            count = m_objNsfReader.GetFolderItems(p_objFolderID, SetFilter(null), m_Mode, FolderPath, ref dictionary, null);
                        else
                            count = convertToMail(p_objFolderID, null);
                        dictionary = null;
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            finally
            {
                p_objFolderID = null;
            }
            return count;

        }
        /// <summary>
        /// Gets all mail boxes.
        /// </summary>
        /// <returns>count</returns>
        uint IReader.GetAllMailBoxes()
        {
            // Raises the single mailbox set during Scan if there is one, and reports one mailbox
            // whether or not it was raised.
            String MethodName = "IReader.GetAllMailBoxes()";
            try
            {
                if (m_MailBoxObj != null)
                {
                    if (eGetMailbox != null)
                        eGetMailbox(m_MailBoxObj);

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return 1;
        }

        /// <summary>
        /// Gets all folders.
        /// </summary>
        /// <param name="p_objMailBoxId">The mail box Id.</param>
        /// <returns></returns>
        uint IReader.GetAllFolders(MailboxID p_objMailBoxId)
        {
            // Raises every recorded folder and returns the number recorded, even when no handler
            // is attached to receive them.
            int count = 0;
            String MethodName = "IReader.GetAllFolders";
            try
            {
                if (m_FolderObjDict.Count != 0)
                {
                    count = m_FolderObjDict.Values.Count;
                    foreach (MailItem item in m_FolderObjDict.Values)
                    {
                        Folder objFolder = item.FolderObj;
                        if (eGetFolder != null)
                            eGetFolder(objFolder);
                    }
                }
            }

            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return (uint)count;
        }

        /// <summary>
        /// Retrieves a sub type. Subtype defines various types of exchanges.
        /// </summary>
        /// <returns></returns>
        string IReader.GetReaderSubType()
        {
            
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the mail.
        /// </summary>
        /// <param name="p_objMailId">The mail id.</param>
        /// <returns></returns>
        Mail IReader.GetMail(MailID p_objMailId)
        {
            // Mail lookup without an attachment filter. If the mail is not recorded, convertToMail
            // returns null, stamping the ID throws, and the call logs the error and returns null.
            String MethodName = "IReader.GetMail()";
            Mail ObjMailContent = null;
            string mailUniqualId = string.Empty;
            string Guid = string.Empty;
            string folderId = string.Empty;
            string topLevelFolderId = string.Empty;
            string MailUniqueId = string.Empty;
            try
            {
                MailUniqueId = p_objMailId.GetUniqueID();
                folderId = p_objMailId.m_objFolderID.m_strFolderID;
                mailUniqualId = p_objMailId.m_strMailID;
                ObjMailContent = convertToMail(MailUniqueId, folderId, null);
                ObjMailContent.m_objMail_ID = TORTEZA.SysMessagingItems.MailID.GetMailIDObject(MailUniqueId);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return ObjMailContent;
        }

        /// <summary>
        /// Gets the mail list.
        /// </summary>
        /// <param name="p_objMailId">The mail ids.</param>
        /// <returns> the mail in the data list </returns>
        uint IReader.GetMailList(MailID[] p_objMailId)
        {
            // Skips mails that are not recorded, but still returns the length of the input array.
            String MethodName = "IReader.GetMailList()";
            string folderId = string.Empty;
            string topLevelFolderId = string.Empty;
            string mailUniqualId = string.Empty;
            Mail ObjMailContent = null;
            int intCount = 0;
            try
            {
                intCount = p_objMailId.Length;
                foreach (MailID MailIDs in p_objMailId)
                {
                    folderId = MailIDs.m_objFolderID.m_strFolderID;
                    mailUniqualId = MailIDs.GetUniqueID();
                    ObjMailContent = convertToMail(mailUniqualId, folderId, null);
                    if (ObjMailContent == null)
                        continue;
                    ObjMailContent.m_objMail_ID = TORTEZA.SysMessagingItems.MailID.GetMailIDObject(mailUniqualId);
                    if (eGetMail != null)
                    {
                        eGetMail(ObjMailContent);
                    }

                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return (uint)intCount;
        }
        public Guid GetReaderGuid()
        {
            return m_objGuid;
        }
        /// <summary>
        /// Scans for Messages.
        /// </summary>
        /// <param name="p_objScanParams">Scan Parameters containing information on scan</param>
        /// <returns>bool - true if found else false</returns>
        bool IReader.Scan(ScanParams p_objScanParams)
        {
            // Runs a full scan: sets up the filter and SMTP address format, optionally decrypts a
            // copy, loads the session, opens the database and raises the mailbox, then reads the
            // folders. For an advanced scan it also reads every folder's items. Returns true only
            // when each of those stages succeeded.
            string MethodName = "IReader.Scan()";
            bool retval = false;
            MailboxID objMailBoxID = null;
            Dictionary<string, string> dict = null;
            Filter objFilters = null;
            string strType = string.Empty;
            bool IsJournalTemplate = false;
            try
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, "in scan");
                // A pool size of zero selects "Join", which makes an empty folder table fail in
                // getNSFFolders; any other size selects "Merge".
                if (p_objScanParams.m_iNumOfThreadsInPool == 0)
                {
                    strType = "Join";
                }
                else
                    strType = "Merge";
                // Built in its own try, so a failure here is logged and the scan still continues.
                m_objSMTPAddrCls = new SMTPAddressClass(m_strDominoServerName, m_strDominoClientPassword, m_strNSFFile, m_objNsfReader);
            }
            catch (Exception ex) { m_objLogFile.LogError(CLASS_NAME, MethodName + ": SMTPAddressClass Obj creation", ex); }
            try
            {
                // The filter must exist before the SMTP format, because SetSMTPFormat reads its
                // SMTP and CSV settings.
                objFilters = SetProperties(p_objScanParams);
                SetSMTPFormat(objFilters);
                #region Encryption


                m_objLogFile.LogError(CLASS_NAME, MethodName, "after set filters");
                if (p_objScanParams.m_objGetParams != null && p_objScanParams.m_objGetParams.ObjectFilter != null)
                {
                    if (p_objScanParams.m_objGetParams.ObjectFilter.bIsEncryption)
                    {
                        // Decrypts a copy with an empty password and points the inner reader at
                        // it; the copy's path replaces m_strNSFFile for the rest of the scan.
                        this.RemoveEncryption(m_strNSFFile, "");
                        m_objNsfReader.m_strNSFName = m_strNSFFile;
                    }
                }
                #endregion
                m_objLogFile.LogError(CLASS_NAME, MethodName, "Scan started");
                // The mailbox ID built here uses the reader GUID; CheckAllDocumentOption builds
                // its own from the replica ID for the mailbox it raises.
                objMailBoxID = new MailboxID(GetReaderGuid().ToString(), Convert.ToString(m_strNSFFile.GetHashCode()));

                // Without a session nothing can be read, so the scan ends with false; the finally
                // block still runs.
                LoadDLLOnce();
                if (m_objNotesSession == null)
                    return retval;
                // Opens the database, raises the mailbox and, for journal templates, forces all
                // documents on and selects GetAllFolder.
                retval = CheckAllDocumentOption(ref objFilters, out IsJournalTemplate);
                if (retval)
                {
                    // A stop requested before folder reading ends the scan with false.
                    if (m_objNsfReader.m_bStopFlag)
                        return false;
                    // Folders are named after the original file name, even when a decrypted copy
                    // is being read.
                    retval = getNSFFolders(objMailBoxID, System.IO.Path.GetFileName(SrcNSFFile), strType, objFilters, IsJournalTemplate);
                    m_objLogFile.LogError(CLASS_NAME, MethodName, "getFolderCompleted ");
                    m_objNsfReader.m_MailBoxName = Path.GetFileName(m_strNSFFile);

                    // HTML output is turned off when the Notes build version is below 358.
                    if (objFilters.bIsHTML)
                    {
                        if (m_objNotesSession.NotesBuildVersion < 358)
                            objFilters.bIsHTML = false;
                    }

                    // Advanced scan: sets the flag that routes later item reads to EML conversion,
                    // resets the inner reader's item counter and reads the items of every listed
                    // folder.
                    if (p_objScanParams.m_objScanType == ScanType.Advanced)
                    {
                        ReadSystemTimeZones();
                        m_IsAdvancedScan = true;
                        m_objNsfReader.m_CurrentItemCount = 0;
                        if (m_FolderDict != null)
                        {

                            // Each folder has its own try, so one failing folder is logged and the
                            // loop moves on to the next.
                            foreach (string Key in m_FolderDict.Keys)
                            {
                                FolderID objFolderId = null;
                                try
                                {
                                    dict = new Dictionary<string, string>();

                                    // A stop request marks the scan incomplete and leaves the
                                    // loop; the result then comes from that flag.
                                    if (m_objNsfReader.m_bStopFlag)
                                    {
                                        m_objNsfReader.m_bIsScanCompleted = false;
                                        break;
                                    }
                                    if (p_objScanParams.m_objGetParams != null)
                                    {

                                        // As in WorkOnFolder, "($All)" is read only when the
                                        // filter asks for all documents.
                                        if (Key == "($All)")
                                        {
                                            if (objFilters != null)
                                            {
                                                if (objFilters.bAllDocument == false)
                                                {
                                                    continue; //dont scan objAll
                                                }
                                            }
                                        }
                                        if (objFilters != null)
                                        {
                                            objFolderId = m_FolderDict[Key];

                                            if (objFolderId != null)
                                            {
                                                // With an include list, a folder is read only if it
                                                // is listed and not excluded; otherwise the
                                                // exclusion check alone decides.
                                                if (objFilters.bIsIncludeFoldList)
                                                {
                                                    if (IsFolderInclude(objFilters, Key))
                                                    {
                                                        if (!IsFolderExclude(objFilters, objFolderId))

                                                            m_objNsfReader.GetFolderItems(objFolderId, objFilters, m_Mode, Key, ref m_FolderObjDict, p_objScanParams.m_objGetParams.AttachFilter);
                                                    }
                                                }
                                                else
                                                {
                                                    if (!IsFolderExclude(objFilters, objFolderId))
                                                        m_objNsfReader.GetFolderItems(objFolderId, objFilters, m_Mode, Key, ref m_FolderObjDict, p_objScanParams.m_objGetParams.AttachFilter);

                                                }
                                            }


                                        }
                                        else
                                        {
                                            m_objLogFile.LogError(CLASS_NAME, MethodName, "Filter object is null");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, " While Iternating Folders", ex);
                                }
                            }
                        }

                        // Duplicate note IDs gathered during this scan are cleared so a later scan
                        // starts with an empty table.
                        if (m_objNsfReader._dictionary_DupeNoteIds.Count > 0) {
                            m_objNsfReader._dictionary_DupeNoteIds.Clear();
                        
                        }

                        // The advanced scan's result is the inner reader's completion flag, which
                        // a stop request sets to false.
                        retval = m_objNsfReader.m_bIsScanCompleted;
                    }
                    if (!retval)
                    {   m_objLogFile.LogDebug("returnning " + retval.ToString());
                        return retval;
                    }
                    // Normal scans load the time zones only after the folders are read
                    // successfully.
                    if (!m_IsAdvancedScan)
                        ReadSystemTimeZones();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
                m_objLogFile.LogDebug("End of " + MethodName);
            }
            finally
            {
                // The session is closed and the inner reader dropped only when the scan type
                // differs from the enum default. A null p_objScanParams makes this line throw out
                // of Scan.
                if (p_objScanParams.m_objScanType != default(ScanType))
                {
                    m_objNsfReader.CloseSession();
                    m_objNsfReader = null;
                }
                m_objLogFile.LogError(CLASS_NAME, MethodName + " Scan Completed ", "");
            }
            return retval;
        }

        /// <summary>
        /// Opens the database locally or on the configured server, raises the mailbox under the
        /// replica ID, and detects journal and notebook templates. For those it turns all documents
        /// on and sets isJournalTemplate. Returns false if opening the database fails.
        /// </summary>
        private bool CheckAllDocumentOption(ref Filter filter, out bool isJournalTemplate)
        {
            Domino.NotesDatabase objDb = null;
            isJournalTemplate = false;
            bool retval = false;
            try
            {
                if (m_ISDominoServer)

                    objDb = m_objNotesSession.GetDatabase(m_strDominoServerName, m_objNsfReader.m_strNSFName, false);

                else

                    objDb = m_objNotesSession.GetDatabase("", m_objNsfReader.m_strNSFName, false);
                
                // The replica ID becomes the reader part of the mailbox ID, so the mailbox raised
                // here is keyed by the database replica rather than by the reader GUID.
                MailboxID objMailBoxID = new MailboxID(objDb.ReplicaID, Convert.ToString(m_strNSFFile.GetHashCode()));
                retval = UpdateLicense(objMailBoxID.m_strReaderID);
                if (!retval)
                    return false;                                        

                // These design template names mark journal and notebook databases; every other
                // template is logged and scanned as a mail file.
                switch (objDb.DesignTemplateName)
                {
                    
                    case "Std6Journal":
                    case "Std8Notebook":
                    case "Std7Journal":
                    case "StdR8Journal":
                    case "StdR8Notebook":
                        filter.bAllDocument = true;
                        isJournalTemplate = true;
                        break;
                    default:
                        isJournalTemplate = false;
                        m_objLogFile.LogError(CLASS_NAME, " Database Template :  " + objDb.DesignTemplateName, "");
                        break;
                }
                // Releases the COM database right after use; the inner reader keeps its own handle
                // for the folder reads.
                Marshal.ReleaseComObject(objDb);
                objDb = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " CheckAllDocumentOption ", ex);
            }
            return retval;
        }

        private void SetSMTPFormat(Filter filter)
        {
            try
            {
                if (filter.bIsSetSMTP)
                {

                    m_objNsfReader.m_objSetSMTPFormat = new SetSMTPFormat(filter.SMTPFormat, filter.DomainName, true);
                }
                else if (filter.bIsAddCSV)
                {
                    // The CSV flag is set on the inner reader only in this branch, so it keeps any
                    // earlier value when another branch runs.
                    m_objNsfReader.m_objSetSMTPFormat = new SetSMTPFormat(filter.CSVDictionary, true);
                    m_objNsfReader.m_blIsAddCSV = true;
                }
                else
                {

                    m_objNsfReader.m_objSetSMTPFormat = new SetSMTPFormat();// calling default constructor.
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " SetSMTPFormat ", ex);
            }
        }
        /// <summary>
        /// Takes the read mode from the scan parameters and builds the filter, filling in the item
        /// types to scan from the scan object list whenever the caller's filter has none. A null
        /// parameter object gives the default filter.
        /// </summary>
        private Filter SetProperties(ScanParams scanParams)
        {
            Filter filter = null;

            try
            {
                if (scanParams != null)
                {
                    m_Mode = scanParams.m_objMode;
                    if (scanParams.m_objGetParams != null)
                    {
                        if (scanParams.m_objGetParams.ObjectFilter == null)
                        {
                            // The caller's parameters are changed in place here, so the filled-in
                            // filter is also what the caller sees after Scan.
                            scanParams.m_objGetParams.ObjectFilter = new FilterOption { ObjChkItemType = scanParams.m_ObjScanObjectList };
                        }
                        else
                        {
                            if (scanParams.m_objGetParams.ObjectFilter.ObjChkItemType == null)
                                scanParams.m_objGetParams.ObjectFilter.ObjChkItemType = scanParams.m_ObjScanObjectList;
                        }
                        filter = SetFilter(scanParams.m_objGetParams.ObjectFilter);
                    }
                    else
                        filter = SetFilter(null);
                }
                else
                {
                    filter = SetFilter(null);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " SetProperties ", ex);

            }
            return filter;
        }

        /// <summary>
        /// Returns true when the filter excludes deleted items and the folder ID is "($Trash)", or
        /// excludes sent items and the ID is "($Sent)". It compares folder IDs, not view names.
        /// </summary>
        private bool IsFolderExclude(Filter p_objFilter, FolderID p_objFolderId)
        {
            string MethodName = "IsFolderExclude";
            bool blnResult = false;
            try
            {
                if (p_objFilter.bExcludeDelItem)
                {
                    if (p_objFolderId.m_strFolderID == "($Trash)")
                        blnResult = true;
                }
                if (p_objFilter.bExcludeSentItem)
                {
                    if (p_objFolderId.m_strFolderID == "($Sent)")
                        blnResult = true;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            finally
            {
                MethodName = null;
                p_objFilter = null;
            }
            return blnResult;

        }

        private bool IsFolderInclude(Filter p_objFilter, String p_strFolder)
        {
            string MethodName = "IsFolderExclude";
            bool blnResult = false;
            String folder = p_strFolder;
            String[] strFolderList = null;
            bool isSystemFolder = false;
            try
            {
                // Any name starting with "(" is stripped, not only "($...)" names, so "(Rules)" is
                // compared as "Rules".
                if ((folder.StartsWith("($") && folder.EndsWith(")")) || folder.StartsWith("("))
                {
                    folder = folder.TrimEnd(')');
                    folder = folder.TrimStart('(');
                    folder = folder.TrimStart('$');
                }
                switch (folder)
                {
                    case "Meetings":
                        folder = "Calendar";
                        break;
                    case "People":
                        folder = "Contacts";
                        break;
                    case "All":
                        folder = "All Documents";
                        break;
                    case "Sent":
                        isSystemFolder = true;
                        folder = "Sent Items";
                        break;
                    case "ToDo":
                        folder = "All To Do's";
                        break;
                }

                // For nested views each leading part of the path is tried in turn. For
                // "Projects\Old\Drafts" the list is checked for "Projects", then "Projects\Old",
                // then the full path, so including a parent includes its subfolders.
                if (p_strFolder.Contains("\\"))
                {
                    String[] splitter = { "\\" };
                    strFolderList = p_strFolder.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
                    string fullFolder = "";

                    foreach (String subfolder in strFolderList)
                    {
                        fullFolder += subfolder;
                        if (p_objFilter.IncludeFoldList.Contains(fullFolder))
                        {
                            blnResult = true;
                            break;
                        }
                        fullFolder += '\\';
                    }

                }
                else if (p_objFilter.bIsIncludeFoldList)
                {
                    // The sent view matches either "Sent Items" or the plain name "Sent" on the
                    // list.
                    if (p_objFilter.IncludeFoldList.Contains(folder) || (isSystemFolder && p_objFilter.IncludeFoldList.Contains("Sent")))
                        blnResult = true;
                }



            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
            }
            return blnResult;

        }

        /// <summary>
        /// Creates the mailbox named after the original file and raises it. It is stored even when
        /// no handler is attached, so GetAllMailBoxes and parent-ID generation can use it later.
        /// </summary>
        internal  bool RaiseMailBox(MailboxID p_objMailBoxID)
        {
            string strMethodName = "RaiseMailBox";
            try
            {
                m_MailBoxObj = new Mailbox(p_objMailBoxID, System.IO.Path.GetFileName(SrcNSFFile));
                if (eGetMailbox != null)
                    eGetMailbox(m_MailBoxObj);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Serializes the reader state to the specified file.
        /// </summary>
        /// <param name="p_strSerialiseFilePath">The file path to write.</param>
        /// <returns>BOOLEAN</returns>
        bool IReader.Serialize(String p_strSerialiseFilePath)
        {
            // Writes six values in a fixed order: scan flag, GUID, mailbox, folder table, source
            // path and EML folder. DeSerialize reads them back in that same order, so both must
            // change together.
            string MethodName = "IReader.Scan()";
            if (string.IsNullOrEmpty(p_strSerialiseFilePath))
                return false;
            System.IO.Stream stream = null;
            IFormatter objSerializeObj = null;
            try
            {
                // FileMode.Create replaces any existing state file.
                stream = System.IO.File.Open(p_strSerialiseFilePath, FileMode.Create);
                objSerializeObj = new BinaryFormatter();
                objSerializeObj.Serialize(stream, m_IsAdvancedScan);
                objSerializeObj.Serialize(stream, m_objGuid);
                objSerializeObj.Serialize(stream, m_MailBoxObj);
                objSerializeObj.Serialize(stream, m_FolderObjDict);
                objSerializeObj.Serialize(stream, m_strNSFFile);
                objSerializeObj.Serialize(stream, m_strEmlFolder);
                
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
                objSerializeObj = null;
            }
        }
        /// <summary>
        /// Restores the reader state from the specified file.
        /// </summary>
        /// <param name="p_strDeSerialiseFilePath">The file path to read.</param>
        /// <returns>BOOL</returns>
        public bool DeSerialize(String p_strDeSerialiseFilePath)
        {
            // Clears the mailbox, folder table and paths first, so a failed restore leaves them
            // null rather than mixed with older values.
            string MethodName = "IReader.Scan()";
            if (string.IsNullOrEmpty(p_strDeSerialiseFilePath))
                return false;
            System.IO.Stream stream = null;
            IFormatter objDeserializeObj = null;
            try
            {
                m_MailBoxObj = null;
                m_FolderObjDict = null;
                m_strNSFFile = null;
                m_strEmlFolder = null;
                stream = File.Open(p_strDeSerialiseFilePath, FileMode.Open);
                objDeserializeObj = new BinaryFormatter();
                // The binder limits which types the formatter may create from the file to those
                // accepted by StateBinder.
                objDeserializeObj.Binder = new StateBinder();
                m_IsAdvancedScan = (bool)objDeserializeObj.Deserialize(stream);
                m_objGuid = (System.Guid)objDeserializeObj.Deserialize(stream);
                m_MailBoxObj = (Mailbox)objDeserializeObj.Deserialize(stream);
                m_FolderObjDict = (Dictionary<String, MailItem>)objDeserializeObj.Deserialize(stream);
                m_strNSFFile = (string)objDeserializeObj.Deserialize(stream);
                m_strEmlFolder = (string)objDeserializeObj.Deserialize(stream);
                
                return true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, MethodName, ex);
                return false;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
                objDeserializeObj = null;
            }
        }
        /// <summary>
        /// Lets DeSerialize create only the types that Serialize writes: the host SDK's and this reader's types,
        /// and of the framework's the plain values and the collections that hold them.
        /// </summary>
        private sealed class StateBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the type named in the stream and rejects it with SerializationException
            /// unless IsStateType accepts it; a type that cannot be found is rejected the same way.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type objType = Type.GetType(typeName + ", " + assemblyName, false);
                if (objType == null || !IsStateType(objType))
                    throw new SerializationException("Not a type of the reader state: " + typeName);
                return objType;
            }

            /// <summary>
            /// Arrays are judged by their element type, and generic types must pass along with each
            /// type argument. For example, Dictionary&lt;string, Guid&gt; passes, because its
            /// definition is in System.Collections.Generic of the core library and both arguments
            /// pass.
            /// </summary>
            private static bool IsStateType(Type p_objType)
            {
                if (p_objType.IsArray)
                    return IsStateType(p_objType.GetElementType());
                // Accepted types: types from the SDK assembly that holds Mailbox or from this
                // reader's assembly, primitives, enums, string, Guid, DateTime, TimeSpan, decimal,
                // Nullable, and core-library types in the two collection namespaces.
                bool bIsStateType = p_objType.Assembly == typeof(Mailbox).Assembly || p_objType.Assembly == typeof(ReadNSF).Assembly
                    || p_objType.IsPrimitive || p_objType.IsEnum || p_objType == typeof(string) || p_objType == typeof(Guid)
                    || p_objType == typeof(DateTime) || p_objType == typeof(TimeSpan) || p_objType == typeof(decimal)
                    || (p_objType.IsGenericType && p_objType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    || (p_objType.Assembly == typeof(object).Assembly
                        && (p_objType.Namespace == "System.Collections" || p_objType.Namespace == "System.Collections.Generic"));
                // Array.TrueForAll is true for an empty array, so non-generic types are decided by
                // the check above alone.
                return bIsStateType && Array.TrueForAll(p_objType.GetGenericArguments(), IsStateType);
            }
        }
        /// <summary>
        /// Stop Prossing Mails.
        /// </summary>
        bool IReader.StopProcess()
        {
            // Closes the inner reader's session, sets the stop flag checked by Scan, and drops
            // this reader's session, so a later Scan must load it again. It returns true even when
            // closing failed.
            string strLogMethod = "StopProcess()";
            try
            {
                m_objNsfReader.CloseSession();
                m_objNsfReader.m_bStopFlag = true;
                m_objNotesSession = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strLogMethod, ex);
            }
            return true;
        }
        #endregion


        /// <summary>
        /// Replacing the GUID changes the mailbox ID Scan builds from GetReaderGuid.
        /// </summary>
        System.Guid IReader.m_ReaderGuid
        {
            get { return m_objGuid; }
            set { m_objGuid = value; }
        }

        /// <summary>
        /// Backs m_strDestPath only; the EML folder used for conversion is unaffected.
        /// </summary>
        string IReader.m_strDestFolderPath
        {
            get { return m_strDestPath; }
            set { m_strDestPath = value; }
        }

        /// <summary>
        /// Changes the path that is read and hashed into mailbox IDs, but not SrcNSFFile, which
        /// still names the mailbox and its folders.
        /// </summary>
        string IReader.m_strSrcFilePath
        {
            get { return m_strNSFFile; }
            set { m_strNSFFile = value; }
        }




        #region IMailFolderItemReader Members

        public uint GetDistributionItemsList(GetParams p_objGetParams, DistributionListID[] p_objMailId)
        {
            // Distribution lists reach callers only through eventDistListFound; both distribution
            // list members always throw NotSupportedException.
            throw new NotSupportedException();
        }

        public DistListItem GetDistributionList(GetParams p_objGetParams, DistributionListID p_objDistributionListID)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
