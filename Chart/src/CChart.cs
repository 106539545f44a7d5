/*
 * Wraps a chart control and treats its first chart as the home of every series and axis it
 * manages. Series and vertical axes are created on first use of a caller's id and cached in
 * dictionaries. Custom axes released by removeAllAxis are hidden and pooled, and getAxis reuses
 * them. Const lines are drawn as ordinary two-point series through setSeriesData. Mouse
 * highlighting remembers the last highlighted point and its index so its styles can be removed
 * before the next point gets them. Visual changes end with updateControl.
 */
using Nevron.Chart;
using Nevron.Chart.Wpf;
using Nevron.Chart.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Nevron.GraphicsCore;

using System.Drawing;
using MouseButton = System.Windows.Input.MouseButton;

namespace Chart
{
    public partial class CChart
    {
        /// <summary>
        /// Most public setters return early while this is null; updateControl swallows the failure
        /// a null control causes.
        /// </summary>
        private NChartControl _chartControl = null;
        

        private NLabel _cursorLabel = null;
        

        private NPanelSelectorTool _PanelSelectorTool = null;
        /// <summary>
        /// Read only by UpdateDataZoomTool, which reconfigures it only when it has been set.
        /// </summary>
        private NDataZoomTool _DataZoomTool = null;
        private NAxisScrollTool _AxisScrollTool = null;

        /// <summary>
        /// Created by UpdateDataZoomTool; DataZoomOut does nothing until that has run.
        /// </summary>
        private NRangeSelection _rangeSelection = null;

        /// <summary>
        /// Point highlighted by selectDataPoint and its index in the parent series. The index is
        /// the key used to remove its marker and label styles. A null point means nothing is
        /// highlighted.
        /// </summary>
        private NDataPoint _lastSelectedDataPoint = null;
        private int _lastSelectedDataPointIndex = -1;

        /// <summary>
        /// Maps caller series ids to chart series; getSeries fills it and removeAllSeries clears it
        /// along with the chart's series.
        /// </summary>
        private Dictionary<string, NSeries> _seriesTable = new Dictionary<string, NSeries>();
        /// <summary>
        /// Maps caller axis ids to axes. The first id after a clear gets the primary Y axis, and
        /// later ids get pooled or new custom axes; OX is never stored here.
        /// </summary>
        private Dictionary<string, NAxis> _axisTable = new Dictionary<string, NAxis>();
        
        /// <summary>
        /// Hidden custom axes kept for reuse; getAxis takes from the end, so the most recently
        /// pooled axis is reused first.
        /// </summary>
        private List<NAxis> _axisPool = new List<NAxis>();
        
        /// <summary>
        /// These gate addConstLine: the vertical flag applies to lines on axis OX, and the
        /// horizontal flag applies to lines on any other axis.
        /// </summary>
        private bool _isEnableHorizontalConstLines = false;
        private bool _isEnableVerticalConstLines = false;

        /// <summary>
        /// When false, selectDataPoint only clears an existing highlight and does no hit test.
        /// </summary>
        private bool _isMouseMoveLabelsEnabled = false;

        /// <summary>
        /// Shared by all instances and built on the first call to getContrastColor.
        /// </summary>
        private static List<Color> _contrastColors;

        //////////////////////////////////////////////////////////////////////////
        //events 
        private Action<NDataPoint> _onAddEvent = null;
        /// <summary>
        /// Callbacks invoked by the context-menu handlers with the data point stored in the clicked
        /// item's Tag; an unset callback makes the click do nothing.
        /// </summary>
        private Action<NDataPoint> _onSetZero = null;

        public NChartControl getChartControl() { return _chartControl; }

        //////////////////////////////////////////////////////////////////////////
        // methods
        public void DataZoomOut()
        {
            if (_rangeSelection != null)
            {
                _rangeSelection.ZoomOut();
            }
        }

