using System;

namespace telrara.Utils
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// Cuts the value to the given number of decimals, towards zero: 2.789 to 2 digits is 2.78.
        /// </summary>
        public static double Truncate(this double value, int digits)
        {
            double factor = Math.Pow(10, digits);
            // Rounding at 9 decimals first keeps 0.29 * 100 = 28.999999999999996 at 29.
            return Math.Truncate(Math.Round(value * factor, 9)) / factor;
        }

        /// <summary>
        /// Raises the value to the given number of decimals: 2.781 to 2 digits is 2.79.
        /// </summary>
        public static double TruncateUp(this double value, int digits)
        {
            double factor = Math.Pow(10, digits);
            return Math.Ceiling(Math.Round(value * factor, 9)) / factor;
        }

        /// <summary>
        /// A probability as text: NaN as "---", values from 0.001 as a decimal number, smaller ones as
        /// mantissa*10^exponent, e.g. 2.5e-7 as "2.5*10^-7".
        /// </summary>
        public static string ProbabilityDoubleToStringGeneral(this double value)
        {
            if (double.IsNaN(value))
                return "---";
            if (value == 0 || Math.Abs(value) >= 0.001)
                return value.ToString("0.###");
            int exponent = (int)Math.Floor(Math.Log10(Math.Abs(value)));
            double mantissa = Math.Round(value / Math.Pow(10, exponent), 2);
            if (Math.Abs(mantissa) >= 10)
            {
                mantissa /= 10;
                exponent++;
            }
            return mantissa.ToString("0.##") + "*10^" + exponent;
        }
    }
}
