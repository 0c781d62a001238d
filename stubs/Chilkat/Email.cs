// Stand-in for Chilkat's mail components: Chilkat.Email of ChilkatDotNet2, on MimeKit.
// Only the members src/ calls; each hands over to MailCore, which holds the semantics.
using System;

namespace Chilkat
{
    public class Email : IDisposable
    {
        private readonly MailCore m_objCore = new MailCore();

        public bool LoadEml(string mimePath) { return m_objCore.LoadEml(mimePath); }
        public bool SetFromMimeText(string mimeText) { return m_objCore.SetFromMimeText(mimeText); }
        public bool SaveEml(string emlFilePath) { return m_objCore.SaveEml(emlFilePath); }

        public string Header { get { return m_objCore.Header; } }
        public void AddHeaderField(string fieldName, string fieldValue) { m_objCore.AddHeaderField(fieldName, fieldValue); }
        public void RemoveHeaderField(string fieldName) { m_objCore.RemoveHeaderField(fieldName); }

        public string Subject { get { return m_objCore.Subject; } set { m_objCore.Subject = value; } }
        public string Body { get { return m_objCore.Body; } set { m_objCore.Body = value; } }
        public string Sender { get { return m_objCore.Sender; } set { m_objCore.Sender = value; } }
        public string From { get { return m_objCore.From; } set { m_objCore.From = value; } }
        public string FromAddress { get { return m_objCore.FromAddress; } set { m_objCore.FromAddress = value; } }
        public string FromName { get { return m_objCore.FromName; } set { m_objCore.FromName = value; } }
        public DateTime LocalDate { get { return m_objCore.LocalDate; } set { m_objCore.LocalDate = value; } }

        public bool AddTo(string friendlyName, string emailAddress) { return m_objCore.AddRecipient("To", friendlyName, emailAddress); }
        public bool AddCC(string friendlyName, string emailAddress) { return m_objCore.AddRecipient("Cc", friendlyName, emailAddress); }
        public bool AddBcc(string friendlyName, string emailAddress) { return m_objCore.AddRecipient("Bcc", friendlyName, emailAddress); }
        public void ClearTo() { m_objCore.ClearRecipients("To"); }
        public void ClearCC() { m_objCore.ClearRecipients("Cc"); }
        public void ClearBcc() { m_objCore.ClearRecipients("Bcc"); }

        public string AddFileAttachment(string path) { return m_objCore.AddFileAttachment(path); }

        public void Dispose() { m_objCore.Dispose(); }
    }
}