        /// <summary>
        /// Replaces any range selections on the first chart with a single new one bound to the
        /// primary X and Y axes, so repeated calls never stack selections. Minimum page sizes of
        /// zero set no lower bound of its own on how narrow a zoomed page may get.
        /// </summary>
        private void UpdateDataZoomTool()
        {
            // The cast requires the first chart to be Cartesian.
            NCartesianChart chart = (NCartesianChart)_chartControl.Charts[0];
            chart.RangeSelections.Clear();

            _rangeSelection = new NRangeSelection();
            _rangeSelection.MinHorizontalPageSize = 0f;
            _rangeSelection.MinVerticalPageSize = 0f;
            
            _rangeSelection.ZoomOutResetsAxis = true;
            _rangeSelection.HorizontalAxisId = (int)StandardAxis.PrimaryX;
            _rangeSelection.VerticalAxisId = (int)StandardAxis.PrimaryY;

            chart.RangeSelections.Add(_rangeSelection);

            // The zoom tool is optional; when it is present, a drag starts on a single left-button
            // press.
            if (_DataZoomTool != null)
            {
                _DataZoomTool.AlwaysZoomIn = false;
                _DataZoomTool.BeginDragMouseCommand = new NMouseCommand(MouseAction.Down, MouseButton.Left, 1);
            }
        }

        /// <summary>
        /// Both casts use as: a sender that is not a MenuItem is ignored, and a Tag that is not a
        /// data point reaches the callback as null.
        /// </summary>
        private void onAddEventClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;

            NDataPoint dataPoint = menuItem.Tag as NDataPoint;
            if (_onAddEvent != null)
            {
                _onAddEvent(dataPoint);
            }
        }

        /// <summary>
        /// Same flow as onAddEventClick, routed to the set-zero callback.
        /// </summary>
        private void onSetZeroClick(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            
            NDataPoint dataPoint = menuItem.Tag as NDataPoint;
            if (_onSetZero != null)
            {
                _onSetZero(dataPoint);
            }
        }

        /// <summary>
        /// Moves the single highlight to the data point under the mouse. The previous point's
        /// marker and label are removed by its stored index before the new point gets its own, so
        /// at most one point is highlighted. Hitting the already highlighted point returns without
        /// a refresh, and missing every point clears the highlight. Each path that changes styles
        /// ends with updateControl.
        /// </summary>
        private void selectDataPoint(int mouseX, int mouseY)
        {
            // With mouse labels off, any leftover highlight is removed, so turning the option off
            // leaves no stale marker.
            if (!_isMouseMoveLabelsEnabled)
            {
                if (_lastSelectedDataPoint != null)
                {
                    NLineSeries series = _lastSelectedDataPoint.ParentNode as NLineSeries;
                    series.DataLabelStyles.Remove(_lastSelectedDataPointIndex);
                    series.MarkerStyles.Remove(_lastSelectedDataPointIndex);
                    _lastSelectedDataPoint = null;
                    updateControl();
                }
                return;
            }

            NHitTestResult hitTestResult = _chartControl.HitTest(mouseX, mouseY);
            if (hitTestResult.ChartElement == ChartElement.DataPoint)
            {
                int index = hitTestResult.DataPointIndex;
                NDataPoint dataPoint = hitTestResult.Object as NDataPoint;
                // The same point as last time needs no change, which avoids a refresh on every
                // mouse move over it.
                if (_lastSelectedDataPoint == dataPoint)
                    return;

                // The previous highlight is cleared without a refresh, because one follows after
                // the new styles are added.
                if (_lastSelectedDataPoint != null)
                {
                    NLineSeries series = _lastSelectedDataPoint.ParentNode as NLineSeries;
                    series.DataLabelStyles.Remove(_lastSelectedDataPointIndex);
                    series.MarkerStyles.Remove(_lastSelectedDataPointIndex);
                    _lastSelectedDataPoint = null;
                }

                NLineSeries _series = hitTestResult.Object.ParentNode as NLineSeries;
                // The label shows the point's X value, not its Y value; UseXValues is on for
                // series made by getSeries.
                double time = _series.XValues.GetDoubleValue(index);

                // The highlight marker is a 6-pixel red cylinder, attached only to this index
                // through the per-point style map.
                float markerSize = 6f;
                NMarkerStyle markerStyle = new NMarkerStyle();
                markerStyle.Visible = true;
                markerStyle.PointShape = PointShape.Cylinder;
                markerStyle.Width = new NLength(markerSize, NGraphicsUnit.Pixel);
                markerStyle.Height = new NLength(markerSize, NGraphicsUnit.Pixel);
                markerStyle.FillStyle = new NColorFillStyle(Color.FromArgb(255, 255, 0, 0));
                _series.MarkerStyles.Add(index, markerStyle);

                NDataLabelStyle dataLabelStyle = new NDataLabelStyle();
                dataLabelStyle.Visible = true;
                // The number is formatted once into literal text with at most two decimals and no
                // trailing zeros: 3.5 stays 3.5 and 2.0 becomes 2.
                dataLabelStyle.Format = time.ToString("0.##");
                dataLabelStyle.ArrowLength = new NLength(20);
                _series.DataLabelStyles.Add(index, dataLabelStyle);

                // Remembered so the next call can remove exactly these two styles.
                _lastSelectedDataPoint = dataPoint;
                _lastSelectedDataPointIndex = index;
                updateControl();
            }
            else
            {
                // The mouse is off every data point, so the highlight is dropped.
                if (_lastSelectedDataPoint != null)
                {
                    NLineSeries series = _lastSelectedDataPoint.ParentNode as NLineSeries;
                    series.DataLabelStyles.Remove(_lastSelectedDataPointIndex);
                    series.MarkerStyles.Remove(_lastSelectedDataPointIndex);
                    _lastSelectedDataPoint = null;
                    updateControl();
                }
            }
        }

