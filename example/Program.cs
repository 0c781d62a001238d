// The host example: does MailExaminer's part and no more. It creates ReadNSF for a database file, subscribes to
// its events, scans (basic, then advanced on a second reader), asks for items by the ids the events carried and
// prints what comes back. The example has no licence, so it runs as the demo version (25 items a folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.NSFReader;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;

/// <summary>
/// Drives two ReadNSF readers over the same database and echoes everything they report.
/// CreateReader wires each reader's events to handlers that print the item and store it in the
/// static lists and single-item fields. Main then reads those stored items to get the ids it passes
/// to GetFolderItems, GetMail, GetAttachment and the IReader2 item calls. Order matters: each
/// lookup reads a field or list that only a scan's event handler fills. The lists are cleared
/// between the two scans so that their first entries come from the advanced reader.
/// </summary>
static class Program
{
    /// <summary>
    /// These three lists are filled by the eGetFolder, eGetMail and eGetAttachment handlers of
    /// whichever reader is scanning, and Main clears them before the second scan.
    /// </summary>
    static readonly List<Folder> Folders = new List<Folder>();
    static readonly List<Mail> Mails = new List<Mail>();
    static readonly List<Attachment> Attachments = new List<Attachment>();
    /// <summary>
    /// Each of these four holds only the last item its event delivered. None is cleared between
    /// scans, so a later event from either reader overwrites it. If no such event came it stays
    /// null, and Main then throws NullReferenceException when reading its id.
    /// </summary>
    static AppointmentItem Appointment;
    static ContactItem Contact;
    static TaskItem Task;
    static JournalItem Journal;

