/*
 * Per-person results: exit time, active time, total jam time and longest continuous jam time.
 */
using Parser.PF.Interfaces;

namespace Parser.PF.Objects
{
    public class CPFPeople: CPFObject
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double ExitTime { get; set; }
        public double ActiveTime { get; set; }
        public double JamTimeTotal { get; set; }
        public double JamTimeMaxContinuous { get; set; }
    }
}
