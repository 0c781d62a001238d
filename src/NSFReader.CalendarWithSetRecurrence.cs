/*
 * Turns one Lotus Notes calendar document, read through the Domino API, into an AppointmentItem,
 * including any repeat pattern. addCalendarTableData filters documents by Form and notice type and
 * skips any whose ApptUNID is already in the shared m_objListOfAppt list. It then reads the
 * subject, addresses, attendees, reminder and date items and works out Start, End and Duration.
 * When Repeats or OrgRepeat is 1 it also gathers occurrence dates, count, weekend handling, unit,
 * start and end, and passes them to SetRecurrence, which fills the daily, weekly, monthly, yearly
 * or custom pattern object. Only after that is the Recurrence attached, MailManipulator asked to
 * derive the recurrence string and attachments extracted. Failures are logged rather than thrown,
 * so the caller gets null for skipped documents and a possibly partial item otherwise.
 */
using System;
using System.Collections;
using System.Drawing;
using log4net;
using TORTEZA.MessagingHelper;
using TORTEZA.MailExaminerCommon;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Domino;
using TORTEZA.SysMessagingItems;
using System.Configuration;
using TORTEZA.ICSWriter;
using System.Globalization;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// To read the NSF files.
    /// </summary>
    public partial class NSFReader
    {
        /// <summary>
        /// To fill Calendar Folder
        /// </summary>
        /// <param name="p_objCalendarDoc">an instance of Domino.NotesDocument</param>
        /// <param name="p_strAttachPath">Destination Folder</param>
        /// <param name="p_objFolderID">an instance of FolderID</param>
        /// <param name="p_objMode">an instance of Mode</param>
        /// <returns>an instance of AppointmentItem</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private AppointmentItem addCalendarTableData(Domino.NotesDocument p_objCalendarDoc, string p_strAttachPath, FolderID p_objFolderID, Mode p_objMode)
        {
            // Method label passed with CLASS_NAME to every LogError call in this method; the
            // bracketed suffixes added later tell which stage failed.
            string CLASS_METHOD = "addCalendarTableData()";
            // Stays null unless Form matches one of the four accepted values, so any other
            // document yields null. Once it is created at the top of the accepted block it is
            // returned even if a later step throws, because the outer catch only logs.
            AppointmentItem objRetAppointementItem = null;
            AppointmentID objCalendarID = null;
            // Created only when the document is recurring. Its null state later decides whether
            // SetRecurrence runs, and it is what RecurrenceObject receives for single
            // appointments.
            Recurrence objRecurrence = null;
            ConvertToICS ObjKNConvert = null;
            // Set true only for a recognised RepeatUnit or an empty one. It decides whether the
            // recurrence start and end dates are computed, but not whether SetRecurrence fills a
            // pattern.
            bool isRecurring = false;
            // Occurrence count passed to SetRecurrence. It is filled from the first non-zero
            // source in this order: the length of RepeatInstanceDates, the length of RepeatDates,
            // then the RepeatFor value.
            int instanceCount = 0;
            try
            {
                // Reads the first value of the Form item and accepts only Appointment, Notice,
                // Reply or Memo. The comparison is exact and case-sensitive, so a form written in
                // another case falls through and the method returns null.
                if ((p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Appointment") || (p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Notice") || (p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Reply") || (p_objCalendarDoc.GetItemValue("Form")[0].ToString() == "Memo"))
                {
                    objRetAppointementItem = new AppointmentItem();

                    //for Calendar notices.
                    string strNoticeType = readAttribute(p_objCalendarDoc, "NOTICETYPE");
                    // ToUpper makes the check accept both c and C. These documents are dropped
                    // with null before any other field is read or any ID is registered.
                    if (strNoticeType.ToUpper() == "C")
                    {
                        //Ignoring the calendar notices.
                        return null;
                    }

                    // The ID ties the item to its folder and uses the Notes NoteID. The same
                    // strCalendarID is passed to getAttachments later, so attachments are stored
                    // under this document's ID.
                    objCalendarID = new AppointmentID();
                    objCalendarID.m_objFolderID = p_objFolderID;
                    objCalendarID.strCalendarID = p_objCalendarDoc.NoteID;
                    objRetAppointementItem.Appointment_ID = objCalendarID;

                    objRetAppointementItem.m_objIPMClassType = IPMClassType.APPOINTMENT;

                    // The folder path comes from the name of the view the document was reached
                    // through, not from p_objFolderID.
                    objRetAppointementItem.FolderPath = p_objCalendarDoc.ParentView.Name;

                    //For Calendar.
                    objRetAppointementItem.Subject = readAttribute(p_objCalendarDoc, "Subject");

                    objRetAppointementItem.Body = readAttribute(p_objCalendarDoc, "Body");
                    // Chair, From, SendTo and most attendee values pass through checkLDAPAddress
                    // before they are stored, so the same address normalisation applies to them.
                    objRetAppointementItem.Organizer = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc, "Chair")); ;
                    objRetAppointementItem.Resources = readAttribute(p_objCalendarDoc, "Resources");
                    objRetAppointementItem.Location = readAttribute(p_objCalendarDoc, "Location");
                    string strBusyPriority = readAttribute(p_objCalendarDoc, "$BusyPriority");
                    string strPublicAccess = readAttribute(p_objCalendarDoc, "$PublicAccess");
                    // A failure reading Size is swallowed here so the rest of the conversion
                    // continues. Size is read again at the end of the method without this guard.
                    try
                    {
                        objRetAppointementItem.Size = p_objCalendarDoc.Size;
                    }
                    catch (Exception)
                    {
                        
                    }

                    // BusyStatus and Sensitivity keep their defaults when the items are empty. A
                    // non-numeric value makes Convert.ToInt32 throw, and the outer catch then
                    // returns the partly filled item.
                    if (!String.IsNullOrEmpty(strBusyPriority))
                        objRetAppointementItem.BusyStatus = Convert.ToInt32(strBusyPriority);

                    if (!String.IsNullOrEmpty(strPublicAccess))
                        objRetAppointementItem.Sensitivity = Convert.ToInt32(strPublicAccess);

                    string isMeeting = readAttribute(p_objCalendarDoc, "OnlineMeeting");

                    // Any non-empty OnlineMeeting value counts as an online meeting; its content
                    // is not inspected.
                    if (string.IsNullOrEmpty(isMeeting))
                        objRetAppointementItem.IsOnlineMeeting = false;
                    else
                        objRetAppointementItem.IsOnlineMeeting = true;

                    //To check already fetched appointment
                    string strAppointmentID = readAttribute(p_objCalendarDoc, "ApptUNID");

                    // m_objListOfAppt persists across calls and collects the ApptUNID values of
                    // appointments already converted. A later document with the same UNID, such as
                    // another copy of one meeting, is therefore skipped with null. IDs are only
                    // added further down, so the first document carrying a given UNID passes this
                    // check.
                    if (m_objListOfAppt.Contains(strAppointmentID))
                    {
                        return null;
                    }

                    string strCategories = string.Empty;
                    // Categories are joined with commas, skipping null and empty entries; for
                    // example, the values Work, empty and Travel give Work,Travel. When the first
                    // value is not a non-empty string, only that first value is used, so the
                    // result can be empty or null.
                    if (p_objCalendarDoc.GetItemValue("Categories").Length != 0)
                    {
                        string strCategory = string.Empty;
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("Categories")[0] as string))
                        {
                            for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("Categories").Length; Item++)
                            {
                                strCategory = p_objCalendarDoc.GetItemValue("Categories")[Item] as string;
                                if (!string.IsNullOrEmpty(strCategory))
                                {
                                    strCategories = strCategories + strCategory + ",";
                                }
                            }//for
                            if (!string.IsNullOrEmpty(strCategories))
                            {
                                // Drops the trailing comma the loop leaves after the last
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
                    objRetAppointementItem.Categories = strCategories;

                    string strConferenceCallInfo = readAttribute(p_objCalendarDoc, "ConferenceCallInfo");
                    string strOrgTable = readAttribute(p_objCalendarDoc, "dispAlarms");
                    string strDispAlarms = readAttribute(p_objCalendarDoc, "dispAlarmsRd");
                    string strDispAppointmentType = readAttribute(p_objCalendarDoc, "dispAppointmentType");
                    string strDispDuration = readAttribute(p_objCalendarDoc, "dispDuration_1");
                    string strDispRepeatAdjust = readAttribute(p_objCalendarDoc, "dispRepeatAdjust");
                    string strDispRepeateDateList = readAttribute(p_objCalendarDoc, "dispRepeatDateList");
                    string strDispRepeateDates = readAttribute(p_objCalendarDoc, "dispRepeateDates");
                    string strDispRepeateText = readAttribute(p_objCalendarDoc, "dispRepeateText");
                    string strDispRestrictAttendence = readAttribute(p_objCalendarDoc, "dispRestrictAttendence");
                    string strEncrypt = readAttribute(p_objCalendarDoc, "Encrypt");
                    string strEnterBlindCopyTo = readAttribute(p_objCalendarDoc, "EnterBlindCopyTo");
                    string strEnterCopyTo = readAttribute(p_objCalendarDoc, "EnterCopyTo");
                    string strEnterSendTo = readAttribute(p_objCalendarDoc, "EnterSendTo");
                    string strForm = readAttribute(p_objCalendarDoc, "Form");
                    string strNotes = readAttribute(p_objCalendarDoc, "Notes");
                    string strOnlineLocation = readAttribute(p_objCalendarDoc, "OnlineLocation");
                    string strOnlinePlace = readAttribute(p_objCalendarDoc, "OnlinePlace");
                    string strReturnReceipt = readAttribute(p_objCalendarDoc, "ReturnReceipt");
                    string strDeliveryReport = readAttribute(p_objCalendarDoc, "DeliveryReport");

                    //Netmeeting Fields
                    string strBlindCopyTo = readAttribute(p_objCalendarDoc, "BlindCopyTo");
                    string strCopyTo = readAttribute(p_objCalendarDoc, "CopyTo");
                    string strdispRepeateDateList = readAttribute(p_objCalendarDoc, "dispRepeateDateList");
                    string strdispNum = readAttribute(p_objCalendarDoc, "dispNum");
                    string strINetBlindCopyTo = readAttribute(p_objCalendarDoc, "INetBlindCopyTo");
                    string strINetCopyTo = readAttribute(p_objCalendarDoc, "INetCopyTo");
                    string strINetSendTo = readAttribute(p_objCalendarDoc, "INetSendTo");
                    string strIsExternal = readAttribute(p_objCalendarDoc, "IsExternal");
                    string strMeetingPassword = readAttribute(p_objCalendarDoc, "MeetingPassword");
                    string strPresenters = readAttribute(p_objCalendarDoc, "Presenters");                    

                    try
                    {
                        // Errors in MeetingType are caught locally. A bad value only logs and
                        // leaves NetMeetingType unset instead of ending the whole conversion.
                        string strMeetingType = readAttribute(p_objCalendarDoc, "MeetingType");
                        if (!string.IsNullOrEmpty(strMeetingType))
                            objRetAppointementItem.NetMeetingType = Convert.ToInt32(strMeetingType);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, "MeetingType : " + ex.Message);
                    }

                    objRetAppointementItem.SenderName = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc, "From"));
                    objRetAppointementItem.To = m_objSetSMTPFormat.checkLDAPAddress(readAttribute(p_objCalendarDoc, "SendTo"));

                    string strBcc = string.Empty;
                    string strMultiBcc = string.Empty;
                    string strBccUndel = string.Empty;
                    // AltFYINames becomes the BCC list. Each value is normalised with
                    // checkLDAPAddress and kept if non-empty, then the values are joined with
                    // semicolons, so two names a and b give a;b. If the first value is empty or
                    // not a string, only that first value is normalised and used.
                    if (p_objCalendarDoc.GetItemValue("AltFYINames").Length != 0)
                    {                        
                        strMultiBcc = p_objCalendarDoc.GetItemValue("AltFYINames")[0] as string;
                        if (!string.IsNullOrEmpty(strMultiBcc))
                        {
                            for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("AltFYINames").Length; Item++)
                            {
                                strBccUndel = p_objCalendarDoc.GetItemValue("AltFYINames")[Item] as string;
                                strBccUndel = m_objSetSMTPFormat.checkLDAPAddress(strBccUndel);
                                if (!string.IsNullOrEmpty(strBccUndel))
                                {
                                    strBcc = strBcc + strBccUndel + ";";
                                }
                            }//for
                            if (!string.IsNullOrEmpty(strBcc))
                            {
                                strBcc = strBcc.Remove(strBcc.Length - 1);
                            }
                            else
                            {
                                strBcc = "";
                            }
                        }
                        else
                        {
                            strBcc = p_objCalendarDoc.GetItemValue("AltFYINames")[0] as string;
                            strBcc = m_objSetSMTPFormat.checkLDAPAddress(strBcc);
                        }
                    }
                    objRetAppointementItem.BCC = strBcc;

                    string strOptionalAttendees = string.Empty;
                    string strMultiOptAttend = string.Empty;
                    string strOptionalAttend = string.Empty;
                    // Optional attendees follow the same pattern from AltOptionalNames: normalise
                    // each value, skip empties, join with semicolons and remove the last
                    // separator.
                    if (p_objCalendarDoc.GetItemValue("AltOptionalNames").Length != 0)
                    {                        
                        strMultiOptAttend = p_objCalendarDoc.GetItemValue("AltOptionalNames")[0] as string;
                        if (!string.IsNullOrEmpty(strMultiOptAttend))
                        {
                            for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("AltOptionalNames").Length; Item++)
                            {
                                strMultiOptAttend = p_objCalendarDoc.GetItemValue("AltOptionalNames")[Item] as string;
                                strMultiOptAttend = m_objSetSMTPFormat.checkLDAPAddress(strMultiOptAttend);
                                if (!string.IsNullOrEmpty(strMultiOptAttend))
                                {
                                    strOptionalAttendees = strOptionalAttendees + strMultiOptAttend + ";";
                                }
                            }//for
                            if (!string.IsNullOrEmpty(strOptionalAttendees))
                            {
                                strOptionalAttendees = strOptionalAttendees.Remove(strOptionalAttendees.Length - 1);
                            }
                            else
                            {
                                strOptionalAttendees = "";
                            }
                        }
                        else
                        {
                            strOptionalAttendees = p_objCalendarDoc.GetItemValue("AltOptionalNames")[0] as string;
                            strOptionalAttendees = m_objSetSMTPFormat.checkLDAPAddress(strOptionalAttendees);
                        }
                    }
                    objRetAppointementItem.OptionalAttendees = strOptionalAttendees;

                    string strRequiredAttendees = string.Empty;
                    string strMultiReqAttend = string.Empty;
                    string strReqAttend = string.Empty;
                    // Required attendees come from AltRequiredNames first. In this block, the
                    // single-value else path stores the raw first value without passing it through
                    // checkLDAPAddress.
                    if (p_objCalendarDoc.GetItemValue("AltRequiredNames").Length != 0)
                    {                        
                        strMultiReqAttend = p_objCalendarDoc.GetItemValue("AltRequiredNames")[0] as string;
                        if (!string.IsNullOrEmpty(strMultiReqAttend))
                        {
                            for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("AltRequiredNames").Length; Item++)
                            {
                                strMultiReqAttend = p_objCalendarDoc.GetItemValue("AltRequiredNames")[Item] as string;
                                strMultiReqAttend = m_objSetSMTPFormat.checkLDAPAddress(strMultiReqAttend);
                                if (!string.IsNullOrEmpty(strMultiReqAttend))
                                {
                                    strRequiredAttendees = strRequiredAttendees + strMultiReqAttend + ";";
                                }
                            }//for
                            if (!string.IsNullOrEmpty(strRequiredAttendees))
                            {
                                // TrimEnd removes every trailing semicolon, not just the one the
                                // loop appended.
                                strRequiredAttendees = strRequiredAttendees.TrimEnd(';');
                            }
                            else
                            {
                                strRequiredAttendees = "";
                            }
                        }
                        else
                        {
                            strRequiredAttendees = p_objCalendarDoc.GetItemValue("AltRequiredNames")[0] as string;
                        }
                    }
                    // RequiredAttendees is read only when AltRequiredNames produced nothing, using
                    // the same join and normalisation. A non-empty result from the Alt item is
                    // never combined with it.
                    if (String.IsNullOrEmpty(strRequiredAttendees))
                    {
                        if (p_objCalendarDoc.GetItemValue("RequiredAttendees").Length != 0)
                        {
                            strMultiReqAttend = p_objCalendarDoc.GetItemValue("RequiredAttendees")[0] as string;
                            if (!string.IsNullOrEmpty(strMultiReqAttend))
                            {
                                for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("RequiredAttendees").Length; Item++)
                                {
                                    strMultiReqAttend = p_objCalendarDoc.GetItemValue("RequiredAttendees")[Item] as string;
                                    strMultiReqAttend = m_objSetSMTPFormat.checkLDAPAddress(strMultiReqAttend);
                                    if (!string.IsNullOrEmpty(strMultiReqAttend))
                                    {
                                        strRequiredAttendees = strRequiredAttendees + strMultiReqAttend + ";";
                                    }
                                }//for
                                if (!string.IsNullOrEmpty(strRequiredAttendees))
                                {
                                    strRequiredAttendees = strRequiredAttendees.TrimEnd(';');
                                }
                                else
                                {
                                    strRequiredAttendees = "";
                                }
                            }
                            else
                            {
                                strRequiredAttendees = p_objCalendarDoc.GetItemValue("RequiredAttendees")[0] as string;
                                strRequiredAttendees = m_objSetSMTPFormat.checkLDAPAddress(strRequiredAttendees);
                            }
                        }
                    }
                    objRetAppointementItem.RequiredAttendees = strRequiredAttendees;

                    // Repeats takes precedence, and OrgRepeat is consulted only when Repeats is
                    // empty. Only the exact string 1 marks recurrence, and the same comparison is
                    // repeated below to select each recurring branch.
                    string isRecurringVal = readAttribute(p_objCalendarDoc, "Repeats");

                    if (string.IsNullOrEmpty(isRecurringVal))
                        isRecurringVal = readAttribute(p_objCalendarDoc, "OrgRepeat");

                    if (isRecurringVal == "1")
                    {
                        objRetAppointementItem.IsRecurring = true;
                        objRecurrence = new Recurrence();
                    }
                    else
                        objRetAppointementItem.IsRecurring = false;

                    //Get Timezone info from document
                    string strStartTimeZone = readAttribute(p_objCalendarDoc, "StartTimeZone");
                    // Time zone formatting runs only when both StartTimeZone and EndTimeZone are
                    // present. It updates the item through the ref argument.
                    string strEndTimeZone = readAttribute(p_objCalendarDoc, "EndTimeZone").ToString();
                    if (!string.IsNullOrEmpty(strStartTimeZone) && !string.IsNullOrEmpty(strEndTimeZone))
                    {
                        GetFormattedTimeZone(strStartTimeZone, strEndTimeZone, ref objRetAppointementItem);
                    }

                    DateTime dtCalDatetime = DateTime.MinValue;
                    // dtCalDatetime is what readDates returns for CalendarDateTime, while
                    // dtCalDate below is the item's last value. The first is the fallback
                    // recurrence start and the second the fallback recurrence end.
                    dtCalDatetime = readDates(p_objCalendarDoc, "CalendarDateTime");
                    int iLength = 0;
                    DateTime dtCalDate = DateTime.MinValue;
                    // Index of the last value, so the code relies on the item having at least one
                    // value. A DBNull or empty last value leaves dtCalDate at MinValue.
                    iLength = p_objCalendarDoc.GetItemValue("CalendarDateTime").Length - 1;
                    if (!p_objCalendarDoc.GetItemValue("CalendarDateTime")[iLength].Equals(System.DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("CalendarDateTime")[iLength].ToString()))
                        {
                            dtCalDate = (DateTime)p_objCalendarDoc.GetItemValue("CalendarDateTime")[iLength];
                        }
                        else
                        {
                            dtCalDate = DateTime.MinValue;
                        }
                    }
                    
                    DateTime dtRepInstDate = new DateTime();
                    // RepeatInstanceDates is handled the same way as CalendarDateTime. readDates
                    // gives dtRepInstDate, used as a recurrence start fallback. The last value
                    // gives dtRepInstDates, which becomes RecurrenceEndDate in the until branch.
                    dtRepInstDate = readDates(p_objCalendarDoc, "RepeatInstanceDates");
                    int iRepInstLength = 0;
                    DateTime dtRepInstDates = new DateTime();
                    iRepInstLength = p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length - 1;
                    if (!p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[iRepInstLength].Equals(System.DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[iRepInstLength].ToString()))
                        {
                            dtRepInstDates = (DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[iRepInstLength];
                        }
                        else
                        {
                            dtRepInstDates = DateTime.MinValue;
                        }
                    }

                    DateTime dtLastDate = DateTime.MinValue;
                    // lastDate, RepeatUntil and RepeatStartDate are read through readDates, and a
                    // MinValue result is treated below as absent.
                    dtLastDate = readDates(p_objCalendarDoc, "lastDate");
                    DateTime dtRepEndDates = DateTime.MinValue;
                    dtRepEndDates = readDates(p_objCalendarDoc, "RepeatUntil");
                    DateTime dtReptStartDate = new DateTime();
                    dtReptStartDate = readDates(p_objCalendarDoc, "RepeatStartDate");
                    DateTime dtStartDate = DateTime.MinValue;
                    // StartDate is normally a DateTime. If the cast fails, its text is split on
                    // hyphens into year, month and day, so text in year-month-day form becomes
                    // midnight of that day; any other shape throws to the outer catch.
                    if (!p_objCalendarDoc.GetItemValue("StartDate")[0].Equals(System.DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("StartDate")[0].ToString()))
                        {
                            try
                            {
                                dtStartDate = (DateTime)p_objCalendarDoc.GetItemValue("StartDate")[0];
                            }
                            catch
                            {
                                string strStartDate = p_objCalendarDoc.GetItemValue("StartDate")[0].ToString();
                                string[] dateArr = strStartDate.Split('-');                                
                                dtStartDate = new DateTime(Convert.ToInt32(dateArr[0]), Convert.ToInt32(dateArr[1]), Convert.ToInt32(dateArr[2]));
                            }
                        }
                        else
                        {
                            dtStartDate = DateTime.MinValue;
                        }
                    }
                    DateTime dtEndDate = DateTime.MinValue;
                    // EndDate uses the same cast-then-parse fallback. StartDate and EndDate feed
                    // only the all-day branch below.
                    if (!p_objCalendarDoc.GetItemValue("EndDate")[0].Equals(System.DBNull.Value))
                    {
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("EndDate")[0].ToString()))
                        {
                            try
                            {
                                dtEndDate = (DateTime)p_objCalendarDoc.GetItemValue("EndDate")[0];
                            }
                            catch
                            {
                                string strEndDateDt = p_objCalendarDoc.GetItemValue("EndDate")[0].ToString();
                                string[] dateArr = strEndDateDt.Split('-');
                                dtEndDate = new DateTime(Convert.ToInt32(dateArr[0]), Convert.ToInt32(dateArr[1]), Convert.ToInt32(dateArr[2]));
                            }
                        }
                        else
                        {
                            dtEndDate = DateTime.MinValue;
                        }
                    }
                    DateTime dtStartDateTime = DateTime.MinValue;
                    dtStartDateTime = readDates(p_objCalendarDoc, "STARTDATETIME");
                    DateTime dtEndDateTime = DateTime.MinValue;
                    dtEndDateTime = readDates(p_objCalendarDoc, "EndDateTime");
                    DateTime dtStartTime = DateTime.MinValue;
                    if (!p_objCalendarDoc.GetItemValue("StartTime")[0].Equals(System.DBNull.Value))
                    {
                        // StartTime is kept only when its runtime type is DateTime. Any other
                        // type, such as text, leaves dtStartTime at MinValue, which the day
                        // comparisons below treat as a different day.
                        if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("StartTime")[0].ToString()) && p_objCalendarDoc.GetItemValue("StartTime")[0].GetType().ToString().Equals("System.DateTime"))
                        {
                            dtStartTime = (DateTime)p_objCalendarDoc.GetItemValue("StartTime")[0];
                        }
                        else
                        {
                            dtStartTime = DateTime.MinValue;
                        }
                    }
                    DateTime dtEndTime = DateTime.MinValue;
                    dtEndTime = readDates(p_objCalendarDoc, "EndTime");
                    // Recurring items use STARTDATETIME and EndDateTime exactly as read. Single
                    // items combine the date of STARTDATETIME with the time of StartTime, and do
                    // the same for the end.
                    if (isRecurringVal.Equals("1"))
                    {
                        objRetAppointementItem.Start = dtStartDateTime;
                        objRetAppointementItem.End = dtEndDateTime;
                    }
                    else
                    {
                        DateTime DtStTime = new DateTime(dtStartDateTime.Year, dtStartDateTime.Month, dtStartDateTime.Day, dtStartTime.Hour, dtStartTime.Minute, dtStartTime.Second);
                        DateTime DtEdTime = new DateTime(dtEndDateTime.Year, dtEndDateTime.Month, dtEndDateTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                        // The combined value is used only when StartTime falls on the same
                        // calendar day as STARTDATETIME. For example, 00:00 and 09:30 on the same
                        // day give 09:30 that day, while a StartTime on another day, or at
                        // MinValue, keeps STARTDATETIME unchanged.
                        if (dtStartDateTime.Day != dtStartTime.Day || dtStartDateTime.Month != dtStartTime.Month || dtStartDateTime.Year != dtStartTime.Year)
                            objRetAppointementItem.Start = dtStartDateTime;
                        else
                            objRetAppointementItem.Start = DtStTime;
                        if (dtEndDateTime.Day != dtEndTime.Day || dtEndDateTime.Month != dtEndTime.Month || dtEndDateTime.Year != dtEndTime.Year)
                            objRetAppointementItem.End = dtEndDateTime;
                        else
                            objRetAppointementItem.End = DtEdTime;
                        // Single appointments register their UNID here, recurring ones in the
                        // recurring block and all-day ones in the AppointmentType block, so every
                        // accepted kind marks its ID as converted.
                        if (!string.IsNullOrEmpty(strAppointmentID))
                        {
                            m_objListOfAppt.Add(strAppointmentID);
                        }
                    }
                    int appDuration = 0;
                    // Duration is derived from Start and End as they stand at this point. The same
                    // value is later handed to SetRecurrence as the per-occurrence duration.
                    calculateTimeDuration(objRetAppointementItem.Start, objRetAppointementItem.End, out appDuration);
                    objRetAppointementItem.Duration = appDuration;

                    string strRemaindSet = string.Empty;
                    // Alarms is preferred over $Alarm, and the reminder counts as set only when
                    // the chosen value is exactly 1.
                    if (p_objCalendarDoc.GetItemValue("Alarms")[0] != null && p_objCalendarDoc.GetItemValue("Alarms")[0].ToString() != string.Empty)
                    {
                        strRemaindSet = p_objCalendarDoc.GetItemValue("Alarms")[0] as string;
                    }
                    if (string.IsNullOrEmpty(strRemaindSet))
                    {
                        if (p_objCalendarDoc.GetItemValue("$Alarm")[0] != null && p_objCalendarDoc.GetItemValue("$Alarm")[0].ToString() != string.Empty)
                        {
                            strRemaindSet = p_objCalendarDoc.GetItemValue("$Alarm")[0].ToString();
                        }
                    }
                    if (strRemaindSet.Equals("1"))
                        objRetAppointementItem.ReminderSet = true;
                    else
                        objRetAppointementItem.ReminderSet = false;

                    string strRmindTime = "";
                    int iRmindTime = 0;
                    // $AlarmOffset is trimmed and parsed as an integer. Both branches below drop
                    // the sign, so -15 and 15 each give 15. Non-numeric text throws to the outer
                    // catch.
                    if (!p_objCalendarDoc.GetItemValue("$AlarmOffset")[0].Equals(System.DBNull.Value))
                    {
                        strRmindTime = p_objCalendarDoc.GetItemValue("$AlarmOffset")[0].ToString();
                        if (!string.IsNullOrEmpty(strRmindTime))
                        {
                            strRmindTime = strRmindTime.Trim();
                            iRmindTime = Convert.ToInt32(strRmindTime);
                        }
                    }
                    int iConvertRmndrTime = 0;
                    if (iRmindTime < 0)
                    {
                        iConvertRmndrTime = Math.Abs(iRmindTime);
                    }
                    else
                    {
                        iConvertRmndrTime = Math.Abs(iRmindTime);
                    }
                    objRetAppointementItem.ReminderMinutesBeforeStart = iConvertRmndrTime;

                    //Setting the Appointment type as all day event
                    string strAppointmentType = readAttribute(p_objCalendarDoc, "AppointmentType");
                    // AppointmentType 2 marks an all-day event. Start becomes StartDate and End
                    // becomes the day after EndDate, so an event covering days D to D+1 ends at
                    // the start of D+2. An EndDate of MinValue is left unshifted.
                    if (strAppointmentType == "2")
                    {
                        objRetAppointementItem.Start = dtStartDate;
                        DateTime dtAppointmentEndDate = dtEndDate;
                        if (dtAppointmentEndDate != DateTime.MinValue)
                        {
                            dtAppointmentEndDate = dtAppointmentEndDate.AddDays(1);
                        }
                        objRetAppointementItem.End = dtAppointmentEndDate;
                        objRetAppointementItem.AppoinmentType = AppoinmentType.ALLDAY_EVENT;

                        if (!string.IsNullOrEmpty(strAppointmentID))
                        {
                            m_objListOfAppt.Add(strAppointmentID);
                        }
                    }

                    string dispRepeatDate = string.Empty;
                    DateTime dtRepDate = DateTime.MinValue;
                    DateTime dtRepDates = DateTime.MinValue;
                    // For recurring items the occurrence dates are collected as text joined with
                    // commas. DateTime.ToString is used, so the format follows the current
                    // culture, and MinValue entries are skipped.
                    if (isRecurringVal.Equals("1"))
                    {
                        // All-day recurring items skip RepeatInstanceDates and take their dates
                        // from RepeatDates further down.
                        if (strAppointmentType != "2")
                        {
                            if (p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length != 0)
                            {
                                // instanceCount takes the raw length of RepeatInstanceDates,
                                // including any entries later skipped as MinValue.
                                instanceCount = p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length;
                            }

                            if (p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length != 0)
                            {
                                if (!p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0].Equals(System.DBNull.Value))
                                {
                                    if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0].ToString()))
                                    {
                                        dtRepDates = (DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[0];

                                        for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("RepeatInstanceDates").Length; Item++)
                                        {
                                            dtRepDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatInstanceDates")[Item];
                                            if (dtRepDate != DateTime.MinValue)
                                            {
                                                dispRepeatDate = dispRepeatDate + dtRepDate.ToString() + ",";
                                            }
                                        }//for
                                        if (!string.IsNullOrEmpty(dispRepeatDate))
                                        {
                                            dispRepeatDate = dispRepeatDate.TrimEnd(',');
                                        }
                                        else
                                        {
                                            dispRepeatDate = "";
                                        }
                                    }
                                }
                                else
                                {
                                    dispRepeatDate = "";
                                }
                            }
                        }

                        // Falls back to RepeatDates for the count when RepeatInstanceDates gave
                        // none. For all-day items this always happens, since the block above was
                        // skipped and the count is still 0.
                        if (instanceCount == 0)
                        {
                            instanceCount = p_objCalendarDoc.GetItemValue("RepeatDates").Length;
                        }

                        // RepeatDates supplies the list only when RepeatInstanceDates produced no
                        // text.
                        if (string.IsNullOrEmpty(dispRepeatDate))
                        {
                            if (p_objCalendarDoc.GetItemValue("RepeatDates").Length != 0)
                            {
                                if (!p_objCalendarDoc.GetItemValue("RepeatDates")[0].Equals(System.DBNull.Value))
                                {
                                    if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatDates")[0].ToString()))
                                    {
                                        dtRepDates = (DateTime)p_objCalendarDoc.GetItemValue("RepeatDates")[0];

                                        for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("RepeatDates").Length; Item++)
                                        {
                                            dtRepDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatDates")[Item];
                                            if (dtRepDate != DateTime.MinValue)
                                            {
                                                dispRepeatDate = dispRepeatDate + dtRepDate.ToString() + ",";
                                            }
                                        }//for
                                        if (!string.IsNullOrEmpty(dispRepeatDate))
                                        {
                                            dispRepeatDate = dispRepeatDate.Remove(dispRepeatDate.Length - 1);
                                        }
                                        else
                                        {
                                            dispRepeatDate = "";
                                        }
                                    }
                                }
                                else
                                {
                                    dispRepeatDate = "";
                                }
                            }
                        }
                        // objRecurrence is non-null here because the same isRecurringVal condition
                        // created it. SetRecurrence later assigns the same list again.
                        objRecurrence.RepeatDates = dispRepeatDate;
                    }

                    string strDispRepeatDateList = string.Empty;
                    DateTime dtRepEndDate = DateTime.MinValue;
                    DateTime dtRepEndDates1 = DateTime.MinValue;
                    // RepeatEndDates is gathered for every document, recurring or not, into a
                    // comma-joined list. It reaches the output only through the custom pattern in
                    // SetRecurrence.
                    if (p_objCalendarDoc.GetItemValue("RepeatEndDates").Length != 0)
                    {
                        if (!p_objCalendarDoc.GetItemValue("RepeatEndDates")[0].Equals(System.DBNull.Value))
                        {
                            if (!string.IsNullOrEmpty(p_objCalendarDoc.GetItemValue("RepeatEndDates")[0].ToString()))
                            {
                                dtRepEndDates1 = (DateTime)p_objCalendarDoc.GetItemValue("RepeatEndDates")[0];

                                for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("RepeatEndDates").Length; Item++)
                                {
                                    dtRepEndDate = (DateTime)p_objCalendarDoc.GetItemValue("RepeatEndDates")[Item];
                                    if (dtRepEndDate != DateTime.MinValue)
                                    {
                                        strDispRepeatDateList = strDispRepeatDateList + dtRepEndDate.ToString() + ",";
                                    }
                                }//for
                                if (!string.IsNullOrEmpty(strDispRepeatDateList))
                                {
                                    strDispRepeatDateList = strDispRepeatDateList.Remove(strDispRepeatDateList.Length - 1);
                                }
                                else
                                {
                                    strDispRepeatDateList = "";
                                }
                            }
                        }
                        else
                        {
                            strDispRepeatDateList = "";
                        }
                    }

                    string strNetMeeting = String.Empty;
                    string singleVal = String.Empty;

                    if (isRecurringVal.Equals("1"))
                    {
                        // RepeatAdjust values are joined with semicolons, skipping empty ones.
                        // SetRecurrence stores the result as WeekDays for weekly patterns.
                        for (int Item = 0; Item < p_objCalendarDoc.GetItemValue("RepeatAdjust").Length; Item++)
                        {
                            singleVal = p_objCalendarDoc.GetItemValue("RepeatAdjust")[Item] as string;
                            if (!string.IsNullOrEmpty(singleVal))
                            {
                                strNetMeeting = strNetMeeting + singleVal + ";";
                            }//if
                        }//for

                        if (!string.IsNullOrEmpty(strNetMeeting))
                        {
                            strNetMeeting = strNetMeeting.TrimEnd(';');
                        }

                    }//if

                    string strRepeatUnit = String.Empty;
                    string strRepeatForUnit = String.Empty;
                    string strRepeatHow = String.Empty;
                    string strRepeatInterval = String.Empty;
                    int intRepeatInterval = 0;
                    string strRepeatWeekends = String.Empty;
                    bool recoEndDateTime = false;

                    if (isRecurringVal == "1")
                    {
                        string strDispDurationText = readAttribute(p_objCalendarDoc, "DispDuration");
                        if (string.IsNullOrEmpty(strDispDurationText))
                            strDispDurationText = readAttribute(p_objCalendarDoc, "DispDuration_1");
                        strRepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit");
                        strRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit");
                        strRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");
                        strRepeatInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
                        // An empty RepeatInterval leaves 0, which SetRecurrence turns into 1.
                        // Non-numeric text throws to the outer catch.
                        if (!string.IsNullOrEmpty(strRepeatInterval))
                            intRepeatInterval = Convert.ToInt32(strRepeatInterval);
                        // RepeatWeekends maps D, F, M and N to MoveRecurrence values. Any other
                        // letter, or none, leaves MoveRecurrence at its default.
                        strRepeatWeekends = readAttribute(p_objCalendarDoc, "RepeatWeekends");

                        // Converting Repeat Weekends to corresponding MoveRecurrence pattern
                        switch (strRepeatWeekends)
                        {
                            case "D":
                                objRecurrence.MoveRecurrence = MoveRecurrence.DISABLED;
                                break;
                            case "F":
                                objRecurrence.MoveRecurrence = MoveRecurrence.FOLLOWING_WORKDAY;
                                break;
                            case "M":
                                objRecurrence.MoveRecurrence = MoveRecurrence.MODIFIED_FOLLOWING_WORKDAY;
                                break;
                            case "N":
                                objRecurrence.MoveRecurrence = MoveRecurrence.NONE;
                                break;
                        }

                        int intValOfRepFor = 0;
                        // An empty RepeatFor gives 0. Its value supplies the occurrence count only
                        // when both date lists gave no count.
                        if (p_objCalendarDoc.GetItemValue("RepeatFor")[0].ToString() == "")
                        {
                            intValOfRepFor = 0;
                        }
                        else
                        {
                            intValOfRepFor = Convert.ToInt32(p_objCalendarDoc.GetItemValue("RepeatFor")[0]);
                        }

                        if (instanceCount == 0) { instanceCount = intValOfRepFor; }

                        if (!string.IsNullOrEmpty(strAppointmentID))
                        {
                            m_objListOfAppt.Add(strAppointmentID);
                        }

                        // Recognised units mark the recurrence as computable, and an empty unit on
                        // a recurring item becomes C, a custom pattern driven by the date lists.
                        // Any other unit leaves isRecurring false and sets no RecurrencePattern.
                        // It still reaches SetRecurrence, whose default branch builds a custom
                        // pattern.
                        if (strRepeatUnit == "D" || strRepeatUnit == "YD" || strRepeatUnit == "W" || strRepeatUnit == "MD" || strRepeatUnit == "MP" || strRepeatUnit == "Y" || strRepeatUnit == "M")
                        {
                            isRecurring = true;
                        }

                        if ((isRecurringVal == "1") && (strRepeatUnit == ""))
                        {
                            isRecurring = true;
                            strRepeatUnit = "C";
                        }

                        // MD, MP and M all map to MONTH, and YD and Y map to YEAR. SetRecurrence
                        // keeps the MP versus MD distinction as RecSubType.
                        switch (strRepeatUnit)
                        {
                            case "D": objRecurrence.RecurrencePattern = RecType.DAY; break;
                            case "W": objRecurrence.RecurrencePattern = RecType.WEEK; break;
                            case "MD":
                            case "MP":
                            case "M": objRecurrence.RecurrencePattern = RecType.MONTH; break;
                            case "YD":
                            case "Y": objRecurrence.RecurrencePattern = RecType.YEAR; break;
                            case "C": objRecurrence.RecurrencePattern = RecType.CUSTOM; break;
                        }


                        if (isRecurring)
                        {
                            DateTime dtRecStartTime = DateTime.MinValue;
                            DateTime dtRecEndTime = DateTime.MinValue;
                            DateTime Duration= DateTime.MinValue;


                            // The start step and the end step each have their own catch. A failure
                            // logs with its stage label and the rest of the conversion continues.
                            try
                            {
                                // Without RepeatStartDate, the start falls back to the
                                // RepeatInstanceDates value from readDates, and failing that to
                                // the CalendarDateTime value.
                                if (DateTime.MinValue == dtReptStartDate)
                                {
                                    if (DateTime.MinValue == dtRepInstDate)
                                    {
                                        objRecurrence.RecurrenceStartDate = dtCalDatetime;
                                    }
                                    else
                                    {
                                        objRecurrence.RecurrenceStartDate = dtRepInstDate;
                                    
                                    }
                                }
                                else
                                {                                    
                                    // When the time of day of RepeatStartDate differs from that of
                                    // STARTDATETIME, the start keeps RepeatStartDate's date and
                                    // takes its time from STARTDATETIME. For example,
                                    // RepeatStartDate at 00:00 and STARTDATETIME at 14:00 give
                                    // 14:00 on the repeat start date.
                                    if (dtReptStartDate.Hour != dtStartDateTime.Hour || dtReptStartDate.Minute != dtStartDateTime.Minute || dtReptStartDate.Second != dtStartDateTime.Second)
                                    {
                                        // MinValue has a zero time, so this test amounts to
                                        // STARTDATETIME being absent, in which case the time comes
                                        // from StartTime instead.
                                        if (dtStartDateTime == DateTime.MinValue && dtStartDateTime.Hour == 0 && dtStartDateTime.Minute == 0 && dtStartDateTime.Second == 0)
                                        {
                                            dtRecStartTime = new DateTime(dtReptStartDate.Year, dtReptStartDate.Month, dtReptStartDate.Day, dtStartTime.Hour, dtStartTime.Minute, dtStartTime.Second);
                                        }
                                        else
                                        {
                                            dtRecStartTime = new DateTime(dtReptStartDate.Year, dtReptStartDate.Month, dtReptStartDate.Day, dtStartDateTime.Hour, dtStartDateTime.Minute, dtStartDateTime.Second);
                                        }
                                    }
                                    else
                                    {
                                        dtRecStartTime = dtReptStartDate;
                                    }

                                    objRecurrence.RecurrenceStartDate = dtRecStartTime;
                                }                                
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Set Recurrence] :", ex);
                            }

                            // RepeatHow U means the series ends on a date. Any other value sets
                            // recoEndDateTime, which SetRecurrence passes on as EndAfter true and
                            // EndBy false.
                            if (strRepeatHow == "U")
                            {
                                int iDuration=0;
                                recoEndDateTime = false;

                                try
                                {
                                    // The end source is picked in this order: RepeatUntil; then,
                                    // when lastDate is absent, the last RepeatInstanceDates value
                                    // or CalendarDateTime; otherwise lastDate. Each computed
                                    // branch measures from the recurrence start to that same day
                                    // at the end time. For example, a start of 09:00 with an end
                                    // time of 10:30 gives the 09:00 to 10:30 span to
                                    // calculateTimeDuration.
                                    if (DateTime.MinValue != dtRepEndDates)
                                    {
                                        if (dtEndDateTime == DateTime.MinValue && dtEndDateTime.Hour == 0 && dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                        {
                                            dtRecEndTime = new DateTime(dtRepEndDates.Year, dtRepEndDates.Month, dtRepEndDates.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                            Duration = new DateTime(dtRecStartTime.Year, dtRecStartTime.Month, dtRecStartTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                        }
                                        else
                                        {
                                            dtRecEndTime = new DateTime(dtRepEndDates.Year, dtRepEndDates.Month, dtRepEndDates.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                            Duration = new DateTime(dtRecStartTime.Year, dtRecStartTime.Month, dtRecStartTime.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                        }
                                        calculateTimeDuration(dtRecStartTime, Duration, out iDuration);
                                        objRecurrence.Duration = iDuration;
                                        // In this branch and the two computed branches below,
                                        // RecurrenceEndDate is the last RepeatInstanceDates value,
                                        // not the RepeatUntil or lastDate value itself.
                                        objRecurrence.RecurrenceEndDate = dtRepInstDates;
                                    }
                                    else if (DateTime.MinValue == dtLastDate)
                                    {
                                        if (DateTime.MinValue == dtRepInstDates)
                                        {
                                            // With no RepeatUntil, no lastDate and no instance
                                            // dates, the end is the last CalendarDateTime value
                                            // and no duration is computed.
                                            objRecurrence.RecurrenceEndDate = dtCalDate;
                                        }
                                        else
                                        {
                                            if (dtEndDateTime == DateTime.MinValue && dtEndDateTime.Hour == 0 && dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                            {
                                                dtRecEndTime = new DateTime(dtRepInstDates.Year, dtRepInstDates.Month, dtRepInstDates.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                                Duration = new DateTime(dtRecStartTime.Year, dtRecStartTime.Month, dtRecStartTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                            }
                                            else
                                            {
                                                Duration = new DateTime(dtRecStartTime.Year, dtRecStartTime.Month, dtRecStartTime.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                                Duration = new DateTime(dtRecStartTime.Year, dtRecStartTime.Month, dtRecStartTime.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                            }
                                            calculateTimeDuration(dtRecStartTime, Duration, out iDuration);
                                            objRecurrence.Duration = iDuration;
                                            objRecurrence.RecurrenceEndDate = dtRepInstDates;
                                        }
                                    }
                                    else
                                    {
                                        if (dtEndDateTime == DateTime.MinValue && dtEndDateTime.Hour == 0 && dtEndDateTime.Minute == 0 && dtEndDateTime.Second == 0)
                                        {
                                            dtRecEndTime = new DateTime(dtLastDate.Year, dtLastDate.Month, dtLastDate.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                            Duration = new DateTime(dtRecStartTime.Year, dtRecStartTime.Month, dtRecStartTime.Day, dtEndTime.Hour, dtEndTime.Minute, dtEndTime.Second);
                                        }
                                        else
                                        {
                                            dtRecEndTime = new DateTime(dtLastDate.Year, dtLastDate.Month, dtLastDate.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                            Duration = new DateTime(dtRecStartTime.Year, dtRecStartTime.Month, dtRecStartTime.Day, dtEndDateTime.Hour, dtEndDateTime.Minute, dtEndDateTime.Second);
                                        }
                                        calculateTimeDuration(dtRecStartTime, Duration, out iDuration);
                                        objRecurrence.Duration = iDuration;
                                        objRecurrence.RecurrenceEndDate = dtRepInstDates;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Set Recurrance End Date] :", ex);
                                }
                            }
                            else
                            {
                                recoEndDateTime = true;
                            }
                        }
                    }

                    // Non-null exactly when Repeats or OrgRepeat is 1. Single appointments
                    // therefore get no pattern and a null RecurrenceObject.
                    if (objRecurrence != null)
                    {
                        SetRecurrence(ref objRecurrence, strNetMeeting, strRepeatForUnit, intRepeatInterval, strRepeatUnit, instanceCount, recoEndDateTime, dispRepeatDate, strDispRepeatDateList, appDuration);
                    }

                    objRetAppointementItem.RecurrenceObject = objRecurrence;

                    // SetRecurrenceString receives the item boxed as object, by reference.
                    // AppointmentItem is a reference type, so changes to its members show through
                    // objRetAppointementItem, but a new object assigned to t would not. It must
                    // run after RecurrenceObject is set.
                    MailManipulator objManipulator = new MailManipulator();
                    object t = objRetAppointementItem;
                    objManipulator.SetRecurrenceString(ref t);

                    ArrayList objAttachmentList = null;
                    // Attachments are extracted only when a $File item exists, keyed by folder,
                    // mailbox and NoteID. Otherwise the list stays null rather than empty.
                    if (p_objCalendarDoc.HasItem("$File"))
                    {
                        objAttachmentList = getAttachments(p_objCalendarDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objCalendarID.strCalendarID, IPMClassType.APPOINTMENT);
                    }
                    objRetAppointementItem.Attachments = objAttachmentList;

                    // Importance is fixed at 1 for every converted appointment.
                    objRetAppointementItem.Importance = 1;                    

                    // This read has no local guard. A failure goes to the outer catch, which logs
                    // it, and the item is still returned.
                    objRetAppointementItem.Size = p_objCalendarDoc.Size;              
                }
            }
            catch (Exception ex)
            {
                // Because of this catch, callers receive either null or an item that may be only
                // partly filled. The error is logged under the Main Method label.
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + " [Main Method] :", ex);
            }
            finally
            {

            }
            return objRetAppointementItem;
        }

        /// <summary>
        /// Fills the pattern of a recurrence (daily, weekly, monthly, yearly or custom) from the Notes repeat items
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetRecurrence(ref Recurrence p_objRecurrence, string p_strRepeatAdjust, string p_strRepeatForUnit, int p_iRepeatInterval,
            string p_strRepeatUnit, int p_iInstanceCount, bool p_bEndAfter, string p_strRepeatDates, string p_strRepeatEndDates, int p_iDuration)
        {
            // An interval of zero or below becomes 1, so an empty RepeatInterval means every
            // period: 0 becomes 1, while 3 stays 3.
            int iInterval = p_iRepeatInterval > 0 ? p_iRepeatInterval : 1;
            try
            {
                // One pattern object is created per call, chosen by the Notes unit. Each timed
                // pattern gets the same RepeatforUnit, Interval and Occurrence count, plus the
                // EndAfter flag with EndBy as its opposite.
                switch (p_strRepeatUnit)
                {
                    case "D":
                        p_objRecurrence.DailyRecurrence = new Daily { RepeatforUnit = p_strRepeatForUnit, Interval = iInterval, Occurrence = p_iInstanceCount, EndAfter = p_bEndAfter, EndBy = !p_bEndAfter };
                        break;
                    case "W":
                        // Weekly patterns also take the semicolon-joined RepeatAdjust values as
                        // WeekDays.
                        p_objRecurrence.WeeklyRecurrence = new Weekly { RepeatforUnit = p_strRepeatForUnit, Interval = iInterval, Occurrence = p_iInstanceCount, EndAfter = p_bEndAfter, EndBy = !p_bEndAfter, WeekDays = p_strRepeatAdjust };
                        break;
                    case "MD":
                    case "MP":
                    case "M":
                        // MP gives a by-position monthly pattern, while MD and M both give by-day.
                        p_objRecurrence.MonthlyRecurrence = new Monthly { RecSubType = p_strRepeatUnit == "MP" ? RecSubType.Monthly_by_position : RecSubType.Monthly_by_day, RepeatforUnit = p_strRepeatForUnit, Interval = iInterval, Occurrence = p_iInstanceCount, EndAfter = p_bEndAfter, EndBy = !p_bEndAfter };
                        break;
                    case "YD":
                    case "Y":
                        p_objRecurrence.YearlyRecurrence = new Yearly { RepeatforUnit = p_strRepeatForUnit, Interval = iInterval, Occurrence = p_iInstanceCount, EndAfter = p_bEndAfter, EndBy = !p_bEndAfter };
                        break;
                    default:
                        // The default branch covers C, which the caller builds from an empty unit,
                        // and any unrecognised unit. It keeps only the joined start and end date
                        // lists, without interval or count.
                        p_objRecurrence.CustomRecurrence = new Custom { RepeatStartDates = p_strRepeatDates, RepeatEndDates = p_strRepeatEndDates };
                        break;
                }
                // RepeatDates and Duration are set after the switch on every path, so they hold
                // the values passed in whatever the pattern.
                p_objRecurrence.RepeatDates = p_strRepeatDates;
                p_objRecurrence.Duration = p_iDuration;
            }
            catch (Exception ex)
            {
                // Errors are logged without rethrowing. The caller still attaches the possibly
                // incomplete object to the appointment.
                m_objLogFile.LogError(CLASS_NAME, "SetRecurrence", ex);
            }
        }
    }
}
