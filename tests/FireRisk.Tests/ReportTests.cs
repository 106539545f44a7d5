/*
 * Tests run the Word report writer on the shipped "cb" template the way the report executor does,
 * then reopen the saved .docx with the Open XML SDK to check the result. The first test splits the
 * template into typed sections and builds a new document from them: the opening section, then the
 * scenario section once per scenario with its name and risk table filled in, then the closing
 * section. The second test edits a copy of the template in place with keyed inserts, removals and
 * replacements, and checks the paragraph texts, the image's size and the image part count. The
 * private helpers give template paths, fresh temp outputs, body paragraph texts and key-bound
 * tables.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using telrara.Report;
using telrara.Spire.Report;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// The Word report's writer on the shipped templates, as the report executor drives it (the
    /// executor itself runs behind a progress dialog, which needs WPF).
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// The path is built under the test output directory, and methodic picks the folder: "cb"
        /// gives Templates/RU/cb/rt.docx.
        /// </summary>
        private static string Template(string methodic)
        {
            return Path.Combine(AppContext.BaseDirectory, "Templates", "RU", methodic, "rt.docx");
        }

        /// <summary>
        /// Each call gives a new random path, and each test deletes its output at the end.
        /// </summary>
        private static string Output()
        {
            return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
        }

        /// <summary>
        /// Only direct body paragraphs are read, so text inside table cells is left out. InnerText
        /// joins all runs, so a key split over several runs still compares as one string.
        /// </summary>
        private static List<string> Paragraphs(string file)
        {
            using (WordprocessingDocument document = WordprocessingDocument.Open(file, false))
                return document.MainDocumentPart.Document.Body.Elements<Paragraph>().Select(p => p.InnerText).ToList();
        }

        /// <summary>
        /// Each row becomes a list of text cells. Table("&lt;k&gt;", new[] { "Qp", "Q" }, new[] {
        /// "0.04", "x" }) gives a header row and one data row, bound to the "&lt;k&gt;"
        /// placeholder.
        /// </summary>
        private static CReportTable Table(string key, params string[][] rows)
        {
            CReportTable table = new CReportTable() { ReplaceKey = key };
            foreach (string[] row in rows)
                table.addRow(row.Select(text => (IReportObject)new CReportText() { Content = text }).ToList());
            return table;
        }

        [Fact]
        public void ScenarioSectionIsRepeatedAndFilledPerScenario()
        {
            string output = Output();
            using (IWordDocument template = new CWordDocument())
            using (IWordDocument report = new CWordDocument())
            {
                template.open(Template("cb"));
                List<WordDocumentSectionContainer> sections = template.SplitDocument();
                // Sections 0, 1 and 3 are cloned below, so the test depends on this order. The
                // variant section at index 2 is never copied.
                Assert.Equal(new[] { WordDocumentSectionContainer.SectionTypes.Other, WordDocumentSectionContainer.SectionTypes.Scenario, WordDocumentSectionContainer.SectionTypes.Variant, WordDocumentSectionContainer.SectionTypes.Other },
                    sections.Select(s => s.SectionType));
                Assert.True(template.IsGraphicsInsert && template.IsImagesInsert && template.IsSourceFDSInsert);

                // Opening with no path starts an empty document that the cloned sections are
                // appended to.
                report.open();
                report.AddCloneSection(sections[0].Section);
                foreach (string name in new[] { "Scenario_01", "Scenario_02" })
                {
                    report.AddCloneSection(sections[1].Section);
                    // Each clone is filled before the next one is added, so only one unfilled copy
                    // of each key exists when replaceText and add run.
                    report.replaceText("<scenario_name>", name);
                    report.add(Table("<individual_risk_table>", new[] { "Qp", "Q" }, new[] { "0.04", name == "Scenario_01" ? "1.2*10^-6" : "3.4*10^-6" }));
                }
                report.AddCloneSection(sections[3].Section);
                report.saveAs(output);
            }

            List<string> paragraphs = Paragraphs(output);
            Assert.True(paragraphs.IndexOf("Scenario_01") < paragraphs.IndexOf("Scenario_02"));
            Assert.DoesNotContain("<scenario_name>", paragraphs);
            Assert.DoesNotContain("<individual_risk_table>", paragraphs);
            // The closing section is cloned but never filled, so its key stays in the text.
            Assert.Contains("<conclusion_table>", paragraphs);
            using (WordprocessingDocument document = WordprocessingDocument.Open(output, false))
            {
                Table[] tables = document.MainDocumentPart.Document.Body.Elements<Table>().ToArray();
                // Only body-level tables are compared: the last cell of each table's last row is
                // the Q value of each scenario, in order.
                Assert.Equal(new[] { "1.2*10^-6", "3.4*10^-6" }, tables.Select(t => t.Elements<TableRow>().Last().Elements<TableCell>().Last().InnerText));
            }
            File.Delete(output);
        }

        [Fact]
        public void KeyedInsertsAndRemovals()
        {
            string image = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            // A small PNG is written to a temp file to act as the user's own image.
            File.WriteAllBytes(image, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR4nGP4z8AARwzIHABvqgf5gNwAKAAAAABJRU5ErkJggg=="));
            string output = Output();
            // The template is copied first so the edits and saveAs never touch the shipped file.
            File.Copy(Template("cb"), output);
            using (IWordDocument report = new CWordDocument())
            {
                report.open(output);
                // The image takes the key's place with its caption; 4 x 2 px at 8 cm wide is 4 cm high.
                CReportImage inserted = new CReportImage() { ImageFilePath = image, ReplaceKey = "<hrr_chart>", Header = "HRR", ReportImageWidth_cm = 8 };
                Assert.True(report.add(inserted));
                // Disposed once inserted, as the report's image pages do: the user's own file stays.
                inserted.Dispose();
                Assert.True(File.Exists(image));
                // A table with the caption paragraph before it; a block between two keys.
                report.removeTable("<doors_width_table>", true);
                report.removeBlock("<building_equipped_aps_soue_start>", "<building_equipped_aps_soue_end>");
                // A table replaced by a string leaves a paragraph with that text where the table
                // stood.
                report.replaceTable("<stairs_width_table>", "No stairs");
                // The new paragraph goes before the key's paragraph, and the key itself stays
                // (checked below).
                report.insertTextPrev("<jam_time>", "Before");
                // The whole body of the field-model .docx is merged at the key; its "FDS"
                // paragraph is asserted below.
                report.replaceDOCXFileContent("<fire_model>", Path.Combine(AppContext.BaseDirectory, "Templates", "FireModel", "полевая_модель.docx"));
                // A key that isn't in the document makes add return false.
                Assert.False(report.add(new CReportText() { ReplaceKey = "<no_such_key>", Content = "x" }));
                report.saveAs(output);
            }

            List<string> paragraphs = Paragraphs(output);
            Assert.Equal("Before", paragraphs[paragraphs.IndexOf("<jam_time>") - 1]);
            Assert.Equal("HRR", paragraphs[paragraphs.IndexOf("<hrr_chart_name>") - 1]);
            Assert.DoesNotContain("<hrr_chart>", paragraphs);
            Assert.DoesNotContain("<doors_width_table>", paragraphs);
            Assert.Contains("No stairs", paragraphs);
            Assert.DoesNotContain("<stairs_width_table>", paragraphs);
            // Removing the block drops the keys between the start and end markers, while
            // "<evacuation_start_time_detect_tne>" is outside them and stays.
            Assert.DoesNotContain("<evacuation_start_time_detect_table>", paragraphs);
            Assert.Contains("<evacuation_start_time_detect_tne>", paragraphs);
            Assert.Contains("FDS", paragraphs);
            Assert.DoesNotContain("<fire_model>", paragraphs);
            using (WordprocessingDocument document = WordprocessingDocument.Open(output, false))
            {
                DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent extent = document.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().Single();
                // Extents are in EMU, at 360000 per cm: 8 cm gives 2,880,000 and the 4 cm height
                // gives 1,440,000.
                Assert.Equal(new long[] { 8 * 360000, 4 * 360000 }, new[] { extent.Cx.Value, extent.Cy.Value });
                // The one insert adds exactly one image part.
                Assert.Single(document.MainDocumentPart.ImageParts);
            }
            File.Delete(output);
            // The image survived Dispose (checked above), so the test removes it here.
            File.Delete(image);
        }
    }
}
