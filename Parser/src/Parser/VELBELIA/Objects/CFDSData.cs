/*
 * Holds one named CSV column with its unit and its (x, y) pairs; Table is created empty so that
 * rows can be appended straight away.
 */
using System.Collections.Generic;

namespace Parser.VELBELIA.Objects
{
    public class CFDSData
    {
        public CFDSData()
        {
            Table = new List<KeyValuePair<double, double>>();
        }

        public List<KeyValuePair<double, double>> Table
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
        public string Measure
        {
            get;
            set;
        }
    }
}
