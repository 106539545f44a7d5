/*
 * Turns one &MATL namelist line into a CFDSMatl: it splits the line with CFDSFileHelper.split,
 * renames indexed keys to plain ones and reads known fields by key. Numbers that are missing or
 * unparsable become NaN, and missing strings become empty. String values keep their quotes because
 * split keeps them. A line yielding fewer than two pairs returns null, any other line not led by
 * &MATL throws, and continuation lines are refused.
 */
using FDS.Interfaces;
using FDS.Objects;
using Parser.Interfaces;
using System;
using System.Collections.Generic;

namespace Parser.VELBELIA.Objects
{
    public class CParserFDSMatl : CFDSObject, IFDSParser
    {
        public IFDSObject parse(string line)
        {
            IFDSObject result = null;
            var splitted = CFDSFileHelper.split(line);
            if (splitted.Count >= 2)
            {
                if (splitted[0].Key == "&MATL")
                {
                    var newSplitted = new List<KeyValuePair<string, string>>();
                    foreach (var item in splitted)
                    {
                        // Any key containing SPEC_ID or NU_SPEC, such as SPEC_ID(1,1), is renamed.
                        // Lookups take the first match, so only the first such value reaches the
                        // object.
                        if (item.Key.Contains("SPEC_ID"))
                        {
                            newSplitted.Add(new KeyValuePair<string, string>("SPEC_ID", item.Value));
                        }
                        else if (item.Key.Contains("NU_SPEC"))
                        {
                            newSplitted.Add(new KeyValuePair<string, string>("NU_SPEC", item.Value));
                        }
                        else
                        {
                            newSplitted.Add(item);
                        }
                    }
                    splitted = newSplitted;
                    var obj = new CFDSMatl();
                    obj.Properties = splitted;
                    obj.Line = line;

                    obj.FYI = GetValueAsString(splitted, "FYI");
                    obj.SPECIFIC_HEAT = GetValueAsDouble(splitted, "SPECIFIC_HEAT");
                    obj.CONDUCTIVITY = GetValueAsDouble(splitted, "CONDUCTIVITY");
                    obj.DENSITY = GetValueAsDouble(splitted, "DENSITY");
                    obj.HEAT_OF_COMBUSTION = GetValueAsDouble(splitted, "HEAT_OF_COMBUSTION");
                    // N_REACTIONS is parsed as a double and truncated, so 2.7 gives 2. When it is
                    // absent or unparsable, the property keeps its default.
                    var nReactions = GetValueAsDouble(splitted, "N_REACTIONS");
                    if (!double.IsNaN(nReactions))
                    {
                        obj.N_REACTIONS = (int)nReactions;
                    }
                    obj.SPEC_ID = GetValueAsString(splitted, "SPEC_ID");
                    obj.NU_SPEC = GetValueAsDouble(splitted, "NU_SPEC");
                    obj.REFERENCE_TEMPERATURE = GetValueAsDouble(splitted, "REFERENCE_TEMPERATURE");
                    obj.HEATING_RATE = GetValueAsDouble(splitted, "HEATING_RATE");
                    result = obj;
                }
                else
                {
                    throw new Exception(string.Format("This parser for '&MATL', line '{0}' not parsed", line));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the first pair with this key whose value parses; a pair whose value does not
        /// parse is passed over in favour of a later one.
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
        /// No state is kept between lines, so there is nothing to reset.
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
