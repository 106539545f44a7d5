/*
 * Models a stair as an evacuation-model object with a hidden 3D position (X, Y, Z) and up to two
 * linked doors. initialize registers properties that bind to the private fields by field name, so
 * those names must stay in step with the declarations. Cloning runs in two phases. First,
 * cloneSelf copies values, including door links that still point at the prototype's doors. Then
 * replaceClonePrototypeLinks swaps each link for the door in the same scenario that was cloned
 * from it. JamTimeExit is kept out of serialization.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using telrara.Info;

namespace rsk.Objects {
    public class rskPFStair: rskPFObject, IPFStair {
        private double _X = 0;
        private double _Y = 0;
        private double _Z = 0;
        private IPFDoor _LinkedDoor1 = null;
        private IPFDoor _LinkedDoor2 = null;

        public override void initialize() {
            base.initialize();
            // StartEvacuationTime is hidden for stairs, but cloneSelf still copies its value.
            getProperty("StartEvacuationTime").IsVisible = false;

            IProperty pName = getProperty("Name");
            if(pName != null) {
                pName.WidthEditField = -1;
            }

            // The floor index and floor name are read-only in the property view and are filled
            // through FloorIndex/FloorName, as cloneSelf does. The index is hidden while the name
            // is shown.
            CIntProperty prop_floorIndex = new CIntProperty("FloorIndex",   this, "_floorIndex");
            prop_floorIndex.DisplayName =   "FloorIndex";
            prop_floorIndex.Category    =   "00_Identification";
            prop_floorIndex.IsReadOnly  =   true;
            prop_floorIndex.IsVisible   =   false;
            addProperty(prop_floorIndex);

            CStringProperty prop_floorName = new CStringProperty("FloorName",   this, "_floorName");
            prop_floorName.DisplayName =    "Floor";
            prop_floorName.Category    =    "00_Identification";
            prop_floorName.IsReadOnly  =    true;
            prop_floorName.WidthEditField = -1;
            addProperty(prop_floorName);

            // Position values are registered but kept out of the property view. The same variable
            // is reused for all three registrations.
            CDoubleProperty prop_x = new CDoubleProperty("X", this, "_X");
            prop_x.Category = "02_Position";
            prop_x.DisplayName = "X";
            prop_x.IsVisible = false;
            addProperty(prop_x);
            prop_x = new CDoubleProperty("Y", this, "_Y");
            prop_x.Category = "02_Position";
            prop_x.DisplayName = "Y";
            prop_x.IsVisible = false;
            addProperty(prop_x);
            prop_x = new CDoubleProperty("Z", this, "_Z");
            prop_x.Category = "02_Position";
            prop_x.DisplayName = "Z";
            prop_x.IsVisible = false;
            addProperty(prop_x);
            // Each door link is flagged isRemoveOwnerWithLinkedObject, and both links are hidden
            // from the view.
            CLinkProperty prop_LinkedDoor = new CLinkProperty("LinkedDoor1", this, "_LinkedDoor1") { isRemoveOwnerWithLinkedObject = true };
            prop_LinkedDoor.Category = "Doors";
            prop_LinkedDoor.DisplayName = "Door1";
            prop_LinkedDoor.IsVisible = false;
            addProperty(prop_LinkedDoor);

            prop_LinkedDoor = new CLinkProperty("LinkedDoor2", this, "_LinkedDoor2") { isRemoveOwnerWithLinkedObject = true };
            prop_LinkedDoor.Category = "Doors";
            prop_LinkedDoor.DisplayName = "Door2";
            prop_LinkedDoor.IsVisible = false;
            addProperty(prop_LinkedDoor);
        }

        void onChartChanged(object arg) {
            MessageBus.sendMessage((int)MessageCode.CURSOR_CHANGED, this);
        }

        public override bool isPropertySerializable(IProperty property) {
            // Only JamTimeExit is excluded. Every other property is reported serializable,
            // including hidden ones such as X, Y, Z and the door links.
            if(property.Name == "JamTimeExit") {
                return false;
            }
            return true;
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("PFStair");
        }

        public override IObject castToParent(IObject obj) {
            if(obj == null) {
                return null;
            }
            return obj.getObject<IPFObjectsManager>();
        }

        public override object cloneSelf() {
            IPFStair stair = base.cloneSelf() as IPFStair;
            // Field copies happen while notification is disabled on the clone. LinkedDoor1/2 are
            // copied as references to the prototype's doors and are retargeted later in
            // replaceClonePrototypeLinks.
            stair.IsChangeNotificationEnabled = false;
            {
                stair.PFName = _name;
                stair.FloorIndex = _floorIndex;
                stair.FloorName = _floorName;

                stair.FirstPeopleTime = _firstPeopleTime;
                stair.LastPeopleTime = _lastPeopleTime;
                stair.MeanFlowRate = _meanFlowRate;
                stair.TotalPeopleCount = _totalPeopleCount;
                stair.EvacuationTime = _evacuationTime;
                stair.StartEvacuationTime = _startEvacuationTime;

                stair.X = _X;
                stair.Y = _Y;
                stair.Z = _Z;

                stair.LinkedDoor1 = LinkedDoor1;
                stair.LinkedDoor2 = LinkedDoor2;
            }
            stair.IsChangeNotificationEnabled = true;

            // ClonedId on this prototype records the id of the clone just made.
            ClonedId = stair.getId();
            return stair;
        }

        public override void replaceClonePrototypeLinks() {
            base.replaceClonePrototypeLinks();
            // Without an enclosing scenario, the links keep pointing at the prototype's doors.
            IScenario scenario = getObjectCast<IScenario>();
            if(scenario != null) {
                if(LinkedDoor1 != null) {
                    // Picks the door whose ClonePrototypeObject is the current link, that is, the
                    // clone of the door this stair was linked to. This requires the doors to be
                    // cloned into the same scenario first.
                    LinkedDoor1 = scenario.getChildCast<IPFDoor>(x => x.ClonePrototypeObject == LinkedDoor1);
                }
                if(LinkedDoor2 != null) {
                    LinkedDoor2 = scenario.getChildCast<IPFDoor>(x => x.ClonePrototypeObject == LinkedDoor2);
                }
            }
        }

        public double X {
            get { return _X; }
            set { setPropertyValue(ref _X, value); }
        }
        public double Y {
            get { return _Y; }
            set { setPropertyValue(ref _Y, value); }
        }
        public double Z {
            get { return _Z; }
            set { setPropertyValue(ref _Z, value); }
        }
        /// <summary>
        /// IsVirtual is a plain auto-property: it is not registered with addProperty and cloneSelf
        /// does not copy it.
        /// </summary>
        public bool IsVirtual { get; set; }
        public IPFDoor LinkedDoor1 { get => _LinkedDoor1; set => setPropertyValue(ref _LinkedDoor1, value); }
        public IPFDoor LinkedDoor2 { get => _LinkedDoor2; set => setPropertyValue(ref _LinkedDoor2, value); }
    }
}
