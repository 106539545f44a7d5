/*
 * Mutable X/Y point for series data, with a mark flag, an optional label format and a quantity.
 * CChart.addConstLine builds two of these for each line.
 */
using System;

namespace Chart
{
    public class CSeriesDataPoint : ISeriesDataPoint
    {
        protected double _x;
        protected double _y;
        protected bool _isMarked;
        /// <summary>
        /// LabelFormat stays null until set, while quantity starts as an empty string.
        /// </summary>
        private string _labelFormat;
        private string _quantity = String.Empty;
        public CSeriesDataPoint(double x, double y)
        {
            _x = x;
            _y = y;
        }
        public string LabelFormat
        {
            get { return _labelFormat; }
            set { _labelFormat = value; }
        }


        public bool IsMarked
        {
            get { return _isMarked; }
            set { _isMarked = value; }
        }

        public double X
        {
            get { return _x; } set { _x = value; }
        }
        public double Y
        {
            get { return _y; } set { _y = value; }
        }
        public string Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }
    }
}
