/*
 * Contract for a scenario's room entry: an ordered object with a linked IRoom, settable double
 * values and string getters for showing them.
 */
namespace rsk.Objects
{
    using telrara.Objects;

    public interface IScenarioRoom : IOrderedObject
    {
        void updateCalculatedProperties();
        string getEvacuationPossibilityString();
        string getQjString();
        string getLnjString();
        string getEvacuationPossibilityPathString();
        string getEvacuationPossibilityDoorsString();
        string getDevicesWorkPosiibilityString();
        string getPnString();
        /// <summary>
        /// Settable, so the linked room can be replaced after the entry is created.
        /// </summary>
        IRoom LinkedRoom { get; set; }
        double EvacuationPossibility { get; set; }
        double EvacuationPossibilityPath { get; set; }
        double EvacuationPossibilityDoors { get; set; }
        double DevicesWorkPosiibility { get; set; }
        double Lnj { get; set; }
        double Qj { get; set; }
    }
}
