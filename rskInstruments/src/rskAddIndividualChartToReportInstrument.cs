/*
 * Variant of the chart-to-report button bound to btnAddIndividualChartToReport. With it, the base
 * select() sends query code 4125 together with the current scenario.
 */
namespace rsk.Instruments
{
    /// <summary>Инструменты добавления в отчет графика для объекта.</summary>
    public class rskAddIndividualChartToReportInstrument : rskAddChartToReportInstrumentBase
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnAddIndividualChartToReport");
            setToolTip("AddIndividualChartToReport");
            _operation_code = 4125;
        }       
    }
}
