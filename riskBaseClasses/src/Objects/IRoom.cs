/*
 * Declares a room that is an ordered object, combining calculation methods returning doubles or a
 * string with settable coefficients, flags, a D value and text fields.
 */
using telrara.Objects;

namespace rsk.Objects
{
    public interface IRoom : IObject, IOrderedObject
    {
        string getPString();
        double getDaupt();
        double getDsoue();
        double getDspdz();
        double getDaups();
        double getKdrIndustrial();
        double D_BaseCacl();

        double P { get; set; }
        /// <summary>
        /// The five industry coefficients and IsExitsExists repeat IRoomManager's members by name
        /// and type.
        /// </summary>
        double KapIndustry { get; set; }
        double KpdzIndustry { get; set; }
        double KsoueIndustry { get; set; }
        double KplanIndustry { get; set; }
        double KdrIndustry { get; set; }
        bool IsExitsExists { get; set; }

        bool IsKoefficientsWereImported
        {
            get;
            set;
        }
        bool DCalc { get; set; }
        double D { get; set; }
        string SystemDependencies { get; set; }

        string SOUEType { get; set; }
    }
}
