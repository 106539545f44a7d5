/*
 * Edits a Word package entirely in memory: open(fileName) copies the file into a MemoryStream and
 * opens that copy for editing, open() builds an empty package, and saveAs clones the package to a
 * path while the in-memory document stays open. Almost every edit first finds a paragraph by
 * searching all paragraphs in document order, including those inside table cells, and takes the
 * first whose joined run text contains the key. Text replacement then rewrites that paragraph as a
 * single run. SplitDocument returns Section objects that point at live elements of this document.
 * AddCloneSection, DeleteSection and the SaveSectionToFile overloads act on those elements, so a
 * Section must be used while its document is still open and unchanged in structure. Nearly every
 * member reaches Body, so open must be called first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using telrara.Report;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;

namespace telrara.Spire.Report
{
    /// <summary>
    /// A Word (.docx) report filled by keys: the text "&lt;key&gt;" in a paragraph is replaced by
    /// text, or the paragraph by a table or an image. The document is held in memory; saveAs
    /// writes it. A template is split into its Word sections; a section holding
    /// &lt;scenario_name&gt;, &lt;variant_name&gt; or &lt;room_name&gt; is repeated per scenario,
    /// variant or room. Unless set, the Is*Insert flags tell whether the document still holds the
    /// caption key of those insertions (charts, images, external images, the FDS source appendix),
    /// which the report settings remove when they are off.
    /// </summary>
    public class CWordDocument : IWordDocument
    {
        /// <summary>
        /// A section of a template: its blocks and the section properties that end it.
        /// </summary>
        private class Section
        {
            /// <summary>
            /// The document whose elements Blocks holds. AddCloneSection reads its styles,
            /// numbering and page setup from here, so that document must still be open when the
            /// section is added elsewhere.
            /// </summary>
            public CWordDocument Source;
            /// <summary>
            /// These are the source document's own elements, not copies, so removing them changes
            /// that document.
            /// </summary>
            public List<OpenXmlElement> Blocks = new List<OpenXmlElement>();
        }

        /// <summary>
        /// English Metric Units per centimetre as used by DrawingML, from 914400 per inch divided
        /// by 2.54. For example, 10 cm gives 3,600,000.
        /// </summary>
        private const long EmuPerCm = 360000;
        private MemoryStream _stream;
        private WordprocessingDocument _document;
        /// <summary>
        /// Gives each inserted picture a distinct id within this instance. Neither open nor close
        /// resets it, so ids keep rising across documents handled by the same object.
        /// </summary>
        private int _pictureId;

        public string OutputFileName { get; set; }
        /// <summary>
        /// Null means not set, so the matching getter searches the current text each time it is
        /// read. Its answer therefore changes once the caption key has been replaced or removed.
        /// </summary>
        private bool? _isGraphicsInsert, _isImagesInsert, _isExternImagesInsert, _isSourceFDSInsert;

        public bool IsGraphicsInsert
        {
            get { return _isGraphicsInsert ?? (KeyExist("<chart_velbelia_name>") || KeyExist("<chart_evac_name>")); }
            set { _isGraphicsInsert = value; }
        }

        public bool IsImagesInsert
        {
            get { return _isImagesInsert ?? KeyExist("<image_name>"); }
            set { _isImagesInsert = value; }
        }

        public bool IsExternImagesInsert
        {
            get { return _isExternImagesInsert ?? (KeyExist("<image_extern_velbelia_name>") || KeyExist("<image_extern_evac_name>")); }
            set { _isExternImagesInsert = value; }
        }

        public bool IsSourceFDSInsert
        {
            get { return _isSourceFDSInsert ?? KeyExist("<appendix_name>"); }
            set { _isSourceFDSInsert = value; }
        }

        private Body Body
        {
            // Throws if no document is open, because close sets _document to null.
            get { return _document.MainDocumentPart.Document.Body; }
        }

        public void open(string fileName)
        {
            // Releases any previously opened package and stream before replacing them.
            close();
            _stream = new MemoryStream();
            // Edits go to this in-memory copy, so the source file is only read here and is never
            // written by open.
            using (FileStream file = File.OpenRead(fileName))
                file.CopyTo(_stream);
            _document = WordprocessingDocument.Open(_stream, true);
        }

        public void open()
        {
            close();
            _stream = new MemoryStream();
            // The new package has only a main part with an empty body and no styles or numbering
            // parts. AddCloneSection and SetStyles add those parts on demand.
            _document = WordprocessingDocument.Create(_stream, WordprocessingDocumentType.Document);
            _document.AddMainDocumentPart().Document = new Document(new Body());
        }

        public void save()
        {
            // OutputFileName has to be set before save is called.
            saveAs(OutputFileName);
        }

        public void saveAs(string fileName)
        {
            // Writes the edited main part into the in-memory package so that the copy made by
            // Clone contains the latest edits.
            _document.MainDocumentPart.Document.Save();
            // Clone writes a copy of the whole package to fileName. Disposing the copy finishes
            // that file, while _document stays open for further edits and saves.
            using (WordprocessingDocument copy = _document.Clone(fileName))
            {
            }
        }

        public void close()
        {
            // The package is disposed before the stream it uses. Setting both fields to null
            // afterwards makes close safe to call again and lets open run on a closed instance.
            if (_document != null)
                _document.Dispose();
            if (_stream != null)
                _stream.Dispose();
            _document = null;
            _stream = null;
        }

        public void Dispose()
        {
            close();
        }

        #region Sections

        public List<WordDocumentSectionContainer> SplitDocument()
        {
            List<WordDocumentSectionContainer> sections = new List<WordDocumentSectionContainer>();
            Section section = new Section() { Source = this };
            // Only top-level body children are walked, so a table is one block and paragraphs
            // inside it never end a section.
            foreach (OpenXmlElement block in Body.ChildElements)
            {
                // The body-level section properties describe the last section's page setup. They
                // are left out of the blocks, which is why AddCloneSection copies them separately.
                if (block is SectionProperties)
                    continue;
                section.Blocks.Add(block);
                Paragraph paragraph = block as Paragraph;
                // A paragraph whose properties hold section properties ends a Word section and
                // stays as that section's last block. For example, body [p1, p2 with section
                // break, table, p3, final properties] gives sections [p1, p2] and [table, p3].
                if (paragraph != null && paragraph.ParagraphProperties != null && paragraph.ParagraphProperties.SectionProperties != null)
                {
                    sections.Add(new WordDocumentSectionContainer(section, getSectionType(section)));
                    section = new Section() { Source = this };
                }
            }
            // Blocks after the last section break form the final section. An empty body gives an
            // empty list.
            if (section.Blocks.Count > 0)
                sections.Add(new WordDocumentSectionContainer(section, getSectionType(section)));
            return sections;
        }

        private static WordDocumentSectionContainer.SectionTypes getSectionType(Section section)
        {
            // The check order sets precedence. A section holding both <scenario_name> and
            // <room_name> is typed Scenario.
            string text = string.Concat(section.Blocks.Select(block => block.InnerText));
            if (text.Contains("<scenario_name>"))
                return WordDocumentSectionContainer.SectionTypes.Scenario;
            if (text.Contains("<variant_name>"))
                return WordDocumentSectionContainer.SectionTypes.Variant;
            if (text.Contains("<room_name>"))
                return WordDocumentSectionContainer.SectionTypes.Room;
            return WordDocumentSectionContainer.SectionTypes.Other;
        }

        /// <summary>
        /// Adds a copy of a section of another document at the given block index, at the end when
        /// the index is left out or negative. The first section added brings its document's styles,
        /// numbering and page setup.
        /// </summary>
        public void AddCloneSection(object section, int index = -1)
        {
            // Anything other than a Section produced by SplitDocument is ignored.
            Section source = section as Section;
            if (source == null)
                return;
            MainDocumentPart main = _document.MainDocumentPart;
            MainDocumentPart sourceMain = source.Source._document.MainDocumentPart;
            // Styles and numbering are copied only while this document has none. The first section
            // added therefore decides them, and later sections bring neither.
            if (main.StyleDefinitionsPart == null && sourceMain.StyleDefinitionsPart != null)
                main.AddNewPart<StyleDefinitionsPart>().Styles = (Styles)sourceMain.StyleDefinitionsPart.Styles.CloneNode(true);
            if (main.NumberingDefinitionsPart == null && sourceMain.NumberingDefinitionsPart != null)
                main.AddNewPart<NumberingDefinitionsPart>().Numbering = (Numbering)sourceMain.NumberingDefinitionsPart.Numbering.CloneNode(true);
            // Uses the source body's final page setup, not a section break inside the section's
            // own blocks.
            SectionProperties pageSetup = source.Source.Body.Elements<SectionProperties>().LastOrDefault();
            // Added only when this body has no body-level section properties yet. Appending keeps
            // them as the body's last child, where the schema requires them.
            if (Body.Elements<SectionProperties>().FirstOrDefault() == null && pageSetup != null)
                Body.AppendChild(pageSetup.CloneNode(true));

            // The index counts body blocks with the body-level section properties left out.
            List<OpenXmlElement> blocks = Body.ChildElements.Where(block => !(block is SectionProperties)).ToList();
            // A negative or too large index anchors before the final section properties, so the
            // clones land at the end of the content. For example, with blocks [a, b, c, d] an
            // index of 2 puts the section between b and c.
            OpenXmlElement before = index >= 0 && index < blocks.Count ? blocks[index] : Body.Elements<SectionProperties>().FirstOrDefault();
            foreach (OpenXmlElement block in source.Blocks)
            {
                // Each block is deep-cloned, so the source document is left untouched. Inserting
                // every clone before the same anchor keeps the source order.
                OpenXmlElement clone = block.CloneNode(true);
                if (before != null)
                    Body.InsertBefore(clone, before);
                else
                    Body.AppendChild(clone);
            }
        }

        public bool SaveSectionToFile(string file_name, string section_key)
        {
            // Takes the first section that has any block containing section_key. If none matches,
            // section is null and the method returns false.
            Section section = SplitDocument().Select(container => (Section)container.Section)
                .FirstOrDefault(s => s.Blocks.Any(block => block.InnerText.Contains(section_key)));
            return saveSection(file_name, section);
        }

        public bool SaveSectionToFile(string file_name, int section_no)
        {
            List<WordDocumentSectionContainer> sections = SplitDocument();
            // An out-of-range number returns false without creating a file.
            return section_no >= 0 && section_no < sections.Count && saveSection(file_name, (Section)sections[section_no].Section);
        }

        private static bool saveSection(string file_name, Section section)
        {
            if (section == null)
                return false;
            // A blank document receives the section together with its source's styles, numbering
            // and page setup. It is written to the file and then disposed.
            using (CWordDocument document = new CWordDocument())
            {
                document.open();
                document.AddCloneSection(section);
                document.saveAs(file_name);
            }
            return true;
        }

        public List<object> GetStyles()
        {
            StyleDefinitionsPart part = _document.MainDocumentPart.StyleDefinitionsPart;
            // Returns clones so the caller's list never holds elements that are still attached to
            // this document. Without a styles part the list is empty.
            return part == null ? new List<object>() : part.Styles.Elements<Style>().Select(style => (object)style.CloneNode(true)).ToList();
        }

        public void SetStyles(List<object> styles)
        {
            MainDocumentPart main = _document.MainDocumentPart;
            if (main.StyleDefinitionsPart == null)
                main.AddNewPart<StyleDefinitionsPart>().Styles = new Styles();
            Styles target = main.StyleDefinitionsPart.Styles;
            foreach (Style style in styles.OfType<Style>())
            {
                // A style with the same StyleId is removed and the new one is appended at the end.
                // If the list holds the same id twice, the later entry wins.
                Style existing = target.Elements<Style>().FirstOrDefault(s => s.StyleId == style.StyleId);
                if (existing != null)
                    existing.Remove();
                // Appends a clone, so the same list can be applied to several documents.
                target.AppendChild(style.CloneNode(true));
            }
        }

        public void DeleteSection(object section)
        {
            Section source = section as Section;
            if (source != null)
                source.Blocks.ForEach(block => block.Remove());
        }

        public void AddVersion()
        {
            appendParagraph(versionText());
        }

        public void AddVersionToProperties()
        {
            // Stored in the package properties and written out on the next saveAs.
            _document.PackageProperties.Version = versionText();
        }

        private static string versionText()
        {
            // Produces the program name, a space, then the version. With both parameters missing
            // the result is a single space.
            return Buses.ParameterBus.getParameter<string>("ProgramName", string.Empty) + " " + Buses.ParameterBus.getParameter<string>("ProgramVersionString", string.Empty);
        }

        #endregion

        #region Text

        private IEnumerable<Paragraph> paragraphs()
        {
            // Descendants includes paragraphs in tables, text boxes and other containers, in
            // document order. ToList takes a snapshot, so callers can change the body while they
            // loop.
            return Body.Descendants<Paragraph>().ToList();
        }

        private Paragraph findParagraph(string key)
        {
            // InnerText joins the text of all runs, so a key that Word split across several runs
            // still matches.
            return paragraphs().FirstOrDefault(p => p.InnerText.Contains(key));
        }

        public bool KeyExist(string key)
        {
            return findParagraph(key) != null;
        }

        public int GetTextIndex(string key)
        {
            Paragraph paragraph = findParagraph(key);
            // The index is counted over all paragraphs, including those in table cells. It is -1
            // when the key is absent.
            return paragraph == null ? -1 : paragraphs().ToList().IndexOf(paragraph);
        }

        /// <summary>
        /// The keys ("&lt;...&gt;") left in the document.
        /// </summary>
        public List<string> GetKeysLeak()
        {
            List<string> keys = new List<string>();
            foreach (Paragraph paragraph in paragraphs())
            {
                string text = paragraph.InnerText;
                // Tries every '<' as a possible key start, including one that sits inside an
                // earlier candidate.
                for (int start = text.IndexOf('<'); start >= 0; start = text.IndexOf('<', start + 1))
                {
                    int end = text.IndexOf('>', start);
                    // Counts a candidate only if a '>' follows, at least one character lies
                    // between the brackets and none of them is a space. For "a <b> <c d> <>" only
                    // "<b>" is kept.
                    if (end > start + 1 && !text.Substring(start + 1, end - start - 1).Contains(' '))
                        keys.Add(text.Substring(start, end - start + 1));
                }
            }
            // Returns each key once, in order of first appearance.
            return keys.Distinct().ToList();
        }

        /// <summary>
        /// Puts the paragraph's text, with the key replaced, into its first run; a line break in the
        /// new text starts a new line.
        /// </summary>
        private static void replaceInParagraph(Paragraph paragraph, string key, string newText, bool isFirstOnly = false)
        {
            string text = paragraph.InnerText;
            int index = text.IndexOf(key, StringComparison.Ordinal);
            if (index < 0)
                return;
            // A null newText counts as empty. With isFirstOnly only the first occurrence changes;
            // otherwise every occurrence does.
            text = isFirstOnly ? text.Remove(index, key.Length).Insert(index, newText ?? string.Empty) : text.Replace(key, newText ?? string.Empty);
            List<Run> runs = paragraph.Descendants<Run>().ToList();
            // The whole new text takes the formatting of the first run that holds text. Every
            // other run is removed, including any that held drawings or breaks, and the new run is
            // appended at the end of the paragraph.
            Run first = runs.FirstOrDefault(r => r.Elements<Text>().Any()) ?? new Run();
            // The properties are cloned because an element that still has a parent cannot be
            // appended to another run.
            RunProperties properties = first.RunProperties == null ? null : (RunProperties)first.RunProperties.CloneNode(true);
            runs.ForEach(r => r.Remove());
            paragraph.AppendChild(createRun(text, properties));
        }

        private static Run createRun(string text, RunProperties properties = null)
        {
            Run run = new Run();
            if (properties != null)
                run.AppendChild(properties);
            // CRLF is normalised first so that "a\r\nb" becomes two lines without a stray '\r'.
            string[] lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                // "a\nb" becomes Text "a", a Break, then Text "b". Preserve keeps leading and
                // trailing spaces that Word would otherwise drop.
                if (i > 0)
                    run.AppendChild(new Break());
                run.AppendChild(new Text(lines[i]) { Space = SpaceProcessingModeValues.Preserve });
            }
            return run;
        }

        public void replaceText(string replacedText, string newText)
        {
            foreach (Paragraph paragraph in paragraphs().Where(p => p.InnerText.Contains(replacedText)))
                replaceInParagraph(paragraph, replacedText, newText);
        }

        public void replaceKeyTextFirst(string replacedText, string newText)
        {
            Paragraph paragraph = findParagraph(replacedText);
            if (paragraph != null)
                replaceInParagraph(paragraph, replacedText, newText, true);
        }

        /// <summary>
        /// As replaceText; a power written "x^y" gets y as a superscript.
        /// </summary>
        public void replaceTextPow(string replacedText, string newText)
        {
            // The snapshot is taken before any paragraph changes.
            foreach (Paragraph paragraph in paragraphs().Where(p => p.InnerText.Contains(replacedText)).ToList())
            {
                replaceInParagraph(paragraph, replacedText, newText);
                // replaceInParagraph has just appended the rewritten text as the paragraph's last
                // direct run.
                Run run = paragraph.Elements<Run>().Last();
                // "m^2 and s^-1" splits into ["m", "2 and s", "-1"]. The output is "m",
                // superscript "2", " and s", superscript "-1", so each power ends at the first
                // space. These new runs carry no run properties, so the formatting kept by
                // replaceInParagraph does not apply to them.
                string[] parts = run.InnerText.Split('^');
                if (parts.Length < 2)
                    continue;
                run.Remove();
                paragraph.AppendChild(createRun(parts[0]));
                foreach (string part in parts.Skip(1))
                {
                    int end = part.IndexOf(' ');
                    string power = end < 0 ? part : part.Substring(0, end);
                    paragraph.AppendChild(createRun(power, new RunProperties(new VerticalTextAlignment() { Val = VerticalPositionValues.Superscript })));
                    if (end >= 0)
                        paragraph.AppendChild(createRun(part.Substring(end)));
                }
            }
        }

        private Paragraph newParagraphLike(Paragraph like, string text)
        {
            Paragraph paragraph = new Paragraph();
            if (like != null && like.ParagraphProperties != null)
            {
                ParagraphProperties properties = (ParagraphProperties)like.ParagraphProperties.CloneNode(true);
                // The cloned properties lose any section break, so the new paragraph does not
                // start a new section.
                properties.SectionProperties?.Remove();
                paragraph.AppendChild(properties);
            }
            Run likeRun = like == null ? null : like.Descendants<Run>().FirstOrDefault();
            // The new paragraph takes the run formatting of the first run in the model paragraph.
            paragraph.AppendChild(createRun(text, likeRun == null || likeRun.RunProperties == null ? null : (RunProperties)likeRun.RunProperties.CloneNode(true)));
            return paragraph;
        }

        public void insertTextPrev(string replacedText, string newText)
        {
            insertTextPrev(replacedText, newText, replacedText);
        }

        public void insertTextPrev(string replacedText, string newText, string set_style_as_this_text)
        {
            Paragraph paragraph = findParagraph(replacedText);
            if (paragraph != null)
                paragraph.InsertBeforeSelf(newParagraphLike(findParagraph(set_style_as_this_text) ?? paragraph, newText));
        }

        public void insertTextNext(string replacedText, string newText)
        {
            Paragraph paragraph = findParagraph(replacedText);
            if (paragraph != null)
                paragraph.InsertAfterSelf(newParagraphLike(paragraph, newText));
        }

        /// <summary>
        /// offset counts the blocks after the key's paragraph: 0 puts the copy right after it.
        /// </summary>
        private void insertAt(Paragraph paragraph, OpenXmlElement block, int offset)
        {
            OpenXmlElement after = paragraph;
            // The walk stops at the last sibling, so an offset that is too large places the block
            // at the end of the container. Inside a table cell it stays within that cell. For
            // example, offset 2 places it after the second block that follows.
            for (int i = 0; i < offset && after.NextSibling() != null; i++)
                after = after.NextSibling();
            after.InsertAfterSelf(block);
        }

        public void insertCloneParagraphTo(string src, int offset)
        {
            Paragraph paragraph = findParagraph(src);
            if (paragraph != null)
                insertAt(paragraph, paragraph.CloneNode(true), offset);
        }

        public void insertCloneParagraphToAndReplaceText(string replacedText, string newText, int offset)
        {
            Paragraph paragraph = findParagraph(replacedText);
            if (paragraph == null)
                return;
            // Only the clone gets the new text. The original keeps the key, so a later search
            // finds the original again.
            Paragraph clone = (Paragraph)paragraph.CloneNode(true);
            replaceInParagraph(clone, replacedText, newText);
            insertAt(paragraph, clone, offset);
        }

        public void insertEmptyCloneParagraphToAndReplaceText(string replacedText, string newText, int offset)
        {
            Paragraph paragraph = findParagraph(replacedText);
            // The new paragraph keeps the key paragraph's formatting but holds only newText.
            if (paragraph != null)
                insertAt(paragraph, newParagraphLike(paragraph, newText), offset);
        }

        public void CloneBlock(string key1, string key2)
        {
            List<OpenXmlElement> block = getBlock(key1, key2);
            if (block.Count == 0)
                return;
            // Each clone goes after the previous one, so [A, B, C] becomes A B C A' B' C'. The
            // list is a snapshot, so the insertions do not change what is iterated.
            OpenXmlElement after = block.Last();
            foreach (OpenXmlElement element in block)
            {
                OpenXmlElement clone = element.CloneNode(true);
                after.InsertAfterSelf(clone);
                after = clone;
            }
        }

        /// <summary>
        /// The body blocks from the one holding key_start to the one holding key_end.
        /// </summary>
        private List<OpenXmlElement> getBlock(string key_start, string key_end)
        {
            // Only top-level blocks are searched, so a key inside a table selects the whole table.
            List<OpenXmlElement> blocks = Body.ChildElements.ToList();
            int start = blocks.FindIndex(block => block.InnerText.Contains(key_start));
            // The end search starts at the start block, so one block containing both keys forms
            // the whole range. If either key is missing the list is empty and callers do nothing.
            int end = start < 0 ? -1 : blocks.FindIndex(start, block => block.InnerText.Contains(key_end));
            return end < 0 ? new List<OpenXmlElement>() : blocks.GetRange(start, end - start + 1);
        }

        public void removeBlock(string key_start, string key_end)
        {
            getBlock(key_start, key_end).ForEach(block => block.Remove());
        }

        public void removeParagraph(string keyText, int countBefore)
        {
            removeParagraph(keyText, countBefore, 0);
        }

        public void removeParagraph(string keyText, int countBefore, int countAfter)
        {
            Paragraph paragraph = findParagraph(keyText);
            if (paragraph == null)
                return;
            List<OpenXmlElement> removed = new List<OpenXmlElement>() { paragraph };
            // removed already holds the key paragraph, so this loop adds exactly countBefore
            // preceding blocks, or fewer at the start. For example, countBefore 2 adds two blocks
            // before the Count check stops at 3.
            for (OpenXmlElement e = paragraph.PreviousSibling(); e != null && removed.Count <= countBefore; e = e.PreviousSibling())
                removed.Add(e);
            // Stops at the body's section properties, so the page setup is never removed.
            for (OpenXmlElement e = paragraph.NextSibling(); e != null && countAfter > 0 && !(e is SectionProperties); e = e.NextSibling(), countAfter--)
                removed.Add(e);
            removed.ForEach(e => e.Remove());
        }

        public void removeTable(string keyText, bool isRemovePreviousParagraph)
        {
            // Removes the key's paragraph and, when the flag is set, the single block just before
            // it.
            removeParagraph(keyText, isRemovePreviousParagraph ? 1 : 0);
        }

        public void replaceTable(string keyText, string text)
        {
            Paragraph paragraph = findParagraph(keyText);
            // The paragraph's whole text serves as the key, so the entire paragraph text becomes
            // text in one run.
            if (paragraph != null)
                replaceInParagraph(paragraph, paragraph.InnerText, text);
        }

        public void updateTableOfContents()
        {
            DocumentSettingsPart settings = _document.MainDocumentPart.DocumentSettingsPart ?? _document.MainDocumentPart.AddNewPart<DocumentSettingsPart>();
            if (settings.Settings == null)
                settings.Settings = new Settings();
            // Any existing flag is removed first, so exactly one flag remains. It tells Word to
            // update fields such as the table of contents when the file is opened.
            settings.Settings.RemoveAllChildren<UpdateFieldsOnOpen>();
            settings.Settings.AppendChild(new UpdateFieldsOnOpen() { Val = true });
        }

        private void appendParagraph(string text)
        {
            Paragraph paragraph = new Paragraph(createRun(text));
            // Inserting before the body-level section properties keeps them as the body's last
            // child.
            SectionProperties last = Body.Elements<SectionProperties>().FirstOrDefault();
            if (last != null)
                Body.InsertBefore(paragraph, last);
            else
                Body.AppendChild(paragraph);
        }

        #endregion

        #region Files

        public void InsertTextFromFile(string fileName)
        {
            // Each line becomes an unstyled paragraph at the end of the content.
            foreach (string line in File.ReadAllLines(fileName))
                appendParagraph(line);
        }

        /// <summary>
        /// The key becomes val and the lines of the text file follow as paragraphs.
        /// </summary>
        public void replaceTextAndInsertPlainFileContent(string key, string val, string fileName)
        {
            Paragraph paragraph = findParagraph(key);
            if (paragraph == null)
                return;
            // The key's paragraph stays, with val in place of the key. The file's lines follow it
            // in their original order.
            replaceInParagraph(paragraph, key, val);
            OpenXmlElement after = paragraph;
            foreach (string line in File.ReadAllLines(fileName))
            {
                Paragraph lineParagraph = new Paragraph(createRun(line));
                after.InsertAfterSelf(lineParagraph);
                after = lineParagraph;
            }
        }

        /// <summary>
        /// The key's paragraph becomes the body of another .docx.
        /// </summary>
        public void replaceDOCXFileContent(string key, string fileName)
        {
            Paragraph paragraph = findParagraph(key);
            if (paragraph == null)
                return;
            using (CWordDocument content = new CWordDocument())
            {
                content.open(fileName);
                // Only body elements are copied; the other file's style and numbering parts are
                // not. The clones are independent of that file, which is disposed afterwards.
                foreach (OpenXmlElement block in content.Body.ChildElements.Where(block => !(block is SectionProperties)))
                    paragraph.InsertBeforeSelf(block.CloneNode(true));
            }
            // The whole key paragraph goes, together with any other text it held.
            paragraph.Remove();
        }

        #endregion

        #region Objects

        public bool add(IReportObject reportObject)
        {
            // Tables and images look up their own key paragraph, so they are handled before the
            // shared search.
            if (reportObject is CReportTable)
                return addTable((CReportTable)reportObject);
            if (reportObject is CReportImage)
                return addImage((CReportImage)reportObject);
            // A null object, or a key that is not found, returns false.
            Paragraph paragraph = reportObject == null ? null : findParagraph(reportObject.ReplaceKey);
            if (paragraph == null)
                return false;
            if (reportObject is CReportText)
                replaceText(reportObject.ReplaceKey, ((CReportText)reportObject).Content);
            else if (reportObject is CReportBreakPage)
            {
                // The key is removed and a page break run is appended at the end of the paragraph.
                // Other object types that reach this point change nothing but still return true.
                replaceInParagraph(paragraph, reportObject.ReplaceKey, string.Empty);
                paragraph.AppendChild(new Run(new Break() { Type = BreakValues.Page }));
            }
            return true;
        }

        /// <summary>
        /// The table takes the place of the key's paragraph; its first row is the header.
        /// </summary>
        public bool addTable(CReportTable table)
        {
            Paragraph paragraph = findParagraph(table.ReplaceKey);
            if (paragraph == null)
                return false;
            // Width 5000 with type Pct is in fiftieths of a percent, so the table spans 100% of
            // the width. Border size 4 is in eighths of a point, giving half-point lines.
            Table wordTable = new Table(new TableProperties(
                new TableStyle() { Val = "TableGrid" },
                new TableWidth() { Width = "5000", Type = TableWidthUnitValues.Pct },
                new TableBorders(
                    new TopBorder() { Val = BorderValues.Single, Size = 4 },
                    new LeftBorder() { Val = BorderValues.Single, Size = 4 },
                    new BottomBorder() { Val = BorderValues.Single, Size = 4 },
                    new RightBorder() { Val = BorderValues.Single, Size = 4 },
                    new InsideHorizontalBorder() { Val = BorderValues.Single, Size = 4 },
                    new InsideVerticalBorder() { Val = BorderValues.Single, Size = 4 })));
            // The grid takes the longest row's length. Rows of 3 and 2 objects give 3 grid
            // columns, and the second row gets only 2 cells.
            int columns = table.Content.Count == 0 ? 0 : table.Content.Max(row => row.Count);
            wordTable.AppendChild(new TableGrid(Enumerable.Range(0, columns).Select(c => new GridColumn())));
            for (int r = 0; r < table.Content.Count; r++)
            {
                TableRow row = new TableRow();
                // Marks the first row as a header row that Word repeats on each page the table
                // spans.
                if (r == 0)
                    row.AppendChild(new TableRowProperties(new TableHeader()));
                foreach (IReportObject cellObject in table.Content[r])
                    row.AppendChild(new TableCell(createCellContent(cellObject, r == 0)));
                wordTable.AppendChild(row);
            }
            // The table goes before the key paragraph. The key is replaced by table.Header, so a
            // header becomes a caption after the table. The paragraph is dropped if nothing is
            // left in it.
            paragraph.InsertBeforeSelf(wordTable);
            replaceInParagraph(paragraph, table.ReplaceKey, table.Header ?? string.Empty);
            if (string.IsNullOrEmpty(paragraph.InnerText))
                paragraph.Remove();
            return true;
        }

        private Paragraph createCellContent(IReportObject cellObject, bool isHeader)
        {
            if (cellObject is CReportImage)
                return new Paragraph(createImageRun((CReportImage)cellObject));
            // A text object gives its Content, a nested table gives empty text, and any other
            // object gives its Header. A null object gives null, which createRun turns into an
            // empty text.
            string text = cellObject is CReportText ? ((CReportText)cellObject).Content : cellObject is CReportTable ? string.Empty : cellObject?.Header;
            return new Paragraph(createRun(text, isHeader ? new RunProperties(new Bold()) : null));
        }

        /// <summary>
        /// The image takes the place of the key, or goes in a paragraph after it when
        /// IsInsertAfterParagraphKey is set; a Header follows as its caption.
        /// </summary>
        public bool addImage(CReportImage image)
        {
            Paragraph paragraph = findParagraph(image.ReplaceKey);
            if (paragraph == null)
                return false;
            Run run = createImageRun(image);
            if (run == null)
                return false;
            Paragraph imageParagraph = new Paragraph(new ParagraphProperties(new Justification() { Val = JustificationValues.Center }), run);
            // When set, the key paragraph is left untouched, key included, and the image follows
            // it.
            if (image.IsInsertAfterParagraphKey)
            {
                paragraph.InsertAfterSelf(imageParagraph);
            }
            else
            {
                paragraph.InsertBeforeSelf(imageParagraph);
                // The key is removed from its paragraph, and the paragraph is dropped if that
                // leaves it empty.
                replaceInParagraph(paragraph, image.ReplaceKey, string.Empty);
                if (string.IsNullOrEmpty(paragraph.InnerText))
                    paragraph.Remove();
            }
            if (!string.IsNullOrEmpty(image.Header))
                imageParagraph.InsertAfterSelf(new Paragraph(new ParagraphProperties(new Justification() { Val = JustificationValues.Center }), createRun(image.Header)));
            return true;
        }

        public void insertImage(string fileName, string replacedText)
        {
            // Without sizes set on the image, it is inserted at its pixel size. The result of
            // addImage is discarded.
            addImage(new CReportImage() { ImageFilePath = fileName, ReplaceKey = replacedText });
        }

        public void insertTableData(string replacedText, List<List<object>> tableData)
        {
            CReportTable table = new CReportTable() { ReplaceKey = replacedText };
            foreach (List<object> row in tableData)
                table.addRow(row.Select(value => (IReportObject)new CReportText() { Content = value == null ? string.Empty : value.ToString() }).ToList());
            addTable(table);
        }

        /// <summary>
        /// An inline picture of the image file or content, sized in cm as set on the image, else
        /// from its pixels at 96 dpi: a width alone keeps the aspect ratio.
        /// </summary>
        private Run createImageRun(CReportImage image)
        {
            byte[] bytes;
            // A file path wins over Content. A path to a missing file falls through to Content,
            // and with neither there is no picture.
            if (!string.IsNullOrEmpty(image.ImageFilePath) && File.Exists(image.ImageFilePath))
            {
                bytes = File.ReadAllBytes(image.ImageFilePath);
            }
            else if (image.Content != null)
            {
                using (MemoryStream png = new MemoryStream())
                {
                    // In-memory content is always stored as PNG.
                    image.Content.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                    bytes = png.ToArray();
                }
            }
            else
            {
                return null;
            }
            int width, height;
            getPixelSize(bytes, out width, out height);
            // Converts at 96 pixels per inch: 960 px gives 960 × 2.54 / 96 = 25.4 cm.
            double widthCm = width * 2.54 / 96, heightCm = height * 2.54 / 96;
            // NaN means a size is not set, and ScaleAsIs keeps the pixel size. For a 960 × 480 px
            // image (25.4 × 12.7 cm), a width of 10 cm alone gives a height of 10 × 12.7 / 25.4 =
            // 5 cm. A height of 5 cm alone gives a width of 10 cm.
            if (!image.ScaleAsIs && !float.IsNaN(image.ReportImageWidth_cm))
            {
                heightCm = float.IsNaN(image.ReportImageHeight_cm) ? heightCm * image.ReportImageWidth_cm / widthCm : image.ReportImageHeight_cm;
                widthCm = image.ReportImageWidth_cm;
            }
            else if (!image.ScaleAsIs && !float.IsNaN(image.ReportImageHeight_cm))
            {
                widthCm = widthCm * image.ReportImageHeight_cm / heightCm;
                heightCm = image.ReportImageHeight_cm;
            }

            MainDocumentPart main = _document.MainDocumentPart;
            // Anything not recognised as PNG is stored as a JPEG part.
            ImagePart part = main.AddImagePart(isPng(bytes) ? ImagePartType.Png : ImagePartType.Jpeg);
            using (MemoryStream data = new MemoryStream(bytes))
                part.FeedData(data);
            // The Blip's Embed uses this relationship id to point the drawing at the image part.
            string relationshipId = main.GetIdOfPart(part);
            uint id = (uint)++_pictureId;
            // The size is converted from centimetres to EMU and truncated; 5 cm gives 1,800,000.
            long cx = (long)(widthCm * EmuPerCm), cy = (long)(heightCm * EmuPerCm);
            string name = "Picture " + id;
            return new Run(new Drawing(new DW.Inline(
                new DW.Extent() { Cx = cx, Cy = cy },
                new DW.DocProperties() { Id = id, Name = name },
                new DW.NonVisualGraphicFrameDrawingProperties(new A.GraphicFrameLocks() { NoChangeAspect = true }),
                new A.Graphic(new A.GraphicData(new PIC.Picture(
                    new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties() { Id = id, Name = name }, new PIC.NonVisualPictureDrawingProperties()),
                    new PIC.BlipFill(new A.Blip() { Embed = relationshipId }, new A.Stretch(new A.FillRectangle())),
                    new PIC.ShapeProperties(new A.Transform2D(new A.Offset() { X = 0, Y = 0 }, new A.Extents() { Cx = cx, Cy = cy }), new A.PresetGeometry() { Preset = A.ShapeTypeValues.Rectangle })))
                { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))
            { DistanceFromTop = 0, DistanceFromBottom = 0, DistanceFromLeft = 0, DistanceFromRight = 0 }));
        }

        private static bool isPng(byte[] bytes)
        {
            // Checks the PNG signature and requires more than 24 bytes, so the header's width and
            // height bytes 16 to 23 can be read.
            return bytes.Length > 24 && bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G';
        }

        /// <summary>
        /// From the PNG header, else from the image itself.
        /// </summary>
        private static void getPixelSize(byte[] bytes, out int width, out int height)
        {
            if (isPng(bytes))
            {
                // The PNG header stores width and height as big-endian 32-bit values at offsets 16
                // and 20.
                width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
                height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
                return;
            }
            // Other formats are decoded with System.Drawing only to read their size.
            using (MemoryStream data = new MemoryStream(bytes))
            using (System.Drawing.Image picture = System.Drawing.Image.FromStream(data))
            {
                width = picture.Width;
                height = picture.Height;
            }
        }

        #endregion
    }
}
