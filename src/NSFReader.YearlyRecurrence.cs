/*
 * Fills the yearly recurrence from a calendar document's Repeat items and maps a month number to
 * the Months enum. CreateYearlyReccurrence collects the valid RepeatDates and sets the pattern and
 * interval. When RepeatUnit is "YD" or "Y" it chooses the YearByMonth subtype, taking the month
 * and day from the recurrence start date through setMonthValue; otherwise it chooses CustomYearly.
 * It then sets how the series ends. Exceptions are logged, not rethrown.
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
		private void CreateYearlyReccurrence(ref TORTEZA.SysMessagingItems.Recurrence p_objReccurence, Domino.NotesDocument p_objCalendarDoc)
		{
			string v_sInterval = "";
			string v_sRepeatUnit = "";
			string v_sRepeatForUnit = "";
			string v_sRepeatHow = "";
			int v_iRepeatFor = 0;
			DateTime StartDate = DateTime.MinValue;
			DateTime EndDate = DateTime.MinValue;
			try
			{
				if (readAttribute(p_objCalendarDoc, "RepeatInterval") != null)
					v_sInterval = readAttribute(p_objCalendarDoc, "RepeatInterval"); if (readAttribute(p_objCalendarDoc, "RepeatUnit") != null)
					v_sRepeatUnit = readAttribute(p_objCalendarDoc, "RepeatUnit"); if (readAttribute(p_objCalendarDoc, "RepeatForUnit") != null)
					v_sRepeatForUnit = readAttribute(p_objCalendarDoc, "RepeatForUnit"); if (readAttribute(p_objCalendarDoc, "RepeatHow") != null)
					v_sRepeatHow = readAttribute(p_objCalendarDoc, "RepeatHow");

				StartDate = p_objReccurence.RecurrenceStartDate;
				EndDate = p_objReccurence.RecurrenceStartDate;

				string[] lstDates = null;
				string CDates = "";
				for (int i = 0; i < ((object[])p_objCalendarDoc.GetItemValue("RepeatDates")).Length; i++)
				{
					DateTime CEndDate = (DateTime)((object[])p_objCalendarDoc.GetItemValue("RepeatDates"))[i];
					if (CEndDate != DateTime.MinValue)
					{
						CDates = CDates + CEndDate.ToString() + ",";
					}
				}
				// The dates are joined and split again only to count the valid ones;
				// RemoveEmptyEntries makes the count 0 when none are valid.
				CDates = CDates.TrimEnd(',');
				lstDates = CDates.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

				p_objReccurence.m_RecurrencePattern = RecType.Yearly;
				p_objReccurence.RecurrencePattern = RecType.Yearly;
				if (!string.IsNullOrEmpty(v_sInterval))
				{
					// A zero interval is stored as 1, an empty one leaves Interval unchanged, and
					// a non-numeric one throws into the catch.
					if (Convert.ToInt32(v_sInterval) != 0)
					{
						p_objReccurence.YearlyRecurrence.Interval = Convert.ToInt32(v_sInterval);
					}
					else
					{
						p_objReccurence.YearlyRecurrence.Interval = 1;
					}
				}
				if (v_sRepeatUnit == "YD" || v_sRepeatUnit == "Y")
				{
					Months v_oRepeatMonth = Months.None;
					// For example, a start date of 14 March gives MonthOfYearEnum March and
					// DayOfMonth "14".
					setMonthValue(p_objReccurence.RecurrenceStartDate.Month, ref v_oRepeatMonth);
					p_objReccurence.YearlyRecurrence.MonthOfYearEnum = v_oRepeatMonth;
					p_objReccurence.YearlyRecurrence.DayOfMonth = p_objReccurence.RecurrenceStartDate.Day.ToString();

					p_objReccurence.YearlyRecurrence.RecSubType = RecSubType.YearByMonth;
				}
				else
				{
					p_objReccurence.YearlyRecurrence.RecSubType = RecSubType.CustomYearly;
				}
				if (v_sRepeatHow == "F")
				{
						// RepeatFor comes from the first value of its item. A conversion failure
						// is logged and leaves EndAfter unset.
						v_iRepeatFor = Convert.ToInt32(((object[])p_objCalendarDoc.GetItemValue("RepeatFor"))[0]);
					switch (v_sRepeatForUnit)
					{
						// Only unit Y with a positive RepeatFor sets Occurrence: the count of
						// valid RepeatDates when there is at least one, otherwise RepeatFor. Any
						// other unit sets only EndAfter.
						case "Y":
							if (v_iRepeatFor > 0)
							{
								if (lstDates != null)
								{
									if (lstDates.Length != 0)
									{
										p_objReccurence.YearlyRecurrence.Occurrence = lstDates.Length;
										break;
									}
								}
								p_objReccurence.YearlyRecurrence.Occurrence = v_iRepeatFor;
							}
							break;
					}
					p_objReccurence.YearlyRecurrence.EndAfter = true;
				}
				else if (v_sRepeatHow == "U")
				{
					// EndBy is set without a date, so any RecurrenceEndDate already on the
					// recurrence is kept.
					p_objReccurence.YearlyRecurrence.EndBy = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "CreateYearlyReccurrence", ex);
			}
		}
		/// <summary>
		/// Maps 1 to 12 onto the matching Months member. Any other number leaves p_oMonth as passed
		/// in, which the caller above sets to Months.None.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void setMonthValue(int p_iMonth, ref Months p_oMonth)
		{
			try
			{
				switch (p_iMonth)
				{
					case 1:
						p_oMonth = Months.January;
						break;
					case 2:
						p_oMonth = Months.February;
						break;
					case 3:
						p_oMonth = Months.March;
						break;
					case 4:
						p_oMonth = Months.April;
						break;
					case 5:
						p_oMonth = Months.May;
						break;
					case 6:
						p_oMonth = Months.June;
						break;
					case 7:
						p_oMonth = Months.July;
						break;
					case 8:
						p_oMonth = Months.August;
						break;
					case 9:
						p_oMonth = Months.September;
						break;
					case 10:
						p_oMonth = Months.October;
						break;
					case 11:
						p_oMonth = Months.November;
						break;
					case 12:
						p_oMonth = Months.December;
						break;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "setMonthValue():", ex);
			}
		}
	}
}
