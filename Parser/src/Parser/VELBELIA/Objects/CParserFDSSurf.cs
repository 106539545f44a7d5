/*
 * Turns one &SURF line into a CFDSSurf: indexed keys are renamed to plain ones, then five numeric
 * fields and MATL_ID are read by key. Missing or unparsable numbers become NaN, a missing MATL_ID
 * is empty, and MATL_ID keeps its quotes. Fewer than two pairs gives null, another leading key
 * throws, and continuation lines are refused.
 */
using FDS.Interfaces;
using FDS.Objects;
using Parser.Interfaces;
using System;
using System.Collections.Generic;

namespace Parser.VELBELIA.Objects
{
    public class CParserFDSSurf : CFDSObject, IFDSParser
    {
        public IFDSObject parse(string line)
        {
            IFDSObject result = null;
            var splitted = CFDSFileHelper.split(line);
            if (splitted.Count >= 2)
            {
                if (splitted[0].Key == "&SURF")
                {
                    var newSplitted = new List<KeyValuePair<string, string>>();
                    foreach (var item in splitted)
                    {
                        // Keys containing MATL_ID, MATL_MASS_FRACTION or THICKNESS are renamed, so
                        // MATL_ID(2) becomes MATL_ID and only the first such value reaches the
                        // object. A list such as MATL_ID='A','B' gives ("MATL_ID","'A'") and
                        // ("","'B'"), because split closes a pair at each quoted string.
                        if (item.Key.Contains("MATL_ID"))
                        {
                            newSplitted.Add(new KeyValuePair<string, string>("MATL_ID", item.Value));
                        }
                        else if (item.Key.Contains("MATL_MASS_FRACTION"))
                        {
                            newSplitted.Add(new KeyValuePair<string, string>("MATL_MASS_FRACTION", item.Value));
                        }
                        else if (item.Key.Contains("THICKNESS"))
                        {
                            newSplitted.Add(new KeyValuePair<string, string>("THICKNESS", item.Value));
                        }
                        else
                        {
                            newSplitted.Add(item);
                        }
                    }
                    splitted = newSplitted;
                    var obj = new CFDSSurf();
                    obj.Properties = splitted;
                    obj.SPREAD_RATE = GetValueAsDouble(splitted, "SPREAD_RATE");
                    obj.VOLUME_FLOW = GetValueAsDouble(splitted, "VOLUME_FLOW");
                    obj.HRRPUA = GetValueAsDouble(splitted, "HRRPUA");
                    obj.TMP_FRONT = GetValueAsDouble(splitted, "TMP_FRONT");
                    obj.MLRPUA = GetValueAsDouble(splitted, "MLRPUA");
                    obj.MATL_ID = GetValueAsString(splitted, "MATL_ID");
                    result = obj;
                }
                else
                {
                    throw new Exception(string.Format("This parser for '&SURF', line '{0}' not parsed", line));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first pair with this key whose value parses, or NaN otherwise.
        /// </summary>
        private double GetValueAsDouble(List<KeyValuePair<string, string>> splitted, string name)
        {
            foreach (var pair in splitted)
            {
                if (pair.Key == name)
                {
                    if (CCommonFunctions.TryStrToDouble(pair.Value, out double result))
                    {
                        return result;
                    }
                }
            }
            return double.NaN;
        }
        /// <summary>
        /// Returns the first matching value, or an empty string.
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
        /// No state is kept between lines.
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
