/*
 * Declares one series source for a chart: it ties a linked object and a quantity to a chart name,
 * supplies a data converter, and carries line color, width and type.
 */
using System;
using telrara.Objects;
using System.Windows.Media;
using telrara.Data;
using rsk.Objects.Charts;

namespace rsk.Objects
{
    public interface IChartDataSource : IObject,ICloneable
    {
        string Quantity { get; set; }
        string ChartName { get; set; }
        IObject LinkedObject { get; set; }
        bool IsVisible { get; set; }
        int ChartSourceType { get; set; }
        IChartDataConverter getDataConverter();
        string DataConverterId { get; set; }

        Color LineColor { get; set; }
        /// <summary>
        /// A separate check is needed because LineColor is a WPF Color, a value type with no null
        /// state.
        /// </summary>
        bool IsLineColorDefined();
        double LineWidth { get; set; }
        int LineType { get; set; }
        void DefineDefaultLineSettings(int index);
    }
}
