/*
 * Double property for individual risk values that changes only its text form. NaN shows as "---",
 * and any other value goes through ProbabilityDoubleToStringGeneral.
 */
using System;
using telrara.Objects;
using telrara.Utils;

namespace rsk.Objects.Properties
{
    /// <summary>
    /// Свойтво для индивидуального риска.
    /// </summary>
    public class CIndividualRiskProperty : CDoubleProperty
    {
        public CIndividualRiskProperty() : base() { }
        public CIndividualRiskProperty(string name, IObject linkedObject, string fieldName) : base(name, linkedObject, fieldName) { }

        public override string ToFormattedString()
        {
            // Runs before _value is checked, so the NaN test uses whatever it leaves there.
            synchronizeField();
            if(Double.IsNaN(this._value))
            return "---";
            return this._value.ProbabilityDoubleToStringGeneral();
        }
    }
}
