/*
 * Converts one Lotus Notes to-do document into a TaskItem. addToDoTableData accepts only documents
 * whose Form is Task or TaskNotice, then fills identity, addresses, flags, importance, recurrence,
 * status, dates and attachments from the document's items, turning short Notes codes into readable
 * values. Addresses go through the shared ReadNSF.m_objSMTPAddrCls resolver when it is set, and
 * sender and organizer also go through m_objSetSMTPFormat.checkLDAPAddress. Errors are logged
 * through m_objLogFile rather than thrown, so the caller receives null, a partly filled item or a
 * complete one.
 */
using TORTEZA.Reader;
using TORTEZA.ICSWriter;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TORTEZA.SysMessagingItems;
using System.Net.Mime;
using log4net;
using Microsoft.Win32;
using System.Windows.Forms;
using Domino;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region ADD TO DO TABLE DATA

        /// <summary>
        /// NoInlining tells the JIT never to inline this method into its callers, so it always runs
        /// as its own stack frame. The method builds a TaskItem from p_objTodoDoc; attachments are
        /// saved under p_strAttachPath, and p_objFolderID supplies the folder and mailbox
        /// identifiers used for the task ID and the attachment call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TORTEZA.SysMessagingItems.TaskItem addToDoTableData(NotesDocument p_objTodoDoc, string p_strAttachPath, TORTEZA.SysMessagingItems.FolderID p_objFolderID)
        {
            // Prefix for every log entry written by this method, with a bracketed tag added to
            // show which section failed.
            string strmethodName = "addToDoTableData()";
            // Stays null unless the Form check passes, so documents of any other form make the
            // method return null.
            TORTEZA.SysMessagingItems.TaskItem objTaskItem = null;

            TaskID objTaskID = null;
            Recurrence objRecurrence = null;

            try
            {
                string strForm = p_objTodoDoc.GetItemValue("Form")[0].ToString();
                // The comparison is case-insensitive through ToLower, so "Task", "TASK" and
                // "TaskNotice" all qualify.
                if (strForm.ToLower() == "task" || strForm.ToLower() == "tasknotice")
                {
                    objTaskItem = new TaskItem();
                    objTaskItem.m_objCustomPropertiesHash = new System.Collections.Hashtable();
                    objTaskID = new TaskID();
                    objTaskID.m_objFolderID = p_objFolderID;
                    // The NoteID becomes the task identifier and is reused below for the unread
                    // lookup and for naming attachments.
                    objTaskID.strTaskID = p_objTodoDoc.NoteID;
                    objTaskItem.Task_ID = objTaskID;
                    objTaskItem.m_objIPMClassType = IPMClassType.Task;
                    // FolderPath holds only the database file name without directory or extension;
                    // for example a database file "tasks.nsf" gives "tasks".
                    objTaskItem.FolderPath = System.IO.Path.GetFileNameWithoutExtension(p_objTodoDoc.ParentDatabase.FileName);

                    objTaskItem.Body = p_objTodoDoc.GetItemValue("Body")[0].ToString();
                    objTaskItem.Subject = p_objTodoDoc.GetItemValue("Subject")[0] as string;
                    // The organizer comes from the Chair item, read through readAttribute and then
                    // normalised by checkLDAPAddress.
                    objTaskItem.Organizer = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objTodoDoc, "Chair"));
                    objTaskItem.CreationTime = p_objTodoDoc.Created;
                    objTaskItem.LastModificationTime = p_objTodoDoc.LastModified;

                    String strFrom = p_objTodoDoc.GetItemValue("From")[0] as string;
                    String strCC = GetCcFieldForTask(p_objTodoDoc);
                    String strTo = GetToFieldForTask(p_objTodoDoc);
                    String strBCC = GetBccFieldForTask(p_objTodoDoc);


                    // Only when the shared resolver is set are addresses rewritten; otherwise CC,
                    // To and BCC keep the strings returned by the Get...FieldForTask helpers.
                    if (ReadNSF.m_objSMTPAddrCls != null)
                    {
                        // Splits the list on semicolons, trims each entry, resolves it to an SMTP
                        // address and rejoins with "; ". For example "a ; b" becomes ["a ", " b"],
                        // then "a" and "b" are resolved and joined as "x; y".
                        strCC = string.Join("; ", Array.ConvertAll(strCC.Split(';'), strAddress => ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress.Trim())));
                    }

                    objTaskItem.CC = strCC;

                    if (ReadNSF.m_objSMTPAddrCls != null)
                    {
                        strTo = string.Join("; ", Array.ConvertAll(strTo.Split(';'), strAddress => ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress.Trim())));
                    }

                    objTaskItem.To = strTo;


                    if (ReadNSF.m_objSMTPAddrCls != null)
                    {
                        // From is treated as a single address, so it is resolved whole without
                        // splitting or trimming.
                        strFrom = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strFrom);
                    }

                    objTaskItem.SenderName = m_objSetSMTPFormat.checkLDAPAddress(strFrom);



                    if (ReadNSF.m_objSMTPAddrCls != null)
                    {
                        strBCC = string.Join("; ", Array.ConvertAll(strBCC.Split(';'), strAddress => ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress.Trim())));
                    }

                    objTaskItem.BCC = strBCC;

                    // Own try block, so a bad Importance value only leaves Importance unset and is
                    // logged with the [Importance] tag while the rest of the item is still filled.
                    try
                    {
                        string strImportance = p_objTodoDoc.GetItemValue("Importance")[0] as string;

                        if (!string.IsNullOrEmpty(strImportance))
                        {
                            // Notes codes map as "1" High, "2" Normal, "3" Low and "99"
                            // ImportanceNone; any other code, as well as an empty or missing
                            // value, gives Normal.
                            switch (strImportance)
                            {
                                case "1":
                                    objTaskItem.Importance = TORTEZA.SysMessagingItems.Importance.High;
                                    break;
                                case "2":
                                    objTaskItem.Importance = TORTEZA.SysMessagingItems.Importance.Normal;
                                    break;
                                case "3":
                                    objTaskItem.Importance = TORTEZA.SysMessagingItems.Importance.Low;
                                    break;
                                case "99":
                                    objTaskItem.Importance = TORTEZA.SysMessagingItems.Importance.ImportanceNone;
                                    break;
                                default:
                                    objTaskItem.Importance = TORTEZA.SysMessagingItems.Importance.Normal;
                                    break;
                            }
                        }
                        else
                        {
                            objTaskItem.Importance = TORTEZA.SysMessagingItems.Importance.Normal;
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, strmethodName + " [Importance] :", ex);
                    }
                    try
                    {
                        // Priority is taken from the same Importance item as above, but stored as
                        // text ("High", "Normal", "Low", "None"), with the same Normal fallback.
                        string strPriority = p_objTodoDoc.GetItemValue("Importance")[0] as string;
                        if (!string.IsNullOrEmpty(strPriority))
                        {
                            switch (strPriority)
                            {
                                case "1":
                                    objTaskItem.Priority = "High";
                                    break;
                                case "2":
                                    objTaskItem.Priority = "Normal";
                                    break;
                                case "3":
                                    objTaskItem.Priority = "Low";
                                    break;
                                case "99":
                                    objTaskItem.Priority = "None";
                                    break;
                                default:
                                    objTaskItem.Priority = "Normal";
                                    break;
                            }
                        }
                        else
                        {
                            objTaskItem.Priority = "Normal";
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, strmethodName + " [Priority] :", ex);
                    }

                    string strTaskType = p_objTodoDoc.GetItemValue("TaskType")[0] as string;
                    // The hash was created empty above, so this Add runs on a fresh table and
                    // stores the raw TaskType value, which may be null.
                    objTaskItem.m_objCustomPropertiesHash.Add("TaskType", strTaskType);

                    string strChair = p_objTodoDoc.GetItemValue("Chair")[0] as string;
                    string strAltChair = p_objTodoDoc.GetItemValue("AltChair")[0] as string;
                    string strApptUNID = p_objTodoDoc.GetItemValue("ApptUNID")[0] as string;

                    string strCategories = String.Empty;

                    // Categories is only touched when the item has at least one value; otherwise
                    // Categories stays an empty string.
                    if (p_objTodoDoc.GetItemValue("Categories").Length > 0)
                    {
                        string strFirstCategory = p_objTodoDoc.GetItemValue("Categories")[0] as string;
                        string strCategory = string.Empty;
                        // When the first value is empty the raw first value is stored as it is;
                        // otherwise every value is walked.
                        if (!string.IsNullOrEmpty(strFirstCategory))
                        {
                            for (int intList = 0; intList < p_objTodoDoc.GetItemValue("Categories").Length; intList++)
                            {
                                strCategory = p_objTodoDoc.GetItemValue("Categories")[intList] as string;
                                if (!string.IsNullOrEmpty(strCategory))
                                {
                                    // Single-letter codes expand to names ("H" Holiday, "V"
                                    // Vacation, "P" Projects, "C" Clients, "PC" Phone Calls, "T"
                                    // Travel); any other text is kept unchanged.
                                    switch (strCategory)
                                    {
                                        case "H":
                                            strCategory = "Holiday";
                                            break;
                                        case "V":
                                            strCategory = "Vacation";
                                            break;
                                        case "P":
                                            strCategory = "Projects";
                                            break;
                                        case "C":
                                            strCategory = "Clients";
                                            break;
                                        case "PC":
                                            strCategory = "Phone Calls";
                                            break;
                                        case "T":
                                            strCategory = "Travel";
                                            break;
                                        default:
                                            break;
                                    }
                                    // Each non-empty category is appended with a trailing comma;
                                    // empty entries are skipped, so ["H", "", "Work"] builds
                                    // "Holiday,Work,".
                                    strCategories = strCategories + strCategory + ",";
                                }
                            }
                            if (!string.IsNullOrEmpty(strCategories))
                            {
                                // Drops the final comma, turning "Holiday,Work," into
                                // "Holiday,Work".
                                strCategories = strCategories.Remove(strCategories.Length - 1);
                            }
                            else
                            {
                                strCategories = "";
                            }
                        }
                        else
                        {
                            strCategories = p_objTodoDoc.GetItemValue("Categories")[0] as string;
                        }
                    }

                    objTaskItem.Categories = strCategories;

                    string strAlarm = Convert.ToString(p_objTodoDoc.GetItemValue("Alarms")[0]);
                    // A reminder is set only when the first Alarms value converts to exactly "1";
                    // anything else clears it.
                    if (strAlarm.Equals("1"))
                        objTaskItem.ReminderSet = true;
                    else
                        objTaskItem.ReminderSet = false;

                    string strAlarmOft = string.Empty;
                    int intAlarm = 0;

                    if (objTaskItem.ReminderSet)
                    {
                        // The offset is read only if the first $AlarmOffset value is not DBNull;
                        // blank text leaves intAlarm at 0.
                        if (!p_objTodoDoc.GetItemValue("$AlarmOffset")[0].Equals(System.DBNull.Value))
                        {
                            strAlarmOft = p_objTodoDoc.GetItemValue("$AlarmOffset")[0].ToString();
                            if (!string.IsNullOrEmpty(strAlarmOft))
                            {
                                strAlarmOft = strAlarmOft.Trim();
                                intAlarm = Convert.ToInt32(strAlarmOft);
                            }
                        }

                        int intAlarmOffset = 0;

                        // The stored reminder is the absolute value of the offset, so both -15 and
                        // 15 give 15 minutes.
                        if (intAlarm < 0)
                        {
                            intAlarmOffset = System.Math.Abs(intAlarm);
                        }
                        else
                        {
                            intAlarmOffset = System.Math.Abs(intAlarm);
                        }
                        // ReminderMinutesBeforeStart is assigned only inside the reminder branch;
                        // without a reminder it keeps whatever TaskItem defaults it to.
                        objTaskItem.ReminderMinutesBeforeStart = intAlarmOffset;
                    }

                    // AlarmDays and AlarmSendTo are copied as raw text whether or not a reminder
                    // is set.
                    objTaskItem.AlarmDays = p_objTodoDoc.GetItemValue("dspAlarmDays")[0] as string;
                    objTaskItem.AlarmSendTo = p_objTodoDoc.GetItemValue("$AlarmSendTo")[0] as string;

                    string strClientSupportsAltName = p_objTodoDoc.GetItemValue("ClientSupportsAltName")[0] as string;
                    string strDefaultMailSaveOptions = p_objTodoDoc.GetItemValue("DefaultMailSaveOptions")[0] as string;
                    string strdispDuplicateEntry = p_objTodoDoc.GetItemValue("dispDuplicateEntry")[0] as string;
                    string strdispReadRepeatDateList = p_objTodoDoc.GetItemValue("dispReadRepeatDateList")[0] as string;
                    string strdispRepeatAdjust = p_objTodoDoc.GetItemValue("dispRepeatAdjust")[0] as string;
                    string strdispRepeatDateList = p_objTodoDoc.GetItemValue("dispRepeatDateList")[0] as string;
                    string strdispRepeatText = p_objTodoDoc.GetItemValue("dispRepeatText")[0] as string;
                    string strdspAlarmDays = p_objTodoDoc.GetItemValue("dspAlarmDays")[0] as string;
                    string strdspGroupOwnership = p_objTodoDoc.GetItemValue("dspGroupOwnership")[0] as string;
                    string strdspGroupOwnership_1 = p_objTodoDoc.GetItemValue("dspGroupOwnership_1")[0] as string;
                    string strDspHistory = p_objTodoDoc.GetItemValue("DspHistory")[0] as string;
                    string strdspOptions = p_objTodoDoc.GetItemValue("dspOptions")[0] as string;
                    string strDueDate1 = p_objTodoDoc.GetItemValue("DueDate1")[0] as string;
                    string strDueDate_1 = p_objTodoDoc.GetItemValue("DueDate_1")[0] as string;
                    string strEncrypt = p_objTodoDoc.GetItemValue("Encrypt")[0] as string;
                    string strExcludeFromView = p_objTodoDoc.GetItemValue("ExcludeFromView")[0] as string;
                    string strEnterBlindCopyTo = p_objTodoDoc.GetItemValue("EnterBlindCopyTo")[0] as string;
                    string strEnterCopyTo = p_objTodoDoc.GetItemValue("EnterCopyTo")[0] as string;
                    string strEnterSendTo = p_objTodoDoc.GetItemValue("EnterSendTo")[0] as string;
                    string strInetBlindCopyTo = p_objTodoDoc.GetItemValue("InetBlindCopyTo")[0] as string;
                    string strInetCopyTo = p_objTodoDoc.GetItemValue("InetCopyTo")[0] as string;
                    string strInetSendTo = p_objTodoDoc.GetItemValue("InetSendTo")[0] as string;
                    string strLanguagePreference = p_objTodoDoc.GetItemValue("LanguagePreference")[0] as string;
                    string strMailOptions = p_objTodoDoc.GetItemValue("MailOptions")[0] as string;
                    string strNamePreference = p_objTodoDoc.GetItemValue("NamePreference")[0] as string;
                    string strSign = p_objTodoDoc.GetItemValue("Sign")[0] as string;
                    string strSMTPKeepNotesItems = p_objTodoDoc.GetItemValue("SMTPKeepNotesItems")[0] as string;
                    string strStartDate1 = p_objTodoDoc.GetItemValue("StartDate1")[0] as string;
                    string strStartDate_1 = p_objTodoDoc.GetItemValue("StartDate_1")[0] as string;
                    string strImportance_1 = p_objTodoDoc.GetItemValue("Importance_1")[0] as string;
                    string strDisplayStatus = p_objTodoDoc.GetItemValue("DisplayStatus")[0] as string;
                    string strOrgConfidential = p_objTodoDoc.GetItemValue("OrgConfidential")[0] as string;

                    // Each flag is set only when its item is exactly "1"; other values leave the
                    // TaskItem default in place.
                    if (strEncrypt == "1") objTaskItem.Encrypt = true;
                    if (strSign == "1") objTaskItem.Sign = true;
                    if (strOrgConfidential == "1") objTaskItem.Private = true;

                    // Unread state is looked up by NoteID through GetUnReadStatus rather than read
                    // from an item on the document.
                    objTaskItem.UnRead = GetUnReadStatus(p_objTodoDoc.NoteID);

                    string strDeliveryReport = p_objTodoDoc.GetItemValue("DeliveryReport")[0] as string;
                    string strReturnReceipt = p_objTodoDoc.GetItemValue("ReturnReceipt")[0] as string;
                    // The null-conditional ToUpper lets a missing value reach the default branch;
                    // codes are case-insensitive, and N, C, B and T map to names while anything
                    // else becomes "Only on Failure".
                    switch (strDeliveryReport?.ToUpper())
                    {
                        case "N":
                            strDeliveryReport = "None";
                            break;
                        case "C":
                            strDeliveryReport = "Confirmed delivery";
                            break;
                        case "B":
                            strDeliveryReport = "Only on Failure";
                            break;
                        case "T":
                            strDeliveryReport = "Trace entire path";
                            break;
                        default:
                            strDeliveryReport = "Only on Failure";
                            break;
                    }
                    objTaskItem.DeliveryReport = strDeliveryReport;

                    // Any non-empty ReturnReceipt value requests a read receipt; an empty one
                    // leaves the flag as it was.
                    if (!string.IsNullOrEmpty(strReturnReceipt))
                    {
                        objTaskItem.ReadReceiptRequested = true;
                    }

                    string strDeliveryPriority = p_objTodoDoc.GetItemValue("DeliveryPriority")[0] as string;

                    // L, N and H map to Low, Normal and High without regard to case; missing or
                    // other values give Normal.
                    switch (strDeliveryPriority?.ToUpper())
                    {
                        case "L":
                            strDeliveryPriority = "Low";
                            break;
                        case "N":
                            strDeliveryPriority = "Normal";
                            break;
                        case "H":
                            strDeliveryPriority = "High";
                            break;
                        default:
                            strDeliveryPriority = "Normal";
                            break;
                    }
                    objTaskItem.DeliveryPriority = strDeliveryPriority;

                    // PreventCounter is set only when its first value is not null; "1" becomes
                    // "True" and any other value becomes "False".
                    if (p_objTodoDoc.GetItemValue("PreventCounter")[0] != null)
                    {
                        string strPreventCounter = p_objTodoDoc.GetItemValue("PreventCounter")[0] as string;
                        strPreventCounter = strPreventCounter == "1" ? "True" : "False";
                        objTaskItem.PreventCounter = strPreventCounter;
                    }

                    // PreventDelegate follows the same rule: only set when present, "1" gives
                    // "True", anything else "False".
                    if (p_objTodoDoc.GetItemValue("PreventDelegate")[0] != null)
                    {
                        string strPreventDelegate = p_objTodoDoc.GetItemValue("PreventDelegate")[0] as string;
                        strPreventDelegate = strPreventDelegate == "1" ? "True" : "False";
                        objTaskItem.PreventDelegate = strPreventDelegate;
                    }

                    objTaskItem.AssignedTo = p_objTodoDoc.GetItemValue("AssignedTo")[0] as string;
                    objTaskItem.SentOn = readDates(p_objTodoDoc, "PostedDate");
                    // Drops the seconds from the sent time, so 10:30:45 becomes 10:30:00; a time
                    // with zero seconds is left untouched.
                    if (objTaskItem.SentOn.Second > 0)
                    {
                        objTaskItem.SentOn = objTaskItem.SentOn.AddSeconds(-objTaskItem.SentOn.Second);
                    }
                    objTaskItem.ReceivedTime = readDates(p_objTodoDoc, "DeliveredDate");
                    // The received time is truncated the same way, for example 08:05:12 becomes
                    // 08:05:00.
                    if (objTaskItem.ReceivedTime.Second > 0)
                    {
                        objTaskItem.ReceivedTime = objTaskItem.ReceivedTime.AddSeconds(-objTaskItem.ReceivedTime.Second);
                    }

                    objTaskItem.RepeatUnit = p_objTodoDoc.GetItemValue("RepeatUnit")[0] as string;

                    // Recurrence codes collapse to names: M, MD and MP all become Monthly, Y and
                    // YD Yearly, C Custom, and an empty string None. Unknown codes and a null
                    // value stay as read.
                    switch (objTaskItem.RepeatUnit)
                    {

                        case "D":
                            objTaskItem.RepeatUnit = "Daily";
                            break;

                        case "W":
                            objTaskItem.RepeatUnit = "Weekly";
                            break;

                        case "M":
                        case "MD":
                        case "MP":
                            objTaskItem.RepeatUnit = "Monthly";
                            break;

                        case "Y":
                        case "YD":
                            objTaskItem.RepeatUnit = "Yearly";
                            break;

                        case "C":
                            objTaskItem.RepeatUnit = "Custom";
                            break;

                        case "":
                            objTaskItem.RepeatUnit = "None";
                            break;

                        default:
                            break;

                    }

                    try
                    {
                        // Repeats is checked first and OrgRepeat only when Repeats is empty; the
                        // result is "True" only for "1", otherwise "False".
                        objTaskItem.IsRecurring = p_objTodoDoc.GetItemValue("Repeats")[0] as string;

                        if (string.IsNullOrEmpty(objTaskItem.IsRecurring))
                        {
                            objTaskItem.IsRecurring = p_objTodoDoc.GetItemValue("OrgRepeat")[0] as string;
                        }

                        if (objTaskItem.IsRecurring == "1")
                        {
                            objTaskItem.IsRecurring = "True";
                        }
                        else
                            objTaskItem.IsRecurring = "False";
                    }
                    catch (Exception ex)
                    {
                        // Logged without a section tag, and IsRecurring keeps whatever value it
                        // held when the failure occurred.
                        m_objLogFile.LogError(CLASS_NAME, strmethodName, ex);
                    }

                    int intstatus = 0;
                    string strStatus = "";
                    // A missing DueState leaves strStatus empty, so intstatus stays 0 and the task
                    // is treated as not started.
                    if (p_objTodoDoc.GetItemValue("DueState")[0] != null)
                    {
                        strStatus = p_objTodoDoc.GetItemValue("DueState")[0].ToString();
                    }
                    else
                        strStatus = "";

                    if (strStatus != "") intstatus = Convert.ToInt32(p_objTodoDoc.GetItemValue("DueState")[0]);

                    // DueState 0 maps to NotStarted, 1 InProgress, 2 Waiting and 9 Complete, which
                    // also sets Complete; any other number falls back to InProgress.
                    switch (intstatus)
                    {
                        case 0:
                            objTaskItem.Status = TORTEZA.SysMessagingItems.Status.NotStarted;
                            break;
                        case 1:
                            objTaskItem.Status = TORTEZA.SysMessagingItems.Status.InProgress;
                            break;
                        case 9:
                            objTaskItem.Status = TORTEZA.SysMessagingItems.Status.Complete;
                            objTaskItem.Complete = true;
                            break;
                        case 2:
                            objTaskItem.Status = TORTEZA.SysMessagingItems.Status.Waiting;
                            break;
                        default:
                            objTaskItem.Status = TORTEZA.SysMessagingItems.Status.InProgress;
                            break;
                    }

                    DateTime dtStart = DateTime.MinValue;
                    dtStart = readDates(p_objTodoDoc, "StartDate");
                    // StartDate and EndDate are copied directly from their items through
                    // readDates.
                    objTaskItem.StartDate = dtStart;

                    DateTime StartTime = DateTime.MinValue;
                    StartTime = readDates(p_objTodoDoc, "STARTDATETIME");

                    DateTime AppendStartTime = DateTime.MinValue;
                    AppendStartTime = readDates(p_objTodoDoc, "AppendStartTime");

                    DateTime dtEndDate = DateTime.MinValue;
                    dtEndDate = readDates(p_objTodoDoc, "EndDate");
                    objTaskItem.EndDate = dtEndDate;
                    DateTime AppendEndTime = DateTime.MinValue;
                    AppendEndTime = readDates(p_objTodoDoc, "AppendEndTime");
                    DateTime DueDate = DateTime.MinValue;
                    DueDate = readDates(p_objTodoDoc, "DueDate");

                    // DueDate is assigned first and only replaced when readDates returned
                    // DateTime.MinValue for DueDate.
                    objTaskItem.DueDate = DueDate;

                    //Handle Meetings Task DueDate
                    if (DueDate == DateTime.MinValue)
                    {
                        DateTime DueDateTime = DateTime.MinValue;
                        DueDateTime = readDates(p_objTodoDoc, "DueDateTime");
                        // The fallback uses the DueDateTime item, so a document with only
                        // DueDateTime still gets a due date.
                        objTaskItem.DueDate = DueDateTime;
                    }
                    DateTime CompletedDateTime = DateTime.MinValue;
                    CompletedDateTime = readDates(p_objTodoDoc, "COMPLETEDDATETIME");
                    // DateCompleted is read independently of Status, so it is copied whatever
                    // DueState said.
                    objTaskItem.DateCompleted = CompletedDateTime;

                    ArrayList objAttachments = null;

                    // Attachments are looked up only when the document has a $File item; without
                    // one, Attachments stays null.
                    if (p_objTodoDoc.HasItem("$File"))
                    {
                        object[] objDocItems = p_objTodoDoc.Items as object[];
                        // The generic attachment reader is called only when the first entry of the
                        // document's Items is a NotesItem.
                        NotesItem objFirstItem = objDocItems[0] as NotesItem;

                        if (objFirstItem != null)
                        {

                            // Passes the folder, mailbox and task identifiers so the saved
                            // attachments can be tied to this task.
                            objAttachments = getAttachments(p_objTodoDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objTaskID.strTaskID, IPMClassType.Task);
                        }
                        // When the first route returned nothing, the attachments are saved again
                        // through ReadDXLClass using the current Notes session.
                        if (objAttachments == null || objAttachments.Count == 0)
                        {
                            ReadDXLClass objReadDXLCls = new ReadDXLClass();
                            objAttachments = objReadDXLCls.SaveAttachment(m_lotusNotesSession, p_objTodoDoc, p_strAttachPath, "");
                        }
                    }
                    objTaskItem.Attachments = objAttachments;

                    // Size is copied from the Notes document itself.
                    objTaskItem.Size = p_objTodoDoc.Size;
                }
            }
            catch (Exception ex)
            {
                // A failure anywhere outside the inner try blocks is logged with the [Main Method]
                // tag; the item built so far is still returned, or null if the failure came before
                // it was created.
                m_objLogFile.LogError(CLASS_NAME, strmethodName + " [Main Method] :", ex);
            }
            finally
            {
            }

            // Returns null for non-task forms or early failures; otherwise the filled, or partly
            // filled, TaskItem.
            return objTaskItem;
        }

        #endregion ADD TO DO TABLE DATA
    }
}
