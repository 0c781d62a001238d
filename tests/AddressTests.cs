// Job: Notes names turned into SMTP addresses (SetSMTPFormat with format and domain, or a CSV map; contacts of the
// mailbox through SMTPAddressClass).
using System;
using System.Collections.Generic;
using System.IO;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

/// <summary>
/// Tests that turn Notes names in a scanned memo's sender and recipient items into SMTP addresses.
/// An address can come from a contact's MailAddress, from a name pattern with a domain, or from a
/// CSV map.
/// </summary>
public class AddressTests
{
    static readonly DateTime Day = new DateTime(2024, 11, 4, 9, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Builds a Memo in ($Inbox) whose first three items are a fixed Subject, From and plain-text
    /// MIME part. The given recipient items are copied in after them from index 3, so the array is
    /// three longer than the argument.
    /// </summary>
    static string MailTo(params string[] p_arrRecipientItems)
    {
        string[] arrItems = new string[p_arrRecipientItems.Length + 3];
        arrItems[0] = Text("Subject", "Hello");
        arrItems[1] = Text("From", "CN=Alice Brown/O=Acme");
        arrItems[2] = Mime("MIME-Version: 1.0\nSubject: Hello\nContent-Type: text/plain\n\nHi\n");
        p_arrRecipientItems.CopyTo(arrItems, 3);
        return Doc("Memo", "($Inbox)", arrItems);
    }

    /// <summary>
    /// Writes a database of the mail views and the given documents, then runs an advanced scan with
    /// the filter. It fails unless exactly one mail was raised, so Person documents passed
    /// alongside must not raise mails.
    /// </summary>
    static Mail Scan(FilterOption p_objFilter, params string[] p_arrDocuments)
    {
        Host objHost = new Host(Write(MailViews, p_arrDocuments));
        objHost.Scan(ScanType.Advanced, p_objFilter);
        return Assert.Single(objHost.Mails);
    }

    /// <summary>
    /// Starts from the all-items filter and turns on SMTP formatting with the given pattern, always
    /// with the same fixed domain.
    /// </summary>
    static FilterOption Format(string p_strFormat)
    {
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsSetSMTP = true;
        objFilter.SMTPFormat = p_strFormat;
        objFilter.DomainName = "acme.example";
        return objFilter;
    }

    [Fact]
    public void NotesNames_BecomeTheContactsAddress_OrTheFormattedAddress_AndInternetAddressesStay()
    {
        // The Person document gives the first name its MailAddress. The second name has no
        // contact, so it gets the pattern with the domain. The internet address passes through
        // unchanged, and the list is joined with a comma and a space.
        Mail objMail = Scan(Format("FirstName.LastName"),
            Doc("Person", null, Text("FullName", "Bob Smith"), Text("MailAddress", "bob.smith@mail.acme.example")),
            MailTo(Text("SendTo", "CN=Bob Smith/O=Acme", "CN=Carol White/O=Acme", "dave@partner.example")));

        Assert.Equal("bob.smith@mail.acme.example, Carol.White@acme.example, dave@partner.example", objMail.To);
        // The canonical From name is formatted by the same pattern.
        Assert.Equal("Alice.Brown@acme.example", objMail.SenderEmailAddress);
    }

    [Fact]
    public void SmtpFormatChoice_DecidesTheAddress_AndWithoutOneTheNotesNameStays()
    {
        // An abbreviated name is given here. With LastName.FirstName it becomes last name, dot,
        // first name at the domain. Without SMTP formatting it comes out in canonical CN=/O= form,
        // both in To and in the To header of the EML file.
        Mail objFormatted = Scan(Format("LastName.FirstName"), MailTo(Text("SendTo", "Carol White/Acme")));
        Mail objUnformatted = Scan(Host.AllItems(), MailTo(Text("SendTo", "Carol White/Acme")));

        Assert.Equal("White.Carol@acme.example", objFormatted.To);
        Assert.Equal("CN=Carol White/O=Acme", objUnformatted.To);
        Assert.Contains("To: CN=Carol White/O=Acme", File.ReadAllText(objUnformatted.m_strEMLFilePath));
    }

    [Fact]
    public void CsvMap_GivesTheMappedAddress()
    {
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsAddCSV = true;
        // The map key is the canonical name, exactly as it stands in SendTo.
        objFilter.CSVDictionary = new Dictionary<string, string> { { "CN=Carol White/O=Acme", "cwhite@partner.example" } };

        Assert.Equal("cwhite@partner.example", Scan(objFilter, MailTo(Text("SendTo", "CN=Carol White/O=Acme"))).To);
    }

    [Fact]
    public void EmptySendTo_FallsBackToAltSendTo_ThenToInetSendTo()
    {
        // Each memo holds only the one fallback item, so the expected address can only have come
        // from that item.
        Assert.Equal("Dan.Brown@acme.example", Scan(Format("FirstName.LastName"), MailTo(Text("AltSendTo", "CN=Dan Brown/O=Acme"))).To);
        Assert.Equal("erin@example.com", Scan(Format("FirstName.LastName"), MailTo(Text("InetSendTo", "erin@example.com"))).To);
    }

    [Fact]
    public void EmptyInternetAndAltItems_DoNotLoseTheOtherRecipients()
    {
        // Empty InetSendTo and AltBlindCopyTo items sit next to filled SendTo and BlindCopyTo
        // items, and the filled ones must still be used. In the second mail the BlindCopyTo item
        // is empty, so InetBlindCopyTo is used instead.
        Mail objMail = Scan(Host.AllItems(), MailTo(Text("SendTo", "carol@acme.example"), Text("InetSendTo"), Text("AltBlindCopyTo"), Text("BlindCopyTo", "erin@example.com")));
        Mail objInetBcc = Scan(Host.AllItems(), MailTo(Text("SendTo", "carol@acme.example"), Text("BlindCopyTo"), Text("InetBlindCopyTo", "frank@example.com")));

        Assert.Equal("carol@acme.example", objMail.To);
        Assert.Equal("erin@example.com", objMail.BCC);
        Assert.Equal("frank@example.com", objInetBcc.BCC);
    }

    [Fact]
    public void NamedAddressesRoutedThroughANotesDomain_KeepTheirBrackets_InToAndCc()
    {
        // The local part carries the outside domain after a percent sign and a Notes domain after
        // the at sign. The expected result quotes the display name and keeps, in brackets, only
        // the local part at the outside domain. The SMTP pattern is not applied.
        Mail objMail = Scan(Format("FirstName.LastName"), MailTo(Text("SendTo", "Dan Roe <dan%partner.example@AcmeMail>"), Text("CopyTo", "Eve Poe <eve%partner.example@AcmeMail>")));

        Assert.Equal("\"Dan Roe\" <dan@partner.example>", objMail.To);
        Assert.Equal("\"Eve Poe\" <eve@partner.example>", objMail.CC);
    }

    [Fact]
    public void AbbreviatedNotesNamesInBcc_BecomeTheContactsAddress()
    {
        // The abbreviated name in AltBlindCopyTo is matched to the Person's FullName, so BCC takes
        // the contact's address instead of the pattern.
        Mail objMail = Scan(Format("FirstName.LastName"),
            Doc("Person", null, Text("FullName", "Bob Smith"), Text("MailAddress", "bob.smith@mail.acme.example")),
            MailTo(Text("SendTo", "carol@acme.example"), Text("AltBlindCopyTo", "Bob Smith/Acme")));

        Assert.Equal("bob.smith@mail.acme.example", objMail.BCC);
    }

    [Fact]
    public void MailSentForThePrincipal_HasThePrincipalAsFrom()
    {
        // Built with Doc directly, because MailTo sets its own From. Both From and Principal are
        // present, and the sender must be the Principal's address, not the From address.
        Mail objMail = Scan(Host.AllItems(), Doc("Memo", "($Inbox)", Text("Subject", "Hello"), Text("From", "Bob Smith <bob@acme.example>"),
            Text("Principal", "Alice Brown <alice@acme.example>"), Text("SendTo", "carol@acme.example"),
            Mime("MIME-Version: 1.0\nSubject: Hello\nContent-Type: text/plain\n\nHi\n")));

        Assert.Contains("alice@acme.example", objMail.SenderEmailAddress);
        Assert.DoesNotContain("bob@acme.example", objMail.SenderEmailAddress);
    }
}
