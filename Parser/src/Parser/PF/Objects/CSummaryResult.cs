/*
 * Common fields shared by the room, door, profile and behavior summaries.
 */
using System;

namespace Parser.PF.Objects
{
    public class CSummaryResult : CPFObject
    {
        public string Name { get; set; }
        /// <summary>
        /// Trims Name on each read and throws NullReferenceException when Name is null.
        /// </summary>
        public string CleanName
        {
            get { return Name.Trim(); }
        }
        public double FirstIn { get; set; }
        public double LastOut { get; set; }
        public int TotalUse { get; set; }
        public double FlowAvg { get; set; }
        public string FloorName { get; set; } = string.Empty;
    }
}
