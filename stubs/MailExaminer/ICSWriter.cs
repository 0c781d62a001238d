// Stand-in for the maker's iCalendar library (TORTEZA.ICSWriter): ConvertToICS writes an appointment as an
// iCalendar (RFC 5545) file: one VEVENT with UID, SUMMARY, LOCATION, DTSTART, DTEND, ORGANIZER, ATTENDEE
// and, when the appointment recurs, RRULE (daily, weekly, monthly, yearly; ending by UNTIL or COUNT) or RDATE (custom dates).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.ICSWriter
{
    public class ConvertToICS
    {
        private static readonly string[] s_arrDays = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };
        private readonly AppointmentItem m_objAppointment;

        public ConvertToICS(AppointmentItem p_objAppointment)
        {
            m_objAppointment = p_objAppointment;
        }

        /// <summary>Writes "&lt;uid&gt;.ics" in the folder and returns its path.</summary>
        public string str_CreateICSText(string p_strFolder)
        {
            AppointmentItem objItem = m_objAppointment;
            string strUid = objItem.Appointment_ID != null && !string.IsNullOrEmpty(objItem.Appointment_ID.strCalendarID)
                ? objItem.Appointment_ID.strCalendarID : Guid.NewGuid().ToString();

            StringBuilder objText = new StringBuilder();
            objText.Append("BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//TORTEZA//NSFReader//EN\r\nMETHOD:PUBLISH\r\n");
            objText.Append("BEGIN:VEVENT\r\n");
            Line(objText, "UID:" + Escape(strUid));
            Line(objText, "DTSTAMP:" + UtcText(DateTime.Now));
            Line(objText, "SUMMARY:" + Escape(objItem.Subject));
            if (!string.IsNullOrEmpty(objItem.Location))
                Line(objText, "LOCATION:" + Escape(objItem.Location));
            if (objItem.AllDayEvent)
            {
                Line(objText, "DTSTART;VALUE=DATE:" + objItem.Start.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
                DateTime dtEnd = objItem.End.Date > objItem.Start.Date ? objItem.End.Date : objItem.Start.Date.AddDays(1);
                Line(objText, "DTEND;VALUE=DATE:" + dtEnd.ToString("yyyyMMdd", CultureInfo.InvariantCulture));
            }
            else
            {
                Line(objText, "DTSTART:" + UtcText(objItem.Start));
                Line(objText, "DTEND:" + UtcText(objItem.End < objItem.Start ? objItem.Start : objItem.End));
            }
            if (!string.IsNullOrEmpty(objItem.Organizer))
                Line(objText, "ORGANIZER" + Person(objItem.Organizer));
            foreach (string strAttendee in Split(objItem.RequiredAttendees))
                Line(objText, "ATTENDEE;ROLE=REQ-PARTICIPANT" + Person(strAttendee));
            foreach (string strAttendee in Split(objItem.OptionalAttendees))
                Line(objText, "ATTENDEE;ROLE=OPT-PARTICIPANT" + Person(strAttendee));
            if (objItem.IsRecurring && objItem.RecurrenceObject != null)
                AppendRecurrence(objText, objItem.RecurrenceObject, objItem.AllDayEvent);
            objText.Append("END:VEVENT\r\nEND:VCALENDAR\r\n");

            Directory.CreateDirectory(p_strFolder);
            string strFileName = new string(strUid.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            string strPath = Path.Combine(p_strFolder, strFileName + ".ics");
            File.WriteAllText(strPath, objText.ToString(), new UTF8Encoding(false));
            return strPath;
        }

        private static void AppendRecurrence(StringBuilder p_objText, Recurrence p_objRecurrence, bool p_bAllDay)
        {
            string strRule = null;
            switch (p_objRecurrence.RecurrencePattern)
            {
                case RecType.Daily:
                    strRule = "FREQ=DAILY" + Interval(p_objRecurrence.DailyRecurrence == null ? 1 : p_objRecurrence.DailyRecurrence.Interval);
                    break;
                case RecType.Weekly:
                    Weekly objWeekly = p_objRecurrence.WeeklyRecurrence ?? new Weekly();
                    strRule = "FREQ=WEEKLY" + Interval(objWeekly.Interval) + ByDay(objWeekly.WeekDays, string.Empty);
                    break;
                case RecType.Monthly:
                    Monthly objMonthly = p_objRecurrence.MonthlyRecurrence ?? new Monthly();
                    strRule = "FREQ=MONTHLY" + Interval(objMonthly.Interval);
                    if (objMonthly.RecSubType == RecSubType.MonthByWeekDay)
                        strRule += ByDay(objMonthly.Week_Day, objMonthly.Week >= 5 ? "-1" : objMonthly.Week > 0 ? objMonthly.Week.ToString() : string.Empty);
                    else if (!string.IsNullOrEmpty(objMonthly.DayOfMonth))
                        strRule += ";BYMONTHDAY=" + string.Join(",", Numbers(objMonthly.DayOfMonth));
                    break;
                case RecType.Yearly:
                    Yearly objYearly = p_objRecurrence.YearlyRecurrence ?? new Yearly();
                    strRule = "FREQ=YEARLY" + Interval(objYearly.Interval);
                    if (objYearly.MonthOfYearEnum != Months.None)
                        strRule += ";BYMONTH=" + (int)objYearly.MonthOfYearEnum;
                    if (!string.IsNullOrEmpty(objYearly.DayOfMonth))
                        strRule += ";BYMONTHDAY=" + string.Join(",", Numbers(objYearly.DayOfMonth));
                    break;
                case RecType.Custom:
                    List<string> lstDates = new List<string>();
                    foreach (string strDate in (p_objRecurrence.RepeatDates ?? string.Empty).Split(','))
                    {
                        DateTime dtDate;
                        if (DateTime.TryParse(strDate.Trim(), out dtDate))
                            lstDates.Add(p_bAllDay ? dtDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : UtcText(dtDate));
                    }
                    if (lstDates.Count > 0)
                        Line(p_objText, (p_bAllDay ? "RDATE;VALUE=DATE:" : "RDATE:") + string.Join(",", lstDates));
                    return;
            }
            if (p_objRecurrence.RecurrenceEndDate != DateTime.MinValue)
                strRule += ";UNTIL=" + (p_bAllDay ? p_objRecurrence.RecurrenceEndDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture)
                    : UtcText(p_objRecurrence.RecurrenceEndDate));
            else if (Count(p_objRecurrence) > 0)
                strRule += ";COUNT=" + Count(p_objRecurrence);
            Line(p_objText, "RRULE:" + strRule);
        }

        /// <summary>The number of occurrences after which the pattern ends (EndAfter), else 0 (also used by MailManipulator).</summary>
        internal static int Count(Recurrence p_objRecurrence)
        {
            switch (p_objRecurrence.RecurrencePattern)
            {
                case RecType.Daily:
                    return p_objRecurrence.DailyRecurrence != null && p_objRecurrence.DailyRecurrence.EndAfter ? p_objRecurrence.DailyRecurrence.Occurrence : 0;
                case RecType.Weekly:
                    return p_objRecurrence.WeeklyRecurrence != null && p_objRecurrence.WeeklyRecurrence.EndAfter ? p_objRecurrence.WeeklyRecurrence.Occurrence : 0;
                case RecType.Monthly:
                    return p_objRecurrence.MonthlyRecurrence != null && p_objRecurrence.MonthlyRecurrence.EndAfter ? p_objRecurrence.MonthlyRecurrence.Occurrence : 0;
                case RecType.Yearly:
                    return p_objRecurrence.YearlyRecurrence != null && p_objRecurrence.YearlyRecurrence.EndAfter ? p_objRecurrence.YearlyRecurrence.Occurrence : 0;
            }
            return 0;
        }

        private static string Interval(int p_iInterval)
        {
            return p_iInterval > 1 ? ";INTERVAL=" + p_iInterval : string.Empty;
        }

        // Notes weekday numbers (0 Sunday ... 6 Saturday) -> ";BYDAY=MO,WE", each prefixed by the week (e.g. "1MO").
        private static string ByDay(string p_strDays, string p_strWeek)
        {
            List<string> lstDays = Numbers(p_strDays).Where(i => i >= 0 && i <= 6).Select(i => p_strWeek + s_arrDays[i]).ToList();
            return lstDays.Count == 0 ? string.Empty : ";BYDAY=" + string.Join(",", lstDays);
        }

        /// <summary>The numbers of a ';' or ',' separated Notes list (also used by MailManipulator).</summary>
        internal static List<int> Numbers(string p_strList)
        {
            List<int> lstNumbers = new List<int>();
            foreach (string strPart in (p_strList ?? string.Empty).Split(';', ','))
            {
                int iValue;
                if (int.TryParse(strPart.Trim(), out iValue))
                    lstNumbers.Add(iValue);
            }
            return lstNumbers;
        }

        private static IEnumerable<string> Split(string p_strList)
        {
            return (p_strList ?? string.Empty).Split(';', ',').Select(s => s.Trim()).Where(s => s.Length > 0);
        }

        // "alice@acme.com" or "Alice <alice@acme.com>" -> ":mailto:alice@acme.com"; a bare name gets a CN and no address.
        private static string Person(string p_strPerson)
        {
            int iOpen = p_strPerson.IndexOf('<');
            int iClose = p_strPerson.IndexOf('>', iOpen + 1);
            string strAddress = iOpen >= 0 && iClose > iOpen ? p_strPerson.Substring(iOpen + 1, iClose - iOpen - 1).Trim() : p_strPerson;
            return strAddress.Contains("@") ? ":mailto:" + strAddress : ";CN=\"" + p_strPerson.Replace("\"", "'") + "\":invalid:nomail";
        }

        private static string UtcText(DateTime p_dtTime)
        {
            return p_dtTime.ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
        }

        private static string Escape(string p_strText)
        {
            return (p_strText ?? string.Empty).Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,")
                .Replace("\r\n", "\\n").Replace("\n", "\\n");
        }

        // Content lines longer than 75 octets are folded (RFC 5545, 3.1).
        private static void Line(StringBuilder p_objText, string p_strLine)
        {
            int iMax = 75;
            while (Encoding.UTF8.GetByteCount(p_strLine) > iMax)
            {
                int iLength = Math.Min(iMax, p_strLine.Length);
                while (Encoding.UTF8.GetByteCount(p_strLine.Substring(0, iLength)) > iMax || char.IsHighSurrogate(p_strLine[iLength - 1]))
                    iLength--;
                p_objText.Append(p_strLine, 0, iLength).Append("\r\n ");
                p_strLine = p_strLine.Substring(iLength);
                iMax = 74;
            }
            p_objText.Append(p_strLine).Append("\r\n");
        }
    }
}
