/*
 * Stair record for reports: floor and stair names, one height, and a list of widths.
 */
namespace rsk.Objects
{
    using System.Collections.Generic;

    public interface IStairDataReport
    {
        string FloorName { get; set; }

        string Name { get; set; }

        double Height { get; set; }

        List<double> Widths { get; set; }
    }
}
