/*
 * Defines a stair object placed on a floor and linked to up to two doors, with a hidden position
 * and hidden floor identification. initialize hides the inherited start-evacuation-time property
 * and registers the floor, coordinate and door-link properties. Cloning happens in two steps:
 * cloneSelf copies the values and keeps the links to the original doors, and
 * replaceClonePrototypeLinks then points each link at the door in the scenario whose clone
 * prototype is the old door. Serialization skips one property, JamTimeExit.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using telrara.Info;

namespace rsk.Objects
{
    /// <summary>
    /// Представляет лестницу
    /// </summary>
    public class rskPFRamp : rskPFObject, IPFRamp
    {

        #region CTOR

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public rskPFRamp()
        {

        }
        #endregion



        #region API

        /// <summary>
        /// Инициализация объекта
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // No null check is made here, unlike for Name, so the base class must already have
            // registered StartEvacuationTime or this line throws.
            getProperty("StartEvacuationTime").IsVisible = false;

            IProperty p = getProperty("Name");

            if (p != null)
            {
                p.WidthEditField = -1;
            }

            // The floor index and floor name are hidden and read-only, so code assigns them and
            // not the editor.
            CIntProperty pFloorIndex = new CIntProperty("FloorIndex", this, "_floorIndex");
            pFloorIndex.DisplayName = "FloorIndex";
            pFloorIndex.Category = "00_Identification";
            pFloorIndex.IsVisible = false;
            pFloorIndex.IsReadOnly = true;
            addProperty(pFloorIndex);

            CStringProperty pFloorName = new CStringProperty("FloorName", this, "_floorName");
            pFloorName.DisplayName = "Floor";
            pFloorName.Category = "00_Identification";
            pFloorName.IsVisible = false;
            pFloorName.IsReadOnly = true;
            pFloorName.WidthEditField = -1;
            addProperty(pFloorName);


            // Координаты
            CDoubleProperty x_coord = new CDoubleProperty("X", this, "_X");
            x_coord.Category = "02_Position";
            x_coord.DisplayName = "X";
            x_coord.IsVisible = false;
            addProperty(x_coord);

            // The x_coord variable is reused for Y and Z; each call creates a new property object,
            // so the X property already added is not changed.
            x_coord = new CDoubleProperty("Y", this, "_Y");
            x_coord.Category = "02_Position";
            x_coord.DisplayName = "Y";
            x_coord.IsVisible = false;
            addProperty(x_coord);

            x_coord = new CDoubleProperty("Z", this, "_Z");
            x_coord.Category = "02_Position";
            x_coord.DisplayName = "Z";
            x_coord.IsVisible = false;
            addProperty(x_coord);

            // Both door links use the same settings and differ only in name and backing field.
            CLinkProperty clp = new CLinkProperty("LinkedDoor1", this, "_LinkedDoor1");
            clp.Category = "Doors";
            clp.DisplayName = "Door1";
            clp.IsVisible = false;
            clp.isRemoveOwnerWithLinkedObject = true;
            addProperty(clp);


            clp = new CLinkProperty("LinkedDoor2", this, "_LinkedDoor2");
            clp.Category = "Doors";
            clp.DisplayName = "Door2";
            clp.IsVisible = false;
            clp.isRemoveOwnerWithLinkedObject = true;
            addProperty(clp);
        }

        /// <summary>
        /// The argument is ignored; the method only posts a CURSOR_CHANGED message with this ramp
        /// as its payload.
        /// </summary>
        void onChartChanged(object arg)
        {
            MessageBus.sendMessage((int)MessageCode.CURSOR_CHANGED, this);
        }

        /// <summary>
        /// Only the property named JamTimeExit is excluded; the comparison is an exact,
        /// case-sensitive string match.
        /// </summary>
        public override bool isPropertySerializable(IProperty property)
        {
            return property.Name != "JamTimeExit";
        }

        /// <summary>
        /// Можно ли создать этот объект пользователем
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Вернуть имя по умолчанию
        /// </summary>
        /// <returns></returns>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("PFStair");
        }

        /// <summary>
        /// Привести к родительскому элементу
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            return obj == null ? null : obj.getObject <IPFObjectsManager >();
        }

        public override object cloneSelf()
        {
            // The cast assumes base.cloneSelf returns an rskPFRamp; any other type leaves
            // clone_obj null.
            var clone_obj = base.cloneSelf() as rskPFRamp;
            clone_obj.IsChangeNotificationEnabled = false;

            // The name, floor, result values and position are copied while notification is off.
            clone_obj.PFName = _name;
            clone_obj.FloorIndex = _floorIndex;
            clone_obj.FloorName = _floorName;

            clone_obj.FirstPeopleTime = _firstPeopleTime;
            clone_obj.LastPeopleTime = _lastPeopleTime;
            clone_obj.MeanFlowRate = _meanFlowRate;
            clone_obj.TotalPeopleCount = _totalPeopleCount;
            clone_obj.EvacuationTime = _evacuationTime;
            clone_obj.StartEvacuationTime = _startEvacuationTime;


            clone_obj.X = _X;
            clone_obj.Y = _Y;
            clone_obj.Z = _Z;
            // The clone still refers to the original doors at this point;
            // replaceClonePrototypeLinks swaps these for the cloned doors.
            clone_obj.LinkedDoor1 = LinkedDoor1;
            clone_obj.LinkedDoor2 = LinkedDoor2;

            clone_obj.IsChangeNotificationEnabled = true;

            // The original records the id of its new copy.
            ClonedId = clone_obj.getId();

            return clone_obj;
        }

        /// <summary>
        /// This runs on the clone, after the base class has replaced its own links.
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            // Without an enclosing scenario the links are left as cloneSelf set them, still
            // pointing at the original doors.
            IScenario root = this.getObjectCast<IScenario>();
            if (root != null)
            {
                // A door matches when its ClonePrototypeObject is the door this ramp currently
                // links to; each link is searched for separately.
                if (LinkedDoor1 != null)
                    LinkedDoor1 = root.getChildCast<IPFDoor>(x =>
                        x.ClonePrototypeObject == LinkedDoor1);

                if (LinkedDoor2 != null)
                    LinkedDoor2 = root.getChildCast<IPFDoor>(x =>
                        x.ClonePrototypeObject == LinkedDoor2);
            }
        }
        #endregion

        #region PROPERTIES

        public double X
        {
            get
            {
                return _X;
            }
            set
            {
                // Unlike the setters that assign a field and then call setPropertyValue, this
                // overload takes the field by ref and does both in one call.
                setPropertyValue(ref _X, value, "X");
            }
        }

        public double Y
        {
            get
            {
                return _Y;
            }
            set
            {
                setPropertyValue(ref _Y, value, "Y");
            }
        }

        public double Z
        {
            get
            {
                return _Z;
            }
            set
            {
                setPropertyValue(ref _Z, value, "Z");
            }
        }

        /// <summary>
        /// This auto-property is not registered in initialize and has no named property.
        /// </summary>
        public bool IsVirtual { get; set; }

        public IPFDoor LinkedDoor1
        {
            get
            {
                return _LinkedDoor1;
            }

            set
            {
                setPropertyValue(ref _LinkedDoor1, value, "LinkedDoor1");
            }
        }



        public IPFDoor LinkedDoor2
        {
            get
            {
                return _LinkedDoor2;
            }

            set
            {
                setPropertyValue(ref _LinkedDoor2, value, "LinkedDoor2");
            }
        }

        #endregion

        #region Private Members

        private double _X;
        private double _Y;
        private double _Z;
        private IPFDoor _LinkedDoor1;
        private IPFDoor _LinkedDoor2;

        #endregion
    }
}
