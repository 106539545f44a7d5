using telrara.Buses;
using telrara.Data;
using telrara.Data.Filters;
using telrara.Objects;
using System.Collections.Generic;

namespace telrara.Executors
{
    public class telraraDataRoutinsExecutor : CExecutor
    {
        private CDataCollector _collector;

        public override void initialize()
        {
            base.initialize();
            _collector = new CDataCollector();

            addOperationCode(Query.ADD_DATA_RECORD);
            addOperationCode(Query.ADD_DATA_RECORDS);
            addOperationCode(Query.GET_RECORDS_LIST);
            addOperationCode(Query.CHECK_EXIST_RECORDS);
            addOperationCode(Query.REMOVE_ALL_RECORDS);
            addOperationCode(Query.REMOVE_RECORDS_BY_SECTION);
            addOperationCode(Query.GET_RELATIVE_TIME_VALUE_GREATER);
            addOperationCode(Query.GET_RELATIVE_TIME_VALUE_LOWER);
            addOperationCode(Query.GET_ALL_DATA);
            addOperationCode(Query.SET_ALL_DATA);
            addOperationCode(Query.DUBLICATE_DATA_SECTION);
        }
        
        public override bool isCreatable() { return true; }
                
        public override void execute(IQuery query)
        {
            if (query == null) return;

            switch ((Query)query.OperationCode)
            {
                case Query.ADD_DATA_RECORD:
                    addDataRecord(query);
                    break;
                case Query.ADD_DATA_RECORDS:
                    addDataRecords(query);
                    break;
                case Query.GET_RECORDS_LIST:
                    getRecords(query);
                    break;
                case Query.CHECK_EXIST_RECORDS:
                    CheckExistRecords(query);
                    break;
                case Query.REMOVE_ALL_RECORDS:
                    removeAllRecords(query);
                    break;
                case Query.REMOVE_RECORDS_BY_SECTION:
                    removeRecords(query);
                    break;
                case Query.GET_RELATIVE_TIME_VALUE_GREATER:
                    getRelativeTimeValueGreater(query);
                    break;
                case Query.GET_RELATIVE_TIME_VALUE_LOWER:
                    getRelativeTimeValueLower(query);
                    break;
                case Query.GET_ALL_DATA:
                    getAllData(query);
                    break;
                case Query.SET_ALL_DATA:
                    setAllData(query);
                    break;
                case Query.DUBLICATE_DATA_SECTION:
                    dublicateDataSection(query);
                    break;
            }
        }

        private void addDataRecord(IQuery query)
        {
            IDataRecord record = query.getParameter<IDataRecord>("DataRecord", null);
            string datasection = query.getParameter<string>("SectionId", string.Empty);

            _collector.addData(datasection, record);
        }

        private void addDataRecords(IQuery query)
        {
            List<IDataRecord> records = query.getParameter<List<IDataRecord>>("DataRecords", null);
            string datasection = query.getParameter<string>("SectionId", string.Empty);

            _collector.addData(datasection, records);
        }

        private void getRecords(IQuery query)
        {
            string datasection = query.getParameter<string>("SectionId", string.Empty);
            string sourceid = query.getParameter<string>("SourceId", string.Empty);
            IObject linkedObject = query.getParameter<IObject>("LinkedObject", null);
            string linkedObjectClassName = (linkedObject == null ? string.Empty : linkedObject.GetType().Name);

            List<IDataRecord> list = _collector.getData(datasection, sourceid, linkedObjectClassName);

            query.setParameter("DataRecords", list);
        }

        private void CheckExistRecords(IQuery query)
        {
            string datasection = query.getParameter<string>("SectionId", string.Empty);
            string sourceid = query.getParameter<string>("SourceId", string.Empty);
            IObject linkedObject = query.getParameter<IObject>("LinkedObject", null);
            string linkedObjectClassName = (linkedObject == null ? string.Empty : linkedObject.GetType().Name);

            query.setParameter("IsExistRecords", _collector.CheckExistData(datasection, sourceid, linkedObjectClassName));
        }

        private void removeAllRecords(IQuery query)
        {
            _collector.clear();
        }

