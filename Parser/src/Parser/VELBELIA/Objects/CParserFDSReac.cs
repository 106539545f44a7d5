/*
 * Parses an &REAC line into a CFDSReac that keeps all pairs and reads HEAT_OF_COMBUSTION. It also
 * accepts continuation lines, whose pairs are appended to the same property list.
 * HEAT_OF_COMBUSTION is read from the first line only, so a value given on a continuation line
 * lands in the properties but not in the field.
 */
using FDS.Interfaces;
using FDS.Objects;
using Parser.Interfaces;
using System;
using System.Collections.Generic;

namespace Parser.VELBELIA.Objects
{
    public class CParserFDSReac : CFDSObject, IFDSParser
    {
        public IFDSObject parse(string line)
        {
            IFDSObject result = null;
            var splitted = CFDSFileHelper.split(line);
            // Fewer than two pairs returns null; a line led by another key throws.
            if (splitted.Count >= 2)
            {
                if (splitted[0].Key == "&REAC")
                {
                    result = new CFDSReac
                    {
                        Properties = splitted,
                        HEAT_OF_COMBUSTION = GetValueAsDouble(splitted, "HEAT_OF_COMBUSTION")
                    };
                }
                else
                {
                    throw new Exception(string.Format("This parser for '&REAC', line '{0}' not parsed", line));
                }
            }
            return result;
        }

        public void reset()
        {

        }

        public bool isMultistringParsingEnabled()
        {
            return true;
        }

        /// <summary>
        /// Returns false for a missing object or a blank line. Otherwise it returns true, even when
        /// the object has no property list and the new pairs are dropped.
        /// </summary>
        public bool multistringParse(IFDSObject obj, string line)
        {
            if (obj == null)
            {
                return false;
            }
            if (String.IsNullOrWhiteSpace(line))
            {
                return false;
            }

            var splitted = CFDSFileHelper.split(line);
            var properties = obj.getProperties();
            if (properties != null)
            {
                properties.AddRange(splitted);
            }
            return true;
        }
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
    }
}
