/*
 * Chart view for rsk objects that wires toolbar controls to a chart and, for region objects, lets
 * the user pick which series are drawn. initialize registers component and class names, subscribes
 * onUpdateChartMessage to message 4097 and subscribes onGetChartSettings to 4106. linkWithControl
 * then stores each linked control by its type and arrival order. When data is gathered for a
 * region, recreateControls rebuilds a grid of series checkboxes. Clicking one changes the region's
 * visible series and sends 4097, which comes back through onUpdateChartMessage as a full chart
 * update; setControlsVisible shows or hides each control according to the current object's type.
 */
namespace rsk.Views
{
    using Chart;
    using telrara.Controls;
    using telrara.Buses;
    using telrara.Helpers;
    using telrara.Objects;
    using Nevron.Chart;
    using rsk.Objects;
    using telrara.Utils;
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Drawing;
    using System.Collections.Generic;
    using System.Windows.Media;
    using telrara.Executors;

    public class rskChartView : rskChartViewBase
    {
        private Button _addToReportButton;
        private Button _addIndividualChartToReportButton;
        private Button _chartSettingsButton;
        private CheckBox _cbIsNormalizedRPPvalues = null;
        private ToggleButton _btnEnableHorizontalConstLines = null;
        private ToggleButton _btnEnableVerticalConstLines = null;
        /// <summary>
        /// Horizontal panel that recreateControls clears and refills with the series checkbox
        /// columns; while no StackPanel has been linked it stays null and no checkboxes are built.
        /// </summary>
        protected StackPanel _panel = null;
        /// <summary>
        /// Set by recreateControls only when there is at least one series, otherwise null; it sits
        /// in column 0 with no Tag, which is how the click handlers tell it apart from series
        /// boxes.
        /// </summary>
        private CheckBox _selectAllCheckBox = null;
        private ToolBar _tbTopChartSettings;

        public override void initialize()
        {
            base.initialize();

            // Register component names
            addComponentName("nChartControl");
            addComponentName("btnAddChartToReport");
            addComponentName("btnAddIndividualChartToReport");
            addComponentName("btnChartSettings");
            addComponentName("cbIsNormalizedRPPvalues");
            addComponentName("stpTopChartSettings");
            addComponentName("tbTopChartSettings");
            addComponentName("btnEnableHorizontalConstLines");
            addComponentName("btnEnableVerticalConstLines");

            // Register View Visibility Class Names
            addSetVisibleClassName("rskFDSDevice");
            addSetVisibleClassName("rskPFDoor");
            addSetVisibleClassName("rskPFRoom");
            addSetVisibleClassName("rskVELBELIAChart");
            addSetVisibleClassName("rskEvacuationChart");
            addSetVisibleClassName("rskEvacuationChartMoveSpeedTime");
            addSetVisibleClassName("rskEvacuationChartDensityTime");
            addSetVisibleClassName("rskReportChart");
            addSetVisibleClassName("rskReportChartMoveSpeedTime");
            addSetVisibleClassName("rskPFRegion");
            addSetVisibleClassName("rskFireLoading");
            addSetVisibleClassName("rskEvacuationStartTimeDetect");

            // 4097 triggers a full redraw here, and the series checkbox handlers send it
            // themselves; 4106 carries an IChartSettings object to be filled from the current
            // axes.
            MessageBus.subscribeToMessage(4097, onUpdateChartMessage);
            MessageBus.subscribeToMessage(4106, onGetChartSettings);
        }

