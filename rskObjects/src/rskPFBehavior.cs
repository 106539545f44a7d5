/*
 * Defines an editable behaviour entry that sits under a behaviour manager and holds a people
 * count, a time range, a distance range, a hidden index and a hidden list of safety-zone ids.
 * initialize registers each value as a named property bound to a backing field, which is how the
 * property grid and setPropertyValue reach those fields. The public setters write the field where
 * they do and then report the change through setPropertyValue. cloneSelf turns change notification
 * off, copies the editable values through the setters, and turns it back on.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using System.Collections.Generic;

namespace rsk.Objects
{
    /// <summary>
    /// Представляет BehaviorIndex для отдельно сущности
    /// </summary>

    public class rskPFBehavior : rskPFObject, IPFBehavior
    {
        #region CTOR

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public rskPFBehavior()
        {

        }
        #endregion


        #region API

        /// <summary>
        /// Инициализация объекта
        /// </summary>
        public override void initialize()
        {
            // The base class runs first, so the inherited Name property exists before it is looked
            // up, and the properties added here come after the base ones.
            base.initialize();

            IProperty p = getProperty("Name");

            if (p != null)
            {
                p.WidthEditField = -1;
            }

            // Each property names its backing field with a string, so the string and the field
            // declaration must be renamed together.
            CIntProperty people_count = new CIntProperty("PeopleCount", this, "_peopleCount");

            people_count.DisplayName = "PeopleCount";
            // The count gets its own category, apart from the four time and distance values that
            // share the next one.
            people_count.Category = "01_Values";
            people_count.IsVisible = true;

            addProperty(people_count);

            CDoubleProperty min_time = new CDoubleProperty("MinTime", this, "_minTime");

            min_time.DisplayName = "MinTime";
            min_time.Category = "02_Values";
            min_time.IsVisible = true;

            addProperty(min_time);

            CDoubleProperty max_time = new CDoubleProperty("MaxTime", this, "_maxTime");

            max_time.DisplayName = "MaxTime";
            max_time.Category = "02_Values";
            max_time.IsVisible = true;

            addProperty(max_time);

            CDoubleProperty min_distance = new CDoubleProperty("MinDistance", this, "_minDistance");

            min_distance.DisplayName = "MinDistance";
            min_distance.Category = "02_Values";
            min_distance.IsVisible = true;

            addProperty(min_distance);

            CDoubleProperty max_distance = new CDoubleProperty("MaxDistance", this, "_maxDistance");

            max_distance.DisplayName = "MaxDistance";
            max_distance.Category = "02_Values";
            max_distance.IsVisible = true;

            addProperty(max_distance);

            // The index is hidden and read-only, so only code sets it; until then it keeps the
            // field default of -1.
            CIntProperty behavior_index = new CIntProperty("BehaviorIndex", this, "_BehaviorIndex");

            behavior_index.DisplayName = "BehaviorIndex";
            behavior_index.Category = "00_Identification";
            behavior_index.IsReadOnly = true;
            behavior_index.IsVisible = false;

            addProperty(behavior_index);

            // The zone list is also hidden and read-only, so it is filled from code and not from
            // the editor.
            var safety_zones = new CListProperty<int>("SafetyZones", this, "_SafetyZones");

            safety_zones.DisplayName = "SafetyZones";
            safety_zones.Category = "00_Identification";
            safety_zones.IsReadOnly = true;
            safety_zones.IsVisible = false;

            addProperty(safety_zones);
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
            return LocalizerBus.getL("PFBehavior");
        }

        /// <summary>
        /// Привести к родительскому элементу
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            // A null argument gives null; otherwise the result is whatever getObject finds for the
            // behaviour-manager interface.
            return obj == null ? null : obj.getObject<IPFBehaviorManager>();
        }

        public override object cloneSelf()
        {
            // The cast assumes base.cloneSelf returns an rskPFBehavior; any other type makes
            // clone_obj null and the next line throws.
            var clone_obj = base.cloneSelf() as rskPFBehavior;
            // Notification is off while the six setters below copy values, and it is switched back
            // on just before the clone is returned.
            clone_obj.IsChangeNotificationEnabled = false;

            clone_obj.PFName = _name;
            clone_obj.PeopleCount = _peopleCount;
            clone_obj.MinDistance = _minDistance;
            clone_obj.MaxDistance = _maxDistance;
            clone_obj.MinTime = _minTime;
            clone_obj.MaxTime = _maxTime;


            clone_obj.IsChangeNotificationEnabled = true;

            return clone_obj;
        }
        #endregion

        #region PROPERTIES         

        /// <summary>
        /// The setter stores the value first and then reports it under the registered name
        /// "PeopleCount"; the other editable values follow the same order.
        /// </summary>
        public int PeopleCount
        {
            get
            {
                return _peopleCount;
            }
            set
            {
                _peopleCount = value;
                setPropertyValue("PeopleCount", value);
            }
        }

        public double MinDistance
        {
            get
            {
                return _minDistance;
            }
            set
            {
                _minDistance = value;
                setPropertyValue("MinDistance", value);
            }
        }

        public double MaxDistance
        {
            get
            {
                return _maxDistance;
            }
            set
            {
                _maxDistance = value;
                setPropertyValue("MaxDistance", value);
            }
        }

        public double MinTime
        {
            get
            {
                return _minTime;
            }
            set
            {
                _minTime = value;
                setPropertyValue("MinTime", value);
            }
        }

        public double MaxTime
        {
            get
            {
                return _maxTime;
            }
            set
            {
                _maxTime = value;
                setPropertyValue("MaxTime", value);
            }
        }

        public int BehaviorIndex
        {
            get
            {
                return _BehaviorIndex;
            }

            set
            {

                // Unlike the editable values, this setter does not assign _BehaviorIndex itself;
                // it only calls setPropertyValue with the property name.
                setPropertyValue("BehaviorIndex", value);
            }
        }

        public List<int> SafetyZones
        {
            get
            {
                return _SafetyZones;
            }

            set
            {

                // As with BehaviorIndex, the setter hands the list to setPropertyValue and does
                // not assign _SafetyZones directly.
                setPropertyValue("SafetyZones", value);
            }
        }



        #endregion




        #region Private Members

        protected int _peopleCount;
        protected double _minTime;
        protected double _maxTime;
        protected double _minDistance;
        protected double _maxDistance;
        /// <summary>
        /// -1 is the value before any index has been set.
        /// </summary>
        private int _BehaviorIndex = -1;
        /// <summary>
        /// A new object starts with an empty list, not null, so the getter can be enumerated at
        /// once.
        /// </summary>
        private List<int> _SafetyZones = new List<int>();
        #endregion

    }
}
