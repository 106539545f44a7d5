/*
 * Declares a chart that lists its data sources and reads every record of one source through
 * getAllData, with its settings and its converter and chart identifiers kept as properties.
 */
using telrara.Data;
using telrara.Objects;
using rsk.Info;
using rsk.Objects;
using System;
using System.Collections.Generic;

namespace rsk.Objects
{
    public interface IChart : IObject, ICloneable
    {
        string Quantity { get; set; }

        List<IChartDataSource> getDataSources();
        Chart.IChartSettings ChartSettings { get; set; }
        List<IDataRecord> getAllData(IChartDataSource source);
        string DataConverterId { get; set; }
        string ChartId { get; set; }
        bool IsNormalizeLineVisible { get; set; }
    }
}
