/*
 * Links a door node index to a width and two linked node indexes.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFDoorNode : CPFObject
    {
        public int Index { get; set; }
        public int NodeIndex { get; set; }
        public double Width { get; set; }
        public int LinkedNode1 { get; set; }
        public int LinkedNode2 { get; set; }
    }
}
