/*
 * Declares a cloneable record with string source, tag and parameter fields, a DateTime, a double
 * relative time and a double value.
 */
using System;

namespace telrara.Data
{
    public interface IDataRecord: ICloneable
    {
        string SourceID { get; set; }
        string SourceFilePrefix { get; set; }
        string Tag { get; set; }
        DateTime MeasureTime { get; set; }
        string ParameterName { get; set; }
        double RelativeTime { get; set; }
        double Value { get; set; }
    }
}
