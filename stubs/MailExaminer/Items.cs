// Stand-in for the host SDK of MailExaminer (TORTEZA.SysMessagingItems): the item classes the reader fills
// (mail, appointment, contact, group, task, journal entry, attachment) and an appointment's recurrence.
// Only the members src/ uses; all [Serializable], like the IDs they hold.
using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    [Serializable]
    public class Mail
    {
        public MailID m_objMail_ID;
        public IPMClassType m_objIPMClassType;
        public string m_strEMLFilePath;
        public string m_strFolderPath;
        public Hashtable m_objCustomPropertiesHash;

        public string MessageClass { get; set; }
        public string IPMClass { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string HTMLBody { get; set; }
        public int BodyFormat { get; set; }
        public int InternetCodepage { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string ReplyTo { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public string TransportMessageHeader { get; set; }
        public string InternetMessageID { get; set; }
        public int Importance { get; set; }
        public int Size { get; set; }
        public bool UnRead { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        public DateTime SentOn { get; set; }
        public DateTime ReceivedDateTime { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class Attachment
    {
        public AttachmentID Attachment_ID { get; set; }
        public string DisplayName { get; set; }
        public string FileName { get; set; }
        public string PathName { get; set; }
        public string Extension { get; set; }
        public string ContentID { get; set; }
        public int FileSize { get; set; }
        public byte[] AsArray { get; set; }
        public bool Hidden { get; set; }
        public bool AttachmentContactPhoto { get; set; }
    }

    [Serializable]
    public class AppointmentItem
    {
        public IPMClassType m_objIPMClassType;

        public AppointmentID Appointment_ID { get; set; }
        public string IPMClass { get; set; }
        public string FolderPath { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Location { get; set; }
        public string Organizer { get; set; }
        public string SenderName { get; set; }
        public string To { get; set; }
        public string BCC { get; set; }
        public string RequiredAttendees { get; set; }
        public string OptionalAttendees { get; set; }
        public string Resources { get; set; }
        public string Categories { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public int Duration { get; set; }
        public bool AllDayEvent { get; set; }
        public string StartTimeZone { get; set; }
        public string StartTimeZoneOffset { get; set; }
        public string EndTimeZone { get; set; }
        public string EndTimeZoneOffset { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public int BusyStatus { get; set; }
        public int Sensitivity { get; set; }
        public bool IsPrivate { get; set; }
        public int Importance { get; set; }
        public AppoinmentType AppoinmentType { get; set; }
        public int NetMeetingType { get; set; }
        public bool IsOnlineMeeting { get; set; }
        public string MeetingRoomName { get; set; }
        public string MeetingPassword { get; set; }
        public string CallInInformation { get; set; }
        public string ConferenceURL { get; set; }
        public string ResponseType { get; set; }
        public string MarkAvailable { get; set; }
        public string RoomToReserve { get; set; }
        public string ReturnReceipt { get; set; }
        public string Sign { get; set; }
        public string Encrypt { get; set; }
        public string DeliveryReport { get; set; }
        public string DeliveryPriority { get; set; }
        public string PreventCounter { get; set; }
        public string PreventDelegate { get; set; }
        public string NotifyMe { get; set; }
        public bool IsRecurring { get; set; }
        /// <summary>0 daily, 1 weekly, 2 monthly, 3 yearly, 4 custom.</summary>
        public int RecurrenceType { get; set; }
        public Recurrence RecurrenceObject { get; set; }
        /// <summary>The recurrence in words, set by MailManipulator.SetRecurrenceString.</summary>
        public string RecurrenceString { get; set; }
        public string ICSPath { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        public int Size { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class Recurrence
    {
        public RecType RecurrencePattern { get; set; }
        public RecType m_RecurrencePattern
        {
            get { return RecurrencePattern; }
            set { RecurrencePattern = value; }
        }
        /// <summary>The pattern as text (sic: one src/ file spells it so).</summary>
        public string RecurreneType
        {
            get { return RecurrencePattern.ToString(); }
            set { RecurrencePattern = (RecType)Enum.Parse(typeof(RecType), value, true); }
        }
        public DateTime RecurrenceStartDate { get; set; }
        public DateTime RecurrenceEndDate { get; set; }
        /// <summary>Minutes.</summary>
        public int Duration { get; set; }
        /// <summary>The occurrence dates, comma-separated.</summary>
        public string RepeatDates { get; set; }
        public MoveRecurrence MoveRecurrence { get; set; }
        public Daily DailyRecurrence { get; set; }
        public Weekly WeeklyRecurrence { get; set; }
        public Monthly MonthlyRecurrence { get; set; }
        public Yearly YearlyRecurrence { get; set; }
        public Custom CustomRecurrence { get; set; }
    }

    [Serializable]
    public class Daily
    {
        public int Interval { get; set; }
        public string RepeatforUnit { get; set; }
        public int Occurrence { get; set; }
        public bool NoEndDate { get; set; }
        public bool EndAfter { get; set; }
        public bool EndBy { get; set; }
    }

    [Serializable]
    public class Weekly
    {
        public int Interval { get; set; }
        /// <summary>Notes weekday numbers (0 Sunday ... 6 Saturday), ';'-separated.</summary>
        public string WeekDays { get; set; }
        public string RepeatforUnit { get; set; }
        public int Occurrence { get; set; }
        public bool NoEndDate { get; set; }
        public bool EndAfter { get; set; }
        public bool EndBy { get; set; }
    }

    [Serializable]
    public class Monthly
    {
        public RecSubType RecSubType { get; set; }
        public int Interval { get; set; }
        /// <summary>Days of the month, ';'-separated (by date).</summary>
        public string DayOfMonth { get; set; }
        /// <summary>Week of the month, 1..4, 5 = last (by position).</summary>
        public int Week { get; set; }
        /// <summary>Notes weekday numbers (0 Sunday ... 6 Saturday), ';'-separated (by position).</summary>
        public string Week_Day { get; set; }
        public string RepeatforUnit { get; set; }
        public int Occurrence { get; set; }
        public bool NoEndDate { get; set; }
        public bool EndAfter { get; set; }
        public bool EndBy { get; set; }
    }

    [Serializable]
    public class Yearly
    {
        public RecSubType RecSubType { get; set; }
        public int Interval { get; set; }
        public Months MonthOfYearEnum { get; set; }
        public string DayOfMonth { get; set; }
        public string RepeatforUnit { get; set; }
        public int Occurrence { get; set; }
        public bool NoEndDate { get; set; }
        public bool EndAfter { get; set; }
        public bool EndBy { get; set; }
    }

    [Serializable]
    public class Custom
    {
        public string RepeatStartDates { get; set; }
        public string RepeatEndDates { get; set; }
    }

    [Serializable]
    public class ContactItem
    {
        public IPMClassType m_objIPMClassType;
        public Hashtable m_objCustomPropertiesHash;

        public ContactID Contact_ID { get; set; }
        public string FoldePath { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        public string Location { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
        public string Suffix { get; set; }
        public string Title { get; set; }
        public string ShortName { get; set; }
        public string PhoneticName { get; set; }
        public string Spouse { get; set; }
        public string Children { get; set; }
        public string CompanyName { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string ManagerName { get; set; }
        public string AssistantName { get; set; }
        public string AssistantTelephoneNumber { get; set; }
        public string WebPage { get; set; }
        public string Blogsite { get; set; }
        public string Confidential { get; set; }
        public DateTime Birthday { get; set; }
        public DateTime Anniversary { get; set; }
        public string Email1Address { get; set; }
        public string Email2Address { get; set; }
        public string Email3Address { get; set; }
        public string Email4Address { get; set; }
        public string Email5Address { get; set; }
        public string Email1LabelName { get; set; }
        public string Email2LabelName { get; set; }
        public string Email3LabelName { get; set; }
        public string Email4LabelName { get; set; }
        public string Email5LabelName { get; set; }
        public string primaryAddress { get; set; }
        public string InternetFreeBusyAddress { get; set; }
        public string MailDomain { get; set; }
        public string MessagingID { get; set; }
        public string ListDescription { get; set; }
        public string ViewDisplayNameFormat { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Business2TelephoneNumber { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeTelephoneNumber { get; set; }
        public string Home2TelephoneNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string PrimaryTelephoneNumber { get; set; }
        public string OfficeFAXPhoneNumber { get; set; }
        public string PagerNumber { get; set; }
        public string PagerLabelName { get; set; }
        public string Phone1Number { get; set; }
        public string Phone2Number { get; set; }
        public string Phone3Number { get; set; }
        public string Phone4Number { get; set; }
        public string Phone5Number { get; set; }
        public string Phone6Number { get; set; }
        public string Phone7Number { get; set; }
        public string Phone8Number { get; set; }
        public string Phone9Number { get; set; }
        public string Phone10Number { get; set; }
        public string Phone1LabelName { get; set; }
        public string Phone2LabelName { get; set; }
        public string Phone3LabelName { get; set; }
        public string Phone4LabelName { get; set; }
        public string Phone5LabelName { get; set; }
        public string Phone6LabelName { get; set; }
        public string Phone7LabelName { get; set; }
        public string Phone8LabelName { get; set; }
        public string Phone9LabelName { get; set; }
        public string Phone10LabelName { get; set; }
        public string BusinessAddress { get; set; }
        public string BusinessAddressStreet { get; set; }
        public string BusinessAddressCity { get; set; }
        public string BusinessAddressState { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string BusinessAddressCountry { get; set; }
        public string HomeAddress { get; set; }
        public string HomeAddressStreet { get; set; }
        public string HomeAddressCity { get; set; }
        public string HomeAddressState { get; set; }
        public string HomeAddressPostalCode { get; set; }
        public string HomeAddressCountry { get; set; }
        public string OtherAddressStreet { get; set; }
        public string OtherAddressCity { get; set; }
        public string OtherAddressState { get; set; }
        public string OtherAddressPostalCode { get; set; }
        public string OtherAddressCountry { get; set; }
        public string BusinessLabel { get; set; }
        public string PersonalLabel { get; set; }
        public string OtherLabel { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom1label { get; set; }
        public string Custom2label { get; set; }
        public string Custom3label { get; set; }
        public string certificate { get; set; }
        public string FlatNameKey { get; set; }
        public string Briefcase { get; set; }
        public string Logo { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        public DateTime DeferredDeliveryTime { get; set; }
        public int Size { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class DistListItem
    {
        public IPMClassType m_objIPMClassType;

        public DistributionListID DistList_ID { get; set; }
        public string DLName { get; set; }
        public string DisplayNamePrefix { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        /// <summary>DistListEntry objects.</summary>
        public ArrayList Members { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        public DateTime DeferredDeliveryTime { get; set; }
        public int Size { get; set; }
    }

    [Serializable]
    public class DistListEntry
    {
        public string Name { get; set; }
        public string EmailID { get; set; }
    }

    [Serializable]
    public class TaskItem
    {
        public IPMClassType m_objIPMClassType;
        public Hashtable m_objCustomPropertiesHash;

        public TaskID Task_ID { get; set; }
        public string FolderPath { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Organizer { get; set; }
        public string SenderName { get; set; }
        public string AssignedTo { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string Categories { get; set; }
        public Importance Importance { get; set; }
        public string Priority { get; set; }
        public Status Status { get; set; }
        public bool Complete { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime DateCompleted { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }
        public string AlarmDays { get; set; }
        public string AlarmSendTo { get; set; }
        /// <summary>"True" or "False".</summary>
        public string IsRecurring { get; set; }
        public string RepeatUnit { get; set; }
        public bool Encrypt { get; set; }
        public bool Sign { get; set; }
        public bool Private { get; set; }
        public bool UnRead { get; set; }
        public bool ReadReceiptRequested { get; set; }
        public string DeliveryReport { get; set; }
        public string DeliveryPriority { get; set; }
        public string PreventCounter { get; set; }
        public string PreventDelegate { get; set; }
        public DateTime SentOn { get; set; }
        public DateTime ReceivedTime { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        public int Size { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class JournalItem
    {
        public IPMClassType m_objIPMClassType;

        public JournalID Journal_ID { get; set; }
        public string FolderPath { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string Categories { get; set; }
        public DateTime Start { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime LastModificationTime { get; set; }
        public int Size { get; set; }
        public ArrayList Attachments { get; set; }
    }

    [Serializable]
    public class NoteItem
    {
    }
}
