/*
 * Turns Lotus Notes documents into journal, appointment, contact and task objects, builds
 * semicolon-separated recipient strings for tasks, and maps time zones to display names and
 * compact offsets such as "+0530". The time zone table m_objHashTimeZone is shared state:
 * GetAllTimeZones fills it, TimezoneConversion fills it on demand when empty, and
 * GetFormattedTimeZone only reads it, so the table must already be loaded for name matching there.
 * The Get*FromID methods look a document up by note ID in m_objNotesDB, hand it to the matching
 * add*TableData builder, and can raise a found event. Errors are logged through the static
 * m_objLogFile and swallowed, so callers receive null, an empty string or a partly filled object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using TORTEZA.SysMessagingItems;
using TORTEZA.Reader;
using TORTEZA.MessagingHelper;
using Logger;
using Domino;

using TORTEZA;
using TORTEZA.MailExaminerCommon;
using log4net;


namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {


        /// <summary>
        /// One time zone record; getoffset fills the offset fields from f_strdisplayname, so the
        /// display name must be set before getoffset is called.
        /// </summary>
        public struct StructTimeZone
        {
            /// <summary>
            /// Hour part of the offset with no sign, e.g. 5 for "(GMT-05:00)"; the direction is
            /// kept only in f_stroffsetsign.
            /// </summary>
            public int f_inthroffset;
            public int f_intminoffset;
            public string f_strdisplayname;
            public string f_strstandardname;
            public string f_stroffsetsign;
            /// <summary>
            /// Compact offset as sign plus hhmm, e.g. "+0530", or "0000" with no sign when the
            /// display name has no sign at all.
            /// </summary>
            public string f_stroffset;
            /// <summary>
            /// Parses a display name such as "(GMT+05:30) India Standard Time" into f_stroffsetsign
            /// "+", f_stroffset "+0530", f_inthroffset 5 and f_intminoffset 30.
            /// </summary>
            public void getoffset()
            {
                try
                {
                    if (!string.IsNullOrEmpty(f_strdisplayname))
                    {
                        if (f_strdisplayname.Contains("+") || f_strdisplayname.Contains("-"))
                        {
                            // This split yields "+05:30" first; that value is only temporary and
                            // f_stroffset is overwritten further down.
                            string[] strSplit = { "(", "GMT" , ")" };
                            string[] strSplitGMT = f_strdisplayname.Split(strSplit, StringSplitOptions.RemoveEmptyEntries);
                            f_stroffset = strSplitGMT[0].ToString();
                            int pos = f_stroffset.IndexOf(':');
                            char[] splitchars = { '+', '-' };
                            // For names built in this file, which begin "(GMT+" or "(GMT-", the
                            // first sign character found is the offset sign.
                            int spchar = f_strdisplayname.IndexOfAny(splitchars);
                            f_stroffsetsign = f_strdisplayname[spchar].ToString();
                            string[] strPlit = { ")" };
                            // Cuts at the first ")" and then at + or -, so "(GMT+05:30" becomes
                            // ["(GMT", "05:30"] and the last piece holds the hh:mm text.
                            string[] strOffset = f_strdisplayname.Split(strPlit, StringSplitOptions.RemoveEmptyEntries)[0].Split(new char[] { '+', '-' });
                             // A piece without a colon leaves a one-element array; reading index 1
                             // then throws, and the catch below logs it.
                             string[] arrTempOffset = strOffset[strOffset.Length -1].Split(new char[] { ':' });
                             f_stroffset = f_stroffsetsign + arrTempOffset[0] + arrTempOffset[1];

                            // The numeric fields are set only when both the hour and minute texts
                            // are non-empty; otherwise they keep their earlier values.
                            if (!string.IsNullOrEmpty(arrTempOffset[0]) && !string.IsNullOrEmpty(arrTempOffset[1]))
                            {
                                f_inthroffset = Convert.ToInt32(arrTempOffset[0]);
                                f_intminoffset = Convert.ToInt32(arrTempOffset[1]);
                            }
                        }
                        else
                        {
                            // A display name without any sign is treated as zero offset.
                            f_inthroffset = 0;
                            f_intminoffset = 0;
                            f_stroffset = "0000";
                    }
                }
                else
                    {
                        // A null or empty display name leaves every field unchanged.
                        m_objLogFile.LogDebug("display name is null in getoffset");
                    }
            }
            catch (Exception ex)
            {
                // m_objLogFile is static on NSFReader, which is why the nested struct can reach
                // it.
                m_objLogFile.LogError("struct StructTimeZone ->", "getoffset() :", ex);
            }
        }

        }


        #region Private Methods

        /// <summary>
        /// Reads the system's time zones into m_objHashTimeZone, keyed by their standard names
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void GetAllTimeZones()
        {
            try
            {
                // The local zone comes first, so its entry is the one kept when a system zone has
                // the same standard name.
                foreach (TimeZoneInfo objZone in new[] { TimeZoneInfo.Local }.Concat(TimeZoneInfo.GetSystemTimeZones()))
                {
                    // Duplicate standard names are skipped, so each key is added once and Add
                    // never sees a repeat.
                    if (m_objHashTimeZone.ContainsKey(objZone.StandardName))
                        continue;
                    StructTimeZone objTimeZone = new StructTimeZone();
                    objTimeZone.f_strstandardname = objZone.StandardName;
                    // A custom TimeSpan format writes no sign, so the sign is prefixed by hand;
                    // -05:00 gives "(GMT-05:00) " plus the zone Id, and a zero offset gets "+".
                    objTimeZone.f_strdisplayname = "(GMT" + (objZone.BaseUtcOffset < TimeSpan.Zero ? "-" : "+") + objZone.BaseUtcOffset.ToString(@"hh\:mm") + ") " + objZone.Id;
                    objTimeZone.getoffset();
                    // Keyed by StandardName, which is what TimezoneConversion and the prefix match
                    // in GetFormattedTimeZone look up.
                    m_objHashTimeZone.Add(objZone.StandardName, objTimeZone);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetAllTimeZones()", ex);
            }
        }

        /// <summary>
        /// Returns the system time zone that has this standard name
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private StructTimeZone TimezoneConversion(string p_strStandardName)
        {
            // Loads the table only the first time it is found empty.
            if (m_objHashTimeZone.Count == 0)
                GetAllTimeZones();
            if (p_strStandardName != null && m_objHashTimeZone.ContainsKey(p_strStandardName))
                return (StructTimeZone)m_objHashTimeZone[p_strStandardName];
            // Unknown or null names get a default struct: null names, zero offsets and no offset
            // strings.
            return new StructTimeZone();
        }

        /// <summary>
        /// Sets the start and end time zones of an appointment from the Notes time zone items
        /// ("Z=-5.5 DO=0 ZX=65 ZN=India": Z is the offset west of GMT in hours, ZN the zone name)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetFormattedTimeZone(string p_strStartTimeZone, string p_strEndTimeZone, ref AppointmentItem p_objAppointment)
        {
            // Index 0 is the start zone and index 1 the end zone, both in arrNotesZones and
            // arrZones.
            string[] arrNotesZones = { p_strStartTimeZone, p_strEndTimeZone };
            StructTimeZone[] arrZones = new StructTimeZone[2];
            try
            {
                for (int i = 0; i < arrNotesZones.Length; i++)
                {
                    // "(^|\s)" makes "Z=" count only where it starts a token; group 2 holds the
                    // signed number of hours.
                    System.Text.RegularExpressions.Match objOffset = System.Text.RegularExpressions.Regex.Match(arrNotesZones[i], @"(^|\s)Z=(-?[0-9.]+)");
                    System.Text.RegularExpressions.Match objName = System.Text.RegularExpressions.Regex.Match(arrNotesZones[i], @"ZN=(.*)$");
                    TimeSpan tsOffset = TimeSpan.FromHours(-Convert.ToDouble(objOffset.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture));
                    string strName = objName.Success ? objName.Groups[1].Value.Trim() : string.Empty;
                    // Display name built from the Notes values alone; it is kept when no system
                    // zone matches the name.
                    arrZones[i].f_strdisplayname = "(GMT" + (tsOffset < TimeSpan.Zero ? "-" : "+") + tsOffset.ToString(@"hh\:mm") + ") " + strName;
                    // Each stored zone whose standard name starts with the ZN text replaces the
                    // display name, so the last match in the table's enumeration order wins; an
                    // empty name matches nothing.
                    foreach (StructTimeZone objZone in m_objHashTimeZone.Values)
                    {
                        if (strName.Length > 0 && objZone.f_strstandardname.StartsWith(strName))
                            arrZones[i].f_strdisplayname = objZone.f_strdisplayname;
                    }
                    // Derives the compact offset from whichever display name was chosen.
                    arrZones[i].getoffset();
                }
                // The four appointment fields are set together only after both zones parse, so one
                // failing zone leaves all of them untouched.
                p_objAppointment.StartTimeZone = arrZones[0].f_strdisplayname;
                p_objAppointment.StartTimeZoneOffset = arrZones[0].f_stroffset;
                p_objAppointment.EndTimeZone = arrZones[1].f_strdisplayname;
                p_objAppointment.EndTimeZoneOffset = arrZones[1].f_stroffset;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetFormattedTimeZone()", ex);
            }
        }
       
        /// <summary>
        /// Builds the task's To line from AltRequiredNames, e.g. two addresses give "a; b; " with
        /// the trailing separator kept; any exception yields an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetToFieldForTask(NotesDocument p_objCurrentDoc)
        {
            string strEachItem = string.Empty;
            string strCompleteFld = string.Empty;
            string strEmailID = string.Empty;
            string strTo = string.Empty;
            bool bSpaceToAdd = false;
            int intRequiredCount = 0;

            try
            {
                strCompleteFld = ((object[])p_objCurrentDoc.GetItemValue("INetRequiredNames"))[0] as string;
                intRequiredCount = ((object[])p_objCurrentDoc.GetItemValue("INetRequiredNames")).Length;

                strTo = string.Empty;

                // The list is used only when its first value is non-empty and not "."; otherwise
                // the result stays empty even if later values exist.
                if (((object[])p_objCurrentDoc.GetItemValue("AltRequiredNames")).Length > 0)
                {
                    strEmailID = ((object[])p_objCurrentDoc.GetItemValue("AltRequiredNames"))[0] as string;
                    if (!string.IsNullOrEmpty(strEmailID) && strEmailID != ".")
                    {
                        // The item is read again from the document on every pass rather than
                        // cached.
                        for (int intItem = 0; intItem <= ((object[])p_objCurrentDoc.GetItemValue("AltRequiredNames")).Length - 1; intItem++)
                        {
                            strEachItem = ((object[])p_objCurrentDoc.GetItemValue("AltRequiredNames"))[intItem] as string;

                            if(strEachItem!=null)
                            {
                                // Each non-null value is passed through checkLDAPAddress before it
                                // is appended; non-string values become null through "as" and are
                                // skipped.
                                strEachItem = m_objSetSMTPFormat.checkLDAPAddress(strEachItem);
                                strTo = strTo + strEachItem + "; ";
                            }
                            strEachItem = null;

                        }
                    }


                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetToFieldFromNoteDoc [SendTo] :", ex);

            }

            return strTo;
        }

        /// <summary>
        /// Same steps as GetToFieldForTask, applied to AltFYINames for the Bcc line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetBccFieldForTask(NotesDocument p_objCurrentDoc)
        {
            string strEachItem = string.Empty;
            string strCompleteFld = string.Empty;
            string strEmailID = string.Empty;
            string strTo = string.Empty;
            bool bSpaceToAdd = false;
            int intRequiredCount = 0;

            try
            {
                strCompleteFld = ((object[])p_objCurrentDoc.GetItemValue("INetFYINames"))[0] as string;
                intRequiredCount = ((object[])p_objCurrentDoc.GetItemValue("INetFYINames")).Length;

                strTo = string.Empty;

                if (((object[])p_objCurrentDoc.GetItemValue("AltFYINames")).Length > 0)
                {
                    strEmailID = ((object[])p_objCurrentDoc.GetItemValue("AltFYINames"))[0] as string;
                    if (!string.IsNullOrEmpty(strEmailID) && strEmailID != ".")
                    {
                        for (int intItem = 0; intItem <= ((object[])p_objCurrentDoc.GetItemValue("AltFYINames")).Length - 1; intItem++)
                        {
                            strEachItem = ((object[])p_objCurrentDoc.GetItemValue("AltFYINames"))[intItem] as string;

                            if (strEachItem != null)
                            {
                                strEachItem = m_objSetSMTPFormat.checkLDAPAddress(strEachItem);
                                strTo = strTo + strEachItem + "; ";
                            }
                            strEachItem = null;
                        }
                    }


                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetToFieldFromNoteDoc [SendTo] :", ex);

            }

            return strTo;
        }

        /// <summary>
        /// Same steps as GetToFieldForTask, applied to AltOptionalNames for the Cc line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetCcFieldForTask(NotesDocument p_objCurrentDoc)
        {
            string strEachItem = string.Empty;
            string strCompleteFld = string.Empty;
            string strEmailID = string.Empty;
            string strTo = string.Empty;
            bool bSpaceToAdd = false;
            int intRequiredCount = 0;

            try
            {
                strCompleteFld = ((object[])p_objCurrentDoc.GetItemValue("INetOptionalName"))[0] as string;
                intRequiredCount = ((object[])p_objCurrentDoc.GetItemValue("INetOptionalName")).Length;

                strTo = string.Empty;

                if (((object[])p_objCurrentDoc.GetItemValue("AltOptionalNames")).Length > 0)
                {
                    strEmailID = ((object[])p_objCurrentDoc.GetItemValue("AltOptionalNames"))[0] as string;
                    if (!string.IsNullOrEmpty(strEmailID) && strEmailID != ".")
                    {
                        for (int intItem = 0; intItem <= ((object[])p_objCurrentDoc.GetItemValue("AltOptionalNames")).Length - 1; intItem++)
                        {
                            strEachItem = ((object[])p_objCurrentDoc.GetItemValue("AltOptionalNames"))[intItem] as string;

                            if (strEachItem != null)
                            {
                                strEachItem = m_objSetSMTPFormat.checkLDAPAddress(strEachItem);
                                strTo = strTo + strEachItem + "; ";
                            }
                            strEachItem = null;
                        }
                    }


                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetToFieldFromNoteDoc [SendTo] :", ex);

            }

            return strTo;
        }
        



        /// <summary>
        /// Builds a JournalItem from a Notes document. The object is created before any field is
        /// read, so an exception later on returns a partly filled journal rather than null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private JournalItem addJournalTableData(NotesDocument p_objJournalDoc, string p_strAttachPath, FolderID p_objFolderID)
        {
            string strMethodName = "addJournalTableData()";
            JournalItem objJournal = null;
            JournalID objJournalId = null;
            try
            {

                {
                    objJournal = new JournalItem();
                    objJournalId = new JournalID();
                    objJournalId.m_objFolderID = p_objFolderID;
                    objJournalId.strJournalID = p_objJournalDoc.NoteID;

                    objJournal.Journal_ID = objJournalId;

                    objJournal.m_objIPMClassType = IPMClassType.Journal;
                    // Path is the database file name, a backslash, then the view name, or the
                    // folder ID when the document has no parent view.
                    objJournal.FolderPath = p_objJournalDoc.ParentDatabase.FileName + @"\" + (p_objJournalDoc.ParentView != null ? p_objJournalDoc.ParentView.Name : p_objFolderID.m_strFolderID);

                    string strappt = ((object[])p_objJournalDoc.GetItemValue("Form"))[0] as string;
                    // "as string" gives null when the first value is not a string.
                    objJournal.Subject = ((object[])p_objJournalDoc.GetItemValue("Subject"))[0] as string;
                    objJournal.Body = ((object[])p_objJournalDoc.GetItemValue("Body"))[0] as string;



                    // readDates returning DateTime.MinValue is treated as "no date", and such
                    // values are never copied onto the journal.
                    DateTime dtTimeCreated = DateTime.MinValue;
                    dtTimeCreated = readDates(p_objJournalDoc, "TimeCreated");
                    DateTime dtTimeDate = readDates(p_objJournalDoc, "DiaryDate");
                  
                    if (dtTimeCreated != DateTime.MinValue)
                        objJournal.CreationTime = dtTimeCreated;


                    // Start prefers TimeCreated and falls back to DiaryDate; with neither, Start
                    // is left at its default.
                    if (dtTimeCreated != DateTime.MinValue)
                    {
                        objJournal.Start = dtTimeCreated;
                    }
                    else if (dtTimeDate != DateTime.MinValue)
                    {
                        objJournal.Start = dtTimeDate;
                    }



                    DateTime dtTimeModified = DateTime.MinValue;
                    dtTimeModified = readDates(p_objJournalDoc, "TimeModified");
                    if (dtTimeModified != DateTime.MinValue)
                        objJournal.LastModificationTime = dtTimeModified;

                    String strCatName = String.Empty;
                    String strItem = String.Empty;
                    String f_strItemTemp = String.Empty;

                    // Joins non-empty category values with commas; with no values Categories ends
                    // up as the empty string.
                    if (((object[])p_objJournalDoc.GetItemValue("Categories")).Length > 0)
                    {
                        strItem = ((object[])p_objJournalDoc.GetItemValue("Categories"))[0] as string;
                        if (strItem != null)
                        {
                            for (int intItem = 0; intItem <= ((object[])p_objJournalDoc.GetItemValue("Categories")).Length - 1; intItem++)
                            {
                                f_strItemTemp = ((object[])p_objJournalDoc.GetItemValue("Categories"))[intItem] as string;

                                if (!string.IsNullOrEmpty(f_strItemTemp))
                                {
                                    strCatName = strCatName + f_strItemTemp + ",";

                                }
                            }

                            if (!string.IsNullOrEmpty(strCatName))
                            {
                                // Drops the trailing comma: ["Work", "", "Home"] builds
                                // "Work,Home," and becomes "Work,Home".
                                strCatName = strCatName.Remove(strCatName.Length - 1);

                            }
                            else
                            {
                                strCatName = "";
                            }

                        }
                        else
                        {
                            // The first value is not a string here, so this cast also gives null
                            // and Categories is set to null.
                            strCatName = ((object[])p_objJournalDoc.GetItemValue("Categories"))[0] as string;
                        }
                    }
                    objJournal.Categories = strCatName;


                    System.Collections.ArrayList objAttachments = new ArrayList();

                    object[] items;
                    // The type of the first document item decides the attachment route: a
                    // NotesItem uses getAttachments, anything else goes through
                    // ReadDXLClass.SaveAttachment with the shared session.
                    items = p_objJournalDoc.Items as object[];
                    Domino.NotesItem obj = items[0] as Domino.NotesItem;
                    if (obj != null)
                    {
                        // Attachments are filed under the folder ID, mailbox ID and this journal's
                        // note ID.
                        objAttachments = getAttachments(p_objJournalDoc, p_strAttachPath, p_objFolderID.m_strFolderID, p_objFolderID.m_objMailboxId.m_strMailboxID, objJournalId.strJournalID,  IPMClassType.Journal);
                    }
                    else
                    {
                        if (objAttachments == null || objAttachments.Count == 0)
                        {
                            ReadDXLClass objDxl = new ReadDXLClass();
                            objAttachments = objDxl.SaveAttachment(m_lotusNotesSession, p_objJournalDoc, p_strAttachPath,"");
                        }
                    }
                    objJournal.Attachments = objAttachments;

                    objJournal.Size = p_objJournalDoc.Size;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName + " [Main Method] :", ex);
            }
            finally
            {
            }
            return objJournal;
        }


        #endregion Private Methods


        /// <summary>
        /// Loads one calendar document by note ID and converts it with addCalendarTableData. A
        /// missing document returns null; exceptions are logged and return null or a partly built
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal AppointmentItem GetCalendarFromID(AppointmentID p_objAppointId, bool p_bRaiseEvent,TORTEZA.MailExaminerCommon.Mode p_objMode )
        {
            string strMethodName = "GetCalendarFromID";
            AppointmentItem objAppointment = null;
            NotesDocument objCalDoc = null;
            FolderID objFolderID = null;

            string strAttachPath = string.Empty;

            try
            {
                // Attachments are written to an "AttachFolder" directory under m_strEmlFolder.
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder";


                string strCalId = p_objAppointId.strCalendarID;
                objFolderID = p_objAppointId.m_objFolderID;

                objCalDoc = m_objNotesDB.GetDocumentByID(strCalId);

                if (objCalDoc != null)
                {
                    uint uiDuplicateCnt = 0;
                    // m_objListOfAppt is shared across calls and is cleared before each conversion
                    // so that entries from an earlier lookup do not carry over.
                    m_objListOfAppt.Clear();
                    // The duplicate count is local to this call and is dropped after the
                    // conversion.
                    objAppointment = addCalendarTableData(objCalDoc, (strAttachPath), objFolderID, p_objMode, ref uiDuplicateCnt);

                }

                // The event fires whenever requested and subscribed, even with a null appointment,
                // but not when an exception occurred first.
                if (p_bRaiseEvent)
                {
                    if (object.ReferenceEquals(eCalendarFound, null) == false)
                        eCalendarFound(objAppointment);
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName , ex);
            }

            return objAppointment;
        }
        /// <summary>
        /// Same lookup, conversion and event steps as GetCalendarFromID, for a contact through
        /// addContactTableData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal ContactItem GetContactFromID(ContactID p_objContactId, bool p_bRaiseEvent, TORTEZA.MailExaminerCommon.Mode p_objMode)
        {
            string strMethodName = " GetContactFromID()";
            ContactItem objContact = null;
            NotesDocument objContactDoc = null;
            FolderID objFolderID = null;

            string strAttachPath = string.Empty;

            try
            {
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder";

                string strContactId = p_objContactId.strContactID;
                objFolderID = p_objContactId.m_objFolderID;

                objContactDoc = m_objNotesDB.GetDocumentByID(strContactId);

                if (objContactDoc != null)
                {
                    objContact = addContactTableData(objContactDoc, (strAttachPath), objFolderID, p_objMode);

                }

                if (p_bRaiseEvent)
                {
                    if (object.ReferenceEquals(eContactFound, null) == false)
                        eContactFound(objContact);
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }

            return objContact;
        }
       
        /// <summary>
        /// Same lookup and event steps for a task; addToDoTableData takes no mode argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
         internal TaskItem GetTaskFromID(TaskID p_objTaskId, bool p_bRaiseEvent)
        {
            string strMethodName = "GetTaskFromID()";
            TaskItem objTask = null;
            NotesDocument objTaskDoc = null;
            FolderID objFolderID = null;

            string strAttachPath = string.Empty;

            try
            {
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder";

                string strTaskId = p_objTaskId.strTaskID;
                objFolderID = p_objTaskId.m_objFolderID;

                objTaskDoc = m_objNotesDB.GetDocumentByID(strTaskId);

                if (objTaskDoc != null)
                {
                    objTask = addToDoTableData(objTaskDoc, (strAttachPath), objFolderID);

                }

                if (p_bRaiseEvent)
                {
                    if (object.ReferenceEquals(eTaskFound, null) == false)
                        eTaskFound(objTask);
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }

            return objTask;
        }

        /// <summary>
        /// Same lookup and event steps for a journal, through addJournalTableData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal JournalItem GetJournalFromID(JournalID p_objJournalId, bool p_bRaiseEvent)
        {
            string strMethodName = "GetJournalFromID";
            JournalItem objJournal = null;
            NotesDocument objJournalDoc = null;
            FolderID objFolderID = null;

            string strAttachPath = string.Empty;
            try
            {
                strAttachPath = m_strEmlFolder + Path.DirectorySeparatorChar + "AttachFolder";


                string strJournalId = p_objJournalId.strJournalID;
                objFolderID = p_objJournalId.m_objFolderID;

                objJournalDoc = m_objNotesDB.GetDocumentByID(strJournalId);

                if (objJournalDoc != null)
                {
                    objJournal = addJournalTableData(objJournalDoc, (strAttachPath), objFolderID);

                }

                if (p_bRaiseEvent)
                {
                    if (object.ReferenceEquals(eJournalFound, null) == false)
                        eJournalFound(objJournal);
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }

            return objJournal;
        }
        /// <summary>
        /// Runs once per type before first use, so the static logger exists before any instance
        /// method or StructTimeZone.getoffset logs, and the shared Notes session starts out null.
        /// </summary>
        static NSFReader()
        {
            m_objLogFile = new ExceptionLogger("NsfReader");
            m_lotusNotesSession=null;
        }
    }
}
