/*
 * Implements ISeriesDataValue as plain settable properties around a DataValue list, with defaults
 * for titling and formatting.
 */
using System.Collections.Generic;


namespace Chart
{
    public class CSeriesDataValue : ISeriesDataValue
    {
        /// <summary>
        /// Keeps the caller's list reference itself, so later edits to that list show here.
        /// </summary>
        public CSeriesDataValue(List<DataValue> Data)
        {
            this.Data = Data;
        }

        #region ISeriesDataValue Members
        public string LabelFormat { get; set; }

        public List<DataValue> Data { get; set; }

        public bool IsValueTitle { get; set; } = true;
        public string ValueTitle { get; set; }
        public string ValueFormat { get; set; } = "0.00";
        public string ValueMeasure { get; set; } = string.Empty;
        public bool IsMarked { get; set; }
        #endregion
    }
    
}
