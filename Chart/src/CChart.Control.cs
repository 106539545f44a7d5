using Nevron.Chart;
using Nevron.Chart.Wpf;
using Nevron.Chart.Windows;
using Nevron.GraphicsCore;
using System.Windows.Controls;
using telrara.Buses;

namespace Chart
{
    /// <summary>
    /// The chart's link to its Nevron control: the tools and context menu set up on creation, and
    /// the series and axis settings drawn into the first chart of the control.
    /// </summary>
    public partial class CChart
    {
        /// <summary>
        /// A control that is not a Nevron chart control leaves the chart without a control; every
        /// method then does nothing.
        /// </summary>
        public CChart(object control)
        {
            _chartControl = control as NChartControl;
            if (_chartControl == null) return;

            _PanelSelectorTool = new NPanelSelectorTool();
            _DataZoomTool = new NDataZoomTool();
            _AxisScrollTool = new NAxisScrollTool();
            _chartControl.Controller.Tools.Add(_PanelSelectorTool);
            _chartControl.Controller.Tools.Add(_DataZoomTool);
            _chartControl.Controller.Tools.Add(_AxisScrollTool);
            UpdateDataZoomTool();

            _chartControl.MouseMove += (sender, e) =>
            {
                NPointF point = _chartControl.GetMousePosition(e);
                selectDataPoint((int)point.X, (int)point.Y);
            };

            // The menu acts on the highlighted data point.
            MenuItem addEventItem = new MenuItem() { Header = LocalizerBus.getL("AddEvent") };
            addEventItem.Click += onAddEventClick;
            MenuItem setZeroItem = new MenuItem() { Header = LocalizerBus.getL("SetZero") };
            setZeroItem.Click += onSetZeroClick;
            ContextMenu menu = new ContextMenu();
            menu.Items.Add(addEventItem);
            menu.Items.Add(setZeroItem);
            menu.Opened += (sender, e) =>
            {
                addEventItem.Tag = _lastSelectedDataPoint;
                setZeroItem.Tag = _lastSelectedDataPoint;
            };
            _chartControl.ContextMenu = menu;
        }

        /// <summary>
        /// Draws one series on the axis of its AxisId, or of its quantity when it has none, with its
        /// colour (when defined), width, line type and marked points, then its const lines: lines
        /// on "OX" are vertical lines of the X axis, the others go through addConstLine.
        /// </summary>
        public void setSeriesData(ISeriesData seriesData)
        {
            if (_chartControl == null || seriesData == null) return;

            NAxis axis = getAxis(string.IsNullOrEmpty(seriesData.AxisId) ? seriesData.Quantity : seriesData.AxisId);
            NStandardScaleConfigurator scale = axis == null ? null : axis.ScaleConfigurator as NStandardScaleConfigurator;
            if (scale != null && !string.IsNullOrEmpty(seriesData.AxisTitle))
                scale.Title.Text = seriesData.AxisTitle;

            NLineSeries series = (NLineSeries)getSeries(seriesData.SeriesId);
            series.Name = seriesData.SeriesId;
            if (seriesData.IsConstLineSeries)
                series.Tag = seriesData.SeriesId;
            if (seriesData.IsLineColorDefined())
            {
                System.Windows.Media.Color color = seriesData.LineColor;
                series.BorderStyle.Color = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            }
            series.BorderStyle.Width = new NLength((float)seriesData.LineWidth, NGraphicsUnit.Pixel);
            series.BorderStyle.Pattern = intToPattern(seriesData.LineType);
            if (axis != null)
                series.DisplayOnAxis(axis.Id, true);

            series.Values.Clear();
            series.XValues.Clear();
            if (seriesData.Points != null)
            {
                for (int i = 0; i < seriesData.Points.Count; i++)
                {
                    ISeriesDataPoint point = seriesData.Points[i];
                    series.XValues.Add(point.X);
                    series.Values.Add(point.Y);
                    if (point.IsMarked)
                    {
                        NMarkerStyle markerStyle = new NMarkerStyle();
                        markerStyle.Visible = true;
                        markerStyle.PointShape = PointShape.Cylinder;
                        markerStyle.Width = new NLength(6f, NGraphicsUnit.Pixel);
                        markerStyle.Height = new NLength(6f, NGraphicsUnit.Pixel);
                        markerStyle.FillStyle = new NColorFillStyle(series.BorderStyle.Color);
                        series.MarkerStyles.Add(i, markerStyle);

                        NDataLabelStyle dataLabelStyle = new NDataLabelStyle();
                        dataLabelStyle.Visible = true;
                        dataLabelStyle.Format = point.LabelFormat;
                        series.DataLabelStyles.Add(i, dataLabelStyle);
                    }
                }
            }

            if (seriesData.ConstLines == null) return;
            foreach (IConstLine constLine in seriesData.ConstLines)
            {
                if (constLine.AxisId == "OX")
                {
                    if (!_isEnableVerticalConstLines) continue;
                    NAxisConstLine line = _chartControl.Charts[0].Axis(StandardAxis.PrimaryX).ConstLines.Add();
                    line.Value = constLine.Value;
                    line.StrokeStyle.Color = constLine.Color;
                }
                else
                {
                    addConstLine(constLine);
                }
            }
        }

        /// <summary>
        /// Sets the titles of the X and Y axes and, where scaling is not automatic, their ranges.
        /// </summary>
        public void setChartSettings(IChartSettings chartSettings)
        {
            if (_chartControl == null || chartSettings == null) return;

            NChart chart = _chartControl.Charts[0];
            setAxisSettings(chart.Axis(StandardAxis.PrimaryX), chartSettings.OXAxisSettings);
            setAxisSettings(chart.Axis(StandardAxis.PrimaryY), chartSettings.OYAxisSettings);
        }

        private static void setAxisSettings(NAxis axis, IAxisSettings axisSettings)
        {
            if (axis == null || axisSettings == null) return;

            NStandardScaleConfigurator scale = axis.ScaleConfigurator as NStandardScaleConfigurator;
            if (scale != null)
                scale.Title.Text = axisSettings.Title;

            if (axisSettings.IsAutoScale)
                axis.View = new NContentAxisView();
            else
                axis.View = new NRangeAxisView(new NRange1DD(axisSettings.MinValue, axisSettings.MaxValue));
        }
    }
}
