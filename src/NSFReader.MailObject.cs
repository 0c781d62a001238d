/*
 * Builds mail objects from Lotus Notes documents and turns their sender and recipient addresses
 * into SMTP form. GetMailObject is the entry point for one note. It either fills table data for
 * return receipts or converts the note to an EML file through a Chilkat Email, which it disposes
 * at the end, and then copies size, unread state, subject and importance. The address helpers
 * share one normalisation path: getFormattedID, the optional contact lookup on
 * ReadNSF.m_objSMTPAddrCls, m_objSetSMTPFormat.checkLDAPAddress, and CheckForAlternateCNValue for
 * values that still hold both "CN=" and "@". Each method catches and logs its own exceptions
 * rather than throwing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TORTEZA.MailExaminerCommon;
using log4net;
using TORTEZA.MessagingHelper;

using TORTEZA.SysMessagingItems;
using Domino;
using Chilkat;
using Logger;

using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using CheckLDAP;
using TORTEZA.ICSWriter;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader : IMessagingReader
    {
        #region "Read To,Cc and Bcc"
        /// <summary>
        /// Builds the Cc line as a semicolon-separated string by trying CopyTo, AltCopyTo,
        /// EnterCopyTo and InetCopyTo in that order. Each later item is read only while the result
        /// so far is empty, a lone "." or still contains "%". The final value has its separators
        /// and end dots trimmed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCcFieldFromNoteDoc(NotesDocument p_objCurrentDoc)
        {
            string strReturnCc = string.Empty;
            string strFieldCopyTo = string.Empty;
            string strMailAddr = string.Empty;
            string strAltCopyTo = string.Empty;
            string strEnterCopyTo = string.Empty;
            // Set when any entry still holds "CN=" after the contact lookup, and never reset, so a
            // hit in one item also lets a later item overwrite an unusable result when
            // m_blIsAddCSV is on.
            bool blContactSMTP = false;

            try
            {
                // "CopyTo"
                if (((object[])p_objCurrentDoc.GetItemValue("CopyTo")).Length > 0)
                {
                    // Only the first value decides whether the list is walked; if it is empty or
                    // ".", the item is read whole by readAttribute instead. GetItemValue is called
                    // again at each use, so the item is re-read on every loop test and index.
                    strFieldCopyTo = ((object[])p_objCurrentDoc.GetItemValue("CopyTo"))[0] as string;
                    strEnterCopyTo = string.Empty;
                    if (!string.IsNullOrEmpty(strFieldCopyTo) && strFieldCopyTo != ".")
                    {
                        for (int i = 0; i < ((object[])p_objCurrentDoc.GetItemValue("CopyTo")).Length; i++)
                        {
                            strMailAddr = ((object[])p_objCurrentDoc.GetItemValue("CopyTo"))[i] as string;

                            if (strMailAddr != null)
                            {
                                // An entry that already looks like "Name <addr>" and has no "CN="
                                // part is kept as written, apart from the "%" handling below.
                                if (!strMailAddr.Contains("CN=") && strMailAddr.Contains("<") && strMailAddr.Contains(">"))
                                {
                                    if (strMailAddr.Contains("%"))
                                    {
                                        // Splitting on '<' passes only the address part through
                                        // checkLDAPAddress: "Ann <a%b>" gives "Ann " and "a%b>",
                                        // and the entry becomes "Ann <" plus the checked value;
                                        // any pieces after the second are dropped.
                                        string[] arrFormatContact = strMailAddr.Split(new char[] { '<' });
                                        strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(arrFormatContact[1]);
                                        strMailAddr = arrFormatContact[0] + "<" + strMailAddr;
                                    }

                                   // Entries are joined with a trailing ";" each, which is trimmed
                                   // off when the list is taken as the result.
                                   strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                }
                                else
                                {
                                    // Other entries, such as canonical Notes names, go through the
                                    // full path: format the ID, map it through the contact table
                                    // when one is loaded, then apply the LDAP format check.
                                    strMailAddr = getFormattedID(strMailAddr);

                                    if (ReadNSF.m_objSMTPAddrCls != null)
                                    {
                                        strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                                    }

                                    // The flag is taken after the contact lookup but before
                                    // checkLDAPAddress, so it reflects whether the lookup left a
                                    // canonical name in place.
                                    if (strMailAddr.Contains("CN="))
                                        blContactSMTP = true;

                                    strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                                    // Only values that still carry both a "CN=" part and an "@"
                                    // are handed to CheckForAlternateCNValue.
                                    if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                                        strMailAddr = CheckForAlternateCNValue(strMailAddr);

                                    strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                }
                            }

                            strMailAddr = null;
                        }
                        // check if CC already read and Contact resolve SMTP enabled
                        if (!string.IsNullOrEmpty(strEnterCopyTo) && ((blContactSMTP && m_blIsAddCSV) || string.IsNullOrEmpty(strReturnCc)))
                        {
                            strReturnCc = strEnterCopyTo.TrimEnd(new char[] { ';' });
                        }
                    }
                    else if (string.IsNullOrEmpty(strEnterCopyTo))
                    {
                        // Fallback for a first value that is empty or ".": the whole item is read
                        // by readAttribute, passed through the lookup and format checks without
                        // getFormattedID, and taken as the result unconditionally.
                        strMailAddr = readAttribute(p_objCurrentDoc, "CopyTo");

                        if (ReadNSF.m_objSMTPAddrCls != null)
                        {
                            strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                        }

                        strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                        if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                            strMailAddr = CheckForAlternateCNValue(strMailAddr);

                        strReturnCc = strMailAddr;
                    }
                }

                // "Alt Copy To"
                if (string.IsNullOrEmpty(strReturnCc) ||  strReturnCc == "." || strReturnCc.Contains("%"))
                {
                    // Reached only when CopyTo gave nothing usable. The list logic matches CopyTo
                    // except that empty or "." entries are skipped, bracketed entries containing
                    // "%" are kept unchanged, and getFormattedID is not applied.
                    if (((object[])p_objCurrentDoc.GetItemValue("AltCopyTo")).Length > 0)
                    {
                        strEnterCopyTo = string.Empty;
                        strAltCopyTo = ((object[])p_objCurrentDoc.GetItemValue("AltCopyTo"))[0] as string;

                        if (!string.IsNullOrEmpty(strAltCopyTo) && strAltCopyTo != ".")
                        {
                            for (int i = 0; i < ((object[])p_objCurrentDoc.GetItemValue("AltCopyTo")).Length; i++)
                            {
                                strMailAddr = ((object[])p_objCurrentDoc.GetItemValue("AltCopyTo"))[i] as string;

                                if (!string.IsNullOrEmpty(strMailAddr) && strMailAddr != ".")
                                {
                                    if (!strMailAddr.Contains("CN=") && strMailAddr.Contains("<") && strMailAddr.Contains(">"))
                                    {
                                        strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                    }
                                    else
                                    {
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                                        }

                                        if (strMailAddr.Contains("CN="))
                                            blContactSMTP = true;

                                        strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                                        if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                                            strMailAddr = CheckForAlternateCNValue(strMailAddr);

                                        strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                    }
                                }


                                strMailAddr = null;
                            }

                            // check if CC already read and Contact resolve SMTP enabled
                            if (!string.IsNullOrEmpty(strEnterCopyTo) && ((blContactSMTP && m_blIsAddCSV) || string.IsNullOrEmpty(strReturnCc)))
                            {
                                strReturnCc = strEnterCopyTo.TrimEnd(new char[] { ';' });
                            }
                        }
                        else if (string.IsNullOrEmpty(strEnterCopyTo))
                        {
                            // The single-value fallback overwrites strReturnCc directly, even when
                            // it already held a "%" value.
                            strMailAddr = readAttribute(p_objCurrentDoc, "AltCopyTo");

                            if (ReadNSF.m_objSMTPAddrCls != null)
                            {
                                strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                            }

                            strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                            if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                                strMailAddr = CheckForAlternateCNValue(strMailAddr);

                            strReturnCc = strMailAddr;
                        }
                    }
                }
                // "Enter CopyTo"
                // check if CC unread or imcomplete CC (starting with %) read
                if (string.IsNullOrEmpty(strReturnCc) || strReturnCc == "." || strReturnCc.Contains("%"))
                {
                    // EnterCopyTo repeats the AltCopyTo handling, reusing strAltCopyTo to hold its
                    // first value.
                    if (((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo")).Length > 0)
                    {
                        strEnterCopyTo = string.Empty;
                        strAltCopyTo = ((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo"))[0] as string;

                        if (!string.IsNullOrEmpty(strAltCopyTo) && strAltCopyTo != ".")
                        {
                            for (int i = 0; i < ((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo")).Length; i++)
                            {
                                strMailAddr = ((object[])p_objCurrentDoc.GetItemValue("EnterCopyTo"))[i] as string;

                                if (!string.IsNullOrEmpty(strMailAddr) && strMailAddr != ".")
                                {
                                    if (!strMailAddr.Contains("CN=") && strMailAddr.Contains("<") && strMailAddr.Contains(">"))
                                    {
                                        strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                    }
                                    else
                                    {
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                                        }

                                        if (strMailAddr.Contains("CN="))
                                            blContactSMTP = true;

                                        strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                                        if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                                            strMailAddr = CheckForAlternateCNValue(strMailAddr);

                                        strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                    }
                                }


                                strMailAddr = null;
                            }

                            // check if CC already read and Contact resolve SMTP enabled
                            if (!string.IsNullOrEmpty(strEnterCopyTo) && ((blContactSMTP && m_blIsAddCSV) || string.IsNullOrEmpty(strReturnCc)))
                            {
                                strReturnCc = strEnterCopyTo.TrimEnd(new char[] { ';' });
                            }
                        }
                        else if (string.IsNullOrEmpty(strEnterCopyTo))
                        {
                            strMailAddr = readAttribute(p_objCurrentDoc, "EnterCopyTo");

                            if (ReadNSF.m_objSMTPAddrCls != null)
                            {
                                strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                            }

                            strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                            if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                                strMailAddr = CheckForAlternateCNValue(strMailAddr);

                            strReturnCc = strMailAddr;
                        }
                    }
                }
                // "InetCopyTo"
                // check if CC unread or imcomplete CC (starting with %) read
                if (string.IsNullOrEmpty(strReturnCc) || strReturnCc == "." || strReturnCc.Contains("%"))
                {
                    // InetCopyTo is the last source. Unlike AltCopyTo and EnterCopyTo, it applies
                    // getFormattedID to each entry without brackets, and its fallback runs
                    // whenever the first value is empty or ".", with no test on strEnterCopyTo.
                    if (((object[])p_objCurrentDoc.GetItemValue("InetCopyTo")).Length > 0)
                    {
                        strEnterCopyTo = string.Empty;
                        strFieldCopyTo = ((object[])p_objCurrentDoc.GetItemValue("InetCopyTo"))[0] as string;

                        if (!string.IsNullOrEmpty(strFieldCopyTo) && strFieldCopyTo != ".")
                        {
                            for (int i = 0; i < ((object[])p_objCurrentDoc.GetItemValue("InetCopyTo")).Length; i++)
                            {
                                strMailAddr = ((object[])p_objCurrentDoc.GetItemValue("InetCopyTo"))[i] as string;

                                if (!string.IsNullOrEmpty(strMailAddr) && strMailAddr != ".")
                                {
                                    if (!strMailAddr.Contains("CN=") && strMailAddr.Contains("<") && strMailAddr.Contains(">"))
                                    {
                                        strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                    }
                                    else
                                    {
                                        strMailAddr = getFormattedID(strMailAddr);

                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                                        }

                                        if (strMailAddr.Contains("CN="))
                                            blContactSMTP = true;

                                        strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                                        if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                                            strMailAddr = CheckForAlternateCNValue(strMailAddr);

                                        strEnterCopyTo = strEnterCopyTo + strMailAddr + ";";
                                    }
                                }


                                strMailAddr = null;
                            }

                            // check if CC already read and Contact resolve SMTP enabled
                            if (!string.IsNullOrEmpty(strEnterCopyTo) && ((blContactSMTP && m_blIsAddCSV) || string.IsNullOrEmpty(strReturnCc)))
                            {
                                strReturnCc = strEnterCopyTo.TrimEnd(new char[] { ';' });
                            }
                        }
                        else
                        {
                            strMailAddr = readAttribute(p_objCurrentDoc, "InetCopyTo");

                            strMailAddr = getFormattedID(strMailAddr);

                            if (ReadNSF.m_objSMTPAddrCls != null)
                            {
                                strMailAddr = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strMailAddr);
                            }

                            strMailAddr = m_objSetSMTPFormat.checkLDAPAddress(strMailAddr);

                            if (strMailAddr.Contains("CN=") && strMailAddr.Contains("@"))
                                strMailAddr = CheckForAlternateCNValue(strMailAddr);

                            strReturnCc = strMailAddr;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(strReturnCc))
                    strReturnCc = strReturnCc.Trim(new char[] { '.' });

                return strReturnCc;
            }
            catch (Exception exSetCC)
            {
                // After logging, whatever strReturnCc held when the exception occurred is
                // returned, so a failure in a later item keeps the value from an earlier one.
                m_objLogFile.LogError(CLASS_NAME, "GetCcFieldFromNoteDoc => [CopyTo] :", exSetCC);
            }
            return strReturnCc;
        }
        #endregion

        #region "Read From"
        /// <summary>
        /// Picks the sender from From, then INetFrom, then AltFrom, and writes it onto the caller's
        /// Email. A bracketed SMTP value sets the Sender, From and FromAddress properties directly.
        /// Other values are resolved through the address path and added as header fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetFromFieldFromNoteDoc(NotesDocument p_objCurrentDoc, ref Email p_Object_ChilkatEmail)
        {
            string strFrom = null;
            string strAltFrom = null;

            try
            {
                // "From"
                strFrom = readAttribute(p_objCurrentDoc, "From");

                if (string.IsNullOrEmpty(strFrom) || (!string.IsNullOrEmpty(strFrom) && strFrom.Contains("%")))
                {
                    // "INet From"
                    strAltFrom = readAttribute(p_objCurrentDoc, "INetFrom");

                    // A fallback replaces a non-empty From only when it holds "CN=" and
                    // m_blIsAddCSV is set. For example, a From of "ann%x" gives way to an INetFrom
                    // of "CN=Ann/O=Org" only with m_blIsAddCSV true; an INetFrom without "CN=" is
                    // ignored because From is not empty.
                    if (!string.IsNullOrEmpty(strAltFrom) && ((strAltFrom.Contains("CN=") && m_blIsAddCSV) || string.IsNullOrEmpty(strFrom)))
                        strFrom = strAltFrom;
                }

                // AltFrom is tried after INetFrom only if the value is still empty or still
                // contains "%".
                if (string.IsNullOrEmpty(strFrom) || (!string.IsNullOrEmpty(strFrom) && strFrom.Contains("%")))
                {
                    // "Alt From"
                    strAltFrom = readAttribute(p_objCurrentDoc, "AltFrom");

                    if (!string.IsNullOrEmpty(strAltFrom) && ((strAltFrom.Contains("CN=") && m_blIsAddCSV) || string.IsNullOrEmpty(strFrom)))
                        strFrom = strAltFrom;
                }

                if (!string.IsNullOrEmpty(strFrom))
                {
                    if (!strFrom.Contains("CN=") && strFrom.Contains("<") && strFrom.Contains(">"))
                    {
                        // The getFormattedID output becomes both Sender and From; FromAddress gets
                        // the same value with dots trimmed from the ends.
                        p_Object_ChilkatEmail.Sender = getFormattedID(strFrom);
                        p_Object_ChilkatEmail.From = p_Object_ChilkatEmail.Sender;

                        if (p_Object_ChilkatEmail.Sender != null)
                        {
                            p_Object_ChilkatEmail.FromAddress = p_Object_ChilkatEmail.Sender.Trim(new char[] { '.' });
                            strFrom = strFrom.Trim(new char[] { '.' });

                            if (strFrom.Contains("\""))
                            {
                                strFrom = strFrom.Remove(strFrom.LastIndexOf("\"") + 1);
                                p_Object_ChilkatEmail.FromName = strFrom.Trim(new char[] { '.' });
                            }
                        }
                    }
                    else
                    {
                        // Canonical or unbracketed values go through getFormattedID, the optional
                        // contact lookup, checkLDAPAddress and, for "CN=" values with "@",
                        // CheckForAlternateCNValue.
                        strFrom = getFormattedID(strFrom);

                        if (ReadNSF.m_objSMTPAddrCls != null)
                        {
                            strFrom = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strFrom);
                        }

                        strFrom = m_objSetSMTPFormat.checkLDAPAddress(strFrom);

                        if (strFrom.Contains("CN=") && strFrom.Contains("@"))
                            strFrom = CheckForAlternateCNValue(strFrom);

                        if (!string.IsNullOrEmpty(strFrom))
                        {
                            p_Object_ChilkatEmail.Sender = strFrom;
                            // Here the resolved value is stored as FromAddress and From header
                            // fields rather than through the From property.
                            p_Object_ChilkatEmail.AddHeaderField("FromAddress", strFrom);
                            p_Object_ChilkatEmail.AddHeaderField("From", strFrom);

                            if (strFrom.Contains("\""))
                            {
                                strFrom = strFrom.Remove(strFrom.LastIndexOf("\"") + 1);
                                p_Object_ChilkatEmail.FromName = strFrom.Trim(new char[] { '.' });
                            }
                        }
                    }

                }
            }
            catch (Exception exGetFrom)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetFromFieldFromNoteDoc [Main Method] :", exGetFrom);
            }
        }

        /// <summary>
        /// Handles mail sent on behalf of someone. It compares the formatted "principal" item with
        /// the formatted "From" item and changes the Email only when both are present and differ.
        /// MailSenderName starts as the formatted From value and is replaced by the Email's Sender
        /// in that case. OnBehalfOfSenderName is set only in the header branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSenderFieldFromNoteDoc(NotesDocument p_objCurrentDoc, ref Email p_Object_ChilkatEmail)
        {
            string strFrom = null;
            string strFromFinal = null;

            try
            {
                strFromFinal = getFormattedID(readAttribute(p_objCurrentDoc, "principal"));
                strFrom = getFormattedID(readAttribute(p_objCurrentDoc, "From"));
                MailSenderName = strFrom;

                if (!string.IsNullOrEmpty(strFrom) && !string.IsNullOrEmpty(strFromFinal)
                    && !string.Equals(strFromFinal, strFrom))
                {
                    // For a bracketed SMTP From, From becomes the Sender, and principal becomes
                    // the visible From, FromAddress and FromName, the last two with end dots
                    // trimmed.
                    if (!strFrom.Contains("CN=") && strFrom.Contains("<") && strFrom.Contains(">"))
                    {
                        p_Object_ChilkatEmail.Sender = strFrom;
                        p_Object_ChilkatEmail.From = strFromFinal;
                        
                        p_Object_ChilkatEmail.FromAddress = strFromFinal.Trim(new char[] { '.' });
                        p_Object_ChilkatEmail.FromName = strFromFinal.Trim(new char[] { '.' });
                    }
                    else
                    {
                        // Both values are resolved through the same steps, so the From and
                        // principal headers come out in the same form.
                        if (ReadNSF.m_objSMTPAddrCls != null)
                        {
                            strFrom = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strFrom);
                            strFromFinal = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strFromFinal);
                        }

                        strFrom = m_objSetSMTPFormat.checkLDAPAddress(strFrom);
                        strFromFinal = m_objSetSMTPFormat.checkLDAPAddress(strFromFinal);

                        // Only the From value is tested here. When it qualifies, principal is also
                        // passed to CheckForAlternateCNValue, whatever it contains.
                        if (strFrom.Contains("CN=") && strFrom.Contains("@"))
                        {
                            strFrom = CheckForAlternateCNValue(strFrom);
                            strFromFinal = CheckForAlternateCNValue(strFromFinal);
                        }
                        if (!string.IsNullOrEmpty(strFrom))
                        {
                            // From gets the resolved principal, while Sender, FromAddress and
                            // FromName all get the resolved From value.
                            p_Object_ChilkatEmail.AddHeaderField("Sender", strFrom);
                            p_Object_ChilkatEmail.AddHeaderField("FromAddress", strFrom);
                            p_Object_ChilkatEmail.AddHeaderField("FromName", strFrom);
                            p_Object_ChilkatEmail.AddHeaderField("From", strFromFinal);               
                            OnBehalfOfSenderName = strFromFinal;
                        }
                    }

                    // Reads the Sender property back after the branch, so in the header branch it
                    // holds whatever Sender value the Email has at this point.
                    MailSenderName = p_Object_ChilkatEmail.Sender;
                }
            }
            catch (Exception exSetSender)
            {
                m_objLogFile.LogError(CLASS_NAME, "SetSenderFieldFromNoteDoc [Main Method] :", exSetSender);
            }
        }
        #endregion

        /// <summary>
        /// Method to read the source NSF file and returns a Mail object
        /// </summary>
        /// <param name="p_strAttachPath">Attachment Save Path</param>
        /// <param name="p_objCurrentDoc">NSF Note Document</param>
        /// <param name="p_objLotusSession">Notes Session Object</param>
        /// <returns>Returns a Mail object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mail GetMailObject(string p_strAttachPath
                                    , NotesDocument p_objCurrentDoc
                                    , NotesSession p_objLotusSession
                                    , Filter p_objFilter
                                    , FolderID p_objFolderId
                                    , AttachFilterOptions p_AttachFilter)
        {
            Mail objMail = new Mail();
            Email Object_ChilkatEmail = null;
            string strFormAttribute = string.Empty;

            try
            {
                // Each call creates a new MailID from the folder's reader, mailbox and folder IDs
                // plus a fresh GUID, so reading the same note twice yields two different IDs.
                MailID objAddMailId = new MailID
                    (p_objFolderId.m_objMailboxId.m_strReaderID,
                    p_objFolderId.m_objMailboxId.m_strMailboxID,
                    p_objFolderId.m_strFolderID,
                    Guid.NewGuid().ToString());

                objMail.m_objMail_ID = objAddMailId;
                // Return receipts
                if (readAttribute(p_objCurrentDoc, "Form").ToUpper().Equals("RETURN RECEIPT"))
                {
                    // Notes whose Form item is "Return Receipt", in any letter case, skip EML
                    // conversion and are filled through AddMailTableData, whose returned object
                    // replaces objMail.
                    objMail = AddMailTableData(ref objMail, p_strAttachPath, p_objCurrentDoc, m_lotusNotesSession, p_objFilter, p_objFolderId, p_AttachFilter, ref Object_ChilkatEmail);
                }
                else
                {
                    // Convert the note to an EML file
                    objMail.m_strEMLFilePath = ConvertNoteToEML(p_objCurrentDoc, p_strAttachPath, ref Object_ChilkatEmail, p_objFilter, true);

                    // AddMailTableData runs after conversion only when a path came back but no
                    // file exists at it; an empty path skips it. Object_ChilkatEmail is passed by
                    // ref, may be set by either call, and is disposed in the finally block.
                    if (!string.IsNullOrEmpty(objMail.m_strEMLFilePath) && !File.Exists(objMail.m_strEMLFilePath))
                        AddMailTableData(ref objMail, p_strAttachPath, p_objCurrentDoc, m_lotusNotesSession, p_objFilter, p_objFolderId, p_AttachFilter, ref Object_ChilkatEmail);
                }

                // Size, unread state and subject each sit in their own try, so a failure in one is
                // logged and the others are still read.
                try
                {
                    objMail.Size = p_objCurrentDoc.Size;
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetMailObject[Size] :", ex);
                }
                // Only COM errors are caught here. Any other exception from the unread lookup
                // reaches the outer catch, which skips the subject and importance steps.
                try
                {
                    objMail.UnRead = GetUnReadStatus(p_objCurrentDoc.NoteID);
                }
                catch (COMException ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetMailObject  [COM Error] :", ex);
                }
                #region "Subject"
                try
                {
                    objMail.Subject = readAttribute(p_objCurrentDoc, "Subject");
                }
                catch (Exception ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetMailObject [Read Subject] :", ex);
                }
                #endregion
                // Every note read here is classed as an ordinary mail message, including return
                // receipts.
                objMail.MessageClass = "IPM.Note";
                objMail.IPMClass = "IPM.Note";
                objMail.m_objIPMClassType = IPMClassType.Mail;
                #region "Importance"

                try
                {
                    string strFieldImportance = "";

                    // Only the first Importance value is used. A null first element throws inside
                    // this try, which is logged and leaves Importance as the Mail already had it.
                    if (!string.IsNullOrEmpty(((Object[])p_objCurrentDoc.GetItemValue("Importance"))[0].ToString()))
                        strFieldImportance = (string)((Object[])p_objCurrentDoc.GetItemValue("Importance"))[0];

                    // Normal priority is the default when the item is empty or unrecognised.
                    objMail.Importance = 1;

                    if (!string.IsNullOrEmpty(strFieldImportance))
                    {
                        // The match ignores case and yields 2 for "high", 1 for "normal" and 0 for
                        // "low"; the numeric texts "1" and "3" count as high and low, while "2" or
                        // any other text falls to the default of 1. For example, "HIGH" becomes 2.
                        switch (strFieldImportance.ToLower())
                        {
                            case "high":
                            case "1":
                                objMail.Importance = 2;
                                break;
                            case "normal":
                                objMail.Importance = 1;
                                break;
                            case "low":
                            case "3":
                                objMail.Importance = 0;
                                break;
                            default:
                                objMail.Importance = 1;
                                break;
                        }
                    }
                }
                catch (Exception exGetFlag)
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetMailObject [Main Method] :", exGetFlag);
                }
                #endregion
            }
            catch (Exception exGetMail)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetMailObject [Main Method] :", exGetMail);
            }
            finally
            {
                // The Chilkat Email is disposed whether or not reading succeeded. After an error,
                // objMail is still returned with whatever was set before the failure.
                if (Object_ChilkatEmail != null)
                {
                    Object_ChilkatEmail.Dispose();
                    Object_ChilkatEmail = null;
                }
            }

            return objMail;
        }

        #region "Recipients"
        /// <summary>
        /// Rebuilds the Email's Cc, Bcc and To lists from the CopyTo, BlindCopyTo and SendTo items,
        /// in that order. Each list is cleared only when its item value is not null. Every value is
        /// then converted with Convert.ToString, passed through checkLDAPAddress, and added with an
        /// empty display name if the result is not empty. An exception stops the remaining lists
        /// and is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Recipients(NotesDocument p_objCurrentDoc, ref Email Object_ChilkatEmail)
        {
            object[] objMultiValue = null;
            string strRecipient = null;

            try
            {
                objMultiValue = (object[])p_objCurrentDoc.GetItemValue("CopyTo");

                if (objMultiValue != null)
                {
                    Object_ChilkatEmail.ClearCC();

                    for (int i = 0; i < objMultiValue.Length; i++)
                    {
                        strRecipient = m_objSetSMTPFormat.checkLDAPAddress(Convert.ToString(objMultiValue[i]));
                        if (!string.IsNullOrEmpty(strRecipient))
                            Object_ChilkatEmail.AddCC(string.Empty, strRecipient);

                        strRecipient = null;
                    }
                }

                objMultiValue = null;

                objMultiValue = (object[])p_objCurrentDoc.GetItemValue("BlindCopyTo");

                if (objMultiValue != null)
                {
                    Object_ChilkatEmail.ClearBcc();

                    for (int i = 0; i < objMultiValue.Length; i++)
                    {
                        strRecipient = m_objSetSMTPFormat.checkLDAPAddress(Convert.ToString(objMultiValue[i]));
                        if (!string.IsNullOrEmpty(strRecipient))
                            Object_ChilkatEmail.AddBcc(string.Empty, strRecipient);

                        strRecipient = null;
                    }
                }

                objMultiValue = null;
                objMultiValue = (object[])p_objCurrentDoc.GetItemValue("SendTo");

                if (objMultiValue != null)
                {
                    Object_ChilkatEmail.ClearTo();

                    for (int i = 0; i < objMultiValue.Length; i++)
                    {
                        strRecipient = m_objSetSMTPFormat.checkLDAPAddress(Convert.ToString(objMultiValue[i]));
                        if (!string.IsNullOrEmpty(strRecipient))
                            Object_ChilkatEmail.AddTo(string.Empty, strRecipient);

                        strRecipient = null;
                    }
                }
            }

            catch (Exception exRecip)
            {
                m_objLogFile.LogError(CLASS_NAME, " Recipients ", exRecip);
            }
        }
        #endregion
    }
}
