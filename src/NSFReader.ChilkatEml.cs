/*
 * Turns mail items read from NSF data into EML files through a ChilkatEmail2 object, and pulls
 * attachments out of a parsed message into files under an AttachFolder directory below
 * m_strEmlFolder. GetValue cleans up semicolon-separated address fields by passing each entry
 * through ReadNSF.m_objSMTPAddrCls, when that is set, and then through m_objSetSMTPFormat.
 * createEml either reloads an EML already written at EmlPath (the HTML case) or builds a new
 * message from the plain body and attachment files. It then adds headers and a date and saves the
 * result under a random name. getrelateditemlist and getAttachmentList walk the related items and
 * attachments of a loaded message, write their bytes to disk unless the filter excludes all, add
 * an Attachment to a caller-supplied list and raise OnAttachmentFound for each one. All four
 * methods catch exceptions and log them through m_objLogFile instead of throwing.
 */
using System;
using System.IO;
using System.Collections;
using TORTEZA.SysMessagingItems;
using System.Collections.Generic;
using log4net;
using Logger;
using TORTEZA.MailExaminerCommon;
using CheckLDAP;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        #region getvalue

        /// <summary>
        /// Gets the To-From values for NSF files
        /// </summary>
        /// <param name="p_strKey">To-From part key [SendTo,CopyTo,BCCto,Principal]</param>
        /// <param name="p_strValue">subkey value of To-From part(D,F,O)</param>
        /// <returns>returns the To-From string with to-from parts</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetValue(string p_strKey, string p_strValue)
        {
            string l_strMethodName = "GetValue";
            // Starts empty, so a null or empty value comes back as an empty string.
            string l_strAddress = "";
            try
            {

                if ((!string.IsNullOrEmpty(p_strValue)) && (!string.IsNullOrEmpty(p_strValue)))
                {
                    // Keys that carry addresses are split and resolved entry by entry; any other
                    // key returns the value unchanged.
                    switch (p_strKey)
                    {
                        case "Principal":
                        case "SendTo":
                        case "InetSendTo":
                        case "InetTo":
                        case "EnterSendTo":
                        case "AltSendTo":
                        case "To":
                        case "Recipients":
                        case "From":
                        case "CopyTo":
                        case "InetCopyTo":
                        case "EnterCopyTo":
                        case "BlindCopyTo":
                        case "EnterBlindCopyTo":
                        case "AltFrom":
                        case "AltCopyTo":
                        case "EnterTo":
                        case "UpdatedBy":
                        case "INetFrom":
                        case "dspFrom":
                            // Split keeps empty entries, so doubled separators pass empty strings
                            // to the resolvers. Example: "A;B" gives two entries, each resolved,
                            // and the joined result is "A';B'" once the trailing separator is
                            // trimmed.
                            string[] splitAdd = p_strValue.Split(new char[] { ';' });
                            foreach (string str in splitAdd)
                            {
                                string strAdd = str;
                                // The contact lookup is optional; when ReadNSF.m_objSMTPAddrCls is
                                // null, the raw entry goes straight to checkLDAPAddress.
                                if (ReadNSF.m_objSMTPAddrCls != null)
                                {
                                    strAdd = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAdd);
                                }
                                l_strAddress += m_objSetSMTPFormat.checkLDAPAddress(strAdd) + ";";
                            }
                            // TrimEnd removes every trailing ';', including those left by empty
                            // results at the end of the list.
                            l_strAddress = l_strAddress.TrimEnd(new char[] { ';' });
                            break;
                        default:
                            l_strAddress = p_strValue;
                            break;
                    }
                }
            }
            catch (Exception Ex)
            {
                // On failure the addresses built so far are still returned.
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName, Ex);
            }
            return l_strAddress;
        }
        #endregion

        #region createEml
        /// <summary>
        /// Create a EML file for the given mail
        /// </summary>
        /// <param name="p_bIsHtml">true if EML has a HTML part , false if not exists </param>
        /// <param name="p_objNsfProp">nsf properties </param>
        /// <param name="NDLPathList">list of attachments</param>
        /// <param name="p_FolderID">Folder information of the file </param>
        /// <param name="p_MailId">mail unique Id</param>
        /// <returns>returns EML file path</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string createEml(bool p_bIsHtml, NSFProperties p_objNsfProp, ArrayList NDLPathList, FolderID p_FolderID, string p_MailId, AttachFilterOptions p_AttachFilterObj)
        {
            string l_strMethodName = "createEml";
            string l_strEmlPath = string.Empty, l_strHtmlBody = string.Empty, l_strBody = string.Empty;
            Mail l_NsfMail = null;
            CHILKATMAILLib2.ChilkatEmail2 l_objChilkatMailCls = null;
            AttachFilterOptions l_AttachFilterObj;
            string l_strName = null;
            int l_iIndex = 0;
            try
            {

                // A fresh message object is created on every call and is only used to build and
                // save this one EML.
                l_objChilkatMailCls = new CHILKATMAILLib2.ChilkatEmail2();
                l_NsfMail = new Mail();
                l_AttachFilterObj = p_AttachFilterObj;

                // In the HTML case the body and parts come from the EML already written at
                // EmlPath. That file is deleted right after loading, so a second call with the
                // same properties would find nothing to load.
                if (p_bIsHtml)///load the HTml part alone into EML file 
                {
                    l_objChilkatMailCls.LoadEml(p_objNsfProp.EmlPath);
                    if (File.Exists(p_objNsfProp.EmlPath))
                        File.Delete(p_objNsfProp.EmlPath);
                }
                else
                {
                    // In the plain case the body text comes from the properties and the
                    // attachments from the files listed in Attachmentlist.
                    l_strBody = p_objNsfProp.Body;
                    if (p_objNsfProp.Attachmentlist != null)
                    {
                        // l_iIndex counts only the attachments actually added, so it matches the
                        // message's attachment index used by SetAttachmentFilename; a missing file
                        // does not advance it.
                        foreach (Attachment l_strAttachment in p_objNsfProp.Attachmentlist)
                        {
                            try
                            {
                                l_strName = l_strAttachment.FileName;
                                if (File.Exists(l_strAttachment.PathName))
                                {
                                    l_objChilkatMailCls.AddFileAttachment(l_strAttachment.PathName);

                                    //Attachment Name change
                                    if (!(Path.GetFileName(l_strAttachment.PathName).ToLower().Equals(l_strAttachment.DisplayName.ToLower())))
                                    {
                                        // Renames the attachment inside the message when the
                                        // stored file name differs from DisplayName, ignoring
                                        // case. For example, a stored "a(1).pdf" with display name
                                        // "a.pdf" appears as "a.pdf".
                                        l_objChilkatMailCls.SetAttachmentFilename(l_iIndex, l_strAttachment.DisplayName);
                                    }

                                    l_iIndex++;
                                }
                                // The temporary file is deleted whether or not it existed when
                                // attaching was tried; if AddFileAttachment throws, the catch runs
                                // instead and the file stays.
                                if (File.Exists(l_strAttachment.PathName))
                                    File.Delete(l_strAttachment.PathName);
                            }
                            catch (Exception Ex)
                            {
                                // Errors are logged per attachment, so one bad file does not stop
                                // the others from being added.
                                m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [For Loop] :", Ex);
                            }
                        }
                    }
                }
                // The body is set only in the plain case, so a body loaded from an existing EML is
                // not overwritten.
                if (!p_bIsHtml)
                {
                    l_objChilkatMailCls.Body = l_strBody;
                }
                l_objChilkatMailCls.subject = p_objNsfProp.Subject;
                // Leading and trailing dots are stripped from the sender address and name before
                // they are written.
                l_objChilkatMailCls.FromAddress = p_objNsfProp.FromAddr.Trim(new char[] { '.' });
                l_objChilkatMailCls.fromName = p_objNsfProp.From.Trim(new char[] { '.' });

                l_objChilkatMailCls.From = p_objNsfProp.FromAddr.Trim(new char[] { '.' });
                // Message-ID and the numeric Importance are copied as raw header fields.
                l_objChilkatMailCls.AddHeaderField("Message-ID", p_objNsfProp.MessageId);
                l_objChilkatMailCls.AddHeaderField("Importance", p_objNsfProp.Importance.ToString());
                
                // Each entry is attached from FileName when that file exists. The file at PathName
                // is deleted in finally, whether attaching succeeded or failed.
                if (NDLPathList!=null)
                {
                    foreach (Attachment l_MailAttchment in NDLPathList)
                    {
                        try
                        {
                            if (File.Exists(l_MailAttchment.FileName))
                                l_objChilkatMailCls.AddFileAttachment(l_MailAttchment.FileName);
                            else
                                m_objLogFile.LogDebug(l_strMethodName + "Attachment name " + Path.GetFileName(l_MailAttchment.PathName) + " is not exists.");
                        }
                        catch (Exception Ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [For Loop] :", Ex);
                        }
                        finally
                        {
                            if (File.Exists(l_MailAttchment.PathName))
                                File.Delete(l_MailAttchment.PathName);
                        }
                    }
                }
                // The trimmed SendTo is written back to the properties object, so the caller also
                // sees the dot-stripped value.
                p_objNsfProp.SendTo = p_objNsfProp.SendTo.Trim(new char[] { '.' });
                // TO, CC and BCC headers are added only when non-empty; CopyTo and BlindCopyTo are
                // used without trimming.
                if (!string.IsNullOrEmpty(p_objNsfProp.SendTo))
                {
                    l_objChilkatMailCls.AddHeaderField("TO", p_objNsfProp.SendTo);
                }
                if (!string.IsNullOrEmpty(p_objNsfProp.CopyTo))
                {
                    l_objChilkatMailCls.AddHeaderField("CC", p_objNsfProp.CopyTo);
                }
                if (!string.IsNullOrEmpty(p_objNsfProp.BlindCopyTo))
                {
                    l_objChilkatMailCls.AddHeaderField("BCC", p_objNsfProp.BlindCopyTo);
                }
               
                if (!string.IsNullOrEmpty(p_objNsfProp.InetHeader))
                {

                    char[] charArr = "\r\n".ToCharArray();
                    // Splitting on both CR and LF with RemoveEmptyEntries gives one element per
                    // header line. Folded continuation lines become separate elements and are
                    // added only if they contain a colon.
                    string[] arrHeaderString = p_objNsfProp.InetHeader.Split(charArr, StringSplitOptions.RemoveEmptyEntries);
                    // The try wraps the whole loop, so an exception on one header line skips all
                    // the lines after it.
                    try
                    {
                        foreach (string arrStr in arrHeaderString)
                        {
                            if (arrStr.Contains(":") && arrStr.Length > 0)
                            {
                                // The name is the text before the first colon and the content is
                                // everything after it, leading space included. For example,
                                // "X-Foo: bar" gives name "X-Foo" and content " bar".
                                string arrHeader = arrStr.Substring(0, arrStr.IndexOf(':'));
                                string arrContent = arrStr.Substring(arrHeader.Length + 1);
                                l_objChilkatMailCls.AddHeaderField(arrHeader, arrContent);
                            }
                        }
                    }
                    catch (Exception Ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, " CreateEml  " , Ex);
                    }
                }

                // The message date is the first value not equal to DateTime.MinValue, in the order
                // Delivered, Posted, DocCreated, Forwarded, OriginalModTime, SentToRepository,
                // Display, Revisions. For example, if Delivered is unset and Posted is set, Posted
                // is used.
                if (p_objNsfProp.DeliveredDate != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.DeliveredDate;
                }
                else if (p_objNsfProp.PostedDate != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.PostedDate;
                }
                else if (p_objNsfProp.DocCreatedDate != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.DocCreatedDate;
                }
                else if (p_objNsfProp.ForwardedDate != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.ForwardedDate;
                }
                else if (p_objNsfProp.OriginalModTime != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.OriginalModTime;
                }
                else if (p_objNsfProp.SentToRepositoryDate != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.SentToRepositoryDate;
                }
                else if (p_objNsfProp.DisplayDate != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.DisplayDate;
                }
                else if (p_objNsfProp.RevisionsDate != DateTime.MinValue)
                {
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.RevisionsDate;
                }
                else
                {
                    // Reached only when every candidate is unset, so this assigns
                    // DateTime.MinValue.
                    l_objChilkatMailCls.LocalDate = p_objNsfProp.DeliveredDate;
                }
                // The file name is the string form of a non-negative random integer from
                // m_objRandom, followed by ".eml".
                l_strEmlPath = m_strEmlFolder + @"\" + m_objRandom.Next().ToString() + ".eml";
                // Removes the library's default X-Mailer header when the header text contains it.
                if (l_objChilkatMailCls.Header.Contains("X-Mailer: Chilkat Software Inc (http://www.chilkatsoft.com)\r\n"))
                {
                    l_objChilkatMailCls.RemoveHeaderField("X-Mailer");
                }
                // Importance 0, 1 and 2 map to X-Priority Low, Normal and High; any other value
                // adds no X-Priority, though the numeric Importance header above remains.
                switch (p_objNsfProp.Importance)
                {
                    case 0:
                        l_objChilkatMailCls.AddHeaderField("X-Priority", "Low");
                        break;
                    case 1:
                        l_objChilkatMailCls.AddHeaderField("X-Priority", "Normal");
                        break;
                    case 2:
                        l_objChilkatMailCls.AddHeaderField("X-Priority", "High");
                        break;
                    default:
                        break;
                }
                // The output folder is created only now, just before saving, if it is missing.
                if (!Directory.Exists(m_strEmlFolder))
                    Directory.CreateDirectory(m_strEmlFolder);
                l_objChilkatMailCls.charset = "utf-8";
                // Saves the message as UTF-8, since the charset is set on the line above.
                l_objChilkatMailCls.SaveEml(l_strEmlPath);

            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName + " [Main Method] :", Ex);
                // On any failure the empty path tells the caller that no EML was produced.
                l_strEmlPath = string.Empty;
            }
            return l_strEmlPath;

        }
        #endregion

        #region getrelated
        /// <summary>
        /// Gets the related attachment contents and forms the attachment list into Attachment object
        /// </summary>
        /// <param name="p_AttachList">attachment final list</param>
        /// <param name="f_objChilkatMail">EML processing class object</param>
        /// <param name="p_FolderID">Folder information of the file </param>
        /// <param name="p_MailID">mail unique Id</param>
        /// <returns>returns the finallist of attachment </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList getrelateditemlist(ref ArrayList p_AttachList, CHILKATMAILLib2.ChilkatEmail2 f_objChilkatMail, FolderID p_FolderID, string p_MailID, AttachFilterOptions p_AttachFilterObj)
        {
            string l_strMethodName = "createEml()";
            AttachFilterOptions l_AttachFilterObj = null;
            try
            {
                // The count is read once, before the loop; the index then runs from 0 to count
                // minus 1.
                int l_iRelatedCount = f_objChilkatMail.NumRelatedItems;
                l_AttachFilterObj = p_AttachFilterObj;
                for (int l_index = 0; l_index < l_iRelatedCount; l_index++)
                {
                    try
                    {
                        // The list is created on the first item. Because it is passed by ref, the
                        // caller's variable receives the new list; with zero items a null list
                        // stays null.
                        if (p_AttachList == null)
                        {
                            p_AttachList = new System.Collections.ArrayList();
                        }
                        int l_ifilecount = 0;
                        Attachment l_objAttachment = new Attachment();
                        // The "-1" suffix, after the item index, marks related items, while
                        // getAttachmentList uses "-0". For example, index 2 gives "<guid>-2-1".
                        string l_strGUId = Guid.NewGuid().ToString() + "-" + l_index.ToString() + "-1";
                        // The AttachmentID combines the reader, mailbox, folder and mail ids with
                        // this per-item GUID.
                        AttachmentID l_objAttachmentId = new AttachmentID(p_FolderID.m_objMailboxId.m_strReaderID, p_FolderID.m_objMailboxId.m_strMailboxID, p_FolderID.m_strFolderID, p_MailID, l_strGUId);
                        l_objAttachment.Attachment_ID = l_objAttachmentId;
                        string l_strFileName = f_objChilkatMail.GetRelatedFilename(l_index);
                        l_objAttachment.DisplayName = l_strFileName;
                        l_objAttachment.FileName = l_strFileName;                       
                        l_objAttachment.Extension = System.IO.Path.GetExtension(l_strFileName);

                        try
                        {
                            // Hidden is set before ContentID is read, so a failure reading
                            // ContentID still leaves the item marked hidden.
                            l_objAttachment.Hidden = true;
                            l_objAttachment.ContentID = f_objChilkatMail.GetRelatedContentID(l_index);
                        }
                        catch(Exception Ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME,l_strMethodName,"Contentid:",Ex);
                        }
                        // Bytes are written to disk only when there is no filter or ExcludeAll is
                        // false. Otherwise the item is still added and the event still fires, but
                        // PathName, AsArray and FileSize stay unset.
                        if((l_AttachFilterObj==null)||(!l_AttachFilterObj.ExcludeAll))
                        {
                        byte[] l_byArr = (byte[])f_objChilkatMail.GetRelatedData(l_index);
                        string l_strPath = this.m_strEmlFolder + Path.DirectorySeparatorChar.ToString() + "AttachFolder" + Path.DirectorySeparatorChar.ToString();
                        if (!Directory.Exists(l_strPath))
                        {
                            try
                            {
                                Directory.CreateDirectory(l_strPath);
                            }
                            catch(Exception Ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, l_strMethodName, "AttachmentFolder:"+l_strPath, Ex);
                            }
                        }
                        // GetFileName drops any directory part of the related item's file name
                        // before it is placed in AttachFolder.
                        string l_strLocalName = Path.GetFileName(l_strFileName);
                        string l_strAttachmentPath = l_strPath + l_strLocalName;
                        // Finds a free name by adding a counter. For example, if "logo.png" exists
                        // it tries "logo(0).png", then "logo(1).png", until no such file exists.
                        while (File.Exists(l_strAttachmentPath))
                        {
                            string l_astr = Path.GetFileNameWithoutExtension(l_strLocalName);
                            string l_strFName = l_astr + "(" + l_ifilecount.ToString() + ")";
                            l_strFName = l_strFName + Path.GetExtension(l_strLocalName);
                            l_strAttachmentPath = this.m_strEmlFolder + Path.DirectorySeparatorChar.ToString() + "AttachFolder" + Path.DirectorySeparatorChar.ToString() + l_strFName;
                            l_ifilecount++;
                        }
                        File.WriteAllBytes(l_strAttachmentPath, l_byArr);
                        l_objAttachment.PathName = l_strAttachmentPath;
                        l_objAttachment.AsArray = l_byArr;
                        // FileSize is the length on disk, cast to int.
                        if (File.Exists(l_strAttachmentPath))
                        {
                            FileInfo finfo = new FileInfo(l_strAttachmentPath);
                            l_objAttachment.FileSize = (int)finfo.Length;
                        }
                        }
                        if (p_AttachList != null)
                            p_AttachList.Add(l_objAttachment);
                        // Listeners get each item after it has been written and added to the list.
                        if (this.OnAttachmentFound != null)
                        {
                            this.OnAttachmentFound(l_objAttachment);
                        }
                    }
                    catch (Exception Ex)
                    {
                        // A failure on one item is logged and the loop moves on to the next index.
                        m_objLogFile.LogError(CLASS_NAME, l_strMethodName, "Iterating attachment", Ex);
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName, Ex);
            }

            // Returns the same reference the ref parameter now holds.
            return p_AttachList;

        }
        #endregion

        #region getattachment
        /// <summary>
        /// Gets the attachment list
        /// </summary>
        /// <param name="p_List">attachment list</param>
        /// <param name="f_objChilkatMail">EML processing obj</param>
        /// <param name="p_FolderID">Folder reference information</param>
        /// <param name="p_MailID">unique mail ID</param>
        /// <returns>returns the Fianla attachment list with properties</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList getAttachmentList(ref ArrayList p_List, CHILKATMAILLib2.ChilkatEmail2 f_objChilkatMail, FolderID p_FolderID, string p_MailID, AttachFilterOptions p_ObjAttachFilter)
        {
            string l_strMethodName = "getAttachmentList()";
            int l_intnoofatt;
            AttachFilterOptions l_AttachFilterObj=null;
            try
            {
                // The attachment count is read once, before the loop.
                l_intnoofatt = f_objChilkatMail.NumAttachments;

                l_AttachFilterObj=p_ObjAttachFilter;

                for (int atindex = 0; atindex < l_intnoofatt; atindex++)
                {
                    // The object and its ID are built outside the inner try, so an exception here
                    // is caught by the outer handler and ends the whole loop.
                    Attachment l_objAttachment = new Attachment();
                    // The "-0" suffix marks regular attachments, as opposed to the "-1" used for
                    // related items.
                    string l_guId = Guid.NewGuid().ToString() + "-" + atindex.ToString()+"-0";
                    AttachmentID l_objAttachmentId = new AttachmentID(p_FolderID.m_objMailboxId.m_strReaderID, p_FolderID.m_objMailboxId.m_strMailboxID, p_FolderID.m_strFolderID, p_MailID, l_guId);
                    l_objAttachment.Attachment_ID = l_objAttachmentId;

                    try
                    {
                        if (p_List == null)
                        {
                            p_List = new System.Collections.ArrayList();
                        }
                        int l_ifilecount = 0;
                        string l_strFileName = f_objChilkatMail.GetAttachmentFilename(atindex);
                        l_objAttachment.DisplayName = l_strFileName;
                        l_objAttachment.FileName = l_strFileName;
                        // The size comes from the message, not from a written file, so it is set
                        // even when ExcludeAll skips writing.
                        l_objAttachment.FileSize = f_objChilkatMail.GetAttachmentSize(atindex);
                        l_objAttachment.Extension = System.IO.Path.GetExtension(l_strFileName);

                        // Same filter rule as for related items, but regular attachments are not
                        // marked Hidden.
                        if ((l_AttachFilterObj == null) || (!l_AttachFilterObj.ExcludeAll))
                        {
                            byte[] l_byArr = (byte[])f_objChilkatMail.GetAttachmentData(atindex);
                            string l_strPath = this.m_strEmlFolder + Path.DirectorySeparatorChar.ToString() + "AttachFolder" + Path.DirectorySeparatorChar.ToString();
                            if (!Directory.Exists(l_strPath))
                            {
                                try
                                {
                                    Directory.CreateDirectory(l_strPath);
                                }
                                catch(Exception Ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, l_strMethodName, "AttachmentFolder:" + l_strPath, Ex);
                                }
                            }
                            string l_strLocalName = Path.GetFileName(l_strFileName);
                            string l_strAttachmentPath = l_strPath + l_strLocalName;
                            try
                            {
                                // ContentID is read only on the path that writes the data; a
                                // failure is logged and the attachment is still saved.
                                l_objAttachment.ContentID = f_objChilkatMail.GetAttachmentContentID(atindex);
                            }
                            catch (Exception Ex)
                            {
                                m_objLogFile.LogError(CLASS_NAME, l_strMethodName, "Contentid:", Ex);
                            }
                            // Same numbering as for related items: "a.txt" becomes "a(0).txt",
                            // then "a(1).txt", until the name is free.
                            while (File.Exists(l_strAttachmentPath))
                            {
                                string l_astr = Path.GetFileNameWithoutExtension(l_strLocalName);
                                string l_strFName = l_astr + "(" + l_ifilecount.ToString() + ")";
                                l_strFName = l_strFName + Path.GetExtension(l_strLocalName);
                                l_strAttachmentPath = this.m_strEmlFolder + Path.DirectorySeparatorChar.ToString() + "AttachFolder" + Path.DirectorySeparatorChar.ToString() + l_strFName;
                                l_ifilecount++;
                            }
                            File.WriteAllBytes(l_strAttachmentPath, l_byArr);
                        
                            l_objAttachment.PathName = l_strAttachmentPath;
                            l_objAttachment.AsArray = l_byArr;
                        }
                        if (p_List != null)
                            p_List.Add(l_objAttachment);
                        // The event fires for every attachment, including those whose data was not
                        // written because of ExcludeAll.
                        if (this.OnAttachmentFound != null)
                        {
                            this.OnAttachmentFound(l_objAttachment);
                        }
                    }
                    catch (Exception Ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, l_strMethodName, "Iterating attachment", Ex);
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, l_strMethodName, Ex);
            }
            // Returns the list held by the ref parameter, which may be a list newly created here.
            return p_List;
        }
        #endregion
    }
}
