/*
 * Describes user-defined rulers for three axes and writes them as a USERTICKS keyword followed by
 * six value lines. Before calling getLines, callers set the extent through setBorder and the tick
 * spacing through setStep, or set the properties directly. Start values can only be set through
 * their properties. All numbers are written with six decimals in invariant culture.
 */
using System.Collections.Generic;

namespace rsk.SmokeView
{
    public class CSMVRulerSettings
    {

        /// <summary>
        /// The defaults give automatic axis selection, no extra ticks and a step of 1 on every
        /// axis. Start, minimum and maximum values stay 0, and every ruler flag starts false.
        /// </summary>
        public CSMVRulerSettings()
        {

            IsAutoSelectAxis = true;
            AdditionalTicksCount = 0;

            AxisXStep = 1;

            AxisYStep = 1;

            AxisZStep = 1;

        }
        /// <summary>
        /// Arguments come as all three minimums followed by all three maximums, not as per-axis
        /// pairs, so callers must keep this order.
        /// </summary>
        public void setBorder(double min_x, double min_y, double min_z, double max_x, double max_y, double max_z)
        {
            // Устанавливаем параметры линеек
            AxisXMinValue = min_x;
            AxisXMaxValue = max_x;

            AxisYMinValue = min_y;
            AxisYMaxValue = max_y;

            AxisZMinValue = min_z;
            AxisZMaxValue = max_z;
        }

        public void setStep(double stepX, double stepY, double stepZ)
        {
            // Устанавливаем параметры шагов
            AxisXStep = stepX;
            AxisYStep = stepY;
            AxisZStep = stepZ;

        }


        /// <summary>
        /// The line order is fixed: flags, start values, minimums, maximums, steps, then visibility
        /// again. The per-axis flags therefore appear in both the first and the last value line.
        /// </summary>
        public List<string> getLines()
        {
            List<string> result = new List<string>();

            result.Add("USERTICKS");

            // Example: rulers on, automatic selection, 2 extra ticks, X and Y shown and Z hidden
            // give 1 1 2 1 1 0.
            result.Add(
                ((IsShowRulers) ? ("1 ") : ("0 "))
                +
                ((IsAutoSelectAxis) ? ("1 ") : ("0 "))
                +
                AdditionalTicksCount.ToString()
                +
                ((IsShowXRuler) ? (" 1") : (" 0"))
                +
                ((IsShowYRuler) ? (" 1") : (" 0"))
                +
                ((IsShowZRuler) ? (" 1") : (" 0"))
                );

            // Start values have no setter method, so they are written as 0.000000 unless a caller
            // assigns the properties.
            result.Add(
                AxisXStartValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisYStartValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisZStartValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                );

            result.Add(
                AxisXMinValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisYMinValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisZMinValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                );

            result.Add(
                AxisXMaxValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisYMaxValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisZMaxValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                );

            result.Add(
                AxisXStep.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisYStep.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                + " " +
                AxisZStep.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture)
                );

            // This closing line repeats the three per-axis flags, for example 1 1 0 for the case
            // above, with no trailing space.
            result.Add(
                ((IsShowXRuler) ? ("1 ") : ("0 "))
                +
                ((IsShowYRuler) ? ("1 ") : ("0 "))
                +
                ((IsShowZRuler) ? ("1") : ("0"))
                );            

            return result;
        }

        public bool IsShowRulers { get; set; }

        public bool IsAutoSelectAxis { get; set; }

        public int AdditionalTicksCount { get; set; }

        public bool IsShowXRuler { get; set; }

        public bool IsShowYRuler { get; set; }

        public bool IsShowZRuler { get; set; }

        public double AxisXStartValue { get; set; }

        public double AxisXMinValue { get; set; }

        public double AxisXMaxValue { get; set; }

        public double AxisXStep { get; set; }

        public double AxisYStartValue { get; set; }

        public double AxisYMinValue { get; set; }

        public double AxisYMaxValue { get; set; }

        public double AxisYStep { get; set; }

        public double AxisZStartValue { get; set; }

        public double AxisZMinValue { get; set; }

        public double AxisZMaxValue { get; set; }

        public double AxisZStep { get; set; }

    }
}
