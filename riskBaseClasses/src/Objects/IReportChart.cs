/*
 * Extends IChart with report layout: a group, integer width and height, a size in centimetres, a
 * selected size mode, flags for evacuation and normalization, and a Y axis name.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IReportChart : IChart, IObject, ICloneable, IOrderedObject
    {
        int ReportChartGroup { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        double ReportChartWidth_cm { get; set; }
        double ReportChartHeight_cm { get; set; }
        string SelectedCurrentSize { get; set; }
        bool IsSelectedCurrentSizeWidth { get; }
        bool IsEvac { get; }
        bool IsNeedNormalize { get; set; }
        string AxisYName { get; set; }
    }
}
