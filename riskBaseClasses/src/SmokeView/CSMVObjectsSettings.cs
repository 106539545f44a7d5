/*
 * Turns display options for devices, time labels and the colour bar into pairs of keyword and
 * value lines, ending with an optional flip block. The colour-bar section places an isoline at a
 * critical value by mapping that value onto the 0 to 255 range between the axis bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace rsk.SmokeView
{
    public class CSMVObjectsSettings
    {

        /// <summary>
        /// Only the sensor sizes get non-zero defaults; every flag starts false and every other
        /// numeric property starts at 0.
        /// </summary>
        public CSMVObjectsSettings()
        {

            SensorRelSize = 5.0;
            SensorAbsSize = 1.0;

        }

        public List<string> getLines()
        {

            List<string> result = new List<string>();

            result.Add("SENSORABSSIZE");
            result.Add(SensorAbsSize.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));

            result.Add("SENSORRELSIZE");
            result.Add(SensorRelSize.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture));

            // The extra sensor line follows the flag only when devices are shown.
            result.Add("SHOWDEVICES");
            result.Add(" " + ((IsShowSensor) ? ("1") : ("0")));
            if (IsShowSensor) result.Add("sensor");

            result.Add("SHOWSENSORS");
            result.Add(" " + ((IsShowSensor) ? ("1") : ("0")) + " " + ((IsShowAxis) ? ("1") : ("0")));

            // The single time-bar flag drives the time bar, time label and frame label keywords
            // alike.
            result.Add("SHOWTIMEBAR");
            result.Add(" " + ((IsShowTimeBar) ? ("1") : ("0")));

            result.Add("SHOWTIMELABEL");
            result.Add(" " + ((IsShowTimeBar) ? ("1") : ("0")));

            result.Add("SHOWFRAMELABEL");
            result.Add(" " + ((IsShowTimeBar) ? ("1") : ("0")));

            result.Add("SHOWCOLORBARS");
            result.Add(" " + ((IsShowColorBar) ? ("1") : ("0")) + " 0" );


            result.Add("COLORBAR");
            // -1 is written when no isoline is drawn, and the thickness is written either way.
            // MinCriticalValue wins unless it is NaN, and it starts at 0, so a caller who wants
            // MaxCriticalValue used must set MinCriticalValue to NaN.
            string isoline = "-1";
            int thick = this.IsolineThickness;
            if (IsIsolineVisible && IsolineThickness > 0 && !Double.IsNaN(AxisMinValue) && !Double.IsNaN(AxisMaxValue))
            {
                double value = MaxCriticalValue;
                if (!Double.IsNaN(MinCriticalValue))
                {
                    value = MinCriticalValue;
                }
                // Example: an axis from 20 to 100 and a critical value of 60 give (40 / 80) * 255
                // = 127.5, which Math.Round rounds to even, giving 128. Values outside the axis
                // clamp to 0 or 255.
                int temperature = (int)Math.Round((value - AxisMinValue) / (AxisMaxValue - AxisMinValue) * 255);
                temperature = Math.Max(0, temperature);
                temperature = Math.Min(255, temperature);
                isoline = temperature.ToString();

            }
            result.Add(String.Format(" 12 1 {0} {1}",isoline,thick));
            // Twelve RGB rows, matching the count in the header line, run from red through
            // yellow-green and cyan to blue.
            result.Add(" 1.000000 0.000000 0.000000");
            result.Add(" 1.000000 0.270588 0.000000");
            result.Add(" 1.000000 0.541176 0.000000");
            result.Add(" 1.000000 0.811765 0.000000");
            result.Add(" 0.917647 1.000000 0.082353");
            result.Add(" 0.647059 1.000000 0.352941");
            result.Add(" 0.364706 1.000000 0.635294");
            result.Add(" 0.094118 1.000000 0.905882");
            result.Add(" 0.000000 0.823529 1.000000");
            result.Add(" 0.000000 0.552941 1.000000");
            result.Add(" 0.000000 0.282353 1.000000");
            result.Add(" 0.000000 0.000000 1.000000");

            if (IsInvertAxis)
            {
                result.Add("COLORBAR_FLIP");
                result.Add(" 1 1");
            }

            return result;

        }

        public bool IsShowSensor { get; set; }

        public bool IsShowAxis { get; set; }

        public double SensorRelSize { get; set; }

        public double SensorAbsSize { get; set; }

        public bool IsShowTimeBar { get; set; }

        public bool IsShowColorBar { get; set; }

        public int IsolineThickness { get; set; }

        public double AxisMinValue { get; set; }

        public double AxisMaxValue { get; set; }

        public double MinCriticalValue { get; set; }

        public double MaxCriticalValue { get; set; }

        public bool IsInvertAxis { get; set; }

        public bool IsIsolineVisible { get; set; }
    }
}
