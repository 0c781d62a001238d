// Stand-in for Chilkat's mail components (Chilkat.Email of ChilkatDotNet2 and the ActiveX class
// CHILKATMAILLib2.ChilkatEmail2): the one implementation that both classes wrap. MIME parsing and
// writing are MimeKit's; this class only maps Chilkat's view of an email onto a MimeMessage:
// - header fields are the top-level fields (the message's own and its body's Content-* fields);
//   AddHeaderField replaces a field (Chilkat's documented behaviour) and an empty value removes it;
//   Content-Type and Content-Transfer-Encoding describe the body, so MimeKit keeps writing them and
//   AddHeaderField/RemoveHeaderField leave them alone;
// - To/Cc/Bcc and From are kept as header text, so a value that is no valid address list (Notes names)
//   survives as written; NumTo/GetTo... list each recipient of that text, a valid mailbox (name@domain) as
//   such and one that is none (a Notes name) as written;
// - Sender is Chilkat's bounce address, kept in the "CKX-Bounce-Address" field as Chilkat does;
// - bodies are the first text/plain and text/html parts that are not attachments; parts of a
//   multipart/related other than its root are related items; message/rfc822 parts are attached
//   messages; every other leaf part is an attachment;
// - LocalDate is the Date field in local time; DateTime.MinValue means no Date field.
// Paths are used as given. Failures return false or null, as Chilkat's methods do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using MimeKit;

namespace Chilkat
{
    internal sealed class MailCore : IDisposable
    {
        private const string BOUNCE_FIELD = "CKX-Bounce-Address";
        private static readonly FormatOptions s_objFormat = CreateFormat();
        private static readonly Regex s_objLineBreak = new Regex(@"[ \t]*(\r\n|\r|\n)[ \t]*");
        private MimeMessage m_objMessage;

        // A new email carries a Date and a Message-Id field and an empty plain-text body, as a new
        // Chilkat email does (and as a MIME message without Content-Type reads back).
        internal MailCore()
        {
            m_objMessage = new MimeMessage();
            m_objMessage.Headers.RemoveAll(HeaderId.From);
            m_objMessage.Headers.RemoveAll(HeaderId.Subject);
            TextPart objBody = new TextPart("plain");
            objBody.SetText("utf-8", string.Empty);
            m_objMessage.Body = objBody;
        }

        private MailCore(MimeMessage p_objMessage)
        {
            m_objMessage = p_objMessage;
        }

        private static FormatOptions CreateFormat()
        {
            FormatOptions objFormat = FormatOptions.Default.Clone();
            objFormat.NewLineFormat = NewLineFormat.Dos;
            return objFormat;
        }

        private MimeMessage Msg
        {
            get
            {
                if (m_objMessage == null)
                    throw new ObjectDisposedException("Email");
                return m_objMessage;
            }
        }

        public void Dispose()
        {
            if (m_objMessage != null)
                m_objMessage.Dispose();
            m_objMessage = null;
        }

        #region Load and save

        internal bool LoadEml(string p_strPath)
        {
            try
            {
                Replace(MimeMessage.Load(p_strPath));
                return true;
            }
            catch (Exception ex) when (IsIoOrFormat(ex))
            {
                return false;
            }
        }

        // The text is taken as UTF-8, the encoding MimeKit also assumes for 8-bit header bytes.
        internal bool SetFromMimeText(string p_strMime)
        {
            if (p_strMime == null)
                return false;
            try
            {
                using (MemoryStream objStream = new MemoryStream(Encoding.UTF8.GetBytes(p_strMime)))
                    Replace(MimeMessage.Load(objStream));
                return true;
            }
            catch (Exception ex) when (IsIoOrFormat(ex))
            {
                return false;
            }
        }

        // Writes 7-bit MIME with CRLF line ends; 8-bit parts get quoted-printable or base64.
        internal bool SaveEml(string p_strPath)
        {
            try
            {
                Msg.Prepare(EncodingConstraint.SevenBit);
                using (FileStream objStream = File.Create(p_strPath))
                    Msg.WriteTo(s_objFormat, objStream);
                return true;
            }
            catch (Exception ex) when (IsIoOrFormat(ex))
            {
                return false;
            }
        }

        private void Replace(MimeMessage p_objMessage)
        {
            Dispose();
            m_objMessage = p_objMessage;
        }

