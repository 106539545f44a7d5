/*
 * Turns one device into display strings for its name, its block time and 0.8 times that block
 * time, dividing by 60 when IsTimeInMinutes is set. When BlockTime is NaN, both strings fall back
 * to ">" followed by the rounded calculation time or 0.8 of it. The static measure properties give
 * the localized headers that match these values. The factor-name constructor fills only
 * FactorName.
 */
using telrara.Buses;
using telrara.Objects;
using rsk.Objects;
namespace rsk.Views
{
    internal class FDSDeviceDataRow
    {
        private double _Tbl;

        private string _factorName = string.Empty;
        private string _name = string.Empty;
        private string _TblString = string.Empty;
        private string _TblMultiString = string.Empty;


        public FDSDeviceDataRow(string factorName)
        {
            _factorName = factorName;
        }

        public FDSDeviceDataRow(IFDSDevice device)
        {
            updateProperties(device);
        }

        /// <summary>
        /// A null device sets the name to empty and _Tbl to NaN but leaves both Tbl strings as they
        /// were.
        /// </summary>
        public void updateProperties(IFDSDevice device)
        {
            if (device == null)
            {
                _name = "";
                _Tbl = double.NaN;
                return;
            }

            _name = device.getName();
            _Tbl = device.BlockTime;

            // Calculation time is rounded to whole seconds before any conversion. For 125.6 s this
            // gives 126, which becomes ">126" and ">101" (0.8×126=100.8); in minutes it becomes
            // 2.1, shown as ">2" and ">2" (1.68).
            double tsk = System.Math.Round(device.CalculationTime);

            if (ConfigBus.getParameter("IsTimeInMinutes", false))
                {
                    _Tbl /= 60;
                    tsk /= 60;
            }
                
            if (double.IsNaN(_Tbl))
            {
                _TblString = System.String.Format(">{0:F0}", tsk);
                _TblMultiString = System.String.Format(">{0:F0}", 0.8 * tsk);
            }
            else
            {
                // "0." rounds to a whole number, e.g. 90 s shows as "90". In minutes, 90 s becomes
                // 1.5 and shows as "1.5", and its 0.8 value shows as "1.2".
                string meas = "0.";

                if (ConfigBus.getParameter("IsTimeInMinutes",false))
                {
                    meas = "0.##";
                }

                _TblString = _Tbl.ToString(meas);
                _TblMultiString = (0.8 * _Tbl).ToString(meas);
            }
        }

        public string FactorName
        {
            get { return _factorName; }
            set { _factorName = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string TblString
        {
            get { return _TblString; }
            set { _TblString = value; }
        }

        public static string TblStringMeasure
        {
            get
            {
                if (ConfigBus.getParameter("IsTimeInMinutes",false))
                {
                    return LocalizerBus.getL("Tbl") + ", " + LocalizerBus.getL("MeasureUnitMinutes");
                }
                else 
                {
                    return LocalizerBus.getL("Tbl") + ", " + LocalizerBus.getL("MeasureUnitSeconds");
                }
            }
        }
        public string TblMultiString
        {
            get { return _TblMultiString; }
        }

        /// <summary>
        /// The result is "0.8*" followed by the Tbl header with its current unit.
        /// </summary>
        public static string TblMultiStringMeasure
        {
            get
            {
                return "0.8*" + TblStringMeasure; ;
            }
        }
    }
}