        /// <summary>
        /// Fills an IChartSettings object from the first chart's axes: the PrimaryX axis, held in
        /// oyAxis, feeds OXAxisSettings, and the PrimaryY axis, held in oxAxis, feeds
        /// OYAxisSettings. Any other payload is ignored.
        /// </summary>
        private void onGetChartSettings(object obj)
        {
            var source = obj as IChartSettings;
            if (source != null)
            {
                var chart = this._chart.getChartControl().Charts[0];
                var oyAxis = chart.Axis(StandardAxis.PrimaryX);
                var oxAxis = chart.Axis(StandardAxis.PrimaryY);
                int precision = 1;
                // The X limits are passed precision 1, or 3 when time is shown in minutes.
                if (ConfigBus.getParameter("IsTimeInMinutes", false))
                    precision = 3;
                // The Y decimal count comes from the fractional part of the Y page range length,
                // multiplied by 10 until it reaches 10 while the steps are counted. For a length
                // of 2.35 the fraction 0.35 becomes 3.5, then 35, so intStep is 2 and eps is 0.01.
                // A whole-number length gives intStep 0 and eps 1.
                double step = oxAxis.PageRange.End - oxAxis.PageRange.Begin;
                step = step - Math.Truncate(step);
                int intStep = 0;
                while (step > 1e-10 && step < 10)
                {
                    step *= 10;
                    intStep++;
                }
                double eps = 1 / Math.Pow(10.0, intStep);
                // An axis counts as auto-scaled when its page range matches its content range at
                // both ends, within a fixed 0.1 for X and within eps for Y.
                source.OXAxisSettings.IsAutoScale = Math.Abs(oyAxis.ContentRange.Begin - oyAxis.PageRange.Begin) < 0.1 && Math.Abs(oyAxis.ContentRange.End - oyAxis.PageRange.End) < 0.1;
                source.OYAxisSettings.IsAutoScale = Math.Abs(oxAxis.ContentRange.Begin - oxAxis.PageRange.Begin) < eps && Math.Abs(oxAxis.ContentRange.End - oxAxis.PageRange.End) < eps;
                source.OXAxisSettings.MinValue = oyAxis.PageRange.Begin.Truncate(precision);
                source.OXAxisSettings.MaxValue = oyAxis.PageRange.End.Truncate(precision);
                source.OYAxisSettings.MinValue = oxAxis.PageRange.Begin.Truncate(intStep);
                // Half of 10^-intStep is added to the Y maximum before Truncate, for example 0.005
                // when intStep is 2. With intStep 0 the end is passed unchanged.
                if (intStep > 0)
                    source.OYAxisSettings.MaxValue = (oxAxis.PageRange.End + Math.Pow(10, -intStep) / 2).Truncate(intStep);
                else
                    source.OYAxisSettings.MaxValue = (oxAxis.PageRange.End).Truncate(intStep);
            }
        }

