/*
 * Sets one probability value, read from the query's Probability parameter, as Ppr on every
 * scenario in the model. It then sends a property-view update message.
 */
using telrara.Info;
using System;
using telrara.Executors;
using rsk.Objects;
using telrara.Objects;
using telrara.Buses;

namespace rsk.Executors
{
    public class rskSetAllScenariosProbabilitySetValuesExecutor : CExecutor
    {

        public override void initialize()
        {
            base.initialize();
            // The executor only receives queries whose operation code it has registered here.
            this.addOperationCode(OperationCodes.SetAllScenariosProbabilitySetValuesQuery);

        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null)
                return;

            var scenarios = this._model.getObjectsCast<IScenario>();
            var probability = query.getParameter<double>("Probability");

            // Each scenario gets the same value, so earlier per-scenario probabilities are
            // overwritten; an empty model changes nothing.
            foreach (var scenario in scenarios)
            {
                scenario.Ppr = probability;
            }
            
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_PROPERTY_VIEW, this._model.Cursor.Object is IScenario);
        }
    }
}
