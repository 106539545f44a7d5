/*
 * Shared push-button behaviour for adding a scenario chart to the report. select() finds the
 * scenario that owns the current object and sends a query carrying it, using the operation code a
 * subclass sets in initialize(). It then requests a refresh of all views. The subclasses shown
 * differ only in control name, tooltip and that code.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструменты добавления в отчет графика для объекта.</summary>
    public class rskAddChartToReportInstrumentBase : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="IInstrument.select"/>
        public override void select()
        {
            // The action runs only while a linked button exists and is visible. A hidden or
            // unlinked control turns select() into a no-op before base.select() is reached.
            if (_linkedButton == null || _linkedButton.Visibility != System.Windows.Visibility.Visible)
                return;

            base.select();

            IObject current = getCurrentObject();
            if (current == null)
                return;

            /// Получение сценария и генерация запроса его обработки.
            IScenario scenario = current.getObjectCast<IScenario>();
            // If the current object yields no scenario, the query is still sent, with a null
            // Scenario parameter.
            CQuery operationQuery = new CQuery(_operation_code);
            operationQuery.setParameter("Scenario", scenario);
            MessageBus.sendQuery(operationQuery);

            /// Генерация запроса обновления.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
        }

        /// <summary>Код операции.</summary>
        protected int _operation_code = -1;
    }
}