    static int Main(string[] args)
    {
        // Relative paths, including the default database name, resolve against the current working
        // directory, so running from another folder changes which file is read.
        string strDatabase = Path.GetFullPath(args.Length > 0 ? args[0] : "alice.nsf");
        string strOutput = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "nsfreader-example"));
        // One GetParams object serves both scans and every IReader2 call. It sets BASIC mode,
        // checks all item types, and turns the SMTP settings on with a format pattern and a
        // domain.
        GetParams objGetParams = new GetParams { EnumMode = Mode.BASIC, ObjectFilter = new FilterOption
            { ObjChkItemType = new ScanObjectList { bChkAll = true }, bIsSetSMTP = true, SMTPFormat = "FirstName.LastName", DomainName = "acme.example" } };

        Console.WriteLine("== IReader.Scan, basic: " + strDatabase);
        ReadNSF objBasic = CreateReader(strDatabase, Path.Combine(strOutput, "basic"));
        // The result is joined into a string, so whatever type Scan returns is shown through its
        // ToString.
        Console.WriteLine("Scan returned " + ((IReader)objBasic).Scan(new ScanParams { m_objScanType = ScanType.Basic, m_objGetParams = objGetParams }));

        // First throws InvalidOperationException when the basic scan reported no folder named
        // exactly Inbox; the comparison is ordinal and case-sensitive.
        Folder objInbox = Folders.First(f => f.m_strFolderName == "Inbox");
        Console.WriteLine("== IReader2.GetFolderItems: " + objInbox.m_folderPath);
        Console.WriteLine("items: " + ((IReader2)objBasic).GetFolderItems(objGetParams, objInbox.m_objFolderID));

        Console.WriteLine("== IReader.Scan, advanced, on a second reader");
        // Clearing here makes Mails[0] and Attachments[0] below refer to items raised by the
        // advanced reader, not by the basic one.
        Folders.Clear(); Mails.Clear(); Attachments.Clear();
        // Each reader writes under its own subfolder of the output path (basic or advanced), so
        // the two scans' files stay apart.
        ReadNSF objAdvanced = CreateReader(strDatabase, Path.Combine(strOutput, "advanced"));
        Console.WriteLine("Scan returned " + ((IReader)objAdvanced).Scan(new ScanParams { m_objScanType = ScanType.Advanced, m_objGetParams = objGetParams }));

        Console.WriteLine("== Items by id");
        // An advanced scan that raised no mail leaves the list empty, and Mails[0] then throws
        // ArgumentOutOfRangeException.
        Print("IReader.GetMail", ((IReader)objAdvanced).GetMail(Mails[0].m_objMail_ID));
        Attachment objAttachment = ((IReader)objAdvanced).GetAttachment(Attachments[0].Attachment_ID);
        // The bytes are decoded as UTF-8 and trimmed, which reads sensibly only for text
        // attachments; a null AsArray makes GetString throw ArgumentNullException.
        Console.WriteLine("IReader.GetAttachment: " + objAttachment.FileName + ", " + objAttachment.FileSize + " bytes: " + System.Text.Encoding.UTF8.GetString(objAttachment.AsArray).Trim());
        // These lookups go back to the basic reader, using ids from whichever reader last raised
        // each event.
        Print("IReader2.GetCalendar", ((IReader2)objBasic).GetCalendar(objGetParams, Appointment.Appointment_ID));
        Print("IReader2.GetContact", ((IReader2)objBasic).GetContact(objGetParams, Contact.Contact_ID));
        Print("IReader2.GetTask", ((IReader2)objBasic).GetTask(objGetParams, Task.Task_ID));
        Print("IReader2.GetJournal", ((IReader2)objBasic).GetJournal(objGetParams, Journal.Journal_ID));
        return 0;
    }

    static ReadNSF CreateReader(string p_strDatabase, string p_strOutput)
    {
        // CreateDirectory also creates missing parent folders and does nothing when the folder
        // exists, so reruns reuse it.
        Directory.CreateDirectory(p_strOutput);
        ReadNSF objReader = new ReadNSF(new CreateParam { m_strSourcePath = p_strDatabase, m_strDestinationPath = p_strOutput, m_IsDemoVersion = true }, "example");
        objReader.eGetMailbox += m => Console.WriteLine("mailbox: " + m.m_strMailboxName + " (" + m.m_objMailboxID.m_strMailboxID + ")");
        // The cast assumes the folder event carries a Folder; any other type throws
        // InvalidCastException inside the handler.
        objReader.eGetFolder += f => { Folder objFolder = (Folder)f; Folders.Add(objFolder); Console.WriteLine("folder: " + objFolder.m_strFolderName + ", path " + objFolder.m_folderPath + ", " + objFolder.m_FolderType + (objFolder.m_isSystemFolder ? ", system" : "") + ", id " + objFolder.m_objFolderID.m_strFolderID + ", parent " + objFolder.m_parentFolderID); };
        objReader.eGetMail += m => { Mails.Add((Mail)m); Print("mail", (Mail)m); };
        objReader.eGetAttachment += a => { Attachments.Add(a); Console.WriteLine("attachment: " + a.FileName + ", " + a.FileSize + " bytes"); };
        objReader.eventCalendarFound += a => { Appointment = a; Print("calendar", a); };
        objReader.eventContactFound += c => { Contact = c; Print("contact", c); };
        // Cast throws InvalidCastException if Members holds anything but DistListEntry; the
        // members' addresses are joined with "; ".
        objReader.eventDistListFound += d => Console.WriteLine("group: " + d.DLName + ", members " + string.Join("; ", d.Members.Cast<DistListEntry>().Select(e => e.EmailID)));
        objReader.eventTaskFound += t => { Task = t; Print("task", t); };
        objReader.eventJournalFound += j => { Journal = j; Print("journal", j); };
        // Write adds no newline, so progress values run on one line, as in "[10%] [20%] ", until
        // the next WriteLine.
        objReader.eGetPercentage += p => Console.Write("[" + p + "%] ");
        objReader.eFolderItemsCompletion += c => Console.WriteLine("folder done: " + c.m_objFolderID.m_strFolderID + ", " + c.m_uiFolderItemsCnt + " items");
        return objReader;
    }

    static void Print(string p_strWhat, Mail m)
    {
        // The "u" format appends Z but does not convert to UTC, so a local 09:30 still prints as
        // 09:30. BodyFormat 0 is labelled HTML and any other value plain. A null Attachments list
        // becomes an empty one, so the join yields an empty string.
        Console.WriteLine(p_strWhat + ": \"" + m.Subject + "\" from " + m.SenderEmailAddress + " to " + m.To + (string.IsNullOrEmpty(m.CC) ? "" : " cc " + m.CC)
             + ", sent " + m.SentOn.ToString("u") + ", " + (m.BodyFormat == 0 ? "HTML" : "plain") + ", attachments: "
            + string.Join(", ", (m.Attachments ?? new System.Collections.ArrayList()).Cast<Attachment>().Select(a => a.FileName)) + ", folder " + m.m_strFolderPath);
    }

    static void Print(string p_strWhat, AppointmentItem a)
    {
        // RecurrenceString is shown only when IsRecurring is true; otherwise "none" is printed.
        Console.WriteLine(p_strWhat + ": \"" + a.Subject + "\" at " + a.Location + ", " + a.Start.ToString("u") + " - " + a.End.ToString("u") + " (" + a.StartTimeZone + ")"
            + ", chair " + a.Organizer + ", attendees " + a.RequiredAttendees + ", recurrence: " + (a.IsRecurring ? a.RecurrenceString : "none"));
    }

    static void Print(string p_strWhat, ContactItem c)
    {
        Console.WriteLine(p_strWhat + ": " + c.FullName + ", " + c.Email1Address + ", " + c.CompanyName + ", " + c.JobTitle + ", phone " + c.BusinessTelephoneNumber);
    }

    static void Print(string p_strWhat, TaskItem t)
    {
        // The "d" format prints only the short date of the current culture, dropping the time.
        Console.WriteLine(p_strWhat + ": \"" + t.Subject + "\", organizer " + t.Organizer + ", to " + t.To + ", " + t.Status + ", " + t.Importance
            + ", start " + t.StartDate.ToString("d") + ", due " + t.DueDate.ToString("d") + ", categories " + t.Categories);
    }

    static void Print(string p_strWhat, JournalItem j)
    {
        Console.WriteLine(p_strWhat + ": \"" + j.Subject + "\", " + j.Start.ToString("u") + ", " + j.Body + ", categories " + j.Categories);
    }
}
