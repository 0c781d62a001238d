// Job: scan a mailbox and list its folders (IReader.Scan, basic; IReader.GetAllMailBoxes, GetAllFolders).
using System.Collections.Generic;
using System.Linq;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

/// <summary>
/// Tests for basic scans: the mailbox and folders raised, their names, paths, parents and types.
/// They also cover folder mapping, include lists and a missing database file.
/// </summary>
public class FolderScanTests
{
    static string Mailbox()
    {
        // Adds four folders to the mail views. The doubled backslash in the C# string is a single
        // backslash, so Alpha is a subfolder of Projects. One memo sits in the inbox.
        return Write(MailViews + "<folder name='($JunkMail)'/><folder name='($Follow-Up)'/><folder name='Projects'/><folder name='Projects\\Alpha'/>",
            new[] { Doc("Memo", "($Inbox)", Text("Subject", "Hello")) });
    }

    [Fact]
    public void BasicScan_RaisesTheMailboxAndEveryFolder_AndTheReaderRaisesThemAgain()
    {
        Host objHost = new Host(Mailbox());

        Assert.True(objHost.Scan(ScanType.Basic));

        Assert.Equal("mail.nsf", Assert.Single(objHost.Mailboxes).m_strMailboxName);
        // The order is checked here. System folders lose their ($...) wrapping, so ($JunkMail)
        // becomes JunkMail, and 13 folders come out in all.
        Assert.Equal(new[] { "Sent Items", "Follow-Up", "Trash", "Inbox", "Journal", "JunkMail", "Drafts", "Calendar", "Contacts", "All To Do's", "Projects", "Alpha", "Groups" },
            objHost.Folders.Select(f => f.m_strFolderName));
        // Paths start with two backslashes and the database file name, and end with a backslash.
        Assert.Equal(@"\\mail.nsf\Projects\Alpha\", objHost.Folder("Alpha").m_folderPath);
        Assert.Equal(objHost.Folder("Projects").m_objFolderID.m_strFolderID, objHost.Folder("Alpha").m_parentFolderID);
        // A top-level folder's parent is the mailbox id, while a subfolder's parent is the id of
        // its parent folder.
        Assert.Equal(objHost.Mailboxes[0].m_objMailboxID.m_strMailboxID, objHost.Folder("Inbox").m_parentFolderID);
        Assert.True(objHost.Folder("Inbox").m_isSystemFolder);
        Assert.False(objHost.Folder("Projects").m_isSystemFolder);
        Assert.Equal(FolderType.FOLDER_CALENDER, objHost.Folder("Calendar").m_FolderType);
        Assert.Equal(FolderType.FOLDER_CONTACT, objHost.Folder("Contacts").m_FolderType);
        Assert.Equal(FolderType.FOLDER_GROUP, objHost.Folder("Groups").m_FolderType);
        Assert.Equal(FolderType.FOLDER_TASK, objHost.Folder("All To Do's").m_FolderType);

        // A copy is kept before clearing, so the folders raised by GetAllFolders can be compared
        // with those of the scan.
        List<Folder> objFirst = objHost.Folders.ToList();
        objHost.Folders.Clear();
        Assert.Equal(1u, objHost.Reader1.GetAllMailBoxes());
        // Two, because the scan's mailbox is still in the list when GetAllMailBoxes raises it
        // again.
        Assert.Equal(2, objHost.Mailboxes.Count);
        Assert.Equal((uint)objFirst.Count, objHost.Reader1.GetAllFolders(objHost.Mailboxes[0].m_objMailboxID));
        // Sorted by path, because the order of this call is not checked.
        Assert.Equal(objFirst.Select(f => f.m_folderPath).OrderBy(p => p), objHost.Folders.Select(f => f.m_folderPath).OrderBy(p => p));
    }

    [Fact]
    public void FolderMapping_RenamesFoldersAndTheirPaths()
    {
        Host objHost = new Host(Mailbox());
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsFolderMapping = true;
        // The keys are written in upper case and still match Inbox and Projects.
        objFilter.objMapFoldDictionary = new Dictionary<string, string> { { "INBOX", "Posteingang" }, { "PROJECTS", "Projekte" } };

        objHost.Scan(ScanType.Basic, objFilter);

        Assert.Equal(@"\\mail.nsf\Posteingang\", objHost.Folder("Posteingang").m_folderPath);
        // Renaming Projects also renames it in the path of its subfolder.
        Assert.Equal(@"\\mail.nsf\Projekte\Alpha\", objHost.Folder("Alpha").m_folderPath);
        Assert.DoesNotContain(objHost.Folders, f => f.m_strFolderName == "Inbox");
    }

    [Fact]
    public void IncludeList_RaisesOnlyTheListedFoldersAndTheirSubfolders()
    {
        Host objHost = new Host(Mailbox());
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsIncludeFolder = true;
        objFilter.IncludeFoldList = new List<string> { "Inbox", "Projects" };

        objHost.Scan(ScanType.Basic, objFilter);

        // Alpha is raised along with its listed parent, although Alpha itself is not listed.
        Assert.Equal(new[] { "Inbox", "Projects", "Alpha" }, objHost.Folders.Select(f => f.m_strFolderName));
    }

    [Fact]
    public void ScanWithoutGetParams_RaisesEveryFolder()
    {
        Host objHost = new Host(Mailbox());

        // ScanParams carries only the scan type and no filter, yet all 13 folders are still raised
        // with full paths.
        Assert.True(objHost.Reader1.Scan(new ScanParams { m_objScanType = ScanType.Basic }));

        Assert.Equal(13, objHost.Folders.Count);
        Assert.Equal(@"\\mail.nsf\Projects\Alpha\", objHost.Folder("Alpha").m_folderPath);
    }

    [Fact]
    public void MissingDatabaseFile_ScanReturnsFalse()
    {
        // NewFolder gives a folder in which missing.nsf is never written.
        Host objHost = new Host(System.IO.Path.Combine(NewFolder(), "missing.nsf"));

        Assert.False(objHost.Scan(ScanType.Basic));
        Assert.Empty(objHost.Folders);
    }
}
