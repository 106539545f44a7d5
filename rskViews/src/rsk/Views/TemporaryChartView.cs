/*
 * Adds a red horizontal reference line to a chart view whose data comes from the base chart view.
 * After the base class fills the series list, any object that reports a finite value through
 * `IEvacuationStartTimeDetect.GetF` gets a constant line at that value on the first series. The
 * line's length is taken from the scenario's calculation time, or else from the last point's X,
 * and is converted to minutes when configured. `applySettings` and `fullUpdateChart` only pass a
 * config flag and control visibility to the shared chart before the base logic runs.
 */
using System.Collections.Generic;
using System.Linq;

using telrara.Buses;
using telrara.Objects;
using telrara.Views;

using Chart;
using rsk.Objects;

namespace rsk.Views
{
    /// <summary>
    /// Класс "графики по-новому" 
    /// </summary>
    public class TemporaryChartView : rskChartViewBase
    {
        /// <summary>
        /// Returning false keeps this view out of the set of views that can be created directly.
        /// </summary>
        public override bool isCreatable()
        {
            return false;
        }

        public void applySettings()
        {
            _chart.IsEnableHorizontalConstLines = ConfigBus.getParameter("IsEnableHorizontalConstLines", true);
        }
        
        /// <summary>
        /// Controls are made visible before the base redraw, so the redrawn chart is shown with
        /// them.
        /// </summary>
        public override void fullUpdateChart()
        {
            setControlsVisible(true);
            base.fullUpdateChart();
        }

        protected override void getDataForObject(IObject obj, List<ISeriesData> result)
        {
            base.getDataForObject(obj, result);
            // The reference line is attached only to the first series, so nothing is added when
            // the base produced no series.
            if (result.Count > 0)
            {
                IEvacuationStartTimeDetect start = obj as IEvacuationStartTimeDetect;
                if (start != null)
                {
                    double value = start.GetF();
                    if (!double.IsNaN(value))
                    {
                        ISeriesData data_new  = result.First();
                        if (data_new.Points.Count > 0)
                        {
                            IScenario scenario  = obj.getObjectCast<IScenario>();

                            // The last point's X is the default length, so the line spans the
                            // plotted data.
                            double time = data_new.Points.Last().X;
                            if( null != scenario && !double.IsNaN(scenario.VELBELIACalculationTime))
                            {
                                // A defined scenario calculation time overrides that default.
                                time = scenario.VELBELIACalculationTime;
                            }
                            if (!double.IsNaN(time))
                            {
                                // Seconds are divided by 60 here, so 600 becomes 10 when
                                // IsTimeInMinutes is on.
                                if (ConfigBus.getParameter("IsTimeInMinutes", false))
                                {
                                    time = time / 60;
                                }
                            }

                            IConstLine line = new CConstLine(data_new.Quantity, System.Drawing.Color.Red, value);
                            line.Length = time;
                            line.Text = LocalizerBus.getL("MaxParameterValue");

                            // The line uses the series' own quantity, so it is drawn against the
                            // same value scale as the data.
                            data_new.addConstLine(line, true);
                        }
                    }
                }
            }
        }
    }
}
