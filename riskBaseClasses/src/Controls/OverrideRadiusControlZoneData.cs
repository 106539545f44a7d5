using System.ComponentModel;
using rsk.Objects;

namespace rsk.Controls
{
    /// <summary>
    /// One row of the radius-override table: a detector whose control-zone radius was reset to the
    /// default, the radius it had, and whether to give it back.
    /// </summary>
    public class OverrideRadiusControlZoneData : INotifyPropertyChanged
    {
        private bool _isOverrideRadiusControlZone;

        public event PropertyChangedEventHandler PropertyChanged;

        public IEvacuationStartTimeDetect EvacuationStartTimeDetect { get; set; }
        public string ScenarioName { get; set; }
        public string DetectorTypeName { get; set; }
        public double RadiusControlZone { get; set; }
        public double OverrideRadiusControlZone { get; set; }

        public bool IsOverrideRadiusControlZone
        {
            get { return _isOverrideRadiusControlZone; }
            set
            {
                _isOverrideRadiusControlZone = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsOverrideRadiusControlZone"));
            }
        }
    }
}
