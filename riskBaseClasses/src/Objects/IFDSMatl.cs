/*
 * Declares a read-write material record extending IFDSObject: a text note, thermal properties,
 * heat of combustion, reaction count, a species identifier and heating parameters.
 */
using telrara.Objects;

namespace rsk.Objects {
    public interface IFDSMatl : IFDSObject {
        string FYI { get; set; }
        double SPECIFIC_HEAT { get; set; }
        double CONDUCTIVITY { get; set; }
        double DENSITY { get; set; }
        double HEAT_OF_COMBUSTION { get; set; }
        int N_REACTIONS { get; set; }
        string SPEC_ID { get; set; }
        double NU_SPEC { get; set; }
        double REFERENCE_TEMPERATURE { get; set; }
        double HEATING_RATE { get; set; }
    }
}
