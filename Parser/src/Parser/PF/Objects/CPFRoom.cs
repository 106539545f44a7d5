/*
 * Room with a name and a list of paired double values, which starts empty.
 */
using System.Collections.Generic;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFRoom: CPFObject
    {
        public string Name { get; set; }
        public List<KeyValuePair<double, double>> PersonCount { get; set; }
        public CPFRoom()
        {
            PersonCount = new List<KeyValuePair<double, double>>();
        }
    }
}
