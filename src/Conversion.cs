/*
 * Converts a saved EML message into the program's Mail object and gathers its attachments, using
 * the Chilkat email component to parse the file. EMlToMailObject loads the EML and copies dates,
 * headers, recipients, body, charset and sender into a Mail. It then calls
 * GetAttachmentListFromEml, which loads the same file again and collects regular attachments
 * followed by inline related items into one ArrayList. Each attachment ID ends in its index and a
 * type flag, 0 for attachments and 1 for related items and attached messages, and
 * getAttachmentFromID parses those two parts to reload the bytes and write them under
 * AttachFolder. Output paths are built from the EML folder given to the constructor, and the
 * methods catch errors and log them through one shared static logger.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

using CHILKATMAILLib2;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;

namespace TORTEZA.NSFReader
{
    class Conversion
    {
        /// <summary>
        /// One logger shared by every instance; the static constructor creates it before any
        /// instance method can log through it.
        /// </summary>
        public static Logger.ExceptionLogger m_objLogFile;
        /// <summary>
        /// Prefix passed to every LogError call so log entries identify this class; both
        /// constructors set it.
        /// </summary>
        public string CLASS_NAME;

        /// <summary>
        /// NSF path handed to the two-argument constructor; stays empty with the parameterless
        /// constructor.
        /// </summary>
        private String m_NsfPath;
        /// <summary>
        /// Base folder for extracted attachment files, which all go into an AttachFolder subfolder
        /// beneath it. With the parameterless constructor it stays empty, and the attachment folder
        /// path then begins with the directory separator.
        /// </summary>
        private String m_EMLFolder;

        /// <summary>
        /// Runs once per process, before first use of the class, so m_objLogFile is never null when
        /// an instance method logs.
        /// </summary>
        static Conversion()
        {
            m_objLogFile = new Logger.ExceptionLogger("Conversion");
        }

        /// <summary>
        /// Leaves both paths empty; attachment folders are then built from an empty base folder.
        /// </summary>
        public Conversion()
        {
            CLASS_NAME = "TORTEZA.NSFReader.Conversion Class ";
            m_NsfPath = String.Empty;
            m_EMLFolder = String.Empty;
        }

        /// <summary>
        /// Keeps the NSF path and the EML folder that all later attachment paths are derived from.
        /// </summary>
        public Conversion(String p_NSFPath, String p_EMLFolder)
        {
            CLASS_NAME = "TORTEZA.NSFReader.Conversion Class ";
            m_NsfPath = String.Empty;
            m_EMLFolder = String.Empty;
            m_NsfPath = p_NSFPath;
            m_EMLFolder = p_EMLFolder;
        }

        /// <summary>
        /// This function converts EML into Mail Object.
        /// </summary>
        /// <param name="p_EMLPath"></param>
        /// <param name="p_UniqMailID"></param>
        /// <param name="p_AttachFilterObj"></param>
        /// <returns></returns>
        internal Mail EMlToMailObject(string p_EMLPath, string p_UniqMailID, AttachFilterOptions p_AttachFilterObj)
        {
            // Name of this method that is passed to the logger with each error.
            String FUNCTION_NAME = "EMlToMailObject";
            string strTO = string.Empty;
            string strTemp = string.Empty;
            int count = 0;
            ChilkatEmail2 objChilkatMail = null;
            Mail objMail = null;
            Encoding contentEncoding = null;
            AttachFilterOptions attachFilterObj = null;

            try
            {
                objChilkatMail = new ChilkatEmail2();
                // Created before the path checks, so a missing file still yields this empty Mail
                // rather than null; null comes back only for a null or empty path.
                objMail = new Mail();
                attachFilterObj = p_AttachFilterObj;
                if (string.IsNullOrEmpty(p_EMLPath))
                    return null;

                if (File.Exists(p_EMLPath))
                {
                    try
                    {
                        // A parse failure here jumps to the inner catch, which logs it and returns
                        // whatever fields were filled so far.
                        objChilkatMail.LoadEml(p_EMLPath);

                        objMail.m_strEMLFilePath = p_EMLPath;

                        // The message's local date is reused for creation, sent and last-modified
                        // time, and later for received time, since the EML carries only one date.
                        objMail.CreationTime = objChilkatMail.LocalDate;
                        objMail.SentOn = objChilkatMail.LocalDate;
                        objMail.LastModificationTime = objChilkatMail.LocalDate;
                        if (objChilkatMail.Header != null)
                            objMail.TransportMessageHeader = objChilkatMail.Header;

                        // Tries the MessageId header first and falls back to Message-ID when that
                        // gives nothing.
                        objMail.InternetMessageID = objChilkatMail.GetHeaderField("MessageId");
                        if (String.IsNullOrEmpty(objMail.InternetMessageID))
                        {
                            objMail.InternetMessageID = objChilkatMail.GetHeaderField("Message-ID");
                        }
                        int importance = 0;
                        string strImportance = objChilkatMail.GetHeaderField("Importance");
                        // A numeric Importance value is used as is; a textual one maps by
                        // position, low to 0, normal to 1, high to 2. For example, " High " trims
                        // and lowercases to "high", which is index 2. An unknown word gives index
                        // -1, which Math.Max raises to 0, and a missing header leaves 0.
                        if (!int.TryParse(strImportance, out importance) && strImportance != null)
                            importance = Math.Max(0, Array.IndexOf(new[] { "low", "normal", "high" }, strImportance.Trim().ToLower()));
                        objMail.Importance = importance;

                        #region To CC BCC

                        strTO = strTemp = String.Empty;
                        // Recipients are joined into one comma-separated string. A separator is
                        // added after an entry only when more entries follow, and empty entries
                        // are skipped. For example, To entries "a", "", "b" give "a, b".
                        count = objChilkatMail.NumTo;
                        for (int i = 0; i < (count); i++)
                        {
                            strTemp = objChilkatMail.GetTo(i);
                            if (!String.IsNullOrEmpty(strTemp))
                            {
                                strTO += strTemp;
                                if (i + 1 < count)
                                    strTO += ", ";
                            }
                        }//end for
                        objMail.To = strTO;

                        // The same joining rule is applied to CC, with the shared buffers reset
                        // first so no To text carries over.
                        count = 0;
                        count = objChilkatMail.NumCC;
                        strTO = strTemp = String.Empty;
                        for (int i = 0; i < (count); i++)
                        {
                            strTemp =  objChilkatMail.GetCC(i);
                            if (!String.IsNullOrEmpty(strTemp))
                            {
                                strTO += strTemp;
                                if (i + 1 < count)
                                    strTO += ", ";
                            }
                        }//end for
                        objMail.CC = strTO;

                        // BCC is joined the same way after resetting the count and buffers.
                        count = 0;
                        count = objChilkatMail.NumBcc;
                        strTO = strTemp = String.Empty;
                        for (int i = 0; i < (count); i++)
                        {
                            strTemp = objChilkatMail.GetBcc(i);
                            if (!String.IsNullOrEmpty(strTemp))
                            {
                                strTO += strTemp;
                                if (i + 1 < count)
                                    strTO += ", ";
                            }
                        }//end for
                        objMail.BCC = strTO;

                        count = 0;
                        strTO = strTemp = String.Empty;

                        // Reply-To is copied as the library gives it, without the joining used for
                        // the other recipient lists.
                        objMail.ReplyTo = objChilkatMail.ReplyTo;

                        #endregion To CC BCC

                        //setting body
                        if (objChilkatMail.HasHtmlBody() == 1)
                        {
                            // An HTML body takes priority and sets format 0; only when there is
                            // none is the plain text body used with format 1. When a message has
                            // neither, both body fields stay unset.
                            objMail.BodyFormat = 0;
                            objMail.HTMLBody = objChilkatMail.GetHtmlBody();
                        }
                        else if (objChilkatMail.HasPlainTextBody() == 1)
                        {
                            objMail.BodyFormat = 1;
                            objMail.Body = objChilkatMail.GetPlainTextBody();
                        }

                        // Maps the message charset name to a .NET encoding to record its code
                        // page. Encoding.GetEncoding throws for names it does not know; that is
                        // logged and InternetCodepage stays unset, and the rest of the conversion
                        // continues.
                        if (!string.IsNullOrEmpty(objChilkatMail.charset))
                        {
                            try
                            {
                                contentEncoding = System.Text.Encoding.GetEncoding(objChilkatMail.charset);
                                objMail.InternetCodepage = contentEncoding.CodePage;
                            }
                            catch (Exception ex)
                            {
                                contentEncoding = null;
                                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "Setting Body", ex);
                            }
                        }
                        if (objChilkatMail.From != null)
                        {
                            // The parsed address is preferred for the sender address; the raw From
                            // string is used only when no address could be extracted.
                            objMail.SenderName = objChilkatMail.fromName;
                            objMail.SenderEmailAddress = objChilkatMail.FromAddress;
                            if(string.IsNullOrEmpty(objMail.SenderEmailAddress) && !string.IsNullOrEmpty(objChilkatMail.From))
                            {
                                objMail.SenderEmailAddress = objChilkatMail.From;
                            }
                        }
                        try
                        {
                            // The header count is read once into l. Headers are scanned in order
                            // to fill gaps left by the From parsing.
                            for (int l = objChilkatMail.NumHeaderFields, i =0; i<l;i++)
                            {
                                string strFieldName = objChilkatMail.GetHeaderFieldName(i);
                                switch(strFieldName.ToLower())
                                {
                                    // A From header only fills the sender address when it is still
                                    // empty. A Sender header replaces SenderName whenever one is
                                    // met before the first From header.
                                    case "from": if (string.IsNullOrEmpty(objMail.SenderEmailAddress)) objMail.SenderEmailAddress = objChilkatMail.GetHeaderField(strFieldName);
                                        break;
                                    case "sender": objMail.SenderName = objChilkatMail.GetHeaderField(strFieldName);
                                        break;
                                }

                                    // The scan stops at the first From header, so Sender headers
                                    // that appear after it are never read.
                                    if(strFieldName.ToLower().Equals("from"))
                                    {
                                        break;
                                    }
                            }
                        }
                        catch(Exception ex)
                        {
                            // A header read failure is logged but does not stop the conversion;
                            // subject, dates and attachments are still set.
                            m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "Set from address", ex);
                        }

                        objMail.Subject = objChilkatMail.subject;
                        objMail.ReceivedDateTime = objChilkatMail.LocalDate;
                        // Falls back to the From display name when no Sender header supplied a
                        // name.
                        if (string.IsNullOrEmpty(objMail.SenderName))
                            objMail.SenderName = objChilkatMail.fromName;

                        // The attachment list is built from a fresh load of the same file, not
                        // from objChilkatMail.
                        ArrayList lstAttachments = GetAttachmentListFromEml(p_EMLPath, p_UniqMailID, attachFilterObj); 
                        objMail.Attachments = lstAttachments;

                        objMail.m_strEMLFilePath = p_EMLPath;
                        // The Mail ID object is built from the unique ID string; the attachment ID
                        // builders take their reader, mailbox, folder and mail parts from an
                        // object made the same way.
                        objMail.m_objMail_ID = MailID.GetMailIDObject(p_UniqMailID);
                        objMail.MessageClass = "IPM.Note";
                        objMail.IPMClass = "IPM.Note";
                        objMail.m_objIPMClassType = IPMClassType.Mail;
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, ex);
                    }
                    finally
                    {
                        // Only drops the reference to the parsed message; no other cleanup is done
                        // here.
                        objChilkatMail = null;
                    }
                }//end if (File.Exists(p_EMLPath))
                else
                {
                    // For a missing file the empty Mail created above is returned, so callers
                    // receive a Mail with no fields filled.
                    m_objLogFile.LogInformation("File does not exist");
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, ex);
            }
            return objMail;
        }

        internal ArrayList GetAttachmentListFromEml(string p_EmlPath, string p_UniqMailID, AttachFilterOptions p_AttachFilterObj)
        {
            String FUNCTION_NAME = "GetAttachmentListFromEml()";

            // Created up front so the caller always receives a list, which is empty when the path
            // is missing, loading fails, or the message has no parts.
            ArrayList attachmentList = new ArrayList();
            ChilkatEmail2 objChilkatMail = new ChilkatEmail2();
            try
            {
                if (!string.IsNullOrEmpty(p_EmlPath) && File.Exists(p_EmlPath))
                {
                    objChilkatMail.LoadEml(p_EmlPath);
                    // Regular attachments are added first and related items after them, both into
                    // this same list, so list order follows that sequence.
                    if (objChilkatMail.NumAttachments != 0)
                    {
                        // Passed by ref because the helper replaces a null list with a new one,
                        // and the caller must see that list.
                        getAttachmentList(ref attachmentList, objChilkatMail, p_UniqMailID, p_AttachFilterObj);
                    }
                    if (objChilkatMail.NumRelatedItems != 0)
                    {
                        getrelateditemlist(ref attachmentList, objChilkatMail, p_UniqMailID, p_AttachFilterObj);
                    }
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, ex);
            }
            return attachmentList;
        }

        /// <summary>
        /// get attach message
        /// </summary>
        /// <param name="p_AttachList"></param>
        /// <param name="f_objChilkatMail"></param>
        /// <param name="p_UniqID"></param>
        /// <param name="p_attachFilterObj"></param>
        private void getAttachMessage(ref ArrayList p_AttachList, ChilkatEmail2 f_objChilkatMail, string p_UniqID, AttachFilterOptions p_attachFilterObj)
        {
            // Label passed to the logger for errors raised in this method.
            String FUNCTION_NAME = "createEml()";
            int count;
            AttachFilterOptions attachFilterObj = null;
            try
            {
                count = f_objChilkatMail.NumAttachedMessages;
                attachFilterObj = p_attachFilterObj;
                MailID mailIdObj = MailID.GetMailIDObject(p_UniqID);

                // Each attached message becomes one Attachment entry; a failure on one entry is
                // logged by the inner catch and the loop moves on to the next.
                for (int i = 0; i < count; i++)
                {
                    Attachment objAttachment = new Attachment();
                    try
                    {
                        // Marks the ID with the attached-message index and a trailing 1. The GUID
                        // prefix makes each ID distinct even for the same index.
                        string attachID = Guid.NewGuid().ToString() + "-" + i.ToString() + "-1";

                        AttachmentID objAttachmentID = new AttachmentID(mailIdObj.m_objFolderID.m_objMailboxId.m_strReaderID,
                                    mailIdObj.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                    mailIdObj.m_objFolderID.m_strFolderID,
                                    mailIdObj.m_strMailID, attachID);

                        objAttachment.Attachment_ID = objAttachmentID;
                        // A null list is replaced here, and ref makes the new list visible to the
                        // caller.
                        if (p_AttachList == null)
                        {
                            p_AttachList = new ArrayList();
                        }

                        int j = 0;
                        ChilkatEmail2 objchilkatAttachmail = f_objChilkatMail.GetAttachedMessage(i);
                        // When the filter excludes all attachments, the entry is still added with
                        // its ID but without data, path or size.
                        if (attachFilterObj == null || !attachFilterObj.ExcludeAll)
                        {
                            byte[] data = (byte[])f_objChilkatMail.GetRelatedData(i);
                            
                            string strPath = m_EMLFolder +(Path.DirectorySeparatorChar) + "AttachFolder" + Path.DirectorySeparatorChar;
                            // save in inner folder
                            if (!Directory.Exists(strPath))
                            {
                                // A failure to create the folder is only logged; the file write
                                // that follows then raises its own error into the per-item catch.
                                try
                                {
                                    Directory.CreateDirectory(strPath);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "AttachmentFolder:" + strPath, ex);
                                }
                            }

                            string strAttachmentFile = string.Empty;
                            while (File.Exists(strAttachmentFile))
                            {
                                string strFileName = string.Empty;

                                strFileName = strFileName + "(" + j.ToString() + ")";

                                strAttachmentFile = m_EMLFolder +(Path.DirectorySeparatorChar) + "AttachFolder" + Path.DirectorySeparatorChar + strFileName;
                                j++;
                            }
                            File.WriteAllBytes(strAttachmentFile, data);
                            objAttachment.PathName = strAttachmentFile;
                            objAttachment.AsArray = data;
                            if (File.Exists(strAttachmentFile))
                            {
                                FileInfo fInfo = new FileInfo(strAttachmentFile);
                                objAttachment.FileSize = (int)fInfo.Length;
                            }
                        }//end if (attachFilterObj == null || !attachFilterObj.ExcludeAll)

                        // Entries are appended in message order after anything already in the
                        // list.
                        if (p_AttachList != null)
                            p_AttachList.Add(objAttachment);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "Iterating attachment", ex);
                    }

                }//end for
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, ex);
            }
        }

        /// <summary>
        /// Populates Related items as attachment
        /// </summary>
        /// <param name="p_AttachList"></param>
        /// <param name="f_objChilkatMail"></param>
        /// <param name="p_UniqID"></param>
        /// <param name="p_attachFilterObj"></param>
        /// <returns></returns>
        private ArrayList getrelateditemlist(ref ArrayList p_AttachList, ChilkatEmail2 f_objChilkatMail, string p_UniqID, AttachFilterOptions p_attachFilterObj)
        {
            String FUNCTION_NAME = "getrelateditemlist()";
            int count;
            AttachFilterOptions attachFilterObj = null;
            MailID mailIdObj = null;
            Attachment objAttachment = null;
            try
            {
                // The count is read once, before the loop, and the index is advanced at the end of
                // each pass even when an item fails.
                count = f_objChilkatMail.NumRelatedItems;
                attachFilterObj = p_attachFilterObj;
                mailIdObj = MailID.GetMailIDObject(p_UniqID);
                int i = 0;


                while (i < count)
                {
                    try
                    {
                        objAttachment = new Attachment();
                        // Same ID layout as regular attachments but ending in 1, which
                        // getAttachmentFromID reads as a related item.
                        string attachID = Guid.NewGuid().ToString() + "-" + i.ToString() + "-1";
                        AttachmentID objAttachmentID = new AttachmentID(mailIdObj.m_objFolderID.m_objMailboxId.m_strReaderID,
                                    mailIdObj.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                    mailIdObj.m_objFolderID.m_strFolderID,
                                    mailIdObj.m_strMailID, attachID);
                        objAttachment.Attachment_ID = objAttachmentID;
                        if (p_AttachList == null)
                        {
                            p_AttachList = new ArrayList();
                        }

                        string strFileName;

                        try
                        {
                            //mark as hidden
                            objAttachment.Hidden = true;
                            objAttachment.ContentID = f_objChilkatMail.GetRelatedContentID(i);
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "Contentid:", ex);
                        }

                        // Display name and file name both come from the related item's file name,
                        // and the extension is derived from it.
                        strFileName = f_objChilkatMail.GetRelatedFilename(i);
                        objAttachment.DisplayName = strFileName;
                        objAttachment.FileName = strFileName;
                        objAttachment.Extension = Path.GetExtension(strFileName);
                        // When FileSize is still zero, the size is taken from the length of the
                        // item's data, because no size is read from the library for related items
                        // here.
                        if(objAttachment.FileSize == 0)
                        {
                            byte[] tempBytes = (byte[])f_objChilkatMail.GetRelatedData(i);
                            objAttachment.FileSize = tempBytes.Length;
                        }
                        // With ExcludeAll set, the item keeps its metadata and size but gets no
                        // data or path.
                        if (attachFilterObj == null || !attachFilterObj.ExcludeAll)
                        {
                            // The data is fetched a second time for AsArray; the earlier fetch
                            // served only the size.
                            byte[] data = (byte[])f_objChilkatMail.GetRelatedData(i);
                            string strPath = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;
                            // save in inner folder
                            if (!Directory.Exists(strPath))
                            {
                                try
                                {
                                    Directory.CreateDirectory(strPath);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "AttachmentFolder:" + strPath, ex);
                                }
                            }
                            // Path.GetFileName strips any folder part from the stored name, so the
                            // path points directly inside AttachFolder. No file is written here,
                            // unlike in getAttachmentFromID; the bytes are kept in AsArray.
                            string strAttachmentFile = strPath + Path.GetFileName(strFileName);

                            objAttachment.PathName = strAttachmentFile;
                            objAttachment.AsArray = data;
                        }//end if (attachFilterObj == null || !attachFilterObj.ExcludeAll)

                        if (p_AttachList != null)
                            p_AttachList.Add(objAttachment);

                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "[For Loop]", ex);
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, ex);
            }
            // Returns the same list the ref parameter now holds, which may have been created
            // inside this method.
            return p_AttachList;
        }

        /// <summary>
        /// Function to populate attachment from eml file
        /// </summary>
        /// <param name="p_List"></param>
        /// <param name="p_objChilkatMail"></param>
        /// <returns></returns>
        private ArrayList getAttachmentList(ref ArrayList p_List, ChilkatEmail2 p_objChilkatMail, string p_UniqID, AttachFilterOptions p_attachFilterObj)
        {
            String FUNCTION_NAME = "getAttachmentList";
            MailID mailIdObj = null;
            Attachment objAttachment = null;
            try
            {
                // The mail ID is parsed once and supplies the reader, mailbox, folder and mail
                // parts of every attachment ID.
                mailIdObj = MailID.GetMailIDObject(p_UniqID);
                // NumAttachments is read from the library on each pass of the loop.
                for (var i = 0; i < p_objChilkatMail.NumAttachments; i++)
                {
                    objAttachment = new Attachment();
                    try
                    {
                        //Generate a new UNId
                        string attachID = Guid.NewGuid().ToString() + "-" + i.ToString() + "-0";
                        AttachmentID objAttachmentID = new AttachmentID(mailIdObj.m_objFolderID.m_objMailboxId.m_strReaderID,
                                    mailIdObj.m_objFolderID.m_objMailboxId.m_strMailboxID,
                                    mailIdObj.m_objFolderID.m_strFolderID,
                                    mailIdObj.m_strMailID, attachID);
                        objAttachment.Attachment_ID = objAttachmentID;

                        string strFileName;

                        try
                        {
                            // A missing or unreadable Content-ID is logged and the attachment is
                            // still added without one.
                            objAttachment.ContentID = p_objChilkatMail.GetAttachmentContentID(i);
                        }
                        catch(Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "Contentid:", ex);
                        }

                        if (p_List == null)
                        {
                            p_List = new ArrayList();
                        }

                        strFileName = p_objChilkatMail.GetAttachmentFilename(i);
                        objAttachment.DisplayName = strFileName;
                        objAttachment.FileName = strFileName;
                        // Here the size comes from the library rather than from the data length,
                        // unlike related items.
                        objAttachment.FileSize = p_objChilkatMail.GetAttachmentSize(i);
                        objAttachment.Extension = Path.GetExtension(strFileName);
                        // Data and path are filled in only when the filter does not exclude all
                        // attachments; the entry itself is always added.
                        if (p_attachFilterObj == null || !p_attachFilterObj.ExcludeAll)
                        {
                            byte[] data = (byte[])p_objChilkatMail.GetAttachmentData(i);
                            string strPath = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar;
                            // save in inner folder
                            if (!Directory.Exists(strPath))
                            {
                                try
                                {
                                    Directory.CreateDirectory(strPath);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "AttachmentFolder:" + strPath, ex);
                                }
                            }
                            // Only the target path is recorded, with any folder part of the stored
                            // name removed; the file itself is not written in this method.
                            string strAttachmentFile = strPath + Path.GetFileName(strFileName);
                            objAttachment.PathName = strAttachmentFile;
                            objAttachment.AsArray = data;
                        }//end if (p_attachFilterObj == null || !p_attachFilterObj.ExcludeAll)

                        if (p_List != null)
                            p_List.Add(objAttachment);

                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "Iterating attachment", ex);
                    }
                }//end for
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, ex);
            }
            return p_List;
        }

        /// <summary>
        /// This function returns Attachment from AttachmentID
        /// </summary>
        /// <param name="p_attachIdObj"></param>
        /// <param name="p_EmlPath"></param>
        /// <returns></returns>
        internal Attachment getAttachmentFromID(AttachmentID p_attachIdObj, string p_EmlPath)
        {
            String FUNCTION_NAME = "getAttachmentFromID()";
            string attachmentID = string.Empty;
            string strType = string.Empty;
            string strAttachID = string.Empty;
            string strFileName = string.Empty;
            string strAttachmentFile = string.Empty;
            ChilkatEmail2 objChilkatMail = null;
            Attachment objAttachment = null;
            int i = 0;
            int j = 0;
            try
            {
                if (!string.IsNullOrEmpty(p_EmlPath) && File.Exists(p_EmlPath))
                {
                    objChilkatMail = new ChilkatEmail2();
                    objChilkatMail.LoadEml(p_EmlPath);
                    attachmentID = p_attachIdObj.m_strAttachmentID;
                    // The ID ends in index and type, for example "<guid>-3-0". The text after the
                    // last hyphen gives type "0", and the text before it ends in "-3", which gives
                    // index 3. Hyphens inside the GUID do not matter because only the last two
                    // parts are read. An ID without hyphens makes Substring throw, which is caught
                    // and null is returned.
                    i = attachmentID.LastIndexOf("-");
                    strType = attachmentID.Substring(i);
                    strType = strType.Replace("-", "").Trim();
                    byte[] data;
                    string strId = attachmentID.Substring(0, i);
                    i = -1;
                    i = strId.LastIndexOf("-");
                    strId = strId.Substring(i);
                    strId = strId.Replace("-", "").Trim();
                    // A non-numeric index part throws here; the outer catch logs it and null is
                    // returned.
                    int id = Convert.ToInt32(strId);
                    if (!string.IsNullOrEmpty(strType))
                    {
                        objAttachment = new Attachment();
                        // Type 0 reads a regular attachment. Any other type is treated as a
                        // related item, and that branch also receives IDs ending in 1 from
                        // attached messages.
                        if (strType.Equals("0"))
                        {
                            strFileName = objChilkatMail.GetAttachmentFilename(id);
                            objAttachment.FileName = strFileName;
                            objAttachment.FileSize = objChilkatMail.GetAttachmentSize(id);
                            objAttachment.Extension = Path.GetExtension(strFileName);
                            // For regular attachments the library size is set first; it is
                            // replaced below by the written file's length.
                            data = (byte[])objChilkatMail.GetAttachmentData(id);
                        }//end if (strType.Equals("0"))
                        else
                        {
                            // Related items set no size here; it comes only from the written file.
                            strFileName = objChilkatMail.GetRelatedFilename(id);
                            objAttachment.FileName = strFileName;
                            objAttachment.Extension = Path.GetExtension(strFileName);
                            data = (byte[])objChilkatMail.GetRelatedData(id);
                        }//end else

                        #region save attachment
                        string strPath = m_EMLFolder + (Path.DirectorySeparatorChar) + "AttachFolder" + Path.DirectorySeparatorChar;
                        // save in inner folder
                        if (!Directory.Exists(strPath))
                        {
                            try
                            {
                                Directory.CreateDirectory(strPath);
                            }
                            catch (Exception ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, "AttachmentFolder:" + strPath, ex);
                            }
                        }
                        // Any folder part in the stored name is removed, so the file lands
                        // directly in AttachFolder.
                        strAttachmentFile = strPath + Path.GetFileName(strFileName);

                        // Avoids overwriting an existing file by adding a counter before the
                        // extension. For example, if report.pdf exists, report(0).pdf is tried
                        // next, then report(1).pdf, until a free name is found.
                        while (File.Exists(strAttachmentFile))
                        {
                            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(strFileName);
                            string fileNameWithExt = fileNameWithoutExt + "(" + j.ToString() + ")";
                            fileNameWithExt += Path.GetExtension(strFileName);
                            strAttachmentFile = m_EMLFolder + Path.DirectorySeparatorChar + "AttachFolder" + Path.DirectorySeparatorChar + fileNameWithExt;
                            j++;
                        }
                        #endregion save attachment
                        // Writes the bytes even when an earlier extraction already produced a file
                        // for this attachment, so repeated calls create numbered copies.
                        File.WriteAllBytes(strAttachmentFile, data);
                        if (File.Exists(strAttachmentFile))
                        {
                            FileInfo finfo = new FileInfo(strAttachmentFile);
                            // The size reported is the length on disk, which replaces any size
                            // taken from the library.
                            objAttachment.FileSize = (int)finfo.Length;
                        }
                        objAttachment.PathName = strAttachmentFile;
                        objAttachment.AsArray = data;
                        // The caller's ID object is reused as is, so the returned Attachment
                        // carries the same ID it was requested with.
                        objAttachment.Attachment_ID = p_attachIdObj;
                    }//end if (!string.IsNullOrEmpty(strType))
                }//end if
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, ex);
            }
            // Null when the path is empty, the file is missing, the type part is empty, or any
            // step throws.
            return objAttachment;
        }
    }
}
