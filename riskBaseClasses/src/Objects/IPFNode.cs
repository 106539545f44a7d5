/*
 * Declares a PF node with numeric and named identifiers, display and animation indices, and
 * occupant limits given as a count and a density per square metre.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IPFNode : IObject, ICloneable
    {
        int PFID { get; set; }

        string PFName { get; set; }

        int DisplayIndex { get; set; }

        int AnimationID { get; set; }

        int MaxOccupantCountInPers { get; set; }

        double MaxOccupantDensityInPers_m2 { get; set; }
    }
}
