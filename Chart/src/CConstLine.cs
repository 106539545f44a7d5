/*
 * Describes one constant line: target axis id, color, value, length and label text, all freely
 * settable. The full constructor leaves length and text unset.
 */
namespace Chart
{
    public class CConstLine : IConstLine
    {
        private string _axisId = string.Empty;
        private System.Drawing.Color _color;
        private double _value;
        private double _length;

        private string _text;

        public CConstLine(string axisId, System.Drawing.Color color, double value)
        {
            _axisId = axisId;
            _color = color;
            _value = value;
        }

        /// <summary>
        /// Length stays 0 unless set, and CChart.addConstLine drops lines shorter than 0.1, so set
        /// it before adding the line.
        /// </summary>
        public CConstLine()
        {}      

        public string AxisId
        {
            get { return _axisId; }
            set { _axisId = value; }
        }

        public System.Drawing.Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public double Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}
