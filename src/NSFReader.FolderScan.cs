/*
 * Walks the views of an open Notes mail database and turns each one into a Folder that is raised
 * to listeners, then reads the documents of one view and raises mail, contact, group, appointment,
 * journal and task items for them. ReturnFolderID registers a view's FolderID in m_FolderDict
 * under the view name, adds the view's entry count to m_intTotalItemCount and hands the view to
 * WorkOnFolder. WorkOnFolder builds the display name, mapped path, type and parent of the folder
 * and stores it in the shared folder dictionary. GetFolderItems is run per view after this
 * registration: it reads the Form item of each document to choose a Process* routine, applies the
 * filter's item-type and date checks, and reports progress against the accumulated total. The
 * Process* routines and SetFolderPath rely on the folder dictionary that ReturnFolderID stored in
 * m_FolderObjDict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;


using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

using Microsoft.Win32;
using Logger;


using Domino;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// This class contains routines for the NSF reader
    /// </summary>
    public partial class NSFReader
    {
        #region [ Public Functions ]        
        #region [ Folders ]

        /// <summary>
        /// This function gets folders from Mailbox iteratively
        /// </summary>
        /// <param name="StrView"></param>
        /// <param name="p_objFilter"></param>
        /// <param name="p_objMailBoxId"></param>
        /// <param name="p_MailboxName"></param>
        /// <param name="m_FolderObjDict"></param>
        /// <returns></returns>
        /// 
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WorkOnFolder(string StrView, Filter p_objFilter, MailboxID p_objMailBoxId, string p_MailboxName, ref Dictionary<string, MailItem> m_FolderObjDict)
        {          
            NotesView objView = null;
          
            bool bResult = false;
            try
            {
                try
                {
                    // When a filter is given and bAllDocument is off, the "($All)" view is dropped
                    // before anything is built or raised, and the method returns false.
                    if (StrView == "($All)")
                    {
                        if (p_objFilter != null && !p_objFilter.bAllDocument)
                            return false;
                    }
                    // An exception from GetView is caught and discarded here, so the folder is
                    // still described and raised. objView is only used so that finally can release
                    // it.
                    objView = m_objNotesDB.GetView(StrView);

                }
                catch (Exception ex)
                {

                }
                Folder objFolder = new Folder();
                objFolder.m_folderPath = StrView;
                // The indexer needs StrView to be registered already, as ReturnFolderID does
                // before calling here. An unregistered view throws, which the outer catch turns
                // into a false result.
                objFolder.m_objFolderID = m_FolderDict[StrView];
                objFolder.m_strMailboxName = p_MailboxName;
                // A backslash marks a nested folder. For "Projects\Q1\Reports" the name becomes
                // "Reports" and the parent is looked up from "Projects\Q1".
                if (StrView.Contains("\\"))
                {
                    int pos = StrView.LastIndexOf("\\");
                    objFolder.m_strFolderName = StrView.Substring(pos + 1);
                    FolderID objFolderId = null;
                    // getParentFolderID may fall back to a registered ancestor or create an id for
                    // an unregistered top-level name. It returns null only for an empty parent
                    // path or when the lookup throws.
                    objFolderId = getParentFolderID(StrView.Substring(0, pos), p_objMailBoxId);
                    if (objFolderId != null)
                        objFolder.m_parentFolderID = objFolderId.m_strFolderID;
                    else
                    {
                        // The folder is still raised, but m_parentFolderID keeps whatever value
                        // Folder starts with.
                        m_objLogFile.LogError(CLASS_NAME, "", "parent folder is null of folder" + StrView, null);
                    }
                   
                    //Folder Mapping will be handled here
                    if (p_objFilter != null && p_objFilter.bIsFolderMapping)
                    {
                        // Keys of objMapFoldDictionary are matched in upper case, so the map works
                        // regardless of the case of the Notes folder name.
                        string strUpperName = objFolder.m_strFolderName.ToUpper();
                        string strMappedName = "";
                        if (p_objFilter.objMapFoldDictionary.ContainsKey(strUpperName))
                            strMappedName = p_objFilter.objMapFoldDictionary[strUpperName];
                        else
                            strMappedName = objFolder.m_strFolderName;

                        // Each path segment is mapped separately. For example, with the map
                        // {"PROJECTS" -> "Work"}, the path "Projects\Q1" becomes "Work\Q1" while
                        // the name stays "Q1". Empty segments from doubled backslashes are
                        // dropped.
                        string[] arrFolders = objFolder.m_folderPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        string strPath = string.Empty;
                        string strTemp = string.Empty;
                        for (int i = 0; i < arrFolders.Length; i++)
                        {
                            strTemp = arrFolders[i].ToUpper();
                            if (p_objFilter.objMapFoldDictionary.ContainsKey(strTemp))
                                strPath += p_objFilter.objMapFoldDictionary[strTemp] + @"\";
                            else
                                strPath += arrFolders[i] + @"\";
                        }
                        // Removes the backslash appended after the last segment, so the path has
                        // no trailing separator until the mailbox prefix is added further down.
                        strPath = strPath.TrimEnd(new[] { '\\' });
                        objFolder.m_strFolderName = strMappedName;
                        objFolder.m_folderPath = strPath;
                    }
                }
                else
                {
                    // A top-level view has no parent path. Its name is cleaned of the "($...)"
                    // wrapper and some names are changed to more familiar folder names.
                    objFolder.m_strFolderName = StrView;
                    if (objFolder.m_strFolderName.Contains("($") && objFolder.m_strFolderName.Contains(")"))
                    {
                        // Order matters. For "($Inbox)", trimming ')' gives "($Inbox", trimming
                        // '(' gives "$Inbox", and trimming '$' gives "Inbox". Plain names in
                        // parentheses such as "(Rules)" do not contain "($" and are left as they
                        // are.
                        objFolder.m_strFolderName = objFolder.m_strFolderName.TrimEnd(new[] { ')' });
                        objFolder.m_strFolderName = objFolder.m_strFolderName.TrimStart(new[] { '(' });
                        objFolder.m_strFolderName = objFolder.m_strFolderName.TrimStart(new[] { '$' });
                    }
                    // These renames compare the trimmed name, so "($Sent)" becomes "Sent" and then
                    // "Sent Items", and "($All)" becomes "All Documents".
                    if (objFolder.m_strFolderName == "Meetings")
                        objFolder.m_strFolderName = "Calendar";
                    if (objFolder.m_strFolderName == "People")
                        objFolder.m_strFolderName = "Contacts";
                    if (objFolder.m_strFolderName == "Sent")
                        objFolder.m_strFolderName = "Sent Items";
                    if (objFolder.m_strFolderName == "All")
                        objFolder.m_strFolderName = "All Documents";
                    if (objFolder.m_strFolderName == "ToDo")
                        objFolder.m_strFolderName = "All To Do's";

                    // The mapping is checked after the renames, so a map key must use the renamed
                    // form, for example "SENT ITEMS", not "SENT".
                    if (p_objFilter != null && p_objFilter.bIsFolderMapping && p_objFilter.objMapFoldDictionary.ContainsKey(objFolder.m_strFolderName.ToUpper()))
                        objFolder.m_strFolderName = p_objFilter.objMapFoldDictionary[objFolder.m_strFolderName.ToUpper()];
                    objFolder.m_folderPath = objFolder.m_strFolderName;
                    // A top-level folder hangs directly under the mailbox, so its parent is the
                    // mailbox id.
                    objFolder.m_parentFolderID = p_objMailBoxId.m_strMailboxID;
                }

                string sw = StrView;

                // The type is chosen from the raw view name, not from the cleaned or mapped name.
                // Any view not listed, including "($All)", is FOLDER_OTHER.
                switch (sw)
                {
                    case "($Contacts)":
                    case "(Recent Contacts)":
                    case "My Contacts":
                    case "(My Contacts)":
                    case "($People)":
                        objFolder.m_FolderType = FolderType.FOLDER_CONTACT;
                        break;

                    case "(Groups)":
                    case "Groups":
                        objFolder.m_FolderType = FolderType.FOLDER_GROUP;
                        break;

                    case "Calendar":
                    case "($Meetings)":
                        objFolder.m_FolderType = FolderType.FOLDER_CALENDER;
                        break;

                    case "($ToDo)":
                        objFolder.m_FolderType = FolderType.FOLDER_TASK;
                        break;

                    case "($Journal)":
                        objFolder.m_FolderType = FolderType.FOLDER_JOURNAL;
                        break;

                    case "($All)":
                        objFolder.m_FolderType = FolderType.FOLDER_OTHER;
                        break;

                    default:
                        objFolder.m_FolderType = FolderType.FOLDER_OTHER;
                        break;
                }

                // The dictionary key is the id stored by ReturnFolderID, which is the view name
                // itself, not a generated value.
                string folderID = objFolder.m_objFolderID.m_strFolderID;

                // The MailItem wraps the folder so that ProcessMAIL can later fill its MailList.
                // Just below, the path gets the mailbox prefix and a trailing backslash; for
                // mailbox "Box1" and path "Sent Items" it becomes "\\Box1\Sent Items\".
                MailItem objMailItem = new MailItem();
                objMailItem.FolderObj = objFolder;

                //Create a property for folder names with path
                objFolder.m_folderPath = @"\\" + p_MailboxName + @"\" + objFolder.m_folderPath + @"\";

                m_objLogFile.LogInformation("folder id-----" + folderID + "  Name= " + StrView);

                // The first entry for an id is kept. A repeated call for the same view leaves the
                // stored MailItem and its path unchanged.
                if (!m_FolderObjDict.ContainsKey(folderID))
                    m_FolderObjDict.Add(folderID, objMailItem);

                objFolder.FolderItemCount = this.m_FolderDict.Count - 1;
                // m_isSystemFolder is only set when a listener is attached. The check uses the raw
                // view name, so it marks Notes system views such as "($Inbox)" or "(Rules)", not
                // mapped names.
                if (e_FolderFound != null)
                {
                    #region [ Setting System Folder ]

                    string switchOn = StrView;

                    switch (switchOn)
                    {
                        case "($Inbox)":
                        case "($Inbox-Catagorized1)":
                        case "($Sent)":
                        case "($Trash)":
                        case "($Drafts)":
                        case "($Alarms)":
                        case "($Journal)":
                        case "($Meetings)":
                        case "($JunkMail)":
                        case "($People)":
                        case "($ToDo)":
                        case "Groups":
                        case "(Groups Calendars)":
                        case "($MAPIUseContacts)":
                        case "(Rules)":
                            objFolder.m_isSystemFolder = true;
                            break;

                        default:
                            objFolder.m_isSystemFolder = false;
                            break;
                    }
                    #endregion                    

                    // Listeners receive the finished folder together with the filter and the
                    // original view name.
                    e_FolderFound(objFolder, p_objFilter, StrView);
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                // Any failure while building the folder means no event is raised for it.
                bResult = false;
                m_objLogFile.LogError(CLASS_NAME, " WorkOnFolder [For Loop] :", ex);
            }
            finally
            {
                // The view handle is a COM object. Releasing it here frees the Notes reference
                // whether or not the folder was built.
                if (objView != null)
                {
                    Marshal.ReleaseComObject(objView);
                }
                objView = null;
            }
            return bResult;
        }

        /// <summary>
        ///  This function gets parent folder ID from folder path 
        /// </summary>
        /// <param name="p_ParentFolder"></param>
        /// <param name="p_objMailBoxId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FolderID getParentFolderID(string p_ParentFolder, MailboxID p_objMailBoxId)
        {
            // Resolves a parent path to a FolderID by walking upward. For "A\B" when only "A" is
            // registered, the recursion tries "A\B", then "A", and returns A's id. The missing
            // "A\B" is not registered.
            FolderID objFolderID = null;
            string strVal = string.Empty;
            try
            {
                // An empty or null path returns null, and the caller then logs a missing parent.
                if (!string.IsNullOrEmpty(p_ParentFolder))
                {
                    if (m_FolderDict.ContainsKey(p_ParentFolder))
                    {
                        objFolderID = m_FolderDict[p_ParentFolder];
                    }
                    else
                    {
                        if (p_ParentFolder.Contains(@"\"))
                        {
                            // Removes the last segment and tries again, so a folder whose direct
                            // parent was never registered is attached to its nearest registered
                            // ancestor.
                            objFolderID = getParentFolderID(p_ParentFolder.Substring(0, p_ParentFolder.LastIndexOf(@"\")), p_objMailBoxId);
                        }
                        else
                        {
                            // An unregistered top-level name gets a fresh GUID id of type
                            // FOLDER_OTHER. It is registered at once, so later folders under the
                            // same name share this id.
                            objFolderID = new FolderID(p_objMailBoxId.m_strReaderID, p_objMailBoxId.m_strMailboxID, Guid.NewGuid().ToString(), FolderType.FOLDER_OTHER);
                            m_FolderDict.Add(p_ParentFolder, objFolderID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " getParentFolderID ", ex);
            }
            return objFolderID;
        }

        /// <summary>
        /// Registers a view in m_FolderDict with its FolderID (the view name is the folder id), adds its entries to the
        /// total item count and hands the folder to WorkOnFolder; views the database does not hold are skipped
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReturnFolderID(string StrView, MailboxID p_objMailBoxId, string p_MailboxName, string p_operation, Filter p_objFilter, ref Dictionary<string, MailItem> m_FolderObjDict)
        {
            // Same as the full overload with the folder type defaulted to FOLDER_OTHER.
            ReturnFolderID(StrView, p_objMailBoxId, FolderType.FOLDER_OTHER, p_MailboxName, p_operation, p_objFilter, ref m_FolderObjDict);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReturnFolderID(string StrView, MailboxID p_objMailBoxId, FolderType p_FolderType, string p_MailboxName, string p_operation, Filter p_objFilter, ref Dictionary<string, MailItem> m_FolderObjDict)
        {
            NotesView objView = null;
            try
            {
                // Points the field at the caller's dictionary, so that SetFolderPath and
                // ProcessMAIL later read and update the same MailItem entries that WorkOnFolder
                // adds.
                this.m_FolderObjDict = m_FolderObjDict;
                objView = m_objNotesDB.GetView(StrView);
                // When the database has no such view, nothing is counted or registered and no
                // folder is raised.
                if (objView == null)
                    return;
                // Adds to the grand total used by CalculatePercent. A view passed twice is counted
                // twice, even though it is registered only once.
                m_intTotalItemCount += objView.AllEntries.Count;
                // The view name doubles as the folder id string. Registering before WorkOnFolder
                // is required because WorkOnFolder indexes m_FolderDict by StrView.
                if (!m_FolderDict.ContainsKey(StrView))
                    m_FolderDict.Add(StrView, new FolderID(p_objMailBoxId.m_strReaderID, p_objMailBoxId.m_strMailboxID, StrView, p_FolderType));
                // WorkOnFolder opens the view again on its own, while this handle is released in
                // finally.
                WorkOnFolder(StrView, p_objFilter, p_objMailBoxId, p_MailboxName, ref m_FolderObjDict);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ReturnFolderID " + StrView, ex);
            }
            finally
            {
                if (objView != null)
                    Marshal.ReleaseComObject(objView);
            }
        }

        /// <summary>
        /// Turns a view name into the folder path its items carry (the path of the folder raised for the view)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFolderPath(ref string p_FolderPath)
        {
            try
            {
                FolderID objFolderId = null;
                // Follows view name to FolderID to MailItem to the stored path. If any step is
                // missing, for example because the view was never passed to ReturnFolderID, the
                // view name is left unchanged.
                if (m_FolderObjDict != null && m_FolderDict.TryGetValue(p_FolderPath, out objFolderId) && objFolderId != null
                    && m_FolderObjDict.ContainsKey(objFolderId.m_strFolderID))
                    p_FolderPath = m_FolderObjDict[objFolderId.m_strFolderID].FolderObj.m_folderPath;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " SetFolderPath ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int CalculatePercent(int p_iCurrent, int p_iTotal)
        {
            // Returns 0 when no total is known. Otherwise it is an integer percentage capped at
            // 100; for 37 items done of 200 it is 3700 / 200 = 18.
            if (p_iTotal <= 0)
                return 0;
            return Math.Min(100, p_iCurrent * 100 / p_iTotal);
        }

        #endregion

        #region [ Dates ]

        /// <summary>
        /// Gets dates from Mail Item
        /// </summary>
        /// <param name="notesDoc"></param>
        /// <param name="mailObj"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetMessageDateTime(NotesDocument notesDoc, ref Mail mailObj)
        {
            try
            {
                // The received time comes from "DeliveredDate" and the sent time from
                // "PostedDate". Any seconds are removed from the received time below.
                mailObj.ReceivedDateTime = readDates(notesDoc, "DeliveredDate");
                mailObj.SentOn = readDates(notesDoc, "PostedDate");
                // For example, 10:15:42 becomes 10:15:00. Sub-second parts are not touched.
                if (mailObj.ReceivedDateTime.Second > 0)
                    mailObj.ReceivedDateTime = mailObj.ReceivedDateTime.AddSeconds(-mailObj.ReceivedDateTime.Second);
                // The document's Created value is cast directly. If the cast fails, the outer
                // catch skips the modification time as well.
                mailObj.CreationTime = (DateTime)notesDoc.Created;
                try
                {
                    // Its own try block means a failure here leaves the dates already set in
                    // place.
                    mailObj.LastModificationTime = readDates(notesDoc, "OriginalModTime");
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, " GetMessageDateTime ", ex);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetMessageDateTime", ex);
            }
        }
        #endregion


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint GetFolderItems(FolderID p_objFolderId, Filter p_objFilter, Mode p_objMode, string p_FolderPath,
            ref Dictionary<string, MailItem> p_FolderDic,
            AttachFilterOptions p_AttachFilterObj)
        {
            //  Start of the function GetFolderItems
            string CLASS_METHOD = "GetFolderItems";
            string strPath = string.Empty;
            NotesView folderView = null;
            NotesDocument objItemDoc = null;
            NotesDocument objItemDocTmp = null;
            uint uiProcessedItemsCnt = 0;
            string strAttachPath = string.Empty;
            NotesDocument objNextItemDoc = null;
            NotesDocument objPrevItemDoc = null;
            int iMailCnt = 0;
            int iApptCnt = 0;
            int iContactCnt = 0;
            int iJournalCnt = 0;
            int iTaskCnt = 0;
            int iFolderItems = 0;
            uint uiApptDuplicateCnt = 0;
            // Collects duplicate counts per item class for the folder completion event. Only the
            // appointment count is added.
            Dictionary<string, uint> dict_IPMClasstCounts = new Dictionary<string, uint>();
            try
            {
                // The mode is kept in a field because ProcessContact and ProcessAppointment read
                // m_objMode, not the parameter.
                m_objMode = p_objMode;
                // Create attachments Folder for Extraction Process
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar.ToString() + "AttachFolder";
                // The attachment folder is deleted with its contents and recreated on each call,
                // so files left from the previous folder are removed.
                if (Directory.Exists(strAttachPath))
                    Directory.Delete(strAttachPath, true);
                if (!Directory.Exists(strAttachPath))
                    Directory.CreateDirectory(strAttachPath);
                // Create Lotus view
                folderView = m_objNotesDB.GetView(p_FolderPath);
                // With no view the method returns 0 early. The finally block still runs, but
                // OnFolderCompletion is not raised.
                if (folderView == null)
                    return 0;
                m_objListOfAppt.Clear();
                // The loop runs this many times. The same count is sent as the folder's item count
                // in the completion event, whatever number of items was actually emitted.
                iFolderItems = m_folderCount = folderView.AllEntries.Count;
                if (m_folderCount > 0)
                {
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, p_FolderPath + " : " + m_folderCount.ToString());                   
                    // GetView above needed the raw view name. From here on, p_FolderPath is the
                    // display path that the Process* routines stamp on items.
                    SetFolderPath(ref p_FolderPath);
                    // Prepares look-ahead MIME handling. If the first document is mail,
                    // ProcessMIME runs on it and its successor is kept in objNextItemDoc for the
                    // first loop pass.
                    objItemDocTmp = folderView.GetFirstDocument();
                    if (IsMailDocument(objItemDocTmp))
                    {
                        ProcessMIME(objItemDocTmp);
                        objNextItemDoc = folderView.GetNextDocument(objItemDocTmp);
                        Marshal.ReleaseComObject(objItemDocTmp);
                        objItemDocTmp = null;
                    }
                    // MIME conversion is turned off on the session only after the first document's
                    // MIME handling has run.
                    m_lotusNotesSession.ConvertMime = false;
                    // The walk restarts at the first document, which the main loop handles itself.
                    objItemDoc = folderView.GetFirstDocument();
                    #region [ Main Loop ]
                    // The loop is bounded by the entry count, not by reaching a null document.
                    // Passes after the documents run out only advance the counters and progress.
                    for (int i = 0; i < iFolderItems; i++)
                    {
                        string strMsgClass = string.Empty;
                        try
                        {
                            // A stop request ends the loop and marks the scan as not completed.
                            // The rest of the method, including the completion event, still runs.
                            if (m_bStopFlag)
                            {
                                m_bIsScanCompleted = false;
                                break;
                            }

                            // In demo mode the loop ends after 25 emitted items. Items skipped by
                            // filters are not counted toward this limit.
                            if (m_IsDemoVersion == true && uiProcessedItemsCnt >= 25)
                            {

                                break;
                            }                         

                            // Advances once per pass, even for a null document, so the progress
                            // percentage moves steadily through the view.
                            m_CurrentItemCount++;
                            if (objItemDoc != null)
                            {
                                #region [ Start Process Mail ]
                                try // Get the item type
                                {
                                    // If reading Form throws, for example because the item is
                                    // missing, strMsgClass stays "" and the document goes to the
                                    // mail branch. The look-ahead step below is skipped on that
                                    // pass.
                                    strMsgClass = (objItemDoc.GetItemValue("Form") as object[])[0] as string;
                                    if (!string.IsNullOrEmpty(strMsgClass))
                                        strMsgClass = strMsgClass.ToUpper();
                                    else
                                        strMsgClass = "";
                                    // MIME handling runs one document ahead. While document i is
                                    // processed, ProcessMIME is run on document i + 1 when it is
                                    // mail, and that handle is released at once.
                                    if (objNextItemDoc == null)
                                        objNextItemDoc = folderView.GetNextDocument(objItemDoc);
                                    if (objNextItemDoc != null)
                                    {
                                        if (IsMailDocument(objNextItemDoc))
                                        {
                                            ProcessMIME(objNextItemDoc);
                                        }
                                    }
                                    if (objNextItemDoc != null)
                                    {
                                        Marshal.ReleaseComObject(objNextItemDoc);
                                        objNextItemDoc = null;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Process mime] :", ex);
                                }

                                // The upper-cased Form value selects the handler. Unknown forms
                                // are only logged and produce no item.
                                switch (strMsgClass)
                                {
                                    case "":
                                    case "MEMO":
                                    case "REPLY":
                                    case "BOOKMARK":
                                    case "PERSONAL STATIONERY":
                                    case "RECALL REQUEST":
                                    case "RECALL RESPONSE":
                                    case "QUOTA REPORT":
                                    case "RETURN RECEIPT":
                                    case "NONDELIVERY REPORT":
                                    case "DELIVERY REPORT":
                                    case "TRACE REPORT":
                                        {
                                            iMailCnt++;
                                            ProcessMAIL(p_objFilter, objItemDoc, p_objFolderId,
                                                p_AttachFilterObj,p_FolderPath,ref  uiProcessedItemsCnt,strAttachPath);
                                            break;
                                        }

                                    case "PERSON":
                                    case "DPABPERSON":
                                        {
                                            iContactCnt++;
                                            ProcessContact(p_objFilter, objItemDoc, p_objFolderId,
                                                p_AttachFilterObj, p_FolderPath, ref uiProcessedItemsCnt, strAttachPath);
                                            break;
                                        }

                                    case "DPABGROUP":
                                    case "GROUP":
                                        {
                                            iContactCnt++;
                                            ProcessContactgroup(p_objFilter, objItemDoc, p_objFolderId,
                                                p_AttachFilterObj, p_FolderPath, ref uiProcessedItemsCnt, strAttachPath);
                                            break;
                                        }

                                    case "APPOINTMENT":
                                    case "NOTICE":
                                        {
                                            iApptCnt++;
                                            ProcessAppointment(p_objFilter, objItemDoc, p_objFolderId,
                                                p_AttachFilterObj, p_FolderPath, ref uiProcessedItemsCnt, strAttachPath, ref uiApptDuplicateCnt);
                                            break;
                                        }

                                    case "JOURNAL":
                                    case "JOURNALENTRY":
                                        {
                                            iJournalCnt++;
                                            ProcessJournal(p_objFilter, objItemDoc, p_objFolderId,
                                                p_AttachFilterObj, p_FolderPath, ref uiProcessedItemsCnt, strAttachPath);
                                            break;
                                        }

                                    case "TASK":
                                    case "TASKNOTICE":
                                        {
                                            iTaskCnt++;
                                            ProcessTask(p_objFilter, objItemDoc, p_objFolderId,
                                                p_AttachFilterObj, p_FolderPath, ref uiProcessedItemsCnt, strAttachPath);
                                            break;
                                        }
                                    default:
                                        {
                                            m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Entry not matched ] :" + strMsgClass, "");
                                            break;
                                        }
                                }
                                #endregion
                            }
                             // Progress is measured against m_intTotalItemCount, which
                             // ReturnFolderID accumulates across every registered view.
                             int iCurrentPercent = CalculatePercent(m_CurrentItemCount, m_intTotalItemCount);
                            
                             if (eGetPercent != null)
                               eGetPercent(iCurrentPercent);
                            
                            // The next document is fetched before the current handle is released,
                            // because GetNextDocument needs the current document as its anchor.
                            objPrevItemDoc = objItemDoc;
                            objItemDoc = folderView.GetNextDocument(objItemDoc);
                            if (objPrevItemDoc != null)
                            {
                                Marshal.ReleaseComObject(objPrevItemDoc);
                                objPrevItemDoc = null;
                            }

                            #region [ Memory Management ]
                            // Once 50 items have been emitted, the counter is never reset, so a
                            // collection runs on every later pass.
                            if (uiProcessedItemsCnt >= 50)
                                GC.Collect();

                            // When more than 50 note ids are listed, they are removed from the
                            // temporary database and the list is emptied.
                            if (_dictionary_DupeNoteIds.Count > 50) RemoveItemsFromTempNotesDB();
                            #endregion
                        }
                        catch (Exception ex)
                        {
                            // A failure on one document is logged with its NoteID, and the loop
                            // moves on to the next pass.
                            m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Main Method in loop] :", ex);
                            if (objItemDoc != null)
                            {
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Note ID is ] : " + objItemDoc.NoteID, "");
                            }
                        }
                    }

                    // Per-class counts are written through LogError, so they show up alongside the
                    // error entries.
                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, p_FolderPath + " Mails : " + iMailCnt.ToString() + " Calendars : " + iApptCnt.ToString() + " Contacts : " + iContactCnt.ToString() + " Journal : " + iJournalCnt.ToString() + " Task : " + iTaskCnt.ToString());
                    #endregion
                }
                else
                {
                    m_objLogFile.LogDebug(folderView.Name + " contains NO ENTRY"); 
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Main Method - Folder Completion] :", ex);
            }
            finally
            {
                #region [ Clear Memory ]
                // Every COM handle that may still be open is released here, whether the loop
                // finished, stopped or threw.
                if (folderView != null)
                {
                    Marshal.ReleaseComObject(folderView);
                    folderView = null;
                }

                if (objPrevItemDoc != null)
                {
                    Marshal.ReleaseComObject(objPrevItemDoc);
                    objPrevItemDoc = null;
                }
                #region [ Release COM object ]
                if (objItemDoc != null)
                {
                    Marshal.ReleaseComObject(objItemDoc);
                    objItemDoc = null;
                }
                if (objNextItemDoc != null)
                {
                    Marshal.ReleaseComObject(objNextItemDoc);
                    objNextItemDoc = null;
                }
                if (objItemDocTmp != null)
                {
                    Marshal.ReleaseComObject(objItemDocTmp);
                    objItemDocTmp = null;
                }
                #endregion
                // Any note ids left below the in-loop threshold of 50 are removed from the
                // temporary database before returning.
                if (_dictionary_DupeNoteIds.Count > 0)
                {
                    RemoveItemsFromTempNotesDB();
                }
                GC.Collect();
                #endregion
            }

            // Raised after an exception as well, but not after the early return for a missing
            // view.
            if (OnFolderCompletion != null)
            {
                int iFolderItemsCount = 0;
                iFolderItemsCount = iFolderItems;
                // uiApptDuplicateCnt is filled by addCalendarTableData through ProcessAppointment
                // and reported under the IPM_APPOINTMENT key.
                dict_IPMClasstCounts.Add(IPMClassType.IPM_APPOINTMENT.ToString(), uiApptDuplicateCnt);

                ClsFolderCompletion folderCompObj = new ClsFolderCompletion();
                folderCompObj.m_objFolderID = p_objFolderId;
                folderCompObj.m_uiFolderItemsCnt = (uint)iFolderItemsCount;
                folderCompObj.FolderDuplicateEntriesCount = dict_IPMClasstCounts;
                OnFolderCompletion(folderCompObj);
            }
            // The return value is the number of items that passed the filters and were raised, not
            // the number of entries in the view.
            return uiProcessedItemsCnt;
        }

        #region [ Items ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsInDateRange(bool p_bIsFilter, DateTime p_dtDate, DateTime p_dtFrom, DateTime p_dtTo)
        {
            // With the filter off, every date passes. With it on, both ends are inclusive, so a
            // date equal to p_dtTo is kept.
            return !p_bIsFilter || (p_dtDate >= p_dtFrom && p_dtDate <= p_dtTo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessMAIL(Filter p_objFilter, NotesDocument p_objDoc, FolderID p_objFolderId, AttachFilterOptions p_AttachFilterObj,
            string p_FolderPath, ref uint p_uiProcessedItemsCnt, string p_strAttachPath)
        {
            try
            {
                // With an item-type filter present, mail is skipped unless "all" or "mail" is
                // checked. A null filter or null ObjChkItem lets every item through.
                if (p_objFilter != null && p_objFilter.ObjChkItem != null && !p_objFilter.ObjChkItem.bCkhAll && !p_objFilter.ObjChkItem.bCkhMail)
                    return;
                if (p_objFilter != null && p_objFilter.bIsEmailFilter)
                {
                    // The date falls back from DeliveredDate to PostedDate to the document's
                    // Created time, taking the first one that is not DateTime.MinValue.
                    DateTime dtMail = readDates(p_objDoc, "DeliveredDate");
                    if (dtMail == DateTime.MinValue)
                        dtMail = readDates(p_objDoc, "PostedDate");
                    if (dtMail == DateTime.MinValue)
                        dtMail = (DateTime)p_objDoc.Created;
                    if (!IsInDateRange(p_objFilter.bIsEmailFilter, dtMail, p_objFilter.ObjDateMailFrom, p_objFilter.ObjDateMailTo))
                        return;
                }

                // GetMailObject writes the document as an EML file. Conversion then parses that
                // file back into the Mail that is raised, and size, read state and importance are
                // copied from the first object.
                Mail objNoteMail = GetMailObject(p_strAttachPath, p_objDoc, m_lotusNotesSession, p_objFilter, p_objFolderId, p_AttachFilterObj);
                string strUniqueID = objNoteMail.m_objMail_ID.GetUniqueID();
                Mail objMail = new Conversion(m_strNSFName, m_strEmlFolder).EMlToMailObject(objNoteMail.m_strEMLFilePath, strUniqueID, p_AttachFilterObj);
                GetMessageDateTime(p_objDoc, ref objMail);
                objMail.Size = objNoteMail.Size;
                objMail.UnRead = objNoteMail.UnRead;
                objMail.Importance = objNoteMail.Importance;
                objMail.m_strFolderPath = p_FolderPath;

                // Records the EML path under the item's unique id in the folder's MailList, which
                // works only when the folder was registered through WorkOnFolder.
                if (m_FolderObjDict != null && m_FolderObjDict.ContainsKey(p_objFolderId.m_strFolderID))
                    m_FolderObjDict[p_objFolderId.m_strFolderID].MailList[strUniqueID] = objMail.m_strEMLFilePath;

                if (OnAttachmentFound != null && objMail.Attachments != null)
                {
                    foreach (Attachment objAttachment in objMail.Attachments)
                        OnAttachmentFound(objAttachment);
                }
                if (eEmailFound != null)
                    eEmailFound(objMail);
                // Only items that reach this point count toward the processed total, the demo
                // limit and the GC threshold.
                p_uiProcessedItemsCnt++;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ProcessMAIL ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessContact(Filter p_objFilter, NotesDocument p_objDoc, FolderID p_objFolderId, AttachFilterOptions p_AttachFilterObj,
            string p_FolderPath, ref uint p_uiProcessedItemsCnt, string p_strAttachPath)
        {
            try
            {
                // The same item-type rule as mail, keyed on bCkhContact.
                if (p_objFilter != null && p_objFilter.ObjChkItem != null && !p_objFilter.ObjChkItem.bCkhAll && !p_objFilter.ObjChkItem.bCkhContact)
                    return;
                if (p_objFilter != null && p_objFilter.bIsExcludeDupContacts && p_objFilter.DupContactFields != null)
                {
                    string strKey = string.Empty;
                    // The duplicate key joins the chosen fields, trimmed and lower-cased, with
                    // '|'. For fields FirstName and LastName this gives "ann|lee|".
                    // m_objListOfDupCont keeps the keys seen so far, so later contacts with the
                    // same key are dropped.
                    foreach (object objField in p_objFilter.DupContactFields)
                        strKey += readAttribute(p_objDoc, Convert.ToString(objField)).Trim().ToLower() + "|";
                    if (m_objListOfDupCont.Contains(strKey))
                        return;
                    m_objListOfDupCont.Add(strKey);
                }

                // addContactTableData receives the mode saved in m_objMode at the start of
                // GetFolderItems.
                ContactItem objContact = addContactTableData(p_objDoc, p_strAttachPath, p_objFolderId, m_objMode);
                if (eContactFound != null)
                    eContactFound(objContact);
                p_uiProcessedItemsCnt++;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ProcessContact ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessContactgroup(Filter p_objFilter, NotesDocument p_objDoc, FolderID p_objFolderId, AttachFilterOptions p_AttachFilterObj,
            string p_FolderPath, ref uint p_uiProcessedItemsCnt, string p_strAttachPath)
        {
            try
            {
                // Groups are filtered under the contact checkbox, and no duplicate or date check
                // is applied to them.
                if (p_objFilter != null && p_objFilter.ObjChkItem != null && !p_objFilter.ObjChkItem.bCkhAll && !p_objFilter.ObjChkItem.bCkhContact)
                    return;

                DistListItem objDistList = addDistributionTableData(p_objDoc, p_strAttachPath, p_objFolderId);
                if (eDistListFound != null)
                    eDistListFound(objDistList);
                p_uiProcessedItemsCnt++;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ProcessContactgroup ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessAppointment(Filter p_objFilter, NotesDocument p_objDoc, FolderID p_objFolderId, AttachFilterOptions p_AttachFilterObj,
            string p_FolderPath, ref uint p_uiProcessedItemsCnt, string p_strAttachPath, ref uint p_uiApptDuplicateCnt)
        {
            try
            {
                if (p_objFilter != null && p_objFilter.ObjChkItem != null && !p_objFilter.ObjChkItem.bCkhAll && !p_objFilter.ObjChkItem.bCkhCalendar)
                    return;
                // The date filter is checked on StartDateTime before the item is built, so
                // filtered appointments cost no conversion.
                if (p_objFilter != null && !IsInDateRange(p_objFilter.bIsCalFilter, readDates(p_objDoc, "StartDateTime"), p_objFilter.ObjDateCalFrom, p_objFilter.ObjDateCalTo))
                    return;

                // A null result, which addCalendarTableData may return, skips the event and the
                // count. The duplicate counter is updated through the ref parameter.
                AppointmentItem objAppointment = addCalendarTableData(p_objDoc, p_strAttachPath, p_objFolderId, m_objMode, ref p_uiApptDuplicateCnt);
                if (objAppointment == null)
                    return;
                if (eCalendarFound != null)
                    eCalendarFound(objAppointment);
                p_uiProcessedItemsCnt++;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ProcessAppointment ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessJournal(Filter p_objFilter, NotesDocument p_objDoc, FolderID p_objFolderId, AttachFilterOptions p_AttachFilterObj,
            string p_FolderPath, ref uint p_uiProcessedItemsCnt, string p_strAttachPath)
        {
            try
            {
                if (p_objFilter != null && p_objFilter.ObjChkItem != null && !p_objFilter.ObjChkItem.bCkhAll && !p_objFilter.ObjChkItem.bCkhJournal)
                    return;

                JournalItem objJournal = addJournalTableData(p_objDoc, p_strAttachPath, p_objFolderId);
                // Unlike appointments, the journal item is built first and then filtered on its
                // Start date, so filtered entries still go through addJournalTableData.
                if (p_objFilter != null && !IsInDateRange(p_objFilter.bIsJournalFilter, objJournal.Start, p_objFilter.ObjDateJournalFrom, p_objFilter.ObjDateJournalTo))
                    return;
                if (eJournalFound != null)
                    eJournalFound(objJournal);
                p_uiProcessedItemsCnt++;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ProcessJournal ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessTask(Filter p_objFilter, NotesDocument p_objDoc, FolderID p_objFolderId, AttachFilterOptions p_AttachFilterObj,
            string p_FolderPath, ref uint p_uiProcessedItemsCnt, string p_strAttachPath)
        {
            try
            {
                if (p_objFilter != null && p_objFilter.ObjChkItem != null && !p_objFilter.ObjChkItem.bCkhAll && !p_objFilter.ObjChkItem.bCkhTask)
                    return;

                TaskItem objTask = addToDoTableData(p_objDoc, p_strAttachPath, p_objFolderId);
                if (objTask == null)
                    return;
                // The date filter uses the task's StartDate, or DueDate when StartDate is
                // DateTime.MinValue.
                if (p_objFilter != null && !IsInDateRange(p_objFilter.bIsTaskFilter, objTask.StartDate != DateTime.MinValue ? objTask.StartDate : objTask.DueDate, p_objFilter.ObjDateTaskFrom, p_objFilter.ObjDateTaskTo))
                    return;
                if (eTaskFound != null)
                    eTaskFound(objTask);
                p_uiProcessedItemsCnt++;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ProcessTask ", ex);
            }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveItemsFromTempNotesDB()
        {
            NotesDocument docRev = null;
            try
            {
                // Each value is a note id in the temporary database, and that note is removed
                // permanently. The dictionary keys are not used here.
                foreach (KeyValuePair<string, string> item in _dictionary_DupeNoteIds)
                {
                    docRev = m_objTempNotesDB.GetDocumentByID(item.Value);
                    docRev.RemovePermanently(true);
                    Marshal.ReleaseComObject(docRev);
                    docRev = null;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " [ RemoveItemsFromTempNotesDB ] :", ex);
            }
            finally
            {
                if (docRev != null)
                    Marshal.ReleaseComObject(docRev);
                // The list is cleared even when a removal fails, so ids that failed are not tried
                // again.
                _dictionary_DupeNoteIds.Clear();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsMailDocument(NotesDocument objItemDoc)
        {
            try
            {
                // A missing or empty Form value counts as mail. If the read throws, the catch logs
                // it and the method returns false.
                string strMsgClass = (objItemDoc.GetItemValue("Form") as object[])[0] as string;
                if (string.IsNullOrEmpty(strMsgClass))
                    return true;
                strMsgClass = strMsgClass.ToUpper();
                // This set is narrower than the mail branch in GetFolderItems: "RECALL REQUEST"
                // and "RETURN RECEIPT" go to ProcessMAIL but return false here, so ProcessMIME is
                // not run on them beforehand.
                switch (strMsgClass)
                {
                    case "":
                    case "MEMO":
                    case "REPLY":
                    case "BOOKMARK":
                    case "PERSONAL STATIONERY":
                    case "QUOTA REPORT":
                    case "NONDELIVERY REPORT":
                    case "DELIVERY REPORT":
                    case "TRACE REPORT":
                    case "RECALL RESPONSE":
                        return true;
                }
            }
            catch (Exception ex) { m_objLogFile.LogError(CLASS_NAME, " [ IsMailDocument ] :", ex); }
            return false;
        }
        #endregion
    }
}
