// Stand-in for Lotus Notes / Domino COM objects: reads and writes a Notes database kept as a file in Domino's
// XML form (DXL). A plain stand-in that lets the project's code run, not a rebuild of Notes.
//
// CONVENTIONS (the C API stand-in, stubs/nnotes/nnotes.c, reads the same file the same way):
//  * Root: <database xmlns='http://www.lotus.com/dxl' title='...' replicaid='85257A0B0051C2E4'
//    fromtemplate='StdR85Mail'>. Title, ReplicaID and DesignTemplateName (= fromtemplate) come from it,
//    FilePath/FileName from the file. Without replicaid, a deterministic 16-hex id is made from the file name.
//  * Design elements: <folder name='Projects\Alpha'/> (IsFolder true) and
//    <view name='($Meetings)' selection='Appointment;Notice'/> (IsFolder false).
//    Stand-in additions (not in real DXL):
//      - a view shows the documents whose Form is in its `selection` list (';'-separated; '*' = every document);
//      - a folder shows the documents whose `folders` attribute names it:
//        <document form='Memo' folders='($Inbox);Projects\Alpha'>;
//      - a folder named by a document but not declared exists implicitly (IsFolder true);
//      - unread='true' on <document> marks it unread (the C API's unread table).
//    Documents appear in views and folders in file order. Database.Views lists the declared views and folders
//    in file order, then the implicit folders in order of first mention.
//  * <document form='Memo'> with optional <noteinfo noteid='8f6' unid='...'><created><datetime>
//    20240105T103000,00+01</datetime></created><modified><datetime>...</datetime></modified></noteinfo>.
//    A document without noteid gets note id 0x8F6 + 4 * (its zero-based index among the file's documents);
//    without unid, a deterministic 32-hex unid (MD5 of replica id and note id). NoteID is upper-case hex without
//    leading zeros. Without created/modified, both are the file's last-write time. The `form` attribute is the
//    Form item when the document has no Form item.
//  * Items <item name='X'> hold one of: <text>, <textlist><text/>..</textlist>, <number>, <numberlist>,
//    <datetime> (yyyyMMddTHHmmss,ff with optional zone +hh / +hhmm / Z, or date only yyyyMMdd, or time only
//    Thhmmss,ff), <datetimelist>, <richtext> (text of its <par> paragraphs joined by newlines, <break/> a newline;
//    type RICHTEXT; its <doclink document='unid'/> elements are what NotesRichTextNavigator walks),
//    <object><file name='a.txt'><filedata>base64</filedata></file></object> (attachment, type ATTACHMENT,
//    value = the file name), and the stand-in addition <mime><![CDATA[RFC 822 text]]></mime> (a MIME body, type
//    MIME_PART; GetMIMEEntity walks it part by part, GetItemValue gives its plain-text body). GetItemValue returns
//    object[]: strings, doubles, DateTime in local time; {""} for a missing item. Item names match case-insensitively.
//  * Saving a document (Save, CopyToDatabase, RemovePermanently, a Title change) rewrites the whole file; each
//    document is then written with explicit noteinfo noteid and unid so that ids stay stable.
//  * Paths: a relative database path, with or without a server name, resolves against one data directory:
//    environment variable DOMINO_DATA_DIR (default: the current directory). A rooted path is used as it is.
//    No separator translation ('\' stays part of a file name on Linux).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Domino
{
    internal sealed class DxlDatabase
    {
        internal static readonly XNamespace Ns = "http://www.lotus.com/dxl";
        internal const uint FirstNoteId = 0x8F6;

        internal readonly string Path;
        internal XDocument Xml;
        private DateTime m_loadedWriteTime;

        private DxlDatabase(string path)
        {
            Path = path;
        }

        /// <summary>A relative path (on any server) resolves against DOMINO_DATA_DIR, else the current directory.</summary>
        internal static string ResolvePath(string file)
        {
            if (string.IsNullOrEmpty(file))
                return file;
            if (System.IO.Path.IsPathRooted(file))
                return file;
            string dataDir = Environment.GetEnvironmentVariable("DOMINO_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Directory.GetCurrentDirectory();
            return System.IO.Path.Combine(dataDir, file);
        }

        internal static DxlDatabase Load(string path)
        {
            var db = new DxlDatabase(path);
            db.Reload();
            return db;
        }

        internal static DxlDatabase Create(string path)
        {
            if (File.Exists(path))
                throw new COMException("Database " + path + " already exists", unchecked((int)0x80040FA0));
            string dir = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                throw new COMException("File cannot be created: " + path, unchecked((int)0x80040FA0));
            var db = new DxlDatabase(path);
            db.Xml = new XDocument(new XElement(Ns + "database",
                new XAttribute("title", ""),
                new XAttribute("replicaid", NewHex(16))));
            db.Write();
            return db;
        }

        private void Reload()
        {
            // Through a stream: XDocument.Load(string) reads the path as a URI, which turns '\' into '/'.
            using (var stream = File.OpenRead(Path))
                Xml = XDocument.Load(stream, LoadOptions.PreserveWhitespace);
            m_loadedWriteTime = File.GetLastWriteTimeUtc(Path);
        }

        /// <summary>Picks up changes another object (or program) wrote to the file since it was read.</summary>
        internal void Refresh()
        {
            if (File.Exists(Path) && File.GetLastWriteTimeUtc(Path) != m_loadedWriteTime)
                Reload();
        }

        internal void Write()
        {
            MaterializeAll();
            var settings = new System.Xml.XmlWriterSettings { Encoding = new UTF8Encoding(false) };
            using (var stream = File.Create(Path))
            using (var writer = System.Xml.XmlWriter.Create(stream, settings))
                Xml.Save(writer);
            m_loadedWriteTime = File.GetLastWriteTimeUtc(Path);
        }

        internal XElement Root { get { return Xml.Root; } }

        internal string Attr(string name)
        {
            XAttribute a = Root.Attribute(name);
            return a == null ? null : a.Value;
        }

        internal string ReplicaID
        {
            get
            {
                string id = Attr("replicaid");
                if (!string.IsNullOrEmpty(id))
                    return id.ToUpperInvariant();
                return HashHex(System.IO.Path.GetFileName(Path)).Substring(0, 16);
            }
        }

        internal IEnumerable<XElement> DocumentElements()
        {
            return Root.Elements(Ns + "document");
        }

        /// <summary>The note id of a document element: its noteinfo noteid, else 0x8F6 + 4 * index.</summary>
        internal uint NoteIdOf(XElement doc)
        {
            XElement info = doc.Element(Ns + "noteinfo");
            XAttribute a = info == null ? null : info.Attribute("noteid");
            if (a != null && !string.IsNullOrEmpty(a.Value))
                return Convert.ToUInt32(a.Value, 16);
            int index = 0;
            foreach (XElement d in DocumentElements())
            {
                if (d == doc)
                    break;
                index++;
            }
            return FirstNoteId + 4 * (uint)index;
        }

        internal string UnidOf(XElement doc)
        {
            XElement info = doc.Element(Ns + "noteinfo");
            XAttribute a = info == null ? null : info.Attribute("unid");
            if (a != null && !string.IsNullOrEmpty(a.Value))
                return a.Value.ToUpperInvariant();
            return HashHex(ReplicaID + ":" + NoteIdOf(doc).ToString("X"));
        }

        /// <summary>Writes every document's implicit note id and unid into its noteinfo (before documents are added or removed).</summary>
        internal void MaterializeAll()
        {
            foreach (XElement doc in DocumentElements().ToList())
                Materialize(doc);
        }

        internal void Materialize(XElement doc)
        {
            uint id = NoteIdOf(doc);
            string unid = UnidOf(doc);
            XElement info = doc.Element(Ns + "noteinfo");
            if (info == null)
            {
                info = new XElement(Ns + "noteinfo");
                doc.AddFirst(info);
            }
            info.SetAttributeValue("noteid", id.ToString("x"));
            info.SetAttributeValue("unid", unid);
        }

        internal XElement FindDocument(uint noteId)
        {
            foreach (XElement d in DocumentElements())
                if (NoteIdOf(d) == noteId)
                    return d;
            return null;
        }

        internal uint NextNoteId()
        {
            uint max = 0;
            foreach (XElement d in DocumentElements())
                max = Math.Max(max, NoteIdOf(d));
            return max == 0 ? FirstNoteId : max + 4;
        }

        /// <summary>The Form of a document: its Form item, else its form attribute.</summary>
        internal static string FormOf(XElement doc)
        {
            XElement item = FindItem(doc, "Form");
            if (item != null)
            {
                object[] v = DxlValues.Read(item);
                return v.Length > 0 ? Convert.ToString(v[0], CultureInfo.InvariantCulture) : "";
            }
            XAttribute a = doc.Attribute("form");
            return a == null ? "" : a.Value;
        }

        internal static XElement FindItem(XElement doc, string name)
        {
            foreach (XElement item in doc.Elements(Ns + "item"))
            {
                XAttribute n = item.Attribute("name");
                if (n != null && string.Equals(n.Value, name, StringComparison.OrdinalIgnoreCase))
                    return item;
            }
            return null;
        }

        internal static string[] SplitList(string value)
        {
            if (string.IsNullOrEmpty(value))
                return new string[0];
            return value.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        /// <summary>Views and folders: (name, isFolder, selection) in file order, then implicit folders.</summary>
        internal List<ViewDef> ViewDefinitions()
        {
            var list = new List<ViewDef>();
            foreach (XElement e in Root.Elements())
            {
                if (e.Name == Ns + "folder" || e.Name == Ns + "view")
                {
                    XAttribute n = e.Attribute("name");
                    if (n == null || list.Any(v => string.Equals(v.Name, n.Value, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    XAttribute sel = e.Attribute("selection");
                    list.Add(new ViewDef(n.Value, e.Name == Ns + "folder", sel == null ? null : sel.Value));
                }
            }
            foreach (XElement d in DocumentElements())
            {
                XAttribute f = d.Attribute("folders");
                if (f == null)
                    continue;
                foreach (string name in SplitList(f.Value))
                    if (!list.Any(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase)))
                        list.Add(new ViewDef(name, true, null));
            }
            return list;
        }

        internal List<uint> Members(ViewDef view)
        {
            var ids = new List<uint>();
            string[] forms = SplitList(view.Selection);
            foreach (XElement d in DocumentElements())
            {
                bool member;
                if (view.IsFolder)
                {
                    XAttribute f = d.Attribute("folders");
                    member = f != null && SplitList(f.Value).Any(n => string.Equals(n, view.Name, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    string form = FormOf(d);
                    member = forms.Any(s => s == "*" || string.Equals(s, form, StringComparison.OrdinalIgnoreCase));
                }
                if (member)
                    ids.Add(NoteIdOf(d));
            }
            return ids;
        }

        internal static string NewHex(int length)
        {
            return Guid.NewGuid().ToString("N").Substring(0, length).ToUpperInvariant();
        }

        internal static string HashHex(string text)
        {
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }
    }

    internal sealed class ViewDef
    {
        internal readonly string Name;
        internal readonly bool IsFolder;
        internal readonly string Selection;

        internal ViewDef(string name, bool isFolder, string selection)
        {
            Name = name;
            IsFolder = isFolder;
            Selection = selection;
        }
    }

    /// <summary>Item values as Notes hands them out, read from an &lt;item&gt; element.</summary>
    internal static class DxlValues
    {
        private static readonly XNamespace Ns = DxlDatabase.Ns;

        internal static XElement ValueElement(XElement item)
        {
            return item.Elements().FirstOrDefault();
        }

        internal static IT_TYPE TypeOf(XElement item)
        {
            XElement v = ValueElement(item);
            if (v == null)
                return IT_TYPE.TEXT;
            switch (v.Name.LocalName)
            {
                case "number":
                case "numberlist":
                    return IT_TYPE.NUMBERS;
                case "datetime":
                case "datetimelist":
                    return IT_TYPE.DATETIMES;
                case "richtext":
                    return IT_TYPE.RICHTEXT;
                case "object":
                    return IT_TYPE.ATTACHMENT;
                case "mime":
                    return IT_TYPE.MIME_PART;
                default:
                    return IT_TYPE.TEXT;
            }
        }

        internal static object[] Read(XElement item)
        {
            XElement v = ValueElement(item);
            if (v == null)
                return new object[] { "" };
            switch (v.Name.LocalName)
            {
                case "text":
                    return new object[] { v.Value };
                case "textlist":
                    return v.Elements(Ns + "text").Select(t => (object)t.Value).ToArray();
                case "number":
                    return new object[] { ParseNumber(v.Value) };
                case "numberlist":
                    return v.Elements(Ns + "number").Select(t => (object)ParseNumber(t.Value)).ToArray();
                case "datetime":
                    return new object[] { ParseDateTime(v.Value) };
                case "datetimelist":
                    return v.Elements(Ns + "datetime").Select(t => (object)ParseDateTime(t.Value)).ToArray();
                case "richtext":
                    return new object[] { RichText(v) };
                case "object":
                    return v.Descendants(Ns + "file").Select(f => (object)(string)f.Attribute("name")).ToArray();
                case "mime":
                    return new object[] { NotesMIMEEntityClass.PlainText(v.Value) };
                default:
                    return new object[] { v.Value };
            }
        }

        internal static string Text(XElement item)
        {
            return string.Join(";", Read(item).Select(o => Convert.ToString(o)));
        }

        private static double ParseNumber(string s)
        {
            return double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        internal static string RichText(XElement richtext)
        {
            var pars = richtext.Descendants(Ns + "par").ToList();
            if (pars.Count == 0)
                return richtext.Value;
            return string.Join("\n", pars.Select(p => string.Concat(p.DescendantNodes().Select(n =>
                n is XText && n.Parent.Name != Ns + "filedata" ? ((XText)n).Value
                : n is XElement && ((XElement)n).Name == Ns + "break" ? "\n" : ""))));
        }

        /// <summary>A Notes DXL date/time: yyyyMMddTHHmmss,ff[zone], yyyyMMdd or Thhmmss,ff; zoned values in local time.</summary>
        internal static DateTime ParseDateTime(string s)
        {
            s = s.Trim();
            string date = s, time = null, zone = null;
            int t = s.IndexOf('T');
            if (t >= 0)
            {
                date = s.Substring(0, t);
                time = s.Substring(t + 1);
                int z = time.IndexOfAny(new[] { '+', '-', 'Z' });
                if (z >= 0)
                {
                    zone = time.Substring(z);
                    time = time.Substring(0, z);
                }
            }
            DateTime day = date.Length == 0
                ? new DateTime(1899, 12, 30)
                : DateTime.ParseExact(date, "yyyyMMdd", CultureInfo.InvariantCulture);
            if (time == null)
                return day;
            string[] parts = time.Split(',');
            TimeSpan clock = TimeSpan.ParseExact(parts[0], "hhmmss", CultureInfo.InvariantCulture);
            if (parts.Length > 1 && parts[1].Length > 0)
                clock += TimeSpan.FromMilliseconds(int.Parse(parts[1], CultureInfo.InvariantCulture) * 10);
            DateTime value = day + clock;
            if (zone == null || date.Length == 0)
                return value;
            TimeSpan offset = TimeSpan.Zero;
            if (zone != "Z")
            {
                int sign = zone[0] == '-' ? -1 : 1;
                string digits = zone.Substring(1);
                int hours = int.Parse(digits.Substring(0, Math.Min(2, digits.Length)), CultureInfo.InvariantCulture);
                int minutes = digits.Length >= 4 ? int.Parse(digits.Substring(2, 2), CultureInfo.InvariantCulture) : 0;
                offset = TimeSpan.FromMinutes(sign * (hours * 60 + minutes));
            }
            return new DateTimeOffset(value, offset).LocalDateTime;
        }
    }
}
