/*
 * Holds reported stair data (floor name, name, height and widths) as settable properties with no
 * logic of its own.
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects 
{
    public class CStairDataReport : IStairDataReport
    {
        public string FloorName { get; set; }
        public string Name { get; set; }
        public double Height { get; set; }
        public List<double> Widths { get; set; }
    }
}
