// Stand-in for the host SDK of MailExaminer (TORTEZA.MailExaminerCommon): the parameters and options the
// host passes to a reader. Only the members src/ uses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TORTEZA.MailExaminerCommon
{
    public enum Mode
    {
        BASIC = 0,
        IPM,
    }

    public enum ScanType
    {
        Basic = 0,
        Advanced,
    }

    public class AttachFilterOptions
    {
        /// <summary>Leave attachments out of the items.</summary>
        public bool ExcludeAll;
    }

    /// <summary>Opens a database file.</summary>
    public class CreateParam
    {
        public string m_strSourcePath;
        public string m_strDestinationPath;
        public bool m_IsDemoVersion;
    }

    /// <summary>Opens a mailbox on a Domino server.</summary>
    public class NSFCreateParam
    {
        public string m_strSourcePath;
        public string m_strDestinationPath;
        public bool m_IsDemoVersion;
    }

    /// <summary>Restores a reader from the state file IReader.Serialize wrote.</summary>
    public class DeSerialiseParams
    {
        public string m_strDeserialiseFilePath;
        public string m_strSourcePath;
    }

    public class GetParams
    {
        public Mode EnumMode;
        public AttachFilterOptions AttachFilter;
        public FilterOption ObjectFilter { get; set; }
    }

    public class ScanParams
    {
        public ScanType m_objScanType;
        public Mode m_objMode;
        public int m_iNumOfThreadsInPool;
        public GetParams m_objGetParams;
        public ScanObjectList m_ObjScanObjectList;
    }

    /// <summary>Which item types a scan reads.</summary>
    public class ScanObjectList
    {
        public bool bCkhMail;
        public bool bCkhCalendar;
        public bool bCkhContact;
        public bool bCkhTask;
        public bool bCkhJournal;
        public bool bChkAll;
    }

    public class FilterOption
    {
        public ScanObjectList ObjChkItemType { get; set; }

        public bool bAllDocument;
        public bool bIsHTML;
        public bool bInternetHeader;
        public bool bIsEncryption;
        public bool bIsDockLink;
        public bool bExcludeDelItem;
        public bool bExcludeSentItem;

        public bool bIsEmailFilter;
        public DateTime ObjDateMailFrom;
        public DateTime ObjDateMailTo;
        public bool bIsCalFilter;
        public DateTime ObjDateCalFrom;
        public DateTime ObjDateCalTo;
        public bool bIsTaskFilter;
        public DateTime ObjDateTaskFrom;
        public DateTime ObjDateTaskTo;
        public bool bIsJournalFilter;
        public DateTime ObjJournalFrom;
        public DateTime ObjJournalTo;

        public bool bIsExcludeDupContacts;
        public ArrayList DupContactFields;

        /// <summary>Turn Notes names into SMTP addresses with a format and domain (see CheckLDAP.SetSMTPFormat).</summary>
        public bool bIsSetSMTP;
        public string SMTPFormat;
        public string DomainName;
        /// <summary>Or with a map of Notes name to address read from a CSV file.</summary>
        public bool bIsAddCSV;
        public string CSVFilePath;
        public Dictionary<string, string> CSVDictionary;

        public bool bIsFolderMapping;
        public Dictionary<string, string> objMapFoldDictionary;
        public bool bIsIncludeFolder;
        public List<string> IncludeFoldList;
    }
}
