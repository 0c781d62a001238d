/*
 * Exports a Notes document to DXL (the XML form produced by NotesDXLExporter) and pulls three
 * things out of it. It saves file attachments to disk. It saves inline images under generated
 * names. It turns the rich-text Body item into an ordered list of BodyStructure entries (HTML
 * paragraphs, HTML tables and inline-image references). The instance keeps state that persists
 * between calls: the attachment-name list, the inline-image name list and counter, and an
 * open-paragraph buffer with its tag stack. Because of that shared state, the order of calls
 * matters. GetInlineImages should run before createDXL so image references can be matched by
 * position, and SaveAttachment before createDXL so attachments are not skipped. Errors are logged
 * through m_objLogFile and swallowed, so callers get partial or empty results rather than
 * exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Text;
using System.Runtime.InteropServices;

using Domino;
using TORTEZA.SysMessagingItems;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Net;

namespace TORTEZA.NSFReader
{
    /// <summary>
    /// All fields below live for the life of the instance and nothing here clears them, so lists
    /// and counters keep growing across every document processed by the same object.
    /// </summary>
    internal class ReadDXLClass
    {
        /// <summary>
        /// Incremented once at the start of each createDXL call.
        /// </summary>
        private int m_tempIndex;
        /// <summary>
        /// Running number for generated inline-image file names (InlineImage1.gif,
        /// InlineImage2.jpeg, ...); it is bumped before each save attempt, so a failed save still
        /// uses up a number.
        /// </summary>
        private int m_InlineImgCnt;
        /// <summary>
        /// Positions matter: iterateNodeRecc takes the entry at index n for the n-th image text
        /// node it meets in a body.
        /// </summary>
        private ArrayList m_arrInlineImgNames;      //<<< --- for storing all inline image names - locally
        /// <summary>
        /// SaveAttachment writes only files whose names are not yet here, and
        /// readRichTextBodyContent adds every file name it sees, so running createDXL first for a
        /// document makes SaveAttachment skip that document's files.
        /// </summary>
        private ArrayList m_attachmentNames;      //<<< --- for storing all attachment names - locally
        /// <summary>
        /// Used as an open-paragraph marker: every flush checks for Count == 1, then pops and emits
        /// m_strParagraph as a PARAGRAPH entry.
        /// </summary>
        private Stack m_objStackTags;
        /// <summary>
        /// HTML of the paragraph being built; set back to null after each flush, and += on null
        /// simply yields the appended text.
        /// </summary>
        private string m_strParagraph;
        public Logger.ExceptionLogger m_objLogFile;
        public string CLASS_NAME;
        /// <summary>
        /// Set to RICHTEXT when a richtext element is reached and to PLAINTEXT when a table
        /// contains image markup.
        /// </summary>
        public string m_strXMLFormat;

        /// <summary>
        /// Writes every base64 filedata payload under the document's file elements into
        /// p_AttachmentPath and returns one Attachment per written file. If a file with the same
        /// name already exists there, a numbered suffix is tried until a free name is found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList SaveAttachment(NotesSession lotusNotesSession, NotesDocument CurDocInbox, string p_AttachmentPath, string Subject)
        {
            string FUNCTION_NAME = "SaveAttachment()";
            NotesDXLExporter nde = null;
            string dxl = null;
            // Returned as-is when export or parsing fails, so the caller gets an empty list rather
            // than null.
            ArrayList messagingAttachments = new ArrayList();
            Attachment att = null;

            try
            {
                nde = lotusNotesSession.CreateDXLExporter();
                // With bitmap conversion on, Notes bitmaps appear as gif elements in the exported
                // XML.
                nde.ConvertNotesbitmapsToGIF = true;
                // Leaves the document type declaration out of the XML string that LoadXml parses
                // below.
                nde.OutputDOCTYPE = false;
                dxl = nde.Export(CurDocInbox);

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(dxl);

                // Matches file elements at any depth, not only direct children of the root.
                XmlNodeList parentNode = xmldoc.GetElementsByTagName("file");

                //Iterating node to retrieve only the child nodes
                foreach (XmlNode node in parentNode)
                {
                    // A per-element try, so one bad element (for example one without a name
                    // attribute, where .Value throws NullReferenceException) is logged and the
                    // loop moves on to the next file.
                    try
                    {
                        // Names already recorded, by this method or by readRichTextBodyContent,
                        // are skipped; the name is recorded before its data is decoded.
                        if (!m_attachmentNames.Contains(node.Attributes["name"].Value))
                        {
                            m_attachmentNames.Add(node.Attributes["name"].Value);

                            //Iterating node to retrieve only the child nodes
                            foreach (XmlNode childnode in node.ChildNodes)
                            {
                                // A fresh Attachment is created for every child, but only filedata
                                // children are filled and added to the result.
                                att = new Attachment();
                                if (childnode.Name.ToLower() == "filedata")
                                {
                                    try
                                    {
                                        if (node.Attributes["name"].Value == "ContactPhoto")
                                        {
                                            // A file literally named ContactPhoto is flagged so
                                            // callers can treat it apart from ordinary
                                            // attachments.
                                            att.AttachmentContactPhoto = true;
                                        }

                                        att.DisplayName = node.Attributes["name"].Value;
                                        att.FileName = att.DisplayName;
                                        // Malformed base64 throws FormatException, which the inner
                                        // catch logs; that attachment is then left out of the
                                        // result.
                                        Byte[] bytes = Convert.FromBase64String(childnode.InnerText);
                                        // Path.GetFileName drops any directory part of the stored
                                        // name, so the file is always written directly inside
                                        // p_AttachmentPath.
                                        string actualfilepath = Path.Combine(p_AttachmentPath, Path.GetFileName(node.Attributes["name"].Value));
                                        string fileName = Path.GetFileNameWithoutExtension(node.Attributes["name"].Value);
                                        string fileExt = Path.GetExtension(node.Attributes["name"].Value);
                                        int i = 1;
                                        // Example: if report.pdf exists, report(1).pdf is tried,
                                        // then report(2).pdf, and so on until a name is unused.
                                        while (File.Exists(actualfilepath))
                                        {
                                            actualfilepath = Path.Combine(p_AttachmentPath, fileName + "(" + i + ")" + fileExt);
                                            i++;
                                        }
                                        // WriteAllBytes creates or overwrites the target; the loop
                                        // above ensures the chosen name did not exist a moment
                                        // earlier.
                                        File.WriteAllBytes(actualfilepath, bytes);
                                        // The Attachment carries both the raw bytes and the path
                                        // where they were written.
                                        att.AsArray = bytes;
                                        att.PathName = actualfilepath;

                                        messagingAttachments.Add(att);
                                    }
                                    catch (Exception secondInnerException)
                                    {
                                        m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME + " [Inside For 2] :", secondInnerException);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception firstInnerException)
                    {
                        m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME + " [Inside For 1] :", firstInnerException);
                    }
                }

            }
            catch (Exception MExc)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME + " [Main Method] :", MExc);
            }
            finally
            {
                // The exporter is a COM object and is released whether or not the export
                // succeeded.
                if (nde != null)
                {
                    Marshal.ReleaseComObject(nde);
                    nde = null;
                }
            }

            return messagingAttachments;
        }

        /// <summary>
        /// Exports the document to DXL and hands it to decodeXMLContent, which builds the ordered
        /// body list returned through objBodyList. The return value is the shared m_attachmentNames
        /// list itself, which also holds names from earlier documents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList createDXL(string OutputDirectory, NotesSession p_objNotesSession, NotesDocument CurDocInbox, out List<BodyStructure> objBodyList)
        {
            string FUNCTION_NAME = "createDXL()";
            // objBodyList stays null if the export throws before decoding starts.
            objBodyList = null;
            NotesDXLExporter nde = null;
            string dxl = null;

            try
            {
                m_tempIndex++;
                nde = p_objNotesSession.CreateDXLExporter();
                nde.ConvertNotesbitmapsToGIF = true;
                nde.OutputDOCTYPE = false;
                dxl = nde.Export(CurDocInbox);
                Random rand = new Random();
                // rand.Next(20) yields 0 to 19, so the path passed along has the form
                // D:\Test\N.dxl, for example D:\Test\7.dxl.
                decodeXMLContent(dxl, @"D:\Test\" + rand.Next(20).ToString() + ".dxl", out objBodyList);
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
            finally
            {
                if (nde != null)
                {
                    Marshal.ReleaseComObject(nde);
                    nde = null;
                }
            }

            return m_attachmentNames;
        }

        /// <summary>
        /// Base64-decodes the text of every itemdata element in place, as UTF-8, then walks the
        /// rich-text body of the same XmlDocument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void decodeXMLContent(string XMLContent, string XMLPathToSave, out List<BodyStructure> objBodyList)
        {
            string FUNCTION_NAME = "decodeXMLContent()";
            // Left null when LoadXml throws; otherwise readRichTextBodyContent replaces it with a
            // new list.
            objBodyList = null;

            try
            {
                XmlDocument objXMLDoc = new XmlDocument();
                objXMLDoc.LoadXml(XMLContent);

                //Get only the tag you want
                XmlNodeList nodeList = objXMLDoc.GetElementsByTagName("itemdata");

                //Iterating node to decode 
                foreach (XmlNode node in nodeList)
                {
                    if (node.InnerText != "" || node.InnerText != null)
                    {
                        string EncodedMessage = node.InnerText;
                        // base64Decode returns null on bad input after logging, and that null is
                        // written back as the node text.
                        string DecodedMessage = base64Decode(EncodedMessage);
                        node.InnerText = DecodedMessage;
                    }
                }

                readRichTextBodyContent(objXMLDoc, XMLPathToSave, out objBodyList);
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
        }

        /// <summary>
        /// Records the document's attachment names, then walks every item named Body depth-first to
        /// fill objBodyList. The sequence and image counters start at 0 for each document, so the
        /// first entry gets sequence 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readRichTextBodyContent(XmlDocument objXMLDoc, string XMLPathToSave, out List<BodyStructure> objBodyList)
        {
            string FUNCTION_NAME = "readRichTextBodyContent()";
            int iBodySequence = 0;
            int inlineImgCounter = 0;
            // Created up front so entries added before a failure are still returned to the caller.
            objBodyList = new List<BodyStructure>();

            try
            {
                #region Get Attachments
                XmlNodeList attNodeList = objXMLDoc.GetElementsByTagName("file");
                //Iterating node to retrieve only the child nodes
                foreach (XmlNode node in attNodeList)
                {
                    // Keeps the list free of duplicates; an element without a name attribute
                    // throws and ends the whole method through the outer catch.
                    if (!m_attachmentNames.Contains(node.Attributes["name"].Value))
                        m_attachmentNames.Add(node.Attributes["name"].Value);
                }
                #endregion

                XmlNodeList nodeList = objXMLDoc.GetElementsByTagName("item");

                //Iterating node to retrieve only the child nodes
                foreach (XmlNode node in nodeList)
                {
                    // An item lacking a name attribute throws here; entries already added stay in
                    // objBodyList, but later items are not processed.
                    if (node.Attributes["name"].Value == "Body")
                    {
                        // Both counters are passed by ref, so numbering continues across all Body
                        // items and all recursion levels.
                        iterateNodeRecc(node, ref objBodyList, ref iBodySequence, ref inlineImgCounter);
                    }
                }

                // A paragraph still open after the last text node is closed and emitted here with
                // the next sequence number, so trailing text is not lost.
                if (m_objStackTags.Count == 1)
                {
                    BodyStructure objBodySrtuct = null;
                    m_strParagraph += "</p>";
                    m_objStackTags.Pop();
                    iBodySequence++;
                    objBodySrtuct = AddRichTextBodyContent(iBodySequence, "PARAGRAPH", m_strParagraph);
                    objBodyList.Add(objBodySrtuct);
                    m_strParagraph = null;
                }
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
        }

        /// <summary>
        /// Visits objNode's children in document order and recurses into each one. Table elements
        /// are emitted whole as HTML and not descended into. Text nodes are routed by their
        /// parent's name: image text becomes an INLINEIMAGE entry, and par/run text is added to the
        /// open paragraph. Every emitted entry takes the next value of f_iBodySequence, which keeps
        /// the list in document order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iterateNodeRecc(XmlNode objNode, ref List<BodyStructure> objBodyList, ref int f_iBodySequence, ref int f_iInlineImgCnt)
        {
            string FUNCTION_NAME = "iterateNodeRecc()";

            bool isIterateOnChildNode = true;

            try
            {
                foreach (XmlNode childnode in objNode.ChildNodes)
                {
                    if (childnode.Name.ToLower() == "richtext")
                        m_strXMLFormat = "RICHTEXT";

                    #region Table Format
                    // Reset for each child so that a table only stops descent into itself, not
                    // into its siblings.
                    isIterateOnChildNode = true;
                    //Iterating node to retrieve only the child nodes
                    if (childnode.Name.ToLower() == "table")
                    {
                        BodyStructure objBodySrtuct = null;
                        // Any open paragraph is emitted before the table so the output order
                        // matches the document order.
                        if (m_objStackTags.Count == 1)
                        {
                            m_strParagraph += "</p>";
                            m_objStackTags.Pop();
                            f_iBodySequence = f_iBodySequence + 1;
                            objBodySrtuct = AddRichTextBodyContent(f_iBodySequence, "PARAGRAPH", m_strParagraph);
                            objBodyList.Add(objBodySrtuct);
                            m_strParagraph = null;
                        }

                        isIterateOnChildNode = false;
                        // InnerXml holds the table's children without the table element itself;
                        // the element is rebuilt with fixed attributes further down.
                        string strTABLEXMLFormat = childnode.InnerXml.ToString();

                        #region Attributes Conversion
                        // These are plain case-insensitive substring replacements over the whole
                        // markup: tablecolumn becomes th, tablecell becomes td and tablerow
                        // becomes tr, in element names, attribute names and text alike.
                        strTABLEXMLFormat = Regex.Replace(strTABLEXMLFormat, @"tablecolumn", @"th", RegexOptions.IgnoreCase);
                        strTABLEXMLFormat = Regex.Replace(strTABLEXMLFormat, @"tablecell", @"td", RegexOptions.IgnoreCase);
                        strTABLEXMLFormat = Regex.Replace(strTABLEXMLFormat, @"tablerow", @"tr", RegexOptions.IgnoreCase);
                        // Deletes only the exact text useApplet="False"; the space before it
                        // stays.
                        strTABLEXMLFormat = Regex.Replace(strTABLEXMLFormat, @"useApplet=""False""", "", RegexOptions.IgnoreCase);
                        // Sizes 2pt through 16pt are all rewritten to 1pt, and larger sizes are
                        // left as they are. The opening quote in each pattern stops a short size
                        // from matching a longer one, so "2pt" does not hit "12pt".
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""2pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""3pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""4pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""5pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""6pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""7pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""8pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""9pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""10pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""11pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""12pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""13pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""14pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""15pt""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""16pt""", @"<font size=""1pt""");
                        // These strip a serif, multilingual or bold attribute only when it
                        // directly follows the normalised size with a single space. Example: <font
                        // size="12pt" name="serif"> becomes <font size="1pt" name="serif"> above
                        // and then <font size="1pt">.
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""1pt"" name=""serif""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""1pt"" name=""multilingual""", @"<font size=""1pt""");
                        strTABLEXMLFormat = strTABLEXMLFormat.Replace(@"<font size=""1pt"" style=""bold""", @"<font size=""1pt""");

                        #endregion

                        // The attribute values are written unquoted, as they appear here.
                        strTABLEXMLFormat = @"<table width=100% border=0 cellpadding=0 cellspacing=0 >" + strTABLEXMLFormat + "</table>";
                        // A table containing gif, jpeg, jpg or png markup (all-lower or all-upper
                        // case only) is not emitted. Because descent is already switched off,
                        // images inside it are not visited either, so f_iInlineImgCnt does not
                        // advance for them.
                        if (strTABLEXMLFormat.Contains(@"<gif") || strTABLEXMLFormat.Contains(@"<jpeg") || strTABLEXMLFormat.Contains(@"<jpg") || strTABLEXMLFormat.Contains(@"<png") || strTABLEXMLFormat.Contains(@"<GIF") || strTABLEXMLFormat.Contains(@"<JPEG") || strTABLEXMLFormat.Contains(@"<JPG") || strTABLEXMLFormat.Contains(@"<PNG"))
                        {
                            m_strXMLFormat = "PLAINTEXT";
                        }
                        else
                        {
                            f_iBodySequence = f_iBodySequence + 1;
                            objBodySrtuct = AddRichTextBodyContent(f_iBodySequence, "TABLE", strTABLEXMLFormat);
                            objBodyList.Add(objBodySrtuct);
                        }
                    }
                    #endregion

                    #region TEXT FORMAT
                    if (childnode.Name.ToLower() == "#text")
                    {
                        string strForReadType = childnode.ParentNode.Name.ToLower();
                        // The four parent names here match those in iterateForInlineImg, so the
                        // n-th image text node met here lines up with the n-th name saved there.
                        if (strForReadType.ToLower() == "gif" || strForReadType == "jpeg" || strForReadType.ToLower() == "jpg" || strForReadType.ToLower() == "bmp")
                            strForReadType = "INLINEIMAGE";

                        BodyStructure objBodySrtuct = null;

                        #region Read Node
                        switch (strForReadType)
                        {
                            case "INLINEIMAGE":
                                // An open paragraph is emitted first so the image entry comes
                                // after the text that preceded it.
                                if (m_objStackTags.Count == 1)
                                {
                                    m_strParagraph += "</p>";
                                    m_objStackTags.Pop();
                                    f_iBodySequence = f_iBodySequence + 1;
                                    objBodySrtuct = AddRichTextBodyContent(f_iBodySequence, "PARAGRAPH", m_strParagraph);
                                    objBodyList.Add(objBodySrtuct);
                                    m_strParagraph = null;
                                }
                                // The sequence number is used even when no saved name exists for
                                // this image, which leaves a gap. Example: with 2 saved names and
                                // 3 image nodes, the third image takes a number but adds no entry.
                                f_iBodySequence = f_iBodySequence + 1;
                                if (f_iInlineImgCnt < m_arrInlineImgNames.Count)
                                {
                                    string innerTextVal = m_arrInlineImgNames[f_iInlineImgCnt].ToString();
                                    objBodySrtuct = AddRichTextBodyContent(f_iBodySequence, "INLINEIMAGE", innerTextVal);
                                    objBodyList.Add(objBodySrtuct);
                                }
                                // Advanced for every image node, whether or not a name was found,
                                // to keep the positional match with later images.
                                f_iInlineImgCnt = f_iInlineImgCnt + 1;
                                break;
                            default:
                                if (childnode.Value != "" && childnode.Value != null)
                                {
                                    // Text inside formula elements is not body content and is
                                    // skipped.
                                    if (childnode.ParentNode.Name.ToLower() != "formula")
                                    {
                                        XmlNode parentNode = childnode.ParentNode;

                                        // Text that belongs to a new par or run closes and emits
                                        // the paragraph that is currently open before adding
                                        // anything.
                                        if ((parentNode.Name == "par" || parentNode.Name == "run") && m_objStackTags.Count == 1)
                                        {
                                            m_strParagraph += ("</p>");
                                            m_objStackTags.Pop();
                                            f_iBodySequence = f_iBodySequence + 1;
                                            objBodySrtuct = AddRichTextBodyContent(f_iBodySequence, "PARAGRAPH", m_strParagraph);
                                            objBodyList.Add(objBodySrtuct);
                                            m_strParagraph = null;
                                        }

                                        // Text whose parent is not par or run reaches the default
                                        // branch of createHTMLParagraph and is dropped.
                                        createHTMLParagraph(parentNode, childnode.InnerText);
                                    }
                                }
                                break;
                        }
                        #endregion
                    }
                    #endregion

                    // Depth-first recursion; tables are excluded here because their content was
                    // already emitted as HTML above.
                    if (childnode.HasChildNodes && isIterateOnChildNode == true)
                        iterateNodeRecc(childnode, ref objBodyList, ref f_iBodySequence, ref f_iInlineImgCnt);
                }
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
        }

        /// <summary>
        /// Packs one body entry; returns null only if the constructor or a setter throws, and
        /// callers add whatever comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BodyStructure AddRichTextBodyContent(int p_iBodySequence, string p_strBodyType, string f_strParagraph)
        {
            string FUNCTION_NAME = "AddRichTextBodyContent()";
            BodyStructure objBodySrtuct = null;
            try
            {
                objBodySrtuct = new BodyStructure();
                objBodySrtuct.BodySequence = p_iBodySequence;
                objBodySrtuct.BodyType = p_strBodyType;
                objBodySrtuct.BodyValue = f_strParagraph;

            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }

            return objBodySrtuct;
        }

        /// <summary>
        /// Adds one text fragment to m_strParagraph and pushes a marker for it. For a par parent it
        /// starts a new paragraph. For a run parent it appends, wrapping the text in a font tag
        /// built from the run's first child when that child is a font element. Text is always
        /// HTML-encoded. Other parent names add nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void createHTMLParagraph(XmlNode objParentNode, string p_strInnerText)
        {
            string FUNCTION_NAME = "createHTMLParagraph()";
            try
            {
                switch (objParentNode.Name.ToLower())
                {
                    case "par":
                        m_objStackTags.Push("<p>");
                        // Plain assignment: it replaces whatever was buffered instead of appending
                        // to it.
                        m_strParagraph = "<P>" + WebUtility.HtmlEncode(p_strInnerText);
                        break;
                    case "run":
                        m_objStackTags.Push("<p>");
                        // Only the run's first child is checked; if it is not a font element, the
                        // text is appended with no formatting.
                        XmlNode node = objParentNode.FirstChild;
                        if (node.Name.ToLower() != "font")
                        {
                            m_strParagraph += WebUtility.HtmlEncode(p_strInnerText);
                            break;
                        }

                        string strFontTag = "<font";
                        XmlAttributeCollection xAttributes = node.Attributes;
                        foreach (XmlAttribute attribute in xAttributes)
                        {
                            string strAttributeValue = attribute.Value;
                            switch (attribute.Name.ToLower())
                            {
                                case "size":
                                    // The result is always size 1 or 2. Example: "12pt" becomes
                                    // "12", which is neither 1 nor 2, so size=2; "1pt" becomes "1"
                                    // and is kept.
                                    strAttributeValue = strAttributeValue.Replace("pt", "");
                                    if (strAttributeValue != "1" && strAttributeValue != "2")
                                        strAttributeValue = "2";
                                    // Values are written unquoted; attributes not listed in this
                                    // switch are ignored.
                                    strFontTag = strFontTag + " size=" + strAttributeValue;
                                    break;
                                case "face":
                                    strFontTag = strFontTag + " face=" + strAttributeValue;
                                    break;
                                case "name":
                                    strFontTag = strFontTag + " name=" + strAttributeValue;
                                    break;
                                case "style":
                                    strFontTag = strFontTag + " style=" + strAttributeValue;
                                    break;
                                case "color":
                                    strFontTag = strFontTag + " color=" + strAttributeValue;
                                    break;

                            }

                        }
                        strFontTag += ">";
                        // WebUtility.HtmlEncode turns characters such as <, > and & into entities,
                        // so text cannot inject tags into the paragraph.
                        strFontTag = strFontTag + WebUtility.HtmlEncode(p_strInnerText) + "</font>";
                        m_strParagraph += strFontTag;
                        break;
                    default:
                        break;
                }



            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
        }

        /// <summary>
        /// Scans itemdata elements with type "19" for a MIME Content-Type header of text/plain or
        /// text/html with charset us-ascii. It adds one BodyStructure per matching item, numbered
        /// from 1, holding the text after that header.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readBodyFromXml(XmlDocument objXMLDoc, string XMLPathToSave, out List<BodyStructure> objBodyList)
        {
            string FUNCTION_NAME = "readBodyFromXml()";
            int counter = 0;
            string strBodyType = null;
            string strPartialBody = null;
            objBodyList = new List<BodyStructure>();

            try
            {
                //Get only the tag you want
                XmlNodeList nodeList = objXMLDoc.GetElementsByTagName("itemdata");

                //Iterating node to retrieve only the child nodes
                foreach (XmlNode node in nodeList)
                {
                    if (node.Attributes["type"].Value == "19")
                    {
                        if (node.InnerText != "" || node.InnerText != null)
                        {
                            // Between the semicolon and charset, the pattern allows either one
                            // whitespace character or a CRLF followed by a tab; other charsets do
                            // not match.
                            Regex regexcomp = new Regex(@"Content-Type:\s(text/plain|text/html);(\s|" + "\r\n\t" + @")charset=""us-ascii""", RegexOptions.IgnoreCase);
                            bool isMatch = regexcomp.IsMatch(node.InnerText);
                            if (isMatch)
                            {
                                counter++;
                                BodyStructure objBodySrtuct = new BodyStructure();
                                objBodySrtuct.BodySequence = counter;
                                // Match returns only the first header in the item, so each item
                                // adds at most one entry.
                                Match match = regexcomp.Match(node.InnerText);
                                getBodyPart(match, node.InnerText, out strPartialBody, out strBodyType);
                                objBodySrtuct.BodyType = strBodyType;
                                objBodySrtuct.BodyValue = strPartialBody;

                                objBodyList.Add(objBodySrtuct);
                            }
                        }
                    }
                }
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
        }

        /// <summary>
        /// Sets the body type from the matched header text and returns the rest of the source after
        /// the match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void getBodyPart(Match objMatch, string strSourceBody, out string f_strPartialBody, out string f_strPartialBodyType)
        {
            string FUNCTION_NAME = "getBodyPart()";
            // Both outputs stay null if anything below throws; the type also stays null if neither
            // Contains check succeeds.
            f_strPartialBody = null;
            f_strPartialBodyType = null;

            try
            {
                if (objMatch.Value.Contains("Content-Type: text/plain;"))
                {
                    f_strPartialBodyType = "PLAINTEXT";
                }
                else if (objMatch.Value.Contains("Content-Type: text/html;"))
                {
                    f_strPartialBodyType = "HTML";
                }

                int intBodyStart = objMatch.Index;
                // Example: a match at index 10 with length 50 makes the body start at index 60 and
                // run to the end of the item text.
                intBodyStart = intBodyStart + objMatch.Length;
                f_strPartialBody = strSourceBody.Substring(intBodyStart);
                // Example: "Hello=20world=09" becomes "Hello world", and "= " pairs are removed
                // entirely.
                f_strPartialBody = f_strPartialBody.Replace("=20", " ");
                f_strPartialBody = f_strPartialBody.Replace("= ", "");
                f_strPartialBody = f_strPartialBody.Replace("=09", "");
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
        }

        /// <summary>
        /// Exports the document and saves each inline image in its Body item to p_AttachmentPath.
        /// It returns the full paths, and the names are also recorded in m_arrInlineImgNames for
        /// createDXL to use later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArrayList GetInlineImages(NotesSession p_objLotusNotesSession, NotesDocument docMailDoc, string p_AttachmentPath)
        {
            string FUNCTION_NAME = "GetInlineImages()";
            NotesDXLExporter nde = null;
            string dxl = null;
            ArrayList inlineImageList = new ArrayList();

            try
            {
                nde = p_objLotusNotesSession.CreateDXLExporter();
                nde.ConvertNotesbitmapsToGIF = true;
                nde.OutputDOCTYPE = false;
                dxl = nde.Export(docMailDoc);
                inlineImageList = parseInlineImages(dxl, p_AttachmentPath);
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
            finally
            {
                if (nde != null)
                {
                    Marshal.ReleaseComObject(nde);
                    nde = null;
                }
            }

            return inlineImageList;
        }

        /// <summary>
        /// Loads the DXL and hands every item named Body to iterateForInlineImg; a parse failure
        /// returns an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList parseInlineImages(string str_dxlContent, string p_AttachmentPath)
        {
            string FUNCTION_NAME = "parseInlineImages()";
            ArrayList objListOfInlineImgs = new ArrayList();

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(str_dxlContent);
                XmlNodeList parentNode = xmldoc.GetElementsByTagName("item");

                foreach (XmlNode node in parentNode)
                {
                    // An item without a name attribute throws here, which stops the scan of all
                    // remaining items.
                    if (node.Attributes["name"].Value == "Body")
                    {
                        iterateForInlineImg(node, str_dxlContent, p_AttachmentPath, ref objListOfInlineImgs);
                    }
                }
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
            return objListOfInlineImgs;
        }

        /// <summary>
        /// Depth-first walk of the same shape as iterateNodeRecc, but it descends into every child,
        /// including tables. Each text node under a gif, jpeg, jpg or bmp element is decoded and
        /// saved as InlineImage&lt;n&gt;.&lt;element name&gt;.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void iterateForInlineImg(XmlNode objNode, string str_dxlContent, string p_AttachmentPath, ref ArrayList objListOfInlineImgs)
        {
            string FUNCTION_NAME = "iterateForInlineImg()";
            string strInlineImgBase64 = null;

            try
            {
                foreach (XmlNode childnode in objNode.ChildNodes)
                {
                    if (childnode.Name.ToLower() == "#text")
                    {
                        string strForReadType = childnode.ParentNode.Name.ToLower();
                        if (strForReadType.ToLower() == "gif" || strForReadType.ToLower() == "jpeg" || strForReadType.ToLower() == "jpg" || strForReadType.ToLower() == "bmp")
                        {
                            if (childnode.Value != null || childnode.Value != "")
                            {
                                m_InlineImgCnt++;
                                // Example: the third image overall, found under a jpeg element, is
                                // saved as InlineImage3.jpeg.
                                string strInlineImgName = "InlineImage" + m_InlineImgCnt.ToString() + "." + strForReadType;
                                strInlineImgBase64 = childnode.Value;
                                // Base64ToImage returns null on bad data; Save then throws, which
                                // the inner catch logs.
                                Image objInlineImg = Base64ToImage(strInlineImgBase64);
                                try
                                {
                                    objInlineImg.Save(Path.Combine(p_AttachmentPath, strInlineImgName));
                                    objListOfInlineImgs.Add(Path.Combine(p_AttachmentPath, strInlineImgName));
                                    // The path and name are recorded only after a successful save,
                                    // so a failed image adds no entry to either list.
                                    m_arrInlineImgNames.Add(strInlineImgName);
                                }
                                catch (Exception objInnerEx)
                                {
                                    m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME + " [SaveImgToAppPath]", objInnerEx);
                                }
                                finally
                                {
                                    // Disposing frees the GDI+ image once it has been written to
                                    // disk.
                                    if (objInlineImg != null)
                                        objInlineImg.Dispose();
                                }
                            }
                        }
                    }

                    if (childnode.HasChildNodes)
                        iterateForInlineImg(childnode, str_dxlContent, p_AttachmentPath, ref objListOfInlineImgs);
                }
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME + " [Main Method]", lFunctionException);
            }
        }

        ///Reading from Plain text format - Specially to read Inline images only
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ArrayList parseXMLDoc(string str_dxlContent, string p_AttachmentPath)
        {
            // Saves images from gif elements whose originalformat is notesbitmap, and from all
            // jpeg elements, wherever they sit in the document. Names come from the shared
            // counter, and the names and paths are recorded as in iterateForInlineImg. All gif
            // images are handled before any jpeg image, so their numbering follows type first and
            // document order second.
            string FUNCTION_NAME = "parseXMLDoc()";
            ArrayList objListOfInlineImgs = new ArrayList();
            string strInlineImgBase64 = null;

            try
            {
                //Get all inline images
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(str_dxlContent);
                XmlNodeList objGIFInlineImgs = xmldoc.GetElementsByTagName("gif");
                XmlNodeList objJPEGInlineImgs = xmldoc.GetElementsByTagName("jpeg");

                foreach (XmlNode gifItems in objGIFInlineImgs)
                {
                    // A gif element without an originalformat attribute throws here, and the outer
                    // catch then ends both loops.
                    if (gifItems.Attributes["originalformat"].Value == "notesbitmap")
                    {
                        m_InlineImgCnt++;
                        string strInlineImgName = "InlineImage" + m_InlineImgCnt.ToString() + ".gif";
                        strInlineImgBase64 = gifItems.InnerText;
                        Image objInlineImg = Base64ToImage(strInlineImgBase64);
                        try
                        {
                            objInlineImg.Save(Path.Combine(p_AttachmentPath, strInlineImgName));
                            objListOfInlineImgs.Add(Path.Combine(p_AttachmentPath, strInlineImgName));
                            m_arrInlineImgNames.Add(strInlineImgName);
                        }
                        catch (Exception objInnerEx)
                        {
                            m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME + " [For Loop 1] :", objInnerEx);
                        }
                    }
                }

                foreach (XmlNode jpegItem in objJPEGInlineImgs)
                {
                    m_InlineImgCnt++;
                    string strInlineImgName = "InlineImage" + m_InlineImgCnt.ToString() + ".jpeg";
                    strInlineImgBase64 = jpegItem.InnerText;
                    Image objInlineImg = Base64ToImage(strInlineImgBase64);
                    try
                    {
                        objInlineImg.Save(Path.Combine(p_AttachmentPath, strInlineImgName));
                        objListOfInlineImgs.Add(Path.Combine(p_AttachmentPath, strInlineImgName));
                        m_arrInlineImgNames.Add(strInlineImgName);
                    }
                    catch (Exception objInnerEx)
                    {
                        m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME + " [For Loop 2] :", objInnerEx);
                    }
                }
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }

            return objListOfInlineImgs;
        }

        /// <summary>
        /// Base64-decodes data and interprets the bytes as UTF-8; returns null after logging when
        /// the input is not valid base64.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string base64Decode(string data)
        {
            string FUNCTION_NAME = "base64Decode()";
            string DecodedMessage = null;
            try
            {
                // A default UTF8Encoding does not throw on bad byte sequences; it turns them into
                // the replacement character instead.
                UTF8Encoding encoder = new UTF8Encoding();
                System.Text.Decoder utf8Decode = encoder.GetDecoder();

                byte[] todecode_byte = Convert.FromBase64String(data);
                // GetCharCount sizes the buffer exactly, so GetChars fills it with no spare slots.
                int charCount = utf8Decode.GetCharCount(todecode_byte, 0, todecode_byte.Length);
                char[] decoded_char = new char[charCount];
                utf8Decode.GetChars(todecode_byte, 0, todecode_byte.Length, decoded_char, 0);
                DecodedMessage = new String(decoded_char);
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }
            return DecodedMessage;
        }

        /// <summary>
        /// Decodes base64 into a GDI+ Image; returns null after logging when the data is not base64
        /// or not a recognised image format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Image Base64ToImage(string base64String)
        {
            string FUNCTION_NAME = "Base64ToImage()";
            Image image = null;
            try
            {
                // Convert Base64 String to byte[]
                byte[] imageBytes = Convert.FromBase64String(base64String);
                // The stream is not disposed here, because an Image created from a stream needs
                // that stream for the image's lifetime.
                MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

                // Convert byte[] to Image
                ms.Write(imageBytes, 0, imageBytes.Length);
                // The second argument asks GDI+ to apply any color-management data embedded in the
                // image.
                image = Image.FromStream(ms, true);
            }
            catch (Exception lFunctionException)
            {
                m_objLogFile.LogError(CLASS_NAME, FUNCTION_NAME, lFunctionException);
            }

            return image;
        }

        /// <summary>
        /// Starts every instance with empty lists, zeroed counters and no open paragraph, and names
        /// the logger after this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ReadDXLClass()
        {
            m_tempIndex = 0;
            m_InlineImgCnt = 0;
            m_arrInlineImgNames = new ArrayList();
            m_attachmentNames = new ArrayList();
            m_objStackTags = new Stack();
            m_strParagraph = null;
            m_objLogFile = new Logger.ExceptionLogger("ReadDXLClass");
            CLASS_NAME = "ReadDXLClass Class -> ";
            m_strXMLFormat = null;
        }
    }
}
