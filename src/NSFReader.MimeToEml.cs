/*
 * Turns Notes documents into .eml files. ConvertNoteToEML is the entry point and needs a MIME
 * "Body" entity. When a document has none, ReplicateDocument copies it into a temporary local NSF,
 * and ConvertToMIME uses the C API to rewrite the copy's rich text as MIME parts. WriteMIMEOutput,
 * WriteMIMEHeader and WriteMIMEChildren then serialise the entity tree into raw MIME text, which a
 * Chilkat.Email loads; recipients, attachments and doc links are then fixed from the Notes
 * document before the file is saved. Calls share cached state: the temp database, its C API
 * handle, the original-to-copy NoteID map and the unread-table handle, all reused across later
 * calls.
 */
using System;
using System.Runtime.InteropServices;
using Domino;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using System.Linq;
using TORTEZA.ICSWriter;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Threading;

namespace TORTEZA.NSFReader
{
    public partial class NSFReader
    {
        /// <summary>
        /// Returns the NoteID of a MIME copy of the document in the temp database, or an empty
        /// string. The string is empty when the note already has a MIME part, when replication
        /// fails, or when an exception is logged. For a note that already has MIME, the caller must
        /// keep reading the original document.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string ProcessMIME(NotesDocument p_objNotesDoc)
        {
            string strReplicatedDocID = string.Empty;

            try
            {
                // IsMIMEDocument also returns false when the note cannot be opened, so an
                // unreadable note is still sent to ReplicateDocument.
                if (!IsMIMEDocument(p_objNotesDoc.NoteID))
                {
                    strReplicatedDocID = ReplicateDocument(p_objNotesDoc);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, " ProcessMIME ", ex);
            }

            return strReplicatedDocID;

        }

        /// <summary>
        /// Opens the note by ID in the main database through the C API and reports whether it holds
        /// a MIME part. The NoteID is a hexadecimal string, so "8F6" opens note 2294. Every failure
        /// returns false: a failed open, a non-hex ID that makes Convert.ToUInt32 throw, or any
        /// other exception.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool IsMIMEDocument(string p_strNoteID)
        {
            UIntPtr objHandle = UIntPtr.Zero;
            UInt16 iError = 0;
            try
            {
                // The note handle comes back through objHandle and belongs to this method, which
                // closes it in the finally block.
                iError = NSFNoteOpenExt(m_dbHandle, Convert.ToUInt32(p_strNoteID, 16), 0x3000000, ref objHandle);
               
                if (iError != 0)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ConvertMIME ",
                      "Cannot open Document : ->" + (p_strNoteID));
                    return false;
                }
                else if (iError == 0)
                {
                    if (NSFNoteHasMIMEPart(objHandle))
                        return true;
                    else
                        return false;
                }



            }
            catch (Exception )
            {

            }
            finally
            {
                // Runs on every return path, including the early true/false returns, so an opened
                // note handle is always closed and then reset to zero.
                if (objHandle != UIntPtr.Zero)
                {
                    NSFNoteClose(objHandle);
                    objHandle = UIntPtr.Zero;
                }
            }

            return false;
        }


        #region COnvertcalls to convert into MIME
        /// <summary>
        /// Converts the stored note to MIME through the C API rather than through the COM object.
        /// It opens the note in either the temp database or the main database, drops $KeepPrivate,
        /// decrypts sealed mail marked Encrypt = "1", converts the CD (rich text) parts to MIME and
        /// writes the note back. The COM object passed in is only read, so callers must fetch the
        /// document again by ID to see the result. It returns true when the final C API status is
        /// zero, and that includes a note that already had MIME and was left unchanged.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
* Method name  : ConvertToMIME
* Description  : This method converts non MIME doc into MIME
* Arguments    : (i) NotesDocument p_objNotesDoc - Document reference
                 (ii) bool p_blHasDoclinks - Has doclink present or not
