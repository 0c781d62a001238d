// Jobs: encrypted databases, reader state (Serialize / DeSerialize), stop and reset, server mailboxes.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using TORTEZA.MailExaminerCommon;
using TORTEZA.NSFReader;
using TORTEZA.SysMessagingItems;
using Xunit;
using static NotesFile;

public class StateTests
{
    static string Message(string p_strSubject, params string[] p_arrMore)
    {
        return Mail("($Inbox)", p_strSubject, "bob@acme.example", "alice@acme.example", new DateTime(2024, 11, 4, 9, 0, 0, DateTimeKind.Utc), "Content-Type: text/plain\n\nHi\n", p_arrMore);
    }

    static string ThreeMails() { return Write(MailViews, new[] { Message("One"), Message("Two"), Message("Three") }); }

    [Fact]
    public void EncryptedDatabase_IsScannedFromACopyWithoutItsEncryption()
    {
        string strDatabase = Write(MailViews, new[] { Message("Secret", Text("Encrypt", "1"), Text("$Seal", "x"), Text("$SealData", "x"), Text("SecretEncryptionKeys", "k")) });
        string strOriginal = File.ReadAllText(strDatabase);
        FilterOption objFilter = Host.AllItems();
        objFilter.bIsEncryption = true;
        Host objHost = new Host(strDatabase);

        Assert.True(objHost.Scan(ScanType.Advanced, objFilter));

        string strCopy = objHost.Reader1.m_strSrcFilePath;
        try
        {
            Assert.NotEqual(strDatabase, strCopy);
            Assert.Equal(strOriginal, File.ReadAllText(strDatabase));
            string strDecrypted = File.ReadAllText(strCopy);
            Assert.Contains("Secret", strDecrypted);
            Assert.DoesNotContain("$Seal", strDecrypted);
            Assert.DoesNotContain("SecretEncryptionKeys", strDecrypted);
            Assert.DoesNotContain("'Encrypt'", strDecrypted);
            Assert.Equal("Secret", Assert.Single(objHost.Mails).Subject);
        }
        finally
        {
            File.Delete(strCopy);
        }
    }

    [Fact]
    public void SerializedState_RestoresAReaderThatGivesTheSameMailsById()
    {
        string strDatabase = ThreeMails();
        Host objHost = new Host(strDatabase);
        objHost.Scan(ScanType.Advanced);
        string strState = Path.Combine(objHost.Output, "reader.state");
        Mail objBefore = objHost.Reader1.GetMail(objHost.Mails[1].m_objMail_ID);

        Assert.True(objHost.Reader1.Serialize(strState));
        string strSource = null, strDestination = null;
        ReadNSF objRestored = new ReadNSF(new DeSerialiseParams { m_strDeserialiseFilePath = strState, m_strSourcePath = strDatabase }, "test-key", ref strSource, ref strDestination);
        ReadNSF objDeserialized = new ReadNSF();

        Assert.Equal(strDatabase, strSource);
        Assert.Equal(objHost.Output, strDestination);
        Assert.True(objDeserialized.DeSerialize(strState));
        foreach (TORTEZA.Reader.IReader objReader in new[] { objRestored, objDeserialized })
        {
            Mail objAfter = objReader.GetMail(objHost.Mails[1].m_objMail_ID);
            Assert.Equal(new[] { objBefore.Subject, objBefore.To, objBefore.m_strEMLFilePath, objBefore.m_strFolderPath }, new[] { objAfter.Subject, objAfter.To, objAfter.m_strEMLFilePath, objAfter.m_strFolderPath });
        }
    }

    [Serializable]
    class NotAState
    {
        public static int s_iMade;
        [OnDeserialized] void Made(StreamingContext p_objContext) { s_iMade++; }
    }

    [Fact]
    public void DeSerialize_RefusesAFileHoldingATypeThatSerializeDoesNotWrite()
    {
        string strState = Path.Combine(NewFolder(), "other.state");
        using (FileStream objStream = File.Create(strState))
            new BinaryFormatter().Serialize(objStream, new NotAState());

        Assert.False(new ReadNSF().DeSerialize(strState));
        Assert.Equal(0, NotAState.s_iMade);
    }

    [Fact]
    public void StopDuringAScan_EndsTheFolderLoop_AndAfterResetTheNextScanWorks()
    {
        Host objHost = new Host(ThreeMails());
        objHost.Scan(ScanType.Basic);
        FolderID objInbox = objHost.Folder("Inbox").m_objFolderID;
        TORTEZA.Reader.MailFound objStopper = m => objHost.Reader1.StopProcess();
        objHost.Reader.eGetMail += objStopper;

        Assert.Equal(1u, objHost.Reader2.GetFolderItems(Host.Params(), objInbox));

        objHost.Reader.eGetMail -= objStopper;
        objHost.Reader1.Reset();
        Assert.True(objHost.Scan(ScanType.Basic));
        Assert.Equal(3u, objHost.Reader2.GetFolderItems(Host.Params(), objInbox));
        Assert.Equal(4, objHost.Mails.Count);
    }

    [Fact]
    public void ServerMailbox_IsOpenedFromTheDataDirectory()
    {
        string strDataDirectory = NewFolder();
        Write(MailViews, new[] { Message("On the server") }, p_strFolder: strDataDirectory, p_strName: "alice.nsf");
        Environment.SetEnvironmentVariable("DOMINO_DATA_DIR", strDataDirectory);
        Environment.SetEnvironmentVariable("DOMINO_ID_PASSWORD", "secret");
        try
        {
            Host objHost = new Host(new ReadNSF(new NSFCreateParam { m_strSourcePath = "alice.nsf", m_strDestinationPath = NewFolder(), m_IsDemoVersion = true }, "test-key", "Server1/Acme", "secret"));

            Assert.True(objHost.Scan(ScanType.Advanced));

            Assert.Equal("On the server", Assert.Single(objHost.Mails).Subject);
        }
        finally
        {
            Environment.SetEnvironmentVariable("DOMINO_DATA_DIR", null);
            Environment.SetEnvironmentVariable("DOMINO_ID_PASSWORD", null);
        }
    }

    [Fact]
    public void ErrorPaths_ReturnFalseWithoutAnException()
    {
        string strDatabase = ThreeMails();
        Host objHost = new Host(strDatabase);

        Assert.False(objHost.Reader1.Serialize(""));
        Assert.False(new ReadNSF().DeSerialize(Path.Combine(NewFolder(), "missing.state")));

        // StopProcess closes the Notes session that all readers share: the next reader opens a session with its own password.
        objHost.Reader1.StopProcess();
        Environment.SetEnvironmentVariable("DOMINO_ID_PASSWORD", "secret");
        try
        {
            Host objWrongPassword = new Host(new ReadNSF(new NSFCreateParam { m_strSourcePath = strDatabase, m_strDestinationPath = NewFolder(), m_IsDemoVersion = true }, "test-key", "Server1/Acme", "wrong"));
            Assert.False(objWrongPassword.Scan(ScanType.Basic));
            Assert.Empty(objWrongPassword.Folders);
        }
        finally
        {
            Environment.SetEnvironmentVariable("DOMINO_ID_PASSWORD", null);
        }

        Assert.False(objHost.Scan(ScanType.Basic));
        Assert.Empty(objHost.Folders);
    }
}
