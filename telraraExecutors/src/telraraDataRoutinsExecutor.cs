/*
 * Serves data-record queries by passing them to one CDataCollector, which is created in initialize
 * and stores records by section id for the life of the executor. execute switches on the query's
 * operation code. Each handler reads its inputs from named query parameters, calls the collector
 * and writes any result back into the same query, so callers read answers from the query after it
 * is handled. initialize must run before execute, because every handler uses the collector.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Data;
using telrara.Data.Filters;
using telrara.Objects;
using System.Collections.Generic;

namespace telrara.Executors
{
    public class telraraDataRoutinsExecutor : CExecutor
    {
        /// <summary>
        /// Null until initialize runs; every handler reads or changes this one store.
        /// </summary>
        private CDataCollector _collector;

        public override void initialize()
        {
            base.initialize();
            _collector = new CDataCollector();

            // Keep this list in step with the switch in execute, so that a new operation has both
            // an entry here and a case there.
            addOperationCode((int)QueryCode.ADD_DATA_RECORD);
            addOperationCode((int)QueryCode.ADD_DATA_RECORDS);
            addOperationCode((int)QueryCode.GET_RECORDS);
            addOperationCode((int)QueryCode.CHECK_EXIST_RECORDS);
            addOperationCode((int)QueryCode.REMOVE_ALL_RECORDS);
            addOperationCode((int)QueryCode.REMOVE_RECORDS);
            addOperationCode((int)QueryCode.GET_RELATIVE_TIME_VALUE_GREATER);
            addOperationCode((int)QueryCode.GET_RELATIVE_TIME_VALUE_LOWER);
            addOperationCode((int)QueryCode.GET_ALL_DATA);
            addOperationCode((int)QueryCode.SET_ALL_DATA);
            addOperationCode((int)QueryCode.DUBLICATE_DATA_SECTION);
        }
        
        public override bool isCreatable() { return true; }
                
        /// <summary>
        /// A code with no case falls through the switch and leaves the query unchanged.
        /// </summary>
        public override void execute(IQuery query)
        {
            if (query == null) return;

            switch ((QueryCode)query.OperationCode)
            {
                case QueryCode.ADD_DATA_RECORD:
                    addDataRecord(query);
                    break;
                case QueryCode.ADD_DATA_RECORDS:
                    addDataRecords(query);
                    break;
                case QueryCode.GET_RECORDS:
                    getRecords(query);
                    break;
                case QueryCode.CHECK_EXIST_RECORDS:
                    CheckExistRecords(query);
                    break;
                case QueryCode.REMOVE_ALL_RECORDS:
                    removeAllRecords(query);
                    break;
                case QueryCode.REMOVE_RECORDS:
                    removeRecords(query);
                    break;
                case QueryCode.GET_RELATIVE_TIME_VALUE_GREATER:
                    getRelativeTimeValueGreater(query);
                    break;
                case QueryCode.GET_RELATIVE_TIME_VALUE_LOWER:
                    getRelativeTimeValueLower(query);
                    break;
                case QueryCode.GET_ALL_DATA:
                    getAllData(query);
                    break;
                case QueryCode.SET_ALL_DATA:
                    setAllData(query);
                    break;
                case QueryCode.DUBLICATE_DATA_SECTION:
                    dublicateDataSection(query);
                    break;
            }
        }

        private void addDataRecord(IQuery query)
        {
            // A missing record arrives as null and a missing section as an empty string, and both
            // go to the collector unchecked.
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

        /// <summary>
        /// The linked object is matched only by its runtime class name, so two different objects of
        /// the same class select the same records. With no linked object, the empty string is
        /// passed.
        /// </summary>
        private void getRecords(IQuery query)
        {
            string datasection = query.getParameter<string>("SectionId", string.Empty);
            string sourceid = query.getParameter<string>("SourceId", string.Empty);
            IObject linkedObject = query.getParameter<IObject>("LinkedObject", null);
            string linkedObjectClassName = (linkedObject == null ? string.Empty : linkedObject.GetType().Name);

            List<IDataRecord> list = _collector.getData(datasection, sourceid, linkedObjectClassName);

            // The result goes back under "DataRecords", the same key that addDataRecords reads.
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

        /// <summary>
        /// Ignores all query parameters and empties the whole collector, not just one section.
        /// </summary>
        private void removeAllRecords(IQuery query)
        {
            _collector.clear();
        }

        private void removeRecords(IQuery query)
        {
            string datasection = query.getParameter<string>("SectionId", string.Empty);
            string tag = query.getParameter<string>("Tag", string.Empty);
            string sourceId = query.getParameter<string>("SourceID", string.Empty);

            // Without a source id, records are removed by section and tag alone; with one, the
            // removal is narrowed to that source. The key read here is "SourceID", spelled
            // differently from the "SourceId" key the other handlers read.
            if(string.IsNullOrEmpty(sourceId))
            {
                _collector.removeRecords(datasection, tag);
            }
            else
            {
                _collector.removeRecords(datasection, tag, sourceId);
            }
            
        }

        /// <summary>
        /// Finds the earliest relative time of a record whose Value is above the threshold in
        /// "Value", and the latest relative time over all records. Both start as NaN and stay NaN
        /// when no record qualifies or the list is empty. Example: records (time 1, value 5), (2,
        /// 12) and (3, 15) with Value 10 give RelativeTime 2 and MaxCalculationTime 3.
        /// </summary>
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
            
            // When a filter is given, it replaces the list, so both the scan and the returned
            // "Records" see only the filtered records.
            if (datafilter != null)
                list = datafilter.filter(list);
            
            for (int i = 0; i < list.Count; i++)
            {
                IDataRecord rectemp = list[i];

                // Strictly greater, so a record equal to the threshold does not count.
                if (rectemp.Value > carrierfrequency)
                {
                    if (double.IsNaN(minimalRelativeTime) || minimalRelativeTime > rectemp.RelativeTime)
                        minimalRelativeTime = rectemp.RelativeTime;
                }

                // The maximum is taken over every record, not only the ones above the threshold.
                if (double.IsNaN(mxRelTime) || mxRelTime < rectemp.RelativeTime)
                    mxRelTime = rectemp.RelativeTime;
            }

            query.setParameter("RelativeTime", minimalRelativeTime);
            query.setParameter("MaxCalculationTime", mxRelTime);
            query.setParameter("Records", list);
        }

        /// <summary>
        /// Same as getRelativeTimeValueGreater with the comparison reversed. With the same records
        /// and Value 10, only (1, 5) is below, giving RelativeTime 1 and MaxCalculationTime 3.
        /// </summary>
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

                // Strictly lower, so equal values are skipped here too.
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
            // Read without a default value, and passed to the collector as it comes.
            Dictionary<string, List<IDataRecord>> data = query.getParameter<Dictionary<string, List<IDataRecord>>>("Data");
            _collector.setAllData(data);
        }

        private void dublicateDataSection(IQuery query)
        {
            // Both ids default to an empty string when absent.
            string srcSection = query.getParameter<string>("SourceSectionId", string.Empty);
            string destSection = query.getParameter<string>("DestinationSectionId", string.Empty);

            _collector.dublicateData(srcSection, destSection);
        }
    }
}