        private static bool IsIoOrFormat(Exception ex)
        {
            return ex is IOException || ex is UnauthorizedAccessException || ex is FormatException
                || ex is ArgumentException || ex is NotSupportedException;
        }

        #endregion

        #region Header fields

        // The header block as it is written, each field ending with CRLF.
        internal string Header
        {
            get
            {
                using (MemoryStream objStream = new MemoryStream())
                {
                    Msg.WriteTo(s_objFormat, objStream, true);
                    string strHeader = Encoding.UTF8.GetString(objStream.ToArray());
                    return strHeader.EndsWith("\r\n\r\n") ? strHeader.Substring(0, strHeader.Length - 2) : strHeader;
                }
            }
        }

        internal int NumHeaderFields
        {
            get { return Msg.Headers.Count + (Msg.Body != null ? Msg.Body.Headers.Count : 0); }
        }

        internal string GetHeaderFieldName(int p_iIndex)
        {
            if (p_iIndex < 0)
                return null;
            if (p_iIndex < Msg.Headers.Count)
                return Msg.Headers[p_iIndex].Field;
            p_iIndex -= Msg.Headers.Count;
            return Msg.Body != null && p_iIndex < Msg.Body.Headers.Count ? Msg.Body.Headers[p_iIndex].Field : null;
        }

        // The decoded value of the first field of that name, or null when there is none.
        internal string GetHeaderField(string p_strName)
        {
            if (string.IsNullOrEmpty(p_strName))
                return null;
            int iIndex = Msg.Headers.IndexOf(p_strName);
            if (iIndex >= 0)
                return Msg.Headers[iIndex].Value.Trim();
            iIndex = Msg.Body != null ? Msg.Body.Headers.IndexOf(p_strName) : -1;
            return iIndex >= 0 ? Msg.Body.Headers[iIndex].Value.Trim() : null;
        }

        internal void AddHeaderField(string p_strName, string p_strValue)
        {
            if (string.IsNullOrWhiteSpace(p_strName) || IsBodyStructure(p_strName.Trim()))
                return;
            SetField(p_strName.Trim(), p_strValue);
        }

        internal void RemoveHeaderField(string p_strName)
        {
            if (string.IsNullOrWhiteSpace(p_strName) || IsBodyStructure(p_strName.Trim()))
                return;
            Msg.Headers.RemoveAll(p_strName.Trim());
            if (Msg.Body != null)
                Msg.Body.Headers.RemoveAll(p_strName.Trim());
        }

        // Replaces every field of that name by one field in the place of the first (or at the end);
        // an empty value removes the field; a name that is no valid field name is ignored.
        private void SetField(string p_strName, string p_strValue)
        {
            HeaderList objList = p_strName.StartsWith("Content-", StringComparison.OrdinalIgnoreCase) && Msg.Body != null
                ? Msg.Body.Headers : Msg.Headers;
            string strValue = s_objLineBreak.Replace(p_strValue ?? string.Empty, " ").Trim();
            Header objHeader = null;
            if (strValue.Length > 0)
            {
                try
                {
                    objHeader = new Header(p_strName, strValue);
                }
                catch (ArgumentException)
                {
                    return;
                }
            }
            int iIndex = objList.IndexOf(p_strName);
            objList.RemoveAll(p_strName);
            if (objHeader == null)
                return;
            if (iIndex >= 0)
                objList.Insert(iIndex, objHeader);
            else
                objList.Add(objHeader);
        }

