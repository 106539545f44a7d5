/*
 * Declares a calculation point placed at X, Y, Z that links FDS devices, an optional door, a room
 * and a PF room. It holds block, wait, start and evacuation times, plus people counts, from which
 * an evacuation possibility is produced. Linked devices are added, removed and cleared one at a
 * time, and read back by name or filtered by quantity. Most other members return display strings
 * for tables, many in both a plain and a minutes form. setPropertiesVisibleByMethodic shows or
 * hides properties to suit a methodic.
 */
using telrara.Objects;
using rsk.Info;
using rsk.Objects;
using System;

namespace rsk.Objects
{
    public interface ICalculationPoint : IObject, ICloneable, IOrderedObject
    {
        void addFDSDevice(IFDSDevice device);
        void removeFDSDevice(IFDSDevice device);
        void clearFDSDevices();
        string[] getLinkedFDSDeviceNames();

        void updateEvacuationPossibility();
        /// <summary>
        /// Both times are passed in, so a caller can evaluate values other than those held in the
        /// StartEvacuationTime and EvacuationTime properties.
        /// </summary>
        double CalculateEvacuationPossibility(double startEvacuationTime, double evacuationTime);

        void clear();

        IFDSDevice[] getLinkedFDSDevices(string quantity);

        void updateComboBoxProperties();
        void updateRooms();

        string get08TblString();
        string get08TblMinutesString();
        string getTblString();
        string getTblMinutesString();
        string getWaitTimeString();
        string getStartEvacuationString();
        string getStartEvacuationMinutesString();
        string getEvacuationTimeString();
        string getEvacuationTimeMinutesString();
        string getEvacuationPossibiltyString();

        void setPropertiesVisibleByMethodic(CalculationMethodic methodic);


        double BlockTime { get; set; }
        double CalculationTime { get; set; }
        double EvacuationTime { get; set; }
        double WaitingTime { get; set; }
        double StartEvacuationTime { get; set; }

        double MaxVisibilityDistance { get; set; }
        bool AutoMaxVisibilityDistance { get; set; }
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }

        string LinkedDoorName { get; }
        IObject LinkedDoor { get; set; }

        IRoom LinkedRoom { get; set; }
        IPFRoom LinkedRoomPF { get; set; }

        bool IsDoorLinked { get; }
        double EvacuationPossibility { get; set; }

        bool IsUserCreated { get; set; }

        int TotalPeopleCount { get; set; }
        int NonEvacuatedPeopleCount { get; set; }

        bool IsGetValuesMethodCalc { get; }
        string GetValuesMethod { get; set; }

    }
}
