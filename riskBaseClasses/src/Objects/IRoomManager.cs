/*
 * Declares a manager object holding the same five industry coefficients and exits flag that IRoom
 * also carries.
 */
using telrara.Objects;

namespace rsk.Objects {
    public interface IRoomManager: IObject {
        double KapIndustry { get; set; }
        double KpdzIndustry { get; set; }
        double KsoueIndustry { get; set; }
        double KplanIndustry { get; set; }
        double KdrIndustry { get; set; }
        bool IsExitsExists { get; set; }
    }
}
