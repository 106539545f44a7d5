/*
 * One edge: its type, owning node index and two vertex indexes.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFEdge : CPFObject
    {
        public int Index { get; set; }
        public string EdgeType { get; set; }
        public int NodeIndex { get; set; }
        public int Vertex1Index { get; set; }
        public int Vertex2Index { get; set; }
    }
}
