// Job: contacts and groups (in folder scans; IReader2.GetContact / GetContactList).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

/// <summary>
/// Tests for Person and Group documents raised as contacts and distribution lists. They check the
/// fields, the duplicate-contact filter, and how group members given as Notes names are written.
/// </summary>
public class ContactTests
{
    /// <summary>
    /// Splits the full name at spaces and uses the first two words as first and last name, so the
    /// name needs at least two words. The two Categories values are expected back joined by a
    /// semicolon.
    /// </summary>
    static string Person(string p_strFullName, string p_strMail, string p_strPhone)
    {
        string[] arrName = p_strFullName.Split(' ');
        return Doc("Person", null, Text("FirstName", arrName[0]), Text("LastName", arrName[1]), Text("FullName", p_strFullName),
            Text("MailAddress", p_strMail), Text("CompanyName", "Acme"), Text("JobTitle", "Controller"), Text("OfficePhoneNumber", p_strPhone),
            Text("OfficeCity", "London"), Text("Categories", "Finance", "Projects"));
    }

    static string Group(params string[] p_arrMembers)
    {
        // Every group gets the same name and description. The members go into one multi-value
        // item, in the given order.
        return Doc("Group", null, Text("ListName", "Project Team"), Text("ListDescription", "Project Alpha"), Text("Members", p_arrMembers));
    }

    /// <summary>
    /// Members is not generic, so each entry is cast before its address is read.
    /// </summary>
    static IEnumerable<string> Members(DistListItem p_objGroup) { return p_objGroup.Members.Cast<DistListEntry>().Select(e => e.EmailID); }

    [Fact]
    public void ContactAndGroup_AreRaisedWithTheirFields_AndTheContactComesBackById()
    {
        Host objHost = new Host(Write(MailViews, new[] { Person("Bob Smith", "bob.smith@acme.example", "+44 20 7946 0018"), Group("carol@example.com", "bob.smith@acme.example") }));

        // The contact comes from a folder scan of Contacts, and the group from GetFolderItems on
        // the Groups folder id. Each call returns 1.
        Assert.Equal(1u, objHost.ScanFolder("Contacts"));
        Assert.Equal(1u, objHost.Reader2.GetFolderItems(Host.Params(), objHost.Folder("Groups").m_objFolderID));

        ContactItem objContact = Assert.Single(objHost.Contacts);
        Assert.Equal(new[] { "Bob", "Smith", "Bob Smith", "bob.smith@acme.example", "Acme", "Controller", "+44 20 7946 0018", "London", "Finance;Projects" },
            new[] { objContact.FirstName, objContact.LastName, objContact.FullName, objContact.Email1Address, objContact.CompanyName, objContact.JobTitle,
                objContact.BusinessTelephoneNumber, objContact.BusinessAddressCity, objContact.Categories });
        DistListItem objGroup = Assert.Single(objHost.Groups);
        Assert.Equal("Project Team", objGroup.DLName);
        Assert.Equal(new[] { "carol@example.com", "bob.smith@acme.example" }, Members(objGroup));

        ContactItem objById = objHost.Reader2.GetContact(Host.Params(), objContact.Contact_ID);
        Assert.Equal("bob.smith@acme.example", objById.Email1Address);
        Assert.Equal("+44 20 7946 0018", objById.BusinessTelephoneNumber);
        // FoldePath is the property's name as it stands. Its value joins the database file name
        // and the folder name.
        Assert.Equal(@"mail.nsf\Contacts", objById.FoldePath);
        // GetContact returns the contact without adding it to Contacts. GetContactList then raises
        // it again, which makes two.
        Assert.Single(objHost.Contacts);
        Assert.Equal(1u, objHost.Reader2.GetContactList(Host.Params(), new[] { objContact.Contact_ID }));
        Assert.Equal(2, objHost.Contacts.Count);
    }

    [Fact]
    public void DuplicateContactFilter_DropsAContactWhoseChosenFieldsRepeat()
    {
        // The first two persons match in FullName and MailAddress and differ only in phone number.
        string strDatabase = Write(MailViews, new[] { Person("Bob Smith", "bob.smith@acme.example", "1"), Person("Bob Smith", "bob.smith@acme.example", "2"), Person("Ann Lee", "ann@acme.example", "3") });
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsExcludeDupContacts = true;
        objFilter.DupContactFields = new ArrayList { "FullName", "MailAddress" };
        // Two hosts read the same file, one scanned without the filter and one with it.
        Host objAll = new Host(strDatabase), objFiltered = new Host(strDatabase);

        objAll.Scan(ScanType.Advanced);
        objFiltered.Scan(ScanType.Advanced, objFilter);

        Assert.Equal(3, objAll.Contacts.Count);
        // The later repeat is dropped, and the order of the rest is kept.
        Assert.Equal(new[] { "Bob Smith", "Ann Lee" }, objFiltered.Contacts.Select(c => c.FullName));
    }

    [Fact]
    public void GroupMembersGivenAsNotesNames_BecomeAbbreviatedNames_OrAddressesWithAnSmtpFormat()
    {
        // The members are given in canonical, abbreviated and internet form.
        string strDatabase = Write(MailViews, new[] { Group("CN=Alice Brown/O=Acme", "Bob Smith/Acme", "carol@example.com") });
        FilterOption objFormat = Host.AllItems();
        objFormat.bIsSetSMTP = true;
        objFormat.SMTPFormat = "FirstName.LastName";
        objFormat.DomainName = "acme.example";
        Host objPlain = new Host(strDatabase), objFormatted = new Host(strDatabase);

        objPlain.Scan(ScanType.Advanced);
        objFormatted.Scan(ScanType.Advanced, objFormat);

        // Without a format, canonical names are shortened to the abbreviated form. With one, both
        // Notes names become FirstName.LastName at the domain. The internet address stays as it is
        // in both cases.
        Assert.Equal(new[] { "Alice Brown/Acme", "Bob Smith/Acme", "carol@example.com" }, Members(Assert.Single(objPlain.Groups)));
        Assert.Equal(new[] { "Alice.Brown@acme.example", "Bob.Smith@acme.example", "carol@example.com" }, Members(Assert.Single(objFormatted.Groups)));
    }
}
