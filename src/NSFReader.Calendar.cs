/*
 * Turns one calendar-type Notes document into an AppointmentItem by reading its items through
 * readAttribute, readDates and GetItemValue and copying them field by field. Each group of fields
 * has its own try/catch that logs to m_objLogFile and moves on, so a bad item leaves only that
 * group at its default and the rest of the record still converts. m_objListOfAppt is shared state
 * across calls: it holds the ApptUNID of each entry that gets converted, and a later document with
 * the same UNID is skipped. Repeat data is collected into a Recurrence object, then passed to
 * MailManipulator.SetRecurrenceString, and in IPM mode the finished item is written out as ICS
 * text. calculateTimeDuration supplies the minute differences used for Duration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Domino;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using TORTEZA.ICSWriter;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Builds an AppointmentItem from p_objCalendarDoc. It returns null when the Form is not
        /// Appointment, Notice, Reply or Memo, when NOTICETYPE marks the entry as cancelled, and
        /// when its ApptUNID is already in m_objListOfAppt. For each duplicate it adds one to
        /// calendarDuplicatecount and takes one off m_folderCount. In every other case it returns
        /// the item, even if some fields failed and were only logged. p_strAttachPath and the
        /// folder ids go to the attachment helpers. p_objMode set to Mode.IPM adds the ICS export.
        /// NoInlining keeps this method as a separate frame in stack traces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AppointmentItem addCalendarTableData(NotesDocument p_objCalendarDoc, string p_strAttachPath, FolderID p_objFolderID, Mode p_objMode, ref uint calendarDuplicatecount)
        {

            // Every log entry from this method carries this source tag. The recurrence start and
            // recurrence end blocks add a bracketed suffix to it so their failures can be told
            // apart in the log.
            string m_errorSource = "addCalendarTableData_new";

            // Stays null until the Form check passes, so any document with another form falls
            // through to the final return and yields null.
            AppointmentItem objCalendarData = null;
            AppointmentID objCalendarID = null;
            // Created only when Repeats (or OrgRepeat) equals "1". All later recurrence work, and
            // the final SetRecurrenceString call, depends on this object existing.
            Recurrence util_obj_recurrence = null;
            ConvertToICS objICSConversions = null;

            // Set only when RepeatUnit is one of the recognised pattern codes or is empty; it
            // gates the start date, pattern and end date logic further down.
            bool bIsRecurrence = false;
            // Number of occurrences. It is taken first from the RepeatInstanceDates count, then
            // from RepeatDates if still zero, and finally from RepeatFor if both date lists were
            // empty.
            int repeatCountVal = 0;
            string strRepeatDate = null;

            string strPersonName = null;
            string strNoticeType = null;

            string strBusyPriority = null;
            string strPublicAccess = null;
            string strTemp = null;

            string strCategories = string.Empty;
            string strCategory = string.Empty;

            string strFrom = null;

            // Each attendee family (SendTo, BCC, optional, required) builds its own
            // semicolon-joined string in these variables and then strips the trailing separator.
            string strSendToEntry = null;
            string strBCC = string.Empty;
            string strFirstBcc = string.Empty;
            string strBccEntry = string.Empty;
            string strOptional = string.Empty;
            string strFirstOptional = string.Empty;
            string strOptionalEntry = string.Empty;
            string strRequired = string.Empty;
            string strFirstRequired = string.Empty;
            string strRequiredEntry = string.Empty;
            string strRepeats = string.Empty;

            // Read from the ApptUNID item and used as the key for duplicate detection against
            // m_objListOfAppt. An empty value is never added to that list.
            string apptUnid = null;


            try
            {

                // The Form comparison is exact and case-sensitive. If the document has no Form
                // value, indexing [0] throws, the outer catch logs it, and the method returns null
                // because no item has been created yet.
                if (p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Appointment"
                || p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Notice"
                || p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Reply"
                || p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Memo")
                {

                    objCalendarData = new AppointmentItem();

                    // NOTICETYPE "C" in either case means a cancelled notice. The method logs it
                    // and returns null before filling in any field.
                    strNoticeType = readAttribute(p_objCalendarDoc, "NOTICETYPE");
                    Object[] isRepeat = p_objCalendarDoc.GetItemValue("RepeatDates");

                    if (strNoticeType == "C" || strNoticeType == "c")
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, "cancelled calender entry");
                        return null;
                    }

                    // The id pairs the folder with the document's NoteID. That same NoteID is
                    // later passed to getAttachments as the calendar id.
                    objCalendarID = new AppointmentID { m_objFolderID = p_objFolderID, strCalendarID = p_objCalendarDoc.NoteID };

                    try
                    {
                        // Only an OrgConfidential value of exactly "1" makes the item private. Any
                        // other value, including an empty one, clears IsPrivate.
                        if (readAttribute(p_objCalendarDoc, "OrgConfidential") == "1")
                            objCalendarData.IsPrivate = true;
                        else
                            objCalendarData.IsPrivate = false;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        objCalendarData.Appointment_ID = objCalendarID;
                        objCalendarData.m_objIPMClassType = IPMClassType.ipmAppointment;
                        // Uses the name of the view the document was reached through. If
                        // ParentView is null, the folder id string is used instead.
                        string strViewName = p_objCalendarDoc.ParentView != null ? p_objCalendarDoc.ParentView.Name : p_objFolderID.m_strFolderID;
                        // The "($Meetings)" view is mapped to the plain "Calendar" folder path.
                        // Every other view name is kept as it is.
                        if (strViewName == "($Meetings)")
                            objCalendarData.FolderPath = "Calendar";
                        else
                            objCalendarData.FolderPath = strViewName;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        objCalendarData.Subject = readAttribute(p_objCalendarDoc, "Subject");

                        objCalendarData.Body = readAttribute(p_objCalendarDoc, "Body");

                        // The chair becomes the organizer in two steps. First it goes through an
                        // optional contact lookup on the shared ReadNSF.m_objSMTPAddrCls, which is
                        // skipped when that object is null, and then through checkLDAPAddress.
                        // From and every attendee list go through the same two steps.
                        strPersonName = readAttribute(p_objCalendarDoc, "Chair");
                        if (ReadNSF.m_objSMTPAddrCls != null)
                        {
                            strPersonName = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strPersonName);
                        }
                        objCalendarData.Organizer = m_objSetSMTPFormat.checkLDAPAddress(strPersonName);
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        objCalendarData.Resources = readAttribute(p_objCalendarDoc, "Resources");
                        objCalendarData.Location = readAttribute(p_objCalendarDoc, "Location");
                        // Line breaks in Location are replaced by four spaces so the value stays
                        // on one line. If this step throws, $BusyPriority and $PublicAccess in the
                        // same block are not read, and BusyStatus and Sensitivity keep their
                        // defaults.
                        objCalendarData.Location = objCalendarData.Location.Replace("\r\n", "    ");

                        strBusyPriority = readAttribute(p_objCalendarDoc, "$BusyPriority");
                        strPublicAccess = readAttribute(p_objCalendarDoc, "$PublicAccess");
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Size is copied here and again near the end of the method, outside any
                        // inner try.
                        objCalendarData.Size = p_objCalendarDoc.Size;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Both values are parsed with Convert.ToInt32. A non-numeric $BusyPriority
                        // throws, which also skips Sensitivity and IsOnlineMeeting because they
                        // share this block.
                        if (!string.IsNullOrEmpty(strBusyPriority))
                            objCalendarData.BusyStatus = Convert.ToInt32(strBusyPriority);
                        if (!string.IsNullOrEmpty(strPublicAccess))
                            objCalendarData.Sensitivity = Convert.ToInt32(strPublicAccess);

                        // Any non-empty OnlineMeeting value counts as an online meeting; the
                        // content itself is not inspected.
                        if (string.IsNullOrEmpty(readAttribute(p_objCalendarDoc, "OnlineMeeting")))
                            objCalendarData.IsOnlineMeeting = false;
                        else
                            objCalendarData.IsOnlineMeeting = true;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // The duplicate check runs before any attendee or date parsing.
                        // m_objListOfAppt is only filled later, when the non-recurring, all-day or
                        // recurring branch finishes, so the first document with a given UNID
                        // passes and only later ones are rejected.
                        apptUnid = readAttribute(p_objCalendarDoc, "ApptUNID");
                        if (m_objListOfAppt.Contains(apptUnid))
                        {
                            // The skipped entry is counted in the caller's duplicate counter and
                            // removed from the running folder count, so folder totals match the
                            // number of items actually produced.
                            calendarDuplicatecount++;
                            m_folderCount--;
                            m_objLogFile.LogError(CLASS_NAME, m_errorSource, " Duplicate Calender ApptUNID:: " + apptUnid + ".  Subject:: " + objCalendarData.Subject);
                            return null;
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Categories are joined with commas, leaving out null and empty values.
                        // For example ["Work","","Travel"] becomes "Work,Travel". If the first
                        // value is empty, the first value is stored as it is (possibly null). If
                        // the item has no values, Categories becomes string.Empty.
                        if (p_objCalendarDoc.GetItemValue("Categories").Length > 0)
                        {
                            strCategory = p_objCalendarDoc.GetItemValue("Categories")[0] as string;
                            if (!string.IsNullOrEmpty(strCategory))
                            {
                                for (int j = 0; j < p_objCalendarDoc.GetItemValue("Categories").Length; j++)
                                {
                                    strCategory = p_objCalendarDoc.GetItemValue("Categories")[j] as string;
                                    if (!string.IsNullOrEmpty(strCategory))
                                    {
                                        strCategories = strCategories + strCategory + ",";
                                    }
                                }
                                if (!string.IsNullOrEmpty(strCategories))
                                {
                                    // Drops the single trailing comma added after the last
                                    // category.
                                    strCategories = strCategories.Remove(strCategories.Length - 1);
                                }
                                else
                                {
                                    strCategories = "";
                                }
                            }
                            else
                            {
                                strCategories = p_objCalendarDoc.GetItemValue("Categories")[0] as string;
                            }
                        }
                        objCalendarData.Categories = strCategories;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        string strTmp1 = readAttribute(p_objCalendarDoc, "ConferenceCallInfo");
                        string strTmp2 = readAttribute(p_objCalendarDoc, "dispAlarms");
                        string strTmp3 = readAttribute(p_objCalendarDoc, "dispAlarmsRd");
                        string strTmp4 = readAttribute(p_objCalendarDoc, "dispAppointmentType");
                        string strTmp5 = readAttribute(p_objCalendarDoc, "dispDuration_1");
                        string strTmp6 = readAttribute(p_objCalendarDoc, "dispRepeatAdjust");
                        string strTmp7 = readAttribute(p_objCalendarDoc, "dispRepeatDateList");
                        string strTmp8 = readAttribute(p_objCalendarDoc, "dispRepeateDates");
                        string strTmp9 = readAttribute(p_objCalendarDoc, "dispRepeateText");
                        string strTmp10 = readAttribute(p_objCalendarDoc, "dispRestrictAttendence");
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        string strTmp11 = readAttribute(p_objCalendarDoc, "Encrypt");
                        string strTmp12 = readAttribute(p_objCalendarDoc, "EnterBlindCopyTo");
                        string strTmp13 = readAttribute(p_objCalendarDoc, "EnterCopyTo");
                        string strTmp14 = readAttribute(p_objCalendarDoc, "EnterSendTo");

                        string strTmp15 = readAttribute(p_objCalendarDoc, "Form");
                        string strTmp16 = readAttribute(p_objCalendarDoc, "Notes");
                        string strTmp17 = readAttribute(p_objCalendarDoc, "OnlineLocation");
                        string strTmp18 = readAttribute(p_objCalendarDoc, "OnlinePlace");
                        string strTmp19 = readAttribute(p_objCalendarDoc, "ReturnReceipt");
                        string strTmp20 = readAttribute(p_objCalendarDoc, "DeliveryReport");
                        string strTmp21 = readAttribute(p_objCalendarDoc, "BlindCopyTo");
                        string strTmp22 = readAttribute(p_objCalendarDoc, "CopyTo");
                        string strTmp23 = readAttribute(p_objCalendarDoc, "dispRepeateDateList");
                        string strTmp24 = readAttribute(p_objCalendarDoc, "dispNum");
                        string strTmp25 = readAttribute(p_objCalendarDoc, "INetBlindCopyTo");
                        string strTmp26 = readAttribute(p_objCalendarDoc, "INetCopyTo");
                        string strTmp27 = readAttribute(p_objCalendarDoc, "INetSendTo");

                        string strTmpVal = readAttribute(p_objCalendarDoc, "IsExternal");
                        string strTmpVal2 = readAttribute(p_objCalendarDoc, "MeetingPassword");
                        string strTmpVal3 = readAttribute(p_objCalendarDoc, "Presenters");
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // MeetingType is parsed as an integer into NetMeetingType. A non-numeric
                        // value is logged with its message and NetMeetingType is left unset.
                        string strMeetingType = readAttribute(p_objCalendarDoc, "MeetingType");
                        if (!string.IsNullOrEmpty(strMeetingType))
                            objCalendarData.NetMeetingType = Convert.ToInt32(strMeetingType);
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, "MeetingType : " + exp.Message);
                    }

                    try
                    {
                        // The From item goes through the same optional contact lookup and
                        // checkLDAPAddress normalisation as the chair before it becomes
                        // SenderName.
                        strFrom = readAttribute(p_objCalendarDoc, "From");

                        if (ReadNSF.m_objSMTPAddrCls != null)
                        {
                            strFrom = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strFrom);
                        }
                        objCalendarData.SenderName = m_objSetSMTPFormat.checkLDAPAddress(strFrom);
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, " : " + exp.Message);
                    }

                    try
                    {
                        // When the first SendTo value is present and is not ".", each string value
                        // is passed through getFormattedID, the optional contact lookup and
                        // checkLDAPAddress, then joined with ";". For example two entries a and b
                        // give "a;b". Otherwise the whole item is read once through readAttribute
                        // and normalised as a single value.
                        if (p_objCalendarDoc.GetItemValue("SendTo").Length > 0)
                        {
                            strSendToEntry = p_objCalendarDoc.GetItemValue("SendTo")[0] as string;
                            if (!string.IsNullOrEmpty(strSendToEntry) && strSendToEntry != ".")
                            {
                                for (int j = 0; j < p_objCalendarDoc.GetItemValue("SendTo").Length; j++)
                                {
                                    strSendToEntry = p_objCalendarDoc.GetItemValue("SendTo")[j] as string;
                                    if (strSendToEntry != null)
                                    {
                                        strSendToEntry = getFormattedID(strSendToEntry);
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strSendToEntry = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strSendToEntry);
                                        }
                                        strSendToEntry = m_objSetSMTPFormat.checkLDAPAddress(strSendToEntry);
                                        strTemp = strTemp + strSendToEntry + ";";
                                    }
                                    strSendToEntry = null;
                                }
                            }
                            else
                            {
                                strTemp = getFormattedID(readAttribute(p_objCalendarDoc, "SendTo"));
                                if (ReadNSF.m_objSMTPAddrCls != null)
                                {
                                    strTemp = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strTemp);
                                }
                                strTemp = m_objSetSMTPFormat.checkLDAPAddress(strTemp);
                            }

                            if (!string.IsNullOrEmpty(strTemp))
                            {
                                // TrimEnd removes every trailing semicolon. To is assigned only
                                // when the result is non-empty, so documents without SendTo values
                                // leave it unset.
                                strTemp = strTemp.TrimEnd(';');
                                objCalendarData.To = strTemp;
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // The BCC list is taken from AltFYINames first, from BlindCopyTo if the
                        // first AltFYINames value is empty, and from FYIAttendees in the next
                        // block if both give nothing. If the item has no values, [0] throws and
                        // this block only logs; the FYIAttendees fallback still runs because it
                        // sits in its own try.
                        strFirstBcc = p_objCalendarDoc.GetItemValue("AltFYINames")[0] as string;
                        if (!string.IsNullOrEmpty(strFirstBcc))
                        {
                            for (int j = 0; j < p_objCalendarDoc.GetItemValue("AltFYINames").Length; j++)
                            {
                                strBccEntry = p_objCalendarDoc.GetItemValue("AltFYINames")[j] as string;
                                if (ReadNSF.m_objSMTPAddrCls != null)
                                {
                                    strBccEntry = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strBccEntry);
                                }
                                strBccEntry = m_objSetSMTPFormat.checkLDAPAddress(strBccEntry);
                                if (!string.IsNullOrEmpty(strBccEntry))
                                {
                                    strBCC = strBCC + strBccEntry + ";";
                                }
                            }
                            // Removes the one ";" appended after the last address. If every entry
                            // normalised to empty, the list is reset to an empty string.
                            if (!string.IsNullOrEmpty(strBCC))
                            {
                                strBCC = strBCC.Remove(strBCC.Length - 1);
                            }
                            else
                            {
                                strBCC = "";
                            }
                        }
                        else
                        {
                            // BlindCopyTo is used only when AltFYINames had no usable first value.
                            // Each entry gets the same lookup, normalisation and empty-value
                            // filtering as above.
                            strFirstBcc = p_objCalendarDoc.GetItemValue("BlindCopyTo")[0] as string;
                            if (!string.IsNullOrEmpty(strFirstBcc))
                            {
                                for (int j = 0; j < p_objCalendarDoc.GetItemValue("BlindCopyTo").Length; j++)
                                {
                                    strBccEntry = p_objCalendarDoc.GetItemValue("BlindCopyTo")[j] as string;
                                    if (ReadNSF.m_objSMTPAddrCls != null)
                                    {
                                        strBccEntry = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strBccEntry);
                                    }
                                    strBccEntry = m_objSetSMTPFormat.checkLDAPAddress(strBccEntry);
                                    if (!string.IsNullOrEmpty(strBccEntry))
                                    {
                                        strBCC = strBCC + strBccEntry + ";";
                                    }
                                }
                                if (!string.IsNullOrEmpty(strBCC))
                                {
                                    strBCC = strBCC.Remove(strBCC.Length - 1);
                                }
                                else
                                {
                                    strBCC = "";
                                }
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Fallback used only when neither earlier source produced a BCC list.
                        // Entries here go through checkLDAPAddress only, without the contact
                        // lookup. If the first value is empty, that first value alone is
                        // normalised and stored.
                        if (string.IsNullOrEmpty(strBCC))
                        {
                            if (p_objCalendarDoc.GetItemValue("FYIAttendees").Length > 0)
                            {
                                strFirstBcc = p_objCalendarDoc.GetItemValue("FYIAttendees")[0] as string;
                                if (!string.IsNullOrEmpty(strFirstBcc))
                                {
                                    for (int j = 0; j < p_objCalendarDoc.GetItemValue("FYIAttendees").Length; j++)
                                    {
                                        strBccEntry = p_objCalendarDoc.GetItemValue("FYIAttendees")[j] as string;
                                        strBccEntry = m_objSetSMTPFormat.checkLDAPAddress(strBccEntry);
                                        if (!string.IsNullOrEmpty(strBccEntry))
                                        {
                                            strBCC = strBCC + strBccEntry + ";";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(strBCC))
                                    {
                                        strBCC = strBCC.Remove(strBCC.Length - 1);
                                    }
                                    else
                                    {
                                        strBCC = "";
                                    }
                                }
                                else
                                {
                                    strBCC = p_objCalendarDoc.GetItemValue("FYIAttendees")[0] as string;
                                    strBCC = m_objSetSMTPFormat.checkLDAPAddress(strBCC);
                                }
                            }
                        }
                        // BCC is assigned in every case, so it ends up as an empty string rather
                        // than unset when no source has values.
                        objCalendarData.BCC = strBCC;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Optional attendees come from AltOptionalNames first, with
                        // OptionalAttendees as the fallback in the next block. Each non-empty
                        // normalised entry is joined with ";". If the first value is empty, only
                        // that first value is normalised and kept.
                        if (p_objCalendarDoc.GetItemValue("AltOptionalNames").Length > 0)
                        {
                            strFirstOptional = p_objCalendarDoc.GetItemValue("AltOptionalNames")[0] as string;
                            if (!string.IsNullOrEmpty(strFirstOptional))
                            {
                                for (int j = 0; j < p_objCalendarDoc.GetItemValue("AltOptionalNames").Length; j++)
                                {
                                    strOptionalEntry = p_objCalendarDoc.GetItemValue("AltOptionalNames")[j] as string;
                                    if (ReadNSF.m_objSMTPAddrCls != null)
                                    {
                                        strOptionalEntry = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strOptionalEntry);
                                    }
                                    strOptionalEntry = m_objSetSMTPFormat.checkLDAPAddress(strOptionalEntry);
                                    if (!string.IsNullOrEmpty(strOptionalEntry))
                                    {
                                        strOptional = strOptional + strOptionalEntry + ";";
                                    }
                                }
                                if (!string.IsNullOrEmpty(strOptional))
                                {
                                    strOptional = strOptional.Remove(strOptional.Length - 1);
                                }
                                else
                                {
                                    strOptional = "";
                                }
                            }
                            else
                            {
                                strOptional = p_objCalendarDoc.GetItemValue("AltOptionalNames")[0] as string;
                                strOptional = m_objSetSMTPFormat.checkLDAPAddress(strOptional);
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Runs only when AltOptionalNames produced nothing. The entries get the
                        // full lookup and normalisation before joining, and the result is always
                        // assigned to OptionalAttendees.
                        if (string.IsNullOrEmpty(strOptional))
                        {
                            if (p_objCalendarDoc.GetItemValue("OptionalAttendees").Length > 0)
                            {
                                strFirstOptional = p_objCalendarDoc.GetItemValue("OptionalAttendees")[0] as string;
                                if (!string.IsNullOrEmpty(strFirstOptional))
                                {
                                    for (int j = 0; j < p_objCalendarDoc.GetItemValue("OptionalAttendees").Length; j++)
                                    {

                                        strOptionalEntry = p_objCalendarDoc.GetItemValue("OptionalAttendees")[j] as string;
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strOptionalEntry = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strOptionalEntry);
                                        }
                                        strOptionalEntry = m_objSetSMTPFormat.checkLDAPAddress(strOptionalEntry);
                                        if (!string.IsNullOrEmpty(strOptionalEntry))
                                        {
                                            strOptional = strOptional + strOptionalEntry + ";";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(strOptional))
                                    {
                                        strOptional = strOptional.Remove(strOptional.Length - 1);
                                    }
                                    else
                                    {
                                        strOptional = "";
                                    }
                                }
                                else
                                {
                                    strOptional = p_objCalendarDoc.GetItemValue("OptionalAttendees")[0] as string;
                                    strOptional = m_objSetSMTPFormat.checkLDAPAddress(strOptional);
                                }
                            }
                        }
                        objCalendarData.OptionalAttendees = strOptional;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Required attendees come from AltRequiredNames first and
                        // RequiredAttendees second, and are joined the same way as the optional
                        // list.
                        if (p_objCalendarDoc.GetItemValue("AltRequiredNames").Length > 0)
                        {

                            strFirstRequired = p_objCalendarDoc.GetItemValue("AltRequiredNames")[0] as string;
                            if (!string.IsNullOrEmpty(strFirstRequired))
                            {
                                for (int j = 0; j < p_objCalendarDoc.GetItemValue("AltRequiredNames").Length; j++)
                                {
                                    strRequiredEntry = p_objCalendarDoc.GetItemValue("AltRequiredNames")[j] as string;
                                    if (ReadNSF.m_objSMTPAddrCls != null)
                                    {
                                        strRequiredEntry = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strRequiredEntry);
                                    }
                                    strRequiredEntry = m_objSetSMTPFormat.checkLDAPAddress(strRequiredEntry);
                                    if (!string.IsNullOrEmpty(strRequiredEntry))
                                    {
                                        strRequired = strRequired + strRequiredEntry + ";";
                                    }
                                }
                                if (!string.IsNullOrEmpty(strRequired))
                                {
                                    // TrimEnd strips the trailing separator. An all-empty result
                                    // resets the list to an empty string so the RequiredAttendees
                                    // fallback below is triggered.
                                    strRequired = strRequired.TrimEnd(';');
                                }
                                else
                                {
                                    strRequired = "";
                                }
                            }

                            else
                            {
                                // When the first AltRequiredNames value is empty, that value is
                                // kept as it is, with no address normalisation, and the fallback
                                // then applies because it is empty.
                                strRequired = p_objCalendarDoc.GetItemValue("AltRequiredNames")[0] as string;
                            }


                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // RequiredAttendees is read only if the Alt list gave nothing. The
                        // outcome, possibly empty, is always stored in RequiredAttendees.
                        if (string.IsNullOrEmpty(strRequired))
                        {
                            if (p_objCalendarDoc.GetItemValue("RequiredAttendees").Length > 0)
                            {
                                strFirstRequired = p_objCalendarDoc.GetItemValue("RequiredAttendees")[0] as string;
                                if (!string.IsNullOrEmpty(strFirstRequired))
                                {
                                    for (int j = 0; j < p_objCalendarDoc.GetItemValue("RequiredAttendees").Length; j++)
                                    {
                                        strRequiredEntry = p_objCalendarDoc.GetItemValue("RequiredAttendees")[j] as string;
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strRequiredEntry = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strRequiredEntry);
                                        }
                                        strRequiredEntry = m_objSetSMTPFormat.checkLDAPAddress(strRequiredEntry);
                                        if (!string.IsNullOrEmpty(strRequiredEntry))
                                        {
                                            strRequired = strRequired + strRequiredEntry + ";";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(strRequired))
                                    {
                                        strRequired = strRequired.TrimEnd(';');
                                    }
                                    else
                                    {
                                        strRequired = "";
                                    }
                                }

                                else
                                {
                                    strRequired = p_objCalendarDoc.GetItemValue("RequiredAttendees")[0] as string;
                                    strRequired = m_objSetSMTPFormat.checkLDAPAddress(strRequired);
                                }
                            }
                        }
                        objCalendarData.RequiredAttendees = strRequired;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Repeats is read first, with OrgRepeat as the fallback. Only the exact
                        // value "1" marks the entry as recurring. Later blocks test the same
                        // strRepeats value, so they stay consistent with whether
                        // util_obj_recurrence exists.
                        strRepeats = readAttribute(p_objCalendarDoc, "Repeats");
                        if (string.IsNullOrEmpty(strRepeats))
                            strRepeats = readAttribute(p_objCalendarDoc, "OrgRepeat");
                        if (strRepeats == "1")
                        {
                            objCalendarData.IsRecurring = true;
                            util_obj_recurrence = new Recurrence();
                        }
                        else
                            objCalendarData.IsRecurring = false;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // The document's own zones are used only when both StartTimeZone and
                        // EndTimeZone are present; GetFormattedTimeZone then fills the four time
                        // zone fields on the item.
                        string StartTimeZone = readAttribute(p_objCalendarDoc, "StartTimeZone");
                        string EndTimeZone = readAttribute(p_objCalendarDoc, "EndTimeZone").ToString();

                        if (!string.IsNullOrEmpty(StartTimeZone) && !string.IsNullOrEmpty(EndTimeZone))
                        {
                            GetFormattedTimeZone(StartTimeZone, EndTimeZone, ref objCalendarData);
                        }
                        else
                        {
                            try
                            {
                                // Fallback when either zone is missing: the standard name of the
                                // local zone on the machine doing the conversion is mapped through
                                // TimezoneConversion and applied to both start and end.
                                string strTimeZoneName = System.TimeZone.CurrentTimeZone.StandardName;
                                StructTimeZone Results = TimezoneConversion(strTimeZoneName);
                                objCalendarData.StartTimeZone = Results.f_strdisplayname;
                                objCalendarData.StartTimeZoneOffset = Results.f_stroffset;
                                objCalendarData.EndTimeZone = Results.f_strdisplayname;
                                objCalendarData.EndTimeZoneOffset = Results.f_stroffset;
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, m_errorSource, ex);
                            }

                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    int nIndex = 0;
                    DateTime calendarDateTime = DateTime.MinValue;
                    DateTime calendarDateTimeMax = DateTime.MinValue;
                    try
                    {

                        // calendarDateTimeMax, obtained through readDates, is later the last
                        // fallback for the recurrence start date. The raw last CalendarDateTime
                        // value is cast separately. If the item has no values, nIndex is -1, the
                        // index throws, and only the cast value stays at MinValue.
                        calendarDateTimeMax = readDates(p_objCalendarDoc, "CalendarDateTime");
                        nIndex = p_objCalendarDoc.GetItemValue("CalendarDateTime").Length - 1;
                        if (!p_objCalendarDoc.GetItemValue("CalendarDateTime")[nIndex].Equals(DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("CalendarDateTime")[nIndex].ToString()))
                            {
                                calendarDateTime = (DateTime)p_objCalendarDoc.GetItemValue("CalendarDateTime")[nIndex];
                            }
                            else
                            {
                                calendarDateTime = DateTime.MinValue;
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    int nInstance = 0;
                    DateTime repeatDateTime = new DateTime();
                    DateTime repeatDateTimeMax = new DateTime();
                    try
                    {
                        // repeatDateTimeMax is the preferred fallback recurrence start when
                        // RepeatStartDate is absent. repeatDateTime, the last RepeatInstanceDates
                        // value, is used as the final instance date for "U" recurrences that have
                        // neither RepeatUntil nor lastDate.
                        repeatDateTimeMax = readDates(p_objCalendarDoc, "RepeatInstanceDates");
                        nInstance = p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length - 1;
                        if (!p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[nInstance].Equals(DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[nInstance].ToString()))
                            {
                                repeatDateTime = (DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[nInstance];

                            }
                            else
                            {
                                repeatDateTime = DateTime.MinValue;
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    DateTime recurrLastDt = DateTime.MinValue;
                    DateTime recurrLastDtMax = DateTime.MinValue;
                    DateTime recurrStartDt = DateTime.MinValue;

                    try
                    {
                        // Recurrence bounds read through readDates. Throughout the method
                        // DateTime.MinValue means the item was absent, and the later branches test
                        // exactly that.
                        recurrLastDt = readDates(p_objCalendarDoc, "lastDate");
                        recurrLastDtMax = readDates(p_objCalendarDoc, "RepeatUntil");
                        recurrStartDt = readDates(p_objCalendarDoc, "RepeatStartDate");
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    DateTime sartDate = DateTime.MinValue;

                    try
                    {
                        // StartDate is cast directly when it is a DateTime. If the cast throws,
                        // the text is split on '-' and read as year, month and day in that order.
                        // A DBNull or empty value leaves MinValue.
                        if (!p_objCalendarDoc.GetItemValue("StartDate")[0].Equals(DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("StartDate")[0].ToString()))
                            {
                                try
                                {
                                    sartDate = (DateTime)p_objCalendarDoc.GetItemValue("StartDate")[0];
                                }
                                catch
                                {
                                    string[] startDateParts = p_objCalendarDoc.GetItemValue("StartDate")[0].ToString().Split('-');
                                    sartDate = new DateTime(Convert.ToInt32(startDateParts[0]), Convert.ToInt32(startDateParts[1]), Convert.ToInt32(startDateParts[2]));
                                }

                            }
                            else
                            {
                                sartDate = DateTime.MinValue;
                            }

                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    DateTime endDate = DateTime.MinValue;

                    try
                    {
                        // EndDate is read the same way as StartDate: a direct cast, then a
                        // year-month-day text parse if the cast fails.
                        if (!p_objCalendarDoc.GetItemValue("EndDate")[0].Equals(DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("EndDate")[0].ToString()))
                            {
                                try
                                {
                                    endDate = (DateTime)p_objCalendarDoc.GetItemValue("EndDate")[0];
                                }
                                catch
                                {
                                    string[] endDateParts = p_objCalendarDoc.GetItemValue("EndDate")[0].ToString().Split('-');
                                    endDate = new DateTime(Convert.ToInt32(endDateParts[0]), Convert.ToInt32(endDateParts[1]), Convert.ToInt32(endDateParts[2]));
                                }
                            }
                            else
                            {
                                endDate = DateTime.MinValue;
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }


                    DateTime startTime = DateTime.MinValue;

                    try
                    {
                        // StartTime is used only when its runtime type is System.DateTime. Any
                        // other value leaves MinValue, which later reads as midnight on the
                        // minimum date.
                        if (!p_objCalendarDoc.GetItemValue("StartTime")[0].Equals(DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("StartTime")[0].ToString()) &&
                                p_objCalendarDoc.GetItemValue("StartTime")[0].GetType().ToString().Equals("System.DateTime"))
                            {
                                startTime = (DateTime)p_objCalendarDoc.GetItemValue("StartTime")[0];
                            }
                            else
                            {
                                startTime = DateTime.MinValue;
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    DateTime endTime = DateTime.MinValue;
                    // Unlike its neighbours, EndTime is read outside an inner try, so a failure
                    // here goes straight to the outer catch and ends the conversion.
                    endTime = readDates(p_objCalendarDoc, "EndTime");

                    DateTime actualcalendarDate = DateTime.MinValue;
                    DateTime actualEndDate = DateTime.MinValue;

                    try
                    {
                        // STARTDATETIME and EndDateTime hold full date-times. Recurring entries
                        // use them directly as Start and End. Single entries prefer StartDate plus
                        // the time of StartTime, but fall back to STARTDATETIME when its calendar
                        // day differs from StartTime's. For example, a missing StartTime
                        // (MinValue) never matches a real STARTDATETIME, so STARTDATETIME wins.
                        actualcalendarDate = readDates(p_objCalendarDoc, "STARTDATETIME");
                        actualEndDate = readDates(p_objCalendarDoc, "EndDateTime");
                        if (strRepeats.Equals("1"))
                        {
                            objCalendarData.Start = actualcalendarDate;
                            objCalendarData.End = actualEndDate;
                        }
                        else
                        {
                            // Both combined values are built before the comparison. Each takes the
                            // date from the StartDate or EndDate item and the clock time from the
                            // StartTime or EndTime item.
                            var NewCalendarStartDateTime = new DateTime(sartDate.Year, sartDate.Month, sartDate.Day, startTime.Hour, startTime.Minute, startTime.Second);
                            var NewCalendarEndDateTime = new DateTime(endDate.Year, endDate.Month, endDate.Day, endTime.Hour, endTime.Minute, endTime.Second);
                            if (actualcalendarDate.Day != startTime.Day || actualcalendarDate.Month != startTime.Month || actualcalendarDate.Year != startTime.Year)
                                objCalendarData.Start = actualcalendarDate;
                            else
                                objCalendarData.Start = NewCalendarStartDateTime;

                            if (actualEndDate.Day != endTime.Day || actualEndDate.Month != endTime.Month || actualEndDate.Year != endTime.Year)
                                objCalendarData.End = actualEndDate;
                            else
                                objCalendarData.End = NewCalendarEndDateTime;

                            // Non-recurring entries record their UNID here, after their times are
                            // set, so later documents with the same UNID are rejected by the
                            // duplicate check.
                            if (!string.IsNullOrEmpty(apptUnid))
                            {
                                m_objListOfAppt.Add(apptUnid);
                            }
                        }
                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    int calcTimeDuration = 0;
                    // Duration is computed from Start and End as they stand now. The all-day
                    // branch below changes Start and End without recomputing it. For example,
                    // 09:00 to 10:30 gives 90.
                    calculateTimeDuration(objCalendarData.Start, objCalendarData.End, out calcTimeDuration);
                    objCalendarData.Duration = calcTimeDuration;

                    string strReminderTime = "";

                    int nReminderValue = 0;

                    int nReminder = 0;


                    try
                    {
                        // $AlarmOffset is trimmed and parsed as minutes, and only its magnitude is
                        // kept. For example "-15" and "15" both give a 15-minute reminder. A
                        // non-numeric value throws, is logged, and ReminderMinutesBeforeStart is
                        // left unset.
                        if (!p_objCalendarDoc.GetItemValue("$AlarmOffset")[0].Equals(DBNull.Value))
                        {
                            strReminderTime = p_objCalendarDoc.GetItemValue("$AlarmOffset")[0].ToString();
                            if (!string.IsNullOrEmpty(strReminderTime))
                            {
                                strReminderTime = strReminderTime.Trim();
                                nReminderValue = Convert.ToInt32(strReminderTime);
                            }
                        }

                        if (nReminderValue < 0)
                        {
                            nReminder = Math.Abs(nReminderValue);
                        }
                        else
                        {
                            nReminder = Math.Abs(nReminderValue);
                        }

                        objCalendarData.ReminderMinutesBeforeStart = nReminder;
                    }

                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }


                    // AppointmentType "2" marks an all-day event. Start becomes the StartDate
                    // value and End becomes the EndDate value plus one day, so a single-day event
                    // spans midnight to the next midnight, 24 hours.
                    string appointType = readAttribute(p_objCalendarDoc, "AppointmentType");

                    try
                    {
                        if (appointType == "2")
                        {
                            objCalendarData.Start = sartDate;
                            var tempEndTime = endDate;
                            // A missing EndDate stays at MinValue instead of being shifted by a
                            // day, so it still reads as absent downstream.
                            if (tempEndTime != DateTime.MinValue)
                            {
                                tempEndTime = tempEndTime.AddDays(1);
                            }
                            objCalendarData.End = tempEndTime;
                            objCalendarData.AppoinmentType = TORTEZA.SysMessagingItems.AppoinmentType.ipmAllDayEvent;
                            objCalendarData.AllDayEvent = true;
                            // All-day entries record their UNID here as well.
                            if (!string.IsNullOrEmpty(apptUnid))
                            {
                                m_objListOfAppt.Add(apptUnid);
                            }

                        }
                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    strRepeatDate = string.Empty;
                    DateTime latestRepeatDate = DateTime.MinValue;
                    DateTime repeatDate = DateTime.MinValue;

                    try
                    {
                        // For recurring entries that are not all-day, every non-minimum
                        // RepeatInstanceDates value is formatted with DateTime.ToString() and
                        // joined with commas. repeatCountVal becomes the number of values in the
                        // item.
                        if (strRepeats.Equals("1"))
                        {
                            if (appointType != "2")
                            {
                                repeatCountVal = p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length;

                                if (p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length > 0)
                                {
                                    if (!p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0].Equals(DBNull.Value))
                                    {
                                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0].ToString()))
                                        {
                                            latestRepeatDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0];

                                            for (int y = 0; y < p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length; y++)
                                            {
                                                repeatDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[y];

                                                if (repeatDate != DateTime.MinValue)
                                                {
                                                    strRepeatDate = strRepeatDate + repeatDate.ToString() + ",";
                                                }
                                            }
                                            if (!string.IsNullOrEmpty(strRepeatDate))
                                            {
                                                strRepeatDate = strRepeatDate.TrimEnd(',');
                                            }
                                            else
                                            {
                                                strRepeatDate = "";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strRepeatDate = "";
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // This block runs for every document. repeatCountVal falls back to the
                        // RepeatDates count, and when no instance list was built, RepeatDates
                        // supplies both the list and the latest date. For example three dates give
                        // a count of 3 and the latest of them as RecurrenceEndDate. Only the
                        // Recurrence writes are guarded by the null check.
                        if (repeatCountVal == 0)
                        {
                            repeatCountVal = p_objCalendarDoc.GetItemValue("RepeatDates").Length;
                        }

                        if (string.IsNullOrEmpty(strRepeatDate))
                        {
                            if (p_objCalendarDoc.GetItemValue("RepeatDates").Length > 0)
                            {
                                repeatCountVal = p_objCalendarDoc.GetItemValue("RepeatDates").Length;
                                if (!p_objCalendarDoc.GetItemValue("RepeatDates")[0].Equals(DBNull.Value))
                                {
                                    if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatDates")[0].ToString()))
                                    {
                                        latestRepeatDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatDates")[0];
                                        for (int y = 0; y < p_objCalendarDoc.GetItemValue("RepeatDates").Length; y++)
                                        {
                                            repeatDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatDates")[y];
                                            if (repeatDate > latestRepeatDate)
                                                latestRepeatDate = repeatDate;
                                            if (repeatDate != DateTime.MinValue)
                                            {
                                                strRepeatDate = strRepeatDate + repeatDate.ToString() + ",";

                                            }
                                        }
                                        if (latestRepeatDate != DateTime.MinValue && util_obj_recurrence != null)
                                            util_obj_recurrence.RecurrenceEndDate = latestRepeatDate;

                                        if (!string.IsNullOrEmpty(strRepeatDate))
                                        {
                                            strRepeatDate = strRepeatDate.Remove(strRepeatDate.Length - 1);
                                        }
                                        else
                                        {
                                            strRepeatDate = "";
                                        }
                                    }
                                }
                                else
                                {
                                    strRepeatDate = "";
                                }
                            }
                        }
                        // The comma-joined date list is stored on the Recurrence object only when
                        // the entry is recurring; otherwise the list is dropped.
                        if (util_obj_recurrence != null)
                            util_obj_recurrence.RepeatDates = strRepeatDate;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    string strRepeatEndDate = string.Empty;
                    latestRepeatDate = DateTime.MinValue;
                    repeatDate = DateTime.MinValue;
                    try
                    {
                        if (p_objCalendarDoc.GetItemValue("RepeatEndDates").Length > 0)
                        {
                            if (!p_objCalendarDoc.GetItemValue("RepeatEndDates")[0].Equals(DBNull.Value))
                            {
                                if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatEndDates")[0].ToString()))
                                {
                                    latestRepeatDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatEndDates")[0];

                                    for (int y = 0; y < p_objCalendarDoc.GetItemValue("RepeatEndDates").Length; y++)
                                    {
                                        repeatDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatEndDates")[y];
                                        if (repeatDate != DateTime.MinValue)
                                        {
                                            strRepeatEndDate = strRepeatEndDate + repeatDate.ToString() + ",";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(strRepeatEndDate))
                                    {
                                        strRepeatEndDate = strRepeatEndDate.Remove(strRepeatEndDate.Length - 1);
                                    }
                                    else
                                    {
                                        strRepeatEndDate = "";
                                    }
                                }
                            }
                            else
                            {
                                strRepeatEndDate = "";
                            }
                        }

                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    string strRecurDays = string.Empty;
                    string strRecur = string.Empty;
                    try
                    {
                        // RepeatAdjust values are joined with ";" to give the weekday list used by
                        // the weekly pattern. For example ["1","3"] becomes "1;3".
                        if (strRepeats.Equals("1"))
                        {
                            int x1 = 0;
                            while (x1 < p_objCalendarDoc.GetItemValue("RepeatAdjust").Length)
                            {
                                strRecur = p_objCalendarDoc.GetItemValue("RepeatAdjust")[x1] as string;
                                if (!string.IsNullOrEmpty(strRecur))
                                {
                                    strRecurDays = strRecurDays + strRecur + ";";
                                }
                                x1++;
                            }
                            if (!string.IsNullOrEmpty(strRecurDays))
                            {
                                strRecurDays = strRecurDays.TrimEnd(';');
                            }
                        }

                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }


                    string recurType = string.Empty;
                    string repeatFor = string.Empty;
                    string repeatWay = string.Empty;
                    string repeatInterval = string.Empty;
                    string repeatMove = string.Empty;
                    int repeatInterval2 = 0;

                    bool NoEndDateFlag = false;
                    string recurFor = string.Empty;

                    try
                    {
                        if (strRepeats == "1") //Recurrance
                        {
                            recurFor = readAttribute(p_objCalendarDoc, "DispDuration");
                            if (string.IsNullOrEmpty(recurFor))
                                recurFor = readAttribute(p_objCalendarDoc, "DispDuration_1");

                            // RepeatUnit chooses the pattern, RepeatForUnit is copied onto the
                            // chosen pattern object, and RepeatHow "U" selects the until-date end
                            // handling below.
                            recurType = readAttribute(p_objCalendarDoc, "RepeatUnit");
                            repeatFor = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                            repeatWay = readAttribute(p_objCalendarDoc, "RepeatHow");
                            repeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
                            if (!string.IsNullOrEmpty(repeatInterval))
                                repeatInterval2 = Convert.ToInt32(repeatInterval);
                            repeatMove = readAttribute(p_objCalendarDoc, "RepeatWeekends");

                            // RepeatWeekends codes D, F, M and N map to the four MoveRecurrence
                            // values. Any other code leaves MoveRecurrence at its default.
                            // Assigning it relies on util_obj_recurrence, which exists because
                            // strRepeats is "1" here.
                            switch (repeatMove)
                            {
                                case "D":
                                    util_obj_recurrence.MoveRecurrence = MoveRecurrence.Delete;
                                    break;
                                case "F":
                                    util_obj_recurrence.MoveRecurrence = MoveRecurrence.NotRepeat;
                                    break;

                                case "M":
                                    util_obj_recurrence.MoveRecurrence = MoveRecurrence.Move;
                                    break;

                                case "N":
                                    util_obj_recurrence.MoveRecurrence = MoveRecurrence.Not_set;
                                    break;

                                default:
                                    break;
                            }

                            int Occurrence = 0;
                            // RepeatFor gives the occurrence count. An empty value means 0. It is
                            // used only when neither date list supplied a count: with both lists
                            // empty and RepeatFor "5", repeatCountVal becomes 5.
                            if (p_objCalendarDoc.GetItemValue("RepeatFor")[0].ToString() == "")
                            {

                                Occurrence = 0;
                            }
                            else
                            {
                                Occurrence = Convert.ToInt32(p_objCalendarDoc.GetItemValue("RepeatFor")[0]);
                            }

                            if (repeatCountVal == 0)
                                repeatCountVal = Occurrence;

                            // Recurring entries record their UNID here, before the pattern is
                            // built, so a failure while building the pattern still leaves the UNID
                            // registered.
                            if (!string.IsNullOrEmpty(apptUnid))
                            {
                                m_objListOfAppt.Add(apptUnid);
                            }
                            // Only these RepeatUnit codes build a pattern. An empty RepeatUnit on
                            // a recurring entry is treated as custom with code "C". For any other
                            // code no pattern, start or end date is set, but the Recurrence object
                            // is still attached later.
                            if (recurType == "D" || recurType == "YD" || recurType == "W" || recurType == "MD"
                                || recurType == "MP" || recurType == "Y" || recurType == "M")
                            {
                                bIsRecurrence = true;

                            }
                            else if (strRepeats == "1" && recurType == "")
                            {
                                bIsRecurrence = true;
                                recurType = "C";
                            }

                            if (bIsRecurrence)
                            {
                                DateTime actualRecInstDates = DateTime.MinValue;
                                DateTime actualEndInstDates = DateTime.MinValue;
                                DateTime actualbInstDates = DateTime.MinValue;
                                try
                                {
                                    // If RepeatStartDate is absent, the start comes from the
                                    // RepeatInstanceDates maximum, or else from CalendarDateTime.
                                    // If it is present but its time of day differs from
                                    // STARTDATETIME's, the date of RepeatStartDate is combined
                                    // with STARTDATETIME's time. For example 00:00 and 14:30 give
                                    // RepeatStartDate's day at 14:30.
                                    if (DateTime.MinValue == recurrStartDt)
                                    {
                                        if (DateTime.MinValue == repeatDateTimeMax)
                                        {
                                            util_obj_recurrence.RecurrenceStartDate = calendarDateTimeMax;
                                        }
                                        else
                                        {
                                            util_obj_recurrence.RecurrenceStartDate = repeatDateTimeMax;
                                        }
                                        actualRecInstDates = util_obj_recurrence.RecurrenceStartDate;

                                    }
                                    else
                                    {

                                        if (!(recurrStartDt.Hour == actualcalendarDate.Hour && recurrStartDt.Minute == actualcalendarDate.Minute) || !(recurrStartDt.Second == actualcalendarDate.Second))
                                        {
                                            // True only when STARTDATETIME was absent. In that
                                            // case the clock time comes from the StartTime item
                                            // instead.
                                            if (actualcalendarDate == DateTime.MinValue && actualcalendarDate.Hour == 0 && actualcalendarDate.Minute == 0 && actualcalendarDate.Second == 0)
                                            {
                                                actualRecInstDates = new DateTime(recurrStartDt.Year, recurrStartDt.Month, recurrStartDt.Day, startTime.Hour, startTime.Minute, startTime.Second);
                                            }
                                            else
                                            {
                                                actualRecInstDates = new DateTime(recurrStartDt.Year, recurrStartDt.Month, recurrStartDt.Day, actualcalendarDate.Hour, actualcalendarDate.Minute, actualcalendarDate.Second);
                                            }
                                        }
                                        else
                                        {
                                            actualRecInstDates = recurrStartDt;
                                        }
                                        util_obj_recurrence.RecurrenceStartDate = actualRecInstDates;
                                    }
                                }
                                catch (System.Exception exp)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, m_errorSource + " [Set Recurrence] :", exp);
                                }

                                try
                                {
                                    // RecurrenceType codes: 0 daily, 1 weekly, 2 monthly, 3
                                    // yearly, 4 custom. Each pattern gets RepeatForUnit,
                                    // NoEndDateFlag (still false here) and repeatCountVal, and its
                                    // helper then reads the remaining pattern items from the
                                    // document. "M" and "C" fall to the custom branch.
                                    switch (recurType)
                                    {

                                        case "D":
                                            objCalendarData.RecurrenceType = 0;
                                            util_obj_recurrence.DailyRecurrence = new Daily();
                                            util_obj_recurrence.DailyRecurrence.RepeatforUnit = repeatFor;
                                            util_obj_recurrence.DailyRecurrence.NoEndDate = NoEndDateFlag;
                                            util_obj_recurrence.DailyRecurrence.Occurrence = repeatCountVal;
                                            createDailyReccurrance(ref util_obj_recurrence, p_objCalendarDoc);
                                            break;

                                        case "W":
                                            objCalendarData.RecurrenceType = 1;
                                            util_obj_recurrence.WeeklyRecurrence = new Weekly();
                                            util_obj_recurrence.WeeklyRecurrence.RepeatforUnit = repeatFor;
                                            util_obj_recurrence.WeeklyRecurrence.NoEndDate = NoEndDateFlag;
                                            util_obj_recurrence.WeeklyRecurrence.Occurrence = repeatCountVal;
                                            util_obj_recurrence.WeeklyRecurrence.WeekDays = strRecurDays;
                                            createWeeklyReccurrence(ref util_obj_recurrence, p_objCalendarDoc);
                                            break;

                                        case "MD":
                                            objCalendarData.RecurrenceType = 2;
                                            util_obj_recurrence.MonthlyRecurrence = new Monthly();
                                            // "MD" repeats on a fixed day of the month and "MP" on
                                            // a weekday position within the month; only the
                                            // RecSubType and the helper called differ.
                                            util_obj_recurrence.MonthlyRecurrence.RecSubType = RecSubType.Monthly_by_day;
                                            util_obj_recurrence.MonthlyRecurrence.RepeatforUnit = repeatFor;
                                            util_obj_recurrence.MonthlyRecurrence.NoEndDate = NoEndDateFlag;
                                            util_obj_recurrence.MonthlyRecurrence.Occurrence = repeatCountVal;
                                            createMonthlybyDate(ref util_obj_recurrence, p_objCalendarDoc);
                                            break;

                                        case "MP":
                                            objCalendarData.RecurrenceType = 2;
                                            util_obj_recurrence.MonthlyRecurrence = new Monthly();
                                            util_obj_recurrence.MonthlyRecurrence.RecSubType = RecSubType.Monthly_by_position;
                                            util_obj_recurrence.MonthlyRecurrence.RepeatforUnit = repeatFor;
                                            util_obj_recurrence.MonthlyRecurrence.NoEndDate = NoEndDateFlag;
                                            util_obj_recurrence.MonthlyRecurrence.Occurrence = repeatCountVal;
                                            createMonthlybyDay(ref util_obj_recurrence, p_objCalendarDoc);
                                            break;

                                        case "Y":
                                            objCalendarData.RecurrenceType = 3;
                                            util_obj_recurrence.YearlyRecurrence = new Yearly();
                                            util_obj_recurrence.YearlyRecurrence.RepeatforUnit = repeatFor;
                                            util_obj_recurrence.YearlyRecurrence.Occurrence = repeatCountVal;
                                            util_obj_recurrence.YearlyRecurrence.NoEndDate = NoEndDateFlag;
                                            CreateYearlyReccurrence(ref util_obj_recurrence, p_objCalendarDoc);
                                            break;

                                        case "YD":
                                        case "YP":
                                            objCalendarData.RecurrenceType = 3;
                                            util_obj_recurrence.YearlyRecurrence = new Yearly();
                                            util_obj_recurrence.YearlyRecurrence.RepeatforUnit = repeatFor;
                                            util_obj_recurrence.YearlyRecurrence.Occurrence = repeatCountVal;
                                            util_obj_recurrence.YearlyRecurrence.NoEndDate = NoEndDateFlag;
                                            CreateYearlyReccurrence(ref util_obj_recurrence, p_objCalendarDoc);
                                            break;

                                        default:
                                            objCalendarData.RecurrenceType = 4;
                                            util_obj_recurrence.CustomRecurrence = new Custom();
                                            setCustomReccurrance(ref util_obj_recurrence, p_objCalendarDoc);
                                            break;
                                    }

                                }
                                catch (System.Exception exp)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                                }

                                // Until-date handling. The last instance date comes from
                                // RepeatUntil, or from the last RepeatInstanceDates value when
                                // lastDate is also absent, or else from lastDate. The clock time
                                // comes from EndDateTime, or from EndTime if EndDateTime is
                                // absent. Duration is the first instance's end minus its start,
                                // for example 09:00 to 10:00 gives 60.
                                if (repeatWay == "U")
                                {
                                    int newCalcTimeDuration = 0;
                                    NoEndDateFlag = false;
                                    try
                                    {
                                        if (DateTime.MinValue != recurrLastDtMax)
                                        {
                                            if (actualEndDate == DateTime.MinValue && actualEndDate.Hour == 0 && actualEndDate.Minute == 0 && actualEndDate.Second == 0)
                                            {
                                                actualEndInstDates = new DateTime(recurrLastDtMax.Year, recurrLastDtMax.Month, recurrLastDtMax.Day, endTime.Hour, endTime.Minute, endTime.Second);
                                                actualbInstDates = new DateTime(actualRecInstDates.Year, actualRecInstDates.Month, actualRecInstDates.Day, endTime.Hour, endTime.Minute, endTime.Second);
                                            }
                                            else
                                            {
                                                actualEndInstDates = new DateTime(recurrLastDtMax.Year, recurrLastDtMax.Month, recurrLastDtMax.Day, actualEndDate.Hour, actualEndDate.Minute, actualEndDate.Second);
                                                actualbInstDates = new DateTime(actualRecInstDates.Year, actualRecInstDates.Month, actualRecInstDates.Day, actualEndDate.Hour, actualEndDate.Minute, actualEndDate.Second);
                                            }
                                            calculateTimeDuration(actualRecInstDates, actualbInstDates, out newCalcTimeDuration);
                                            util_obj_recurrence.Duration = newCalcTimeDuration;
                                        }
                                        else if (DateTime.MinValue == recurrLastDt)
                                        {
                                            if (DateTime.MinValue != repeatDateTime)
                                            {
                                                if (actualEndDate == DateTime.MinValue && actualEndDate.Hour == 0 && actualEndDate.Minute == 0 && actualEndDate.Second == 0)
                                                {
                                                    actualEndInstDates = new DateTime(repeatDateTime.Year, repeatDateTime.Month, repeatDateTime.Day, endTime.Hour, endTime.Minute, endTime.Second);
                                                    actualbInstDates = new DateTime(actualRecInstDates.Year, actualRecInstDates.Month, actualRecInstDates.Day, endTime.Hour, endTime.Minute, endTime.Second);
                                                }
                                                else
                                                {
                                                    actualEndInstDates = new DateTime(repeatDateTime.Year, repeatDateTime.Month, repeatDateTime.Day, actualEndDate.Hour, actualEndDate.Minute, actualEndDate.Second);
                                                    actualbInstDates = new DateTime(actualRecInstDates.Year, actualRecInstDates.Month, actualRecInstDates.Day, actualEndDate.Hour, actualEndDate.Minute, actualEndDate.Second);
                                                }
                                                calculateTimeDuration(actualRecInstDates, actualbInstDates, out newCalcTimeDuration);
                                                util_obj_recurrence.Duration = newCalcTimeDuration;

                                            }

                                        }
                                        else
                                        {
                                            if (actualEndDate == DateTime.MinValue && actualEndDate.Hour == 0 && actualEndDate.Minute == 0 && actualEndDate.Second == 0)
                                            {
                                                actualEndInstDates = new DateTime(recurrLastDt.Year, recurrLastDt.Month, recurrLastDt.Day, endTime.Hour, endTime.Minute, endTime.Second);
                                                actualbInstDates = new DateTime(actualRecInstDates.Year, actualRecInstDates.Month, actualRecInstDates.Day, endTime.Hour, endTime.Minute, endTime.Second);
                                            }
                                            else
                                            {
                                                actualEndInstDates = new DateTime(recurrLastDt.Year, recurrLastDt.Month, recurrLastDt.Day, actualEndDate.Hour, actualEndDate.Minute, actualEndDate.Second);
                                                actualbInstDates = new DateTime(actualRecInstDates.Year, actualRecInstDates.Month, actualRecInstDates.Day, actualEndDate.Hour, actualEndDate.Minute, actualEndDate.Second);
                                            }
                                            calculateTimeDuration(actualRecInstDates, actualbInstDates, out newCalcTimeDuration);
                                            util_obj_recurrence.Duration = newCalcTimeDuration;
                                        }
                                        // RecurrenceEndDate is overwritten only when an end
                                        // instance was computed. Otherwise any latest RepeatDates
                                        // value set earlier remains.
                                        if (actualEndInstDates != DateTime.MinValue)
                                            util_obj_recurrence.RecurrenceEndDate = actualEndInstDates;
                                    }
                                    catch (System.Exception exp)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, m_errorSource + " [Set Recurrance End Date] :", exp);
                                    }
                                }
                                else
                                {
                                    // For other RepeatHow values, a present lastDate replaces any
                                    // end date taken from RepeatDates.
                                    if (recurrLastDt != DateTime.MinValue)
                                        util_obj_recurrence.RecurrenceEndDate = recurrLastDt;
                                }
                            }
                        }
                    }

                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // Attaches the Recurrence object and builds the recurrence string. The
                        // MailManipulator is created once per reader instance and reused.
                        // objCalData refers to the same AppointmentItem, so changes made to that
                        // item's members are seen through objCalendarData.
                        if (util_obj_recurrence != null)
                        {
                            objCalendarData.RecurrenceObject = util_obj_recurrence;

                            if (_objMailmanipulator == null)
                                _objMailmanipulator = new MailManipulator();
                            object objCalData = (object)objCalendarData;
                            _objMailmanipulator.SetRecurrenceString(ref objCalData);
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        // OriginalModTime is preferred. When readDates returns MinValue, the
                        // document's own LastModified time is used instead.
                        objCalendarData.LastModificationTime = readDates(p_objCalendarDoc, "OriginalModTime");
                        if (objCalendarData.LastModificationTime == DateTime.MinValue)
                        {
                            objCalendarData.LastModificationTime = (DateTime)p_objCalendarDoc.LastModified;
                        }
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    try
                    {
                        objCalendarData.CreationTime = (DateTime)p_objCalendarDoc.Created;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    ArrayList listAttachments = null;
                    try
                    {
                        // Attachments are looked for only when the document has a $File item. If
                        // the first entry of Items is a NotesItem, getAttachments extracts them
                        // under the folder, mailbox and note ids. Otherwise ReadDXLClass saves
                        // them through the session. Without $File, Attachments is set to null.
                        if (p_objCalendarDoc.HasItem("$File"))
                        {
                            object[] itemValues = p_objCalendarDoc.Items as object[];
                            NotesItem attachmentcheck = itemValues[0] as NotesItem;
                            if (attachmentcheck != null)
                            {
                                listAttachments = getAttachments(p_objCalendarDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objCalendarID.strCalendarID, IPMClassType.ipmAppointment);

                            }
                            else
                            {
                                if (listAttachments == null || listAttachments.Count == 0)
                                {
                                    ReadDXLClass oDXLReader = new ReadDXLClass();
                                    listAttachments = oDXLReader.SaveAttachment(m_lotusNotesSession, p_objCalendarDoc, p_strAttachPath, objCalendarData.Subject);
                                }
                            }
                        }
                        objCalendarData.Attachments = listAttachments;
                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    // strTemp is reused here for the Importance item. "1" maps to Importance 2,
                    // and any other value, including empty, maps to 1. This read is outside an
                    // inner try.
                    strTemp = readAttribute(p_objCalendarDoc, "Importance");
                    if (strTemp == "1")
                        objCalendarData.Importance = 2;
                    else
                        objCalendarData.Importance = 1;

                    // Size is copied a second time, outside any inner try, so an exception here
                    // skips the ICS export and MissingProperties.
                    objCalendarData.Size = p_objCalendarDoc.Size;

                    try
                    {
                        // In IPM mode the finished item, including its recurrence string, is
                        // rendered to ICS text. The output folder sits next to the executing
                        // assembly and is created if missing. The returned path is stored as
                        // ICSPath, so this must run after every field above has been set.
                        if (p_objMode == Mode.IPM)
                        {
                            string strTmpFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "TORTEZA_Temp");
                            if (!Directory.Exists(strTmpFilePath))
                                Directory.CreateDirectory(strTmpFilePath);

                            objICSConversions = new ConvertToICS(objCalendarData);
                            string icsPath = objICSConversions.str_CreateICSText(strTmpFilePath);
                            objCalendarData.ICSPath = icsPath;
                        }

                    }
                    catch (System.Exception exp)
                    {
                        m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
                    }

                    // MissingProperties runs last with both the document and the item. It is not
                    // wrapped in an inner try, so a failure there is logged by the outer catch and
                    // the item is still returned.
                    MissingProperties(p_objCalendarDoc, objCalendarData);
                }
            }
            catch (System.Exception exp)
            {
                // Catches failures outside the inner blocks, such as a missing Form value or an
                // EndTime read error. Whatever objCalendarData holds at that moment is still
                // returned.
                m_objLogFile.LogError(CLASS_NAME, m_errorSource, exp);
            }
            // null for non-calendar forms, cancelled notices and duplicates; otherwise the item,
            // possibly partly filled.
            return objCalendarData;
        }

        /// <summary>
        /// Length of a time span in minutes
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void calculateTimeDuration(DateTime p_dtStart, DateTime p_dtEnd, out int p_iDuration)
        {
            // TotalMinutes is cast to int, which truncates toward zero. For example 09:00 to 10:30
            // gives 90, and a span of 89.9 minutes gives 89. The result is negative when the end
            // precedes the start, and two MinValue dates give 0.
            p_iDuration = (int)(p_dtEnd - p_dtStart).TotalMinutes;
        }
    }
}