        /// <summary>
        /// Called once per linked component. Controls are sorted by type and, for buttons and
        /// toggle buttons, by arrival order, so the order in which controls are linked decides
        /// which slot each one fills.
        /// </summary>
        public override void linkWithControl(object control)
        {
            base.linkWithControl(control);

            if (control is Button)
            {
                // Buttons fill the add-to-report, individual-chart and settings slots in that
                // order; any further Button is ignored here.
                if (_addToReportButton == null)
                    this._addToReportButton = control as Button;
                else if (this._addIndividualChartToReportButton == null)
                    this._addIndividualChartToReportButton = control as Button;
                else if (this._chartSettingsButton == null)
                    this._chartSettingsButton = control as Button;
            }
            else if (control is ToggleButton)
            {
                // CheckBox derives from ToggleButton, so it is caught in this branch. The first
                // CheckBox becomes the normalization box, and the following toggle buttons fill
                // the horizontal and then the vertical const-line slots.
                if (this._cbIsNormalizedRPPvalues == null && control is CheckBox cb)
                {
                    this._cbIsNormalizedRPPvalues = cb;
                    // The initial state comes from ConfigBus with a default of true, and Checked
                    // and Unchecked share one handler that reads IsChecked.
                    this._cbIsNormalizedRPPvalues.IsChecked = ConfigBus.getParameter<bool>("IsNormalizedRPPvalues", true);
                    this._cbIsNormalizedRPPvalues.Checked += this._cbIsNormalizedRPPvalues_Checked;
                    this._cbIsNormalizedRPPvalues.Unchecked += this._cbIsNormalizedRPPvalues_Checked;
                }
                else if (_btnEnableHorizontalConstLines == null)
                {
                    _btnEnableHorizontalConstLines = control as ToggleButton;
                    _btnEnableHorizontalConstLines.ToolTip = LocalizerBus.getL("EnableHorizontalConstLines");
                    // The chart's horizontal-line flag is restored from ConfigBus (default true)
                    // before the button copies it, so the toggle starts in step with the chart.
                    this._chart.IsEnableHorizontalConstLines = ConfigBus.getParameter<bool>("IsEnableHorizontalConstLines", true);
                    _btnEnableHorizontalConstLines.IsChecked = _chart.IsEnableHorizontalConstLines;
                    _btnEnableHorizontalConstLines.Checked += this._btnEnableHorizontalConstLines_Checked;
                    _btnEnableHorizontalConstLines.Unchecked += this._btnEnableHorizontalConstLines_Checked;
                }
                else if (_btnEnableVerticalConstLines == null)
                {
                    _btnEnableVerticalConstLines = control as ToggleButton;
                    // Unlike the horizontal toggle, the vertical one gets no saved initial state
                    // here.
                    _btnEnableVerticalConstLines.ToolTip = LocalizerBus.getL("EnableVerticalConstLines");
                    _btnEnableVerticalConstLines.Checked += this._btnEnableVerticalConstLines_Checked;
                    _btnEnableVerticalConstLines.Unchecked += this._btnEnableVerticalConstLines_Checked;
                }
            }
            else if (control is StackPanel)
            {
                // Forced horizontal and left-aligned so the series checkbox columns built by
                // recreateControls sit side by side.
                _panel = control as StackPanel;
                _panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                _panel.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else if (control is ToolBar)
            {
                this._tbTopChartSettings = control as ToolBar;
            }
        }

        /// <summary>
        /// A null IsChecked is treated as true; the value goes to ParameterBus rather than
        /// ConfigBus, and then the chart is fully rebuilt.
        /// </summary>
        private void _cbIsNormalizedRPPvalues_Checked(object sender, RoutedEventArgs e)
        {
            if (_cbIsNormalizedRPPvalues != null)
            {
                var val = this._cbIsNormalizedRPPvalues.IsChecked ?? true;
                ParameterBus.setParameter("IsNormalizedRPPvalues", val);
                this.fullUpdateChart();
            }
        }

        /// <summary>
        /// The vertical-line state is applied to the chart and redrawn but not saved, while the
        /// horizontal handler below also writes IsEnableHorizontalConstLines to ConfigBus.
        /// </summary>
        private void _btnEnableVerticalConstLines_Checked(object sender, RoutedEventArgs e)
        {
            if (this._chart != null)
            {
                _chart.IsEnableVerticalConstLines = (sender as ToggleButton).IsChecked.Value;
                this.fullUpdateChart();
            }
        }


        private void _btnEnableHorizontalConstLines_Checked(object sender, RoutedEventArgs e)
        {
            if (this._chart != null)
            {
                _chart.IsEnableHorizontalConstLines = (sender as ToggleButton).IsChecked.Value;
                ConfigBus.setParameter("IsEnableHorizontalConstLines", _chart.IsEnableHorizontalConstLines);
                this.fullUpdateChart();
            }
        }

        public override bool isCreatable()
        { return true; }

        private void onUpdateChartMessage(object args)
        {
            fullUpdateChart();
        }

        /// <summary>
        /// Skipped while the chart is missing or hidden. The using block covers only the query, so
        /// the progress helper is created, sent with query 4112 and disposed before base.update
        /// runs.
        /// </summary>
        public override void update()
        {
            if (this._chart != null && _chart.IsVisible())
            {
                using (ProgressBarHelper helper = new ProgressBarHelper(1, 0, 100, null))
                    MessageBus.sendQuery(new CQuery(4112, "ProgressBarHelper", helper));

                base.update();
            }
        }

        /// <summary>
        /// On show, the chart is zoomed out and each control is shown or hidden by the current
        /// object's type; on hide, every linked control is hidden. The series panel follows
        /// isVisible in both cases.
        /// </summary>
        protected override void setControlsVisible(bool isVisible)
        {
            base.setControlsVisible(isVisible);

            if (isVisible)
            {
                this._chart.DataZoomOut();
                var currentObj = getCurrentObject();
                if (_addToReportButton != null)
                    this._addToReportButton.Visibility = System.Windows.Visibility.Visible;
                if (_addIndividualChartToReportButton != null)
                    this._addIndividualChartToReportButton.Visibility = System.Windows.Visibility.Visible;
                // The settings button is shown only for IChart objects.
                if (_chartSettingsButton != null)
                    if (currentObj is IChart)
                        this._chartSettingsButton.Visibility = System.Windows.Visibility.Visible;
                    else
                        _chartSettingsButton.Visibility = System.Windows.Visibility.Hidden;
                if (_btnEnableHorizontalConstLines != null)
                {
                    // Horizontal const lines are hidden for a region and for a group that holds
                    // only regions.
                    if (currentObj is IPFRegion ||
                        currentObj is CGroupObject && (currentObj as CGroupObject).isContainsOnly<IPFRegion>())
                        this._btnEnableHorizontalConstLines.Visibility = System.Windows.Visibility.Hidden;
                    else
                        this._btnEnableHorizontalConstLines.Visibility = System.Windows.Visibility.Visible;
                }
                if (_cbIsNormalizedRPPvalues != null)
                {
                    // The normalization box is checked only for a CGroupObject whose saved
                    // parameter is true. For report charts it is collapsed rather than hidden.
                    this._cbIsNormalizedRPPvalues.IsChecked = currentObj is telrara.Objects.CGroupObject && ConfigBus.getParameter<bool>("IsNormalizedRPPvalues", true);
                    this._cbIsNormalizedRPPvalues.Visibility = currentObj is IReportChart ? Visibility.Collapsed : Visibility.Visible;
                    // The MoveSpeedTime chart and density-time charts hide both the normalization
                    // box and the horizontal toggle, overriding the settings above.
                    if ((currentObj is IChart ch && ch.ChartId == "MoveSpeedTime") ||
                         currentObj is IEvacuationChartDensityTime)
                    {
                        this._cbIsNormalizedRPPvalues.Visibility = Visibility.Hidden;
                        this._btnEnableHorizontalConstLines.Visibility = Visibility.Hidden;
                    }
                }
            }
            else
            {
                if (this._addToReportButton != null)
                    this._addToReportButton.Visibility = System.Windows.Visibility.Hidden;
                if (this._addIndividualChartToReportButton != null)
                    this._addIndividualChartToReportButton.Visibility = System.Windows.Visibility.Hidden;
                if (this._chartSettingsButton != null)
                    this._chartSettingsButton.Visibility = System.Windows.Visibility.Hidden;
                if (this._btnEnableHorizontalConstLines != null)
                    this._btnEnableHorizontalConstLines.Visibility = System.Windows.Visibility.Hidden;
                if (this._btnEnableVerticalConstLines != null)
                    this._btnEnableVerticalConstLines.Visibility = System.Windows.Visibility.Hidden;
                if (this._cbIsNormalizedRPPvalues != null)
                    this._cbIsNormalizedRPPvalues.Visibility = System.Windows.Visibility.Hidden;
            }
            if (_panel != null)
            {
                if (isVisible)
                    _panel.Visibility = System.Windows.Visibility.Visible;
                else
                    _panel.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Collects the series for obj into result. Regions gather into a separate list so the
        /// checkbox panel can list every series while only the ticked ones reach result. Evacuation
        /// charts with ChartId DensityTime go through getDataForDensityTime, and all other objects
        /// use the base data.
        /// </summary>
        protected override void getDataForObject(IObject obj, List<ISeriesData> result)
        {
            if (obj is IPFRegion)
            {
                // With no result list, the region branch returns before the toolbar update at the
                // end.
                if (result == null) return;

                List<ISeriesData> filtered = new List<Chart.ISeriesData>();
                base.getDataForObject(obj, filtered);

                // The panel is rebuilt from the full list, so unticked series keep their checkbox
                // and can be ticked again.
                recreateControls(filtered);

                foreach (ISeriesData source in filtered)
                    if (IsChecked(source))
                        result.Add(source);
            }
            else if (obj is IEvacuationChart chart)
            {
                if (chart.ChartId == "DensityTime")
                    getDataForDensityTime(chart, result);
                else
                    base.getDataForObject(obj, result);
            }
            else
            {
                base.getDataForObject(obj, result);
                // For start-time detection, a red limit line is drawn at GetF() when it is a
                // number. It stretches over the modelling time: the scenario's VELBELIA calculation
                // time if set, otherwise the last X of the first series.
                if (result.Count > 0 && obj is IEvacuationStartTimeDetect detect)
                {

                    var q = detect.GetF();

                    if (!double.IsNaN(q))
                    {
                        var datasource = result.First();
                        if (datasource.Points.Count > 0)
                        {
                            IScenario scenario = obj.getObjectCast<IScenario>();
                            double modelingTime = datasource.Points.Last().X;
                            if (scenario != null &&
                                !double.IsNaN(scenario.VELBELIACalculationTime))
                                modelingTime = scenario.VELBELIACalculationTime;
                            // This is applied after the scenario override as well, so 600 becomes
                            // 10 when time is shown in minutes.
                            if (!double.IsNaN(modelingTime) && ConfigBus.getParameter("IsTimeInMinutes", false))
                                modelingTime /= 60;

                            var line = new Chart.CConstLine(datasource.Quantity, System.Drawing.Color.Red, q);
                            line.Length = modelingTime;
                            line.Text = LocalizerBus.getL("MaxParameterValue");
                            datasource.addConstLine(line, true);
                        }
                    }
                }
            }

            // Toolbar visibility is set on the main thread and this call waits for it. The toolbar
            // is hidden for fire loading and start-time detection objects.
            ThreadHelper.RunInMainThreadWait(() =>
            {
                if (obj is IFireLoading ||
                    obj is IEvacuationStartTimeDetect)
                    _tbTopChartSettings.Visibility = Visibility.Hidden;
                else
                    _tbTopChartSettings.Visibility = Visibility.Visible;
            });
        }

        private void getDataForDensityTime(IChart chart, List<ISeriesData> result)
        {
        }

        /// <summary>
        /// Rebuilds the series checkbox grid inside _panel. Off the UI thread it reposts itself
        /// through BeginInvoke and returns at once, so the panel changes after the caller has moved
        /// on. The panel is cleared before the object check, so for objects other than a region or
        /// group it stays empty.
        /// </summary>
        private void recreateControls(List<ISeriesData> sources)
        {
            if (this._panel == null)
            {
                return;
            }
            if (!this._panel.Dispatcher.CheckAccess())
            {
                this._panel.Dispatcher.BeginInvoke(new Action<List<ISeriesData>>(this.recreateControls), new object[] { sources });
                return;
            }
            this._panel.Children.Clear();

            var obj = this.getCurrentObject();

            if (!(obj is IPFRegion) && !(obj is CGroupObject))
            {
                return;
            }
            this._selectAllCheckBox = null;
            // Column 0 holds the select-all box and each later column holds five series, with one
            // spare. For example, 12 series give 12/5+2 = 4 columns: series 0-4 go in column 1,
            // 5-9 in column 2 and 10-11 in column 3.
            int num = sources.Count / 5 + 2;
            StackPanel[] array = new StackPanel[num];
            StackPanel stackPanel;
            for (int i = 0; i < num; i++)
            {
                stackPanel = new StackPanel();
                stackPanel.Margin = new Thickness(10.0, 0.0, 0.0, 0.0);
                stackPanel.VerticalAlignment = VerticalAlignment.Top;
                array[i] = stackPanel;
                this._panel.Children.Add(stackPanel);
            }
            if (sources.Count > 0)
            {
                this._selectAllCheckBox = new CheckBox();
                this._selectAllCheckBox.Content = LocalizerBus.getL("SelectAll");
                this._selectAllCheckBox.Margin = new Thickness(2.0, 2.0, 2.0, 10.0);
                // A left border is inserted ahead of all columns, so _panel.Children holds the
                // border first and then the columns; the click handlers skip it because it is not
                // a StackPanel.
                System.Windows.Controls.Border e = new System.Windows.Controls.Border();
                e.BorderThickness = new Thickness(1.0, 0.0, 0.0, 0.0);
                e.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
                e.VerticalAlignment = VerticalAlignment.Stretch;
                this._panel.Children.Insert(0, e);
                array[0].Children.Add(this._selectAllCheckBox);
            }
            // flag stays true only if every series is ticked, and it sets the initial select-all
            // state.
            bool flag = true;
            for (int i = 0; i < sources.Count; i++)
            {
                var obj2 = sources[i];
                var num2 = i / 5 + 1;
                var stackPanel2 = array[num2];
                addCheckBox(stackPanel2, obj2);
                if (!this.IsChecked(obj2))
                {
                    flag = false;
                }
            }
            if (this._selectAllCheckBox != null)
            {
                this._selectAllCheckBox.IsChecked = new bool?(flag);
                // The Click handler is attached after IsChecked is set; Click is raised by user
                // clicks, not by assigning IsChecked in code.
                this._selectAllCheckBox.Click += new RoutedEventHandler(this.selectAllCheckBox_Click);
            }
        }

        /// <summary>
        /// Returns null without adding anything when the source, the panel or the linked IObject is
        /// missing. The caption is the object name plus the localized quantity, with underscores
        /// doubled so WPF shows them literally instead of as access-key markers. The series is kept
        /// in Tag for checkBox_Click.
        /// </summary>
        private CheckBox addCheckBox(StackPanel panel, ISeriesData source)
        {
            if (source == null)
            {
                return null;
            }
            if (panel == null)
            {
                return null;
            }
            var obj = source.LinkedObject as IObject;
            if (obj == null)
            {
                return null;
            }
            string caption = obj.getName() + ", " + LocalizerBus.getL(source.Quantity);
            if (!string.IsNullOrWhiteSpace(caption))
                caption = caption.Replace("_", "__");

            var checkBox = new CheckBox();
            checkBox.Content = caption;
            checkBox.Tag = source;
            checkBox.IsChecked = new bool?(IsChecked(source));
            checkBox.Click += new RoutedEventHandler(checkBox_Click);
            checkBox.Margin = new Thickness(2.0, 2.0, 2.0, 2.0);
            panel.Children.Add(checkBox);
            return checkBox;
        }

        /// <summary>
        /// Series not linked to an IPFRegion always count as ticked, so every non-region series
        /// passes the filter in getDataForObject.
        /// </summary>
        private bool IsChecked(ISeriesData source)
        {
            if (source != null)
            {
                IPFRegion region = source.LinkedObject as IPFRegion;
                if (region != null)
                {
                    return region.IsVisibleSeries(source.Quantity);
                }
            }
            return true;
        }

        /// <summary>
        /// Calls the region only when the requested state differs from the current one, so repeated
        /// calls with the same value do nothing.
        /// </summary>
        private void SetChecked(ISeriesData source, bool val)
        {
            if (source != null)
            {
                IPFRegion region = source.LinkedObject as IPFRegion;
                if (region != null)
                {
                    if (IsChecked(source))
                    {
                        if (!val)
                        {
                            region.SetInvisibleSeries(source.Quantity);
                        }
                    }
                    else if (val)
                    {
                        region.SetVisibleSeries(source.Quantity);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the select-all state from every series box in the columns. It then stores the
        /// clicked box's state on its region and sends 4097 with the series, which this view
        /// answers with a full update.
        /// </summary>
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            var obj = sender as CheckBox;
            if (obj == null)
                return;
            var series = obj.Tag as ISeriesData;
            if (series == null)
                return;
            var flag = true;
            foreach (var item in this._panel.Children)
            {
                var stackPanel = item as StackPanel;
                if (stackPanel != null)
                {
                    // The columns hold only checkboxes, so the cast in foreach holds; the
                    // select-all box is excluded by reference.
                    foreach (CheckBox child in stackPanel.Children)
                    {
                        if (child != this._selectAllCheckBox && child.IsChecked == false)
                        {
                            flag = false;
                            break;
                        }
                    }
                }
            }
            if (this._selectAllCheckBox != null)
            {
                this._selectAllCheckBox.IsChecked = new bool?(flag);
            }
            SetChecked(series, obj.IsChecked ?? false);
            MessageBus.sendMessage(4097, series);
        }

        /// <summary>
        /// Copies the select-all state to every box in every column, the select-all box included.
        /// It has no Tag, so only series boxes reach SetChecked. A single 4097 with a null payload
        /// then triggers one full update.
        /// </summary>
        private void selectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            foreach (var child in this._panel.Children)
            {
                var stackPanel = child as StackPanel;
                if (stackPanel != null)
                {
                    foreach (var item in stackPanel.Children)
                    {
                        var cb = item as CheckBox;
                        cb.IsChecked = checkBox.IsChecked;
                        var obj = cb.Tag as ISeriesData;
                        if (obj != null)
                        {
                            SetChecked(obj, cb.IsChecked ?? false);
                        }
                    }
                }
            }
            MessageBus.sendMessage(4097, null);
        }
    }

}
