// Job: extract a folder's mails (IReader.Scan advanced, IReader.GetFolderItems, IReader2.GetFolderItems).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

public class MailExtractionTests
{
    /// <summary>
    /// Given in UTC. Raised dates come back in local time, so expected dates call ToLocalTime.
    /// </summary>
    static readonly DateTime Monday = new DateTime(2024, 11, 4, 8, 30, 0, DateTimeKind.Utc);

    /// <summary>
    /// Day 0 keeps the plain subject; any other day appends its number ("Quarterly report 3") and
    /// shifts the date, so several copies stay apart. The folder can be set to Trash or Sent.
    /// </summary>
    static string PlainWithAttachment(string p_strFolders = "($Inbox)", int p_iDay = 0)
    {
        return Mail(p_strFolders, "Quarterly report" + (p_iDay == 0 ? "" : " " + p_iDay), "bob@acme.example", "alice@acme.example", Monday.AddDays(p_iDay),
            "Content-Type: multipart/mixed; boundary=\"b1\"\n\n--b1\nContent-Type: text/plain\n\nReport attached.\n--b1\n" +
            "Content-Type: text/plain; name=\"report.txt\"\nContent-Disposition: attachment; filename=\"report.txt\"\n\nRevenue 12000\n--b1--\n");
    }

    static string HtmlMail()
    {
        // One day after Monday, inside the date window of the filter test.
        return Mail("($Inbox)", "Newsletter", "dave@partner.example", "alice@acme.example", Monday.AddDays(1),
            "Content-Type: text/html; charset=UTF-8\n\n<html><body><p>News</p></body></html>\n");
    }

    static string RichTextMail()
    {
        // Built from Notes fields, a rich text body and an attached file rather than MIME; its
        // fields must still come out as for a MIME mail.
        return Doc("Memo", "($Inbox)", Text("Subject", "Kick-off notes"), Text("From", "bob@acme.example"), Text("SendTo", "alice@acme.example"),
            Date("DeliveredDate", Monday.AddDays(2)), RichText("Body", "The plan is attached."), Attached("plan.txt", "Phase 1"));
    }

    /// <summary>
    /// Fails unless exactly one raised mail has this subject.
    /// </summary>
    static Mail Raised(Host p_objHost, string p_strSubject) { return Assert.Single(p_objHost.Mails, m => m.Subject == p_strSubject); }

