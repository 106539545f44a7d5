/*
 * Provides an editable grid row for a room and its people distribution. Name, Pn, qnm and Rm are
 * text copied at construction. Probability, HoursInDay, DaysInYear and HoursInYear read and write
 * the distribution's named properties directly. Each setter parses its input, stores it,
 * recomputes the related values so that HoursInYear = qnm × 8760 = HoursInDay × DaysInYear, and
 * raises PropertyChanged for the recomputed values. Input that does not parse changes nothing.
 */
using System.ComponentModel;
using telrara.Buses;
using telrara.Common;
using telrara.Objects;
using telrara.Utils;
using rsk.Objects;

namespace rsk.Views
{
    internal class RoomDataRow : INotifyPropertyChanged
    {
        /// <summary>
        /// May be null when the row is built without a distribution; only the Probability getter
        /// checks for that.
        /// </summary>
        private IPeopleDistribution _linkedObject;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the handler to a local keeps an unsubscribe between the null check and the call
        /// from causing a null call.
        /// </summary>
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
        /// Hours in a 365-day year (365×24); every conversion between qnm and hours uses it.
        /// </summary>
        private readonly double _totalHours = 8760;

        private string _name = string.Empty;
        private string _qnm;
        private string _Pn;
        private string _Rm;

        public RoomDataRow(IRoom room, IPeopleDistribution peopleDistribution)
        {
            if (room != null)
            {
                _name = room.getName();

                _Pn = room.getPString();
            }

            if (peopleDistribution != null)
            {
                _qnm = peopleDistribution.get_qnmString();
                _Rm = peopleDistribution.getRimString();
            }

            _linkedObject = peopleDistribution;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// This text is copied at construction and is not refreshed when Probability writes the
        /// underlying "qnm" value.
        /// </summary>
        public string qnm
        {
            get { return _qnm; }
            set
            {
                _qnm = value;
            }
        }

        public string Pn
        {
            get { return _Pn; }
            set { _Pn = value; }
        }

        public string Rm
        {
            get { return _Rm; }
            set { _Rm = value; }
        }

        /// <summary>
        /// Probability shows and edits the distribution's "qnm" value, the fraction of the year the
        /// room is occupied, with up to three decimals.
        /// </summary>
        public string Probability
        {
            get
            {
                if (_linkedObject == null)
                {
                    return string.Empty;
                }

                return _linkedObject.getPropertyValue<double>("qnm").ToString("0.###");
            }
            set
            {
                double doubleValue = 0;

                if (telrara.Common.CCommonFunctions.TryStrToDouble(value, out doubleValue))
                {
                    _linkedObject.setPropertyValue("qnm", doubleValue);

                    double daysInYear = _linkedObject.getPropertyValue<double>("DaysInYear");

                    // A probability of about zero forces DaysInYear to 0. A positive probability
                    // with no days yet seeds DaysInYear from the IBDaysInYear setting (default
                    // 247). For example, 0.25 with 0 days gives 247 days, 2190 h/year and about
                    // 8.87 h/day, shown as "8.9".
                    if (System.Math.Abs(doubleValue) < 1e-06)
                    {
                       daysInYear = 0;
                       _linkedObject.setPropertyValue("DaysInYear", daysInYear);
                    }
                    else if (daysInYear < 1e-06)
                    {
                        daysInYear = ConfigBus.getParameter("IBDaysInYear", 247.0);
                        _linkedObject.setPropertyValue("DaysInYear", daysInYear);
                    }
                 
                    double hoursInYear = doubleValue * _totalHours;

                    double hoursInDay = 0;

                    // With one day or fewer, HoursInDay stays 0 instead of dividing by a tiny or
                    // zero count.
                    if (daysInYear > 1)
                    {
                        hoursInDay = hoursInYear / daysInYear;
                    }

                    _linkedObject.setPropertyValue("HoursInYear", hoursInYear);

                    _linkedObject.setPropertyValue("HoursInDay", hoursInDay);

                    // All three recomputed values are announced; Probability itself is not.
                    OnPropertyChanged("HoursInYear");
                    OnPropertyChanged("HoursInDay");
                    OnPropertyChanged("DaysInYear");
                }
            }
        }

        public string HoursInDay
        {
            get
            {
                return _linkedObject.getPropertyValue<double>("HoursInDay").ToString("0.#");
            }
            set
            {
                double doubleValue = 0;

                // DaysInYear is kept, e.g. 8 h/day with 247 days gives 1976 h/year and qnm ≈
                // 0.2256 ("0.226"). With 0 days, both results become 0.
                if (telrara.Common.CCommonFunctions.TryStrToDouble(value, out doubleValue))
                {
                    _linkedObject.setPropertyValue("HoursInDay", doubleValue);

                    double daysInYear = _linkedObject.getPropertyValue<double>("DaysInYear");

                    double hoursInYear = doubleValue * daysInYear;

                    double qnm = hoursInYear / _totalHours;

                    _linkedObject.setPropertyValue("HoursInYear", hoursInYear);
                    _linkedObject.setPropertyValue("qnm", qnm);

                    OnPropertyChanged("HoursInYear");
                    OnPropertyChanged("Probability");
                }
            }
        }

        public string DaysInYear
        {
            get
            {
                return _linkedObject.getPropertyValue<double>("DaysInYear").ToString("0.#");
            }
            set
            {
                double doubleValue = 0;

                // HoursInDay is kept, e.g. 200 days at 8 h/day gives 1600 h/year and qnm ≈ 0.183.
                if (telrara.Common.CCommonFunctions.TryStrToDouble(value, out doubleValue))
                {
                    _linkedObject.setPropertyValue("DaysInYear", doubleValue);

                    double hoursInDay = _linkedObject.getPropertyValue<double>("HoursInDay");

                    double hoursInYear = doubleValue * hoursInDay;

                    double qnm = hoursInYear / _totalHours;

                    _linkedObject.setPropertyValue("HoursInYear", hoursInYear);

                    _linkedObject.setPropertyValue("qnm", qnm);

                    OnPropertyChanged("HoursInYear");
                    OnPropertyChanged("Probability");
                }
            }
        }

        public string HoursInYear
        {
            get
            {
                return _linkedObject.getPropertyValue<double>("HoursInYear").ToString("0.#");
            }
            set
            {
                double doubleValue = 0;

                // DaysInYear is kept, e.g. 4380 h with 365 days gives 12 h/day and qnm 0.5. With
                // one day or fewer, HoursInDay becomes 0.
                if (telrara.Common.CCommonFunctions.TryStrToDouble(value, out doubleValue))
                {
                    _linkedObject.setPropertyValue("HoursInYear", doubleValue);

                    double daysInYear = _linkedObject.getPropertyValue<double>("DaysInYear");

                    double hoursInDay = 0;

                    if (daysInYear > 1)
                    {
                        hoursInDay = doubleValue / daysInYear;
                    }

                    double qnm = doubleValue / _totalHours;

                    _linkedObject.setPropertyValue("HoursInDay", hoursInDay);
                    _linkedObject.setPropertyValue("qnm", qnm);

                    OnPropertyChanged("HoursInDay");
                    OnPropertyChanged("Probability");
                }
            }
        }



        
    }
}
