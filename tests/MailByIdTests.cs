// Job: mails and attachments by id (IReader.GetMail / GetMailList, IReader2.GetMail / GetMailList,
// IReader.GetAttachment / GetAttachmentsFromAttachmentIds).
using System;
using System.Linq;
using System.Text;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

/// <summary>
/// Tests that mails and attachments fetched by the ids a scan raised match what the scan raised.
/// They also check that list calls raise each item and return the count, and that unknown ids give
/// nothing.
/// </summary>
public class MailByIdTests
{
    static Host Scanned()
    {
        // Report is in the inbox and is multipart, with a text body and the attachment report.txt.
        // Thanks is in ($Sent) and is plain text.
        Host objHost = new Host(Write(MailViews, new[] {
            Mail("($Inbox)", "Report", "bob@acme.example", "alice@acme.example", new DateTime(2024, 11, 4, 9, 0, 0, DateTimeKind.Utc),
                "Content-Type: multipart/mixed; boundary=\"b1\"\n\n--b1\nContent-Type: text/plain\n\nAttached.\n--b1\n" +
                "Content-Type: text/plain; name=\"report.txt\"\nContent-Disposition: attachment; filename=\"report.txt\"\n\nRevenue 12000\n--b1--\n"),
            Mail("($Sent)", "Thanks", "alice@acme.example", "bob@acme.example", new DateTime(2024, 11, 5, 9, 0, 0, DateTimeKind.Utc), "Content-Type: text/plain\n\nThanks!\n") }));
        objHost.Scan(ScanType.Advanced);
        return objHost;
    }

    /// <summary>
    /// Joins subject, To, sender, body, folder path, unique id and attachment names into one
    /// string, so a single equality check compares them all.
    /// </summary>
    static string Summary(Mail m)
    {
        return m.Subject + "|" + m.To + "|" + m.SenderEmailAddress + "|" + m.Body + "|" + m.m_strFolderPath + "|" + m.m_objMail_ID.GetUniqueID()
            + "|" + string.Join(",", m.Attachments.Cast<Attachment>().Select(a => a.FileName));
    }

    [Fact]
    public void MailsAndAttachmentsFetchedByTheIdsTheScanRaised_EqualWhatTheScanRaised()
    {
        Host objHost = Scanned();
        Mail objReport = objHost.Mails.Single(m => m.Subject == "Report"), objThanks = objHost.Mails.Single(m => m.Subject == "Thanks");

        // Reader1 and Reader2 must each give back the same mail as the scan.
        Assert.Equal(Summary(objReport), Summary(objHost.Reader1.GetMail(objReport.m_objMail_ID)));
        Assert.Equal(Summary(objThanks), Summary(objHost.Reader2.GetMail(Host.Params(), objThanks.m_objMail_ID)));

        Attachment objAttachment = objHost.Reader1.GetAttachment(objHost.Attachments.Single().Attachment_ID);
        Assert.Equal("report.txt", objAttachment.FileName);
        // Trimmed, because the attachment part ends with a newline.
        Assert.Equal("Revenue 12000", Encoding.UTF8.GetString(objAttachment.AsArray).Trim());
    }

    [Fact]
    public void ListCalls_RaiseEachItemAndReturnHowMany()
    {
        Host objHost = Scanned();
        // The ids are taken before the lists are cleared, so everything raised afterwards comes
        // from the list calls.
        MailID[] arrIds = objHost.Mails.Select(m => m.m_objMail_ID).ToArray();
        AttachmentID[] arrAttachmentIds = objHost.Attachments.Select(a => a.Attachment_ID).ToArray();
        objHost.Mails.Clear();
        objHost.Attachments.Clear();

        Assert.Equal(2u, objHost.Reader1.GetMailList(arrIds));
        Assert.Equal(2u, objHost.Reader2.GetMailList(Host.Params(), arrIds));
        Assert.Equal(1u, objHost.Reader1.GetAttachmentsFromAttachmentIds(arrAttachmentIds));

        // Each of the two mail list calls raises both mails, so each subject appears twice.
        Assert.Equal(new[] { "Report", "Report", "Thanks", "Thanks" }, objHost.Mails.Select(m => m.Subject).OrderBy(s => s));
        Assert.Equal("report.txt", Assert.Single(objHost.Attachments).FileName);
    }

    [Fact]
    public void UnknownMailId_GivesNothingAndRaisesNothing_AndAListGoesOnToTheNextId()
    {
        Host objHost = Scanned();
        MailID objReport = objHost.Mails.Single(m => m.Subject == "Report").m_objMail_ID;
        FolderID objInbox = objHost.Folder("Inbox").m_objFolderID;
        // The reader, mailbox and folder parts come from the real inbox, so only the new Guid part
        // matches no mail.
        MailID objUnknown = new MailID(objInbox.m_objMailboxId.m_strReaderID, objInbox.m_objMailboxId.m_strMailboxID, objInbox.m_strFolderID, Guid.NewGuid().ToString());
        AttachmentID objKnown = objHost.Attachments.Single().Attachment_ID;
        // An attachment id placed under the unknown mail.
        AttachmentID objOfUnknownMail = new AttachmentID(objInbox.m_objMailboxId.m_strReaderID, objInbox.m_objMailboxId.m_strMailboxID, objInbox.m_strFolderID, objUnknown.m_strMailID, "x-0-0");
        objHost.Mails.Clear();
        objHost.Attachments.Clear();

        Assert.Null(objHost.Reader1.GetMail(objUnknown));
        Assert.Null(objHost.Reader2.GetMail(Host.Params(), objUnknown));
        // The return values are not checked here. The test only needs nothing to be raised.
        objHost.Reader1.GetMailList(new[] { objUnknown });
        objHost.Reader2.GetMailList(Host.Params(), new[] { objUnknown });
        // The known attachment is raised and counted, while the one under the unknown mail is not.
        Assert.Equal(1u, objHost.Reader1.GetAttachmentsFromAttachmentIds(new[] { objKnown, objOfUnknownMail }));

        Assert.Empty(objHost.Mails);
        Assert.Single(objHost.Attachments);

        // With the unknown id first, the list still goes on and raises Report.
        objHost.Reader1.GetMailList(new[] { objUnknown, objReport });
        Assert.Equal("Report", Assert.Single(objHost.Mails).Subject);
    }
}
