// Stand-in for Lotus Notes / Domino COM objects: NotesMIMEEntity, one part of a MIME body stored in a document
// (the stand-in's <mime> item, see DxlDatabase.cs). A plain stand-in that lets the project's code run; MimeKit
// parses the stored text. Each entity keeps its header lines and its content exactly as stored (still
// transfer-encoded) until DecodeContent / EncodeContent change them, so that writing out headers, boundaries and
// contents part by part gives back the stored message. Header-name filters of GetSomeHeaders match names exactly
// (case-sensitive).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TextEncoding = System.Text.Encoding;
using MimeKit;
using MimeKit.Encodings;

namespace Domino
{
    internal sealed class NotesMIMEEntityClass : NotesMIMEEntity
    {
        private sealed class HeaderLine
        {
            internal string Name;
            internal string Value;
        }

        private readonly List<HeaderLine> m_headers = new List<HeaderLine>();
        private readonly List<NotesMIMEEntityClass> m_children = new List<NotesMIMEEntityClass>();
        private NotesMIMEEntityClass m_parent;
        private string m_type = "text";
        private string m_charset;
        private string m_boundary;
        private string m_preamble;
        private bool m_isContainer;
        private string m_encodedText = "";
        private byte[] m_decoded;
        private MIME_ENCODING m_encoding = MIME_ENCODING.ENC_NONE;
        private Action<string> m_store;

        private NotesMIMEEntityClass()
        {
        }

