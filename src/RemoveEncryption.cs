/*
 * Strips the encryption items from encrypted mail documents in one Notes database, so the
 * documents are saved without them. removeEncryption opens the database through a session that the
 * caller must first place in _EncryptionNotesSession. It walks the ($Inbox) view, then the ($Sent)
 * view, then the user folders, and from each document that reports IsEncrypted it removes $Seal,
 * $SealData, SecretEncryptionKeys and Encrypt before saving it. The public fields hold the current
 * view and document while a walk runs, and each COM object is released as soon as the walk moves
 * past it. On success the database and session fields are cleared, so the session must be set
 * again before another call.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Domino;
using log4net;

namespace TORTEZA.NSFReader
{
    class RemoveEncryption
    {
        /// <summary>
        /// Holds the database opened from nsfPath during a call; it is released and set to null
        /// when the call finishes without an exception.
        /// </summary>
        public NotesDatabase _EncryptionDatabase;
        /// <summary>
        /// The caller must assign this before calling removeEncryption, because the constructor
        /// leaves it unset and a successful call clears it.
        /// </summary>
        public NotesSession _EncryptionNotesSession;
        public NotesView _EInboxView;
        public NotesView _ESentView;
        public NotesDocument _EDocInbox;
        public NotesDocument _EDocSent;
        public NotesDocument _EFolderDoc;

        /// <summary>
        /// Shared by all instances; these log entries are the only sign that a call failed, since
        /// removeEncryption returns nothing.
        /// </summary>
        public static ILog m_objLogFile = log4net.LogManager.GetLogger("RemoveEncryption class");

        public RemoveEncryption()
        {
            _EncryptionDatabase = null;

            _EInboxView = null;

            _ESentView = null;

            _EDocInbox = null;

            _EDocSent = null;

            _EFolderDoc = null;
        }
        /// <summary>
        /// Processes the inbox, then sent items, then the remaining folders, in that order. Any
        /// exception stops the rest of the walk and is logged together with the file name.
        /// </summary>
        public void removeEncryption(string nsfPath, string nsfPassword)
        {
            NotesDocument _EDocTemp = null;
            try
            {
                // Without a session, the method logs an error and returns before it opens
                // anything.
                if (_EncryptionNotesSession == null)
                {
                    m_objLogFile.Error("The Server object is null for the RemoveEncryption copy in the Application path. File Name : " + nsfPath);
                    return;
                }

                // Opens the database at nsfPath without creating it if it is missing (the third
                // argument is false).
                _EncryptionDatabase = _EncryptionNotesSession.GetDatabase("", nsfPath, false);

                if (_EncryptionDatabase == null)
                {
                    m_objLogFile.Error("The Server Database object is null for the RemoveEncryption copy in the Application path. File Name : " + nsfPath);
                    return;
                }

                _EInboxView = _EncryptionDatabase.GetView("($Inbox)");

                if (_EInboxView != null)
                {
                    _EDocInbox = _EInboxView.GetFirstDocument();

                    while (_EDocInbox != null)
                    {
                        // Only documents that report encryption are changed; all four items are
                        // removed before one save, and the first Save argument forces the write.
                        if (_EDocInbox.IsEncrypted)
                        {
                            _EDocInbox.RemoveItem("$Seal");
                            _EDocInbox.RemoveItem("$SealData");
                            _EDocInbox.RemoveItem("SecretEncryptionKeys");
                            _EDocInbox.RemoveItem("Encrypt");

                            _EDocInbox.Save(true, false, false);
                        }

                        // The next document must be fetched while the current one is still live,
                        // because GetNextDocument uses it as the starting point; the current one
                        // is released only after that.
                        _EDocTemp = _EDocInbox;
                        _EDocInbox = _EInboxView.GetNextDocument(_EDocInbox);

                        try
                        {
                            // Release failures are ignored, so one bad handle does not stop the
                            // walk.
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(_EDocTemp);
                        }
                        catch (Exception) { }
                    }
                }

                _ESentView = _EncryptionDatabase.GetView("($Sent)");

                if (_ESentView != null)
                {
                    _EDocSent = _ESentView.GetFirstDocument();

                    while (_EDocSent != null)
                    {
                        if (_EDocSent.IsEncrypted)
                        {
                            _EDocSent.RemoveItem("$Seal");
                            _EDocSent.RemoveItem("$SealData");
                            _EDocSent.RemoveItem("SecretEncryptionKeys");
                            _EDocSent.RemoveItem("Encrypt");

                            _EDocSent.Save(true, false, false);
                        }

                        _EDocTemp = _EDocSent;
                        _EDocSent = _ESentView.GetNextDocument(_EDocSent);

                        try
                        {
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(_EDocTemp);
                        }
                        catch (Exception) { }
                    }
                }

                // Views lists every view and folder; if the result is not an object array the cast
                // gives null and the folder pass is skipped.
                object[] Folders = _EncryptionDatabase.Views as object[];

                if (Folders != null && Folders.Length > 0)
                {
                    foreach (object fold in Folders)
                    {
                        NotesView tempView = fold as NotesView;

                        if (tempView != null)
                        {
                            if (tempView.IsFolder)
                            {
                                // Skips names that contain "$" or start with "(", which leaves out
                                // system views such as ($Inbox) and ($Sent) handled above; for
                                // example "Projects" is processed and "(Rules)" is not.
                                if (!tempView.Name.Contains("$") && !tempView.Name.StartsWith("("))
                                {
                                    _EFolderDoc = tempView.GetFirstDocument();

                                    while (_EFolderDoc != null)
                                    {
                                        if (_EFolderDoc.IsEncrypted)
                                        {
                                            _EFolderDoc.RemoveItem("$Seal");
                                            _EFolderDoc.RemoveItem("$SealData");
                                            _EFolderDoc.RemoveItem("SecretEncryptionKeys");
                                            _EFolderDoc.RemoveItem("Encrypt");

                                            _EFolderDoc.Save(true, false, false);
                                        }

                                        NotesDocument tempFoldDoc = _EFolderDoc;

                                        _EFolderDoc = tempView.GetNextDocument(_EFolderDoc);

                                        try
                                        {
                                            System.Runtime.InteropServices.Marshal.ReleaseComObject(tempFoldDoc);
                                        }
                                        catch (Exception) { }

                                        if (_EFolderDoc == null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            try
                            {
                                // Every view in the list is released, whether or not it was a
                                // processed folder.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(tempView);
                            }
                            catch (Exception) { }
                        }
                    }
                }

                if (_EDocInbox != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_EDocInbox);
                }

                if (_EDocSent != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_EDocSent);
                }

                if (_EFolderDoc != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_EFolderDoc);
                }

                _EDocSent = null;
                _EDocInbox = null;
                _EFolderDoc = null;

                // The two named views are released only after all folders are done.
                if (_EInboxView != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_EInboxView);
                }

                if (_ESentView != null)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_ESentView);
                }

                _ESentView = null;
                _EInboxView = null;

                try
                {
                    if (_EncryptionDatabase != null)
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(_EncryptionDatabase);
                }
                catch (Exception)
                {
                }

                _EncryptionDatabase = null;
                // Because the session is cleared here, a second call on the same instance logs the
                // null-session error unless the caller assigns a session again.
                _EncryptionNotesSession = null;
            }
            catch (Exception ex)
            {
                // On an exception the fields keep whatever they held, including the session and
                // database.
                m_objLogFile.Error(" NSF Name :: " + nsfPath);
                m_objLogFile.Error("RemoveEncryption class -> removeEncryption()  :" + ex.Message);
                m_objLogFile.Error(" Stack Strace : " + ex.StackTrace);
            }
            finally
            {
                // Runs a garbage collection after every call, whether it succeeded, failed or
                // returned early.
                GC.Collect();
            }
        }
    }
}
