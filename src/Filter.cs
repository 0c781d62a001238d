/*
 * Holds a set of reading options as public fields. These cover item-kind flags grouped in a
 * CheckItemType, From/To date pairs per item kind, folder exclusion, mapping and inclusion lists,
 * contact duplicate fields, SMTP and CSV settings, and a naming format. The two constructors only
 * assign defaults: false flags, DateTime.MinValue dates, null references, and one empty list. No
 * member here checks or reads another, so callers fill the fields directly after construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
namespace TORTEZA.NSFReader
{
    public class Filter
    {
        #region Variable Declaration

        /// <summary>
        /// Starts null, so a CheckItemType has to be assigned before any of its flags can be read
        /// through this field.
        /// </summary>
        public CheckItemType ObjChkItem;
        /// <summary>
        /// Every From/To date starts at DateTime.MinValue, the same value an unassigned DateTime
        /// holds, so an unset bound shows up as equal to DateTime.MinValue.
        /// </summary>
        public DateTime ObjDateMailTo;
        public DateTime ObjDateMailFrom;
        public DateTime ObjDateCalTo;
        public DateTime ObjDateCalFrom;
        public DateTime ObjDateTaskTo;
        public DateTime ObjDateTaskFrom;
        public DateTime ObjDateJournalFrom;
        public DateTime ObjDateJournalTo;
        /// <summary>
        /// Non-generic ArrayList, so elements come back as object and need a cast when read.
        /// </summary>
        public ArrayList ObjExcludeFolder;
        public ArrayList ObjMapFolder;
        public bool bAllDocument;
        public bool bExcludeDelItem;
        public bool bExcludeSentItem;
        public bool bIsHTML;
        public bool bInternetHeader;
        public bool bIsEncryption;
        public bool bIsDocLink;
        public bool bIsCalFilter;
        public bool bIsEmailFilter;
        public bool bIsTaskFilter;
        public bool bIsJournalFilter;
        public bool bIsExcludeDupContacts;
        public bool bIsIncludeFoldList;
        public ArrayList DupContactFields;
        public bool bIsSetSMTP;
        public string SMTPFormat;
        public string DomainName;

        public bool bIsAddCSV;
        public string CSVFilePath;
        public Dictionary<string, string> CSVDictionary;

        public bool bIsFolderMapping;
        /// <summary>
        /// Stays null until assigned, like the CSV dictionary, even if bIsFolderMapping is set to
        /// true.
        /// </summary>
        public Dictionary<string, string> objMapFoldDictionary;

        public List<string> IncludeFoldList;

        public string NamingConventionFormat;

        #endregion Variable Declaration

        #region Constructor

        public Filter()
        {
            ObjChkItem = null;
            ObjDateMailTo = DateTime.MinValue;
            ObjDateMailFrom = DateTime.MinValue;
            ObjDateCalTo = DateTime.MinValue;
            ObjDateCalFrom = DateTime.MinValue;
            ObjDateTaskTo = DateTime.MinValue;
            ObjDateTaskFrom = DateTime.MinValue;
            ObjDateJournalFrom = DateTime.MinValue;
            ObjDateJournalTo = DateTime.MinValue;
            ObjExcludeFolder = null;
            ObjMapFolder = null;
            bAllDocument = false;
            bExcludeDelItem = false;
            bExcludeSentItem = false;
            bIsHTML = false;
            bInternetHeader = false;
            bIsEncryption = false;
            bIsDocLink = false;
            bIsCalFilter = false;
            bIsEmailFilter = false;
            bIsTaskFilter = false;
            bIsJournalFilter = false;
            bIsExcludeDupContacts = false;
            bIsIncludeFoldList = false;
            DupContactFields = null;
            bIsSetSMTP = false;
            SMTPFormat = null;
            DomainName = null;

            //For Add CSV File
            bIsAddCSV = false;
            CSVFilePath = null;
            CSVDictionary = null;

            bIsFolderMapping = false;
            objMapFoldDictionary = null;

            // The only collection the constructor creates, so callers can Add to it at once;
            // ObjExcludeFolder, ObjMapFolder, DupContactFields, CSVDictionary and
            // objMapFoldDictionary all start null.
            IncludeFoldList = new List<string>();
        }

        #endregion Constructor
    }
    /// <summary>
    /// One flag per item kind plus bCkhAll. All start false, and nothing here keeps bCkhAll in step
    /// with the others.
    /// </summary>
    public class CheckItemType
    {
        #region Variable Declaration

        public bool bCkhMail;
        public bool bCkhCalendar;
        public bool bCkhContact;
        public bool bCkhTask;
        public bool bCkhJournal;
        public bool bCkhAll;

        #endregion Variable Declaration

        #region Constructor
        public CheckItemType()
        {
            bCkhMail = false;
            bCkhCalendar = false;
            bCkhContact = false;
            bCkhTask = false;
            bCkhJournal = false;
            bCkhAll = false;
        }

        #endregion Constructor
    }
}
