/*
 * Report elements that share a replace key and header from a base class, with subclasses for page
 * breaks, images, tables and text. A table holds rows of further report objects, and its first row
 * fixes the column count for every later row. An image can delete its source file when it is
 * disposed, and its width and height in centimetres start out unset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace telrara.Report
{
    public class CReportBreakPage : CReportObject
    {
        public CReportBreakPage()
        {
        }
    }

    public class CReportImage : CReportObject
    {
        public bool IsEvac { get; set; }

        public string ImageFilePath { get; set; }
        public Image Content { get; set; }
        public bool IsDeleteSourceFile { get; set; }
        public string GroupName { get; set; }
        public bool IsInsertAfterParagraphKey { get; set; }
        public bool ScaleAsIs { get; set; }

        /// <summary>
        /// Starts as NaN rather than zero, so a width that was never assigned can be told apart
        /// from a real size; the height below works the same way.
        /// </summary>
        public float ReportImageWidth_cm { get; set; } = float.NaN;

        public float ReportImageHeight_cm { get; set; } = float.NaN;

        public CReportImage()
        {
            IsDeleteSourceFile = false;
            GroupName = string.Empty;
        }

        /// <summary>
        /// Deletes the file at ImageFilePath on dispose when IsDeleteSourceFile is set;
        /// errors are swallowed.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (IsDeleteSourceFile && File.Exists(ImageFilePath))
                    File.Delete(ImageFilePath);
            }
            catch
            {
            }
        }
    }

    public class CReportObject : IReportObject, IDisposable
    {
        public CReportObject()
        {
        }

        /// <summary>
        /// Does nothing here; CReportImage overrides it to remove its source file.
        /// </summary>
        public virtual void Dispose()
        {
        }

        public string ReplaceKey { get; set; }
        public string Header { get; set; }
    }

    public class CReportTable : CReportObject
    {
        public List<List<IReportObject>> Content { get; set; }

        public CReportTable()
        {
            Content = new List<List<IReportObject>>();
        }

        /// <summary>
        /// Keeps the list it is given, not a copy, so later changes to cols change the row.
        /// </summary>
        public void addRow(List<IReportObject> cols)
        {
            // Only the first row is compared, e.g. after a 3-column row a 2-column row throws
            // "Incorrect column count (2!=3)"; the first row itself is accepted at any width.
            if (Content.Count > 0 && cols.Count != Content.FirstOrDefault().Count)
                throw new Exception(string.Format("Incorrect column count ({0}!={1})", cols.Count, Content.FirstOrDefault().Count));

            Content.Add(cols);
        }
    }

    public class CReportText : CReportObject
    {
        public string Content { get; set; }

        public CReportText()
        {
        }
    }
}
