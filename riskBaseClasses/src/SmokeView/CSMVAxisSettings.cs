/*
 * Holds the colour-scale range and quantity for slice display and writes them out as a V_SLICE
 * keyword followed by one value line. setQuantity turns readable quantity names into short labels.
 * setScale fills the bounds, and getLines formats them with six decimals in invariant culture, so
 * the output does not depend on the machine's locale.
 */
using System;
using System.Collections.Generic;

namespace rsk.SmokeView
{
    public class CSMVAxisSettings
    {
        public CSMVAxisSettings()
        {
        }

        public CSMVAxisSettings(string quantity)
        {
            setQuantity(quantity);
        }

        /// <summary>
        /// Matching ignores case, and any name not listed is stored unchanged. A null argument
        /// throws on the first Equals call. Both visibility spellings map to the same label.
        /// </summary>
        public void setQuantity(string quantity)
        {
            if (quantity.Equals("Temperature", StringComparison.InvariantCultureIgnoreCase)) quantity = "temp";
            else if (quantity.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase)) quantity = "VIS_C0.9H0.1";
            else if (quantity.Equals("soot visibility", StringComparison.InvariantCultureIgnoreCase)) quantity = "VIS_C0.9H0.1";
            else if (quantity.Equals("Oxygen", StringComparison.InvariantCultureIgnoreCase) || quantity.Equals("Oxygen density", StringComparison.InvariantCultureIgnoreCase)) quantity = "rho_O2";
            else if (quantity.Equals("Hydrogen chloride", StringComparison.InvariantCultureIgnoreCase) || quantity.Equals("Hydrogen chloride density", StringComparison.InvariantCultureIgnoreCase)) quantity = "rho_HCl";
            else if (quantity.Equals("Carbon dioxide", StringComparison.InvariantCultureIgnoreCase) || quantity.Equals("Carbon dioxide density", StringComparison.InvariantCultureIgnoreCase)) quantity = "rho_CO2";
            else if (quantity.Equals("Carbon monoxide", StringComparison.InvariantCultureIgnoreCase) || quantity.Equals("Carbon monoxide density", StringComparison.InvariantCultureIgnoreCase)) quantity = "rho_CO";

            Quantity = quantity;
        }

        public void setScale(bool minFlag, double minValue, bool maxFlag, double maxValue)
        {
            MinFlag = minFlag;
            MinValue = minValue;
            MaxFlag = maxFlag;
            MaxValue = maxValue;
        }

        public List<string> getLines()
        {
            List<string> result = new List<string>();

            // These three fixed values always end the value line as 0 1 1.
            float a = 0;
            float b = 1;
            int c = 1;

            result.Add("V_SLICE");
            result.Add(
                ((MinFlag) ? ("1 ") : ("0 ")) +
                 MinValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " +
                ((MaxFlag) ? ("1 ") : ("0 ")) +
                 MaxValue.ToString("0.000000", System.Globalization.CultureInfo.InvariantCulture) + " " + Quantity + " : " +
                 a.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + b.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + c.ToString(System.Globalization.CultureInfo.InvariantCulture)
                );

            return result;
        }


        public bool MinFlag { get; set; }

        public double MinValue { get; set; }

        public bool MaxFlag { get; set; }

        public double MaxValue { get; set; }

        public string Quantity { get; set; }

    }
}
