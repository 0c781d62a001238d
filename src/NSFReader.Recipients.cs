/*
 * Builds the To and Bcc recipient strings for a Notes document, each as a semicolon-separated
 * list. For each header, several document items are tried in a fixed order, and the next item is
 * consulted only while the result so far is empty, a lone ".", or still contains "%". Most entries
 * pass through the same chain: getFormattedID expands an abbreviated hierarchical name, the shared
 * ReadNSF.m_objSMTPAddrCls lookup runs when that object is set, checkLDAPAddress reformats the
 * value, and CheckForAlternateCNValue handles values that still mix "CN=" with "@". Entries
 * already shaped as name <address> without "CN=" skip that chain. Errors are logged and whatever
 * was built so far is returned.
 */
using System;
using System.Runtime.CompilerServices;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Tries SendTo, then AltSendTo, then EnterSendTo, then InetSendTo. Each later item only
        /// comes into play while the result is empty, "." or contains "%", so the first stage that
        /// yields a clean value wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetToFieldFromNoteDoc(Domino.NotesDocument p_objCurrentDoc)
        {
            string strReturnValue = string.Empty;
            string strAddress = string.Empty;
            string struserEmail = string.Empty;
            string varNodeEmailID = string.Empty;
            string strReceipentList = string.Empty;
            // Set once any converted entry still holds "CN=" after the contact lookup. It is never
            // cleared, so a hit in SendTo also lets the AltSendTo, EnterSendTo and InetSendTo
            // lists overwrite a non-empty result.
            bool blnCheckCN = false;
            int varNodeEmailIDCount = 0;
            try
            {
                struserEmail = ((object[])(p_objCurrentDoc.GetItemValue("InetSendTo"))).Length > 0 ? (((object[])(p_objCurrentDoc.GetItemValue("InetSendTo")))[0] as string) : string.Empty;
                // The InetSendTo count is captured here and reused as the loop bound in the last
                // stage, which reads the item again for every entry.
                varNodeEmailIDCount = ((object[])(p_objCurrentDoc.GetItemValue("InetSendTo"))).Length;
                varNodeEmailID = string.Empty;
                // Every GetItemValue result is cast to object[]; a failed cast throws into the
                // catch below, and the method then returns the value built so far.
                if (((object[])(p_objCurrentDoc.GetItemValue("SendTo"))).Length > 0)
                {
                    strAddress = (((object[])(p_objCurrentDoc.GetItemValue("SendTo")))[0] as string);
                    // The first entry decides the mode. A usable first entry means every entry is
                    // processed one by one; an empty or "." first entry falls back to reading the
                    // item as a whole through readAttribute.
                    if (!string.IsNullOrEmpty(strAddress) && strAddress != ".")
                    {
                        for (int i = 0; i < ((object[])(p_objCurrentDoc.GetItemValue("SendTo"))).Length; i++)
                        {
                            varNodeEmailID = ((object[])(p_objCurrentDoc.GetItemValue("SendTo")))[i] as string;

                            // Unlike the later stages, this loop skips only null entries, so empty
                            // strings and "." entries still go through the conversion chain.
                            if (!(varNodeEmailID == null))
                            {
                                // An entry without "CN=" but with both angle brackets is taken as
                                // an already formed name <address> and is appended as it is.
                                if (!varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("<") && varNodeEmailID.Contains(">"))
                                {
                                    // With "%", only the text after the first "<" goes through
                                    // checkLDAPAddress and the display part is put back in front:
                                    // "Name <a%b>" becomes "Name <" plus checkLDAPAddress("a%b>").
                                    if (varNodeEmailID.Contains("%"))
                                    {
                                        string[] arr_Email = varNodeEmailID.Split('<');
                                        varNodeEmailID = m_objSetSMTPFormat.checkLDAPAddress(arr_Email[1]);
                                        varNodeEmailID = arr_Email[0] + "<" + varNodeEmailID;
                                    }

                                    strReceipentList += varNodeEmailID + ";";
                                }
                                else
                                {
                                    // Other entries are canonicalised first, e.g. "User/Unit/Org"
                                    // becomes "CN=User/OU=Unit/O=Org", so the contact lookup sees
                                    // the canonical form.
                                    varNodeEmailID = getFormattedID(varNodeEmailID);
                                    if (ReadNSF.m_objSMTPAddrCls != null)
                                    {
                                        varNodeEmailID = ReadNSF.m_objSMTPAddrCls.getContactSMTP(varNodeEmailID);
                                    }


                                    // The flag is tested after the lookup and before
                                    // checkLDAPAddress, so it records names that still carry "CN="
                                    // once the lookup has run.
                                    if (varNodeEmailID.Contains("CN=")) blnCheckCN = true;
                                    varNodeEmailID = m_objSetSMTPFormat.checkLDAPAddress(varNodeEmailID);
                                    // Only values that still hold both "CN=" and "@" after
                                    // reformatting are handed to CheckForAlternateCNValue.
                                    if (varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("@")) varNodeEmailID = CheckForAlternateCNValue(varNodeEmailID);
                                    strReceipentList += varNodeEmailID + ";";
                                }
                            }
                            varNodeEmailID = null;
                        }

                        // && binds tighter than ||, so this reads (blnCheckCN && m_blIsAddCSV) ||
                        // result empty. In this first stage the result is always empty, so any
                        // non-empty list is taken.
                        if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                        {
                            // Leading dots of the whole list are stripped and the final separator
                            // dropped, e.g. ".a@x;b@y;" gives "a@x;b@y".
                            strReturnValue = strReceipentList.TrimStart('.');
                            strReturnValue = strReturnValue.TrimEnd(';');
                        }
                    }
                    else if (string.IsNullOrEmpty(strReturnValue))
                    {
                        // Reached when the first SendTo entry is empty or "."; the whole item is
                        // read through readAttribute and sent through the same chain as one value.
                        strReturnValue = getFormattedID(readAttribute(p_objCurrentDoc, "SendTo"));
                        if (ReadNSF.m_objSMTPAddrCls != null)
                        {
                            strReturnValue = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strReturnValue);
                        }

                        strReturnValue = m_objSetSMTPFormat.checkLDAPAddress(strReturnValue);
                        if (strReturnValue.Contains("CN=") && strReturnValue.Contains("@")) strReturnValue = CheckForAlternateCNValue(strReturnValue);
                    }
                }

                // The next stage runs only while the result is unusable: empty, a single ".", or
                // still containing "%".
                if ((string.IsNullOrEmpty(strReturnValue) || strReturnValue == ".") || strReturnValue.Contains("%"))
                {
                    if (((object[])(p_objCurrentDoc.GetItemValue("AltSendTo"))).Length > 0)
                    {
                        // The list is reset so that entries from the previous stage are not
                        // carried over; the result itself is kept until the condition below
                        // replaces it.
                        strReceipentList = string.Empty;
                        // struserEmail only gates the loop below, which reads each entry again
                        // from the item.
                        struserEmail = (((object[])(p_objCurrentDoc.GetItemValue("AltSendTo")))[0] as string);
                        if (!string.IsNullOrEmpty(struserEmail) && struserEmail != ".")
                        {
                            for (int i = 0; i < ((object[])(p_objCurrentDoc.GetItemValue("AltSendTo"))).Length; i++)
                            {
                                varNodeEmailID = ((object[])(p_objCurrentDoc.GetItemValue("AltSendTo")))[i] as string;
                                // Here and in the next two stages, empty and "." entries are
                                // skipped, and bracketed entries are kept as they are even if they
                                // contain "%".
                                if (!string.IsNullOrEmpty(varNodeEmailID) && varNodeEmailID != ".")
                                {
                                    if (!varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("<") && varNodeEmailID.Contains(">"))
                                    {
                                        strReceipentList += varNodeEmailID + ";";
                                    }
                                    else
                                    {
                                        varNodeEmailID = getFormattedID(varNodeEmailID);
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            varNodeEmailID = ReadNSF.m_objSMTPAddrCls.getContactSMTP(varNodeEmailID);
                                        }

                                        if (varNodeEmailID.Contains("CN=")) blnCheckCN = true;
                                        varNodeEmailID = m_objSetSMTPFormat.checkLDAPAddress(varNodeEmailID);
                                        if (varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("@")) varNodeEmailID = CheckForAlternateCNValue(varNodeEmailID);
                                        strReceipentList += varNodeEmailID + ";";
                                    }
                                }
                                varNodeEmailID = null;
                            }

                            // The result may already be "." or contain "%" here. It is replaced
                            // only if it is empty, or if blnCheckCN (possibly set in an earlier
                            // stage) and m_blIsAddCSV are both true; otherwise the earlier value
                            // stays and the next stage is tried.
                            if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                            {
                                strReturnValue = strReceipentList.TrimStart('.');
                                strReturnValue = strReturnValue.TrimEnd(';');
                            }
                        }
                        else if (string.IsNullOrEmpty(strReturnValue))
                        {
                            // This whole-item fallback runs only while the result is still empty,
                            // so a "." or "%" result from SendTo is left for the next stage. Here
                            // the value is not passed through getFormattedID.
                            strAddress = readAttribute(p_objCurrentDoc, "AltSendTo");
                            if (ReadNSF.m_objSMTPAddrCls != null)
                            {
                                strAddress = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress);
                            }

                            strAddress = m_objSetSMTPFormat.checkLDAPAddress(strAddress);
                            if (strAddress.Contains("CN=") && strAddress.Contains("@")) strAddress = CheckForAlternateCNValue(strAddress);
                            strReturnValue = strAddress;
                        }
                    }
                }

                // The third stage reads EnterSendTo with the same per-entry, replacement and
                // fallback rules as AltSendTo.
                if ((string.IsNullOrEmpty(strReturnValue) || strReturnValue == ".") || strReturnValue.Contains("%"))
                {
                    if (((object[])(p_objCurrentDoc.GetItemValue("EnterSendTo"))).Length > 0)
                    {
                        strReceipentList = string.Empty;
                        struserEmail = (((object[])(p_objCurrentDoc.GetItemValue("EnterSendTo")))[0] as string);
                        if (!string.IsNullOrEmpty(struserEmail) && struserEmail != ".")
                        {
                            for (int i = 0; i < ((object[])(p_objCurrentDoc.GetItemValue("EnterSendTo"))).Length; i++)
                            {
                                varNodeEmailID = ((object[])(p_objCurrentDoc.GetItemValue("EnterSendTo")))[i] as string;
                                if (!string.IsNullOrEmpty(varNodeEmailID) && varNodeEmailID != ".")
                                {
                                    if (!varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("<") && varNodeEmailID.Contains(">"))
                                    {
                                        strReceipentList += varNodeEmailID + ";";
                                    }
                                    else
                                    {
                                        varNodeEmailID = getFormattedID(varNodeEmailID);
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            varNodeEmailID = ReadNSF.m_objSMTPAddrCls.getContactSMTP(varNodeEmailID);
                                        }

                                        if (varNodeEmailID.Contains("CN=")) blnCheckCN = true;
                                        varNodeEmailID = m_objSetSMTPFormat.checkLDAPAddress(varNodeEmailID);
                                        if (varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("@")) varNodeEmailID = CheckForAlternateCNValue(varNodeEmailID);
                                        strReceipentList += varNodeEmailID + ";";
                                    }
                                }
                                varNodeEmailID = null;
                            }

                            // The same replacement rule applies: an empty result is always filled,
                            // while a "." or "%" result is replaced only when blnCheckCN and
                            // m_blIsAddCSV are both set.
                            if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                            {
                                strReturnValue = strReceipentList.TrimStart('.');
                                strReturnValue = strReturnValue.TrimEnd(';');
                            }
                        }
                        else if (string.IsNullOrEmpty(strReturnValue))
                        {
                            strAddress = readAttribute(p_objCurrentDoc, "EnterSendTo");
                            if (ReadNSF.m_objSMTPAddrCls != null)
                            {
                                strAddress = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress);
                            }

                            strAddress = m_objSetSMTPFormat.checkLDAPAddress(strAddress);
                            if (strAddress.Contains("CN=") && strAddress.Contains("@")) strAddress = CheckForAlternateCNValue(strAddress);
                            strReturnValue = strAddress;
                        }
                    }
                }

                // The last stage reads InetSendTo, using the count taken at the start as the loop
                // bound.
                if ((string.IsNullOrEmpty(strReturnValue) || strReturnValue == ".") || strReturnValue.Contains("%"))
                {
                    if (varNodeEmailIDCount > 0)
                    {
                        // Only an exact "." first entry switches to the whole-item fallback. An
                        // empty or null first entry still takes the per-entry loop, which then
                        // skips it.
                        if ((((object[])(p_objCurrentDoc.GetItemValue("InetSendTo")))[0] as string) != ".")
                        {
                            strReceipentList = string.Empty;
                            for (int i = 0; i < varNodeEmailIDCount; i++)
                            {
                                varNodeEmailID = ((object[])(p_objCurrentDoc.GetItemValue("InetSendTo")))[i] as string;
                                if (!string.IsNullOrEmpty(varNodeEmailID) && varNodeEmailID != ".")
                                {
                                    if (!varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("<") && varNodeEmailID.Contains(">"))
                                    {
                                        strReceipentList += varNodeEmailID + ";";
                                    }
                                    else
                                    {
                                        varNodeEmailID = getFormattedID(varNodeEmailID);
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            varNodeEmailID = ReadNSF.m_objSMTPAddrCls.getContactSMTP(varNodeEmailID);
                                        }

                                        if (varNodeEmailID.Contains("CN=")) blnCheckCN = true;
                                        varNodeEmailID = m_objSetSMTPFormat.checkLDAPAddress(varNodeEmailID);
                                        if (varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("@")) varNodeEmailID = CheckForAlternateCNValue(varNodeEmailID);
                                        strReceipentList += varNodeEmailID + ";";
                                    }
                                }
                                varNodeEmailID = null;
                            }
                            if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                            {
                                strReturnValue = strReceipentList.TrimStart('.');
                                strReturnValue = strReturnValue.TrimEnd(';');
                            }
                        }
                        else
                        {
                            // Unlike the earlier fallbacks, this one assigns the result even when
                            // it is not empty, so a "." or "%" result is overwritten by the
                            // converted InetSendTo value.
                            varNodeEmailID = readAttribute(p_objCurrentDoc, "InetSendTo");
                            if (ReadNSF.m_objSMTPAddrCls != null)
                            {
                                varNodeEmailID = ReadNSF.m_objSMTPAddrCls.getContactSMTP(varNodeEmailID);
                            }

                            varNodeEmailID = m_objSetSMTPFormat.checkLDAPAddress(varNodeEmailID);
                            if (varNodeEmailID.Contains("CN=") && varNodeEmailID.Contains("@")) varNodeEmailID = CheckForAlternateCNValue(varNodeEmailID);
                            strReturnValue = varNodeEmailID;
                        }
                    }
                }
                // The result keeps ";" between entries and may still be "." or contain "%" when no
                // stage produced anything better.
                return strReturnValue;
            }
            catch (Exception exp)
            {
                // Any exception is logged and the method falls through to return the value
                // assigned before the failure, which may be empty or a partial stage result.
                m_objLogFile.LogError(CLASS_NAME, "GetToFieldFromNoteDoc [SendTo] :", exp);
            }
            return strReturnValue;
        }

        /// <summary>
        /// Builds the Bcc list from AltBlindCopyTo, then BlindCopyTo (with EnterBlindCopyTo as its
        /// fallback), then InetBlindCopyTo, each consulted only while the result is empty, "." or
        /// contains "%". Unlike the To field, leading dots are not trimmed, and only the
        /// EnterBlindCopyTo path reads an item as a whole.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBCcFieldFromNoteDoc(Domino.NotesDocument p_objCurrentDoc)
        {
            string strReturnValue = string.Empty;
            string strAddress = string.Empty;
            string struserEmail = string.Empty;
            string varNodeEmailID = string.Empty;
            string strReceipentList = string.Empty;
            bool blnCheckCN = false;
            try
            {
                // The first AltBlindCopyTo entry gates the whole first stage: if it is missing,
                // empty or ".", no entry of this item is used.
                varNodeEmailID = ((object[])(p_objCurrentDoc.GetItemValue("AltBlindCopyTo"))).Length > 0 ? ((object[])(p_objCurrentDoc.GetItemValue("AltBlindCopyTo")))[0] as string : string.Empty;
                strReceipentList = string.Empty;
                if (!string.IsNullOrEmpty(varNodeEmailID) && varNodeEmailID != ".")
                {
                    for (int i = 0; i < ((object[])(p_objCurrentDoc.GetItemValue("AltBlindCopyTo"))).Length; i++)
                    {
                        strAddress = ((object[])(p_objCurrentDoc.GetItemValue("AltBlindCopyTo")))[i] as string;
                        if (!string.IsNullOrEmpty(strAddress) && strAddress != ".")
                        {
                            if (!strAddress.Contains("CN=") && strAddress.Contains("<") && strAddress.Contains(">"))
                            {
                                // Only in this first stage are bracketed entries containing "%"
                                // rebuilt, by passing the text after the first "<" through
                                // checkLDAPAddress and putting the display part back in front.
                                if (strAddress.Contains("%"))
                                {
                                    string[] arr_Email = strAddress.Split('<');
                                    strAddress = m_objSetSMTPFormat.checkLDAPAddress(arr_Email[1]);
                                    strAddress = arr_Email[0] + "<" + strAddress;
                                }
                                strReceipentList += strAddress + ";";
                            }
                            else
                            {
                                strAddress = getFormattedID(strAddress);
                                if (ReadNSF.m_objSMTPAddrCls != null)
                                {
                                    strAddress = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress);
                                }

                                // Tested after the contact lookup, so it marks names that still
                                // carry "CN="; the flag stays set for every later stage.
                                if (strAddress.Contains("CN=")) blnCheckCN = true;

                                strAddress = m_objSetSMTPFormat.checkLDAPAddress(strAddress);
                                if (strAddress.Contains("CN=") && strAddress.Contains("@")) strAddress = CheckForAlternateCNValue(strAddress);
                                strReceipentList += strAddress + ";";
                            }
                        }
                        strAddress = null;
                    }
                    // In this first stage the result is still empty, so any non-empty list is
                    // taken. Only the last separator is removed, e.g. "a@x;CN=b/O=c;" becomes
                    // "a@x;CN=b/O=c".
                    if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                    {
                        strReturnValue = strReceipentList.TrimEnd(';');
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(strReturnValue)) strReturnValue = "";
                    }
                }

                if ((string.IsNullOrEmpty(strReturnValue) || strReturnValue == ".") || strReturnValue.Contains("%"))
                {
                    // The second stage reads BlindCopyTo, with the same gate on its first entry.
                    varNodeEmailID = ((object[])(p_objCurrentDoc.GetItemValue("BlindCopyTo"))).Length > 0 ? ((object[])(p_objCurrentDoc.GetItemValue("BlindCopyTo")))[0] as string : string.Empty;
                    strReceipentList = string.Empty;
                    if (!string.IsNullOrEmpty(varNodeEmailID) && varNodeEmailID != ".")
                    {
                        for (int i = 0; i < ((object[])(p_objCurrentDoc.GetItemValue("BlindCopyTo"))).Length; i++)
                        {
                            strAddress = ((object[])(p_objCurrentDoc.GetItemValue("BlindCopyTo")))[i] as string;
                            if (!string.IsNullOrEmpty(strAddress) && strAddress != ".")
                            {
                                if (!strAddress.Contains("CN=") && strAddress.Contains("<") && strAddress.Contains(">"))
                                {
                                    strReceipentList += strAddress + ";";
                                }
                                else
                                {
                                    strAddress = getFormattedID(strAddress);
                                    if (ReadNSF.m_objSMTPAddrCls != null)
                                    {
                                        strAddress = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress);
                                    }

                                    if (strAddress.Contains("CN=")) blnCheckCN = true;

                                    strAddress = m_objSetSMTPFormat.checkLDAPAddress(strAddress);
                                    if (strAddress.Contains("CN=") && strAddress.Contains("@")) strAddress = CheckForAlternateCNValue(strAddress);
                                    strReceipentList += strAddress + ";";
                                }
                            }
                            strAddress = null;
                        }

                        // A result that is already present ("." or containing "%") is replaced
                        // only when blnCheckCN and m_blIsAddCSV are both true.
                        if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                        {
                            strReturnValue = strReceipentList.TrimEnd(';');
                        }
                        else 
                        {
                            if (string.IsNullOrEmpty(strReturnValue)) strReturnValue = "";
                        }
                    }
                    else
                    {
                        
                        // When the first BlindCopyTo entry is empty or ".", EnterBlindCopyTo is
                        // read as a whole and overwrites the result. That value then decides
                        // whether its entries are processed one by one.
                        strReturnValue = readAttribute(p_objCurrentDoc, "EnterBlindCopyTo");

                        // A usable whole value resets the result to "" before the loop, so the
                        // list below replaces it whenever the list is non-empty. An empty or "."
                        // value stays as the result and leads on to InetBlindCopyTo.
                        if ((!string.IsNullOrEmpty(strReturnValue) && strReturnValue != ".") || strReturnValue.Contains("%"))
                        {
                            strReceipentList = string.Empty;
                            strReturnValue = "";
                            for (int i = 0; i < ((object[])(p_objCurrentDoc.GetItemValue("EnterBlindCopyTo"))).Length; i++)
                            {
                                strAddress = ((object[])(p_objCurrentDoc.GetItemValue("EnterBlindCopyTo")))[i] as string;
                                if (!string.IsNullOrEmpty(strAddress) && strAddress != ".")
                                {
                                    if (!strAddress.Contains("CN=") && strAddress.Contains("<") && strAddress.Contains(">"))
                                    {
                                        strReceipentList += strAddress + ";";
                                    }
                                    else
                                    {
                                        strAddress = getFormattedID(strAddress);
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strAddress = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress);
                                        }

                                        if (strAddress.Contains("CN=")) blnCheckCN = true;

                                        strAddress = m_objSetSMTPFormat.checkLDAPAddress(strAddress);
                                        if (strAddress.Contains("CN=") && strAddress.Contains("@")) strAddress = CheckForAlternateCNValue(strAddress);
                                        strReceipentList += strAddress + ";";
                                    }
                                }
                                strAddress = null;
                            }

                            if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                            {
                                strReturnValue = strReceipentList.TrimEnd(';');
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(strReturnValue)) strReturnValue = "";
                            }
                        }
                    }
                }
                // The last stage reads InetBlindCopyTo. It has no whole-item fallback, so if its
                // first entry is empty or "." the result stays as it was.
                if ((string.IsNullOrEmpty(strReturnValue) || strReturnValue == ".") || strReturnValue.Contains("%"))
                {
                    
                    strReceipentList = string.Empty;
                    if (((object[])(p_objCurrentDoc.GetItemValue("InetBlindCopyTo"))).Length != 0)
                    {
                        strAddress = ((object[])(p_objCurrentDoc.GetItemValue("InetBlindCopyTo")))[0] as string;
                        if (!string.IsNullOrEmpty(strAddress) && strAddress != ".")
                        {
                            for (int i = 0; i < ((object[])(p_objCurrentDoc.GetItemValue("InetBlindCopyTo"))).Length; i++)
                            {
                                strAddress = ((object[])(p_objCurrentDoc.GetItemValue("InetBlindCopyTo")))[i] as string;
                                if (!string.IsNullOrEmpty(strAddress) && strAddress != ".")
                                {
                                    if (!strAddress.Contains("CN=") && strAddress.Contains("<") && strAddress.Contains(">"))
                                    {
                                        strReceipentList += strAddress + ";";
                                    }
                                    else
                                    {
                                        strAddress = getFormattedID(strAddress);
                                        if (ReadNSF.m_objSMTPAddrCls != null)
                                        {
                                            strAddress = ReadNSF.m_objSMTPAddrCls.getContactSMTP(strAddress);
                                        }

                                        if (strAddress.Contains("CN=")) blnCheckCN = true;

                                        strAddress = m_objSetSMTPFormat.checkLDAPAddress(strAddress);
                                        if (strAddress.Contains("CN=") && strAddress.Contains("@")) strAddress = CheckForAlternateCNValue(strAddress);
                                        strReceipentList += strAddress + ";";
                                    }
                                }
                                strAddress = null;
                            }
                            // The same replacement rule applies: an empty result is always filled,
                            // while a "." or "%" result is replaced only when blnCheckCN and
                            // m_blIsAddCSV are both set.
                            if (!string.IsNullOrEmpty(strReceipentList) && (blnCheckCN && m_blIsAddCSV || string.IsNullOrEmpty(strReturnValue)))
                            {
                                strReturnValue = strReceipentList.TrimEnd(';');
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(strReturnValue)) strReturnValue = "";
                            }
                        }
                    }
                }

                // Returned with separators between entries and no leading-dot trimming, unlike the
                // To field.
                return strReturnValue;
            }
            catch (Exception exp)
            {
                // Errors are logged, and the partially built result is returned below.
                m_objLogFile.LogError(CLASS_NAME, "GetBCcFieldFromNoteDoc [BlindCopyTo] :", exp);
            }
            return strReturnValue;
        }

        /// <summary>
        /// Turns an abbreviated Notes name (Alice Brown/Sales/Acme@Domain) into its canonical form
        /// (CN=Alice Brown/OU=Sales/O=Acme@Domain), which the contact lookup and the SMTP format expect.
        /// Canonical names, internet addresses and flat names come back trimmed and otherwise unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getFormattedID(string p_strNotesName)
        {
            string strReturnValue = string.Empty;
            try
            {
                // Null and empty input both return string.Empty.
                if (string.IsNullOrEmpty(p_strNotesName))
                    return strReturnValue;
                strReturnValue = p_strNotesName.Trim();
                // A "CN=" or "<" anywhere in the value, or no "/" at all, means no prefixes are
                // added.
                if (strReturnValue.Contains("CN=") || strReturnValue.Contains("<") || !strReturnValue.Contains("/"))
                    return strReturnValue;

                string strDomain = string.Empty;
                // The domain is split at the first "@" only when that "@" is not the first
                // character; e.g. "User/Unit/Org@Dom" gives the name "User/Unit/Org" and the
                // domain "@Dom".
                int intAt = strReturnValue.IndexOf('@');
                if (intAt > 0)
                {
                    strDomain = strReturnValue.Substring(intAt);
                    strReturnValue = strReturnValue.Substring(0, intAt);
                }
                // The first part gets CN=, the last part gets O=, and any parts in between get
                // OU=, each trimmed. With two parts, "User/Org" gives "CN=User/O=Org"; a trailing
                // slash, as in "User/", gives "CN=User/O=".
                string[] arrParts = strReturnValue.Split('/');
                for (int i = 0; i < arrParts.Length; i++)
                    arrParts[i] = (i == 0 ? "CN=" : (i == arrParts.Length - 1 ? "O=" : "OU=")) + arrParts[i].Trim();
                // The domain, including its "@", is appended after the rebuilt name.
                strReturnValue = string.Join("/", arrParts) + strDomain;
            }
            catch (Exception exp)
            {
                // On an exception, the trimmed or partly rebuilt value reached so far is returned,
                // which may lack its domain.
                m_objLogFile.LogError(CLASS_NAME, "getFormattedID", exp);
            }
            return strReturnValue;
        }
    }
}
