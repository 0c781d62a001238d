// Job: calendar entries (in folder scans; IReader2.GetCalendar / GetCalendarList).
using System;
using System.Collections.Generic;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

/// <summary>
/// Tests for appointments raised from Notes documents, and for fetching them again by id. They
/// check times, attendees, recurrence pattern and end, time zones, the date filter and series
/// duplicates.
/// </summary>
public class CalendarTests
{
    static readonly DateTime Start = new DateTime(2024, 11, 4, 10, 0, 0, DateTimeKind.Utc);

    /// <summary>A meeting; a repeating one when a unit is given (RepeatHow F: a count of occurrences, U: until the last one).</summary>
    static string Meeting(string p_strSubject, DateTime p_dtStart, string p_strUnit = null, string p_strHow = "F", int p_iCount = 1, Func<int, DateTime> p_objOccurrence = null, params string[] p_arrMore)
    {
        // Makes one date per occurrence, from p_objOccurrence or, without it, all equal to the
        // start. For the weekly test with a count of 4 this gives Start plus 0, 7, 14 and 21 days.
        // Each end date is one hour after its start.
        DateTime[] arrDates = Enumerable.Range(0, p_iCount).Select(p_objOccurrence ?? (i => p_dtStart)).ToArray();
        // ApptUNID is built from the subject's hash code, so within one run two meetings with the
        // same subject share an id. The series-duplicate test relies on this.
        List<string> objItems = new List<string> { Text("Subject", p_strSubject), Text("ApptUNID", p_strSubject.GetHashCode().ToString("X8")),
            Date("StartDateTime", arrDates), Date("EndDateTime", arrDates.Select(d => d.AddHours(1)).ToArray()) };
        // Only repeating meetings get the Repeat items. RepeatForUnit takes the first letter of
        // the unit, so MD and MP both give M, and the empty unit of a custom series gives D.
        // RepeatUntil is the last occurrence date.
        if (p_strUnit != null)
            objItems.AddRange(new[] { Text("Repeats", "1"), Text("RepeatUnit", p_strUnit), Text("RepeatInterval", "1"), Text("RepeatHow", p_strHow),
                Number("RepeatFor", p_iCount), Text("RepeatForUnit", p_strUnit == "" ? "D" : p_strUnit.Substring(0, 1)), Date("RepeatStartDate", p_dtStart),
                Date("RepeatDates", arrDates), Date("RepeatInstanceDates", arrDates), Date("RepeatUntil", arrDates.Last()) });
        return Doc("Appointment", null, objItems.Concat(p_arrMore).ToArray());
    }

    /// <summary>
    /// Returns the one calendar item with the given subject and fails if there are none or several.
    /// </summary>
    static AppointmentItem Raised(Host p_objHost, string p_strSubject) { return Assert.Single(p_objHost.Calendars, a => a.Subject == p_strSubject); }

    [Fact]
    public void WeeklyMeetingWithAttendees_IsRaisedWithTimesAndPattern_AndComesBackById()
    {
        Host objHost = new Host(Write(MailViews, new[] { Meeting("Weekly sync", Start, "W", "F", 4, i => Start.AddDays(7 * i),
            Text("Chair", "alice@acme.example"), Text("RequiredAttendees", "bob@acme.example", "carol@example.com"), Text("Location", "Room 4"), Text("RepeatAdjust", "1")) }));

        // ScanFolder returns how many items the Calendar folder raised.
        Assert.Equal(1u, objHost.ScanFolder("Calendar"));

        AppointmentItem objMeeting = Raised(objHost, "Weekly sync");
        // Dates are written in UTC and are expected back in local time.
        Assert.Equal(Start.ToLocalTime(), objMeeting.Start);
        Assert.Equal(Start.AddHours(1).ToLocalTime(), objMeeting.End);
        Assert.Equal(60, objMeeting.Duration);
        Assert.Equal("Room 4", objMeeting.Location);
        Assert.Equal("alice@acme.example", objMeeting.Organizer);
        Assert.Equal("bob@acme.example;carol@example.com", objMeeting.RequiredAttendees);
        Assert.True(objMeeting.IsRecurring);
        Assert.Equal(RecType.Weekly, objMeeting.RecurrenceObject.RecurrencePattern);
        Assert.Equal("1", objMeeting.RecurrenceObject.WeeklyRecurrence.WeekDays);
        Assert.Equal(1, objMeeting.RecurrenceObject.WeeklyRecurrence.Interval);
        Assert.Equal(4, objMeeting.RecurrenceObject.WeeklyRecurrence.Occurrence);
        Assert.True(objMeeting.RecurrenceObject.WeeklyRecurrence.EndAfter);
        // With four weekly occurrences, the end date is the start of the last one, Start plus 21
        // days.
        Assert.Equal(Start.AddDays(21).ToLocalTime(), objMeeting.RecurrenceObject.RecurrenceEndDate);

        // GetCalendar with the raised id must give the same fields, with the folder path Calendar.
        AppointmentItem objById = objHost.Reader2.GetCalendar(Host.Params(), objMeeting.Appointment_ID);
        Assert.Equal(objMeeting.Subject, objById.Subject);
        Assert.Equal(objMeeting.Start, objById.Start);
        Assert.Equal(objMeeting.RequiredAttendees, objById.RequiredAttendees);
        Assert.Equal(RecType.Weekly, objById.RecurrenceObject.RecurrencePattern);
        Assert.Equal("Calendar", objById.FolderPath);
        // Cleared so that the one item present after GetCalendarList can only have come from that
        // call.
        objHost.Calendars.Clear();
        Assert.Equal(1u, objHost.Reader2.GetCalendarList(Host.Params(), new[] { objMeeting.Appointment_ID }));
        Assert.Equal("Weekly sync", Assert.Single(objHost.Calendars).Subject);
    }

