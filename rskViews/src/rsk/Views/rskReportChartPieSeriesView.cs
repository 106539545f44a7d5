/*
 * Draws a single series from the `Data` property as either a pie chart or a bar chart with a fixed
 * margin. Each redraw discards the control's charts and builds a new chart and series. One data
 * point is added for each `Data.Data` item, with fills cycling through the configured
 * evacuation-path colours. Each point also gets its own data-label style. Bar charts also get
 * ordinal X labels, an optional Y title and a bar width based on the item count. The object-based
 * data path of the base view is not used and throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using rsk.Objects;

using Chart;

using Nevron.Chart;
using Nevron.Chart.Wpf;
using Nevron.GraphicsCore;
using Nevron.Dom;
using System.Windows.Media;
using System.Windows;

using telrara;
using telrara.Views;
using telrara.Objects;

using telrara.Buses;

namespace rsk.Views
{
    /// <summary>
    /// <para>Класс-представление секторного графика в виде круговой диаграммы</para> 
    /// </summary>
    public class rskReportChartPieSeriesView : rskChartViewBase
    {
        #region Данные

        /// <summary>
        /// Тип серии
        /// </summary>
        public SeriesType SeriesType { get; set; } = SeriesType.Pie;
        /// <summary>
        /// Данные
        /// </summary>
        public ISeriesDataValue Data { get; set; }

#endregion

        #region CCursorView interface
        public override bool isCreatable()
        {
            return false;
        }

        /// <summary>
        /// Создание диаграммы
        /// </summary>
        /// <returns></returns>
        private NChart CreateChart()
        {
            // Only Bar and Pie are handled, so any other SeriesType set on the property makes each
            // redraw throw NotSupportedException.
            switch (SeriesType)
            {
                case SeriesType.Bar:
                    {
                        return new NCartesianChart();
                    }
                case SeriesType.Pie:
                    {
                        return new NPieChart()
                        {
                            Margins = new NMarginsL(100)
                        };
                    }
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }

        /// <summary>
        /// Перерисовка диаграммы
        /// </summary>
        public override void fullUpdateChart()
        {
            // Nothing is rebuilt while the chart is missing or hidden, so a later call is needed
            // once it becomes visible.
            if (_chart == null || !_chart.IsVisible())
                return;

            NChartControl control = _chart.getChartControl();
            NChart chart = CreateChart();
            chart.Enable3D = false;
            // Clearing the charts first keeps one chart in the control, even after repeated
            // redraws.
            control.Charts.Clear();
            control.Charts.Add(chart);
            // The series kind follows SeriesType, the same value used to pick the chart.
            NSeries result = chart.Series.Add(SeriesType);
            result.BorderStyle.Color = System.Drawing.Color.LemonChiffon;

            // A value of -1 means the palette is empty; data points then get no explicit fill.
            int colorsCounter = -1;
            List<Color> colors = telrara.Buses.ConfigBus.GetEvacuationPathsColors();
            if (colors.Count > 0)
            {
                colorsCounter = 0;
            }

            bool first = true;
            NAxis axis = null;

            result.Values.ValueFormatter = new NNumericValueFormatter(Data.ValueFormat);
            // Axis setup is skipped for pies, so `axis` stays null and no custom X labels are
            // added in the loop below.
            if (SeriesType != SeriesType.Pie)
            {
                axis = chart.Axis(StandardAxis.PrimaryX);
                NAxis second = chart.Axis(StandardAxis.PrimaryY);

                if (axis != null)
                {
                    // Automatic labels are turned off so that the category names added per item
                    // are the only X labels.
                    NOrdinalScaleConfigurator ordinalAxisConfigurator = axis.ScaleConfigurator as NOrdinalScaleConfigurator;
                    if (ordinalAxisConfigurator != null)
                        ordinalAxisConfigurator.AutoLabels = false;
                }

                if (second != null)
                {
                    if (Data.IsValueTitle)
                    {
                        NStandardScaleConfigurator valueConfigurator = second.ScaleConfigurator as NStandardScaleConfigurator;
                        if (valueConfigurator != null)
                            valueConfigurator.Title.Text = Data.ValueTitle;
                    }
                }
            }

            result.DataLabelStyle.TextStyle = new NTextStyle(new System.Drawing.Font("Tahoma", 12f));
            foreach (DataValue item in Data.Data)
            {
                // `first` is never cleared, so on bar charts every item gets a custom label at the
                // index its point is about to take.
                if (first && axis != null)
                {
                    NCustomValueLabel label = new NCustomValueLabel(result.GetDataPointCount(), item.Label);
                    axis.ScaleConfigurator.CustomLabels.Add(label);
                }

                NDataPoint dataPoint = null;

                // Without a palette, every item adds a data point with no explicit fill, so
                // labels stay aligned with their index.
                if (colorsCounter == -1)
                {
                    dataPoint = new NDataPoint(item.Value, item.Label);

                    result.AddDataPoint(dataPoint);
                }
                else
                {
                    // Only RGB is copied, so any alpha in the configured colour is dropped and the
                    // fill is opaque.
                    int r = colors[colorsCounter].R;
                    int g = colors[colorsCounter].G;
                    int b = colors[colorsCounter].B;

                    dataPoint = new NDataPoint(item.Value, item.Label, new NColorFillStyle(System.Drawing.Color.FromArgb(r, g, b)));
                    result.AddDataPoint(dataPoint);

                    // The index wraps to cycle the palette; with 3 colours and 5 items the fills
                    // use colours 0, 1, 2, 0, 1.
                    ++colorsCounter;
                    if (colorsCounter >= colors.Count)
                    {
                        colorsCounter = 0;
                    }
                }

                // в конце всегда добавляем паттерн для значений в DataLabel
                SetupDataLabel(result);

                if (item.IsGreat)
                {
                    // для выделения наибольшего участка, в паттерн значения в DataLabel добавляем символ ">"
                    NDataLabelStyle style = result.DataLabelStyles[result.DataLabelStyles.Count - 1] as NDataLabelStyle;
                    // The style just appended for this point is the last one, so the ">" prefix
                    // marks only the current item's label.
                    style.Format = ">" + style.Format;
                }
            }

            // Bars widen by 10% per item up to 70%, so 3 items give 30% and 8 or more give 70%.
            float widthPercent = Math.Min(70f, Data.Data.Count * 10f);
            foreach (object obj in chart.Series)
            {
                NBarSeries barSeries = obj as NBarSeries;
                if (null != barSeries)
                {
                    barSeries.WidthPercent = widthPercent;
                }
            }

            // The control is refreshed only after all points and styles are in place.
            _chart.updateControl();
        }

        /// <summary>
        /// Настройка метки значений для вывода
        /// </summary>
        /// <param name="series"></param>
        private void SetupDataLabel(NSeries series)
        {
            // A pie label shows the value with its unit above the item label, because pies have no
            // axis to carry the names. A bar label shows only the value.
            string pattern = string.Empty;
            if (SeriesType == SeriesType.Pie)
            {
                pattern = "<value> " + Data.ValueMeasure + Environment.NewLine + "<label>";
            }
            else
            {
                pattern = "<value>";
            }

            NDataLabelStyle dataLabelStyle = new NDataLabelStyle();
            dataLabelStyle.Visible = true;
            dataLabelStyle.Format = pattern;

            // Writing at index Count appends a style, so when the collection starts empty the
            // style for point i sits at index i.
            series.DataLabelStyles[series.DataLabelStyles.Count] = dataLabelStyle;
        }

        /// <summary>
        /// Получить данные по объекту
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="result"></param>
        protected override void getDataForObject(IObject obj, List<ISeriesData> result)
        {
            // This view reads its values from the Data property, so any caller that requests data
            // per object gets NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion
    }
}
