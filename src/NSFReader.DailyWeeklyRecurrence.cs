/*
 * Fills the daily and weekly parts of a recurrence from a calendar document's Repeat items. Each
 * method sets the type and pattern, then the interval, then how the series ends: RepeatHow "F"
 * sets EndAfter, with an occurrence count or end date, "U" sets EndBy, and any other value sets
 * neither. Exceptions are logged, not rethrown, so fields set before a failure stay set.
 */
using Domino;
using log4net;
using log4net.Appender;
using log4net.Layout;
using System;
using System.Net.Mail;
using System.Windows.Forms;
using Logger;
using LogManager = log4net.LogManager;
using CheckLDAP;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;

namespace TORTEZA.NSFReader
{
	public partial class NSFReader
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void createDailyReccurrance(ref TORTEZA.SysMessagingItems.Recurrence p_objReccurence, Domino.NotesDocument p_objCalendarDoc)
		{
			string v_sInterval = "";
			string v_sRepeatUnit = "";
			string v_sRepeatForUnit = "";
			string v_sRepeatHow = "";
			int v_iRepeatFor = 0;
			int v_iIntervalVal = 0;
			DateTime StartDate = DateTime.MinValue;
			DateTime EndDate = DateTime.MinValue;
			try
			{
				// A null attribute leaves the variable as an empty string, so the comparisons
				// below fall through instead of throwing.
				if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
					v_sInterval = readAttribute(p_objCalendarDoc, "RepeatInterval"); if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
					v_sRepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit"); if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
					v_sRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit"); if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
					v_sRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");

				StartDate = p_objReccurence.RecurrenceStartDate;
				EndDate = p_objReccurence.RecurrenceStartDate;
				p_objReccurence.RecurreneType = RecType.Daily.ToString();
				p_objReccurence.RecurrencePattern = RecType.Daily;
				if (!string.IsNullOrEmpty(v_sInterval))
				{
					// A non-numeric interval throws into the catch. An interval of 0 is stored as
					// 1, and v_iIntervalVal keeps the negated interval, or -1, to subtract from
					// the end dates below. An empty interval leaves Interval unchanged and
					// v_iIntervalVal at 0.
					if (Convert.ToInt32(v_sInterval) != 0)
					{
						p_objReccurence.DailyRecurrence.Interval = Convert.ToInt32(v_sInterval);
						v_iIntervalVal = Convert.ToInt32(v_sInterval); v_iIntervalVal *= -1;
					}
					else
					{
						p_objReccurence.DailyRecurrence.Interval = 1;
						v_iIntervalVal = -1;
					}
				}
				string[] lstDates = null;
				string CDates = "";
				// Every RepeatDates value is cast to DateTime, so a non-date value throws;
				// MinValue entries are left out of the comma-joined list.
				for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
				{
					DateTime CEndDate = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
					if (CEndDate != DateTime.MinValue)
					{
						CDates = CDates + CEndDate.ToString() + ",";
					}
				}
				CDates = CDates.TrimEnd(',');
				lstDates = CDates.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				if (v_sRepeatHow == "F")
				{
						v_iRepeatFor = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
					int v_dCount = 0;
					switch (v_sRepeatForUnit)
					{
						// Sets Occurrence only when RepeatFor is positive: the number of valid
						// RepeatDates when there is at least one, otherwise RepeatFor. The inner
						// break leaves the switch.
						case "D":
							if (v_iRepeatFor > 0)
							{
								if (lstDates != null)
								{
									if (lstDates.Length != 0)
									{
										p_objReccurence.DailyRecurrence.Occurrence = lstDates.Length;
										break;
									}
								}
								p_objReccurence.DailyRecurrence.Occurrence = v_iRepeatFor;

							}
							break;
						case "W":
							// For example, a start of 1 March with RepeatFor 2 and interval 1
							// gives 1 March plus 14 days, then minus 1 day: 14 March.
							v_dCount = v_iRepeatFor * 7;
							EndDate = EndDate.AddDays(v_dCount);
							EndDate = EndDate.AddDays(v_iIntervalVal);
							p_objReccurence.RecurrenceEndDate = EndDate;
							break;
						case "M":
							EndDate = EndDate.AddMonths(v_iRepeatFor);
							EndDate = EndDate.AddDays(v_iIntervalVal);
							p_objReccurence.RecurrenceEndDate = EndDate;
							break;
						case "Y":
							EndDate = EndDate.AddYears(v_iRepeatFor);
							EndDate = EndDate.AddDays(v_iIntervalVal);
							p_objReccurence.RecurrenceEndDate = EndDate;
							break;

					}

					p_objReccurence.DailyRecurrence.EndAfter = true;
				}
				else if (v_sRepeatHow == "U")
				{

					p_objReccurence.DailyRecurrence.EndBy = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "createDailyReccurrance", ex);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void createWeeklyReccurrence(ref TORTEZA.SysMessagingItems.Recurrence p_objReccurence, Domino.NotesDocument p_objCalendarDoc)
		{
			// These reads run before the try block, so an exception from readAttribute reaches the
			// caller.
			string v_sInterval = readAttribute(p_objCalendarDoc, "RepeatInterval");
			string v_sRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");
			try
			{
				p_objReccurence.RecurreneType = RecType.Weekly.ToString();
				p_objReccurence.RecurrencePattern = RecType.Weekly;
				// An empty or zero interval becomes 1; a non-numeric one throws and is logged.
				p_objReccurence.WeeklyRecurrence.Interval = (string.IsNullOrEmpty(v_sInterval) || Convert.ToInt32(v_sInterval) == 0) ? 1 : Convert.ToInt32(v_sInterval);

				object[] lstDates = (object[])p_objCalendarDoc.GetItemValue("RepeatDates");
				if (v_sRepeatHow == "F")
				{
					// Unlike the daily method, Occurrence counts every RepeatDates value,
					// including MinValue ones. The end date is the last value, and both are set
					// only when that last value is a DateTime; EndAfter is set either way.
					if (lstDates.Length != 0 && lstDates[lstDates.Length - 1] is DateTime)
					{
						p_objReccurence.WeeklyRecurrence.Occurrence = lstDates.Length;
						p_objReccurence.RecurrenceEndDate = (DateTime)lstDates[lstDates.Length - 1];
					}
					p_objReccurence.WeeklyRecurrence.EndAfter = true;
				}
				else if (v_sRepeatHow == "U")
				{
					p_objReccurence.WeeklyRecurrence.EndBy = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "createWeeklyReccurrence", ex);
			}
		}
	}
}
