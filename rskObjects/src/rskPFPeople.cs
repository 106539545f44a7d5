/*
 * Holds one occupant point (a people flow) on the calculation field together with its evacuation
 * results: jam times, evacuation start time, death time and element, room, exit, profile, radius,
 * velocity, area and distances to the nearest wall. initialize binds each value to a backing field
 * through the framework's property objects, and every one of them is read-only, so values are
 * written through the setters below, which go through setPropertyValue by property name. The
 * travel list and the jam intervals are copied entry by entry in cloneSelf, and
 * replaceClonePrototypeLinks then repoints the copied travel entries at objects of the clone's own
 * scenario. getMobilityGroupRecord matches the point's area and velocity against a list of
 * mobility group records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Objects;

using telrara.Buses;
using telrara.Utils;
using rsk.Data;

namespace rsk.Objects
{
    /// <summary>
    /// Дополнительные настройки расчётного поля
    /// </summary>
    public class rskPFPeople : CObject, IPFPeople
    {
        #region Constants

        #endregion Constants

        #region Constructors
        #endregion Constructors

        #region Members
        /// <summary>
        /// Jam times start at zero until results are written through JamTime and JamTimeTotal; the
        /// MobilityGroup pair below is kept in separate fields with its own properties.
        /// </summary>
        private double _jamTime = 0.0;
        private double _jamTimeTotal = 0.0;
        protected double _startEvacuationTime = 0.0;

        private double _jamTimeMobilityGroup = 0.0;
        private double _jamTimeTotalMobilityGroup = 0.0;
        /// <summary>
        /// Floor index used by the Floor property to pick the matching floor from the scenario's
        /// floor manager.
        /// </summary>
        protected int _floorIndex = 0;
        protected double _radius = 0;
        protected double _velocity = 0.0;
        protected double _square = 0.0;

        /// <summary>
        /// Flag for an occupant flow that was not evacuated; it stays false until IsNonEvacuated is
        /// set.
        /// </summary>
        protected bool _isNonEvacuated = false;
        /// <summary>
        /// Plain coordinates with no registered property, so they are written and read only through
        /// X, Y and Z.
        /// </summary>
        protected double _x;
        protected double _y;
        protected double _z;
        // порог задымления дымового датчика
        private double _ThresholdValueA_SmokeAspirationDetector = 0d;

        /// <summary>
        /// Text fields start empty rather than null, so callers that read RoomName, ExitName or
        /// ProfileName before any result is written get an empty string.
        /// </summary>
        protected string _roomName = string.Empty;
        protected string _exitName = string.Empty;
        protected string _profileName = string.Empty;
        /// <summary>
        /// -1 marks a point whose calculation-field identifier has not been assigned yet.
        /// </summary>
        protected int _pfID = -1;
        /// <summary>
        /// NaN means no death time has been recorded; DeathTime returns NaN until it is set.
        /// </summary>
        protected double _deathTime = double.NaN;
        protected string _deathElementName = string.Empty;
        #endregion Members

        #region Methods

        #region IObject
        /// <summary>
        /// Инициализация свойств объекта при создании
        /// </summary>
        public override void initialize()
        {
            // The base properties are registered first; PFName later writes through the "Name"
            // property, which is not registered in this method.
            base.initialize();

            // The third argument names the backing field the property reads and writes, so it must
            // stay equal to the field's declared name; FloorIndex is read-only and hidden.
            CIntProperty ipintPF = new CIntProperty("FloorIndex", this, "_floorIndex");
            ipintPF.DisplayName = "FloorIndex";
            ipintPF.Category = "00_Identification";
            ipintPF.IsReadOnly = true;
            ipintPF.IsVisible = false;
            this.addProperty(ipintPF);

            // dpTimeProperty is reused for the five time properties; each instance is added before
            // the variable is reassigned, so every one stays registered.
            CDoubleProperty dpTimeProperty = new CDoubleProperty("JamTime", this, "_jamTime");
            dpTimeProperty.DisplayName = "JamTime";
            dpTimeProperty.Category = "01_Evacuation";
            dpTimeProperty.IsReadOnly = true;
            this.addProperty(dpTimeProperty);

            dpTimeProperty = new CDoubleProperty("JamTimeMobilityGroup", this, "_jamTimeMobilityGroup");
            dpTimeProperty.DisplayName = "JamTimeMobilityGroup";
            dpTimeProperty.Category = "01_Evacuation";
            dpTimeProperty.IsReadOnly = true;
            this.addProperty(dpTimeProperty);

            dpTimeProperty = new CDoubleProperty("JamTimeTotal", this, "_jamTimeTotal");
            dpTimeProperty.DisplayName = "JamTimeTotal";
            dpTimeProperty.Category = "02_Evacuation";
            dpTimeProperty.IsReadOnly = true;
            this.addProperty(dpTimeProperty);

            dpTimeProperty = new CDoubleProperty("JamTimeTotalMobilityGroup", this, "_jamTimeTotalMobilityGroup");
            dpTimeProperty.DisplayName = "JamTimeTotalMobilityGroup";
            dpTimeProperty.Category = "02_Evacuation";
            dpTimeProperty.IsReadOnly = true;
            this.addProperty(dpTimeProperty);

            dpTimeProperty = new CDoubleProperty("StartEvacuationTime", this, "_startEvacuationTime");
            dpTimeProperty.DisplayName = "StartEvacuationTime";
            dpTimeProperty.Category = "03_Evacuation";
            dpTimeProperty.IsReadOnly = true;
            this.addProperty(dpTimeProperty);

            // PFID, Radius, RoomName and ExitName form the calculation-field group of the property
            // list.
            CIntProperty intPFID = new CIntProperty("PFID", this, "_pfID");
            intPFID.DisplayName = "PFID";
            intPFID.Category = "04_PFProperties";
            intPFID.IsReadOnly = true;
            this.addProperty(intPFID);            

            CDoubleProperty dPointRadius = new CDoubleProperty("Radius", this, "_radius");
            dPointRadius.DisplayName = "Radius";
            dPointRadius.Category = "04_PFProperties";
            dPointRadius.IsReadOnly = true;
            this.addProperty(dPointRadius);

            CStringProperty spRoomName = new CStringProperty("RoomName", this, "_roomName");
            spRoomName.DisplayName = "RoomName";
            spRoomName.Category = "04_PFProperties";
            spRoomName.IsReadOnly = true;
            spRoomName.WidthEditField = -1;
            this.addProperty(spRoomName);

            CStringProperty spExitName = new CStringProperty("ExitName", this, "_exitName");
            spExitName.DisplayName = "ExitName";
            spExitName.Category = "04_PFProperties";
            spExitName.IsReadOnly = true;
            spExitName.WidthEditField = -1;
            this.addProperty(spExitName);

            // Velocity is the value getMobilityGroupRecord compares against a record's maximum
            // velocity.
            CDoubleProperty dPointVelocity = new CDoubleProperty("Velocity", this, "_velocity");
            dPointVelocity.DisplayName = "Velocity";
            dPointVelocity.Category = "05_Calculation";
            dPointVelocity.IsReadOnly = true;
            this.addProperty(dPointVelocity);

            CBoolProperty boolPFIsNonEvacuated = new CBoolProperty("IsNonEvacuated", this, "_isNonEvacuated");
            boolPFIsNonEvacuated.DisplayName = "IsNonEvacuated";
            boolPFIsNonEvacuated.Category = "05_Calculation";
            boolPFIsNonEvacuated.IsReadOnly = true;
            this.addProperty(boolPFIsNonEvacuated);

            // Bound to _deathTime, which starts as NaN, so the property shows NaN until a death
            // time is written.
            CDoubleProperty dPFDeathTime = new CDoubleProperty("DeathTime", this, "_deathTime");
            dPFDeathTime.DisplayName = "DeathTime";
            dPFDeathTime.Category = "05_Calculation";
            dPFDeathTime.IsReadOnly = true;
            this.addProperty(dPFDeathTime);

            CStringProperty spFYDeathElement = new CStringProperty("DeathElement", this, "_deathElementName");
            spFYDeathElement.DisplayName = "DeathElement";
            spFYDeathElement.Category = "05_Calculation";
            spFYDeathElement.IsReadOnly = true;
            spFYDeathElement.WidthEditField = -1;
            this.addProperty(spFYDeathElement);

            CStringProperty spFYProfileName = new CStringProperty("ProfileName", this, "_profileName");
            spFYProfileName.DisplayName = "ProfileName";
            spFYProfileName.Category = "06_Additional";
            spFYProfileName.IsReadOnly = true;
            spFYProfileName.WidthEditField = -1;
            this.addProperty(spFYProfileName);

            // Square is the area getMobilityGroupRecord turns into a diameter.
            CDoubleProperty dSquare = new CDoubleProperty("Square", this, "_square");
            dSquare.DisplayName = "Square";
            dSquare.Category = "06_Additional";
            dSquare.IsReadOnly = true;
            this.addProperty(dSquare);

            // Bound to _BehaviorIndex, which is declared further down beside its property and
            // starts at -1.
            CIntProperty ipBehaviorIndex = new CIntProperty("BehaviorIndex", this, "_BehaviorIndex");
            ipBehaviorIndex.DisplayName = "BehaviorIndex";
            ipBehaviorIndex.Category = "00_Identification";
            ipBehaviorIndex.IsReadOnly = true;
            ipBehaviorIndex.IsVisible = false;
            this.addProperty(ipBehaviorIndex);

            // The travel list and jam interval properties are hidden, and cloneSelf skips both by
            // these names and copies their contents itself.
            CListPeopleTravelProperty plPeopleTravel = new rsk.Objects.CListPeopleTravelProperty("PeopleTravel", this, "_PeopleTravel");
            plPeopleTravel.DisplayName = "PeopleTravel";
            plPeopleTravel.Category = "00_Identification";
            plPeopleTravel.IsReadOnly = true;
            plPeopleTravel.IsVisible = false;
            this.addProperty(plPeopleTravel);

            CListJamsIntervalsProperty JamsIntervalsProperty = new CListJamsIntervalsProperty("JamsIntervals", this, "_JamsIntervals");
            JamsIntervalsProperty.DisplayName = "JamsIntervals";
            JamsIntervalsProperty.Category = "00_Identification";
            JamsIntervalsProperty.IsReadOnly = true;
            JamsIntervalsProperty.IsVisible = false;
            this.addProperty(JamsIntervalsProperty);

            // The three start distances are hidden and start as NaN, meaning no distance to a wall
            // has been set.
            CDoubleProperty dSTART_X = new CDoubleProperty("START_X", this, "_START_X");
            dSTART_X.DisplayName = "START_X";
            dSTART_X.Category = "00_Identification";
            dSTART_X.IsReadOnly = true;
            dSTART_X.IsVisible = false;
            this.addProperty(dSTART_X);            
            
            CDoubleProperty dSTART_Y = new CDoubleProperty("START_Y", this, "_START_Y");
            dSTART_Y.DisplayName = "START_Y";
            dSTART_Y.Category = "00_Identification";
            dSTART_Y.IsReadOnly = true;
            dSTART_Y.IsVisible = false;
            this.addProperty(dSTART_Y);            
            
            CDoubleProperty dSTART_Z = new CDoubleProperty("START_Z", this, "_START_Z");
            dSTART_Z.DisplayName = "START_Z";
            dSTART_Z.Category = "00_Identification";
            dSTART_Z.IsReadOnly = true;
            dSTART_Z.IsVisible = false;
            this.addProperty(dSTART_Z);
        }
        /// <summary>
        /// Инициирует возможность создания данного объекта
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }
        /// <summary>
        /// Берется имя из шаблона
        /// </summary>
        /// <returns></returns>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("PFPeople");
        }
        /// <summary>
        /// The owner is the IPFObjectsManager reached from the given object; a null object yields
        /// null.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IPFObjectsManager>();
        }
        #endregion IObject
        /// <summary>
        /// The base links are restored first, then the travel list property resolves the object
        /// references held by its entries.
        /// </summary>
        public override void restorePointers(Func<string, IObject> getObjectByIdFunc)
        {
            base.restorePointers(getObjectByIdFunc);
            // The property is looked up by its type, so only one CListPeopleTravelProperty is
            // expected on this object.
            getProperty<rsk.Objects.CListPeopleTravelProperty>().RestorePointers();
        }
        public override object cloneSelf()
        {
            // The base copy is cast to this type; every member access below relies on that cast
            // succeeding.
            rskPFPeople cloneObject = base.cloneSelf() as rskPFPeople;
            // Notifications stay off while the copy is filled and are switched back on just before
            // the clone is returned, so observers see it only once it is complete.
            cloneObject.IsChangeNotificationEnabled = false;
            // These two properties hold lists of entries and are copied separately below, so the
            // generic loop skips them.
            List<string> propertyNamesNoClone = new List<string>();
            propertyNamesNoClone.Add("PeopleTravel");
            propertyNamesNoClone.Add("JamsIntervals");
            foreach (IProperty property in getProperties())
            {
                if (propertyNamesNoClone.Contains(property.Name)) continue;
                // Each remaining property is copied by name through its boxed value.
                cloneObject.setPropertyValue(property.Name, property.getValueAsObject());
            }
            // PFName writes through the "Name" property, so the clone takes this object's name.
            cloneObject.PFName = _name;
            cloneObject.JamTime = _jamTime;
            cloneObject.JamTimeTotal = _jamTimeTotal;
            cloneObject.JamTimeMobilityGroup = _jamTimeMobilityGroup;
            cloneObject.JamTimeTotalMobilityGroup = _jamTimeTotalMobilityGroup;
            cloneObject.StartEvacuationTime = _startEvacuationTime;
            cloneObject.RoomName = _roomName;
            cloneObject.Radius = _radius;
            cloneObject.Square = _square;
            // The start distances are assigned to the clone's fields directly, bypassing the
            // START_X to START_Z setters and their setPropertyValue call.
            cloneObject._START_X = _START_X;
            cloneObject._START_Y = _START_Y;
            cloneObject._START_Z = _START_Z;
            // Each travel entry is copied through its Clone method and appended to the clone's
            // list.
            PeopleTravel.PeopleTravelDatas.ForEach(x => {
                cloneObject.PeopleTravel.PeopleTravelDatas.Add(x.Clone());
            });
            // Jam intervals are copied entry by entry so the clone keeps its own dictionary.
            foreach (KeyValuePair<double, double> interval in _JamsIntervals)
            {
                cloneObject._JamsIntervals[interval.Key] = interval.Value;
            }

            cloneObject.IsChangeNotificationEnabled = true;
            return cloneObject;
        }
        /// <summary>
        /// Finds the object in objects that corresponds to obj_other_scenario: first by ClonedId
        /// matched against each object's id, then by name; returns null if neither matches, and the
        /// first match wins when several share a name.
        /// </summary>
        private IObject findClonePrototypeLinks(List<IObject> objects, IObject obj_other_scenario)
        {
            // ClonedId on the foreign object is compared with getId of the local candidates, which
            // ties a copied object back to the one it was made from.
            IObject obj = objects.Find(x => x.getId() == obj_other_scenario.ClonedId);
            if (obj == null)
            {
                string name = obj_other_scenario.getName();
                obj = objects.Find(x => x.getName() == name);
            }
            return obj;
        }
        
        /// <summary>
        /// After cloning into another scenario, travel entries still point at objects of the source
        /// scenario; this repoints them at the corresponding objects found in this object's own
        /// scenario.
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();
            // Every descendant of the enclosing scenario is gathered once and searched for each
            // entry.
            List<IObject> objects = new List<IObject>();
            getObjectCast<IScenario>().getAllChilds(objects);
            foreach (CPeopleTravelData travelData in PeopleTravel.PeopleTravelDatas)
            {
                // Null references are left as they are; a reference with no match becomes null.
                if (travelData.Object != null)
                {
                    travelData.Object = findClonePrototypeLinks(objects, travelData.Object);
                }
                if (travelData.People != null)
                {
                    // The match is cast with as, so a found object that is not an IPFPeople also
                    // leaves People null.
                    travelData.People = findClonePrototypeLinks(objects, travelData.People) as IPFPeople;
                }
            }
        }

        /// <summary>
        /// Returns the first record whose diameter and maximum velocity both match this point
        /// within maxDiff; when none match, a fixed default record is created and returned, so the
        /// result is never null.
        /// </summary>
        public MobilityGroupRecord getMobilityGroupRecord(List<MobilityGroupRecord> records)
        {
            MobilityGroupRecord mgr = null;

            // Treats Square as the area of a circle and converts it to a diameter, d = 2·√(S/π);
            // for example Square 0.125 gives √(0.0398) ≈ 0.1995 and a diameter of about 0.399.
            double pfDiameter = 2 * Math.Sqrt(this.Square / Math.PI);
            double pfMaxVelocity = this.Velocity;
            // Absolute tolerance for both comparisons; values must differ by less than 0.0001 to
            // count as equal.
            double maxDiff = 0.0001;
            List<MobilityGroupRecord> findRec = records.FindAll(mg => {
                return Math.Abs(mg.Diameter - pfDiameter) < maxDiff && Math.Abs(mg.MaxVelocity - pfMaxVelocity) < maxDiff;
            });

            if (findRec.Count > 0)
            {
                // With several matches, list order decides which record is used.
                mgr = findRec[0];
            }

            if (mgr == null)
            {
                // Fallback record used when no record matches; a new instance is created on each
                // call.
                mgr = new MobilityGroupRecord("UG", 0.1, 0.55, 1.67, (0.37), (0.52), (0.51), 1.10);
            }
            return mgr;
        }
        #region IPFPeople
        /// <summary>
        /// Имя точки
        /// </summary>
        public string PFName
        {
            get { return _name; }
            set
            {
                // The point name lives in the base "Name" property, so the setter writes it there
                // and the getter reads the base field _name.
                setPropertyValue("Name", value);
            }
        }
        /// <summary>
        /// Время задержек на точке
        /// </summary>
        public double JamTime
        {
            get { return _jamTime; }
            set
            {
                setPropertyValue("JamTime", value);
            }
        }
        /// <summary>
        /// The floor of the scenario's floor manager with this occupant's floor index.
        /// </summary>
        public IPFFloor Floor
        {
            get
            {
                // Null when the object is not inside a scenario or the scenario has no floor
                // manager.
                IPFFloorManager floorManager = getObjectCast<IScenario>()?.getChildCast<IPFFloorManager>();
                // Returns the first floor whose FloorIndex equals this point's _floorIndex, or
                // null when no floor matches.
                return floorManager?.getChildsCast<IPFFloor>().Find(floor => floor.FloorIndex == _floorIndex);
            }
        }

        /// <summary>
        /// Plain flag with no registered property; it defaults to true.
        /// </summary>
        public bool IsAddToReport { get; set; } = true;

        /// <summary>
        /// Индекс этажа
        /// </summary>
        public int FloorIndex
        {
            get 
            { 
                return _floorIndex; 
            }
            set
            {
                // The property is written first and the field is then assigned directly as well;
                // RoomName, ExitName, Radius, Velocity, PFID and IsNonEvacuated follow the same
                // order.
                setPropertyValue("FloorIndex", value);
                _floorIndex = value;
            }
        }
        public double JamTimeMobilityGroup
        {
            get { return _jamTimeMobilityGroup; }
            set
            {
                setPropertyValue("JamTimeMobilityGroup", value);
            }
        }
        /// <summary>
        /// Количество задержек на расчетном поле
        /// </summary>
        public double JamTimeTotal
        {
            get { return _jamTimeTotal; }
            set
            {
                setPropertyValue("JamTimeTotal", value);
            }
        }
        public double JamTimeTotalMobilityGroup
        {
            get { return _jamTimeTotalMobilityGroup; }
            set
            {
                setPropertyValue("JamTimeTotalMobilityGroup", value);
            }
        }
        /// <summary>
        /// Время начала эвакуации на расчетном поле
        /// </summary>
        public double StartEvacuationTime
        {
            get { return _startEvacuationTime; }
            set
            {
                setPropertyValue("StartEvacuationTime", value);
            }
        }
        /// <summary>
        /// Имя помещения, в котором находится расчетное поле
        /// </summary>
        public string RoomName
        {
            get { return _roomName; }
            set
            {
                setPropertyValue("RoomName", value);
                _roomName = value;
            }
        }
        /// <summary>
        /// Имя выхода, в котором находится расчетное поле
        /// </summary>
        public string ExitName
        {
            get { return _exitName; }
            set
            {
                setPropertyValue("ExitName", value);
                _exitName = value;
            }
        }
        /// <summary>
        /// Радиус расчетного поля
        /// </summary>
        public double Radius
        {
            get { return _radius; }
            set
            {
                setPropertyValue("Radius", value);
                _radius = value;
            }
        }       
        /// <summary>
        /// Скорость передвижения
        /// </summary>
        public double Velocity
        {
            get { return _velocity; }
            set
            {
                setPropertyValue("Velocity", value);
                _velocity = value;
            }
        }
        /// <summary>
        /// Идентификатор расчетного поля
        /// </summary>
        public int PFID
        {
            get { return _pfID; }
            set
            {
                setPropertyValue("PFID", value);
                _pfID = value;
            }
        }
        
        /// <summary>
        /// Признак необэвакуированного людского потока
        /// </summary>
        public bool IsNonEvacuated
        {
            get { return _isNonEvacuated; }
            set
            {
                setPropertyValue("IsNonEvacuated", value);
                _isNonEvacuated = value;
            }
        }
        /// <summary>
        /// Последнее время гибели (время окончания эвакуации
        /// </summary>
        public double DeathTime
        {
            get { return _deathTime; }
            set
            {
                // DeathTime, DeathElementName, ProfileName, Square and BehaviorIndex assign the
                // field before writing the property.
                _deathTime = value;
                setPropertyValue("DeathTime", value);
            }
        }
        /// <summary>
        /// Имя элемента, на котором находится конечная точка эвакуации - причина гибели
        /// </summary>
        public string DeathElementName
        {
            get { return _deathElementName; }
            set
            {
                _deathElementName = value;
                setPropertyValue("DeathElement", value);
            }
        }
        /// <summary>
        /// Координата х
        /// </summary>
        public double X
        {
            // X, Y and Z have no registered property, so they are not part of the property list
            // copied by cloneSelf's loop.
            get { return _x; }
            set { _x = value; }
        }
        /// <summary>
        /// Координата у
        /// </summary>
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }
        /// <summary>
        /// Координата z
        /// </summary>
        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }
        /// <summary>
        /// Имя профиля
        /// </summary>
        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                _profileName = value;
                setPropertyValue("ProfileName", _profileName);
            }
        }
        /// <summary>
        /// Площадь в м2
        /// </summary>
        public double Square
        {
            get { return _square; }
            set
            {
                _square = value;
                setPropertyValue("Square", _square);
            }
        }

        /// <summary>
        /// Untyped path list that starts empty; it has no registered property.
        /// </summary>
        public List<object> EvacuationPath { get; set; } = new List<object>();

        private int _BehaviorIndex = -1;
        /// <summary>
        /// Индекс поведения (в текущем расчетном пении/комнате)
        /// </summary>
        public int BehaviorIndex
        {
            get
            {
                return _BehaviorIndex;
            }
            set
            {
                _BehaviorIndex = value;
                setPropertyValue("BehaviorIndex", _BehaviorIndex);
            }
        }

        /// <summary>
        /// The list is created with the object, and the setter is private, so other code reaches
        /// the entries only through PeopleTravel.
        /// </summary>
        private CPeopleTravelDataList _PeopleTravel = new CPeopleTravelDataList();
        public CPeopleTravelDataList PeopleTravel
        {
            get { return _PeopleTravel; }
            private set { _PeopleTravel = value; }
        }

        /// <summary>
        /// Keyed by a double value; the getter returns the live dictionary, so callers add and
        /// change intervals on it directly.
        /// </summary>
        private Dictionary<double, double> _JamsIntervals = new Dictionary<double, double>();
        public Dictionary<double, double> JamsIntervals
        {
            get { return _JamsIntervals; }
        }

        #region extended

        /// <summary>
        /// Расстояния в метрах в проекции X до ближайшего препятствия (стены)
        /// </summary>
        protected double _START_X = double.NaN;
        /// <summary>
        /// Расстояния в метрах в проекции Y до ближайшего препятствия (стены)
        /// </summary>
        protected double _START_Y = double.NaN;
        /// <summary>
        /// Расстояния в метрах в проекции Z до ближайшего препятствия (стены)
        /// </summary>
        protected double _START_Z = double.NaN;

        /// <summary>
        /// Расстояния в метрах в проекции X до ближайшего препятствия (стены)
        /// </summary>

        public double START_X
        {
            get
            {
                return _START_X;
            }

            set
            {
                // Uses the overload that takes the field by reference together with the property
                // name.
                setPropertyValue(ref _START_X, value, "START_X");
            }
        }
        /// <summary>
        /// Расстояния в метрах в проекции Y до ближайшего препятствия (стены)
        /// </summary>
        public double START_Y
        {
            get
            {
                return _START_Y;
            }

            set
            {
                setPropertyValue(ref _START_Y, value, "START_Y");
            }
        }
        /// <summary>
        /// Расстояния в метрах в проекции Z до ближайшего препятствия (стены)
        /// </summary>
        public double START_Z
        {
            get
            {
                return _START_Z;
            }

            set
            {
                setPropertyValue(ref _START_Z, value, "START_Z");
            }
        }
        #endregion extended

        #endregion IPFPeople
        #endregion Methods
    }
}
