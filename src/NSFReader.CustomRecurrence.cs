/*
 * Marks a recurrence as custom and copies the calendar document's start and end date-times into it
 * as strings. Each date comes from the first value of its item, and a DateTime.MinValue date is
 * not copied.
 */
using Domino;
using log4net;
using log4net.Appender;
using log4net.Layout;
using System;
using System.Net.Mail;
using System.Windows.Forms;
using LogManager = log4net.LogManager;
using CheckLDAP;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void setCustomReccurrance(ref Recurrence p_objReccurence, NotesDocument p_objCalendarDoc)
		{
			try
			{
				// The pattern and a new Custom object are set before any item is read, so if a
				// cast below fails the recurrence is still custom and the error is only logged.
				p_objReccurence.RecurrencePattern = RecType.Custom;
				p_objReccurence.CustomRecurrence = new Custom();

                DateTime temp_StartDate = (DateTime)((object[])p_objCalendarDoc.GetItemValue("StartDateTime"))[0];
                DateTime temp_EndDate = (DateTime)((object[])p_objCalendarDoc.GetItemValue("EndDateTime"))[0];
				if (temp_StartDate != DateTime.MinValue)
					p_objReccurence.CustomRecurrence.RepeatStartDates = temp_StartDate.ToString();
				if (temp_EndDate != DateTime.MinValue)
					p_objReccurence.CustomRecurrence.RepeatEndDates = temp_EndDate.ToString();
			}
			catch (Exception ex)
			{

				m_objLogFile.LogError(CLASS_NAME, "setCustomReccurrance", ex);
			}
		}
	}
}
