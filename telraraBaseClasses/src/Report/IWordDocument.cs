/*
 * Declares a disposable document contract with open, edit, save and close operations. Most edits
 * take a key string to find in the text, then replace, insert around, clone or remove content
 * relative to it. Sections are passed as object, and can be split out, saved to files, deleted and
 * cloned. Flags switch groups of inserted content, and report tables and images are added through
 * CReportTable and CReportImage.
 */
using System;

using System.Collections.Generic;


using telrara.Utils;

using telrara.Report;

namespace telrara.Report
{
    public interface IWordDocument: IDisposable
    {
        String OutputFileName { get; set; }

        bool IsGraphicsInsert { get; set; }
        bool IsImagesInsert { get; set; }
        bool IsExternImagesInsert { get; set; }
        bool IsSourceFDSInsert { get; set; }

        void open(String fileName);
        void open();

        /// <summary>
        /// SplitDocument returns WordDocumentSectionContainer items, and the two SaveSectionToFile
        /// overloads address a section either by string key or by int number.
        /// </summary>
        List<WordDocumentSectionContainer> SplitDocument();
        bool SaveSectionToFile(String file_name, String section_key);
        bool SaveSectionToFile(String file_name, int section_no);

        List<object> GetStyles();
        void SetStyles(List<object> styles);
        void DeleteSection(object section);
        /// <summary>
        /// Inserts a copy of the section at the given block index; left out, at the end.
        /// </summary>
        void AddCloneSection(object section, int index = -1);
        void AddVersion();
        void AddVersionToProperties();
        

        void save();
        void saveAs(String fileName);
        void close();

        void InsertTextFromFile(String fileName);
        void replaceTextAndInsertPlainFileContent(String key, String val, String fileName);
        void replaceDOCXFileContent(String key, String fileName);
        /// <summary>
        /// replaceTextPow, replaceText and replaceKeyTextFirst all take the text to find first and
        /// the new text second. Swapping the two strings still compiles but reverses the edit.
        /// </summary>
        void replaceTextPow(String replacedText, String newText);
        void replaceText(String replacedText, String newText);
        void replaceKeyTextFirst(String replacedText, String newText);
        void insertImage(String fileName, String replacedText);
        
        /// <summary>
        /// add takes any IReportObject, while addTable and addImage take the concrete report types;
        /// all three return bool.
        /// </summary>
        bool add(IReportObject reportObject);
        bool addTable(CReportTable table);
        bool addImage(CReportImage image);
        void insertTableData(String replacedText, List<List<Object>> tableData);


        // эксперемент
        void insertCloneParagraphTo(String src, int offset);
        /// <summary>
        /// offset is a plain int, so the type itself does not rule out zero or negative values.
        /// </summary>
        void insertCloneParagraphToAndReplaceText(String replacedText, String newText, int offset);
        void insertEmptyCloneParagraphToAndReplaceText(String replacedText, String newText, int offset);

        void insertTextPrev(String replacedText, String newText);
        void insertTextPrev(String replacedText, String newText, String set_style_as_this_text);
        void insertTextNext(String replacedText, String newText);

        /// <summary>
        /// Calling KeyExist first lets a caller skip key-based edits whose key is not in the text.
        /// </summary>
        bool KeyExist(String key);

        /// <summary>
        /// Takes two key strings, as removeBlock does with key_start and key_end.
        /// </summary>
        void CloneBlock(String key1, String key2);

        int GetTextIndex(String key);

        List<String> GetKeysLeak();

        void updateTableOfContents();

        void removeTable(String keyText, bool isRemovePreviousParagraph);
        void replaceTable(string keyText, string text);

        /// <summary>
        /// The second overload adds a count after the key to the count before it.
        /// </summary>
        void removeParagraph(String keyText, int countBefore);
        void removeParagraph(String keyText, int countBefore, int countAfter);
        void removeBlock(String key_start, String key_end);
    }
}
