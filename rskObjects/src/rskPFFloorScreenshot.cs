/*
 * Holds the camera and cut-box settings for one screenshot of a floor, shows them as editable
 * properties, and offers three ways to choose how many frames are exported. initialize registers
 * the properties and wires two user-change handlers. It then calls both handlers once so the
 * property view starts consistent, and afterLoad calls them again after stored values are
 * restored. While IsAuto is set, the center getters work out their values from the cut box rather
 * than the stored fields, and CenterX and CenterY are locked. The export mode is a localized
 * string that the three isUse methods compare against localized texts.
 */
using telrara.Info;
using System;
using System.Collections.Generic;

using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskPFFloorScreenshot : CObject, IPFFloorScreenshot
    {
        /// <summary>
        /// Holds the localized display text of the chosen export mode, not a key; isUsePeriod,
        /// isUseUser and isUseGivenTime compare it against freshly localized texts, so it must be
        /// non-null whenever they run.
        /// </summary>
        protected string _defineCountMethod;

        private double _CenterX = double.NaN;
        public double CenterX
        {
            get
            {
                // With IsAuto on, the center is the cut box midpoint: CutBoxMinX 2 and CutBoxMaxX
                // 10 give 6, and while either bound is still its NaN default the result is NaN.
                // The else pairs with the inner if, so the stored value is returned only when
                // IsAuto exists and is off.
                CBoolProperty ip = getProperty("IsAuto") as CBoolProperty;
                if (ip != null)
                    if (ip.getValue())
                        return (_CutBoxMinX + _CutBoxMaxX) / 2;
                    else
                        return _CenterX;
                // Reached only when no IsAuto property is registered, for example before
                // initialize has run.
                return 0;
            }

            set
            {
                setPropertyValue(ref _CenterX, value, "CenterX");
            }
        }
        private double _CenterY = double.NaN;
        public double CenterY
        {
            get
            {
                // Same rule as CenterX, using the Y bounds of the cut box.
                CBoolProperty ip = getProperty("IsAuto") as CBoolProperty;
                if (ip != null)
                    if (ip.getValue())
                        return (_CutBoxMinY + _CutBoxMaxY) / 2;
                    else
                        return _CenterY;
                return 0;
            }

            set
            {
                setPropertyValue(ref _CenterY, value, "CenterY");
            }
        }
        /// <summary>
        /// The default 60 lies inside the 10 to 170 range that initialize sets on the Fov property.
        /// </summary>
        private double _Fov = 60;
        public double Fov
        {
            get
            {
                return _Fov;
            }

            set
            {
                setPropertyValue(ref _Fov, value, "Fov");
            }
        }
        /// <summary>
        /// All six cut box bounds start as NaN, meaning unset, so the auto center stays NaN until
        /// both bounds on an axis are assigned.
        /// </summary>
        private double _CutBoxMinX = double.NaN;
        public double CutBoxMinX
        {
            get
            {
                return _CutBoxMinX;
            }

            set
            {
                setPropertyValue(ref _CutBoxMinX, value, "CutBoxMinX");
            }
        }
        private double _CutBoxMaxX = double.NaN;
        public double CutBoxMaxX
        {
            get
            {
                return _CutBoxMaxX;
            }

            set
            {
                setPropertyValue(ref _CutBoxMaxX, value, "CutBoxMaxX");
            }
        }
        private double _CutBoxMinY = double.NaN;
        public double CutBoxMinY
        {
            get
            {
                return _CutBoxMinY;
            }

            set
            {
                setPropertyValue(ref _CutBoxMinY, value, "CutBoxMinY");
            }
        }
        private double _CutBoxMaxY = double.NaN;
        public double CutBoxMaxY
        {
            get
            {
                return _CutBoxMaxY;
            }

            set
            {
                setPropertyValue(ref _CutBoxMaxY, value, "CutBoxMaxY");
            }
        }
        private double _CutBoxMinZ = double.NaN;
        public double CutBoxMinZ
        {
            get
            {
                return _CutBoxMinZ;
            }

            set
            {
                setPropertyValue(ref _CutBoxMinZ, value, "CutBoxMinZ");
            }
        }
        private double _CutBoxMaxZ = double.NaN;
        public double CutBoxMaxZ
        {
            get
            {
                return _CutBoxMaxZ;
            }

            set
            {
                setPropertyValue(ref _CutBoxMaxZ, value, "CutBoxMaxZ");
            }
        }
        private double _MaxTime = double.NaN;
        public double MaxTime
        {
            get
            {
                return _MaxTime;
            }

            set
            {
                setPropertyValue(ref _MaxTime, value, "MaxTime");
            }
        }
        /// <summary>
        /// Stays -1 until assigned; cloneSelf copies it explicitly because Order is not in
        /// _simple_properties.
        /// </summary>
        private int _order = -1;
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                setPropertyValue(ref _order, value, "Order");
            }
        }

        /// <summary>
        /// initialize overwrites this initializer with the configured default.
        /// </summary>
        private int _timeStepCount = 10;
        public int TimeStepCount
        {
            get
            {
                return _timeStepCount;
            }

            set
            {
                setPropertyValue(ref _timeStepCount, value, "TimeStepCount");
            }
        }

        private double _exportPeriod = 30;
        public double ExportPeriod
        {
            get
            {
                return _exportPeriod;
            }

            set
            {
                setPropertyValue(ref _exportPeriod, value, "ExportPeriod");
            }
        }

        private List<double> _AtGivenTime = new List<double>();
        public List<double> AtGivenTime
        {
            get
            {
                return _AtGivenTime;
            }

            set
            {
                setPropertyValue(ref _AtGivenTime, value, "AtGivenTime");
            }
        }

        /// <summary>
        /// Creates the property by reflection, passing the name, this object and the name with a
        /// leading underscore, which matches the naming of fields such as _CutBoxMinX. T needs a
        /// constructor taking those three arguments, or Activator throws. The display name is the
        /// internal name.
        /// </summary>
        private T CreatePropertySimple<T>(string name, string category, bool isvisible) where T : IProperty
        {
            T prop = (T)Activator.CreateInstance(typeof(T), new object[] { name, this, "_" + name });
            prop.Category = category;
            prop.DisplayName = name;
            prop.IsVisible = isvisible;
            addProperty(prop);
            return prop;
        }

        /// <summary>
        /// The public entry points differ only in visibility: hidden here, visible in
        /// CreatePropertySimpleVisible.
        /// </summary>
        public T CreatePropertySimple<T>(string name, string category) where T : IProperty
        {
            return CreatePropertySimple<T>(name, category, false);
        }

        public T CreatePropertySimpleVisible<T>(string name, string category) where T : IProperty
        {
            return CreatePropertySimple<T>(name, category, true);
        }

        /// <summary>
        /// Hidden double properties; cloneSelf copies exactly these seven onto the clone.
        /// </summary>
        private readonly string[] _simple_properties = new string[]{
                    "CutBoxMinX",
                    "CutBoxMaxX",
                    "CutBoxMinY",
                    "CutBoxMaxY",
                    "CutBoxMinZ",
                    "CutBoxMaxZ",
                    "MaxTime"
                };

        /// <summary>
        /// Shown in the property view; CenterX and CenterY are made read-only later while IsAuto is
        /// on.
        /// </summary>
        private readonly string[] _simple_properties_visible = new string[]{
                    "CenterX",
                    "CenterY",
                    "Fov"
                };

        public override void initialize()
        {
            base.initialize();

            foreach (string s in _simple_properties)
                CreatePropertySimple<CDoubleProperty>(s, "Screenshot");

            // IsAuto is backed by _is_auto, which defaults to true, and its user-change handler is
            // onAutoClick.
            CBoolProperty bp = new CBoolProperty("IsAuto", this, "_is_auto");
            bp.Category = "Screenshot";
            bp.DisplayName = "AutoMaxVisibilityDistance";
            bp.setOnChangedByUser(onAutoClick);
            addProperty(bp);

            foreach (string s in _simple_properties_visible)
                CreatePropertySimpleVisible<CDoubleProperty>(s, "Screenshot");

            // Fov was created by the loop above; if it were not, getProperty would return null
            // here and setting the range would fail.
            CDoubleProperty dp = getProperty("Fov") as CDoubleProperty;
            dp.MinValue = 10;
            dp.MaxValue = 170;
            CIntProperty ip_order = new CIntProperty("Order", this, "_order");
            ip_order.Category = "Order";
            ip_order.DisplayName = "Order";
            ip_order.IsVisible = false;
            addProperty(ip_order);

            #region Window Export

            // The mode starts as the user-defined frame count. The list items are the same three
            // localized texts the isUse methods test, so any item chosen from this list matches
            // one of them.
            _defineCountMethod = LocalizerBus.getL("FrameCountUserDefined");
            CStringListProperty prop;
            prop = new CStringListProperty("DefineCountMethod", this, "_defineCountMethod");
            prop.DisplayName = "DefineCountMethod";
            prop.Category = "03_Export";
            prop.WidthEditField = 100;
            List<string> list = new List<string>();
            list.Add(LocalizerBus.getL("FrameCountUserDefined"));
            list.Add(LocalizerBus.getL("FrameCountPeriodDefined"));
            list.Add(LocalizerBus.getL("AtGivenTime"));
            prop.Items = list;
            prop.setOnChangedByUser(onDefineCountMethodChanged);
            addProperty(prop); 
            
            // Replaces the field initializer of 10 with the value read from ConfigBus.
            _timeStepCount = ConfigBus.getParameter("DefaultPathfinderTimeStepCount", 2);
            CIntProperty prop1 = new CIntProperty("TimeStepCount", this, "_timeStepCount");
            prop1.DisplayName = "Count";
            prop1.Category = "03_Export";
            addProperty(prop1);

            CConvertibleUnitOfMeasurementProperty prop12 = new CConvertibleUnitOfMeasurementProperty("ExportPeriod", this, "_exportPeriod");
            prop12.DisplayName = "Period";
            prop12.Category = "03_Export";
            prop12.Format = "{0:0.##}";
            prop12.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(prop12);

            CConvertibleUnitOfMeasurementListProperty prop13 = new CConvertibleUnitOfMeasurementListProperty("AtGivenTime", this, "_AtGivenTime");
            prop13.DisplayName = "AtGivenTime";
            prop13.Category = "03_Export";
            prop13.Format = "{0:0.##}";
            prop13.IsReadOnly = true;
            prop13.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(prop13);

            // Both handlers run here, after every property they touch exists, to set the initial
            // visibility and read-only state.
            onDefineCountMethodChanged(null);
            onAutoClick(getProperty("IsAuto"));
            #endregion
        }

        private bool _is_auto = true;
        /// <summary>
        /// Locks CenterX and CenterY when the given IsAuto property is true and unlocks them when
        /// it is false, then asks the view to refresh. The argument must be the IsAuto
        /// CBoolProperty, since anything else makes ip null.
        /// </summary>
        private void onAutoClick(object obj)
        {
            CBoolProperty ip = obj as CBoolProperty;
            foreach (string s in new string[]{
                "CenterX",
                "CenterY"
            })
                getProperty(s).IsReadOnly = ip.getValue();
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);

        }

        /// <summary>
        /// Re-applies both handlers after loading, because the stored mode and IsAuto can differ
        /// from the values set in initialize.
        /// </summary>
        public override void afterLoad()
        {
            base.afterLoad();
            onDefineCountMethodChanged(null);
            onAutoClick(getProperty("IsAuto"));
        }

        /// <summary>
        /// Shows the one export field that belongs to the current mode and hides the other two. If
        /// the mode text matches none of the three, visibility stays as it was, but the view
        /// refresh is still sent.
        /// </summary>
        private void onDefineCountMethodChanged(object args)
        {
            if (isUsePeriod())
            {
                setPropertyVisible("ExportPeriod", true);
                setPropertyVisible("TimeStepCount", false);
                setPropertyVisible("AtGivenTime", false);
            }
            else if (isUseUser())
            {
                setPropertyVisible("TimeStepCount", true);
                setPropertyVisible("ExportPeriod", false);
                setPropertyVisible("AtGivenTime", false);
            }
            else if (isUseGivenTime())
            {
                setPropertyVisible("AtGivenTime", true);
                setPropertyVisible("TimeStepCount", false);
                setPropertyVisible("ExportPeriod", false);
            }
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        /// <summary>
        /// Compares with ordinal string Equals against LocalizerBus output at call time, so a
        /// stored mode matches only while getL returns the same text.
        /// </summary>
        public bool isUsePeriod()
        {
            return _defineCountMethod.Equals(LocalizerBus.getL("FrameCountPeriodDefined"));
        }

        public bool isUseUser()
        {
            return _defineCountMethod.Equals(LocalizerBus.getL("FrameCountUserDefined"));
        }

        public bool isUseGivenTime()
        {
            return _defineCountMethod.Equals(LocalizerBus.getL("AtGivenTime"));
        }

        /// <summary>
        /// Copies the name, Order and the seven cut box and MaxTime values onto the clone through
        /// its setters; this method copies no centers, Fov, IsAuto or export settings.
        /// </summary>
        public override object cloneSelf()
        {
            IPFFloorScreenshot obj = base.cloneSelf() as IPFFloorScreenshot;
            obj.setName(getName());
            obj.Order = _order;
            foreach (string s in _simple_properties)
                obj.setPropertyValue(s, getProperty(s).getValueAsObject());
            return obj;
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Floor");
        }
    }
}
