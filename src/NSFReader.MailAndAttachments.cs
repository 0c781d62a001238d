/*
 * Converts a Lotus Notes mail document into an EML message built on a Chilkat Email object, and
 * extracts the document's file attachments to disk along the way. AddMailTableData drives the
 * conversion: it fills the Mail record and the Email with subject, body, dates, priority, receipt
 * and Message-ID data, calls the void getAttachments overload for the document's own $File items
 * and readDocLinkMails for documents reached through Body doc links, then saves the EML file.
 * readDocLinkMails hands each linked document to getDocLinkAttachments, which attaches files the
 * same way. The ArrayList-returning getAttachments overload instead builds Attachment records that
 * hold each file's bytes. All three extraction methods use the same naming steps and share the
 * instance counter m_siAttachCnt, which numbers the Dup_ folders used when a target file already
 * exists. Errors are logged through m_objLogFile and caught at several levels, so one failing item
 * or value does not stop the rest.
 */
#region USING DIRECTIVES

using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;

#endregion

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// NSFReader()
    /// </summary>
    public partial class NSFReader
    {
        #region  METHODS [BELOW]

        #region getAttachments() -- For Ics

        /// <summary>
        /// getAttachments(Domino.NotesDocument p_objDocAttachment, 
        ///                     String p_strAttachmentPath, 
        ///                     String p_strFolderId, 
        ///                     String p_strMailBoxId, 
        ///                     String p_strMailID, 
        ///                     IPMClassType p_objClassType)
        /// </summary>
        /// <param name="p_objDocAttachment"></param>
        /// <param name="p_strAttachmentPath"></param>
        /// <param name="p_strFolderId"></param>
        /// <param name="p_strMailBoxId"></param>
        /// <param name="p_strMailID"></param>
        /// <param name="p_objClassType"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ArrayList getAttachments(Domino.NotesDocument p_objDocAttachment,
                                         String p_strAttachmentPath,
                                         String p_strFolderId,
                                         String p_strMailBoxId,
                                         String p_strMailID,
                                         SysMessagingItems.IPMClassType p_objClassType)
        {
            // Extracts each file attachment of the document into p_strAttachmentPath, reads each
            // file back into an Attachment record (names, extension, path, bytes, size and an
            // AttachmentID) and returns the records in an ArrayList. Work goes item by item over
            // Items and then value by value over each $FILE item, and each level has its own
            // try/catch so one failure skips only that item or value.
            String _strModule = "getAttachments()";
            ArrayList f_oArayAttachments = null;
            String _strAttachFileName = null;
            String _strSubject = String.Empty;
            SysMessagingItems.Attachment _objSegregatedAttachment = null;

            try
            {
                // The subject is used only in log messages, so failed extractions can be traced
                // back to their mail.
                _strSubject = readAttribute(p_objDocAttachment, "Subject");
                f_oArayAttachments = new ArrayList();

                Object[] _aryItem = p_objDocAttachment.Items as Object[];
                string[] _aryFilename = null;

                // When Items is not an object array, the method returns an empty list and creates
                // no folder.
                if (_aryItem == null) { return new ArrayList(); }

                #region ATTACHMENT DETAILS

                if (_aryItem.Length > 0)
                {
                    // The target folder is created once, before the loop. CreateDirectory also
                    // creates any missing parent folders.
                    if (!Directory.Exists(p_strAttachmentPath))
                    {
                        Directory.CreateDirectory(p_strAttachmentPath);
                    }

                    for (int _iItemIndex = 0; _iItemIndex < _aryItem.Length; _iItemIndex++)
                    {
                        // One GUID is made per item, not per value, so every value of one $FILE
                        // item shares it both as the fallback file name and inside its
                        // AttachmentID.
                        String _strRandomAttachmentFile = Guid.NewGuid().ToString();

                        try
                        {
                            // Entries that are not NotesItem objects are skipped without logging.
                            Domino.NotesItem _objNotesItem = _aryItem[_iItemIndex] as Domino.NotesItem;
                            if (_objNotesItem != null)
                            {
                                // ToUpper makes the $FILE name match case-insensitively. Only
                                // items of type ATTACHMENT are unpacked.
                                if (_objNotesItem.Name.ToUpper() == "$FILE")
                                {
                                    if (_objNotesItem.type == Domino.IT_TYPE.ATTACHMENT)
                                    {
                                        foreach (Object _fname in (Object[])_objNotesItem.Values)
                                        {
                                            try
                                            {
                                                // A null value ends the walk over the remaining
                                                // values of this item. It does not just skip that
                                                // one value.
                                                if (_fname == null) { break; }
                                                // Resets the path so that a value whose embedded
                                                // name is empty does not reuse the path of the
                                                // previous value.
                                                _strAttachFileName = null;
                                                _objSegregatedAttachment = new SysMessagingItems.Attachment();
                                                // The contact-photo flag is set from the attachment
                                                // key passed to GetAttachment, not from the embedded
                                                // object's name.
                                                if (_fname.ToString() == "ContactPhoto") { _objSegregatedAttachment.AttachmentContactPhoto = true; }
                                                // When GetAttachment returns null, nothing is
                                                // extracted, added or released for this value.
                                                Domino.NotesEmbeddedObject _objNotesEmbeddedObject = p_objDocAttachment.GetAttachment(_fname.ToString());
                                                if (_objNotesEmbeddedObject != null)
                                                {
                                                    String _strFileName = _objNotesEmbeddedObject.Name;
                                                    // DisplayName and FileName keep the raw Notes name,
                                                    // before comma trimming and character replacement.
                                                    // They can therefore differ from the name of the
                                                    // file written to disk.
                                                    _objSegregatedAttachment.DisplayName = _strFileName;
                                                    _objSegregatedAttachment.FileName = _strFileName;

                                                    m_objLogFile.LogDebug("FileName ==" + _strFileName);
                                                    if (!String.IsNullOrEmpty(_strFileName))
                                                    {
                                                        // Only the text after the last comma is kept. For
                                                        // example, "a,b,report.pdf" becomes "report.pdf".
                                                        if (_strFileName.Contains(","))
                                                        {
                                                            _aryFilename = _strFileName.Split(',');
                                                            _strFileName = _aryFilename[_aryFilename.Length - 1];
                                                        }

                                                        // Every character that the platform rejects in file
                                                        // names becomes an underscore. On Windows,
                                                        // "a:b?.doc" becomes "a_b_.doc".
                                                        char[] _aryForbiddenFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                                                        foreach (char _cForbiddenChar in _aryForbiddenFileNameChars)
                                                        {
                                                            _strFileName = _strFileName.Replace(_cForbiddenChar, '_');
                                                        }

                                                        FileInfo _objTempFileInfo = null;
                                                        // The length test adds the extension length to the
                                                        // full combined path. With folder "C:\Att" (6 chars)
                                                        // and a 240-char name ending in ".pdf", the path is
                                                        // 6 + 1 + 240 = 247, plus 4 gives 251, which exceeds
                                                        // 248. The file is then named with the item GUID
                                                        // plus its extension.
                                                        if ((((System.IO.Path.Combine(p_strAttachmentPath, _strFileName).Length) + (System.IO.Path.GetExtension(_strFileName).Length)) > 248))
                                                        {
                                                            // The fallback name is the 36-character GUID string
                                                            // followed by the original extension, so the file
                                                            // type survives the rename.
                                                            _strAttachFileName = System.IO.Path.Combine(p_strAttachmentPath, _strRandomAttachmentFile + System.IO.Path.GetExtension(_strFileName));
                                                            _objTempFileInfo = new FileInfo(System.IO.Path.Combine(p_strAttachmentPath, _strRandomAttachmentFile + System.IO.Path.GetExtension(_strFileName)));
                                                        }
                                                        else
                                                        {
                                                            _strAttachFileName = System.IO.Path.Combine(p_strAttachmentPath, _strFileName);
                                                            _objTempFileInfo = new FileInfo(System.IO.Path.Combine(p_strAttachmentPath, _strFileName));
                                                        }

                                                        // The extension is taken from FileInfo, so it is the
                                                        // same whichever of the two names was chosen.
                                                        _objSegregatedAttachment.Extension = _objTempFileInfo.Extension;

                                                        // A file already at the target path is not
                                                        // overwritten. The shared counter is bumped and the
                                                        // file goes into a new subfolder. If the counter was
                                                        // 3, "report.pdf" is written to
                                                        // "<path>\Dup_4\report.pdf".
                                                        if (_objTempFileInfo.Exists)
                                                        {
                                                            m_siAttachCnt = m_siAttachCnt + 1;

                                                            // m_siAttachCnt is shared by all three extraction
                                                            // methods and kept across calls. Each collision
                                                            // therefore gets a Dup_ number not used before by
                                                            // this instance.
                                                            String _strDupFolder = System.IO.Path.Combine(p_strAttachmentPath, "Dup_" + m_siAttachCnt.ToString());
                                                            if (!Directory.Exists(_strDupFolder))
                                                                Directory.CreateDirectory(_strDupFolder);

                                                            // The Dup_ path uses the cleaned original name, even
                                                            // when the long-name test had chosen the GUID
                                                            // fallback.
                                                            _strAttachFileName = System.IO.Path.Combine(_strDupFolder, _strFileName);
                                                            try
                                                            {
                                                                // An extraction failure is logged with the file name
                                                                // and subject, and processing continues to the read
                                                                // step below.
                                                                _objNotesEmbeddedObject.ExtractFile(_strAttachFileName);
                                                                m_objLogFile.LogDebug("File : " + _strAttachFileName);
                                                            }
                                                            catch (Exception _objException)
                                                            {
                                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [ExtractFile()1]", _objException);
                                                                m_objLogFile.LogDebug("Attachment Name :: " + _strFileName);
                                                                m_objLogFile.LogDebug("Subject Name : " + _strSubject);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            try
                                                            {
                                                                // No collision, so the file is extracted straight to
                                                                // the chosen path. Failures are logged the same way
                                                                // as in the Dup_ branch.
                                                                _objNotesEmbeddedObject.ExtractFile(_strAttachFileName);
                                                            }
                                                            catch (Exception _objException)
                                                            {
                                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [ExtractFile()2]", _objException);
                                                                m_objLogFile.LogDebug("Attachment Name :: " + _strFileName);
                                                                m_objLogFile.LogDebug("Subject Name : " + _strSubject);
                                                            }
                                                        }
                                                    }

                                                    // PathName records where the file was extracted,
                                                    // even when the file is deleted a few lines later.
                                                    _objSegregatedAttachment.PathName = _strAttachFileName;
                                                    // The read is outside the extraction try blocks. If
                                                    // no file exists at the path (an empty name leaves
                                                    // it null, or extraction failed), the exception goes
                                                    // to the per-value catch and no record is added for
                                                    // this value.
                                                    _objSegregatedAttachment.AsArray = System.IO.File.ReadAllBytes(_strAttachFileName);

                                                    try
                                                    {
                                                        // FileSize is the number of bytes read, not a size
                                                        // reported by Notes.
                                                        _objSegregatedAttachment.FileSize = _objSegregatedAttachment.AsArray.Length;

                                                        // Only the Eml class type keeps the extracted file
                                                        // on disk. For every other type the bytes are
                                                        // already in memory, so the file is removed.
                                                        if (p_objClassType != SysMessagingItems.IPMClassType.Eml)
                                                        {
                                                            if (File.Exists(_strAttachFileName)) File.Delete(_strAttachFileName);
                                                        }

                                                    }
                                                    catch (Exception _objException)
                                                    {
                                                        // A failure while sizing or deleting is logged, but
                                                        // the record is still built and added below.
                                                        m_objLogFile.LogError(CLASS_NAME, "getAttachments", _objException);
                                                    }

                                                    // The ID combines the reader ID, the mailbox, folder
                                                    // and mail IDs from the caller, the item's GUID and
                                                    // the class type.
                                                    _objSegregatedAttachment.Attachment_ID = new SysMessagingItems.AttachmentID(m_ReaderID, p_strMailBoxId, p_strFolderId, p_strMailID, _strRandomAttachmentFile, p_objClassType);
                                                    f_oArayAttachments.Add(_objSegregatedAttachment);
                                                }

                                                // Releases the runtime wrapper of the embedded
                                                // object after its file has been read, then drops
                                                // the reference.
                                                if (_objNotesEmbeddedObject != null) { Marshal.ReleaseComObject(_objNotesEmbeddedObject); }
                                                _objNotesEmbeddedObject = null;
                                            }
                                            catch (Exception _objException)
                                            {
                                                // Two entries are written: the exception first, then
                                                // the subject, so the failing mail can be
                                                // identified.
                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 2nd For Loop] ", _objException);
                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 2nd For Loop] ", _strSubject);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception _objException)
                        {
                            // A failing item is logged and the loop moves on to the next item of
                            // the document.
                            m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 1st For Loop] :", _objException);
                        }
                    }
                }

                #endregion
            }
            catch (Exception _objException)
            {
                // Errors outside the loops are logged here. The list built so far, or null, is
                // still returned.
                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Main Method] :", _objException);
            }

            return f_oArayAttachments;
        }

        #endregion

        #region getAttachments() -- For Eml

        /// <summary>
        /// Runs the same extraction and naming steps as the list-returning overload, but adds each
        /// extracted file to the Chilkat Email through AddFileAttachment and returns nothing.
        /// AddMailTableData calls it with IPMClassType.Eml, so the files stay in the attachment
        /// folder or in a Dup_ subfolder.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getAttachments(Domino.NotesDocument p_objDocAttachment,
                                    String p_strAttachmentPath,
                                    SysMessagingItems.IPMClassType p_objClassType,
                                    ref Chilkat.Email f_objChilkatEmail)
        {
            String _strModule = "getAttachments()";
            ArrayList f_oArayAttachments = null;
            String _strAttachFileName = null;
            String _strSubject = String.Empty;
            string[] _aryFilename = null;
            object[] _aryItem = null;

            try
            {
                // The subject is read only to label log entries.
                _strSubject = readAttribute(p_objDocAttachment, "Subject");
                f_oArayAttachments = new ArrayList();

                _aryItem = p_objDocAttachment.Items as Object[];
                // A document whose Items is not an object array adds no attachments.
                if (_aryItem == null) { return; }

                #region ATTACHMENT DETAILS

                if (_aryItem.Length > 0)
                {
                    // The folder is created once per call, before any extraction.
                    if (!Directory.Exists(p_strAttachmentPath))
                    {
                        Directory.CreateDirectory(p_strAttachmentPath);
                    }

                    for (int _iItemIndex = 0; _iItemIndex < _aryItem.Length; _iItemIndex++)
                    {
                        // The per-item GUID serves here only as the fallback file name for names
                        // that are too long.
                        string _strRandomAttachmentFile = System.Guid.NewGuid().ToString();

                        try
                        {
                            Domino.NotesItem _objNotesItem = _aryItem[_iItemIndex] as Domino.NotesItem;
                            if (_objNotesItem != null)
                            {
                                // Only items named $FILE (in any letter case) with type ATTACHMENT
                                // are unpacked.
                                if (_objNotesItem.Name.ToUpper() == "$FILE")
                                {
                                    if (_objNotesItem.type == Domino.IT_TYPE.ATTACHMENT)
                                    {
                                        foreach (Object _fname in (Object[])_objNotesItem.Values)
                                        {
                                            try
                                            {
                                                // A null value stops the walk over this item's
                                                // remaining values.
                                                if (_fname == null) { break; }
                                                _strAttachFileName = null;
                                                // The value string is the attachment key passed to
                                                // GetAttachment. A null result skips this value.
                                                Domino.NotesEmbeddedObject _objNotesEmbeddedObject = p_objDocAttachment.GetAttachment(_fname.ToString());
                                                if (_objNotesEmbeddedObject != null)
                                                {
                                                    String _strFileName = _objNotesEmbeddedObject.Name;
                                                    String _strFileNameUnique = _strRandomAttachmentFile;
                                                    if (!f_oArayAttachments.Contains(_strFileName))
                                                    {
                                                        m_objLogFile.LogDebug("FileName ==" + _strFileName);
                                                        if (!String.IsNullOrEmpty(_strFileName))
                                                        {
                                                            if (_strFileName.Contains(","))
                                                            {
                                                                _aryFilename = _strFileName.Split(',');
                                                                // Keeps the text after the last comma, as in the
                                                                // other overload: "x,y.txt" becomes "y.txt".
                                                                _strFileName = _aryFilename[_aryFilename.Length - 1];
                                                            }

                                                            char[] _aryForbiddenFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                                                            foreach (char _cForbiddenChar in _aryForbiddenFileNameChars)
                                                            {
                                                                // Characters that are invalid in file names are
                                                                // replaced with underscores before any path is
                                                                // built.
                                                                _strFileName = _strFileName.Replace(_cForbiddenChar, '_');
                                                            }

                                                            FileInfo _objTempFileInfo = null;
                                                            // Same limit as the other overload: combined path
                                                            // length plus extension length above 248 switches
                                                            // the name to the GUID plus the extension.
                                                            if ((((System.IO.Path.Combine(p_strAttachmentPath, _strFileName).Length) + (System.IO.Path.GetExtension(_strFileName).Length)) > 248))
                                                            {
                                                                _strAttachFileName = System.IO.Path.Combine(p_strAttachmentPath, _strFileNameUnique + System.IO.Path.GetExtension(_strFileName));
                                                                _objTempFileInfo = new FileInfo(System.IO.Path.Combine(p_strAttachmentPath, _strFileNameUnique + System.IO.Path.GetExtension(_strFileName)));
                                                            }
                                                            else
                                                            {
                                                                _strAttachFileName = System.IO.Path.Combine(p_strAttachmentPath, _strFileName);
                                                                _objTempFileInfo = new FileInfo(System.IO.Path.Combine(p_strAttachmentPath, _strFileName));
                                                            }

                                                            // An existing file causes a new Dup_n folder,
                                                            // numbered from the shared counter, instead of an
                                                            // overwrite.
                                                            if (_objTempFileInfo.Exists)
                                                            {
                                                                m_siAttachCnt = m_siAttachCnt + 1;

                                                                String _strDupFolder = System.IO.Path.Combine(p_strAttachmentPath, "Dup_" + m_siAttachCnt.ToString());
                                                                if (!Directory.Exists(_strDupFolder))
                                                                    Directory.CreateDirectory(_strDupFolder);

                                                                // Inside the Dup_ folder the cleaned original name
                                                                // is used, even if the GUID name had been chosen
                                                                // above.
                                                                _strAttachFileName = System.IO.Path.Combine(_strDupFolder, _strFileName);
                                                                try
                                                                {
                                                                    // Extraction errors are logged and the method still
                                                                    // goes on to attach the path.
                                                                    _objNotesEmbeddedObject.ExtractFile(_strAttachFileName);
                                                                    m_objLogFile.LogDebug("File : " + _strAttachFileName);
                                                                }
                                                                catch (Exception _objException)
                                                                {
                                                                    m_objLogFile.LogError(CLASS_NAME, _strModule + " [ExtractFile()1]", _objException);
                                                                    m_objLogFile.LogDebug("Attachment Name :: " + _strFileName);
                                                                    m_objLogFile.LogDebug("Subject Name : " + _strSubject);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                try
                                                                {
                                                                    _objNotesEmbeddedObject.ExtractFile(_strAttachFileName);
                                                                }
                                                                catch (Exception _objException)
                                                                {
                                                                    m_objLogFile.LogError(CLASS_NAME, _strModule + " [ExtractFile()2]", _objException);
                                                                    m_objLogFile.LogDebug("Attachment Name :: " + _strFileName);
                                                                    m_objLogFile.LogDebug("Subject Name : " + _strSubject);
                                                                }
                                                            }
                                                        }

                                                        // Adds the file to the Email by its path on disk.
                                                        // This must happen after extraction and before any
                                                        // delete below.
                                                        f_objChilkatEmail.AddFileAttachment(_strAttachFileName);
                                                        try
                                                        {
                                                            // With IPMClassType.Eml the file stays on disk. For
                                                            // other types it is deleted, and any delete error is
                                                            // ignored without logging.
                                                            if (p_objClassType != SysMessagingItems.IPMClassType.Eml)
                                                            {
                                                                if (File.Exists(_strAttachFileName)) File.Delete(_strAttachFileName);
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                }

                                                // The embedded object's wrapper is released once per
                                                // value after the file has been attached.
                                                if (_objNotesEmbeddedObject != null) { Marshal.ReleaseComObject(_objNotesEmbeddedObject); }
                                                _objNotesEmbeddedObject = null;
                                            }
                                            catch (Exception _objException)
                                            {
                                                // Two log entries: the exception, then the subject
                                                // of the mail being processed.
                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 2nd For Loop] ", _objException);
                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 2nd For Loop] ", _strSubject);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception _objException)
                        {
                            // A failing item is logged and the remaining items are still
                            // processed.
                            m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 1st For Loop] :", _objException);
                        }
                    }
                }

                #endregion
            }
            catch (Exception _objException)
            {
                // Errors outside the loops are logged, and the Email keeps whatever attachments
                // were added before the failure.
                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Main Method] :", _objException);
            }

            return;
        }

        #endregion

        #region getDocLinkAttachments() -- For Eml, Used in readDocLinkMails()

        /// <summary>
        /// Attaches the files of a document reached through a doc link to the Email that
        /// readDocLinkMails passes in. The extraction, naming, collision and delete steps match the
        /// void getAttachments overload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void getDocLinkAttachments(Domino.NotesDocument p_objDocAttachment,
                                     String p_strAttachmentPath,
                                     String p_strFolderId,
                                     String p_strMailBoxId,
                                     String p_strMailID,
                                     SysMessagingItems.IPMClassType p_objClassType,
                                     ref String p_strEMLFilePath,
                                     ref Chilkat.Email f_objChilkatEmail)
        {
            String _strModule = "getAttachments()";
            ArrayList f_oArayAttachments = null;
            ArrayList _oAryAttachmentsFileNames = null;
            String _strAttachFileName = null;
            string _strSubject = string.Empty;
            string[] _aryFilename = null;

            try
            {
                // The linked document's subject is read only for log messages.
                _strSubject = readAttribute(p_objDocAttachment, "Subject");
                f_oArayAttachments = new ArrayList();
                _oAryAttachmentsFileNames = new ArrayList();

                Object[] _aryItem = p_objDocAttachment.Items as Object[];
                // A linked document whose Items is not an object array adds nothing.
                if (_aryItem == null) { return; }

                #region ATTACHMENT DETAILS

                if (_aryItem.Length > 0)
                {
                    // The attachment folder is created here too, because the linked document may
                    // be the first to need it.
                    if (!Directory.Exists(p_strAttachmentPath))
                    {
                        Directory.CreateDirectory(p_strAttachmentPath);
                    }

                    for (int _iItemIndex = 0; _iItemIndex < _aryItem.Length; _iItemIndex++)
                    {
                        // The GUID is the fallback name for over-long file names of this item.
                        string _strRandomAttachmentFile = System.Guid.NewGuid().ToString();

                        try
                        {
                            Domino.NotesItem _objNotesItem = _aryItem[_iItemIndex] as Domino.NotesItem;
                            if (_objNotesItem != null)
                            {
                                if (_objNotesItem.Name.ToUpper() == "$FILE")
                                {
                                    if (_objNotesItem.type == Domino.IT_TYPE.ATTACHMENT)
                                    {
                                        foreach (Object _fname in (Object[])_objNotesItem.Values)
                                        {
                                            try
                                            {
                                                // A null value ends the walk over this item's
                                                // values.
                                                if (_fname == null) { break; }
                                                _strAttachFileName = null;
                                                // A null embedded object means nothing is extracted
                                                // for this value.
                                                Domino.NotesEmbeddedObject _objNotesEmbeddedObject = p_objDocAttachment.GetAttachment(_fname.ToString());
                                                if (_objNotesEmbeddedObject != null)
                                                {
                                                    String _strFileName = _objNotesEmbeddedObject.Name;
                                                    String _strFileNameUnique = _strRandomAttachmentFile;
                                                    if (!_oAryAttachmentsFileNames.Contains(_strFileName))
                                                    {
                                                        m_objLogFile.LogDebug("FileName ==" + _strFileName);
                                                        if (!String.IsNullOrEmpty(_strFileName))
                                                        {
                                                            if (_strFileName.Contains(","))
                                                            {
                                                                _aryFilename = _strFileName.Split(',');
                                                                // Only the part after the last comma of the Notes
                                                                // name is used for the file on disk.
                                                                _strFileName = _aryFilename[_aryFilename.Length - 1];
                                                            }

                                                            char[] _aryForbiddenFileNameChars = System.IO.Path.GetInvalidFileNameChars();
                                                            foreach (char _cForbiddenChar in _aryForbiddenFileNameChars)
                                                            {
                                                                // Invalid file-name characters become underscores,
                                                                // for example "q|r.txt" becomes "q_r.txt" on
                                                                // Windows.
                                                                _strFileName = _strFileName.Replace(_cForbiddenChar, '_');
                                                            }

                                                            FileInfo _objTempFileInfo = null;
                                                            // Combined path length plus extension length above
                                                            // 248 selects the GUID name. For "D:\L" (4) + "\" +
                                                            // "a.txt" (5), the sum is 10 + 4 = 14, so the real
                                                            // name is kept.
                                                            if ((((System.IO.Path.Combine(p_strAttachmentPath, _strFileName).Length) + (System.IO.Path.GetExtension(_strFileName).Length)) > 248))
                                                            {
                                                                _strAttachFileName = System.IO.Path.Combine(p_strAttachmentPath, _strFileNameUnique + System.IO.Path.GetExtension(_strFileName));
                                                                _objTempFileInfo = new FileInfo(System.IO.Path.Combine(p_strAttachmentPath, _strFileNameUnique + System.IO.Path.GetExtension(_strFileName)));
                                                            }
                                                            else
                                                            {
                                                                _strAttachFileName = System.IO.Path.Combine(p_strAttachmentPath, _strFileName);
                                                                _objTempFileInfo = new FileInfo(System.IO.Path.Combine(p_strAttachmentPath, _strFileName));
                                                            }

                                                            // A collision uses the next Dup_n folder from the
                                                            // counter shared with the other two methods.
                                                            if (_objTempFileInfo.Exists)
                                                            {
                                                                m_siAttachCnt = m_siAttachCnt + 1;

                                                                String _strDupFolder = System.IO.Path.Combine(p_strAttachmentPath, "Dup_" + m_siAttachCnt.ToString());
                                                                if (!Directory.Exists(_strDupFolder))
                                                                    Directory.CreateDirectory(_strDupFolder);

                                                                // The Dup_ path keeps the cleaned original name.
                                                                _strAttachFileName = System.IO.Path.Combine(_strDupFolder, _strFileName);
                                                                try
                                                                {
                                                                    // Extraction failures are logged with the name and
                                                                    // subject, then processing continues.
                                                                    _objNotesEmbeddedObject.ExtractFile(_strAttachFileName);
                                                                    m_objLogFile.LogDebug("File : " + _strAttachFileName);
                                                                }
                                                                catch (Exception _objException)
                                                                {
                                                                    m_objLogFile.LogError(CLASS_NAME, _strModule + " [ExtractFile()1]", _objException);
                                                                    m_objLogFile.LogDebug("Attachment Name :: " + _strFileName);
                                                                    m_objLogFile.LogDebug("Subject Name : " + _strSubject);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                try
                                                                {
                                                                    _objNotesEmbeddedObject.ExtractFile(_strAttachFileName);
                                                                }
                                                                catch (Exception _objException)
                                                                {
                                                                    m_objLogFile.LogError(CLASS_NAME, _strModule + " [ExtractFile()2]", _objException);
                                                                    m_objLogFile.LogDebug("Attachment Name :: " + _strFileName);
                                                                    m_objLogFile.LogDebug("Subject Name : " + _strSubject);
                                                                }
                                                            }
                                                        }

                                                        // The extracted file is added to the shared Email.
                                                        // Attachments of several linked documents accumulate
                                                        // on the same object.
                                                        f_objChilkatEmail.AddFileAttachment(_strAttachFileName);
                                                        try
                                                        {
                                                            // readDocLinkMails passes IPMClassType.Eml, so the
                                                            // file is not deleted. Delete errors for other types
                                                            // are ignored.
                                                            if (p_objClassType != SysMessagingItems.IPMClassType.Eml)
                                                            {
                                                                if (File.Exists(_strAttachFileName)) File.Delete(_strAttachFileName);
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                        }
                                                    }
                                                }

                                                // Releases the embedded object's wrapper after the
                                                // file has been attached.
                                                if (_objNotesEmbeddedObject != null) { Marshal.ReleaseComObject(_objNotesEmbeddedObject); }
                                                _objNotesEmbeddedObject = null;
                                            }
                                            catch (Exception _objException)
                                            {
                                                // Logs the exception and then the subject of the
                                                // linked document.
                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 2nd For Loop] ", _objException);
                                                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 2nd For Loop] ", _strSubject);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception _objException)
                        {
                            // A failing item of the linked document is logged and the next item is
                            // tried.
                            m_objLogFile.LogError(CLASS_NAME, _strModule + " [Inside 1st For Loop] :", _objException);
                        }
                    }
                }

                #endregion
            }
            catch (Exception _objException)
            {
                // Any other failure is logged, and the Email keeps the attachments already added.
                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Main Method] :", _objException);
            }
        }

        #endregion

        #region AddMailTableData()

        /// <summary>
        /// AddMailTableData(ref SysMessagingItems.Mail f_objMailItems,
        ///                     String p_strAttachPath,
        ///                     Domino.NotesDocument p_objCurrentDoc,
        ///                     Domino.NotesSession p_objLotusSession,
        ///                     Filter p_objFilter,
        ///                     SysMessagingItems.FolderID p_objFolderId,
        ///                     TORTEZA.MailExaminerCommon.AttachFilterOptions p_AttachFilter,
        ///                     ref Chilkat.Email p_Object_ChilkatEmail)
        /// </summary>
        /// <param name="f_objMailItems"></param>
        /// <param name="p_strAttachPath"></param>
        /// <param name="p_objCurrentDoc"></param>
        /// <param name="p_objLotusSession"></param>
        /// <param name="p_objFilter"></param>
        /// <param name="p_objFolderId"></param>
        /// <param name="p_AttachFilter"></param>
        /// <param name="p_Object_ChilkatEmail"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SysMessagingItems.Mail AddMailTableData(ref SysMessagingItems.Mail f_objMailItems,
                                                        String p_strAttachPath,
                                                        Domino.NotesDocument p_objCurrentDoc,
                                                        Domino.NotesSession p_objLotusSession,
                                                        Filter p_objFilter,
                                                        SysMessagingItems.FolderID p_objFolderId,
                                                        MailExaminerCommon.AttachFilterOptions p_AttachFilter,
                                                        ref Chilkat.Email p_Object_ChilkatEmail)
        {
            // Builds or updates the Mail record for one Notes document and writes it out as an EML
            // file through the Chilkat Email. The steps run in order: set up the Mail and Email,
            // then read the deleted flag, ConfidentialString, recipients, subject, attachments,
            // body, dates, Received, importance, return receipt and Message-ID, then doc links,
            // then save. Returns the same Mail passed by ref, also after an error, with
            // m_strEMLFilePath set only if the save succeeded.
            string _strModule = "AddMailTableData";
            string _strSubject = "";
            bool _bIsObjectDeleted = false;
            // Set when the Mail already points to a non-empty EML file. That file is then loaded
            // and updated instead of rebuilding attachments, body and doc links.
            bool _bIs_EML_NeedAttachParsing = false;

            string _strNoteID = string.Empty;
            // Local holder for values read from the document. Importance and the date fields feed
            // the Email headers and LocalDate further down.
            NSFProperties _objNSFProperties = new NSFProperties();
            string _strMessageId = string.Empty;
            string _strRandomUniqueMailId = string.Empty;
            MailExaminerCommon.AttachFilterOptions _AttachFilter = null;

            try
            {
                #region DECLARING VARIABLE [TO CATCH THE DOCUMNET]

                // With no Mail passed in, a new one is made whose MailID combines the folder's
                // reader, mailbox and folder IDs with a fresh GUID.
                if (f_objMailItems == null)
                {
                    f_objMailItems = new SysMessagingItems.Mail();
                    _strRandomUniqueMailId = Guid.NewGuid().ToString();
                    SysMessagingItems.MailID _objMailID = new SysMessagingItems.MailID(p_objFolderId.m_objMailboxId.m_strReaderID, p_objFolderId.m_objMailboxId.m_strMailboxID, p_objFolderId.m_strFolderID, _strRandomUniqueMailId);
                    f_objMailItems.m_objMail_ID = _objMailID;
                }

                // All three conditions must hold for reuse: a path is set, the file exists, and it
                // has a length above zero. An empty EML file is rebuilt from the document.
                if ((!String.IsNullOrEmpty(f_objMailItems.m_strEMLFilePath)) && (System.IO.File.Exists(f_objMailItems.m_strEMLFilePath)) && (new FileInfo(f_objMailItems.m_strEMLFilePath).Length > 0)) _bIs_EML_NeedAttachParsing = true;

                // The caller may pass an existing Email. Only a null one is replaced. The EML is
                // loaded only in the reuse case.
                if (p_Object_ChilkatEmail == null) p_Object_ChilkatEmail = new Chilkat.Email();
                if (_bIs_EML_NeedAttachParsing) p_Object_ChilkatEmail.LoadEml(f_objMailItems.m_strEMLFilePath);

                // A new Hashtable replaces any earlier custom properties on this Mail. That is
                // also why the Add of ConfidentialString below cannot hit a duplicate key.
                f_objMailItems.m_objCustomPropertiesHash = new Hashtable();
                // The Mail is always marked as Eml, whatever its earlier class type.
                f_objMailItems.m_objIPMClassType = SysMessagingItems.IPMClassType.Eml;

                _AttachFilter = p_AttachFilter;

                #endregion

                #region DOCUMENT DETAILS

                _strNoteID = p_objCurrentDoc.NoteID;

                // Reading IsDeleted has its own try, so a failure there is logged without stopping
                // the conversion.
                try
                {
                    _bIsObjectDeleted = p_objCurrentDoc.IsDeleted;
                    f_objMailItems.IsDeleted = _bIsObjectDeleted;
                }
                catch (Exception _objException)
                {
                    m_objLogFile.LogError(CLASS_NAME, _strModule + "[IsDeleted] :", _objException);
                }

                string _strConfidential = string.Empty;
                _strConfidential = readAttribute(p_objCurrentDoc, "ConfidentialString");
                _objNSFProperties.ConfidentialString = _strConfidential;
                // ConfidentialString is stored both on the properties object and in the Mail's
                // custom-property table.
                f_objMailItems.m_objCustomPropertiesHash.Add("ConfidentialString", _strConfidential);

                // The Email is passed to GetMailReceipients by ref before the subject and body are
                // set.
                GetMailReceipients(p_objCurrentDoc, ref p_Object_ChilkatEmail);

                #endregion

                #region SUBJECT

                // The same subject string goes to the Email and to the Mail record.
                _strSubject = readAttribute(p_objCurrentDoc, "Subject");
                p_Object_ChilkatEmail.Subject = _strSubject;
                f_objMailItems.Subject = _strSubject;

                #endregion

                #region ATTACHMENTS

                string _strBodyDetails = string.Empty;
                string _strBodyText = string.Empty;
                string _strRichtext = string.Empty;

                // Attachments are extracted only when the document has a $File item, the first
                // entry of Items is a NotesItem, and no existing EML is being reused.
                if (p_objCurrentDoc.HasItem("$File") && (!_bIs_EML_NeedAttachParsing))
                {
                    Object[] _aryItem = p_objCurrentDoc.Items as Object[];
                    Domino.NotesItem _objNotesItem = _aryItem[0] as Domino.NotesItem;

                    if (_objNotesItem != null)
                    {
                        // IPMClassType.Eml is passed so the extracted files stay on disk.
                        getAttachments(p_objCurrentDoc, p_strAttachPath, SysMessagingItems.IPMClassType.Eml, ref p_Object_ChilkatEmail);
                    }
                }

                #endregion

                #region BODY

                try
                {
                    // In the reuse case the body from the loaded EML is kept. Otherwise Body is
                    // read, and $Body is read only when Body comes back as exactly an empty
                    // string.
                    if (!_bIs_EML_NeedAttachParsing)
                    {
                        _strBodyDetails = readAttribute(p_objCurrentDoc, "Body");
                        if (_strBodyDetails == "") _strBodyDetails = readAttribute(p_objCurrentDoc, "$Body");

                        // A null body becomes an empty string on both the Email and the Mail.
                        if (_strBodyDetails == null)
                        {
                            _strBodyText = "";
                            _strRichtext = "";
                        }
                        else
                        {
                            _strRichtext = "PLAINTEXT";
                            _strBodyText = _strBodyDetails;
                        }

                        // Any exception while setting the body is ignored without logging, and
                        // later steps still run.
                        p_Object_ChilkatEmail.Body = _strBodyText;
                        f_objMailItems.Body = _strBodyText;
                    }
                }
                catch (Exception)
                {
                }

                #endregion

                #region DATES

                // Each date is read separately. A result equal to DateTime.MinValue counts as
                // unset in the choice of LocalDate below.
                _objNSFProperties.DeliveredDate = readDates(p_objCurrentDoc, "DeliveredDate");
                _objNSFProperties.PostedDate = readDates(p_objCurrentDoc, "PostedDate");
                _objNSFProperties.ForwardedDate = readDates(p_objCurrentDoc, "ForwardedDate");
                _objNSFProperties.OriginalModTime = readDates(p_objCurrentDoc, "OriginalModTime");
                _objNSFProperties.SentToRepositoryDate = readDates(p_objCurrentDoc, "SentToRepository");
                _objNSFProperties.RevisionsDate = readDates(p_objCurrentDoc, "$Revisions");
                _objNSFProperties.DisplayDate = readDates(p_objCurrentDoc, "DisplayDate");
                _objNSFProperties.FollowUpDate = readDates(p_objCurrentDoc, "FollowUpDate");
                _objNSFProperties.FollowUpTime = readDates(p_objCurrentDoc, "FollowUpTime");

                try
                {
                    _objNSFProperties.DocCreatedDate = (DateTime)p_objCurrentDoc.Created;

                    //Eml Created Dates
                    if (_objNSFProperties.DeliveredDate != DateTime.MinValue)
                    {
                        // LocalDate takes the first set date in this order: Delivered, Posted,
                        // document Created, Forwarded, OriginalModTime, SentToRepository, Display,
                        // Revisions. For example, a mail without a delivery date but with a posted
                        // date uses the posted date.
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.DeliveredDate;
                    }
                    else
                        if (_objNSFProperties.PostedDate != DateTime.MinValue)
                    {
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.PostedDate;
                    }
                    else
                            if (_objNSFProperties.DocCreatedDate != DateTime.MinValue)
                    {
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.DocCreatedDate;
                    }
                    else
                                if (_objNSFProperties.ForwardedDate != DateTime.MinValue)
                    {
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.ForwardedDate;
                    }
                    else
                                    if (_objNSFProperties.OriginalModTime != DateTime.MinValue)
                    {
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.OriginalModTime;
                    }
                    else
                                        if (_objNSFProperties.SentToRepositoryDate != DateTime.MinValue)
                    {
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.SentToRepositoryDate;
                    }
                    else
                                            if (_objNSFProperties.DisplayDate != DateTime.MinValue)
                    {
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.DisplayDate;
                    }
                    else
                                                if (_objNSFProperties.RevisionsDate != DateTime.MinValue)
                    {
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.RevisionsDate;
                    }
                    else
                    {
                        // When every date is unset, LocalDate gets DeliveredDate, which is
                        // DateTime.MinValue in that case.
                        p_Object_ChilkatEmail.LocalDate = _objNSFProperties.DeliveredDate;
                    }

                    // The Mail's received time mirrors whatever LocalDate was chosen for the
                    // Email.
                    f_objMailItems.ReceivedDateTime = p_Object_ChilkatEmail.LocalDate;
                }
                catch (Exception _objException)
                {
                    m_objLogFile.LogError(CLASS_NAME, _strModule + " [CreatedDates] :", _objException);
                }

                string _strReceived = readAttribute(p_objCurrentDoc, "Received");
                string _strTheReceivedTime = string.Empty;
                if (!string.IsNullOrEmpty(_strReceived))
                {
                    string[] _aryReceivedDateTime = null;
                    // Only the text after the last semicolon of the Received value is parsed.
                    _aryReceivedDateTime = _strReceived.Split(';');
                    string _strReceivedTimeTemp = _aryReceivedDateTime[_aryReceivedDateTime.Length - 1];

                    if (_strReceivedTimeTemp.Contains("-"))
                    {
                        // If that text contains a hyphen, the second-to-last hyphen-separated
                        // piece is kept. "x; y-z" gives " y", and "a-b-c" gives "b".
                        _aryReceivedDateTime = _strReceivedTimeTemp.Split('-');
                        _strTheReceivedTime = _aryReceivedDateTime[_aryReceivedDateTime.Length - 2];
                    }
                    else
                    {
                        // Without a hyphen, the text after the last plus sign is kept. "p+q" gives
                        // "q", and text with no plus sign is kept whole.
                        _aryReceivedDateTime = _strReceivedTimeTemp.Split('+');
                        _strTheReceivedTime = _aryReceivedDateTime[_aryReceivedDateTime.Length - 1];
                    }
                }
                else
                {
                    // An empty or null Received value is stored as it is.
                    _strTheReceivedTime = _strReceived;
                }

                _objNSFProperties.Received = _strTheReceivedTime;

                #endregion

                #region IMPORTANCE CONVERTION TO INT

                string _strPriorityValue = string.Empty;
                string _strImportanceNumericValue = "";

                // The importance source is chosen in this order: DeliveryPriority (mapped through
                // getDeliveryPriority), then Importance, then FollowUpStatus, then the default
                // "2". Each check calls readAttribute again before the value is read.
                if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "DeliveryPriority")))
                {
                    _strPriorityValue = readAttribute(p_objCurrentDoc, "DeliveryPriority");
                    // For example, DeliveryPriority "h" becomes "1" through Trim and ToUpper, and
                    // that maps to Importance 2 below.
                    _strImportanceNumericValue = getDeliveryPriority(_strPriorityValue);
                }
                else if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "Importance")))
                {
                    _strImportanceNumericValue = readAttribute(p_objCurrentDoc, "Importance");
                }
                else
                {
                    if (!string.IsNullOrEmpty(readAttribute(p_objCurrentDoc, "FollowUpStatus")))
                    {
                        _strImportanceNumericValue = readAttribute(p_objCurrentDoc, "FollowUpStatus");
                    }
                    else
                    {
                        // With none of the three attributes present, the code "2" is used, which
                        // maps to Importance 1 (Normal).
                        _strImportanceNumericValue = "2";
                    }
                }

                if (!string.IsNullOrEmpty(_strImportanceNumericValue))
                {
                    // Notes codes run from high to low, and the stored scale runs from low to
                    // high. "1" gives 2, "2" gives 1, "3" gives 0, and any other text gives 1.
                    switch (_strImportanceNumericValue)
                    {
                        case "1":
                            _objNSFProperties.Importance = 2;
                            break;
                        case "2":
                            _objNSFProperties.Importance = 1;
                            break;
                        case "3":
                            _objNSFProperties.Importance = 0;
                            break;
                        default:
                            _objNSFProperties.Importance = 1;
                            break;
                    }
                }

                //Eml Importance
                if (p_Object_ChilkatEmail.Header.Contains("X-Mailer: Chilkat Software Inc (http://www.chilkatsoft.com)\r\n"))
                {
                    // The library's default X-Mailer header is removed when the Email's header
                    // text contains it, before the priority headers are added.
                    p_Object_ChilkatEmail.RemoveHeaderField("X-Mailer");
                }

                // Importance 0, 1 and 2 become the X-Priority texts Low, Normal and High. A stored
                // value outside 0 to 2 adds no X-Priority header.
                switch (_objNSFProperties.Importance)
                {
                    case 0:
                        p_Object_ChilkatEmail.AddHeaderField("X-Priority", "Low");
                        break;
                    case 1:
                        p_Object_ChilkatEmail.AddHeaderField("X-Priority", "Normal");
                        break;
                    case 2:
                        p_Object_ChilkatEmail.AddHeaderField("X-Priority", "High");
                        break;
                }

                #endregion

                #region RETURN RECEIPT

                bool _bReturnReceipt = false;
                string _strReturnReceipt = readAttribute(p_objCurrentDoc, "ReturnReceipt");
                // Only "1" sets the return-receipt flag. "0", empty or any other text leaves it
                // false.
                switch (_strReturnReceipt)
                {
                    case "0":
                        _bReturnReceipt = false;
                        break;
                    case "1":
                        _bReturnReceipt = true;
                        break;
                }
                _objNSFProperties.ReturnReceiptStatus = _bReturnReceipt;

                #endregion

                #region MESSAGE ID -- FOR "EML" BUILDING OF CONTEXTS

                // The Notes $MessageID is added as the Message-ID header exactly as read, even
                // when empty.
                string _strMsgID_Readd = readAttribute(p_objCurrentDoc, "$MessageID");
                p_Object_ChilkatEmail.AddHeaderField("Message-ID", _strMsgID_Readd);

                #endregion

                #region DOC LINKS

                // Doc links are followed only when the filter asks for them, no EML is being
                // reused, and the document has a $Links item.
                if ((p_objFilter.bIsDocLink) && (!_bIs_EML_NeedAttachParsing))
                {
                    if (p_objCurrentDoc.HasItem("$Links"))
                    {
                        readDocLinkMails(p_objCurrentDoc, p_strAttachPath, ref p_Object_ChilkatEmail);
                    }
                }

                #endregion

                // A numeric Importance header (0, 1 or 2) is added alongside X-Priority.
                p_Object_ChilkatEmail.AddHeaderField("Importance", _objNSFProperties.Importance.ToString());

                string _strEmailFilePath = string.Empty;
                // A new file name comes from the shared m_objRandom under m_strEmlFolder, joined
                // with a backslash. In the reuse case the loaded file is overwritten instead.
                if (!_bIs_EML_NeedAttachParsing)
                    _strEmailFilePath = m_strEmlFolder + "\\" + m_objRandom.Next().ToString() + ".eml";
                else
                    _strEmailFilePath = f_objMailItems.m_strEMLFilePath;

                // If SaveEml throws, the main catch runs and m_strEMLFilePath keeps its earlier
                // value.
                p_Object_ChilkatEmail.SaveEml(_strEmailFilePath);

                f_objMailItems.m_strEMLFilePath = _strEmailFilePath;
            }
            catch (Exception _objException)
            {
                // Logs the error and the subject. The partly filled Mail is still returned below.
                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Main Method] :", _objException);
                m_objLogFile.LogDebug("Subject Name :: " + _strSubject.ToString());
            }
            finally
            {
                // A full garbage collection runs after every document, whether or not the
                // conversion succeeded.
                System.GC.Collect();
            }

            return f_objMailItems;
        }

        /// <summary>
        /// getDeliveryPriority: turns the Notes DeliveryPriority (H, N, L) into the Notes Importance code (1, 2, 3).
        /// </summary>
        /// <param name="p_strDeliveryPriority"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private String getDeliveryPriority(String p_strDeliveryPriority)
        {
            // Trim and ToUpper make " h " and "H" equal. Any value other than H or L, including an
            // empty string, gives "2". A null argument throws, and AddMailTableData calls this
            // only after checking that the attribute is non-empty.
            switch (p_strDeliveryPriority.Trim().ToUpper())
            {
                case "H":
                    return "1";
                case "L":
                    return "3";
                default:
                    return "2";
            }
        }

        #endregion

        #region readDocLinkMails()

        /// <summary>
        /// readDocLinkMails: follows the doc links of the document's Body and adds the file attachments
        /// of each linked document to the mail (through getDocLinkAttachments()).
        /// </summary>
        /// <param name="p_objCurrentDoc"></param>
        /// <param name="p_strAttachPath"></param>
        /// <param name="p_Object_ChilkatEmail"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void readDocLinkMails(Domino.NotesDocument p_objCurrentDoc, String p_strAttachPath, ref Chilkat.Email p_Object_ChilkatEmail)
        {
            String _strModule = "readDocLinkMails()";
            String _strEMLFilePath = String.Empty;

            try
            {
                // A document whose Body is missing or is not a rich-text item has no links to
                // follow.
                Domino.NotesRichTextItem _objBody = p_objCurrentDoc.GetFirstItem("Body") as Domino.NotesRichTextItem;
                if (_objBody == null) { return; }

                // The navigator walks only the doc-link elements of Body, in document order.
                Domino.NotesRichTextNavigator _objNavigator = _objBody.CreateNavigator();
                Domino.NotesRichTextDocLink _objDocLink = _objNavigator.GetFirstElement(Domino.RT_ELEM.RTELEM_TYPE_DOCLINK) as Domino.NotesRichTextDocLink;
                while (_objDocLink != null)
                {
                    // Each link is resolved by its document UNID in m_objNotesDB. A link that
                    // resolves to null is skipped.
                    Domino.NotesDocument _objLinkedDoc = m_objNotesDB.GetDocumentByUNID(_objDocLink.DocUnID);
                    if (_objLinkedDoc != null)
                    {
                        // Linked files are attached with empty folder and mailbox IDs, the linked
                        // document's NoteID and IPMClassType.Eml, so they stay on disk.
                        getDocLinkAttachments(_objLinkedDoc, p_strAttachPath, String.Empty, String.Empty, _objLinkedDoc.NoteID, SysMessagingItems.IPMClassType.Eml, ref _strEMLFilePath, ref p_Object_ChilkatEmail);
                        // The linked document's wrapper is released before the navigator moves on.
                        Marshal.ReleaseComObject(_objLinkedDoc);
                    }
                    // The loop ends when GetNextElement returns no further doc link.
                    _objDocLink = _objNavigator.GetNextElement(Domino.RT_ELEM.RTELEM_TYPE_DOCLINK) as Domino.NotesRichTextDocLink;
                }
            }
            catch (Exception _objException)
            {
                // Any failure ends the walk. Files attached from earlier links stay on the Email.
                m_objLogFile.LogError(CLASS_NAME, _strModule + " [Main Method] :", _objException);
            }
        }

        #endregion

        /// <summary>
        /// [CheckForAlternateCNValue]
        /// </summary>
        /// <param name="p_strCNVal"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private String CheckForAlternateCNValue(String p_strCNVal)
        {
            // The original value is the fallback for every path that does not produce a better
            // one.
            String _strValue = p_strCNVal;

            try
            {
                // Only values containing both "CN=" and "@" are rewritten. A null value throws
                // here, is logged by the catch, and null is returned.
                if (_strValue.Contains("CN=") && (_strValue.Contains("@")))
                {
                    string[] _aryTmpValue = _strValue.Split('@');
                    if (_aryTmpValue.Length > 1)
                    {
                        // Keeps only the text before the first "@". For example, "CN=A/O=B@D"
                        // gives "CN=A/O=B".
                        _strValue = _aryTmpValue[0];
                        // The part before the "@" is passed to
                        // m_objSetSMTPFormat.checkLDAPAddress.
                        _strValue = m_objSetSMTPFormat.checkLDAPAddress(_strValue);

                        // If checkLDAPAddress still returns text containing "CN=", the original
                        // full value is returned. Otherwise its result is returned.
                        if (_strValue.Contains("CN=")) return p_strCNVal;
                        else return _strValue;
                    }
                }
            }
            catch (Exception _objException)
            {
                // Errors are logged, and the original value is returned below.
                m_objLogFile.LogError(CLASS_NAME, "CheckForAlternateCNValue : ", _objException);
            }

            // Reached when the value lacks "CN=" or "@", or after an exception, and returns the
            // input unchanged.
            return p_strCNVal;
        }

        #endregion METHODS [ABOVE]
    }
}
