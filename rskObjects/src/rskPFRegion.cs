/*
 * Holds extra data for a room: a read-only evacuation time, a hidden axis-aligned bounding box,
 * floor identification, and a list of chart series ids that are hidden. It derives directly from
 * CObject, so it defines PFName and DataSourceId itself, and both read and write the same Name
 * property. The bounds and the evacuation time start as NaN until they are set. The series helpers
 * change the hidden list in place without setPropertyValue. Five named properties are excluded
 * from serialization through a name check, and cloneSelf copies only the name and the floor
 * fields.
 */
using System;
using telrara.Objects;
using telrara.Buses;
using System.Collections.Generic;
using telrara.Data;

namespace rsk.Objects
{ /// <summary>
  /// Дополнительная информация о помещении
  /// </summary>
    public class rskPFRegion : CObject, IPFRegion
    {

        #region CTOR

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public rskPFRegion()
        {
        }
        #endregion


        #region API


        /// <summary>
        /// Инициализация объекта
        /// </summary>
        public override void initialize()
        {
            // The base runs first so that the inherited Name property exists before the lookup
            // further down.
            base.initialize();

            // Время эвакуации

            CConvertibleUnitOfMeasurementProperty pEvacuationTime = new CConvertibleUnitOfMeasurementProperty("EvacuationTime", this, "_evacuationTime");
            pEvacuationTime.DisplayName = "EvacuationTime";
            pEvacuationTime.Category = "01_Evacuation";
            pEvacuationTime.IsReadOnly = true;
            // For example, 12.345 shows as 12.35 and 12 shows as 12, with no trailing zeros.
            pEvacuationTime.Format = "{0:0.##}";
            // The unit label is fetched from the localizer once, when the object is initialised.
            pEvacuationTime.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(pEvacuationTime);

            IProperty p = getProperty("Name");

            if (p != null)
            {
                p.WidthEditField = -1;
            }

            //--- Инициализация скрытия расчетов ветвей на графике
            {
                // The hidden series ids are kept as a hidden string list property, so they go
                // through the same property mechanism as the other fields.
                CListProperty<string> charts_prop = new CListProperty<string>("HiddenSeries", this, "_HiddenSeries");
                charts_prop.IsVisible = false;
                addProperty(charts_prop);
            }

            // These six hidden values form the room's bounding box; they stay NaN until code sets
            // them.
            CDoubleProperty min_x = new CDoubleProperty("MinX", this, "_MinX");
            min_x.IsVisible = false;
            addProperty(min_x);

            CDoubleProperty min_y = new CDoubleProperty("MinY", this, "_MinY");
            min_y.IsVisible = false;
            addProperty(min_y);

            CDoubleProperty min_z = new CDoubleProperty("MinZ", this, "_MinZ");
            min_z.IsVisible = false;
            addProperty(min_z);

            CDoubleProperty max_x = new CDoubleProperty("MaxX", this, "_MaxX");
            max_x.IsVisible = false;
            addProperty(max_x);

            CDoubleProperty max_y = new CDoubleProperty("MaxY", this, "_MaxY");
            max_y.IsVisible = false;
            addProperty(max_y);

            CDoubleProperty max_z = new CDoubleProperty("MaxZ", this, "_MaxZ");
            max_z.IsVisible = false;
            addProperty(max_z);

            // The floor index and floor name are hidden and read-only and are set only from code.
            CIntProperty pFloorIndex = new CIntProperty("FloorIndex", this, "_floorIndex");
            pFloorIndex.DisplayName = "FloorIndex";
            pFloorIndex.Category = "00_Identification";
            pFloorIndex.IsReadOnly = true;
            pFloorIndex.IsVisible = false;
            addProperty(pFloorIndex);

            CStringProperty pFloorName = new CStringProperty("FloorName", this, "_floorName");
            pFloorName.DisplayName = "Floor";
            pFloorName.Category = "00_Identification";
            pFloorName.IsReadOnly = true;
            pFloorName.IsVisible = false;
            pFloorName.WidthEditField = -1;
            addProperty(pFloorName);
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
            return LocalizerBus.getL("PFRegion");
        }

        /// <summary>
        /// Привести к родительскому элементу
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override IObject castToParent(IObject obj)
        {
            return obj == null ? null : obj.getObject<IPFObjectsManager>();
        }


        public override object cloneSelf()
        {
            // The cast relies on base.cloneSelf returning an rskPFRegion.
            var clone_obj = base.cloneSelf() as rskPFRegion;
            clone_obj.IsChangeNotificationEnabled = false;

            // Only the name, floor index and floor name are copied here, while notification is
            // off.
            clone_obj.PFName = _name;
            clone_obj.FloorIndex = _floorIndex;
            clone_obj.FloorName = _floorName;

            clone_obj.IsChangeNotificationEnabled = true;

            // The original keeps the id of the copy it just produced.
            ClonedId = clone_obj.getId();

            return clone_obj;
        }

