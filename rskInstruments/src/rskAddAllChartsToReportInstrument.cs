/*
 * A push-button instrument that, when there is a current object, sends query 4124 over the message
 * bus and then asks every view to refresh. The current object is not passed with the query. It
 * only decides whether anything is sent.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструмент добавления в отчет графиков.</summary>
    public class rskAddAllChartsToReportInstrument : CPushButtonInstrument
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
            base.select();

            IObject current = getCurrentObject();
            // With no current object, neither the query nor the view refresh is sent.
            if (current == null)
                return;

            /// Запрос добавления всех графиков.   
            MessageBus.sendQuery(new CQuery(4124));
            /// Генерация запроса обновления.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
        }
    }
}
