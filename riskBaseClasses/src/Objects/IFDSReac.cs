/*
 * Declares an FDS reaction entry with its ReacID, FYI text, fire load area and HEAT_OF_COMBUSTION
 * value.
 */
using System;

using telrara.Objects;


namespace rsk.Objects
{
    public interface IFDSReac : IFDSObject, IObject, ICloneable
    {
        string ReacID { get; set; }
        string FYI { get; set; }

        double FireLoadArea { get; set; }
        double HEAT_OF_COMBUSTION { get; set; }
    }
}
