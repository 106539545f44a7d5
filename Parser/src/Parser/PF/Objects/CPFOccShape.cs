/*
 * Occupant shape given by either a diameter or a polygon of vertexes; getSquare returns its area.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFOccShape : CPFObject
    {
        private List<CPFVertex> _vertexes = new List<CPFVertex>();
        /// <summary>
        /// A positive Diameter gives a circle area, so Diameter 2 gives π. Otherwise the area comes
        /// from the shoelace sum over X and Y, wrapping from the last vertex to the first and
        /// ignoring Z. The unit square sums to -2 and gives area 1, and no vertexes give 0.
        /// </summary>
        public double getSquare()
        {
            double S = 0;
            if(Diameter > 0)
            {
                S = Math.PI * Math.Pow(Diameter / 2, 2);
            }
            else
            {
                for (int i = 0; i < _vertexes.Count; i++)
                {
                    int k = i + 1;
                    if (k >= _vertexes.Count) k = 0;
                    CPFVertex v1 = _vertexes[i];
                    CPFVertex v2 = _vertexes[k];

                    S += ((v1.X + v2.X) * (v1.Y - v2.Y));
                }
                S = Math.Abs(S) / 2;
            }
            return S;

        }
        public int Index { get; set; }
        public List<CPFVertex> Vertexes
        {
            get { return _vertexes; }
            set { _vertexes = value; }
        }
        public double Diameter { get; set; } = 0;
    }
}
