using rsk.Info;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// The root of a risk model: the calculation method, the building's fire-hazard class and the
    /// building's results.
    /// </summary>
    public interface ICalculation : IObject
    {
        CalculationMethodic getCalculationMethodic();
        string ClassFPO { get; set; }
        double Q { get; set; }
        double Rm { get; set; }
        bool IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished { get; set; }
        bool IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished { get; set; }
    }
}
