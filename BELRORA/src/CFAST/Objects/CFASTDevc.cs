/*
 * Builds a CFAST DEVC group for a device. FromFDS takes ID, QUANTITY and the three XYZ coordinates
 * from a parsed FDS group. The remaining values keep their field defaults: concrete material, zero
 * depth in metres, a downward normal and the fixed PLATE type. GetGroup writes the quoted strings
 * only when they are non-empty. It always writes TEMPERATURE_DEPTH, LOCATION and NORMAL, with two
 * decimals for each coordinate.
 */
using System;
using System.Collections.Generic;

namespace BELRORA.CFAST.Objects
{
    public class CFASTDevc : CFASTObject
    {
        public string Quantity { get; set; }
        /// <summary>
        /// Filled in place by ParseParam, which overwrites elements 0 to 2 in order and stops at
        /// the first number it cannot parse.
        /// </summary>
        public double[] Location { get; set; } = new double[3] { 0, 0, 0 };
        public double[] Normal { get; set; } = new double[] { 0, 0, -1 };
        /// <summary>
        /// Empty by default, and PVQ then leaves COMP_ID out of the group.
        /// </summary>
        public string COMP_ID = string.Empty;
        public string MATL_ID = "CONCRETE";
        public int TEMPERATURE_DEPTH = 0;
        public string DEPTH_UNITS = "M";
        private string Type = "PLATE";

        public override void FromFDS(Dictionary<string, string> parameters)
        {
            ID = GetParam(parameters, "ID");
            Quantity = GetParam(parameters, "QUANTITY");
            ParseParam(GetParam(parameters, "XYZ"), Location);
        }

        public override string GetGroup()
        {
            List<string> parameters = new List<string>();
            parameters.Add(PVQ("COMP_ID", COMP_ID));
            parameters.Add(PVQ("MATL_ID", MATL_ID));
            parameters.Add(PV("TEMPERATURE_DEPTH", TEMPERATURE_DEPTH));
            parameters.Add(PVQ("DEPTH_UNITS", DEPTH_UNITS));
            parameters.Add(PVQ("TYPE", Type));
            parameters.Add(PVQ("ID", ID));
            parameters.Add(PV("LOCATION", Location));
            parameters.Add(PV("NORMAL", Normal));
            return MakeGroup("DEVC", parameters);
        }
    }
}
