/*
 * Floor record with an index, a name and a Z that defaults to 0.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFFloor: CPFObject
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public double Z { get; set; } = 0.0;
    }
}
