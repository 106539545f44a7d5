/*
 * Exposes a room people distribution's qnm as editable text. Setting it parses the input and
 * stores qnm, then derives HoursInYear = qnm × 8760 and HoursInDay = HoursInYear / DaysInYear and
 * notifies the grid. Unlike RoomDataRow's Probability setter, it only reads DaysInYear and never
 * seeds or clears it.
 */
using System.ComponentModel;
using telrara.Objects;
using telrara.Utils;
using rsk.Objects;

namespace rsk.Views
{
    public class RoomPeopleDistributionModelView : INotifyPropertyChanged
    {
        private IRoomPeopleDistribution _linkedObject;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs temporary = new PropertyChangedEventArgs(propertyName);
                handler(this, temporary);
            }
        }

        /// <summary>
        /// Hours in a 365-day year, used to turn the yearly fraction into hours.
        /// </summary>
        private readonly double _totalHours = 8760;

        public RoomPeopleDistributionModelView(IRoomPeopleDistribution roomPeopleDistribution)
        {
            _linkedObject = roomPeopleDistribution;
        }

        public string qnm
        {
            get
            {
                // Only the getter handles a missing distribution by returning empty.
                if (_linkedObject == null)
                {
                    return string.Empty;
                }

                return _linkedObject.getPropertyValue<double>("qnm").ToString("0.###");
            }
            set
            {
                double doubleValue = 0;

                // For example, 0.1 with 247 days gives 876 h/year and about 3.55 h/day. With one
                // day or fewer, HoursInDay becomes 0.
                if (telrara.Common.CCommonFunctions.TryStrToDouble(value, out doubleValue))
                {
                    _linkedObject.setPropertyValue("qnm", doubleValue);

                    double daysInYear = _linkedObject.getPropertyValue<double>("DaysInYear");

                    double hoursInYear = doubleValue * _totalHours;

                    double hoursInDay = 0;

                    if (daysInYear > 1)
                    {
                        hoursInDay = hoursInYear / daysInYear;
                    }

                    _linkedObject.setPropertyValue("HoursInYear", hoursInYear);

                    _linkedObject.setPropertyValue("HoursInDay", hoursInDay);

                    // qnm itself is not announced, only the two values derived from it.
                    OnPropertyChanged("HoursInYear");
                    OnPropertyChanged("HoursInDay");
                }
            }
        }
    }
}
