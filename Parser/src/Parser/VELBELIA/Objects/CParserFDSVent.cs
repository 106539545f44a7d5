/*
 * Builds a CFDSVent from an &VENT line, keeping all pairs and reading SURF_ID, the six XB bounds,
 * SPREAD_RATE and the XYZ point. Lines with fewer than nine pairs return null. A line led by
 * another key, one without XB, or one with an unparsable SPREAD_RATE throws. Unlike OBST, SURF_ID
 * has its quotes trimmed, and a bound that fails to parse is kept as 0 instead of throwing.
 */
using FDS.Interfaces;
using FDS.Objects;
using Parser.Interfaces;
using System;
using System.Collections.Generic;

namespace Parser.VELBELIA.Objects
{
    public class CParserFDSVent : CFDSObject, IFDSParser
    {
        public IFDSObject parse(string line)
        {
            IFDSObject result = null;
            var splitted = CFDSFileHelper.split(line);
            if (splitted.Count >= 9)
            {
                if (splitted[0].Key == "&VENT")
                {
                    var vent = new CFDSVent();
                    vent.Properties = splitted;
                    var index = 0;
                    // The search stops one before the match, so index + 1 is the SURF_ID pair.
                    // Without a match, index ends at Count - 1 and SURF_ID stays unset.
                    for (; index < splitted.Count - 1; index++)
                    {
                        if (splitted[index + 1].Key == "SURF_ID")
                        {
                            break;
                        }
                    }
                    if (splitted.Count > index + 1)
                    {
                        vent.SURF_ID = splitted[index+1].Value.Trim(new char[] {'\''});
                    }

                    index = 0;
                    for (; index < splitted.Count - 1; index++)
                    {
                        if (splitted[index + 1].Key == "XB")
                        {
                            break;
                        }
                    }
                    // As with OBST, XMin is XB's value and the other five bounds are keys of the
                    // following pairs. A missing XB leaves index at Count - 1, so this check fails
                    // and the line throws.
                    if (splitted.Count >= index + 6)
                    {
                        var val = 0.0;
                        // Return values are ignored here; a failed parse gives 0, since
                        // TryStrToDouble sets 0 whenever it returns false.
                        CCommonFunctions.TryStrToDouble(splitted[index + 1].Value, out val);
                        vent.XMin = val;
                        CCommonFunctions.TryStrToDouble(splitted[index + 2].Key, out val);
                        vent.XMax = val;
                        CCommonFunctions.TryStrToDouble(splitted[index + 3].Key, out val);
                        vent.YMin = val;
                        CCommonFunctions.TryStrToDouble(splitted[index + 4].Key, out val);
                        vent.YMax = val;
                        CCommonFunctions.TryStrToDouble(splitted[index + 5].Key, out val);
                        vent.ZMin = val;
                        CCommonFunctions.TryStrToDouble(splitted[index + 6].Key, out val);
                        vent.ZMax = val;
                        result = vent;
                    }
                    else
                    {
                        throw new Exception(string.Format("This parser for '&VENT', line '{0}' not parsed", line));
                    }

                    for (index = 0; index < splitted.Count; index++)
                    {
                        if (splitted[index].Key == "SPREAD_RATE")
                        {
                            double val = double.NaN;
                            var t = CCommonFunctions.TryStrToDouble(splitted[index].Value, out val);
                            vent.SPREAD_RATE = val;
                            if (t == false)
                            {
                                throw new Exception(string.Format("This parser for '&OBST', line '{0}' not parsed", line));
                            }
                        }
                    }

                    // split keeps the commas inside an XYZ value, so "XYZ=1,2,3 " gives three
                    // numbers. Spaces after the commas cut the value short and give fewer parts,
                    // and then XYZ is left unset.
                    var array = GetValueAsDoubleArray(splitted, "XYZ");
                    if (array != null && array.Length == 3)
                    {
                        vent.XYZ_X = array[0];
                        vent.XYZ_Y = array[1];
                        vent.XYZ_Z = array[2];
                    }

                }
                else
                {
                    throw new Exception(string.Format("This parser for '&VENT', line '{0}' not parsed", line));
                }
            }
            return result;
        }
        /// <summary>
        /// Splits the value of the last pair under this key on commas. Parts that fail to parse
        /// stay 0, and an absent key yields the one-element NaN array, which the caller's length
        /// check rejects.
        /// </summary>
        private double[] GetValueAsDoubleArray(List<KeyValuePair<string, string>> splitted, string name)
        {
            var result = new double[] { double.NaN } ;
            foreach (var pair in splitted)
            {
                if (pair.Key == name)
                {
                    var stringData = pair.Value.Split(',');
                    if (stringData.Length > 0)
                    {
                        var len = stringData.Length;
                        result = new double[len];
                        for (var i = 0; i < len; i++)
                        {
                            var val = 0.0;
                            if (CCommonFunctions.TryStrToDouble(stringData[i], out val))
                            {
                                result[i] = val;
                            }
                        }
                    }
                }
            }
            return result;
        }

        public void reset()
        {

        }

        /// <summary>
        /// Each &amp;VENT line is complete on its own; continuation lines are refused.
        /// </summary>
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
