/*
 * Holds one axis's title, auto-scale flag and fixed value range as plain settable properties.
 * Auto-scale starts on.
 */
namespace Chart
{
    public class CAxisSettings : IAxisSettings
    {
        protected string _title = "";
        protected bool _isAutoScale = true;
        /// <summary>
        /// Min and max both start at 0 and are stored as given, with no ordering enforced between
        /// them.
        /// </summary>
        protected double _minValue = 0;
        protected double _maxValue = 0;

        public CAxisSettings()
        {
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public bool IsAutoScale
        {
            get { return _isAutoScale; }
            set { _isAutoScale = value; }
        }

        public double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; }
        }
    }
}