* Return Value : bool - Status 
***************************************************************************************/
        public bool ConvertToMIME(NotesDocument p_objNotesDoc, bool p_blHasDoclinks = false)
        {

            UIntPtr objDBHandle = UIntPtr.Zero;
            UIntPtr objHandle = UIntPtr.Zero;
            UInt16 iError = 0;
            UIntPtr objDecryptContext = UIntPtr.Zero;

            UIntPtr objConvControls = UIntPtr.Zero;
            try
            {
                // A null or empty NoteID returns false before any handle is opened, so the finally
                // block has nothing to close.
                if (p_objNotesDoc.NoteID == null || p_objNotesDoc.NoteID == "")
                    return false;
                else
                {
                    // Note IDs belong to one database. Copies made by ReplicateDocument live in
                    // the temp NSF, so they must be opened with m_dbTempHandle, which
                    // ReplicateDocument opens before calling here with true.
                    if (p_blHasDoclinks)
                        objDBHandle = m_dbTempHandle;
                    else
                        objDBHandle = m_dbHandle;
                    iError = NSFNoteOpenExt(objDBHandle, Convert.ToUInt32(p_objNotesDoc.NoteID, 16), 0x3000000, ref objHandle);
                    if (iError != 0)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "ConvertMIME ",
                          "Cannot open Document : ->" + (p_objNotesDoc.NoteID.ToString()));
                        return false;
                    }
                }

               
                if (iError == 0)
                {
                    try
                    {
                        UInt16 iDecryptStatus;


                        // The COM item is only used to test whether $KeepPrivate is present. The
                        // deletion is made on the C API handle and is kept only if NSFNoteUpdate
                        // later writes the note. The name length is passed explicitly because the
                        // C call takes a counted string.
                        NotesItem objItem = p_objNotesDoc.GetFirstItem("$KeepPrivate");
                        if (objItem != null)
                        {
                            string strItemName = "$KeepPrivate";
                            NSFItemDelete(objHandle, strItemName, Convert.ToUInt16(strItemName.Length));

                        }
                        objItem = null;

                        objItem = p_objNotesDoc.GetFirstItem("Encrypt");

                        // Decryption is tried only when the Encrypt item's text is exactly "1" and
                        // the C API reports the note as sealed. The decrypt status is not checked,
                        // so conversion goes on either way.
                        if (objItem != null && objItem.Text == "1")
                        {
                            bool blSigned = false, blSealed = false, blDecrypt;
                            blDecrypt = NSFNoteIsSignedOrSealed(objHandle, ref blSigned, ref blSealed);

                            if (blSealed)
                            {
                                UInt16 iFlags = 1;
                                iDecryptStatus = NSFNoteDecrypt(objHandle, iFlags, ref objDecryptContext);
                            }


                        }



                        if (iError == 0)
                        {
                            // A note that already has a MIME part skips conversion and update, and
                            // iError stays zero.
                            if (!NSFNoteHasMIMEPart(objHandle))
                            {
                                // The conversion-controls object made here is freed after use at
                                // the end of this block, or in the inner catch if an exception
                                // interrupts conversion.
                                iError = MMCreateConvControls(ref objConvControls);

                                if (iError == 0)
                                {

                                   
                                    // Conversion is first tried with content-encoding setting 2.
                                    // If MIMEConvertCDParts returns an error, it is retried once
                                    // on the same controls with setting 1.
                                    MMSetMessageContentEncoding(objConvControls, 2);

                                    bool blCanonical = false;
                                    bool blIsMIME = false;



                                    iError = MIMEConvertCDParts(objHandle, blCanonical, blIsMIME, objConvControls);

                                    if (iError != 0)
                                    {
                                        MMSetMessageContentEncoding(objConvControls, 1);

                                        iError = MIMEConvertCDParts(objHandle, blCanonical, blIsMIME, objConvControls);
                                    }


                                    // The note is written back only after a successful conversion,
                                    // so a failed conversion leaves the stored note unchanged,
                                    // including $KeepPrivate.
                                    if (iError == 0)
                                    {

                                        UInt16 iflag = 1;
                                        iError = NSFNoteUpdate(objHandle, iflag);

                                    }



                                    MMDestroyConvControls(objConvControls);


                                }

                            }
                        }

                    }
                    catch (Exception Ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "ConvertMIME ", Ex);
                        // An exception in the inner block is logged here and does not change
                        // iError. The method's result then reflects the last status code reached
                        // before the exception.
                        if (objConvControls != UIntPtr.Zero)
                            MMDestroyConvControls(objConvControls);
                    }


                }

                // True only when the open and every C API call that ran returned zero.
                return (iError == 0);
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "ConvertMIME ", Ex);
            }
            finally
            {
                // Only the local decrypt-context variable is cleared here. The note handle is
                // closed on every path on which it was opened.
                objDecryptContext = UIntPtr.Zero;
                if (objHandle != UIntPtr.Zero)
                {
                    NSFNoteClose(objHandle);
                    objHandle = UIntPtr.Zero;
                }
            }
            // Reached only after the outer catch has logged an exception.
            return false;
        }

        #endregion





        #region ProcessDuplicates

        /// <summary>
        /// Copies a document into the temp NSF, converts the copy to MIME and returns the copy's
        /// NoteID. Results are cached in _dictionary_DupeNoteIds by original NoteID, so a repeat
        /// call returns the cached ID without copying again. The temp database is created lazily on
        /// the first call. Its COM object, C API handle and file path stay in fields and are reused
        /// by later calls and by ConvertNoteToEML. It returns an empty string when the copy fails.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
        * Method name  : ReplicateDocument
        * Description  : This method replicates the original document
        * Arguments    : (i) NotesDocument p_objNotesDoc - Document reference
        * Return Value : Replicated docuemnt's Notes ID
        ***************************************************************************************/
        private string ReplicateDocument(NotesDocument p_objNotesDoc)
        {
            string strSourceMethod = "ReplicateCopyOfDocumentWithDocLink";
            string strDuplicateNoteID = "";
            string strTempPath = "";
            NotesDocument objTempNotesDoc = null;

            try
            {
                // A cache hit returns the copy made earlier. This check also keeps the Add further
                // down from meeting an existing key.
                if (_dictionary_DupeNoteIds.ContainsKey(p_objNotesDoc.NoteID))
                    return _dictionary_DupeNoteIds[(p_objNotesDoc.NoteID)];

                // Runs only while no temp database exists, so all copies made by one instance go
                // into the same file.
                if (m_objTempNotesDB == null)
                {
                    // An empty server name selects the local database directory, so the temp
                    // database is created on this machine under the EML output folder.
                    var objDbDir = m_lotusNotesSession.GetDbDirectory("");
                    strTempPath = m_strEmlFolder + Path.DirectorySeparatorChar + "TempDB";

                    try
                    {
                        // Any earlier TempDB folder is deleted with its contents. A failed delete,
                        // for example a locked file, is ignored, and the folder is created only if
                        // it no longer exists.
                        if (Directory.Exists(strTempPath))
                            Directory.Delete(strTempPath, true);
                    }
                    catch (Exception ex)
                    {
                        
                    }
                    if (!Directory.Exists(strTempPath))
                        Directory.CreateDirectory(strTempPath);
                   
                    string strDbPath = strTempPath + Path.DirectorySeparatorChar + "PrinoVexTempDB.nsf";
                    int i = 1;
                    // Handles files that survived the delete. Each loop rebuilds the name from the
                    // base, so it tries "_1", then "_2", and so on until a free name is found, for
                    // example TempDB_3.nsf when base, _1 and _2 all exist.
                    while (File.Exists(strDbPath))
                    {
                        strDbPath = Path.GetDirectoryName(strDbPath)
                            + Path.DirectorySeparatorChar + "PrinoVexTempDB_" + (i++)
                            + ".nsf";
                    }
                    try
                    {
                        m_objTempNotesDB = objDbDir.CreateDatabase(strDbPath, true);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, strSourceMethod + " [Process mime on Duplicates. Failed to create DB] :", ex);
                        // After a failed create, "_" and a random non-negative integer are added
                        // to the current name and creation is tried once more. A second failure
                        // reaches the outer catch with m_objTempNotesDB still null, so the next
                        // call starts the whole setup again.
                        strDbPath = Path.GetDirectoryName(strDbPath) + Path.DirectorySeparatorChar
                            + Path.GetFileNameWithoutExtension(strDbPath)
                            + "_" + new Random().Next() + ".nsf";
                        m_objTempNotesDB = objDbDir.CreateDatabase(strDbPath, true);
                        m_objLogFile.LogError(CLASS_NAME, strSourceMethod + " [Process mime on Duplicates]: ", "[Created database with random number]");
                    }
                    m_objTempNotesDB.Title = "PrinoVexTempDB";
                    // The path is kept in m_strTempNSFName. The C API handle opened next is the
                    // one ConvertToMIME uses for the copies.
                    m_strTempNSFName = strDbPath;

                    UInt16 iError = NSFDbOpen(strDbPath, ref m_dbTempHandle);

                    // An open failure is only logged. The copy below is still made, but converting
                    // it through the C API depends on this handle.
                    if (iError != 0)
                        m_objLogFile.LogError(CLASS_NAME, strSourceMethod + " [Process mime on Duplicates. Error in opening database in C API.] HRESULT :",
                            iError.ToString());
                }


                // The copy must be saved before ConvertToMIME so the C API can open it from the
                // file by its NoteID.
                objTempNotesDoc = p_objNotesDoc.CopyToDatabase(m_objTempNotesDB);

                objTempNotesDoc.Save(true, false, false);
                strDuplicateNoteID = objTempNotesDoc.NoteID;

                // The conversion result is ignored, so the copy is cached even when conversion
                // fails. ConvertNoteToEML then falls back to reading the copy's Body item.
                ConvertToMIME(objTempNotesDoc, true);

                if (!String.IsNullOrEmpty(strDuplicateNoteID))
                    _dictionary_DupeNoteIds.Add(p_objNotesDoc.NoteID, strDuplicateNoteID);

                m_lotusNotesSession.UpdateProcessedDoc(objTempNotesDoc);

                // The COM reference is released once the NoteID is captured. Later users open the
                // copy again with GetDocumentByID.
                Marshal.ReleaseComObject(objTempNotesDoc);
                objTempNotesDoc = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strSourceMethod + " [Process mime on Duplicates] :", ex);
            }

            return strDuplicateNoteID;
        }


        /// <summary>
        /// Reports whether a note is unread for the user of the current Notes ID. On first use it
        /// loads the unread table for that user, refreshes it against the database and caches its
        /// handle in m_thUnreadList. Later calls only test membership. The NoteID is parsed as
        /// hexadecimal before the try block, so "1A2" becomes 418, and a non-hex ID throws to the
        /// caller.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
        * Method name  : GetUnReadStatus
        * Description  : This method returns the unread status of a document
        * Arguments    : (i) p_strNoteId : Document Id
        * Return Value : bool 
        ***************************************************************************************/
        private bool GetUnReadStatus(string p_strNoteId)
        {


            bool blUnread = false;
            uint uiNoteId = uint.Parse(p_strNoteId, System.Globalization.NumberStyles.HexNumber);


            StringBuilder stbUserName = null;
            try
            {
                try
                {
                    // The table is built once and not rebuilt afterwards, so unread changes made
                    // after the first call are not seen.
                    if (m_thUnreadList == UIntPtr.Zero)
                    {

                        UInt16 iErr = 0;
                        bool blGetUnreadNote = true;
                        UIntPtr rethUnreadList = UIntPtr.Zero;

                        // A 256-character buffer receives the user name from SECKFMGetUserName,
                        // and that name selects whose unread marks are read.
                        stbUserName = new StringBuilder(256);
                        iErr = SECKFMGetUserName(stbUserName);
                        if (iErr != 0)
                        {

                            return false;
                        }

                        string strUserName = (stbUserName.ToString());
                        iErr = NSFDbGetUnreadNoteTable(m_dbHandle, strUserName, (UInt16)strUserName.Length, blGetUnreadNote, ref rethUnreadList);

                        // An error here returns false (read) and leaves m_thUnreadList at zero, so
                        // the next call tries to load the table again.
                        if (iErr != 0)
                        {

                            return false;
                        }

                        m_thUnreadList = rethUnreadList;
                        iErr = NSFDbUpdateUnread(m_dbHandle, m_thUnreadList);
                        // At this point m_thUnreadList is already set, so after a failed update
                        // later calls skip the load and test membership against the table without
                        // the refresh.
                        if (iErr != 0)
                        {

                            return false;
                        }

                        // IDIsPresent checks whether the note ID is in the unread table. Presence
                        // means unread.
                        blUnread = IDIsPresent(m_thUnreadList, uiNoteId);
                        return blUnread;
                    }
                    else
                    {
                        blUnread = IDIsPresent(m_thUnreadList, uiNoteId);
                        return blUnread;
                    }
                }
                catch (COMException exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetUnReadStatus : [COM] :", exc);
                }
                catch (Exception exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, "GetUnReadStatus : [ERROR] :", exc);
                }
            }
            finally
            {
                stbUserName = null;
            }

            return false;
        }




        /// <summary>
        /// Overwrites the sender and recipient headers of the Chilkat email with values read from
        /// the Notes document. From and Sender are set by helper methods. To, CC and BCc are each
        /// replaced only when their helper returns text, so an empty field keeps whatever header
        /// the MIME text already carried. Removing before adding leaves one header per name. An
        /// exception is logged, and headers already set stay.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
        * Method name  : GetMailReceipients
        * Description  : This method gets mail receipients
        * Arguments    : (i) p_objNoteDoc - Document reference, 
        *              : (ii) ref Email p_Object_ChilkatEmail -  Email object
        * Return Value : None 
        ***************************************************************************************/
        private void GetMailReceipients(NotesDocument p_objNoteDoc, ref Chilkat.Email p_Object_ChilkatEmail)
        {
            string strToFieldValue = string.Empty;
            try
            {
                SetFromFieldFromNoteDoc(p_objNoteDoc, ref p_Object_ChilkatEmail);
                SetSenderFieldFromNoteDoc(p_objNoteDoc, ref p_Object_ChilkatEmail);

                strToFieldValue = GetToFieldFromNoteDoc(p_objNoteDoc);
                if (!String.IsNullOrEmpty(strToFieldValue))
                {
                    p_Object_ChilkatEmail.RemoveHeaderField("To");
                    p_Object_ChilkatEmail.AddHeaderField("To", strToFieldValue);
                }

                strToFieldValue = GetCcFieldFromNoteDoc(p_objNoteDoc);
                if (!String.IsNullOrEmpty(strToFieldValue))
                {
                    p_Object_ChilkatEmail.RemoveHeaderField("CC");
                    p_Object_ChilkatEmail.AddHeaderField("CC", strToFieldValue);
                }

                strToFieldValue = GetBCcFieldFromNoteDoc(p_objNoteDoc);
                if (!String.IsNullOrEmpty(strToFieldValue))
                {
                    p_Object_ChilkatEmail.RemoveHeaderField("BCc");
                    p_Object_ChilkatEmail.AddHeaderField("BCc", strToFieldValue);
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetMailReceipients =>", Ex);
            }
        }
        #endregion

        /// <summary>
        /// Builds an .eml file for one document and returns its path. The path is returned even
        /// when conversion fails and no file was written. It picks the cached MIME copy or the
        /// original, obtains a MIME Body (replicating and converting when needed) and serialises
        /// it. It then loads the text into a new Chilkat.Email, restores recipients from the
        /// original, adds attachments and doc links, filters headers and saves the file.
        /// Object_ChilkatEmail is replaced only when a MIME entity is found.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string ConvertNoteToEML(NotesDocument object_OriginalNoteDoc, string p_strAttachPath,
            ref Chilkat.Email Object_ChilkatEmail, Filter p_objFilter ,bool saveEML = true)
        {
            NotesItem objItem = null;
            NotesMIMEEntity objMIMEEntity = null;

            StreamWriter objSW = null;
            Random objRnd = new Random();
            string strSubjectValue = string.Empty;
            bool blHasAttachments = false;

            StringBuilder sbBodyFile = new StringBuilder();

            NotesDocument objNoteDoc = null;
            string strTempNoteID = string.Empty;

            bool blProcessDuplicates = false;

            // The file name is a random non-negative integer, for example 1234567.eml, in
            // m_strEmlFolder. The name is not checked against existing files.
            string strEmlPath = m_strEmlFolder + "\\" + objRnd.Next().ToString()+ ".eml";

            try
            {
                // With ConvertMime false, the Notes session keeps MIME items as MIME instead of
                // converting them to rich text, which GetMIMEEntity depends on. It is set again in
                // the finally block.
                m_lotusNotesSession.ConvertMime = false;

                // A document replicated in an earlier call is read from its converted temp copy.
                // Only this path sets strTempNoteID, which later decides attachment and doc-link
                // handling.
                if (_dictionary_DupeNoteIds.TryGetValue(object_OriginalNoteDoc.NoteID, out strTempNoteID))
                {
                    objNoteDoc = m_objTempNotesDB.GetDocumentByID(strTempNoteID);
                    blProcessDuplicates = true;
                }
                else
                    objNoteDoc = object_OriginalNoteDoc;

                try
                {
                    m_lotusNotesSession.ConvertMime = false;

                    //Get NotesMIMEEntity reference
                    try
                    {
                        // GetMIMEEntity returns null when Body is not MIME. An exception is
                        // logged, followed by a collection and a 2-second pause, and processing
                        // continues with a null entity.
                        objMIMEEntity = objNoteDoc.GetMIMEEntity("Body");
                    }
                    catch (Exception Ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "ConvertNoteToEML Error 1:", Ex);
                        GC.Collect();
                        System.Threading.Thread.Sleep(2000);
                    }

                    if (objMIMEEntity == null)
                    {
                        string strMimeContent = string.Empty;
                        string strReplicatedDocID = string.Empty;
                        // An original is replicated at most once. blProcessDuplicates is set even
                        // when ReplicateDocument returns an empty string, so the fallback below
                        // then runs on whichever document objNoteDoc holds.
                        if (!blProcessDuplicates)
                        {
                            strReplicatedDocID = ReplicateDocument(objNoteDoc);
                            blProcessDuplicates = true;
                        }

                        if (!string.IsNullOrEmpty(strReplicatedDocID))
                        {
                            // The copy is fetched again by ID because ConvertToMIME changed it
                            // through the C API, not through a COM object held here.
                            objNoteDoc = null;
                            objNoteDoc = m_objTempNotesDB.GetDocumentByID(strReplicatedDocID);
                            objNoteDoc.Save(true, true, false);
                            objMIMEEntity = objNoteDoc.GetMIMEEntity("Body");
                        }

                        if (blProcessDuplicates)
                        {
                            if (objMIMEEntity == null)
                            {
                                // Fallback: a MIME_PART Body gives the entity directly, and
                                // RICHTEXT or TEXT bodies give their plain text.
                                objItem = objNoteDoc.GetFirstItem("Body");

                                if (objItem != null)
                                {
                                    if (objItem.type == IT_TYPE.MIME_PART)
                                        objMIMEEntity = objItem.GetMIMEEntity();
                                    else if (objItem.type == IT_TYPE.RICHTEXT || objItem.type == IT_TYPE.TEXT)
                                    {
                                        strMimeContent = objItem.Text;
                                    }
                                }

                                // A new MIME Body is created only when the document has no Body
                                // item or its text came back null. With no Body item,
                                // strMimeContent is still empty, so an empty text/plain part is
                                // written and saved. A non-null rich text Body creates nothing
                                // here.
                                if (objNoteDoc.GetFirstItem("Body") == null || strMimeContent == null)
                                {
                                    objMIMEEntity = objNoteDoc.CreateMIMEEntity("Body");
                                    if (strMimeContent != null)
                                    {
                                        NotesStream objBodyStream = null;
                                        try
                                        {
                                            objBodyStream = m_lotusNotesSession.CreateStream();
                                            objBodyStream.WriteText(strMimeContent, EOL_TYPE.EOL_NONE);
                                            objMIMEEntity.SetContentFromText(objBodyStream, "text/plain;charset=UTF-8", MIME_ENCODING.ENC_NONE);
                                            objNoteDoc.Save(true, false, false);
                                        }
                                        catch (Exception Ex)
                                        {
                                            m_objLogFile.LogError(CLASS_NAME, "ConvertNoteToEML [CreateMimeEntity]", Ex);
                                        }
                                        // The stream is closed whether or not writing the new part
                                        // succeeded.
                                        if (objBodyStream != null)
                                            objBodyStream.Close();
                                    }

                                    // The reference is dropped on purpose, so the GetMIMEEntity
                                    // call below reads the Body from the saved document.
                                    objMIMEEntity = null;
                                }
                            }
                        }
                    }
                }
                catch (COMException exc)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ConvertNoteToEML Error 1:", exc);
                }
                catch (Exception Ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ConvertNoteToEML Error 2:", Ex);
                }
                //Convert NotesDocument to RFC822 MIME to file

                try
                {
                    if (objMIMEEntity == null)
                    {

                        objMIMEEntity = objNoteDoc.GetMIMEEntity("Body");
                    }
                }
                catch (Exception Ex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "ConvertNoteToEML : GetMIMEEntity :  ", Ex);
                }



                // Without any MIME entity, no EML is built. Only the subject is logged, and the
                // random path is still returned.
                if (objMIMEEntity == null)
                {
                    objItem = objNoteDoc.GetFirstItem("Subject");
                    if (objItem != null)
                    {
                        strSubjectValue = objItem.Text;

                        if (!string.IsNullOrEmpty(strSubjectValue))
                            m_objLogFile.LogError(CLASS_NAME, "ConvertNoteToEML MimeContent is NULL  ", strSubjectValue);
                    }
                }
                else
                {
                    // Serialises the whole entity tree into sbBodyFile and sets blHasAttachments
                    // when any part has an attachment or inline disposition.
                    WriteMIMEOutput(objNoteDoc, objMIMEEntity, ref blHasAttachments, ref sbBodyFile);

                    //Restore Original document Object
                    if (blProcessDuplicates && objNoteDoc != object_OriginalNoteDoc)
                    {
                        Marshal.ReleaseComObject(objNoteDoc);
                        objNoteDoc = null;
                        objNoteDoc = object_OriginalNoteDoc;
                    }

                    Object_ChilkatEmail = new Chilkat.Email();
                    // Text under 41,943,040 characters (40 × 1024 × 1024) is parsed from memory.
                    // Larger text is written to strEmlPath and loaded from that file, and SaveEml
                    // later overwrites the same file.
                    if (sbBodyFile.Length < 40 * 1024 * 1024)
                        Object_ChilkatEmail.SetFromMimeText(sbBodyFile.ToString());
                    else
                    {
                        File.WriteAllText(strEmlPath, sbBodyFile.ToString());
                        Object_ChilkatEmail.LoadEml(strEmlPath);
                    }

                    //Write Sender, Receipent information to file
                    GetMailReceipients(object_OriginalNoteDoc, ref Object_ChilkatEmail);

                    //attachment in MIMEEntity is not converted into proper attachment. e.g. Some PDF shows blank. Converted file's hash
                    //is different than original. Need to pull attachment from database
                    if (!((blHasAttachments || !objNoteDoc.HasItem("$File")) && string.IsNullOrEmpty(strTempNoteID)) || !saveEML)
                    {
                        // Database attachments are added only when the MIME walk found none, and
                        // only when the Items array exists and its first element is a NotesItem.
                        if (!blHasAttachments)
                        {
                            Array arritem = objNoteDoc.Items as Array;

                            if (arritem != null)
                            {
                                NotesItem item = arritem.GetValue(0) as NotesItem;

                                if (item != null)
                                {
                                    getAttachments(objNoteDoc,
                                        p_strAttachPath,
                                        IPMClassType.BODYPART,
                                        ref Object_ChilkatEmail);
                                }

                            }
                        }

                        // Doc-link mails are added when no filter is given or the filter enables
                        // doc links, and only for cached duplicates whose original has a $Links
                        // item.
                        if ((p_objFilter != null && p_objFilter.bIsDocLink) || p_objFilter == null)
                        {
                            if (!string.IsNullOrEmpty(strTempNoteID))
                            {
                                if (object_OriginalNoteDoc.HasItem("$Links"))
                                {
                                   
                                    readDocLinkMails(object_OriginalNoteDoc, p_strAttachPath, ref Object_ChilkatEmail);
                                }

                            }
                        }
                    }

                   
                    // Header filtering applies only when saving. SaveEml on the next line runs
                    // whatever saveEML is.
                    if(saveEML)
                        RemoveHeader(p_objFilter, ref Object_ChilkatEmail);

                    Object_ChilkatEmail.SaveEml(strEmlPath);

                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "ConvertNoteToEML", Ex);
            }
            finally
            {

                if (objSW != null)
                    objSW.Close();

                // Runs on every exit so the session is left with ConvertMime false.
                m_lotusNotesSession.ConvertMime = false;
            }

            return strEmlPath;
        }



        /// <summary>
        /// Removes a fixed set of Internet and Notes-specific headers when a filter is given and
        /// its bInternetHeader flag is false. With a null filter, every header is kept. The names
        /// are matched as written, so a header spelled differently in the message stays.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
        * Method name  : RemoveHeader
        * Description  : This method removes headers
        * Arguments    : (i) Filter p_objFilter : Filter object
        *              : (ii) ref Email p_Object_ChilkatEmail : Chilkat Email object
        * Return Value : None
        ***************************************************************************************/
        private void RemoveHeader(Filter p_objFilter, ref Chilkat.Email p_Object_ChilkatEmail)
        {
            if (p_objFilter != null && !p_objFilter.bInternetHeader)
            {
                p_Object_ChilkatEmail.RemoveHeaderField("Message-ID");
                p_Object_ChilkatEmail.RemoveHeaderField("X-Mailer");
                p_Object_ChilkatEmail.RemoveHeaderField("X-MIMETrack");
                p_Object_ChilkatEmail.RemoveHeaderField("X-Notes-Item");
                p_Object_ChilkatEmail.RemoveHeaderField("CKX-Bounce-Address");
                p_Object_ChilkatEmail.RemoveHeaderField("FromAddress");
                p_Object_ChilkatEmail.RemoveHeaderField("Content-Disposition");
                p_Object_ChilkatEmail.RemoveHeaderField("Importance");
                p_Object_ChilkatEmail.RemoveHeaderField("Priority");
                p_Object_ChilkatEmail.RemoveHeaderField("Sensitivity");
                p_Object_ChilkatEmail.RemoveHeaderField("Content-Transfer-Encoding");
                p_Object_ChilkatEmail.RemoveHeaderField("Status");
                p_Object_ChilkatEmail.RemoveHeaderField("Final-Recipient");
                p_Object_ChilkatEmail.RemoveHeaderField("Reporting – MTA");
                p_Object_ChilkatEmail.RemoveHeaderField("Content-ID");
                p_Object_ChilkatEmail.RemoveHeaderField("Disposition-Notification-To");
            }
        }


        /// <summary>
        /// Produces the raw MIME text for a document. WriteMIMEHeader writes the top-level header
        /// block. When the result is empty or contains neither "From" nor "Subject", every non-Body
        /// item is written as a "Name:\tText" header line. WriteMIMEChildren then appends the body
        /// and child parts. Documents over 220,200,960 bytes (210 × 1024 × 1024) have attachment
        /// parts left out. Returns false only when the document or the entity is null.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
        * Method name  : WriteMIMEOutput
        * Description  : This method writes MIME Output
        * Arguments    : (i) NotesDocument objNotesDoc : Notes document object
        *              : (ii) NotesMIMEEntity objMIMEEntity : MIME Entity object
        *              : (iii) ref bool blHasAttachments : Attachments exists or not
        *              : (iv) ref StringBuilder sbBodyFile : String builder Body
        * Return Value : bool 
        ***************************************************************************************/
        private bool WriteMIMEOutput(NotesDocument objNotesDoc, NotesMIMEEntity objMIMEEntity,
         ref bool blHasAttachments, ref StringBuilder sbBodyFile)
        {
            ENCRYPTION_TYPE enEncType = ENCRYPTION_TYPE.NONE;
            NotesItem objItem;
            int iSize = 0;
            bool blIncludeAttachments = true;


            if (objNotesDoc != null)
            {
                NotesItem objSubItem = objNotesDoc.GetFirstItem("Subject");
                iSize = objNotesDoc.Size;

                if (iSize > 210 * 1024 * 1024)
                    blIncludeAttachments = false;

                if (objMIMEEntity != null)
                {
                    bool blContentTypeWithHeaderCheck = false;

                    sbBodyFile.Append(WriteMIMEHeader(objMIMEEntity, ref blContentTypeWithHeaderCheck));
                    string strMimeContent = sbBodyFile.ToString();
                    // Contains is a case-sensitive substring test, so "From" or "Subject"
                    // appearing anywhere in the header text is enough to skip the item-based
                    // headers.
                    if (sbBodyFile.Length == 0 || (!strMimeContent.Contains("From") && !strMimeContent.Contains("Subject")))
                    {
                        Array arrItems = objNotesDoc.Items as Array;
                        NotesItem mimeNotesItem = null;

                        if (arrItems != null)
                        {
                            for (int iCount = 0; iCount < arrItems.Length; iCount++)
                            {
                                try
                                {
                                    mimeNotesItem = (NotesItem)arrItems.GetValue(iCount);
                                    if (!string.IsNullOrEmpty(mimeNotesItem.Name) && mimeNotesItem.Name != "Body")
                                    {
                                        string strName = mimeNotesItem.Name;
                                        // TrimStart removes only leading dollar signs:
                                        // "$MessageID" becomes "MessageID" and "$$Ref" becomes
                                        // "Ref", while "A$B" stays unchanged.
                                        if (strName.Contains("$")) strName = strName.TrimStart(new char[] { '$' });
                                        sbBodyFile.Append(strName + ":\t" + mimeNotesItem.Text + "\r\n");
                                    }
                                }
                                catch (COMException ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "WriteMIMEOutput : Error while Generating Header Manually  COMException", ex);
                                }
                                catch (Exception ex)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, "WriteMIMEOutput : Error while Generating Header Manually ", ex);
                                }
                            }
                        }
                    }
                    strMimeContent = string.Empty;

                    // The root entity is passed with blIsFirst true, together with the flag
                    // WriteMIMEHeader set when the Notes header text carried message headers.
                    if (enEncType == ENCRYPTION_TYPE.NONE)
                        sbBodyFile.Append(WriteMIMEChildren(objMIMEEntity, true, blContentTypeWithHeaderCheck,
                            ref blHasAttachments, blIncludeAttachments));
                    else
                    {
                        objItem = objNotesDoc.GetFirstItem("Encrypt");
                    }

                    try
                    {
                        if (sbBodyFile.Length > 0)
                            return true;
                    }
                    catch (Exception Ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "WriteMIMEOutput Error 1", Ex);
                        return false;
                    }

                    return true;
                }
                else
                {
                    if (objSubItem != null)
                    {
                        if (objSubItem.Text != null)
                            m_objLogFile.LogError(CLASS_NAME, "WriteMIMEOutput Mimecontent is NULL  ", objSubItem.Text);
                    }
                }
            }

            return false;


        }



        /// <summary>
        /// Recursively writes one MIME entity and its subtree as text. For each part it checks for
        /// an attachment disposition and re-encodes binary or 8-bit content to base64. It then
        /// writes headers (for the root only its Content-type, and only when flagged; for children
        /// their full headers), a blank line and the body. For multipart or message types it then
        /// writes the preamble and each child between its boundary lines. Exceptions are logged and
        /// the text built so far is returned.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
        * Method name  : WriteMIMEChildren
        * Description  : This method writes MIME children
        * Arguments    : (i) NotesMIMEEntity objMimeEnt : MIME Entity object
        *              : (ii) bool blIsFirst : Flag to tell if it is first child
        *              : (iii) bool blIsHeaderAppendedCheck : Flag to tell if header check
        *              : (iv) ref bool blHasAttachments : Attachments exists or not
        *              : (v) bool blIncludeAttachments : Flag tell to include attachments
        * Return Value : string 
        ***************************************************************************************/
        private string WriteMIMEChildren(NotesMIMEEntity objMimeEnt, bool blIsFirst, bool blIsHeaderAppendedCheck,
             ref bool blHasAttachments, bool blIncludeAttachments)
        {
            StringBuilder sbOutput = new StringBuilder();
            string strOutput = string.Empty;  string strHeaders = string.Empty;

            NotesMIMEEntity objMIMEEntity = null;

            try
            {


                if (objMimeEnt != null)
                {
                    string strContentType = objMimeEnt.ContentType;
                    strHeaders = objMimeEnt.Headers;
                    MIME_ENCODING objEncoding = objMimeEnt.Encoding;
                    string strHeaderStream = string.Empty;
                    #region IsHTML Check
                    if (!string.IsNullOrEmpty(strHeaders))
                    {
                        strHeaderStream = strHeaders.ToLower();
                        // Headers are lowercased first. With the header-check flag, the exact
                        // "content-disposition: attachment" or "content-disposition: inline"
                        // matches. Otherwise any header text containing "content-disposition"
                        // together with "attachment" or "inline" anywhere counts as an attachment
                        // part.
                        if ((blIsHeaderAppendedCheck && (strHeaderStream.Contains("content-disposition: attachment") ||
                            strHeaderStream.Contains("content-disposition: inline")))
                            ||
                           (strHeaderStream.Contains("content-disposition") &&
                            (strHeaderStream.Contains("attachment") ||
                           strHeaderStream.Contains("inline"))))
                        {
                            // When attachments are excluded, an attachment part is dropped with
                            // its whole subtree and the shared flag is set to false, which also
                            // clears a true value set by an earlier part.
                            if (strHeaderStream.Contains("content-disposition: attachment") && !blIncludeAttachments)
                            {
                                blHasAttachments = false;
                                return "";
                            }
                            else
                                blHasAttachments = true;
                        }
                    }
                    #endregion
                    // Binary and 8-bit content is decoded and re-encoded as base64 so the part
                    // becomes ASCII text. The headers are read again to pick up the new transfer
                    // encoding.
                    if (objEncoding == MIME_ENCODING.ENC_IDENTITY_BINARY || objEncoding == MIME_ENCODING.ENC_IDENTITY_8BIT)
                    {
                        objMimeEnt.DecodeContent();
                        objMimeEnt.EncodeContent(MIME_ENCODING.ENC_BASE64);
                        strHeaders = objMimeEnt.Headers;
                    }

                    #region Get Headers
                    if (blIsFirst)
                    {
                        // For the root, only the Content-type header is fetched, and it is written
                        // only when the header-check flag is set, because WriteMIMEHeader has
                        // already written the root's other headers.
                        strOutput = objMimeEnt.GetSomeHeaders("Content-type" as Object, true);
                        if (blIsHeaderAppendedCheck && !string.IsNullOrEmpty(strOutput))
                        {
                            // The UTF-8 round trip leaves valid text unchanged but replaces
                            // unpaired surrogate characters with U+FFFD.
                            sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strOutput)));
                            if (!strOutput.EndsWith("\n"))
                            {
                                sbOutput.Append("\n");
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(strHeaders))
                        {
                            strHeaderStream = strHeaders.ToLower();
                            //Opening mail has special characters, so convert content encoding from quoted-printable to base64
                            //So, need to check and convert the encoding.
                            if (strHeaderStream.Contains("quoted-printable")
                               &&
                               strHeaderStream.Contains("content-transfer-encoding:")
                                &&
                                strHeaderStream.Contains("charset")
                                &&
                                strHeaderStream.Contains("text/html")
                                )
                            {
                                if (!string.IsNullOrEmpty(strOutput) && (!strOutput.Contains("=\r\n")))
                                {
                                    strHeaders = strHeaders.Replace("quoted-printable", "Base64");
                                }
                            }

                            sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strHeaders)));
                            if (!strHeaders.EndsWith("\n"))
                            {
                                sbOutput.Append("\n");
                            }
                        }
                    }
                    #endregion

                    // The blank line separates a part's headers from its body, as MIME requires.
                    sbOutput.Append("\n");
                    
                    #region Content as Text
                    try
                    {
                        // Reading ContentAsText can throw. The error is logged and a collection
                        // runs before the body step goes on.
                        strOutput = objMimeEnt.ContentAsText;
                    }
                    catch (Exception Ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "WriteMIMEChildren:", Ex);
                        System.GC.Collect();
                    }

                    if (!string.IsNullOrEmpty(strOutput))
                    {
                        sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strOutput)));
                        if (!strOutput.EndsWith("\n"))
                        {
                            sbOutput.Append("\n");
                        }
                    }
                    #endregion

                    #region Children
                    if (!string.IsNullOrEmpty(strContentType) && (strContentType.StartsWith("multipart")
                        || strContentType.StartsWith("message")))
                    {
                        #region Preamble
                        try
                        {
                            strOutput = objMimeEnt.Preamble;
                            if (!String.IsNullOrEmpty(strOutput))
                            {
                                sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strOutput)));
                            
                                if (!strOutput.EndsWith("\n"))
                                {
                                    sbOutput.Append("\n");
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "WriteMIMEChildrenError 1 :", Ex);
                        }
                        #endregion

                        objMIMEEntity = objMimeEnt.GetFirstChildEntity();

                        while (objMIMEEntity != null)
                        {
                            #region BoundaryStart
                            strOutput = objMIMEEntity.BoundaryStart;
                        
                            // Empty boundary strings and the bare "\r\n--\r\n" delimiter are
                            // skipped, so a child without boundary text is written with no
                            // boundary line.
                            if (!string.IsNullOrEmpty(strOutput) && strOutput != ("\r\n--\r\n"))
                            {
                                    sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strOutput)));
                                if (!strOutput.EndsWith("\n"))
                                {
                                    sbOutput.Append("\n");
                                }     
                            }

                            // Children always pass false, false, so every nested part writes its
                            // full header block.
                            sbOutput.Append(WriteMIMEChildren(objMIMEEntity, false, false, ref blHasAttachments, blIncludeAttachments));

                            strOutput = objMIMEEntity.BoundaryEnd;
                            if (!string.IsNullOrEmpty(strOutput) && strOutput != ("\r\n--\r\n"))
                            {
                                sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strOutput)));
                                if (!strOutput.EndsWith("\n") )
                                    sbOutput.Append("\n"); 
                            }
                         
                            #endregion

                           


                            // Siblings are walked until GetNextSibling returns null, which ends
                            // the part list for this level.
                            objMIMEEntity = objMIMEEntity.GetNextSibling();
                        }
                    }
                    #endregion
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "WriteMIMEChildren:", Ex);
            }

            return sbOutput.ToString();

        }


        /// <summary>
        /// Builds the top-level header block. Binary or 8-bit content is first re-encoded to
        /// base64. It compares the entity's full headers with the text returned by GetSomeHeaders
        /// for "Content-type". "MIME-Version: 1.0" is added when neither text has "MIME-Version:",
        /// or when the Content-type text carries From:, Subject: or To: (which sets the caller's
        /// flag). Example: neither has a version and the Content-type text holds "From:": the
        /// version line is added, then the full headers, and the Content-type text only if the full
        /// headers lack "Content-Type:".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        /************************************************************************************
        * Method name  : WriteMIMEHeader
        * Description  : This method writes MIME header
        * Arguments    : (i) NotesMIMEEntity objMimeEnt : MIME Entity object
        *              : (ii) ref bool blContentTypeWithHeaderCheck : Set when the content type carries message headers
        * Return Value : string 
        ***************************************************************************************/
        private string WriteMIMEHeader(NotesMIMEEntity objMimeEnt, ref bool blContentTypeWithHeaderCheck)
        {
            StringBuilder sbOutput = new StringBuilder();
            bool blMIMEVersionFoundInMIMEHeader = false; 
            bool blMIMEVersionFoundInNotesContentType = false;

            try
            {
                if (objMimeEnt != null)
                {
                    string strMIMEHeaders = objMimeEnt.Headers;

                    MIME_ENCODING objEncoding = objMimeEnt.Encoding;
                    if (objEncoding == MIME_ENCODING.ENC_IDENTITY_BINARY || objEncoding == MIME_ENCODING.ENC_IDENTITY_8BIT)
                    {
                        objMimeEnt.EncodeContent(MIME_ENCODING.ENC_BASE64);
                        strMIMEHeaders = objMimeEnt.Headers;
                    }

                    string strNotesContentType = objMimeEnt.GetSomeHeaders("Content-type" as Object, false);

                    if (!string.IsNullOrEmpty(strMIMEHeaders) && strMIMEHeaders.Contains("MIME-Version:"))
                        blMIMEVersionFoundInMIMEHeader = true;

                    if (!string.IsNullOrEmpty(strNotesContentType) && strNotesContentType.Contains("MIME-Version:"))
                        blMIMEVersionFoundInNotesContentType = true;

                    if (!blMIMEVersionFoundInNotesContentType && !string.IsNullOrEmpty(strNotesContentType)
                        && ((strNotesContentType.Contains("From:") || strNotesContentType.Contains("Subject:"))
                        || strNotesContentType.Contains("To:")))
                    {
                        blContentTypeWithHeaderCheck = true;
                    }

                    // When the Content-type text is empty, this version line can be the only
                    // output, and WriteMIMEOutput then builds the headers from the document items.
                    if (blContentTypeWithHeaderCheck || (!blMIMEVersionFoundInNotesContentType && !blMIMEVersionFoundInMIMEHeader))
                        sbOutput.Append("MIME-Version: 1.0\n");

                  
                    if (!string.IsNullOrEmpty(strNotesContentType))
                    {
                        bool blContentTypeHeader = false;

                        // The full headers are written only when the Content-type text has no
                        // MIME-Version of its own.
                        if (!blMIMEVersionFoundInNotesContentType && !string.IsNullOrEmpty(strMIMEHeaders))
                        {
                            sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strMIMEHeaders)));

                            if (!strMIMEHeaders.EndsWith("\n"))
                            {
                                sbOutput.Append("\n");
                            }

                            if (strMIMEHeaders.Contains("Content-Type:"))
                                blContentTypeHeader = true;

                        }

                        // The Content-type text is added when the full headers were not written or
                        // did not include a "Content-Type:" line, so the block carries at most one
                        // source of the content type.
                        if (!blContentTypeHeader)
                        {
                            sbOutput.Append(Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(strNotesContentType)));
                            if (!strNotesContentType.EndsWith("\n"))
                            {
                                sbOutput.Append("\n");
                            }
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "WriteMIMEHeader:", Ex);
            }
            return sbOutput.ToString();
        }
    }
}