        private void removeRecords(IQuery query)
        {
            string datasection = query.getParameter<string>("SectionId", string.Empty);
            string tag = query.getParameter<string>("Tag", string.Empty);
            string sourceId = query.getParameter<string>("SourceID", string.Empty);

            if(string.IsNullOrEmpty(sourceId))
            {
                _collector.removeRecords(datasection, tag);
            }
            else
            {
                _collector.removeRecords(datasection, tag, sourceId);
            }
            
        }

        private void getRelativeTimeValueGreater(IQuery query)
        {
            double minimalRelativeTime = double.NaN;
            double mxRelTime = double.NaN;
            string datasection = query.getParameter<string>("SectionId", string.Empty);
            string sourceid = query.getParameter<string>("SourceId", string.Empty);
            IObject linkedObject = query.getParameter<IObject>("LinkedObject", null);
            string linkedObjectClassName = (linkedObject == null ? string.Empty : linkedObject.GetType().Name);
            IDataFilter datafilter = query.getParameter<IDataFilter>("DataFilter", null);
            double carrierfrequency = query.getParameter<double>("Value", 0.0);

            List<IDataRecord> list = _collector.getData(datasection, sourceid, linkedObjectClassName);
            
            if (datafilter != null)
                list = datafilter.filter(list);
            
            for (int i = 0; i < list.Count; i++)
            {
                IDataRecord rectemp = list[i];

                if (rectemp.Value > carrierfrequency)
                {
                    if (double.IsNaN(minimalRelativeTime) || minimalRelativeTime > rectemp.RelativeTime)
                        minimalRelativeTime = rectemp.RelativeTime;
                }

                if (double.IsNaN(mxRelTime) || mxRelTime < rectemp.RelativeTime)
                    mxRelTime = rectemp.RelativeTime;
            }

            query.setParameter("RelativeTime", minimalRelativeTime);
            query.setParameter("MaxCalculationTime", mxRelTime);
            query.setParameter("Records", list);
        }

        private void getRelativeTimeValueLower(IQuery query)
        {
            double minimalRelativeTime = double.NaN;
            double mxRelTime = double.NaN;
            string datasection = query.getParameter<string>("SectionId", string.Empty);
            string sourceid = query.getParameter<string>("SourceId", string.Empty);
            IObject linkedObject = query.getParameter<IObject>("LinkedObject", null);
            string linkedObjectClassName = (linkedObject == null ? string.Empty : linkedObject.GetType().Name);
            IDataFilter datafilter = query.getParameter<IDataFilter>("DataFilter", null);
            double carrierfrequency = query.getParameter<double>("Value", 0.0);

            List<IDataRecord> list = _collector.getData(datasection, sourceid, linkedObjectClassName);

            if (datafilter != null)
                list = datafilter.filter(list);

            for (int i = 0; i < list.Count; i++)
            {
                IDataRecord rectemp = list[i];

                if (rectemp.Value < carrierfrequency)
                {
                    if (double.IsNaN(minimalRelativeTime) || minimalRelativeTime > rectemp.RelativeTime)
                        minimalRelativeTime = rectemp.RelativeTime;
                }

                if (double.IsNaN(mxRelTime) || mxRelTime < rectemp.RelativeTime)
                    mxRelTime = rectemp.RelativeTime;
            }

            query.setParameter("RelativeTime", minimalRelativeTime);
            query.setParameter("MaxCalculationTime", mxRelTime);
            query.setParameter("Records", list);
        }

        private void getAllData(IQuery query)
        {
            query.setParameter("Data", _collector.getAllData());
        }

        private void setAllData(IQuery query)
        {
            Dictionary<string, List<IDataRecord>> data = query.getParameter<Dictionary<string, List<IDataRecord>>>("Data");
            _collector.setAllData(data);
        }

        private void dublicateDataSection(IQuery query)
        {
            string srcSection = query.getParameter<string>("SourceSectionId", string.Empty);
            string destSection = query.getParameter<string>("DestinationSectionId", string.Empty);

            _collector.dublicateData(srcSection, destSection);
        }
    }
}