        private void showLabelAtCursor(int mouseX, int mouseY)
        {
        }

        //////////////////////////////////////////////////////////////////////////

        public void setLegendGridLineVisible(bool isVisible)
        {
            // 1 pixel when visible and 0 otherwise; this applies to the outer borders and the
            // inner grid lines of the first legend.
            int borderWidth = (isVisible ? 1 : 0);
            
            if(_chartControl == null) return;

            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                legend.VerticalBorderStyle.Width = new NLength((float)borderWidth, NGraphicsUnit.Pixel);
                legend.HorizontalBorderStyle.Width = new NLength((float) borderWidth, NGraphicsUnit.Pixel);

                legend.OuterLeftBorderStyle.Width = new NLength(borderWidth);
                legend.OuterTopBorderStyle.Width = new NLength(borderWidth);
                legend.OuterRightBorderStyle.Width = new NLength(borderWidth);
                legend.OuterBottomBorderStyle.Width = new NLength(borderWidth);

                legend.HorizontalBorderStyle.Width = new NLength(borderWidth);
                legend.VerticalBorderStyle.Width = new NLength(borderWidth);
            }

        }
        /// <summary>
        /// x and y are percentages of the parent's size. conentAlignmentIndex is cast straight to
        /// the drawing ContentAlignment enum, whose values are bit flags (TopLeft 1, TopCenter 2,
        /// TopRight 4, MiddleLeft 16 and so on), so callers must pass those numbers rather than a 0
        /// to 8 position.
        /// </summary>
        public void setLegendLocation(int x, int y, int conentAlignmentIndex)
        {
            if (_chartControl == null) return;

            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                System.Drawing.ContentAlignment contentAlignment = (System.Drawing.ContentAlignment)conentAlignmentIndex;
                
                legend.Location = new NPointL(new NLength((float)x, NRelativeUnit.ParentPercentage), new NLength((float)y, NRelativeUnit.ParentPercentage));

                legend.ContentAlignment = contentAlignment;                
            }

        }
        /// <summary>
        /// Lays the legend out as a rowCount by colCount grid and docks it to the left. Both index
        /// arguments are cast directly to the library enums, so they must be defined enum values.
        /// </summary>
        public void setLegendDataMode(int rowCount, int colCount, int expandModeIndex, int predefinedStyleIndex)
        {
            if (_chartControl == null) return;

            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                LegendExpandMode expandMode = (LegendExpandMode)expandModeIndex;
                PredefinedLegendStyle predefinedStyle = (PredefinedLegendStyle)predefinedStyleIndex;
                // The predefined style is applied first so that the explicit values set after it
                // are the last ones written.
                legend.SetPredefinedLegendStyle(predefinedStyle);

                legend.Data.ExpandMode = expandMode;
                legend.Data.RowCount = rowCount;
                legend.Data.ColCount = colCount;
                legend.DockMode = PanelDockMode.Left;// must dock the legend            
            }
        
        }
        /// <summary>
        /// Overload without a grid size: it applies the style and expand mode and leaves the legend
        /// undocked.
        /// </summary>
        public void setLegendDataMode(int expandModeIndex, int predefinedStyleIndex)
        {
            if (_chartControl == null) return;

            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                LegendExpandMode expandMode = (LegendExpandMode)expandModeIndex;
                PredefinedLegendStyle predefinedStyle = (PredefinedLegendStyle)predefinedStyleIndex;
                legend.SetPredefinedLegendStyle(predefinedStyle);

                legend.Data.ExpandMode = expandMode;
                legend.DockMode = PanelDockMode.None;
            }
        }
        /// <summary>
        /// Negative widths become 0. The legend gets a fixed pixel width and the full parent
        /// height, with automatic sizing turned off.
        /// </summary>
        public void setLegendWidth(int width)
        {
            if (_chartControl == null) return;
            if (width < 0)
                width = 0;

            NLegend legend = _chartControl.Legends[0];
            if (legend != null)
            {
                legend.Size = new NSizeL(new NLength((float)width, NGraphicsUnit.Pixel), new NLength(100f, NRelativeUnit.ParentPercentage));
                legend.UseAutomaticSize = false;
            }
        }
        /// <summary>
        /// Same clamping and sizing as setLegendWidth, applied to the first chart.
        /// </summary>
        public void setChartWidth(int width)
        {
            if (_chartControl == null) return;
            if (width < 0)
                width = 0;

            NChart chart = _chartControl.Charts[0];
            if (chart != null)
            {
                chart.Size = new NSizeL(new NLength((float)width, NGraphicsUnit.Pixel), new NLength(100f, NRelativeUnit.ParentPercentage));                
            }
        }

        /// <summary>
        /// All four margins are percentages of the parent, and the values are not clamped.
        /// </summary>
        public void setChartMargins(int left, int top, int right, int bottom)
        {
            if (_chartControl == null) return;

            NChart chart = _chartControl.Charts[0];
            if (chart != null)
            {
                chart.Margins = new NMarginsL(new NLength((float)left, NRelativeUnit.ParentPercentage),
                    new NLength((float)top, NRelativeUnit.ParentPercentage),
                    new NLength((float)right, NRelativeUnit.ParentPercentage),
                    new NLength((float)bottom, NRelativeUnit.ParentPercentage));
            }
        }
        
        /// <summary>
        /// The id table is cleared before the null check, so cached ids start fresh even without a
        /// control.
        /// </summary>
        public void removeAllSeries()
        {
            _seriesTable.Clear();

            if (_chartControl == null) return;

            _chartControl.Charts[0].Series.Clear();
        }
        
        /// <summary>
        /// Removes const lines from every axis, standard axes included. It then hides each custom
        /// axis and adds it to the pool once, even when it is already pooled. Standard axes stay in
        /// place. Clearing the table makes the next non-OX id map to the primary Y axis again.
        /// </summary>
        public void removeAllAxis()
        {
            if (_chartControl == null) return;
            NChart chart = _chartControl.Charts[0];
            List<int> deletedAxis = new List<int>();

            // 自定义坐标轴隐藏并放回轴池
            foreach (NAxis axis in chart.Axes)
            {
                axis.ConstLines.RemoveAllChildren();

                if (axis.IsCustomAxis())
                {
                    deletedAxis.Add(axis.Id);
                    if (!_axisPool.Contains(axis))
                        _axisPool.Add(axis);
                    axis.Visible = false;
                }
            }

            _axisTable.Clear();
        }

        //////////////////////////////////////////////////////////////////////////
        public void updateControl()
        {
            // Refresh failures, including the one a null control causes, are swallowed so callers
            // never see them.
            try
            {
                _chartControl.Refresh();
            }
            catch (System.Exception)
            {
            }
        }

        public void setVisible(bool isVisible)
        {
            if (_chartControl == null) return;

            // Off the UI thread, this method is re-run on the control's dispatcher asynchronously
            // and returns at once, so the change may land after the call has returned.
            if (!_chartControl.Dispatcher.CheckAccess())
            {
                _chartControl.Dispatcher.BeginInvoke(new Action<bool>(setVisible), isVisible); 
                return;
            }

            if (isVisible)
            {
                _chartControl.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the control's layout space, unlike Collapsed.
                _chartControl.Visibility = Visibility.Hidden;
            }
        }

        public bool IsVisible()
        {
            if (_chartControl == null) return false;

            if (!_chartControl.Dispatcher.CheckAccess())
            {
                // Off the UI thread, the read runs synchronously on the dispatcher and blocks
                // until it completes.
                return _chartControl.Dispatcher.Invoke(() => { return _chartControl.Visibility == Visibility.Visible; });
            }

            return _chartControl.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Draws a const line as a red two-point series with line width 2 and series id taken from
        /// the line's text. Example: Value 3 and Length 10 give the points (0,3) and (10,3).
        /// </summary>
        public void addConstLine(IConstLine constLine)
        {
            // 检查常数线的添加条件（是否允许添加、是否存在目标坐标轴、常数线的长度等）
            if (constLine == null) return;
            // Exact, case-sensitive match: OX lines need the vertical flag, and lines on any other
            // axis id need the horizontal flag.
            if (constLine.AxisId == "OX")
            {
                if (!_isEnableVerticalConstLines) return;
            }
            else
            {
                if (!_isEnableHorizontalConstLines) return;
            }

            // getAxis returns null only for a null id; for any other id it maps or creates an axis
            // as a side effect.
            NAxis axis = getAxis(constLine.AxisId);
            if (axis == null) return;

            // 构建表示常数线的数据系列并添加到图标上
            ISeriesData seriesData = new CSeriesData();
            List<ISeriesDataPoint> points = new List<ISeriesDataPoint>();
            // Lengths under 0.1 are dropped, including the default length of 0.
            if (constLine.Length < 0.1)
                return;

			ISeriesDataPoint point = new CSeriesDataPoint(0.0, constLine.Value);
            points.Add(point);
            point = new CSeriesDataPoint(constLine.Length, constLine.Value);
            points.Add(point);
            

            seriesData.SeriesId = constLine.Text;
            seriesData.Points = points;
            seriesData.AxisId = constLine.AxisId;
            seriesData.Quantity = constLine.AxisId;
            seriesData.LineWidth = 2.0;
            seriesData.LineColor = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);
            seriesData.IsConstLineSeries = true;

            // 调用setSeriesData 来生成常数线
            setSeriesData(seriesData);
        }

        /// <summary>
        /// Returns the cached series for the id, or creates a line series that uses explicit X
        /// values and hides data labels. A new series is inserted right after the last series whose
        /// Tag is null or a blank string, ahead of any trailing tagged series. Example: Tags [none,
        /// a, b] stop the backward scan at index 0, so the new series goes in at 1. With an empty
        /// list or all series tagged, the scan ends at -1 and the new series goes first.
        /// </summary>
        private NSeries getSeries(string seriesId)
        {
            NChart chart = _chartControl.Charts[0];

            NSeries series = null;
            if (_seriesTable.ContainsKey(seriesId))
            {
                series = _seriesTable[seriesId];
            }
            else
            {
                NLineSeries _series = new NLineSeries();
                int index;
                for (index = chart.Series.Count - 1; index >= 0; --index)
                {
                    if (string.IsNullOrWhiteSpace(chart.Series[index].Tag as string))
                        break;
                }
                chart.Series.Insert(index + 1, _series);
                // The color index is the series count after insertion, so the first series gets
                // palette entry 1, not entry 0.
                _series.BorderStyle.Color = getContrastColor(chart.Series.Count);
                
                _series.UseXValues = true;

                _series.DataLabelStyle.Visible = false;

                series = _series;
              
                _seriesTable.Add(seriesId, series);
            }
            return series;
        }
        /// <summary>
        /// OX, in any letter case, maps to the primary X axis and is never cached. Other ids are
        /// matched case-sensitively in the table. The first id seen after a clear is bound to the
        /// primary Y axis. Later ids take the most recently pooled custom axis, or a new vertical
        /// custom axis docked front-left.
        /// </summary>
        private NAxis getAxis(string axisId)
        {
            if (axisId == null)
                return null;

            NChart chart = _chartControl.Charts[0];

            NAxis axis = null;
            if (axisId.Equals("OX", StringComparison.InvariantCultureIgnoreCase))
            {
                axis = chart.Axis(StandardAxis.PrimaryX);
            }
            else if (_axisTable.ContainsKey(axisId))
            {
                axis = _axisTable[axisId];
            }
            else if (_axisTable.Count == 0)
            {
                axis = chart.Axis(StandardAxis.PrimaryY);
                _axisTable.Add(axisId, axis);
            }
            else
            {
                // 从轴池里取出一条空闲的轴
                if (_axisPool.Count > 0)
                {
                    axis = _axisPool.Last();
                    _axisPool.RemoveAt(_axisPool.Count - 1);
                }
                else
                {
                    axis = ((NCartesianAxisCollection)chart.Axes).AddCustomAxis(AxisOrientation.Vertical, AxisDockZone.FrontLeft);
                    axis.Anchor = new NDockAxisAnchor(AxisDockZone.FrontLeft, true);
                }

                _axisTable.Add(axisId, axis);
            }
            return axis;
        }

        /// <summary>
        /// An index past the end of the palette maps to 0 instead of cycling, so every such series
        /// shares the first color.
        /// </summary>
        public static Color getContrastColor(int index)
        {
            if (_contrastColors == null)
            {
                _contrastColors = getDefaultLineColors();
            }

            if (index >= _contrastColors.Count)
            {
                index = 0;
            }

            return _contrastColors[index];
        }
        /// <summary>
        /// Builds the palette: the hand-picked colors come first, then every remaining color of a
        /// six-level grid in shuffled order. Excluded colors and colors already in the list are
        /// skipped. The fixed seed 5 makes the shuffle, and so each series color, the same on every
        /// run.
        /// </summary>
        public static List<Color> getDefaultLineColors()
        {
            List<Color> colorList = new List<Color>();
	        colorList.Add(Color.FromArgb(51, 0, 153 ));     // Indigo
	        colorList.Add(Color.FromArgb(255, 0, 51 ));       // Pink
	        colorList.Add(Color.FromArgb(51, 204, 0 ));     // Green
	        colorList.Add(Color.FromArgb(204, 153, 51 ));   // Black Olive
	        colorList.Add(Color.FromArgb(0, 255, 255 ));     // Cyan
	        colorList.Add(Color.FromArgb(204, 0, 102 ));    // Maroon
	        colorList.Add(Color.FromArgb(102, 255, 153 ));   // Medium Aquamarine
	        colorList.Add(Color.FromArgb(153, 153, 153 ));   // Daisy Bush
	        colorList.Add(Color.FromArgb(255, 0, 255 ));     // Magenta
	        colorList.Add(Color.FromArgb(153, 204, 153 ));   // Opal
	        colorList.Add(Color.FromArgb(172, 168, 255 ));  // Heliotrope
	        colorList.Add(Color.FromArgb(255, 153, 102 ));   // Burning orange
	        colorList.Add(Color.FromArgb(252, 208, 255 ));  // Lavender Blush
	        colorList.Add(Color.FromArgb(51, 153, 255 ));   // Boaby Blue
	        colorList.Add(Color.FromArgb(204, 201, 153 ));  // Tana
	        colorList.Add(Color.FromArgb(204, 0, 255 ));     // Purple Pizzazz
            colorList.Add(Color.FromArgb(222, 228, 17));
		    colorList.Add(Color.FromArgb(249, 169, 206));
		    colorList.Add(Color.FromArgb(198, 178, 6));
		    colorList.Add(Color.FromArgb(5, 133, 96));
		    colorList.Add(Color.FromArgb(248, 227, 42));
		    colorList.Add(Color.FromArgb(129, 228, 17));
		    colorList.Add(Color.FromArgb(233, 88, 155));
		    colorList.Add(Color.FromArgb(246, 199, 136));
		    colorList.Add(Color.FromArgb(136, 214, 246));
		    colorList.Add(Color.FromArgb(193, 251, 70));
		    colorList.Add(Color.FromArgb(136, 246, 226));
		    colorList.Add(Color.FromArgb(122, 91, 26));
		    colorList.Add(Color.FromArgb(29, 82, 170));
            colorList.Add(Color.FromArgb(179, 199, 138));
            colorList.Add(Color.FromArgb(213, 74, 11));
            colorList.Add(Color.FromArgb(210, 147, 203));
            colorList.Add(Color.FromArgb(18, 137, 140));
                colorList.Add(Color.FromArgb(230, 5, 176));
		        colorList.Add(Color.FromArgb(0, 0, 0));

            Color[] excludeColor = { Color.FromArgb(255,255,255), 
                                                                Color.FromArgb(255,255,153 ),	// Peach Cream
								                                Color.FromArgb(204,255,255 ),	// Ice cold
                                                                Color.FromArgb(0,153,0 ),	// Green
                                                                Color.FromArgb(255,255,0 ),	// Yellow                                                                
								                                Color.FromArgb(255,255,204 ),	// Light Gold
								                                Color.FromArgb(222,255,102 ),	// Green Yellow
								                                Color.FromArgb(0,0,255 ),	// Blue								                                
								                                Color.FromArgb(153,255,0 ),	// Chartreuse
                                                                Color.FromArgb(255,204,153 ),	// Tan                                                                
                                                                }; 

            // Six levels per channel give 6*6*6 = 216 grid colors.
            int[] colors = { 0, 51, 102, 153, 204, 255 };
            int colorCount = colors.Length * colors.Length * colors.Length;
            List<Color> newColorList = new List<Color>();
            int r = 0, g = 0, b = 0;
            // r advances fastest, then g, then b, like an odometer: i=0 is (0,0,0), i=1 is
            // (51,0,0) and i=6 is (0,51,0). The color (0,0,0) is skipped because the hand-picked
            // list already holds it.
            for (int i = 0; i < colorCount; ++i)
            {
                Color c = Color.FromArgb(colors[r], colors[g], colors[b]);
                if (!excludeColor.Contains(c) && !colorList.Contains(c))
                    newColorList.Add(c);

                ++r;
                if (r >= colors.Length)
                {
                    r = 0; ++g;
                }
                if (g >= colors.Length)
                {
                    g = 0; ++b;
                }
                if (b >= colors.Length)
                    b = 0;
            }
            Random rnd = new Random(5);
            // Draw-and-remove shuffle: each remaining grid color is appended exactly once.
            while (newColorList.Count > 0)
            {
                int index = rnd.Next(newColorList.Count);
                colorList.Add(newColorList[index]);
                newColorList.RemoveAt(index);
            }
            return colorList;
        }

        /// <summary>
        /// Out-of-range types, negative ones included, fall back to the first pattern.
        /// </summary>
        private LinePattern intToPattern(int lineType)
        {
            LinePattern[] lineTypes = new LinePattern[] { (LinePattern)0xFFFF, (LinePattern)0xFF00, (LinePattern)0xFF18, (LinePattern)0xFF66, (LinePattern)0x3333 };
            if (lineType < 0 || lineType >= lineTypes.Length)
                lineType = 0;
            return lineTypes[lineType];
        }
        public void setOnAddEventAction(Action<NDataPoint> onAddEvent)
        {
            _onAddEvent = onAddEvent;
        }
        public void setOnSetZeroAction(Action<NDataPoint> onSetZero)
        {
            _onSetZero = onSetZero;
        }

        public bool IsEnableHorizontalConstLines
        {
            get { return _isEnableHorizontalConstLines; }
            set { _isEnableHorizontalConstLines = value; }
        }

        public bool IsEnableVerticalConstLines
        {
            get { return _isEnableVerticalConstLines; }
            set { _isEnableVerticalConstLines = value; }
        }

        /// <summary>
        /// Read by selectDataPoint; after it is turned off, the next call clears the highlight.
        /// </summary>
        public bool IsEnableMouseMoveLabels
        {
            get { return _isMouseMoveLabelsEnabled; }
            set { _isMouseMoveLabelsEnabled = value; }
        }
    }
}
