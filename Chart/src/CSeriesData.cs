/*
 * Carries one series for the chart: its id, quantity, axis id and title, its points, optional
 * const lines, line color, width and type, and a linked object. The const-line list is created on
 * the first add. A transparent white line color marks that no color was chosen.
 * CChart.addConstLine builds one of these with IsConstLineSeries set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Chart
{
    public class CSeriesData : ISeriesData
    {
        private string _seriesId = string.Empty;
        private string _quantity = string.Empty;
        private string _axisId = string.Empty;
        private string _axisTitle = string.Empty;
        private List<ISeriesDataPoint> _points;
        private List<IConstLine> _constLines;

        /// <summary>
        /// The sentinel ARGB (0,255,255,255) means no color was chosen; IsLineColorDefined tests
        /// for exactly this value.
        /// </summary>
        private System.Windows.Media.Color _lineColor = System.Windows.Media.Color.FromArgb(0, 0xFF, 0xFF, 0xFF);
        private double _lineWidth = 1;

        private int _lineType = 0;

        private object _linkedObject = null;

        

        /// <summary>
        /// The list is made on the first add, so ConstLines stays null until then. With
        /// isCheckExisting, a line is dropped when any stored line already has the same axis id
        /// (exact string match), which keeps one line per axis.
        /// </summary>
        public void addConstLine(IConstLine constLine, bool isCheckExisting = false)
        {
            if (constLine == null) return;

            if (_constLines == null)
                _constLines = new List<IConstLine>();

            if (isCheckExisting)
            {
                if (_constLines.Any(x => x.AxisId == constLine.AxisId))
                    return;
            }

            _constLines.Add(constLine);
        }

        /// <summary>
        /// Only the exact sentinel counts as undefined; any other fully transparent color still
        /// reads as defined.
        /// </summary>
        public bool IsLineColorDefined()
        {
            if (_lineColor.A == 0 && _lineColor.R == 0xFF && _lineColor.G == 0xFF && _lineColor.B == 0xFF)
                return false;

            return true;
        }


        public string SeriesId
        {
            get { return _seriesId; }
            set { _seriesId = value; }
        }

        public string Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public string AxisId
        {
            get { return _axisId; }
            set { _axisId = value; }
        }

        public string AxisTitle
        {
            get { return _axisTitle; }
            set { _axisTitle = value; }
        }

        public List<ISeriesDataPoint> Points
        {
            get { return _points; }
            set { _points = value; }
        }

        public List<IConstLine> ConstLines { get { return _constLines; } set { _constLines = value; } }

        public System.Windows.Media.Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; }
        }
        public double LineWidth
        {
            get { return _lineWidth; }
            set { _lineWidth = value; }
        }

        public int LineType { get { return _lineType; } set { _lineType = value; } }

        public object LinkedObject { get { return _linkedObject; } set { _linkedObject = value; } }

        /// <summary>
        /// Set to true by CChart.addConstLine for the series it generates.
        /// </summary>
        public bool IsConstLineSeries { get; set; }
        
    }
}
