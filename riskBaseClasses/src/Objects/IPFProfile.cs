/*
 * Declares a PF occupant profile: an int color, a people count, and distance and time ranges given
 * as min and max pairs.
 */
using System;
using telrara.Objects;
using telrara.Data;

namespace rsk.Objects
{
    public interface IPFProfile : IPFObject, ICloneable, IObject, IDataSource
    {
        int PFColor { get; set; }

        int PeopleCount { get; set; }

        double MinDistance { get; set; }
        double MaxDistance { get; set; }

        double MinTime { get; set; }
        double MaxTime { get; set; }
    }
}
