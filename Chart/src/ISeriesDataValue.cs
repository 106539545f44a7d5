/*
 * Describes a list of DataValue entries and how they are labelled, titled, formatted and marked;
 * CSeriesDataValue implements it with defaults.
 */
using System.Collections.Generic;


namespace Chart
{
    public interface ISeriesDataValue
    {
        string LabelFormat { get; set; }
        List<DataValue> Data { get; set; }
        bool IsValueTitle { get; set; }
        string ValueTitle { get; set; }
        string ValueFormat { get; set; }
        string ValueMeasure { get; set; }
        bool IsMarked { get; set; }
    }
}
