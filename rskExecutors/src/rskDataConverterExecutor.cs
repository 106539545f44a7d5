/*
 * Builds chart data converter objects on request. The executor registers for operation code 4132.
 * When a query with that code arrives, it picks a converter class from the query's ConverterId
 * string and writes a new instance back into the same query under the Converter key.
 */
using telrara.Buses;
using telrara.Executors;
using rsk.Objects;
using rsk.Objects.Charts;

namespace rsk.Executors
{
    public class rskDataConverterExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            this.addOperationCode(4132);
        }
        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            if (query == null) return;
            switch (query.OperationCode)
            {
                case 4132:
                    this.getDataConverter(query);
                    break;
            }
        }

        #region 4132
        private void getDataConverter(IQuery query)
        {
            // Matching uses exact, case-sensitive string equality. A missing, empty or
            // unrecognised id leaves dataConverter null, so the caller receives Converter as null
            // rather than an error.
            string converterId = query.getParameter<string>("ConverterId", string.Empty);
            
            object dataConverter = null;
            if (converterId == "AccumulateDataConverter")
            {
                dataConverter = new CAccumulateDataConverter();
            }
            else if(converterId == "DecDataConverter")
            {
                dataConverter = new CDecDataConverter();
            }
            else if(converterId == "FlowSpeedConverter")
            {
                dataConverter = new CFlowSpeedConverter();
            }
            else if (converterId == "RelativeFlowSpeedConverter")
            {
                dataConverter = new CRelativeFlowSpeedConverter();
            }
            query.setParameter("Converter", dataConverter);
        }
        #endregion
    }
}
