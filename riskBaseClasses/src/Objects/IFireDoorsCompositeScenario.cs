/*
 * Declares a scenario made of linked scenarios for fire doors, each with a probability addressed
 * by index. A value Q is recomputed by UpdateQ, and individual-risk strings are produced for the
 * report.
 */
using telrara.Objects;
using System;
using System.Collections.Generic;

namespace rsk.Objects
{
    public interface IFireDoorsCompositeScenario : IObject, ICloneable, IOrderedObject
    {
        int FireDoorCount { get; }
        IEnumerable<IScenario> Scenarios { get; }
        void ClearScenariosLinked();
        void AddScenarioLinked(IScenario scenario);
        /// <summary>
        /// Sets a scenario by its position no, unlike AddScenarioLinked, which takes no position.
        /// </summary>
        void SetScenario(int no, IScenario scenario);

        double Q { get; set; }
        void UpdateQ();

        string getIndividualRiskStringShortFormat();
        string getIndividualRiskString();

        double GetProbability(int index);
        void SetProbability(int index, double value);

        bool IsAddToReport { get; set; }
        
        bool IsProbabilitiesDefalut { get; }
    }
}