        /// <summary>The root entity of a stored MIME body, or null when the text is not MIME.</summary>
        internal static NotesMIMEEntityClass Parse(string text)
        {
            try
            {
                var parser = new MimeParser(new MemoryStream(TextEncoding.UTF8.GetBytes(text ?? "")), MimeFormat.Entity);
                return Build(parser.ParseEntity(), null);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>An empty root entity whose content, once set, is written back through <paramref name="store"/>.</summary>
        internal static NotesMIMEEntityClass CreateRoot(Action<string> store)
        {
            return new NotesMIMEEntityClass { m_store = store };
        }

        /// <summary>The plain text of a stored MIME body (what GetItemValue gives for it).</summary>
        internal static string PlainText(string text)
        {
            try
            {
                MimeMessage message = MimeMessage.Load(new MemoryStream(TextEncoding.UTF8.GetBytes(text ?? "")));
                return message.TextBody ?? message.HtmlBody ?? "";
            }
            catch (FormatException)
            {
                return "";
            }
        }

        private static NotesMIMEEntityClass Build(MimeEntity entity, NotesMIMEEntityClass parent)
        {
            var e = new NotesMIMEEntityClass { m_parent = parent };
            foreach (Header h in entity.Headers)
                e.m_headers.Add(new HeaderLine { Name = h.Field, Value = TextEncoding.UTF8.GetString(h.RawValue).TrimEnd('\r', '\n') });
            e.m_type = entity.ContentType.MediaType;
            e.m_charset = entity.ContentType.Charset;

            Multipart multipart = entity as Multipart;
            MessagePart message = entity as MessagePart;
            MimePart part = entity as MimePart;
            if (multipart != null)
            {
                e.m_isContainer = true;
                e.m_boundary = multipart.Boundary;
                e.m_preamble = multipart.Preamble;
                foreach (MimeEntity child in multipart)
                    e.m_children.Add(Build(child, e));
            }
            else if (message != null)
            {
                e.m_isContainer = true;
                if (message.Message != null)
                {
                    var ms = new MemoryStream();
                    message.Message.WriteTo(ms);
                    ms.Position = 0;
                    e.m_children.Add(Build(new MimeParser(ms, MimeFormat.Entity).ParseEntity(), e));
                }
            }
            else if (part != null && part.Content != null)
            {
                var ms = new MemoryStream();
                Stream content = part.Content.Stream;
                content.Position = 0;
                content.CopyTo(ms);
                e.m_encodedText = TextEncoding.UTF8.GetString(ms.ToArray());
            }
            e.m_encoding = EncodingFromHeader(e.HeaderValue("Content-Transfer-Encoding"));
            return e;
        }

        private string HeaderValue(string name)
        {
            HeaderLine h = m_headers.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            return h == null ? null : h.Value.Trim();
        }

        private void SetHeader(string name, string value)
        {
            HeaderLine h = m_headers.FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
            if (value == null)
            {
                if (h != null)
                    m_headers.Remove(h);
            }
            else if (h != null)
                h.Value = " " + value;
            else
                m_headers.Add(new HeaderLine { Name = name, Value = " " + value });
        }

        private static MIME_ENCODING EncodingFromHeader(string value)
        {
            switch ((value ?? "").ToLowerInvariant())
            {
                case "base64": return MIME_ENCODING.ENC_BASE64;
                case "quoted-printable": return MIME_ENCODING.ENC_QUOTED_PRINTABLE;
                case "7bit": return MIME_ENCODING.ENC_IDENTITY_7BIT;
                case "8bit": return MIME_ENCODING.ENC_IDENTITY_8BIT;
                case "binary": return MIME_ENCODING.ENC_IDENTITY_BINARY;
                default: return MIME_ENCODING.ENC_NONE;
            }
        }

        private static string HeaderFromEncoding(MIME_ENCODING enc)
        {
            switch (enc)
            {
                case MIME_ENCODING.ENC_BASE64: return "base64";
                case MIME_ENCODING.ENC_QUOTED_PRINTABLE: return "quoted-printable";
                case MIME_ENCODING.ENC_IDENTITY_7BIT: return "7bit";
                case MIME_ENCODING.ENC_IDENTITY_8BIT: return "8bit";
                case MIME_ENCODING.ENC_IDENTITY_BINARY: return "binary";
                default: return null;
            }
        }

        private TextEncoding CharsetEncoding
        {
            get
            {
                if (m_type != "text")
                    return TextEncoding.GetEncoding("iso-8859-1");
                try
                {
                    return string.IsNullOrEmpty(m_charset) ? TextEncoding.UTF8 : TextEncoding.GetEncoding(m_charset);
                }
                catch (ArgumentException)
                {
                    return TextEncoding.UTF8;
                }
            }
        }

        /// <summary>The content's bytes with any transfer encoding undone.</summary>
        private byte[] ContentBytes()
        {
            if (m_decoded != null)
                return m_decoded;
            switch (m_encoding)
            {
                case MIME_ENCODING.ENC_BASE64:
                    return Decode(new Base64Decoder());
                case MIME_ENCODING.ENC_QUOTED_PRINTABLE:
                    return Decode(new QuotedPrintableDecoder());
                default:
                    return CharsetEncoding.GetBytes(m_encodedText);
            }
        }

        private byte[] Decode(IMimeDecoder decoder)
        {
            byte[] input = TextEncoding.ASCII.GetBytes(m_encodedText);
            byte[] output = new byte[decoder.EstimateOutputLength(input.Length)];
            int n = decoder.Decode(input, 0, input.Length, output);
            return output.Take(n).ToArray();
        }

        private static string Encode(IMimeEncoder encoder, byte[] input)
        {
            byte[] output = new byte[encoder.EstimateOutputLength(input.Length)];
            int n = encoder.Flush(input, 0, input.Length, output);
            return TextEncoding.ASCII.GetString(output, 0, n).Replace("\r\n", "\n").TrimEnd('\n');
        }

        public string ContentType { get { return m_type; } }

        public string Headers { get { return string.Join("\n", m_headers.Select(h => h.Name + ":" + h.Value)); } }

        public MIME_ENCODING Encoding { get { return m_encoding; } }

        public string ContentAsText
        {
            get
            {
                if (m_isContainer)
                    return "";
                if (m_decoded != null)
                    return CharsetEncoding.GetString(m_decoded);
                return m_encodedText;
            }
        }

        public string Preamble
        {
            get { return m_preamble ?? ""; }
            set { m_preamble = value; }
        }

        public string BoundaryStart
        {
            get { return m_parent != null && m_parent.m_boundary != null ? "--" + m_parent.m_boundary + "\n" : ""; }
        }

        public string BoundaryEnd
        {
            get
            {
                if (m_parent == null || m_parent.m_boundary == null || m_parent.m_children.Last() != this)
                    return "";
                return "--" + m_parent.m_boundary + "--\n";
            }
        }

        public NotesMIMEEntity GetFirstChildEntity()
        {
            return m_children.Count > 0 ? m_children[0] : null;
        }

        public NotesMIMEEntity GetNextSibling()
        {
            if (m_parent == null)
                return null;
            int i = m_parent.m_children.IndexOf(this);
            return i + 1 < m_parent.m_children.Count ? m_parent.m_children[i + 1] : null;
        }

        public void DecodeContent()
        {
            if (m_isContainer)
                return;
            m_decoded = ContentBytes();
            m_encodedText = null;
            m_encoding = MIME_ENCODING.ENC_NONE;
            SetHeader("Content-Transfer-Encoding", null);
        }

        public void EncodeContent(MIME_ENCODING lEnc)
        {
            if (m_isContainer)
                return;
            byte[] bytes = ContentBytes();
            switch (lEnc)
            {
                case MIME_ENCODING.ENC_BASE64:
                    m_encodedText = Encode(new Base64Encoder(), bytes);
                    break;
                case MIME_ENCODING.ENC_QUOTED_PRINTABLE:
                    m_encodedText = Encode(new QuotedPrintableEncoder(), bytes);
                    break;
                default:
                    m_encodedText = CharsetEncoding.GetString(bytes);
                    break;
            }
            m_decoded = null;
            m_encoding = lEnc;
            SetHeader("Content-Transfer-Encoding", HeaderFromEncoding(lEnc));
        }

        public string GetSomeHeaders(ref object pHeaderFilters, bool bInclusive = false)
        {
            var names = new List<string>();
            if (pHeaderFilters is string)
                names.Add((string)pHeaderFilters);
            else if (pHeaderFilters is System.Collections.IEnumerable)
                foreach (object o in (System.Collections.IEnumerable)pHeaderFilters)
                    names.Add(Convert.ToString(o));
            return string.Join("\n", m_headers.Where(h => names.Contains(h.Name) == bInclusive).Select(h => h.Name + ":" + h.Value));
        }

        public void SetContentFromText(NotesStream pINotesStream, string pContentType, MIME_ENCODING lEnc)
        {
            string text = ((NotesStreamClass)pINotesStream).Content;
            ContentType parsed = MimeKit.ContentType.Parse(pContentType);
            m_type = parsed.MediaType;
            m_charset = parsed.Charset;
            m_isContainer = false;
            if (m_parent == null && HeaderValue("MIME-Version") == null)
                SetHeader("MIME-Version", "1.0");
            SetHeader("Content-Type", pContentType);
            m_decoded = CharsetEncoding.GetBytes(text);
            m_encodedText = null;
            m_encoding = MIME_ENCODING.ENC_NONE;
            if (lEnc != MIME_ENCODING.ENC_NONE)
                EncodeContent(lEnc);
            else
                SetHeader("Content-Transfer-Encoding", null);
            if (m_store != null)
                m_store(Headers + "\n\n" + ContentAsText);
        }
    }
}
