// Stand-in for the host SDK of MailExaminer (TORTEZA.SysMessagingItems): the IDs, folders, mailbox and
// enums that the reader hands to the host. Only the members src/ uses; IDs and folders are [Serializable]
// because ReadNSF saves its state (Mailbox, MailItem and what they hold) with BinaryFormatter.
// Where files of src/ spell one enum member differently, every spelling is here and the spellings that
// name the same thing share one value.
using System;
using System.Collections.Generic;

namespace TORTEZA.SysMessagingItems
{
    [Serializable]
    public class MailboxID
    {
        public string m_strReaderID;
        public string m_strMailboxID;

        public MailboxID(string p_strReaderID, string p_strMailboxID)
        {
            m_strReaderID = p_strReaderID;
            m_strMailboxID = p_strMailboxID;
        }
    }

    [Serializable]
    public class FolderID
    {
        public MailboxID m_objMailboxId;
        public string m_strFolderID;

        public FolderID() { }

        // The folder type is not kept: src/ reads it from Folder.m_FolderType.
        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, FolderType p_objFolderType)
        {
            m_objMailboxId = new MailboxID(p_strReaderID, p_strMailboxID);
            m_strFolderID = p_strFolderID;
        }
    }

    /// <summary>
    /// The ID of a mail. Its unique id is "reader|mailbox|folder|mail", each part escaped with
    /// Uri.EscapeDataString (so a "|" inside a part cannot split it); GetMailIDObject reads it back.
    /// </summary>
    [Serializable]
    public class MailID
    {
        private const char SEPARATOR = '|';

        public FolderID m_objFolderID;
        public string m_strMailID;

        public MailID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID)
        {
            m_objFolderID = new FolderID(p_strReaderID, p_strMailboxID, p_strFolderID, default(FolderType));
            m_strMailID = p_strMailID;
        }

        public string GetUniqueID()
        {
            MailboxID objMailbox = m_objFolderID == null ? null : m_objFolderID.m_objMailboxId;
            return string.Join(SEPARATOR.ToString(),
                Escape(objMailbox == null ? null : objMailbox.m_strReaderID),
                Escape(objMailbox == null ? null : objMailbox.m_strMailboxID),
                Escape(m_objFolderID == null ? null : m_objFolderID.m_strFolderID),
                Escape(m_strMailID));
        }

        public static MailID GetMailIDObject(string p_strUniqueID)
        {
            if (p_strUniqueID == null)
                throw new ArgumentNullException("p_strUniqueID");
            string[] arrParts = p_strUniqueID.Split(SEPARATOR);
            if (arrParts.Length != 4)
                throw new FormatException("Not a unique mail id: " + p_strUniqueID);
            return new MailID(Uri.UnescapeDataString(arrParts[0]), Uri.UnescapeDataString(arrParts[1]),
                Uri.UnescapeDataString(arrParts[2]), Uri.UnescapeDataString(arrParts[3]));
        }

        private static string Escape(string p_strPart)
        {
            return Uri.EscapeDataString(p_strPart ?? string.Empty);
        }
    }

    [Serializable]
    public class AttachmentID
    {
        public string m_strAttachmentID;
        /// <summary>The ID of the item the attachment belongs to.</summary>
        public MailID m_objItemID;

        public AttachmentID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strItemID,
            string p_strAttachmentID)
        {
            m_objItemID = new MailID(p_strReaderID, p_strMailboxID, p_strFolderID, p_strItemID);
            m_strAttachmentID = p_strAttachmentID;
        }

        // The item's class is not kept: src/ never reads it back.
        public AttachmentID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strItemID,
            string p_strAttachmentID, IPMClassType p_objItemClass)
            : this(p_strReaderID, p_strMailboxID, p_strFolderID, p_strItemID, p_strAttachmentID)
        {
        }
    }

    [Serializable]
    public class AppointmentID
    {
        public FolderID m_objFolderID;
        public string strCalendarID;
    }

    [Serializable]
    public class ContactID
    {
        public FolderID m_objFolderID;
        public string strContactID;
    }

    [Serializable]
    public class TaskID
    {
        public FolderID m_objFolderID;
        public string strTaskID;
    }

    [Serializable]
    public class JournalID
    {
        public FolderID m_objFolderID;
        public string strJournalID;
    }

    [Serializable]
    public class NoteID
    {
    }

    [Serializable]
    public class DistributionListID
    {
        public FolderID m_objFolderID;
        public string strDistributionListID;
    }

    [Serializable]
    public class Folder
    {
        public FolderID m_objFolderID;
        public string m_folderPath;
        public string m_strMailboxName;
        public string m_strFolderName;
        public string m_parentFolderID;
        public FolderType m_FolderType;
        public bool m_isSystemFolder;
        public int FolderItemCount;
    }

    [Serializable]
    public class Mailbox
    {
        public MailboxID m_objMailboxID;
        public string m_strMailboxName;

        public Mailbox(MailboxID p_objMailboxID, string p_strMailboxName)
        {
            m_objMailboxID = p_objMailboxID;
            m_strMailboxName = p_strMailboxName;
        }
    }

    /// <summary>A folder and its mails: unique mail id -> path of the mail's EML file.</summary>
    [Serializable]
    public class MailItem
    {
        public Folder FolderObj { get; set; }
        public Dictionary<string, string> MailList;

        public MailItem()
        {
            MailList = new Dictionary<string, string>();
        }
    }

    [Serializable]
    public class ClsFolderCompletion
    {
        public FolderID m_objFolderID;
        public uint m_uiFolderItemsCnt;
        public Dictionary<string, uint> FolderDuplicateEntriesCount;
    }

    [Serializable]
    public class BodyStructure
    {
        public int BodySequence;
        public string BodyType;
        public string BodyValue;
    }

    // Spellings by use in src/: ($Journal) is typed INTERNAL_CALENDAR and ($ToDo) SHARED_NOTES
    // (NSFReaderClass.cs), "Groups" CHAT (SMTPAddressClass.cs), so they share those folders' values.
    public enum FolderType
    {
        Folder = 0, FOLDER_OTHER = Folder, MAIL = Folder,
        Calendar = 1, CALENDER = Calendar, FOLDER_CALENDER = Calendar, PRIVATE_CALENDAR = Calendar,
        Contact = 2, CONTACT = Contact, CONTACTS = Contact, FOLDER_CONTACT = Contact,
        DistributionList = 3, DISTRIBUTIONLIST = DistributionList, FOLDER_GROUP = DistributionList, CHAT = DistributionList,
        Journal = 4, JOURNAL = Journal, FOLDER_JOURNAL = Journal, INTERNAL_CALENDAR = Journal,
        ToDo = 5, TASKS = ToDo, FOLDER_TASK = ToDo, SHARED_NOTES = ToDo,
    }

    public enum IPMClassType
    {
        Mail = 0, Eml = Mail,
        IPM_Appointment = 1, IPM_APPOINTMENT = IPM_Appointment, ipmAppointment = IPM_Appointment, APPOINTMENT = IPM_Appointment,
        ContactClass = 2,
        eIPMDistributionList = 3,
        Task = 4,
        Journal = 5,
        BODYPART = 6,
    }

    public enum AppoinmentType
    {
        AppInAndOut = 0,
        AppCancelled = 1,
        AppAsAccepted = 2,
        AppProposedNewTime = 3,
        AppAsTentative = 4,
        ipmAllDayEvent = 5, ALLDAY_EVENT = ipmAllDayEvent,
    }

    // Notes' RepeatWeekends codes: D, F, M, N.
    public enum MoveRecurrence
    {
        Not_set = 0, NONE = Not_set,
        Delete = 1, DISABLED = Delete,
        NotRepeat = 2, FOLLOWING_WORKDAY = NotRepeat,
        Move = 3, MODIFIED_FOLLOWING_WORKDAY = Move,
    }

    public enum RecType
    {
        Daily = 0, DAY = Daily,
        Weekly = 1, WEEK = Weekly,
        Monthly = 2, MONTH = Monthly,
        Yearly = 3, YEAR = Yearly,
        Custom = 4, CUSTOM = Custom,
    }

    // Notes' RepeatUnit MD (by date) and MP (by position: the n-th weekday).
    public enum RecSubType
    {
        MonthByDate = 0, Monthly_by_day = MonthByDate,
        MonthByWeekDay = 1, Monthly_by_position = MonthByWeekDay,
        YearByMonth = 2,
        CustomYearly = 3,
    }

    public enum Months
    {
        None = 0, January, February, March, April, May, June, July, August, September, October, November, December,
    }

    public enum Importance
    {
        ImportanceNone = 0, Low, Normal, High,
    }

    public enum Status
    {
        NotStarted = 0, InProgress, Complete, Waiting,
    }
}
