/*
 * Holds one behavior record: its index, name, script text, a wait-time index and the numbers of
 * the safety zones it uses.
 */
using System;
using System.Collections.Generic;
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFBehavior : CPFObject
    {
        /// <summary>
        /// Starts at -1 until a wait-time index is assigned.
        /// </summary>
        private int _waitTimeIndex = -1;

        public int Index { get; set; }
        public string Name { get; set; }
        public string Script { get; set; }
        public int WaitTimeIndex
        {
            get { return _waitTimeIndex; }
            set { _waitTimeIndex = value; }
        }
        public List<int> SafetyZones { get; set; } = new List<int>();
    }
}
