using System.ComponentModel;
using rsk.Objects;

namespace rsk.Controls
{
    /// <summary>
    /// One row of the critical-value override table: a device, the critical value it has, the
    /// value it would take, and whether to take it.
    /// </summary>
    public class OverrideFDSDeviceData : INotifyPropertyChanged
    {
        private bool _isOverrideMaxParameterValue;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ScenarioName { get; set; }
        public IFDSDevice FDSDevice { get; set; }
        public string Quantity { get; set; }
        public string Description { get; set; }
        public double MaxParameterValue { get; set; }
        public double OverrideMaxParameterValue { get; set; }

        public bool IsOverrideMaxParameterValue
        {
            get { return _isOverrideMaxParameterValue; }
            set
            {
                _isOverrideMaxParameterValue = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsOverrideMaxParameterValue"));
            }
        }
    }
}
