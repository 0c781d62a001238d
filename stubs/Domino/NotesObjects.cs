// Stand-in for Lotus Notes / Domino COM objects: the managed classes behind NotesSession, NotesDatabase,
// NotesView, NotesDocument, NotesItem, NotesEmbeddedObject, NotesStream, NotesDateTime, NotesDbDirectory,
// NotesDXLExporter and the collections. A plain stand-in that lets the project's code run: the database is a DXL
// file (conventions at the top of DxlDatabase.cs). Settings: DOMINO_DATA_DIR (data directory), DOMINO_USER
// (user name), DOMINO_ID_PASSWORD (the ID file's password).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace Domino
{
    public class NotesSessionClass : NotesSession
    {
        /// <summary>A Notes 9.0.1 client build number.</summary>
        private const int BuildVersion = 470;

        /// <summary>
        /// Only stored in this stub and never read, so MIME items stay MIME whatever its value;
        /// Notes converts them to rich text while it is true.
        /// </summary>
        public bool ConvertMime { get; set; }

        /// <summary>
        /// Always 470 in this stub, unlike Notes, which reports the build of the software actually
        /// running.
        /// </summary>
        public int NotesBuildVersion { get { return BuildVersion; } }

        public string UserName
        {
            get
            {
                // The name comes from DOMINO_USER or the operating-system user in this stub, not
                // from the Notes ID as in Notes.
                string user = Environment.GetEnvironmentVariable("DOMINO_USER");
                return string.IsNullOrEmpty(user) ? Environment.UserName : user;
            }
        }

        public void Initialize(string pPassword = "")
        {
            // The password is checked only when both DOMINO_ID_PASSWORD and the argument are
            // non-empty; otherwise anything is accepted. No ID file is opened, unlike in Notes.
            string expected = Environment.GetEnvironmentVariable("DOMINO_ID_PASSWORD");
            if (!string.IsNullOrEmpty(expected) && !string.IsNullOrEmpty(pPassword) && pPassword != expected)
                throw new COMException("Wrong Password", unchecked((int)0x80040FA0));
        }

        public NotesDateTime CreateDateTime(string pDate)
        {
            return new NotesDateTimeClass(pDate);
        }

        /// <summary>
        /// Both pServer and bCreateonfail are ignored, so a missing file gives an unopened database
        /// and is never created, unlike Notes, which creates it when createonfail is true.
        /// </summary>
        public NotesDatabase GetDatabase(string pServer, string pFile, bool bCreateonfail = true)
        {
            return new NotesDatabaseClass(DxlDatabase.ResolvePath(pFile));
        }

        public NotesDbDirectory GetDbDirectory(string pServer)
        {
            return new NotesDbDirectoryClass();
        }

        /// <summary>
        /// Empty in this stub, whereas Notes marks the document as processed by the running agent.
        /// </summary>
        public void UpdateProcessedDoc(NotesDocument pIDoc)
        {
        }

        public NotesStream CreateStream()
        {
            return new NotesStreamClass();
        }

        public NotesDXLExporter CreateDXLExporter()
        {
            return new NotesDXLExporterClass();
        }
    }

    /// <summary>Every server's databases live in the one data directory, so the server name changes nothing.</summary>
    internal sealed class NotesDbDirectoryClass : NotesDbDirectory
    {
        public NotesDatabase CreateDatabase(string pDbfile, bool bOpen)
        {
            string path = DxlDatabase.ResolvePath(pDbfile);
            DxlDatabase.Create(path);
            return new NotesDatabaseClass(path);
        }
    }

    internal sealed class NotesDatabaseClass : NotesDatabase
    {
        private readonly string m_path;
        private DxlDatabase m_db;

        internal NotesDatabaseClass(string path)
        {
            m_path = path;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                m_db = DxlDatabase.Load(path);
        }

        internal DxlDatabase Store
        {
            get
            {
                if (m_db == null)
                    throw new COMException("Database " + m_path + " has not been opened yet", unchecked((int)0x80040FA0));
                m_db.Refresh();
                return m_db;
            }
        }

        public bool IsOpen { get { return m_db != null; } }

        public bool Open()
        {
            if (m_db == null)
            {
                if (string.IsNullOrEmpty(m_path) || !File.Exists(m_path))
                    throw new COMException("File does not exist: " + m_path, unchecked((int)0x80040FA0));
                m_db = DxlDatabase.Load(m_path);
            }
            return true;
        }

        public string Title
        {
            get { return Store.Attr("title") ?? ""; }
            set
            {
                DxlDatabase db = Store;
                db.Root.SetAttributeValue("title", value ?? "");
                db.Write();
            }
        }

        public string FilePath { get { return m_path; } }

        public string FileName { get { return Path.GetFileName(m_path); } }

        public string ReplicaID { get { return Store.ReplicaID; } }

        public string DesignTemplateName { get { return Store.Attr("fromtemplate") ?? ""; } }

        public object Views
        {
            get
            {
                DxlDatabase db = Store;
                return db.ViewDefinitions().Select(v => (object)new NotesViewClass(this, v)).ToArray();
            }
        }

        public NotesView GetView(string pName)
        {
            ViewDef def = Store.ViewDefinitions().FirstOrDefault(v => string.Equals(v.Name, pName, StringComparison.OrdinalIgnoreCase));
            return def == null ? null : new NotesViewClass(this, def);
        }

        public NotesDocument GetDocumentByID(string pNoteid)
        {
            uint id;
            XElement e = uint.TryParse(pNoteid, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out id) ? Store.FindDocument(id) : null;
            if (e == null)
                throw new COMException("Invalid or nonexistent document", unchecked((int)0x80040FA0));
            return new NotesDocumentClass(this, e, id, null);
        }

        public NotesDocument GetDocumentByUNID(string pUnid)
        {
            DxlDatabase store = Store;
            XElement e = store.DocumentElements().FirstOrDefault(d => string.Equals(store.UnidOf(d), pUnid, StringComparison.OrdinalIgnoreCase));
            if (e == null)
                throw new COMException("Invalid universal id", unchecked((int)0x80040FFB));
            return new NotesDocumentClass(this, e, store.NoteIdOf(e), null);
        }

        /// <summary>A small honest subset of @formulas: Form = "X" (| Form = "Y" ...) selects by form, else every document.</summary>
        public NotesDocumentCollection Search(string pFormula, NotesDateTime pDatetime, int lMaxdocs)
        {
            DxlDatabase db = Store;
            var forms = new List<string>();
            if (!string.IsNullOrEmpty(pFormula))
                foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(
                    pFormula, "Form\\s*=\\s*\"([^\"]*)\"", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    forms.Add(m.Groups[1].Value);
            NotesDateTimeClass since = pDatetime as NotesDateTimeClass;
            var docs = new List<NotesDocument>();
            foreach (XElement e in db.DocumentElements().ToList())
            {
                if (forms.Count > 0 && !forms.Contains(DxlDatabase.FormOf(e), StringComparer.OrdinalIgnoreCase))
                    continue;
                var doc = new NotesDocumentClass(this, e, db.NoteIdOf(e), null);
                if (since != null && since.Value.HasValue && (DateTime)doc.LastModified < since.Value.Value)
                    continue;
                docs.Add(doc);
                if (lMaxdocs > 0 && docs.Count >= lMaxdocs)
                    break;
            }
            return new NotesDocumentCollectionClass(docs);
        }

        public void Remove()
        {
            if (!string.IsNullOrEmpty(m_path) && File.Exists(m_path))
                File.Delete(m_path);
            m_db = null;
        }
    }

    internal sealed class NotesViewClass : NotesView
    {
        private readonly NotesDatabaseClass m_db;
        private readonly ViewDef m_def;
        private readonly List<uint> m_ids;

        internal NotesViewClass(NotesDatabaseClass db, ViewDef def)
        {
            m_db = db;
            m_def = def;
            m_ids = db.Store.Members(def);
        }

        public string Name { get { return m_def.Name; } }

        public bool IsFolder { get { return m_def.IsFolder; } }

        /// <summary>
        /// This collection carries only the count of ids taken when the view object was built; no
        /// entries can be read from it, unlike in Notes.
        /// </summary>
        public NotesViewEntryCollection AllEntries { get { return new NotesViewEntryCollectionClass(m_ids.Count); } }

        public NotesDocument GetFirstDocument()
        {
            return FirstExisting(0);
        }

        public NotesDocument GetNextDocument(NotesDocument pIDoc)
        {
            NotesDocumentClass doc = pIDoc as NotesDocumentClass;
            if (doc == null)
                return null;
            int pos = m_ids.IndexOf(doc.Id);
            return pos < 0 ? null : FirstExisting(pos + 1);
        }

        private NotesDocument FirstExisting(int start)
        {
            DxlDatabase store = m_db.Store;
            for (int i = start; i < m_ids.Count; i++)
            {
                XElement e = store.FindDocument(m_ids[i]);
                if (e != null)
                    return new NotesDocumentClass(m_db, e, m_ids[i], this);
            }
            return null;
        }
    }

    internal sealed class NotesViewEntryCollectionClass : NotesViewEntryCollection
    {
        private readonly int m_count;

        internal NotesViewEntryCollectionClass(int count)
        {
            m_count = count;
        }

        public int Count { get { return m_count; } }
    }

    internal sealed class NotesDocumentCollectionClass : NotesDocumentCollection
    {
        private readonly List<NotesDocument> m_docs;

        internal NotesDocumentCollectionClass(List<NotesDocument> docs)
        {
            m_docs = docs;
        }

        public int Count { get { return m_docs.Count; } }

        /// <summary>1-based, as in Notes; null when there is no document at that position.</summary>
        public NotesDocument GetNthDocument(int lIndex)
        {
            return lIndex >= 1 && lIndex <= m_docs.Count ? m_docs[lIndex - 1] : null;
        }
    }

    internal sealed class NotesDateTimeClass : NotesDateTime
    {
        internal readonly DateTime? Value;

        internal NotesDateTimeClass(string text)
        {
            DateTime d;
            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                Value = d;
        }
    }

    /// <summary>A document: a private copy of its &lt;document&gt; element; Save writes it back into the file.</summary>
    internal sealed class NotesDocumentClass : NotesDocument
    {
        private static readonly XNamespace Ns = DxlDatabase.Ns;
        private readonly NotesDatabaseClass m_db;
        private readonly XElement m_doc;
        private readonly uint m_id;
        private readonly NotesView m_view;

        internal NotesDocumentClass(NotesDatabaseClass db, XElement saved, uint id, NotesView view)
        {
            m_db = db;
            m_doc = new XElement(saved);
            m_id = id;
            m_view = view;
        }

        internal uint Id { get { return m_id; } }

        public string NoteID { get { return m_id.ToString("X"); } }

        public string UniversalID
        {
            get
            {
                XElement info = m_doc.Element(Ns + "noteinfo");
                XAttribute a = info == null ? null : info.Attribute("unid");
                return a != null && a.Value.Length > 0 ? a.Value.ToUpperInvariant()
                    : DxlDatabase.HashHex(m_db.ReplicaID + ":" + NoteID);
            }
            set { Info().SetAttributeValue("unid", value); }
        }

        private XElement Info()
        {
            XElement info = m_doc.Element(Ns + "noteinfo");
            if (info == null)
            {
                info = new XElement(Ns + "noteinfo");
                m_doc.AddFirst(info);
            }
            return info;
        }

        private DateTime NoteInfoDate(string name)
        {
            XElement info = m_doc.Element(Ns + "noteinfo");
            XElement dt = info == null ? null : info.Element(Ns + name);
            XElement value = dt == null ? null : dt.Element(Ns + "datetime");
            if (value != null)
                return DxlValues.ParseDateTime(value.Value);
            return File.Exists(m_db.FilePath) ? File.GetLastWriteTime(m_db.FilePath) : DateTime.Now;
        }

        public dynamic Created { get { return NoteInfoDate("created"); } }

        public dynamic LastModified { get { return NoteInfoDate("modified"); } }

        /// <summary>
        /// Returns the modified date in this stub, not a separate last-accessed time as Notes
        /// keeps.
        /// </summary>
        public object LastAccessed { get { return NoteInfoDate("modified"); } }

        /// <summary>
        /// Always false in this stub, whereas Notes reports true for deletion stubs.
        /// </summary>
        public bool IsDeleted { get { return false; } }

        public bool IsEncrypted
        {
            get
            {
                XElement encrypt = DxlDatabase.FindItem(m_doc, "Encrypt");
                return (encrypt != null && DxlValues.Text(encrypt) == "1") || DxlDatabase.FindItem(m_doc, "$Seal") != null;
            }
        }

        /// <summary>
        /// This is the UTF-8 byte count of the document's XML, not the stored note size that Notes
        /// reports.
        /// </summary>
        public int Size { get { return Encoding.UTF8.GetByteCount(m_doc.ToString(SaveOptions.DisableFormatting)); } }

        public NotesDatabase ParentDatabase { get { return m_db; } }

        public NotesView ParentView { get { return m_view; } }

        public object Items
        {
            get
            {
                var items = new List<object>();
                if (DxlDatabase.FindItem(m_doc, "Form") == null && m_doc.Attribute("form") != null)
                    items.Add(NotesItemClass.Create("Form", new XElement(Ns + "item", new XAttribute("name", "Form"),
                        new XElement(Ns + "text", m_doc.Attribute("form").Value))));
                foreach (XElement item in m_doc.Elements(Ns + "item"))
                    items.Add(NotesItemClass.Create((string)item.Attribute("name"), item));
                return items.ToArray();
            }
        }

        private XElement ItemElement(string name)
        {
            XElement item = DxlDatabase.FindItem(m_doc, name);
            if (item == null && string.Equals(name, "Form", StringComparison.OrdinalIgnoreCase) && m_doc.Attribute("form") != null)
                item = new XElement(Ns + "item", new XAttribute("name", "Form"), new XElement(Ns + "text", m_doc.Attribute("form").Value));
            return item;
        }

        public bool HasItem(string pName)
        {
            return ItemElement(pName) != null;
        }

        public NotesItem GetFirstItem(string pName)
        {
            XElement item = ItemElement(pName);
            return item == null ? null : NotesItemClass.Create((string)item.Attribute("name"), item);
        }

        public dynamic GetItemValue(string pName)
        {
            XElement item = ItemElement(pName);
            return item == null ? new object[] { "" } : DxlValues.Read(item);
        }

        public void RemoveItem(string pName)
        {
            foreach (XElement item in m_doc.Elements(Ns + "item").ToList())
                if (string.Equals((string)item.Attribute("name"), pName, StringComparison.OrdinalIgnoreCase))
                    item.Remove();
        }

        public NotesEmbeddedObject GetAttachment(string pFilename)
        {
            XElement file = m_doc.Descendants(Ns + "file").FirstOrDefault(f => string.Equals((string)f.Attribute("name"), pFilename, StringComparison.OrdinalIgnoreCase));
            return file == null ? null : new NotesEmbeddedObjectClass(file);
        }

        public NotesMIMEEntity GetMIMEEntity(string pName = "Body")
        {
            XElement item = DxlDatabase.FindItem(m_doc, pName);
            return item == null ? null : NotesItemClass.MimeOf(item);
        }

        public NotesMIMEEntity CreateMIMEEntity(string pName = "Body")
        {
            RemoveItem(pName);
            var mime = new XElement(Ns + "mime", new XCData(""));
            m_doc.Add(new XElement(Ns + "item", new XAttribute("name", pName), mime));
            return NotesMIMEEntityClass.CreateRoot(text => mime.ReplaceNodes(new XCData(text)));
        }

        /// <summary>
        /// All three flags are ignored in this stub: there is no conflict check and no response or
        /// read marking, and the result is always true.
        /// </summary>
        public bool Save(bool bForce, bool bMakeresponse, bool bMarkread = false)
        {
            DxlDatabase store = m_db.Store;
            XElement saved = store.FindDocument(m_id);
            store.MaterializeAll();
            if (saved != null)
                saved.ReplaceWith(Stamp(new XElement(m_doc), store, m_id));
            else
                store.Root.Add(Stamp(new XElement(m_doc), store, m_id));
            store.Write();
            return true;
        }

        private static XElement Stamp(XElement doc, DxlDatabase store, uint id)
        {
            XElement info = doc.Element(Ns + "noteinfo");
            if (info == null)
            {
                info = new XElement(Ns + "noteinfo");
                doc.AddFirst(info);
            }
            info.SetAttributeValue("noteid", id.ToString("x"));
            if (info.Attribute("unid") == null)
                info.SetAttributeValue("unid", DxlDatabase.HashHex(store.ReplicaID + ":" + id.ToString("X")));
            return doc;
        }

        /// <summary>
        /// Deletes outright, the same as RemovePermanently, leaving no deletion stub or
        /// soft-deleted copy as Notes can.
        /// </summary>
        public bool Remove(bool bForce)
        {
            return RemovePermanently(bForce);
        }

        public bool RemovePermanently(bool bForce)
        {
            DxlDatabase store = m_db.Store;
            store.MaterializeAll();
            XElement saved = store.FindDocument(m_id);
            if (saved != null)
            {
                saved.Remove();
                store.Write();
            }
            return true;
        }

        /// <summary>Copies the document into another database under a new note id and unid, and saves it there.</summary>
        public NotesDocument CopyToDatabase(NotesDatabase pIDb)
        {
            NotesDatabaseClass target = (NotesDatabaseClass)pIDb;
            DxlDatabase store = target.Store;
            store.MaterializeAll();
            uint id = store.NextNoteId();
            var copy = new XElement(m_doc);
            XElement info = copy.Element(Ns + "noteinfo");
            if (info != null)
            {
                info.SetAttributeValue("noteid", null);
                info.SetAttributeValue("unid", null);
            }
            store.Root.Add(Stamp(copy, store, id));
            store.Write();
            return new NotesDocumentClass(target, copy, id, null);
        }

        /// <summary>The document's DXL as NotesDXLExporter gives it: one &lt;document&gt; in the dxl namespace.</summary>
        internal string ToDxl()
        {
            var copy = new XElement(m_doc);
            XElement info = copy.Element(Ns + "noteinfo");
            if (info == null)
            {
                info = new XElement(Ns + "noteinfo");
                copy.AddFirst(info);
            }
            info.SetAttributeValue("noteid", NoteID.ToLowerInvariant());
            info.SetAttributeValue("unid", UniversalID);
            copy.SetAttributeValue("replicaid", m_db.ReplicaID);
            return "<?xml version='1.0' encoding='utf-8'?>\n" + copy.ToString(SaveOptions.DisableFormatting) + "\n";
        }
    }

    internal class NotesItemClass : NotesItem
    {
        private readonly string m_name;
        protected readonly XElement m_item;

        protected NotesItemClass(string name, XElement item)
        {
            m_name = name;
            m_item = item;
        }

        /// <summary>A NotesRichTextItem for a &lt;richtext&gt; item, as Notes hands out, else a NotesItem.</summary>
        internal static NotesItemClass Create(string name, XElement item)
        {
            return DxlValues.TypeOf(item) == IT_TYPE.RICHTEXT ? new NotesRichTextItemClass(name, item) : new NotesItemClass(name, item);
        }

        public string Name { get { return m_name; } }

        public IT_TYPE type { get { return DxlValues.TypeOf(m_item); } }

        public object Values { get { return DxlValues.Read(m_item); } }

        public string Text { get { return DxlValues.Text(m_item); } }

        public NotesMIMEEntity GetMIMEEntity()
        {
            return MimeOf(m_item);
        }

        internal static NotesMIMEEntity MimeOf(XElement item)
        {
            XElement mime = item.Element(DxlDatabase.Ns + "mime");
            return mime == null ? null : NotesMIMEEntityClass.Parse(mime.Value);
        }
    }

    internal sealed class NotesRichTextItemClass : NotesItemClass, NotesRichTextItem
    {
        internal NotesRichTextItemClass(string name, XElement item)
            : base(name, item)
        {
        }

        public NotesRichTextNavigator CreateNavigator()
        {
            return new NotesRichTextNavigatorClass(m_item);
        }
    }

    /// <summary>Walks the doc links (&lt;doclink document='unid'/&gt;) of a rich text item; no other element types.</summary>
    internal sealed class NotesRichTextNavigatorClass : NotesRichTextNavigator
    {
        private readonly List<XElement> m_links;
        private int m_position = -1;

        internal NotesRichTextNavigatorClass(XElement item)
        {
            m_links = item.Descendants(DxlDatabase.Ns + "doclink").ToList();
        }

        public bool FindFirstElement(RT_ELEM lType)
        {
            return GetFirstElement(lType) != null;
        }

        public object GetFirstElement(RT_ELEM lType)
        {
            m_position = -1;
            return GetNextElement(lType);
        }

        public object GetNextElement(RT_ELEM lType = (RT_ELEM)65535, int lOccurrence = 0)
        {
            if (lType != RT_ELEM.RTELEM_TYPE_DOCLINK && lType != (RT_ELEM)65535)
                return null;
            m_position += Math.Max(1, lOccurrence);
            return m_position < m_links.Count ? new NotesRichTextDocLinkClass((string)m_links[m_position].Attribute("document")) : null;
        }
    }

    internal sealed class NotesRichTextDocLinkClass : NotesRichTextDocLink
    {
        private readonly string m_unid;

        internal NotesRichTextDocLinkClass(string unid)
        {
            m_unid = unid ?? "";
        }

        public string DocUnID { get { return m_unid; } }
    }

    internal sealed class NotesEmbeddedObjectClass : NotesEmbeddedObject
    {
        private readonly XElement m_file;

        internal NotesEmbeddedObjectClass(XElement file)
        {
            m_file = file;
        }

        public string Name { get { return (string)m_file.Attribute("name"); } }

        public void ExtractFile(string pPath)
        {
            XElement data = m_file.Element(DxlDatabase.Ns + "filedata");
            File.WriteAllBytes(pPath, data == null ? new byte[0] : Convert.FromBase64String(data.Value));
        }
    }

    internal sealed class NotesStreamClass : NotesStream
    {
        private readonly StringBuilder m_text = new StringBuilder();

        internal string Content { get { return m_text.ToString(); } }

        /// <summary>
        /// lEOL is ignored, so no line terminator is ever appended, unlike Notes.
        /// </summary>
        public int WriteText(string pText, EOL_TYPE lEOL = EOL_TYPE.EOL_NONE)
        {
            m_text.Append(pText);
            return Encoding.UTF8.GetByteCount(pText);
        }

        public void Close()
        {
        }
    }

    internal sealed class NotesDXLExporterClass : NotesDXLExporter
    {
        /// <summary>
        /// Both exporter settings are stored but never read by Export, so no DOCTYPE is written
        /// even when OutputDOCTYPE is true, as it would be in Notes.
        /// </summary>
        public bool ConvertNotesbitmapsToGIF { get; set; }

        public bool OutputDOCTYPE { get; set; }

        public string Export(object pInput)
        {
            NotesDocumentClass doc = pInput as NotesDocumentClass;
            if (doc == null)
                throw new COMException("The stand-in exports documents only", unchecked((int)0x80040FA0));
            return doc.ToDxl();
        }
    }
}
