/*
 * Holds the per-scenario calculation results for one linked room and formats them for display.
 * Every result field starts as NaN, which the string getters show as "---".
 * updateCalculatedProperties reads the linked room's coefficients and the scenario's calculation
 * points to set, in order, path and door evacuation values, the device value Pd, the combined
 * evacuation value and Lnj. That order matters because each later formula reads fields the earlier
 * setters have just filled. beforeRemove unregisters the room from its scenario, and Order follows
 * the linked room's order.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Buses;
using rsk.Info;
using telrara.Utils;

namespace rsk.Objects
{
    public class rskScenarioRoom : CObject, IScenarioRoom
    {
        /// <summary>
        /// Stored as IObject; LinkedRoom and updateCalculatedProperties cast it to IRoom and treat
        /// any other object as no room.
        /// </summary>
        private IObject _linkedRoom;
        private double _evacuationPossibility = Double.NaN;
        private double _evacuationPossibilityPath = Double.NaN;
        private double _evacuationPossibilityDoors = Double.NaN;
        private double _devicesWorkPossibility = Double.NaN;
        private double _Lnj = Double.NaN;
        private double _Qj = Double.NaN;

        public override void initialize()
        {
            base.initialize();
            // The link is flagged with isRemoveOwnerWithLinkedObject, and beforeRemove below
            // detaches this object from its scenario.
            var linkedRoom = new CLinkProperty("LinkedRoom", this, "_linkedRoom");
            linkedRoom.isRemoveOwnerWithLinkedObject = true;
            linkedRoom.Category = "LinkedObjects";
            linkedRoom.DisplayName = "LinkedRoom";
            addProperty(linkedRoom);

            var Enj = new CDoubleProperty("Pe", this, "_evacuationPossibility");
            Enj.Category = "01_Evacuation";
            Enj.DisplayName = "Enj";
            addProperty(Enj);

            Enj = new CDoubleProperty("Pep", this, "_evacuationPossibilityPath");
            Enj.Category = "01_Evacuation";
            Enj.DisplayName = "Enj";
            addProperty(Enj);

            Enj = new CDoubleProperty("Ped", this, "_evacuationPossibilityDoors");
            Enj.Category = "01_Evacuation";
            Enj.DisplayName = "Ped";
            addProperty(Enj);

            Enj = new CDoubleProperty("Pd", this, "_devicesWorkPossibility");
            Enj.Category = "02_Devices";
            Enj.DisplayName = "Pd";
            addProperty(Enj);

            // The Lnj result is registered under the name "Qd", which the Lnj setter also uses, so
            // the two must be renamed together.
            Enj = new CDoubleProperty("Qd", this, "_Lnj");
            Enj.Category = "03_Risk";
            Enj.DisplayName = "Lnj";
            addProperty(Enj);

            Enj = new CDoubleProperty("Qj", this, "_Qj");
            Enj.Category = "03_Risk";
            Enj.DisplayName = "Qj";
            addProperty(Enj);
        }

        /// <summary>
        /// Removes this object from its ancestor scenario's room list before deletion; without a
        /// scenario ancestor only the base step runs.
        /// </summary>
        public override void beforeRemove(List<IObject> removingObjects)
        {
            base.beforeRemove(removingObjects);
            var scenario = getObjectCast<IScenario>();
            if (scenario != null)
                scenario.removeRoom(this);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("ScenarioRoom");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IScenarioRoomManager>();
        }

        public string getEvacuationPossibilityString()
        {
            if (Double.IsNaN(_evacuationPossibility))
                return "---";

            return _evacuationPossibility.ToString("0.######");
        }


        /// <summary>
        /// Outside an 'other' scenario Lnj is only 0 or 1, so "0.##" prints "0" or "1"; an 'other'
        /// scenario, or no scenario ancestor, goes to ProbabilityDoubleToStringGeneral.
        /// </summary>
        public string getLnjString()
        {
            if (Double.IsNaN(_Lnj))
                return "---";
            var scenario = getObjectCast<IScenario>();
            if (scenario != null && !scenario.IsOtherScenario)
                return _Lnj.ToString("0.##");
            return _Lnj.ProbabilityDoubleToStringGeneral();
        }

        public string getQjString()
        {
            if (Double.IsNaN(_Qj))
                return "---";
            return _Qj.ToString("0.######");
        }

        public string getEvacuationPossibilityPathString()
        {
            if (Double.IsNaN(_evacuationPossibilityPath))
                return "---";
            // Values above 0.999 can round to "1.000" under F03 (0.9996 does), so for the vniiPo
            // methodic outside formula 6 they are printed with 99 decimals and cut to 12
            // characters, giving "0.9996000000".
            if ((_evacuationPossibilityPath > 0.999) && (getObjectCast<ICalculation>().getCalculationMethodic() == CalculationMethodic.vniiPo) && (!getObjectCast<IScenario>().IsFormula_6()))
                return _evacuationPossibilityPath.ToString("F99").Substring(0, 12);
            return _evacuationPossibilityPath.ToString("F03");
        }

        public string getEvacuationPossibilityDoorsString()
        {
            if (Double.IsNaN(_evacuationPossibilityDoors))
                return "---";

            return _evacuationPossibilityDoors.ToString("F03");
        }

        public string getDevicesWorkPosiibilityString()
        {
            if (Double.IsNaN(_devicesWorkPossibility))
                return "---";
            return _devicesWorkPossibility.ToString("F04");
        }

        /// <summary>
        /// Multiplies the scenario's Qj, not this room's own Qj, by Lnj, so a scenario Qj of 0.01
        /// with Lnj 1 formats 0.01; no scenario or a NaN Lnj shows "---".
        /// </summary>
        public string getPnString()
        {
            var scenario = getObjectCast<IScenario>();
            if (scenario == null)
                return "---";
            if (Double.IsNaN(_Lnj))
                return "---";

            return (scenario.Qj * _Lnj).ProbabilityDoubleToStringGeneral();
        }

        /// <summary>
        /// Needs an IRoom link and an IScenario ancestor and otherwise returns, leaving every value
        /// as it was. All setters run inside LockObject_IsChangeNotificationEnabled, which the
        /// using block releases on exit, including on an exception.
        /// </summary>
        public void updateCalculatedProperties()
        {
            IRoom room = _linkedRoom as IRoom;
            if (room == null)
                return;
            string roomName = room.getName();
            IScenario scenario = getObjectCast<IScenario>();
            if (scenario == null)
                return;
            bool isConsiderSOUE = scenario.IsConsiderSOUE;
            bool isConsiderAUPT = scenario.IsConsiderAUPT;
            var plans = new List<ICalculationPoint>();
            scenario.getAllChildsCast<ICalculationPoint>(plans);

            using (LockObject_IsChangeNotificationEnabled())
            {
                //посчитали Enj
                ICalculationPoint min = null;
                // Path value is the smallest non-NaN EvacuationPossibility among the scenario's
                // calculation points linked to this room: points at 0.95 and 0.9 give 0.9, and no
                // such point gives NaN.
                for (int i = 0; i < plans.Count; i++)
                {
                    ICalculationPoint p = plans[i];
                    if (p == null) continue;
                    if (p.LinkedRoom != room) continue;
                    if (Double.IsNaN(p.EvacuationPossibility)) continue;
                    if (min == null || min.EvacuationPossibility > p.EvacuationPossibility)
                        min = p;
                }
                if (min != null)
                {
                    EvacuationPossibilityPath = min.EvacuationPossibility;
                }
                else
                {
                    EvacuationPossibilityPath = Double.NaN;
                }
                // Door value is 0.03 when the room has exits flagged, else 0.001.
                if (room.IsExitsExists)
                {
                    EvacuationPossibilityDoors = 0.03;
                }
                else
                {
                    EvacuationPossibilityDoors = 0.001;
                }

                //посчитали Pd
                double soue = room.getDsoue();
                double aupt = room.getDaupt();
                // Only in the scenario's fire room are the SOUE and AUPT values set to 0 when the
                // scenario doesn't consider them; every other room keeps its own values.
                if (scenario.LinkedFireRoom == room)
                {
                    if (!isConsiderSOUE)
                        soue = 0;
                    if (!isConsiderAUPT)
                        aupt = 0;
                }
                // With DCalc the systems are combined by the room's SystemDependencies text; a
                // text matching no case leaves Daps12345 NaN, so Pd and room.D become NaN.
                if (room.DCalc)
                {
                    double Daps12345 = Double.NaN;
                    switch (room.SystemDependencies)
                    {
                        case "АУПТ и СПДЗ самостоятельно, СОУЭ от АУПС":
                            {
                                // With aupt 0.9, Dspdz 0.8, Daups 0.8 and soue 0.8: 1 - 0.1 × 0.2
                                // × (1 - 0.64) = 0.9928.
                                Daps12345 = 1 - (1 - aupt) * (1 - room.getDspdz()) * (1 - room.getDaups() * soue);
                                break;
                            }
                        case "АУПТ самостоятельно, СПДЗ и СОУЭ от АУПС":
                            {
                                Daps12345 = 1 - (1 - aupt) * (1 - room.getDaups() * (1 - (1 - room.getDspdz()) * (1 - soue)));
                                break;
                            }
                        case "СПДЗ самостоятельно, АУПТ и СОУЭ от АУПС":
                            {
                                Daps12345 = 1 - (1 - room.getDspdz()) * (1 - room.getDaups() * (1 - (1 - aupt) * (1 - soue)));
                                break;
                            }
                        case "СОУЭ, АУПТ и СПДЗ от АУПС"://все от АУПС
                            {
                                // Every system depends on Daups here, so the whole result scales
                                // by it; the same inputs give 0.8 × (1 - 0.1 × 0.2 × 0.2) =
                                // 0.7968.
                                Daps12345 = room.getDaups() * (1 - (1 - aupt) * (1 - room.getDspdz()) * (1 - soue));
                                break;
                            }
                    }
                    // Other measures combine with the systems as independent chances: Kdr 0.5 with
                    // 0.9928 gives 1 - 0.5 × 0.0072 = 0.9964, which is then written to room.D
                    // under the room's own notification lock.
                    DevicesWorkPosiibility = 1 - (1 - room.KdrIndustry) * (1 - Daps12345);
                    using (room.LockObject_IsChangeNotificationEnabled())
                    {
                        room.D = DevicesWorkPosiibility;
                    }
                }
                else
                {
                    // Without DCalc the room's stored D is used unchanged.
                    DevicesWorkPosiibility = room.D;
                }
                //посчитали Enj
                EvacuationPossibility = 1 - (1 - _evacuationPossibilityPath) * (1 - _evacuationPossibilityDoors);

                // EvacuationPossibility above uses the path and door fields their setters just
                // assigned, so 0.9 and 0.03 give 1 - 0.1 × 0.97 = 0.903. In an 'other' scenario
                // Lnj is (1 - Pe)(1 - Pd), so 0.903 and 0.9964 give 0.097 × 0.0036 ≈ 0.00035.
                // Otherwise Lnj is 1 only when the room's name is in getLinkedPFRoomsNames, and 0
                // otherwise.
                if (scenario.IsOtherScenario)
                {
                    Lnj = (1 - _evacuationPossibility) * (1 - _devicesWorkPossibility);
                }
                else
                {
                    if (Array.IndexOf(scenario.getLinkedPFRoomsNames(), room.getName()) == -1)
                        Lnj = 0;
                    else
                        Lnj = 1;
                }
            }
        }
        /// <summary>
        /// Copies the name and linked room onto the clone with the clone's notifications off, then
        /// turns them back on.
        /// </summary>
        public override object cloneSelf()
        {
            IScenarioRoom cloned = base.cloneSelf() as IScenarioRoom;
            cloned.IsChangeNotificationEnabled = false;
            cloned.setName(this._name);
            cloned.LinkedRoom = _linkedRoom as IRoom;
            cloned.IsChangeNotificationEnabled = true;
            return cloned;
        }

        public IRoom LinkedRoom
        {
            get { return _linkedRoom as IRoom; }
            set
            {
                setPropertyValue("LinkedRoom", value);
                _linkedRoom = value;
            }
        }

        public double EvacuationPossibility
        {
            get { return _evacuationPossibility; }
            set
            {
                setPropertyValue("Enj", value);
                _evacuationPossibility = value;
            }
        }

        public double EvacuationPossibilityPath
        {
            get { return _evacuationPossibilityPath; }
            set
            {
                setPropertyValue("Pep", value);
                _evacuationPossibilityPath = value;
            }
        }

        public double EvacuationPossibilityDoors
        {
            get { return _evacuationPossibilityDoors; }
            set
            {
                setPropertyValue("Ped", value);
                _evacuationPossibilityDoors = value;
            }
        }

        public double DevicesWorkPosiibility
        {
            get { return _devicesWorkPossibility; }
            set
            {
                setPropertyValue("Pd", value);
                _devicesWorkPossibility = value;
            }
        }

        public double Lnj
        {
            get { return _Lnj; }
            set { setPropertyValue(ref _Lnj, value, "Qd"); }
        }

        public double Qj
        {
            get { return _Qj; }
            set
            {
                setPropertyValue("Qj", value);
                _Qj = value;
            }
        }

        /// <summary>
        /// Sort order follows the linked room's Order and is -1 with no link; assignments are
        /// ignored.
        /// </summary>
        public int Order
        {
            get
            {
                if (_linkedRoom != null)
                    return ((IOrderedObject)_linkedRoom).Order;
                return -1;
            }
            set
            {
            }
        }
    }
}