    [Fact]
    public void EachRecurrenceKind_EndsByCountOrByDate()
    {
        // Gives, for each unit, the expected pattern and the step used for occurrence dates. MD
        // and MP both map to Monthly, and MP steps in 28-day jumps.
        var arrKinds = new[] {
            new { Unit = "D", Pattern = RecType.Daily, Next = (Func<int, DateTime>)(i => Start.AddDays(i)) },
            new { Unit = "W", Pattern = RecType.Weekly, Next = (Func<int, DateTime>)(i => Start.AddDays(7 * i)) },
            new { Unit = "MD", Pattern = RecType.Monthly, Next = (Func<int, DateTime>)(i => Start.AddMonths(i)) },
            new { Unit = "MP", Pattern = RecType.Monthly, Next = (Func<int, DateTime>)(i => Start.AddDays(28 * i)) },
            new { Unit = "Y", Pattern = RecType.Yearly, Next = (Func<int, DateTime>)(i => Start.AddYears(i)) } };
        // Makes two three-occurrence series per unit, one ending after a count (F) and one ending
        // on a date (U). It adds a custom series with an empty unit: two dates three days apart.
        Host objHost = new Host(Write(MailViews, arrKinds.SelectMany(k => new[] {
            Meeting(k.Unit + " count", Start, k.Unit, "F", 3, k.Next), Meeting(k.Unit + " until", Start, k.Unit, "U", 3, k.Next) })
            .Concat(new[] { Meeting("Custom", Start, "", "F", 2, i => Start.AddDays(3 * i)) })));

        objHost.Scan(ScanType.Advanced);

        foreach (var objKind in arrKinds)
        {
            Recurrence objCount = Raised(objHost, objKind.Unit + " count").RecurrenceObject, objUntil = Raised(objHost, objKind.Unit + " until").RecurrenceObject;
            Assert.Equal(objKind.Pattern, objCount.RecurrencePattern);
            // A count series reports EndAfter set, EndBy clear and 3 occurrences.
            Assert.Equal(Tuple.Create(true, false, 3), Ends(objCount));
            Assert.Equal(Tuple.Create(false, true), Tuple.Create(Ends(objUntil).Item1, Ends(objUntil).Item2));
            // An until series ends at the end of its third occurrence: Next(2) plus the one-hour
            // length, in local time.
            Assert.Equal(objKind.Next(2).AddHours(1).ToLocalTime(), objUntil.RecurrenceEndDate);
        }
        Assert.Equal("Every 1 day(s), 3 times", Raised(objHost, "D count").RecurrenceString);
        Recurrence objCustom = Raised(objHost, "Custom").RecurrenceObject;
        Assert.Equal(RecType.Custom, objCustom.RecurrencePattern);
        // The custom series keeps its two repeat dates as a comma-separated list.
        Assert.Equal(2, objCustom.RepeatDates.Split(',').Length);
        Assert.Equal(Start.ToLocalTime().ToString(), objCustom.CustomRecurrence.RepeatStartDates);
    }

    [Fact]
    public void SeriesWithoutSomeRepeatItems_KeepTheirLengthAndCount()
    {
        Func<int, DateTime> objDaily = i => Start.AddDays(i), objYearly = i => Start.AddYears(i);
        // Each meeting is built whole, then one item is cut out by string replacement.
        // RepeatStartDate is removed, and RepeatDates is swapped for an empty Date item. This
        // works only because Date gives the same text for the same arguments.
        Host objHost = new Host(Write(MailViews, new[] {
            Meeting("No start", Start, "D", "U", 3, objDaily).Replace(Date("RepeatStartDate", Start), ""),
            Meeting("D no dates", Start, "D", "F", 3, objDaily).Replace(Date("RepeatDates", Enumerable.Range(0, 3).Select(objDaily).ToArray()), Date("RepeatDates")),
            Meeting("Y no dates", Start, "Y", "F", 3, objYearly).Replace(Date("RepeatDates", Enumerable.Range(0, 3).Select(objYearly).ToArray()), Date("RepeatDates")) }));

        objHost.Scan(ScanType.Advanced);

        Recurrence objNoStart = Raised(objHost, "No start").RecurrenceObject;
        // Without RepeatStartDate, the series still starts at the first start and keeps its
        // one-hour length.
        Assert.Equal(Start.ToLocalTime(), objNoStart.RecurrenceStartDate);
        Assert.Equal(60, objNoStart.Duration);
        // Without RepeatDates, the daily and yearly series still report 3 occurrences.
        Assert.Equal(3, Raised(objHost, "D no dates").RecurrenceObject.DailyRecurrence.Occurrence);
        Assert.Equal(3, Raised(objHost, "Y no dates").RecurrenceObject.YearlyRecurrence.Occurrence);
    }

