// Stand-in for Chilkat's mail components: CHILKATMAILLib2.ChilkatEmail2, the interop class of the
// Chilkat Mail ActiveX, on MimeKit. Only the members src/ calls, with the ActiveX shapes (int for
// success and yes/no results, byte data as object, the lower-case names subject, fromName, charset);
// each hands over to Chilkat.MailCore, which holds the semantics.
using System;
using Chilkat;

namespace CHILKATMAILLib2
{
    public class ChilkatEmail2
    {
        private readonly MailCore m_objCore;

        public ChilkatEmail2() : this(new MailCore()) { }
        private ChilkatEmail2(MailCore p_objCore) { m_objCore = p_objCore; }

        public int LoadEml(string filename) { return m_objCore.LoadEml(filename) ? 1 : 0; }
        public int SaveEml(string filename) { return m_objCore.SaveEml(filename) ? 1 : 0; }

        public string Header { get { return m_objCore.Header; } }
        public int NumHeaderFields { get { return m_objCore.NumHeaderFields; } }
        public string GetHeaderFieldName(int index) { return m_objCore.GetHeaderFieldName(index); }
        public string GetHeaderField(string fieldName) { return m_objCore.GetHeaderField(fieldName); }
        public void AddHeaderField(string fieldName, string fieldValue) { m_objCore.AddHeaderField(fieldName, fieldValue); }
        public void RemoveHeaderField(string fieldName) { m_objCore.RemoveHeaderField(fieldName); }

        public string subject { get { return m_objCore.Subject; } set { m_objCore.Subject = value; } }
        public string From { get { return m_objCore.From; } set { m_objCore.From = value; } }
        public string FromAddress { get { return m_objCore.FromAddress; } set { m_objCore.FromAddress = value; } }
        public string fromName { get { return m_objCore.FromName; } set { m_objCore.FromName = value; } }
        public string ReplyTo { get { return m_objCore.ReplyTo; } }
        public DateTime LocalDate { get { return m_objCore.LocalDate; } set { m_objCore.LocalDate = value; } }
        public string charset { get { return m_objCore.Charset; } set { m_objCore.Charset = value; } }

        public int NumTo { get { return m_objCore.NumRecipients("To"); } }
        public int NumCC { get { return m_objCore.NumRecipients("Cc"); } }
        public int NumBcc { get { return m_objCore.NumRecipients("Bcc"); } }
        public string GetTo(int index) { return m_objCore.GetRecipient("To", index); }
        public string GetCC(int index) { return m_objCore.GetRecipient("Cc", index); }
        public string GetBcc(int index) { return m_objCore.GetRecipient("Bcc", index); }

        public string Body { get { return m_objCore.Body; } set { m_objCore.Body = value; } }
        public int HasPlainTextBody() { return m_objCore.HasPlainTextBody() ? 1 : 0; }
        public int HasHtmlBody() { return m_objCore.HasHtmlBody() ? 1 : 0; }
        public string GetPlainTextBody() { return m_objCore.GetPlainTextBody(); }
        public string GetHtmlBody() { return m_objCore.GetHtmlBody(); }

        public string AddFileAttachment(string fileName) { return m_objCore.AddFileAttachment(fileName); }
        public int SetAttachmentFilename(int index, string filename) { return m_objCore.SetAttachmentFilename(index, filename) ? 1 : 0; }
        public int NumAttachments { get { return m_objCore.NumAttachments; } }
        public string GetAttachmentFilename(int index) { return m_objCore.GetAttachmentFilename(index); }
        public int GetAttachmentSize(int index) { return m_objCore.GetAttachmentSize(index); }
        public object GetAttachmentData(int index) { return m_objCore.GetAttachmentData(index); }
        public string GetAttachmentContentID(int index) { return m_objCore.GetAttachmentContentID(index); }

        public int NumRelatedItems { get { return m_objCore.NumRelatedItems; } }
        public string GetRelatedFilename(int index) { return m_objCore.GetRelatedFilename(index); }
        public object GetRelatedData(int index) { return m_objCore.GetRelatedData(index); }
        public string GetRelatedContentID(int index) { return m_objCore.GetRelatedContentID(index); }

        public int NumAttachedMessages { get { return m_objCore.NumAttachedMessages; } }
        public ChilkatEmail2 GetAttachedMessage(int index)
        {
            MailCore objCore = m_objCore.GetAttachedMessage(index);
            return objCore != null ? new ChilkatEmail2(objCore) : null;
        }
    }
}