        /// <summary>
        /// Property names listed here are excluded from serialization by isPropertySerializable.
        /// </summary>
        static string[] _unused_properties =
        {
            "StartEvacuationTime",
            "FirstPeopleTime",
            "LastPeopleTime",
            "MeanFlowRate",
            "TotalPeopleCount",
        };

        /// <summary>
        /// TrueForAll returns true when the name equals none of the entries. For example,
        /// "MeanFlowRate" gives false, "EvacuationTime" gives true, and an empty array gives true.
        /// </summary>
        bool PropertyIsSerializable(string propertyName, string[] properties)
        {
            return Array.TrueForAll(properties, prop_name => propertyName != prop_name);
        }

        public override bool isPropertySerializable(IProperty property)
        {
            // Matching is exact and case-sensitive, so "meanflowrate" would still be serialized.
            return PropertyIsSerializable(property.Name, _unused_properties);
        }


        #endregion

        #region PROPERTIES

        /// <summary>
        /// PFName and DataSourceId both read _name and both write the "Name" property, so setting
        /// either one changes the other.
        /// </summary>
        public string PFName
        {
            get
            {
                return _name;
            }
            set
            {
                setPropertyValue("Name", value);
            }
        }

        public string DataSourceId
        {
            get
            {
                return _name;
            }
            set
            {
                setPropertyValue("Name", value);
            }
        }

        /// <summary>
        /// Removing an id that is not in the list does nothing.
        /// </summary>
        public void SetVisibleSeries(string id)
        {
            if (_HiddenSeries.Contains(id))
                _HiddenSeries.Remove(id);
        }

        /// <summary>
        /// The Contains check keeps each id in the list at most once, however often it is hidden.
        /// </summary>
        public void SetInvisibleSeries(string id)
        {
            if (!_HiddenSeries.Contains(id))
                _HiddenSeries.Add(id);
        }

        /// <summary>
        /// Ids that were never hidden count as visible, so new series show by default.
        /// </summary>
        public bool IsVisibleSeries(string id)
        {
            return !_HiddenSeries.Contains(id);
        }

        public double EvacuationTime
        {
            get
            {
                return _evacuationTime;
            }

            set
            {
                // This setter reports the change first and assigns the field afterwards, the
                // reverse of the order used in the other PF object setters.
                setPropertyValue("EvacuationTime", value);
                _evacuationTime = value;
            }
        }

        public double MinX
        {
            get
            {
                return _MinX;
            }

            set
            {
                // The ref overload stores the value in _MinX and reports "MinX" in one call; the
                // other five bounds work the same way.
                setPropertyValue(ref _MinX, value, "MinX");
            }
        }

        public double MinY
        {
            get
            {
                return _MinY;
            }

            set
            {
                setPropertyValue(ref _MinY, value, "MinY");
            }
        }

        public double MinZ
        {
            get
            {
                return _MinZ;
            }

            set
            {
                setPropertyValue(ref _MinZ, value, "MinZ");
            }
        }

        public double MaxX
        {
            get
            {
                return _MaxX;
            }

            set
            {
                setPropertyValue(ref _MaxX, value, "MaxX");
            }
        }

        public double MaxY
        {
            get
            {
                return _MaxY;
            }

            set
            {
                setPropertyValue(ref _MaxY, value, "MaxY");
            }
        }

        public double MaxZ
        {
            get
            {
                return _MaxZ;
            }

            set
            {
                setPropertyValue(ref _MaxZ, value, "MaxZ");
            }
        }

        public int FloorIndex
        {
            get
            {
                return _floorIndex;
            }

            set
            {
                setPropertyValue(ref _floorIndex, value, "FloorIndex");
            }
        }

        public string FloorName
        {
            get
            {
                return _floorName;
            }

            set
            {
                setPropertyValue(ref _floorName, value, "FloorName");
            }
        }

 
        #endregion

        #region Private Members


        protected List<string> _HiddenSeries = new List<string>();
        /// <summary>
        /// NaN marks an evacuation time that has not been computed yet.
        /// </summary>
        protected double _evacuationTime = double.NaN;


        /// <summary>
        /// Every bound starts as NaN, so a region whose box was never set has no usable extents.
        /// </summary>
        protected double _MinX = double.NaN;
        protected double _MinY = double.NaN;
        protected double _MinZ = double.NaN;

        protected double _MaxX = double.NaN;
        protected double _MaxY = double.NaN;
        protected double _MaxZ = double.NaN;

        /// <summary>
        /// The floor index defaults to 0 and the floor name to null until cloneSelf or code assigns
        /// them.
        /// </summary>
        protected int _floorIndex ;
        protected string _floorName;
        #endregion

    }
}
