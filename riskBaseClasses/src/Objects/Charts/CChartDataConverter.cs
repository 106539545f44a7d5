/*
 * Base for chart data converters: subclasses implement convert to build new records from a
 * source's records, and Chart stores an associated chart.
 */
using telrara.Data;
using telrara.Objects;
using System.Collections.Generic;

namespace rsk.Objects.Charts
{
    public abstract class CChartDataConverter : IChartDataConverter
    {
        protected IChart _chart;

        public abstract List<IDataRecord> convert(IChartDataSource source, List<IDataRecord> sourceData);

        public IChart Chart
        {
            get
            {
                return _chart;
            }
            set
            {
                _chart = value;
            }
        }
    }
}