    /// <summary>
    /// Checks the recurrence parts in the order daily, weekly, monthly, then yearly, and reads
    /// yearly when the other three are null.
    /// </summary>
    static Tuple<bool, bool, int> Ends(Recurrence r)
    {
        if (r.DailyRecurrence != null) return Tuple.Create(r.DailyRecurrence.EndAfter, r.DailyRecurrence.EndBy, r.DailyRecurrence.Occurrence);
        if (r.WeeklyRecurrence != null) return Tuple.Create(r.WeeklyRecurrence.EndAfter, r.WeeklyRecurrence.EndBy, r.WeeklyRecurrence.Occurrence);
        if (r.MonthlyRecurrence != null) return Tuple.Create(r.MonthlyRecurrence.EndAfter, r.MonthlyRecurrence.EndBy, r.MonthlyRecurrence.Occurrence);
        return Tuple.Create(r.YearlyRecurrence.EndAfter, r.YearlyRecurrence.EndBy, r.YearlyRecurrence.Occurrence);
    }

    [Fact]
    public void TimeZones_ComeFromTheNotesZoneItems_OrFromTheLocalZone()
    {
        // Delhi carries both zone items and Local carries none. By the assertions, Z=-5.5 gives
        // +0530 and Z=5 gives -0500, the opposite sign.
        Host objHost = new Host(Write(MailViews, new[] {
            Meeting("Delhi", Start, null, "F", 1, null, Text("StartTimeZone", "Z=-5.5 DO=0 ZX=65 ZN=India"), Text("EndTimeZone", "Z=5 DO=1 DL=3 2 1 11 1 1 ZX=8 ZN=Eastern")),
            Meeting("Local", Start.AddDays(1)) }));

        objHost.Scan(ScanType.Advanced);

        AppointmentItem objDelhi = Raised(objHost, "Delhi");
        Assert.Equal("+0530", objDelhi.StartTimeZoneOffset);
        Assert.StartsWith("(GMT+05:30)", objDelhi.StartTimeZone);
        Assert.Equal("-0500", objDelhi.EndTimeZoneOffset);
        TimeSpan tsLocal = TimeZoneInfo.Local.BaseUtcOffset;
        // The custom hhmm format of TimeSpan writes no sign, so the sign is added by hand. A base
        // offset of minus five hours gives -0500.
        Assert.Equal((tsLocal < TimeSpan.Zero ? "-" : "+") + tsLocal.ToString("hhmm"), Raised(objHost, "Local").StartTimeZoneOffset);
    }

    [Fact]
    public void DateRangeFilter_KeepsOnlyMeetingsThatStartInTheRange()
    {
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsCalFilter = true;
        // The bounds lie one day either side of Start, in local time, so the meeting nine days
        // later is left out.
        objFilter.ObjDateCalFrom = Start.AddDays(-1).ToLocalTime();
        objFilter.ObjDateCalTo = Start.AddDays(1).ToLocalTime();
        Host objHost = new Host(Write(MailViews, new[] { Meeting("In range", Start), Meeting("Too late", Start.AddDays(9)) }));

        objHost.Scan(ScanType.Advanced, objFilter);

        Assert.Equal("In range", Assert.Single(objHost.Calendars).Subject);
    }

    [Fact]
    public void EntriesOfOneSeries_AreRaisedOnce_AndCountedAsDuplicates()
    {
        // Both entries have the same subject, so they share an ApptUNID and count as one series, a
        // week apart.
        Host objHost = new Host(Write(MailViews, new[] { Meeting("Review", Start), Meeting("Review", Start.AddDays(7)) }));

        objHost.Scan(ScanType.Advanced);

        Assert.Single(objHost.Calendars);
        // The duplicate shows up in the count for the ($Meetings) folder, keyed by the appointment
        // class name.
        ClsFolderCompletion objCompletion = objHost.Completions.Single(c => c.m_objFolderID.m_strFolderID == "($Meetings)");
        Assert.Equal(1u, objCompletion.FolderDuplicateEntriesCount[IPMClassType.IPM_APPOINTMENT.ToString()]);
    }
}
