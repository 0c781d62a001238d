// Stand-in for the host SDK of MailExaminer (TORTEZA.Reader, TORTEZA.Reader.Reader2): the interfaces through
// which the host drives a reader plug-in, and the events by which the reader hands items back. The events
// are members of the interfaces, so a host that holds only an IReader/IReader2 can subscribe.
using System;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Reader
{
    public delegate void MailboxFound(Mailbox p_objMailbox);
    /// <summary>Raised with a Folder.</summary>
    public delegate void FolderFound(object p_objFolder);
    /// <summary>Raised with a Mail.</summary>
    public delegate void MailFound(object p_objMail);
    public delegate void AttachmentFound(Attachment p_objAttachment);
    public delegate void CalendarFound(AppointmentItem p_objAppointment);
    public delegate void ContactFound(ContactItem p_objContact);
    public delegate void DistributionListFound(DistListItem p_objDistList);
    public delegate void TaskFound(TaskItem p_objTask);
    public delegate void JournalFound(JournalItem p_objJournal);
    public delegate void NoteFound(NoteItem p_objNote);
    /// <summary>Percent of the current folder done; -100 when the encrypted copy could not be made.</summary>
    public delegate void UpdatePercentage(int p_iPercent);
    public delegate void FolderItemsCompletion(ClsFolderCompletion p_objCompletion);

    public interface IReader
    {
        event MailboxFound eGetMailbox;
        event FolderFound eGetFolder;
        event MailFound eGetMail;
        event AttachmentFound eGetAttachment;
        event UpdatePercentage eGetPercentage;
        event FolderItemsCompletion eFolderItemsCompletion;

        Guid m_ReaderGuid { get; set; }
        string m_strSrcFilePath { get; set; }
        string m_strDestFolderPath { get; set; }

        Guid GetReaderGuid();
        string GetReaderSubType();
        bool Scan(ScanParams p_objScanParams);
        uint GetAllMailBoxes();
        uint GetAllFolders(MailboxID p_objMailboxID);
        uint GetFolderItems(FolderID p_objFolderID);
        Mail GetMail(MailID p_objMailID);
        uint GetMailList(MailID[] p_objMailIDs);
        Attachment GetAttachment(AttachmentID p_objAttachmentID);
        uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIDs);
        bool Serialize(string p_strSerialiseFilePath);
        bool DeSerialize(string p_strDeSerialiseFilePath);
        bool StopProcess();
        void Reset();
    }
}

namespace TORTEZA.Reader.Reader2
{
    public interface IReader2
    {
        event CalendarFound eventCalendarFound;
        event ContactFound eventContactFound;
        event DistributionListFound eventDistListFound;
        event TaskFound eventTaskFound;
        event JournalFound eventJournalFound;
        event NoteFound eventNoteFound;

        uint GetFolderItems(GetParams p_objGetParams, FolderID p_objFolderID);
        Mail GetMail(GetParams p_objGetParams, MailID p_objMailID);
        uint GetMailList(GetParams p_objGetParams, MailID[] p_objMailIDs);
        AppointmentItem GetCalendar(GetParams p_objGetParams, AppointmentID p_objAppointmentID);
        uint GetCalendarList(GetParams p_objGetParams, AppointmentID[] p_objAppointmentIDs);
        ContactItem GetContact(GetParams p_objGetParams, ContactID p_objContactID);
        uint GetContactList(GetParams p_objGetParams, ContactID[] p_objContactIDs);
        DistListItem GetDistributionList(GetParams p_objGetParams, DistributionListID p_objDistributionListID);
        uint GetDistributionItemsList(GetParams p_objGetParams, DistributionListID[] p_objDistributionListIDs);
        TaskItem GetTask(GetParams p_objGetParams, TaskID p_objTaskID);
        uint GetTaskList(GetParams p_objGetParams, TaskID[] p_objTaskIDs);
        JournalItem GetJournal(GetParams p_objGetParams, JournalID p_objJournalID);
        uint GetJournalList(GetParams p_objGetParams, JournalID[] p_objJournalIDs);
        NoteItem GetNote(GetParams p_objGetParams, NoteID p_objNoteID);
        uint GetNoteList(GetParams p_objGetParams, NoteID[] p_objNoteIDs);
    }
}