        private static bool IsBodyStructure(string p_strName)
        {
            return p_strName.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)
                || p_strName.Equals("Content-Transfer-Encoding", StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Subject, sender and recipients

        internal string Subject
        {
            get { return Msg.Subject ?? string.Empty; }
            set { SetField("Subject", value); }
        }

        // Chilkat's Sender is the bounce address, which Chilkat keeps in a CKX- field of the EML.
        internal string Sender
        {
            get { return GetHeaderField(BOUNCE_FIELD) ?? string.Empty; }
            set { SetField(BOUNCE_FIELD, value); }
        }

        internal string From
        {
            get { return GetHeaderField("From") ?? string.Empty; }
            set { SetField("From", value); }
        }

        internal string FromAddress
        {
            get { string strName, strAddress; SplitMailbox(From, out strName, out strAddress); return strAddress; }
            set
            {
                string strName, strAddress, strIgnored;
                SplitMailbox(From, out strName, out strAddress);
                SplitMailbox(value, out strIgnored, out strAddress);
                SetField("From", FormatMailbox(strName, strAddress));
            }
        }

        internal string FromName
        {
            get { string strName, strAddress; SplitMailbox(From, out strName, out strAddress); return strName; }
            set
            {
                string strName, strAddress;
                SplitMailbox(From, out strName, out strAddress);
                SetField("From", FormatMailbox(Unquote((value ?? string.Empty).Trim()), strAddress));
            }
        }

        internal string ReplyTo
        {
            get { return GetHeaderField("Reply-To") ?? string.Empty; }
        }

        internal int NumRecipients(string p_strField)
        {
            return Recipients(GetHeaderField(p_strField)).Count;
        }

        // The Nth recipient of the field: a valid mailbox as "Name" <address> or address, else as written.
        internal string GetRecipient(string p_strField, int p_iIndex)
        {
            List<string> lstRecipients = Recipients(GetHeaderField(p_strField));
            return p_iIndex >= 0 && p_iIndex < lstRecipients.Count ? lstRecipients[p_iIndex] : null;
        }

        // Appends to the field's text, so recipients that are no valid address stay as given.
        internal bool AddRecipient(string p_strField, string p_strName, string p_strAddress)
        {
            if (string.IsNullOrWhiteSpace(p_strAddress))
                return false;
            string strName, strAddress;
            SplitMailbox(p_strAddress, out strName, out strAddress);
            if (!string.IsNullOrWhiteSpace(p_strName))
                strName = Unquote(p_strName.Trim());
            string strEntry = FormatMailbox(strName, strAddress);
            string strCurrent = GetHeaderField(p_strField);
            SetField(p_strField, string.IsNullOrEmpty(strCurrent) ? strEntry : strCurrent + ", " + strEntry);
            return true;
        }

        internal void ClearRecipients(string p_strField)
        {
            Msg.Headers.RemoveAll(p_strField);
        }

        // Every ',' or ';' separated recipient of the field: the mailboxes with a local part and a domain
        // that it holds, or, where it holds none (a Notes name), the piece as written; an empty group
        // ("undisclosed-recipients:;") holds no recipient.
        private static List<string> Recipients(string p_strText)
        {
            List<string> lstResult = new List<string>();
            if (string.IsNullOrWhiteSpace(p_strText))
                return lstResult;
            InternetAddressList objList;
            foreach (string strPiece in SplitList(p_strText))
            {
                if (InternetAddressList.TryParse(strPiece, out objList) && (!objList.Mailboxes.Any() || AddValid(lstResult, objList)))
                    continue;
                if (strPiece.Trim().Length > 0)
                    lstResult.Add(strPiece.Trim());
            }
            return lstResult;
        }

        // Adds the mailboxes with a local part and a domain; false when there is none.
        private static bool AddValid(List<string> p_lstResult, InternetAddressList p_objList)
        {
            bool blAdded = false;
            foreach (MailboxAddress objMailbox in p_objList.Mailboxes)
            {
                string strAddress = objMailbox.Address ?? string.Empty;
                int iAt = strAddress.LastIndexOf('@');
                if (iAt > 0 && iAt < strAddress.Length - 1 && strAddress.IndexOf(' ') < 0)
                {
                    p_lstResult.Add(objMailbox.ToString());
                    blAdded = true;
                }
            }
            return blAdded;
        }

        // Splits at ',' and ';' outside quotes, angle brackets and comments.
        private static List<string> SplitList(string p_strText)
        {
            List<string> lstPieces = new List<string>();
            StringBuilder sbPiece = new StringBuilder();
            bool blQuoted = false;
            int iAngle = 0, iComment = 0;
            for (int i = 0; i < p_strText.Length; i++)
            {
                char c = p_strText[i];
                if (blQuoted && c == '\\' && i + 1 < p_strText.Length)
                {
                    sbPiece.Append(c).Append(p_strText[++i]);
                    continue;
                }
                if (c == '"') blQuoted = !blQuoted;
                else if (!blQuoted && c == '<') iAngle++;
                else if (!blQuoted && c == '>' && iAngle > 0) iAngle--;
                else if (!blQuoted && c == '(') iComment++;
                else if (!blQuoted && c == ')' && iComment > 0) iComment--;
                else if (!blQuoted && iAngle == 0 && iComment == 0 && (c == ',' || c == ';'))
                {
                    lstPieces.Add(sbPiece.ToString());
                    sbPiece.Clear();
                    continue;
                }
                sbPiece.Append(c);
            }
            lstPieces.Add(sbPiece.ToString());
            return lstPieces;
        }

        // Name and address of one mailbox: parsed where it is one, else taken from the text
        // ("name" <address>, a quoted name alone, or the address alone).
        private static void SplitMailbox(string p_strText, out string p_strName, out string p_strAddress)
        {
            string strText = (p_strText ?? string.Empty).Trim();
            InternetAddressList objList;
            if (strText.Length > 0 && InternetAddressList.TryParse(strText, out objList) && objList.Count == 1
                && objList[0] is MailboxAddress && ((MailboxAddress)objList[0]).Address.IndexOf('@') > 0)
            {
                p_strName = objList[0].Name ?? string.Empty;
                p_strAddress = ((MailboxAddress)objList[0]).Address;
                return;
            }
            int iOpen = strText.LastIndexOf('<'), iClose = strText.LastIndexOf('>');
            if (iOpen >= 0 && iClose > iOpen)
            {
                p_strName = Unquote(strText.Substring(0, iOpen).Trim());
                p_strAddress = strText.Substring(iOpen + 1, iClose - iOpen - 1).Trim();
            }
            else if (strText.Length > 1 && strText[0] == '"' && strText[strText.Length - 1] == '"')
            {
                p_strName = Unquote(strText);
                p_strAddress = string.Empty;
            }
            else
            {
                p_strName = string.Empty;
                p_strAddress = strText;
            }
        }

        private static string FormatMailbox(string p_strName, string p_strAddress)
        {
            string strQuoted = "\"" + (p_strName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            if (string.IsNullOrEmpty(p_strName))
                return p_strAddress ?? string.Empty;
            return string.IsNullOrEmpty(p_strAddress) ? strQuoted : strQuoted + " <" + p_strAddress + ">";
        }

        private static string Unquote(string p_strText)
        {
            if (p_strText.Length > 1 && p_strText[0] == '"' && p_strText[p_strText.Length - 1] == '"')
                return p_strText.Substring(1, p_strText.Length - 2).Replace("\\\"", "\"").Replace("\\\\", "\\");
            return p_strText;
        }

        #endregion

        #region Date

        internal DateTime LocalDate
        {
            get { return HasDate() ? Msg.Date.LocalDateTime : DateTime.MinValue; }
            set
            {
                DateTime dtLocal = value.Kind == DateTimeKind.Utc ? value.ToLocalTime() : value;
                SetDate(dtLocal, TimeZoneInfo.Local.GetUtcOffset(dtLocal));
            }
        }

        private bool HasDate()
        {
            return Msg.Headers.Contains(HeaderId.Date) && Msg.Date != DateTimeOffset.MinValue;
        }

        private void SetDate(DateTime p_dtValue, TimeSpan p_tsOffset)
        {
            try
            {
                if (p_dtValue != DateTime.MinValue)
                {
                    Msg.Date = new DateTimeOffset(DateTime.SpecifyKind(p_dtValue, DateTimeKind.Unspecified), p_tsOffset);
                    return;
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
            Msg.Headers.RemoveAll(HeaderId.Date);
        }

        #endregion

        #region Bodies

        private sealed class Parts
        {
            internal TextPart Plain, Html;
            internal readonly List<MimePart> Attachments = new List<MimePart>();
            internal readonly List<MimePart> Related = new List<MimePart>();
            internal readonly List<MessagePart> Messages = new List<MessagePart>();
        }

        private Parts Classify()
        {
            Parts objParts = new Parts();
            if (Msg.Body != null)
                Walk(Msg.Body, objParts, false, false);
            return objParts;
        }

        private static void Walk(MimeEntity p_objEntity, Parts p_objParts, bool p_blRelated, bool p_blAlternative)
        {
            if (p_objEntity is MessagePart)
            {
                p_objParts.Messages.Add((MessagePart)p_objEntity);
                return;
            }
            Multipart objMultipart = p_objEntity as Multipart;
            if (objMultipart != null)
            {
                MultipartRelated objRelated = objMultipart as MultipartRelated;
                if (objRelated != null)
                {
                    MimeEntity objRoot = objRelated.Root;
                    foreach (MimeEntity objChild in objRelated)
                        Walk(objChild, p_objParts, objChild != objRoot, false);
                }
                else if (objMultipart.ContentType.IsMimeType("multipart", "signed"))
                {
                    if (objMultipart.Count > 0)
                        Walk(objMultipart[0], p_objParts, false, false);
                }
                else
                {
                    bool blAlternative = objMultipart.ContentType.IsMimeType("multipart", "alternative");
                    foreach (MimeEntity objChild in objMultipart)
                        Walk(objChild, p_objParts, false, blAlternative);
                }
                return;
            }
            MimePart objPart = p_objEntity as MimePart;
            if (objPart == null)
                return;
            TextPart objText = objPart as TextPart;
            if (objText != null && !p_blRelated && !objPart.IsAttachment && string.IsNullOrEmpty(objPart.FileName))
            {
                if (objText.IsHtml && p_objParts.Html == null) { p_objParts.Html = objText; return; }
                if (objText.IsPlain && p_objParts.Plain == null) { p_objParts.Plain = objText; return; }
                if (p_blAlternative) return;
            }
            if (p_blRelated && !objPart.IsAttachment)
                p_objParts.Related.Add(objPart);
            else
                p_objParts.Attachments.Add(objPart);
        }

        internal bool HasPlainTextBody() { return Classify().Plain != null; }
        internal bool HasHtmlBody() { return Classify().Html != null; }

        internal string GetPlainTextBody()
        {
            TextPart objPart = Classify().Plain;
            return objPart != null ? objPart.Text : null;
        }

        internal string GetHtmlBody()
        {
            TextPart objPart = Classify().Html;
            return objPart != null ? objPart.Text : null;
        }

        // The HTML body if there is one, else the plain-text body; setting it replaces that body,
        // or adds a plain-text body (in front of the attachments) when the email has none.
        internal string Body
        {
            get
            {
                Parts objParts = Classify();
                TextPart objPart = objParts.Html ?? objParts.Plain;
                return objPart != null ? objPart.Text : string.Empty;
            }
            set
            {
                Parts objParts = Classify();
                TextPart objPart = objParts.Html ?? objParts.Plain;
                if (objPart == null)
                {
                    objPart = new TextPart("plain");
                    Multipart objMixed = Msg.Body as Multipart;
                    if (Msg.Body == null)
                        Msg.Body = objPart;
                    else if (objMixed != null && objMixed.ContentType.IsMimeType("multipart", "mixed"))
                        objMixed.Insert(0, objPart);
                    else
                        Msg.Body = new Multipart("mixed") { objPart, Msg.Body };
                }
                objPart.SetText("utf-8", value ?? string.Empty);
            }
        }

        // The charset of the HTML body, else of the plain-text body; setting it re-encodes both.
        internal string Charset
        {
            get
            {
                Parts objParts = Classify();
                TextPart objPart = objParts.Html ?? objParts.Plain;
                return objPart != null ? objPart.ContentType.Charset ?? string.Empty : string.Empty;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                    return;
                Parts objParts = Classify();
                try
                {
                    foreach (TextPart objPart in new[] { objParts.Plain, objParts.Html })
                        if (objPart != null)
                            objPart.SetText(value.Trim(), objPart.Text);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
                {
                }
            }
        }

        #endregion

        #region Attachments, related items, attached messages

        // Adds the file as a base64 attachment named after the file; returns its content type.
        internal string AddFileAttachment(string p_strPath)
        {
            byte[] arrData;
            try
            {
                arrData = File.ReadAllBytes(p_strPath);
            }
            catch (Exception ex) when (IsIoOrFormat(ex))
            {
                return null;
            }
            string strName = p_strPath.Substring(p_strPath.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            MimePart objPart = new MimePart(MimeTypes.GetMimeType(strName))
            {
                Content = new MimeContent(new MemoryStream(arrData)),
                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = strName
            };
            Multipart objMixed = Msg.Body as Multipart;
            if (objMixed != null && objMixed.ContentType.IsMimeType("multipart", "mixed"))
                objMixed.Add(objPart);
            else
            {
                objMixed = new Multipart("mixed");
                if (Msg.Body != null)
                    objMixed.Add(Msg.Body);
                objMixed.Add(objPart);
                Msg.Body = objMixed;
            }
            return objPart.ContentType.MimeType;
        }

        internal int NumAttachments { get { return Classify().Attachments.Count; } }
        internal int NumRelatedItems { get { return Classify().Related.Count; } }
        internal int NumAttachedMessages { get { return Classify().Messages.Count; } }

        internal bool SetAttachmentFilename(int p_iIndex, string p_strName)
        {
            MimePart objPart = At(Classify().Attachments, p_iIndex);
            if (objPart == null || string.IsNullOrEmpty(p_strName))
                return false;
            objPart.FileName = p_strName;
            return true;
        }

        internal string GetAttachmentFilename(int p_iIndex) { return FileNameOf(Classify().Attachments, p_iIndex, "attach"); }
        internal string GetRelatedFilename(int p_iIndex) { return FileNameOf(Classify().Related, p_iIndex, "related"); }
        internal string GetAttachmentContentID(int p_iIndex) { return ContentIdOf(At(Classify().Attachments, p_iIndex)); }
        internal string GetRelatedContentID(int p_iIndex) { return ContentIdOf(At(Classify().Related, p_iIndex)); }
        internal byte[] GetAttachmentData(int p_iIndex) { return DataOf(At(Classify().Attachments, p_iIndex)); }
        internal byte[] GetRelatedData(int p_iIndex) { return DataOf(At(Classify().Related, p_iIndex)); }

        // Decoded size in bytes; -1 when there is no attachment at that index.
        internal int GetAttachmentSize(int p_iIndex)
        {
            byte[] arrData = GetAttachmentData(p_iIndex);
            return arrData != null ? arrData.Length : -1;
        }

        // A copy of the Nth message/rfc822 part as an email of its own.
        internal MailCore GetAttachedMessage(int p_iIndex)
        {
            List<MessagePart> lstMessages = Classify().Messages;
            if (p_iIndex < 0 || p_iIndex >= lstMessages.Count || lstMessages[p_iIndex].Message == null)
                return null;
            using (MemoryStream objStream = new MemoryStream())
            {
                lstMessages[p_iIndex].Message.WriteTo(objStream);
                objStream.Position = 0;
                return new MailCore(MimeMessage.Load(objStream));
            }
        }

        private static MimePart At(List<MimePart> p_lstParts, int p_iIndex)
        {
            return p_iIndex >= 0 && p_iIndex < p_lstParts.Count ? p_lstParts[p_iIndex] : null;
        }

        // The part's file name, else the last segment of its Content-Location, else
        // <prefix><N> with the extension of its content type.
        private static string FileNameOf(List<MimePart> p_lstParts, int p_iIndex, string p_strPrefix)
        {
            MimePart objPart = At(p_lstParts, p_iIndex);
            if (objPart == null)
                return null;
            string strName = objPart.FileName;
            if (string.IsNullOrEmpty(strName) && objPart.ContentLocation != null)
            {
                string strLocation = objPart.ContentLocation.IsAbsoluteUri
                    ? objPart.ContentLocation.AbsolutePath : objPart.ContentLocation.OriginalString;
                strName = strLocation.Substring(strLocation.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            }
            if (string.IsNullOrEmpty(strName))
            {
                string strExtension;
                if (!MimeTypes.TryGetExtension(objPart.ContentType.MimeType, out strExtension))
                    strExtension = ".dat";
                strName = p_strPrefix + (p_iIndex + 1) + strExtension;
            }
            return strName;
        }

        // The Content-Id without its angle brackets, "" when the part has none.
        private static string ContentIdOf(MimePart p_objPart)
        {
            return p_objPart == null ? null : p_objPart.ContentId ?? string.Empty;
        }

        private static byte[] DataOf(MimePart p_objPart)
        {
            if (p_objPart == null)
                return null;
            if (p_objPart.Content == null)
                return new byte[0];
            using (MemoryStream objStream = new MemoryStream())
            {
                p_objPart.Content.DecodeTo(objStream);
                return objStream.ToArray();
            }
        }

        #endregion
    }
}
