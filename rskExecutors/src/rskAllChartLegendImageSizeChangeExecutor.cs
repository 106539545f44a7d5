/*
 * Resizes report charts and resets chart line settings, depending on the operation code. Code 4126
 * applies one size to every IReportChart in the model. When both Width and Height are given, it
 * sets them as a pair. Otherwise it sets a centimetre width, or failing that a centimetre height,
 * and records that dimension's localized label in SelectedCurrentSize. Code 4129 looks up objects
 * by the class names in the Type parameter and resets the line settings of the chart data sources
 * beneath each one.
 */
using telrara.Executors;
using telrara.Objects;
using rsk.Objects;
using System;
using System.Collections.Generic;

namespace rsk.Executors
{
    /// <summary>
    /// Сменить размер для картинок в выбраннных описаниях сценариев
    /// </summary>
    public class rskAllChartLegendImageSizeChangeExecutor : CExecutor
    {
        /// <summary>
        /// инициализация
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            // Both codes route to execute, which branches on the code; queries with any other code
            // do nothing there.
            this.addOperationCode(4126);
            this.addOperationCode(4129);
        }

        /// <summary>
        /// может создавать
        /// </summary>
        /// <returns>флаг</returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// выполнить
        /// </summary>
        /// <param name="query">запрос</param>
        public override void execute(IQuery query)
        {
            if (query == null)
            {
                return;
            }

            if (query.OperationCode == 4126)
            {
                List<IReportChart> reportCharts = _model.getObjectsCast<IReportChart>();

                // Pixel sizes apply only as a pair. A query with just Width falls through to the
                // centimetre checks, and with neither of those it changes nothing.
                if (query.isParameterExists("Width") && query.isParameterExists("Height"))
                {
                    int width = query.getParameter<int>("Width");
                    int height = query.getParameter<int>("Height");
                    foreach (IReportChart reportChart in reportCharts)
                    {
                        reportChart.Width = width;
                        reportChart.Height = height;
                    }
                }
                else if (query.isParameterExists("ReportChartWidth_cm"))
                {
                    // When both centimetre parameters are present, only the width is applied,
                    // because this branch is checked first.
                    double reportChartWidth_cm = query.getParameter<double>("ReportChartWidth_cm");
                    foreach (IReportChart reportChart in reportCharts)
                    {
                        reportChart.ReportChartWidth_cm = reportChartWidth_cm;
                        reportChart.SelectedCurrentSize = telrara.Buses.LocalizerBus.getL("Width");
                    }
                }
                else if (query.isParameterExists("ReportChartHeight_cm"))
                {
                    double reportChartHeight_cm = query.getParameter<double>("ReportChartHeight_cm");
                    foreach (IReportChart reportChart in reportCharts)
                    {
                        reportChart.ReportChartHeight_cm = reportChartHeight_cm;
                        reportChart.SelectedCurrentSize = telrara.Buses.LocalizerBus.getL("Height");
                    }
                }


            }
            else if (query.OperationCode == 4129)
            {
                List<string> needClassNames0 = null;
                if (query.isParameterExists("Type"))
                {
                    // Split does not trim, so "A, B" yields "A" and " B" with a leading space.
                    needClassNames0 = new List<string>(query.getParameter<string>("Type").Split(','));
                }
                List<IChartDataSource> charts = new List<IChartDataSource>();
                List<IObject> needObjects0 = new List<IObject>();
                // With no Type parameter the object list stays empty, so the loop below does
                // nothing.
                if (needClassNames0 != null && needClassNames0.Count != 0)
                {
                    needObjects0 = this.Model.getObjectsByClassNames(needClassNames0);
                }

                foreach (IObject obj in needObjects0)
                {
                    // The list is cleared for each object, so indexes restart at zero: an object
                    // with three data sources gets indexes 0, 1 and 2.
                    charts.Clear();
                    obj.getAllChildsCast<IChartDataSource>(charts);

                    for (int i = 0; i < charts.Count; i++)
                    {
                        // The index is passed in, so each data source's default line settings
                        // depend on its position among its object's chart data sources.
                        charts[i].DefineDefaultLineSettings(i);
                    }
                }


            }
        }
    }
}
