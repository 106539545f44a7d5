using System;
using System.Globalization;
using System.Linq;

namespace Parser.VELBELIA
{
    public static class CCommonFunctions
    {
        public static bool TryStrToDouble(string str, out double value) 
        {
            // Tries the dot form first, then the comma form. Exponent strings go through decimal,
            // which fails beyond the decimal range and then falls back to double.
            string str2 = str.Replace(",", ".");

            if ((str.Contains('E') || (str.Contains('e'))) && Decimal.TryParse(str2, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal d))
            {
                value = (double)d;
                return true;
            }

            // This parse uses the invariant culture, so the dot is always read as the decimal
            // separator; the comma attempt below handles what is left.
            if (Double.TryParse(str2, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }

            string str1 = str.Replace(".", ",");

            if ((str.Contains('E') || (str.Contains('e'))) && Decimal.TryParse(str1, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
            {
                value = (double)d;
                return true;
            }

            if (Double.TryParse(str1, out value))
            {
                return true;
            }

            return false;
        }
    }
}
