/*
 * Named totals: a list pairing a double key with a pair of doubles, which starts empty. Door
 * totals reuse this shape.
 */
using System.Collections.Generic;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFRoomTotal: CPFObject
    {
        public string Name { get; set; }
        public List<KeyValuePair<double, KeyValuePair<double, double>>> RemainingExited { get; set; }

        public CPFRoomTotal()
        {
            RemainingExited = new List<KeyValuePair<double, KeyValuePair<double, double>>>();
        }
    }
}
