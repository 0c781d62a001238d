// Job: tasks and journal entries (in folder scans; IReader2.GetTask / GetTaskList, GetJournal / GetJournalList).
using System;
using System.Linq;
using System.Text;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

public class TaskJournalTests
{
    static readonly DateTime Day = new DateTime(2024, 11, 4, 0, 0, 0, DateTimeKind.Utc);

    static string Task(string p_strSubject, DateTime p_dtStart, params string[] p_arrMore)
    {
        return Doc("Task", null, new[] { Text("Subject", p_strSubject), Date("StartDate", p_dtStart), Date("DueDate", p_dtStart.AddDays(10)) }.Concat(p_arrMore).ToArray());
    }

    static string Journal(string p_strSubject, DateTime p_dtDiaryDate)
    {
        return Doc("Journal", null, Text("Subject", p_strSubject), Text("Body", "Notes of " + p_strSubject), Date("DiaryDate", p_dtDiaryDate), Text("Categories", "Projects"));
    }

    [Fact]
    public void TaskAndJournalEntry_AreRaisedWithTheirFields_AndComeBackById()
    {
        Host objHost = new Host(Write(MailViews, new[] {
            Doc("Person", null, Text("FullName", "Bob Smith"), Text("MailAddress", "bob@acme.example")),
            Doc("Person", null, Text("FullName", "Ann Lee"), Text("MailAddress", "ann@acme.example")),
            Task("Prepare budget", Day, Text("Chair", "alice@acme.example"), Text("AltRequiredNames", "CN=Bob Smith/O=Acme", "CN=Ann Lee/O=Acme"),
                Text("Importance", "1"), Text("Categories", "Finance", "Projects"), Text("DueState", "1")),
            Journal("Retrospective", Day.AddHours(17)) }));

        Assert.Equal(1u, objHost.ScanFolder("All To Do's"));
        Assert.Equal(1u, objHost.Reader2.GetFolderItems(Host.Params(), objHost.Folder("Journal").m_objFolderID));

        TaskItem objTask = Assert.Single(objHost.Tasks);
        Assert.Equal("Prepare budget", objTask.Subject);
        Assert.Equal("alice@acme.example", objTask.Organizer);
        Assert.Equal("bob@acme.example; ann@acme.example; ", objTask.To);
        Assert.Equal(Importance.High, objTask.Importance);
        Assert.Equal("Finance,Projects", objTask.Categories);
        Assert.Equal(Status.InProgress, objTask.Status);
        Assert.Equal(Day.ToLocalTime(), objTask.StartDate);
        Assert.Equal(Day.AddDays(10).ToLocalTime(), objTask.DueDate);
        JournalItem objJournal = Assert.Single(objHost.Journals);
        Assert.Equal(new[] { "Retrospective", "Notes of Retrospective", "Projects" }, new[] { objJournal.Subject, objJournal.Body, objJournal.Categories });
        Assert.Equal(Day.AddHours(17).ToLocalTime(), objJournal.Start);

        Assert.Equal("Prepare budget", objHost.Reader2.GetTask(Host.Params(), objTask.Task_ID).Subject);
        JournalItem objJournalById = objHost.Reader2.GetJournal(Host.Params(), objJournal.Journal_ID);
        Assert.Equal(new[] { "Retrospective", "Notes of Retrospective", @"mail.nsf\($Journal)" }, new[] { objJournalById.Subject, objJournalById.Body, objJournalById.FolderPath });
        Assert.Equal(1u, objHost.Reader2.GetTaskList(Host.Params(), new[] { objTask.Task_ID }));
        Assert.Equal(1u, objHost.Reader2.GetJournalList(Host.Params(), new[] { objJournal.Journal_ID }));
        Assert.Equal(2, objHost.Tasks.Count);
        Assert.Equal(2, objHost.Journals.Count);
    }

    [Fact]
    public void AFileItemListingSeveralFiles_GivesEachFileOnce()
    {
        Host objHost = new Host(Write(MailViews, new[] { Task("Collect receipts", Day, "<item name='$FILE'><object><file name='march.txt'><filedata>"
            + Convert.ToBase64String(Encoding.UTF8.GetBytes("March")) + "</filedata></file><file name='april.txt'><filedata>"
            + Convert.ToBase64String(Encoding.UTF8.GetBytes("April")) + "</filedata></file></object></item>") }));

        objHost.Scan(ScanType.Advanced);

        Assert.Equal(new[] { "march.txt|March", "april.txt|April" },
            Assert.Single(objHost.Tasks).Attachments.Cast<Attachment>().Select(a => a.FileName + "|" + Encoding.UTF8.GetString(a.AsArray)));
    }

    [Fact]
    public void TaskStatusAndDates_FollowTheNotesItems()
    {
        Host objHost = new Host(Write(MailViews, new[] {
            Task("Done", Day, Text("DueState", "9"), Date("COMPLETEDDATETIME", Day.AddDays(3))),
            Task("Waiting", Day, Text("DueState", "2")),
            Doc("Task", null, Text("Subject", "Meeting task"), Text("DueState", "0"), Date("DueDateTime", Day.AddDays(5))) }));

        objHost.Scan(ScanType.Advanced);

        TaskItem objDone = objHost.Tasks.Single(t => t.Subject == "Done");
        Assert.Equal(Status.Complete, objDone.Status);
        Assert.True(objDone.Complete);
        Assert.Equal(Day.AddDays(3).ToLocalTime(), objDone.DateCompleted);
        Assert.Equal(Status.Waiting, objHost.Tasks.Single(t => t.Subject == "Waiting").Status);
        TaskItem objMeetingTask = objHost.Tasks.Single(t => t.Subject == "Meeting task");
        Assert.Equal(Status.NotStarted, objMeetingTask.Status);
        Assert.Equal(Day.AddDays(5).ToLocalTime(), objMeetingTask.DueDate);
    }

    [Fact]
    public void DateRangeFilters_KeepOnlyTasksAndJournalEntriesInTheirRanges()
    {
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsTaskFilter = objFilter.bIsJournalFilter = true;
        objFilter.ObjDateTaskFrom = objFilter.ObjJournalFrom = Day.AddDays(-1).ToLocalTime();
        objFilter.ObjDateTaskTo = objFilter.ObjJournalTo = Day.AddDays(1).ToLocalTime();
        Host objHost = new Host(Write(MailViews, new[] { Task("Now", Day), Task("Later", Day.AddDays(30)), Journal("Today", Day.AddHours(9)), Journal("Last year", Day.AddYears(-1)) }));

        objHost.Scan(ScanType.Advanced, objFilter);

        Assert.Equal("Now", Assert.Single(objHost.Tasks).Subject);
        Assert.Equal("Today", Assert.Single(objHost.Journals).Subject);
    }

    [Fact]
    public void JournalTemplateDatabase_IsScannedAsAllDocuments()
    {
        Host objHost = new Host(Write("<view name='($All)' selection='*'/>", new[] { Journal("Monday", Day), Journal("Tuesday", Day.AddDays(1)) }, "StdR8Journal"));

        Assert.True(objHost.Scan(ScanType.Advanced));

        Assert.Equal("All Documents", Assert.Single(objHost.Folders).m_strFolderName);
        Assert.Equal(new[] { "Monday", "Tuesday" }, objHost.Journals.Select(j => j.Subject));
    }
}
