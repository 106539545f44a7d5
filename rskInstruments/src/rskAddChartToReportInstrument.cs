/*
 * Binds the shared chart-to-report button behaviour to the btnAddChartToReport control with a
 * Ctrl+B hint, and sets the code that the base select() sends.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary>Инструменты добавления в отчет графика для объекта.</summary>
    public class rskAddChartToReportInstrument : rskAddChartToReportInstrumentBase
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addComponentName("btnAddChartToReport");
            setToolTip("AddChartToReport");
            setHotKeyToolTip("Ctrl+B");
            // Replaces the -1 default of the inherited field. The base select() builds its query
            // from this value.
            _operation_code = 4123;
        }       
    }
}
