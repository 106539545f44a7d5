/*
 * Stair record: its index, ID, name, two doors, tread rise and run, and a floor name that is empty
 * by default.
 */
using System;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFStair: CPFObject
    {
        public int Index { get; set; }
        public int ID { get; set; }
        public string Name { get; set; }
        public CPFDoor Door1 { get; set; }
        public CPFDoor Door2 { get; set; }
        public double TreadRise { get; set; }
        public double TreadRun { get; set; }
        public string Floor { get; set; } = string.Empty;
    }
}
