/*
 * Fills the monthly recurrence for a series that repeats on dates of the month, using a calendar
 * document's Repeat items. It follows the same steps as the weekday variant but sets the
 * MonthByDate subtype and builds DayOfMonth from RepeatAdjust. For RepeatHow "F" with unit M or Y,
 * the end date is again the last valid RepeatDates value. Exceptions are logged, not rethrown.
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
		private void createMonthlybyDate(ref TORTEZA.SysMessagingItems.Recurrence p_objReccurence, Domino.NotesDocument p_objCalendarDoc)
		{
			string v_sInterval = "";
			string v_sRepeatUnit = "";
			string v_sRepeatForUnit = "";
			string v_sRepeatHow = "";
			string v_sRepeatAdjust = "";
			int v_iRepeatFor = 0;
			int v_iIntervalVal = 0;
			DateTime StartDate = DateTime.MinValue;
			DateTime EndDate = DateTime.MinValue;
			try
			{
				if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
					v_sInterval = readAttribute(p_objCalendarDoc, "RepeatInterval"); if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
					v_sRepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit"); if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
					v_sRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit"); if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
					v_sRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow"); if (readAttribute(p_objCalendarDoc, "RepeatAdjust") != null)
					v_sRepeatAdjust = readAttribute(p_objCalendarDoc, "RepeatAdjust");
				StartDate = p_objReccurence.RecurrenceStartDate;
				EndDate = p_objReccurence.RecurrenceStartDate;

				p_objReccurence.m_RecurrencePattern = RecType.Monthly;
				p_objReccurence.RecurrencePattern = RecType.Monthly;
				p_objReccurence.MonthlyRecurrence.RecSubType = RecSubType.MonthByDate;

				if (!string.IsNullOrEmpty(v_sInterval))
				{
					// A zero interval is stored as 1, an empty one leaves Interval unchanged, and
					// a non-numeric one throws into the catch.
					if (Convert.ToInt32(v_sInterval) != 0)
					{
						p_objReccurence.MonthlyRecurrence.Interval = Convert.ToInt32(v_sInterval);
						v_iIntervalVal = Convert.ToInt32(v_sInterval); v_iIntervalVal *= -1;
					}
					else
					{
						p_objReccurence.MonthlyRecurrence.Interval = 1;
						v_iIntervalVal = -1;
					}
				}
				string[] StrSplit = null;
				string strRelOcc = null;
				string strWeekDay = null;
				// Skipped when RepeatAdjust is empty, so DayOfMonth keeps whatever value it had.
				if (!string.IsNullOrEmpty(v_sRepeatAdjust))
				{
					var lstMonDays = v_sRepeatAdjust.Split(';');
					foreach (var MonDays in lstMonDays)
					{
						StrSplit = MonDays.Split('.');
						// From a two-part entry only the part after the dot is kept, so "1.15"
						// adds "15;". Any other entry is added whole, including an empty one from
						// a trailing ';'.
						if (StrSplit.Length == 2)
						{
							strRelOcc = StrSplit[0];
							strWeekDay = StrSplit[1];
							p_objReccurence.MonthlyRecurrence.DayOfMonth += strWeekDay + ";";
						}
						else
						{
							p_objReccurence.MonthlyRecurrence.DayOfMonth += MonDays + ";";

						}
					}
					// Removes all trailing separators: RepeatAdjust "5;" builds "5;;" and ends as
					// "5".
					p_objReccurence.MonthlyRecurrence.DayOfMonth = p_objReccurence.MonthlyRecurrence.DayOfMonth.TrimEnd(';');
				}

				string[] lstDates = null;
				string CDates = "";
				// Only RepeatDates values other than DateTime.MinValue are kept; a value that is
				// not a DateTime throws at the cast.
				for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
				{
					DateTime CEndDate = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
					if (CEndDate != DateTime.MinValue)
					{
						CDates = CDates + CEndDate.ToString() + ",";
					}
				}

				if (v_sRepeatHow == "F")
				{
					v_iRepeatFor = v_iRepeatFor = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
					switch (v_sRepeatForUnit)
					{
						case "M":
							// The last joined date is parsed back with Convert.ToDateTime. With no
							// valid dates the list is a single empty string, the parse throws, and
							// EndAfter is not set.
							CDates = CDates.TrimEnd(',');
							lstDates = CDates.Split(',');
							p_objReccurence.RecurrenceEndDate = Convert.ToDateTime(lstDates[lstDates.Length - 1]);
							break;
						case "Y":
							CDates = CDates.TrimEnd(',');
							lstDates = CDates.Split(',');
							p_objReccurence.RecurrenceEndDate = Convert.ToDateTime(lstDates[lstDates.Length - 1]);
							break;
					}
					p_objReccurence.MonthlyRecurrence.EndAfter = true;
				}
				else if (v_sRepeatHow == "U")
				{
					// EndBy is set without a date here, so any end date already on the recurrence
					// is kept.
					p_objReccurence.MonthlyRecurrence.EndBy = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "createMonthlybyDate", ex);
			}
		}
	}
}
