/*
 * Builds a CFDSObst from an &OBST line, keeping all pairs and reading ID, the six XB bounds,
 * SPREAD_RATE and SURF_ID. An empty split gives null. A line led by any other key throws, as does
 * an unparsable bound or SPREAD_RATE. ID and SURF_ID keep their quotes.
 */
using FDS.Interfaces;
using FDS.Objects;
using Parser.Interfaces;
using System;
using System.Collections.Generic;

namespace Parser.VELBELIA.Objects
{
    public class CParserFDSObst : CFDSObject, IFDSParser
    {
        public IFDSObject parse(string line)
        {
            IFDSObject result = null;
            var splitted = CFDSFileHelper.split(line);
            if (splitted.Count > 0)
            {
                if (splitted[0].Key == "&OBST")
                {
                    var obst = new CFDSObst();
                    obst.Properties = splitted;
                    var index = 0;
                    for (; index < splitted.Count; index++)
                    {
                        if (splitted[index].Key == "ID")
                        {
                            obst.ID = splitted[index].Value;
                        }
                        else if (splitted[index].Key == "XB")
                        {
                            double val = 0;
                            // split gives the first bound as XB's value and the next five as keys
                            // of the following pairs, so "XB=0,1,2,3,4,5" reads 0 from Value and
                            // then 1 to 5 from Keys. The index++ steps leave index on the ZMax
                            // pair, and the loop's own increment moves past it. Fewer than five
                            // following pairs throw out of range.
                            var t = CCommonFunctions.TryStrToDouble(splitted[index++].Value, out val);
                            obst.XMin = val;
                            t = t && CCommonFunctions.TryStrToDouble(splitted[index++].Key, out val);
                            obst.XMax = val;
                            t = t && CCommonFunctions.TryStrToDouble(splitted[index++].Key, out val);
                            obst.YMin = val;
                            t = t && CCommonFunctions.TryStrToDouble(splitted[index++].Key, out val);
                            obst.YMax = val;
                            t = t && CCommonFunctions.TryStrToDouble(splitted[index++].Key, out val);
                            obst.ZMin = val;
                            t = t && CCommonFunctions.TryStrToDouble(splitted[index].Key, out val);
                            obst.ZMax = val;
                            if (t == false)
                            {
                                throw new Exception(string.Format("This parser for '&OBST', line '{0}' not parsed", line));
                            }
                        }
                        else if (splitted[index].Key == "SPREAD_RATE")
                        {
                            double val = double.NaN;
                            var t = CCommonFunctions.TryStrToDouble(splitted[index].Value, out val);
                            obst.SPREAD_RATE = val;
                            if (t == false)
                            {
                                throw new Exception(string.Format("This parser for '&OBST', line '{0}' not parsed", line));
                            }
                        }
                    }
                    // Takes the first SURF_ID pair; without one the field is an empty string.
                    obst.SURF_ID = GetValueAsString(splitted, "SURF_ID");
                    result = obst;
                }
                else
                {
                    throw new Exception(string.Format("This parser for '&OBST', line '{0}' not parsed", line));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the first pair with this key, or an empty string.
        /// </summary>
        private string GetValueAsString(List<KeyValuePair<string, string>> splitted, string name)
        {
            foreach (var pair in splitted)
            {
                if (pair.Key == name)
                {
                    return pair.Value;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// No state is kept between lines, and continuation lines are refused.
        /// </summary>
        public void reset()
        {

        }

        public bool isMultistringParsingEnabled()
        {
            return false;
        }

        public bool multistringParse(IFDSObject obj, string line)
        {
            return false;
        }
    }
}
