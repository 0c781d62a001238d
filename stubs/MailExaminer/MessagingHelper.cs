// Stand-in for the maker's messaging helper library (TORTEZA.MessagingHelper): MailManipulator puts an
// appointment's recurrence into words for the host, e.g. "Every 1 week(s) on Monday, Wednesday until
// 31 March 2025". IMessagingReader is the marker interface NSFReader declares; it has no members.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    public interface IMessagingReader
    {
    }

    public class MailManipulator
    {
        private static readonly string[] s_arrWeeks = { "first", "second", "third", "fourth", "last" };

        /// <summary>
        /// Sets AppointmentItem.RecurrenceString from its RecurrenceObject; other items and appointments
        /// without a recurrence are left as they are.
        /// </summary>
        public void SetRecurrenceString(ref object p_objItem)
        {
            AppointmentItem objAppointment = p_objItem as AppointmentItem;
            if (objAppointment != null && objAppointment.RecurrenceObject != null)
                objAppointment.RecurrenceString = Describe(objAppointment.RecurrenceObject);
        }

        private static string Describe(Recurrence p_objRecurrence)
        {
            string strText;
            switch (p_objRecurrence.RecurrencePattern)
            {
                case RecType.Daily:
                    strText = Every(p_objRecurrence.DailyRecurrence == null ? 1 : p_objRecurrence.DailyRecurrence.Interval, "day");
                    break;
                case RecType.Weekly:
                    Weekly objWeekly = p_objRecurrence.WeeklyRecurrence ?? new Weekly();
                    strText = Every(objWeekly.Interval, "week") + On(DayNames(objWeekly.WeekDays));
                    break;
                case RecType.Monthly:
                    Monthly objMonthly = p_objRecurrence.MonthlyRecurrence ?? new Monthly();
                    strText = Every(objMonthly.Interval, "month");
                    if (objMonthly.RecSubType == RecSubType.MonthByWeekDay)
                        strText += On(DayNames(objMonthly.Week_Day).Select(d => "the "
                            + s_arrWeeks[Math.Min(Math.Max(objMonthly.Week, 1), 5) - 1] + " " + d));
                    else
                        strText += On(TORTEZA.ICSWriter.ConvertToICS.Numbers(objMonthly.DayOfMonth).Select(i => "day " + i));
                    break;
                case RecType.Yearly:
                    Yearly objYearly = p_objRecurrence.YearlyRecurrence ?? new Yearly();
                    strText = Every(objYearly.Interval, "year");
                    if (objYearly.MonthOfYearEnum != Months.None)
                        strText += On(TORTEZA.ICSWriter.ConvertToICS.Numbers(objYearly.DayOfMonth).Select(i => objYearly.MonthOfYearEnum + " " + i)
                            .DefaultIfEmpty(objYearly.MonthOfYearEnum.ToString()));
                    break;
                default:
                    strText = "On custom dates";
                    if (!string.IsNullOrEmpty(p_objRecurrence.RepeatDates))
                        strText += ": " + p_objRecurrence.RepeatDates.Replace(",", ", ");
                    return strText;
            }
            if (p_objRecurrence.RecurrenceEndDate != DateTime.MinValue)
                strText += " until " + p_objRecurrence.RecurrenceEndDate.ToString("d MMMM yyyy", CultureInfo.InvariantCulture);
            else if (TORTEZA.ICSWriter.ConvertToICS.Count(p_objRecurrence) > 0)
                strText += ", " + TORTEZA.ICSWriter.ConvertToICS.Count(p_objRecurrence) + " times";
            return strText;
        }

        private static string Every(int p_iInterval, string p_strUnit)
        {
            return "Every " + Math.Max(p_iInterval, 1) + " " + p_strUnit + "(s)";
        }

        private static string On(IEnumerable<string> p_lstParts)
        {
            string strParts = string.Join(", ", p_lstParts);
            return strParts.Length == 0 ? string.Empty : " on " + strParts;
        }

        // Notes weekday numbers, 0 Sunday ... 6 Saturday.
        private static IEnumerable<string> DayNames(string p_strDays)
        {
            return TORTEZA.ICSWriter.ConvertToICS.Numbers(p_strDays).Where(i => i >= 0 && i <= 6).Select(i => ((DayOfWeek)i).ToString());
        }
    }
}
