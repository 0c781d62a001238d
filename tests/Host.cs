// Test helper: does the host's part (MailExaminer), without a licence (the demo version, as the example): creates ReadNSF for a database file, subscribes to every event
// and keeps what each brings.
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
/// Each list keeps every item its event brings, across all calls. Host never clears them; tests do
/// that themselves.
/// </summary>
class Host
{
    public readonly ReadNSF Reader;
    public readonly string Output;
    public readonly List<Mailbox> Mailboxes = new List<Mailbox>();
    public readonly List<Folder> Folders = new List<Folder>();
    public readonly List<Mail> Mails = new List<Mail>();
    public readonly List<Attachment> Attachments = new List<Attachment>();
    public readonly List<AppointmentItem> Calendars = new List<AppointmentItem>();
    public readonly List<ContactItem> Contacts = new List<ContactItem>();
    public readonly List<DistListItem> Groups = new List<DistListItem>();
    public readonly List<TaskItem> Tasks = new List<TaskItem>();
    public readonly List<JournalItem> Journals = new List<JournalItem>();
    public readonly List<ClsFolderCompletion> Completions = new List<ClsFolderCompletion>();
    public readonly List<int> Percentages = new List<int>();

    public Host(string p_strDatabase, bool p_bIsDemoVersion = true, string p_strOutput = null)
    {
        Output = p_strOutput ?? NotesFile.NewFolder();
        // The demo version is the default, and tests rely on it capping a folder at 25 items.
        Reader = new ReadNSF(new CreateParam { m_strSourcePath = p_strDatabase, m_strDestinationPath = Output, m_IsDemoVersion = p_bIsDemoVersion }, "test-key");
        Subscribe();
    }

    /// <summary>
    /// Output stays null here, so tests that read Output need the other constructor.
    /// </summary>
    public Host(ReadNSF p_objReader)
    {
        Reader = p_objReader;
        Subscribe();
    }

    void Subscribe()
    {
        Reader.eGetMailbox += Mailboxes.Add;
        // These casts throw InvalidCastException if the event brings another type.
        Reader.eGetFolder += f => Folders.Add((Folder)f);
        Reader.eGetMail += m => Mails.Add((Mail)m);
        Reader.eGetAttachment += Attachments.Add;
        Reader.eventCalendarFound += Calendars.Add;
        Reader.eventContactFound += Contacts.Add;
        Reader.eventDistListFound += Groups.Add;
        Reader.eventTaskFound += Tasks.Add;
        Reader.eventJournalFound += Journals.Add;
        Reader.eFolderItemsCompletion += Completions.Add;
        Reader.eGetPercentage += Percentages.Add;
    }

    public IReader Reader1 { get { return Reader; } }
    public IReader2 Reader2 { get { return Reader; } }

    /// <summary>A filter that reads every item type; the test sets the rest.</summary>
    public static FilterOption AllItems() { return new FilterOption { ObjChkItemType = new ScanObjectList { bChkAll = true } }; }

    /// <summary>
    /// A null filter becomes AllItems, so every item type is read.
    /// </summary>
    public static GetParams Params(FilterOption p_objFilter = null) { return new GetParams { EnumMode = Mode.BASIC, ObjectFilter = p_objFilter ?? AllItems() }; }

    public bool Scan(ScanType p_objType, FilterOption p_objFilter = null)
    {
        return Reader1.Scan(new ScanParams { m_objScanType = p_objType, m_objGetParams = Params(p_objFilter) });
    }

    /// <summary>
    /// Returns the first exact, case-sensitive match; throws InvalidOperationException when none
    /// matches.
    /// </summary>
    public Folder Folder(string p_strName) { return Folders.First(f => f.m_strFolderName == p_strName); }

    /// <summary>Basic scan, then the items of one folder through IReader2.GetFolderItems.</summary>
    public uint ScanFolder(string p_strFolderName, FilterOption p_objFilter = null)
    {
        // The basic scan must come first so the folder is in Folders and its id can be looked up.
        // Its result is ignored.
        Scan(ScanType.Basic, p_objFilter);
        return Reader2.GetFolderItems(Params(p_objFilter), Folder(p_strFolderName).m_objFolderID);
    }
}
