/*
 * Answers operation code 4133 by passing a record request on to the message bus and optionally
 * smoothing the result. The section, source and linked object from the incoming query are copied
 * into a GET_RECORDS query. That query's DataRecords are read back and written onto the original
 * query under the same key, filtered or unfiltered.
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Data;
using telrara.Data.Filters;
using telrara.Executors;
using rsk.Objects;
using telrara.Info;

namespace rsk.Executors
{
    public class rskDataRoutinsExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            this.addOperationCode(4133);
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
                case 4133:
                    this.getDataRecords(query);
                    break;
            }
        }
        #region 4133

        private void getDataRecords(IQuery query)
        {   
            string sectionId = query.getParameter<string>("SectionId", "");
            string sourceId = query.getParameter<string>("SourceId", "");
            object linkedObject = query.getParameter<object>("LinkedObject", null);
           
            CQuery q1 = new CQuery((int)QueryCode.GET_RECORDS);
            q1.setParameter("SectionId", sectionId);
            q1.setParameter("SourceId", sourceId);
            q1.setParameter("LinkedObject", linkedObject);
            MessageBus.sendQuery(q1);
            // Null when nothing filled DataRecords, because null is the fallback given here.
            List<IDataRecord> records = q1.getParameter<List<IDataRecord>>("DataRecords", null);
            var isEnabled = ConfigBus.getParameter<bool>("IsDataFiltrationEnabled", true);
            // Smoothing applies only when the linked object is an IFDSDevice and the
            // IsDataFiltrationEnabled setting is on, which it is when not configured. Every other
            // case returns the raw list unchanged.
            if (linkedObject is IFDSDevice && isEnabled)
            {
                // The moving-average window comes from FiltrationWindowWidth and is 20 when that
                // setting is absent.
                var filter = new MovingAverageFilter 
                { 
                    WindowSize = ConfigBus.getParameter<int>("FiltrationWindowWidth", 20)   
                };
              
                var filteredRecords = filter.filter(records);
                
                query.setParameter("DataRecords", filteredRecords);
                return;
            }
            query.setParameter("DataRecords", records);
        }
        #endregion
    }
}