    [Fact]
    public void AdvancedScan_RaisesEachMailOnceWithItsFieldsAndAttachments_AndWritesEmlFiles()
    {
        Host objHost = new Host(Write(MailViews, new[] { PlainWithAttachment(), HtmlMail(), RichTextMail() }));

        Assert.True(objHost.Scan(ScanType.Advanced));

        Assert.Equal(3, objHost.Mails.Count);
        Mail objPlain = Raised(objHost, "Quarterly report");
        Assert.Equal("alice@acme.example", objPlain.To);
        Assert.Equal("bob@acme.example", objPlain.SenderEmailAddress);
        // The UTC delivery time comes back converted to local time.
        Assert.Equal(Monday.ToLocalTime(), objPlain.ReceivedDateTime);
        // BodyFormat is 1 for this plain text mail and 0 for the HTML one below.
        Assert.Equal(1, objPlain.BodyFormat);
        Assert.Contains("Report attached.", objPlain.Body);
        Assert.Equal("report.txt", Assert.Single(objPlain.Attachments.Cast<Attachment>()).FileName);
        Assert.Equal(@"\\mail.nsf\Inbox\", objPlain.m_strFolderPath);

        Mail objHtml = Raised(objHost, "Newsletter");
        Assert.Equal(0, objHtml.BodyFormat);
        Assert.Contains("<p>News</p>", objHtml.HTMLBody);
        Assert.Empty(objHtml.Attachments);

        Mail objRichText = Raised(objHost, "Kick-off notes");
        Assert.Equal("alice@acme.example", objRichText.To);
        Assert.Equal(Monday.AddDays(2).ToLocalTime(), objRichText.ReceivedDateTime);
        Assert.Contains("The plan is attached.", objRichText.Body);
        Assert.Equal("plan.txt", Assert.Single(objRichText.Attachments.Cast<Attachment>()).FileName);

        // Every raised mail has its EML file on disk.
        Assert.All(objHost.Mails, m => Assert.True(File.Exists(m.m_strEMLFilePath)));
        Assert.Equal(new[] { "plan.txt", "report.txt" }, objHost.Attachments.Select(a => a.FileName).OrderBy(n => n));
        // The Inbox completion reports all three mails.
        Assert.Equal(3u, objHost.Completions.Single(c => c.m_objFolderID.m_strFolderID == "($Inbox)").m_uiFolderItemsCnt);
        Assert.Contains(objHost.Percentages, p => p > 0);
    }

    [Fact]
    public void SenderWithADisplayName_GivesItsAddress()
    {
        // The display name is dropped and only the address is kept.
        Host objHost = new Host(Write(MailViews, new[] { Mail("($Inbox)", "Lunch", "Bob Smith <bob@acme.example>", "alice@acme.example", Monday, "Content-Type: text/plain\n\nNoon?\n") }));

        objHost.Scan(ScanType.Advanced);

        Assert.Equal("bob@acme.example", Raised(objHost, "Lunch").SenderEmailAddress);
    }

    [Fact]
    public void NotesNameRecipients_WithoutAnSmtpFormat_StayInToAndCc()
    {
        Host objHost = new Host(Write(MailViews, new[] { Mail("($Inbox)", "Ops sync", "bob@acme.example", "CN=Olga Petrova/OU=Ops/O=Contoso", Monday,
            "Content-Type: text/plain\n\nAgenda.\n", Text("CopyTo", "CN=Karl Meyer/OU=Finance/O=Contoso", "carol@acme.example")) }));

        objHost.Scan(ScanType.Advanced);

        Mail objMail = Raised(objHost, "Ops sync");
        Assert.Equal("CN=Olga Petrova/OU=Ops/O=Contoso", objMail.To);
        // The two CopyTo values are joined with ", ". Without an SMTP format, the Notes names are
        // kept whole.
        Assert.Equal("CN=Karl Meyer/OU=Finance/O=Contoso, carol@acme.example", objMail.CC);
    }

    [Fact]
    public void Filters_KeepOnlyMailsInTheDateRange_AndOnlyTheChosenItemTypes()
    {
        string strDatabase = Write(MailViews, new[] { PlainWithAttachment(), HtmlMail(),
            Doc("Appointment", null, Text("Subject", "Sync"), Date("StartDateTime", Monday), Date("EndDateTime", Monday.AddHours(1))) });
        FilterOption objDates = Host.AllItems();
        objDates.bIsEmailFilter = true;
        // The window runs from Monday 20:30 UTC to Thursday 08:30 UTC. The plain mail at Monday
        // 08:30 falls before it; the Newsletter at Tuesday 08:30 falls inside. Both ends are given
        // in local time, like the raised dates.
        objDates.ObjDateMailFrom = Monday.AddHours(12).ToLocalTime();
        objDates.ObjDateMailTo = Monday.AddDays(3).ToLocalTime();
        Host objDated = new Host(strDatabase);
        objDated.Scan(ScanType.Advanced, objDates);
        FilterOption objTypes = Host.AllItems();
        // Replaces the AllItems choice with calendar only, so no mail is raised.
        objTypes.ObjChkItemType = new ScanObjectList { bCkhCalendar = true };
        Host objTyped = new Host(strDatabase);
        objTyped.Scan(ScanType.Advanced, objTypes);

        Assert.Equal("Newsletter", Assert.Single(objDated.Mails).Subject);
        Assert.Empty(objTyped.Mails);
        Assert.Equal("Sync", Assert.Single(objTyped.Calendars).Subject);
    }

    [Fact]
    public void ExcludeTrashAndSent_SkipsTheirMails()
    {
        FilterOption objFilter = Host.AllItems();
        objFilter.bExcludeDelItem = true;
        objFilter.bExcludeSentItem = true;
        // Days 1 to 3 give distinct subjects, so the one mail left can be identified.
        Host objHost = new Host(Write(MailViews, new[] { PlainWithAttachment("($Trash)", 1), PlainWithAttachment("($Sent)", 2), PlainWithAttachment("($Inbox)", 3) }));

        objHost.Scan(ScanType.Advanced, objFilter);

        Assert.Equal("Quarterly report 3", Assert.Single(objHost.Mails).Subject);
    }

    [Fact]
    public void DemoVersion_ReadsNoMoreThan25ItemsAFolder()
    {
        // 26 mails in one folder, one over the demo cap of 25.
        Host objHost = new Host(Write(MailViews, Enumerable.Range(1, 26).Select(i => HtmlMail())));

        objHost.Scan(ScanType.Advanced);

        Assert.Equal(25, objHost.Mails.Count);
    }

    [Fact]
    public void InternetHeaders_AreKeptOnlyWhenTheFilterAsksForThem()
    {
        string strDatabase = Write(MailViews, new[] { HtmlMail() });
        FilterOption objKeep = Host.AllItems();
        objKeep.bInternetHeader = true;
        Host objKept = new Host(strDatabase);
        objKept.Scan(ScanType.Advanced, objKeep);
        Host objRemoved = new Host(strDatabase);
        objRemoved.Scan(ScanType.Advanced);

        // Matched case-insensitively. The header stays in the EML only when bInternetHeader is
        // set.
        Assert.Contains("Message-ID:", File.ReadAllText(Assert.Single(objKept.Mails).m_strEMLFilePath), StringComparison.OrdinalIgnoreCase);
        Assert.DoesNotContain("Message-ID:", File.ReadAllText(Assert.Single(objRemoved.Mails).m_strEMLFilePath), StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public void AfterAnAdvancedScan_FolderItemsComeBackFromTheEmlFiles()
    {
        Host objHost = new Host(Write(MailViews, new[] { PlainWithAttachment(), HtmlMail() }));
        objHost.Scan(ScanType.Advanced);
        // One key per mail. GetFolderItems is called twice below and each call raises both mails,
        // so the expected list is this one doubled.
        List<string> objScanned = objHost.Mails.Select(m => m.Subject + "|" + m.To + "|" + m.m_strEMLFilePath).OrderBy(s => s).ToList();
        FolderID objInbox = objHost.Folder("Inbox").m_objFolderID;
        objHost.Mails.Clear();

        // After an advanced scan, the items are read back from the EML files that scan wrote.
        Assert.Equal(2u, objHost.Reader1.GetFolderItems(objInbox));
        Assert.Equal(2u, objHost.Reader2.GetFolderItems(Host.Params(), objInbox));

        Assert.Equal(objScanned.Concat(objScanned).OrderBy(s => s), objHost.Mails.Select(m => m.Subject + "|" + m.To + "|" + m.m_strEMLFilePath).OrderBy(s => s));
    }

    [Fact]
    public void AfterABasicScan_IReaderGetFolderItems_ReadsTheFolderByItsViewAndCountsItsMails()
    {
        Host objHost = new Host(Write(MailViews, new[] { HtmlMail() }));
        // A basic scan raises no mail; GetFolderItems then reads the folder itself and writes the
        // EML file.
        objHost.Scan(ScanType.Basic);

        Assert.Equal(1u, objHost.Reader1.GetFolderItems(objHost.Folder("Inbox").m_objFolderID));

        Mail objMail = Assert.Single(objHost.Mails);
        Assert.Equal("alice@acme.example", objMail.To);
        Assert.True(File.Exists(objMail.m_strEMLFilePath));
    }

    [Fact]
    public void DocLinks_AddTheLinkedDocumentsAttachments_WhenTheFilterAsksForThem()
    {
        // The linked memo has no folder and a fixed unid. The Inbox memo points at it through
        // $Links and a doclink, and only with bIsDockLink does spec.txt join the linking mail.
        string strDatabase = Write(MailViews, new[] {
            Doc("Memo", null, "<noteinfo unid='0123456789ABCDEF0123456789ABCDEF'/>", Text("Subject", "Specification"), Attached("spec.txt", "Version 2")),
            Doc("Memo", "($Inbox)", Text("Subject", "See the spec"), Text("SendTo", "alice@acme.example"), Text("$Links", "0123456789ABCDEF0123456789ABCDEF"),
                "<item name='Body'><richtext><par>The spec: <doclink document='0123456789ABCDEF0123456789ABCDEF'/></par></richtext></item>") });
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsDockLink = true;
        Host objWithLinks = new Host(strDatabase), objWithout = new Host(strDatabase);

        objWithLinks.Scan(ScanType.Advanced, objFilter);
        objWithout.Scan(ScanType.Advanced);

        Assert.Equal("spec.txt", Assert.Single(Raised(objWithLinks, "See the spec").Attachments.Cast<Attachment>()).FileName);
        Assert.Empty(Raised(objWithout, "See the spec").Attachments);
    }

    [Fact]
    public void AttachmentsOfTheSameName_AreEachKeptInTheAttachmentFolder()
    {
        // Both linked documents carry spec.txt with different content, so an overwrite would lose
        // one version.
        string Linked(string p_strUnid, string p_strContent) => Doc("Memo", null, "<noteinfo unid='" + p_strUnid + "'/>", Text("Subject", p_strContent), Attached("spec.txt", p_strContent));
        string Linking(string p_strUnid) => Doc("Memo", "($Inbox)", Text("Subject", "See " + p_strUnid), Text("$Links", p_strUnid),
            "<item name='Body'><richtext><par><doclink document='" + p_strUnid + "'/></par></richtext></item>");
        // Both receipts carry notes.txt with different content.
        string Receipt(string p_strContent) => Doc("Return Receipt", "($Inbox)", Text("Subject", "Read"), Attached("notes.txt", p_strContent));
        // The Task also carries spec.txt, but its content is not among the expected files.
        Host objHost = new Host(Write(MailViews, new[] { Linked("0123456789ABCDEF0123456789ABCDE1", "Version 1"), Linked("0123456789ABCDEF0123456789ABCDE2", "Version 2"),
            Linking("0123456789ABCDEF0123456789ABCDE1"), Linking("0123456789ABCDEF0123456789ABCDE2"), Receipt("Receipt 1"), Receipt("Receipt 2"),
            Doc("Task", "($Inbox)", Text("Subject", "Review"), Attached("spec.txt", "Task copy")) }));
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsDockLink = true;

        objHost.ScanFolder("Inbox", objFilter);

        // Searched through all subfolders. Four distinct contents show that no same-name file
        // replaced another.
        Assert.Equal(new[] { "Receipt 1", "Receipt 2", "Version 1", "Version 2" },
            Directory.GetFiles(Path.Combine(objHost.Output, "AttachFolder"), "*", SearchOption.AllDirectories).Select(File.ReadAllText).OrderBy(s => s));
    }
}
