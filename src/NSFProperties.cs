/*
 * Holds one mail's data as public fields with no logic or checks. A field nobody assigns keeps its
 * default: the strings and the list read as null, Importance as 0, ReturnReceiptStatus as false
 * and each date as DateTime.MinValue.
 */
using System;
using System.Collections;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// Properties of a Notes mail that the EML builders (AddMailTableData, createEml) collect
    /// </summary>
    public class NSFProperties
    {
        public string EmlPath;
        public string Subject;
        public string Body;
        /// <summary>
        /// An untyped ArrayList: nothing here fixes what its items are, so each reader must cast
        /// them.
        /// </summary>
        public ArrayList Attachmentlist;
        public string From;
        public string FromAddr;
        public string SendTo;
        public string CopyTo;
        public string BlindCopyTo;
        public string MessageId;
        public string InetHeader;
        public string ConfidentialString;
        public string Received;
        public int Importance;
        public bool ReturnReceiptStatus;
        public DateTime DeliveredDate;
        public DateTime PostedDate;
        public DateTime ForwardedDate;
        public DateTime OriginalModTime;
        public DateTime SentToRepositoryDate;
        public DateTime RevisionsDate;
        public DateTime DisplayDate;
        public DateTime FollowUpDate;
        public DateTime FollowUpTime;
        public DateTime DocCreatedDate;
    }
}
