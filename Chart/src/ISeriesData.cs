/*
 * Describes one plotted series: its ids, its axis binding, line styling, its points and its
 * constant lines. LineColor is the System.Windows.Media Color, unlike IConstLine's System.Drawing
 * Color, so colors must be converted between the two.
 */
using System.Collections.Generic;

using System.Windows.Media;

namespace Chart
{
    public interface ISeriesData
    {
        string SeriesId { get; set; }
        string Quantity { get; set; }

        string AxisId { get; set; }
        string AxisTitle { get; set; }
        Color LineColor { get; set; }
        /// <summary>
        /// Color is a struct and cannot be null, so a separate check is needed to tell an unset
        /// color from an assigned one.
        /// </summary>
        bool IsLineColorDefined();
        double LineWidth { get; set; }
        int LineType { get; set; }
        object LinkedObject { get; set; }
        List<ISeriesDataPoint> Points { get; set; }
        List<IConstLine> ConstLines { get; set; }
        bool IsConstLineSeries { get; set; }
        void addConstLine(IConstLine constLine, bool isCheckExisting = false);

    }
}
