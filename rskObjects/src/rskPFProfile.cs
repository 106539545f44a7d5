/*
 * Defines a profile entry under a profile manager: a colour held as a packed ARGB integer, plus a
 * people count, a time range and a distance range. initialize binds each value to its backing
 * field as a named property so the editor and setPropertyValue can reach it. Each setter stores
 * the field and then reports the change by name. cloneSelf copies the name and the count, time and
 * distance values into a new instance while change notification is switched off.
 */
using telrara.Buses;
using System.Drawing;
using telrara.Data;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// Представляет цвет и параметры для отдельно сущности
    /// </summary>

    public class rskPFProfile : rskPFObject, IPFProfile
    {

        #region CTOR

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public rskPFProfile()
        {

        }
        #endregion


        #region API

        /// <summary>
        /// Инициализация объекта
        /// </summary>
        public override void initialize()
        {
            // The base runs first so that the inherited Name property can be found and adjusted.
            base.initialize();

            IProperty p = getProperty("Name");

            if (p != null)
            {
                p.WidthEditField = -1;
            }

            // The colour is registered as an integer property because it is kept as Color.ToArgb
            // output rather than as a Color value.
            CIntProperty pfcolor = new CIntProperty("PFColor", this, "_PFColor");

            pfcolor.DisplayName = "PFColor";
            pfcolor.Category = "01_Values";
            pfcolor.IsVisible = true;

            addProperty(pfcolor);

            // The colour and the count share one category; the four range values use the next one.
            CIntProperty people_count = new CIntProperty("PeopleCount", this, "_peopleCount");

            people_count.DisplayName = "PeopleCount";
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
            return LocalizerBus.getL("PFProfile");
        }

        /// <summary>
        /// Привести к родительскому элементу
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            // Null gives null; otherwise the profile-manager interface is looked up through
            // getObject.
            return obj == null ? null : obj.getObject<IPFProfileManager>();
        }

        public override object cloneSelf()
        {
            // The cast expects base.cloneSelf to return an rskPFProfile; with any other type
            // clone_obj would be null.
            var clone_obj = base.cloneSelf() as rskPFProfile;
            // Notification stays off while the setters below run and is restored before the clone
            // is returned.
            clone_obj.IsChangeNotificationEnabled = false;

            // This method copies the name, the count and the four range values through the
            // setters.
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
        /// The value is a 32-bit ARGB integer such as ToArgb returns; the setter stores it and then
        /// reports it as "PFColor".
        /// </summary>
        public int PFColor
        {
            get
            {
                return _PFColor;
            }
            set
            {
                _PFColor = value;
                setPropertyValue("PFColor", value);
            }
        }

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
        #endregion




        #region Private Members
        /// <summary>
        /// The default is built from an opaque colour with the components given in the call and
        /// packed into one int through ToArgb.
        /// </summary>
        private int _PFColor = Color.FromArgb(0xFF, 0x66, 0x66, 0xFF).ToArgb();

        /// <summary>
        /// These fields are protected, while the colour field is private.
        /// </summary>
        protected int _peopleCount;
        protected double _minTime;
        protected double _maxTime;
        protected double _minDistance;
        protected double _maxDistance;
        #endregion

    }
}
