/*
 * Profile record with an index, a name, a color and links by index to a diameter curve, a
 * max-velocity curve and an occupant shape.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFProfile : CPFObject
    {
        /// <summary>
        /// All three link indexes start at -1, which is distinct from a link to index 0, and keep
        /// that value until set.
        /// </summary>
        private int _diameterCurveIndex = -1;
        private int _maxVelCurveIndex = -1;
        private int _occShapeIndex = -1;

        public int Index { get; set; }
        public string Name { get; set; }
        public int Color { get; set; }
        public int DiameterCurveIndex
        {
            get { return _diameterCurveIndex; }
            set { _diameterCurveIndex = value; }

        }
        public int MaxVelCurveIndex
        {
            get { return _maxVelCurveIndex; }
            set { _maxVelCurveIndex = value; }
        }
        public int OccShapeIndex
        {
            get { return _occShapeIndex; }
            set { _occShapeIndex = value; }
        }

    }
}
