/*
 * Converts an occupant's jam intervals, a start-to-end dictionary, to and from text. Writing puts
 * both numbers of every pair between the markers. Parsing reads them back in pairs and builds a
 * new dictionary.
 */
using System;
using System.Collections.Generic;
using telrara.Common;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// An occupant's jams: start time to end time, stored as "&amp;quot;start&amp;quot;&amp;quot;end&amp;quot;" pairs.
    /// </summary>
    public class CListJamsIntervalsProperty : CProperty<Dictionary<double, double>>
    {
        public CListJamsIntervalsProperty(string name, IObject linkedObject, string fieldName)
            : base(name, linkedObject, fieldName)
        {
        }

        public override string ToString()
        {
            synchronizeField();
            string strValue = "";
            foreach (KeyValuePair<double, double> interval in _value)
            {
                strValue += "&quot;" + CCommonFunctions.ToDoubleString(interval.Key) + "&quot;" + "&quot;" + CCommonFunctions.ToDoubleString(interval.Value) + "&quot;";
            }
            return strValue;
        }

        public override bool parse(string str)
        {
            Dictionary<double, double> value = new Dictionary<double, double>();
            if (!string.IsNullOrEmpty(str))
            {
                // With empty entries removed, "&quot;1&quot;&quot;5&quot;" gives ["1", "5"]. The
                // tokens are then taken two at a time, so an odd last token is dropped.
                string[] splits = str.Split(new string[] { "&quot;" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i + 1 < splits.Length; i += 2)
                {
                    double start, end;
                    // A pair with either number unparsable is skipped. A repeated start time keeps
                    // the last end time read.
                    if (CCommonFunctions.TryStrToDouble(splits[i], out start) && CCommonFunctions.TryStrToDouble(splits[i + 1], out end))
                        value[start] = end;
                }
            }
            // Null or empty text still sets a value: an empty dictionary.
            return setValue(value);
        }
    }
}
