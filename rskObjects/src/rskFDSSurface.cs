/*
 * Holds the settings for one calculated result surface and exposes them both as editable
 * properties and through the IFDSSurface interface. initialize registers each setting as a
 * property bound to a backing field, then runs the three change handlers so that visibility and
 * read-only flags match the current values. afterLoad runs the same handlers and fills in the
 * parameter threshold if it was never set. The threshold comes from getCriticalValues, which asks
 * the MessageBus for a value and classes it as a lower or upper bound by the quantity name. Render
 * folder names are built from the scenario, quantity, axis and position, and
 * replaceClonePrototypeLinks uses them to copy PNG images from a prototype's folder to this
 * object's folder.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using telrara.Info;

namespace rsk.Objects
{
    /// <summary>
    /// Представляет весь обсчитанный участок координатной плоскости, отличный от нуля.
    /// </summary>
    public class rskFDSSurface : CObject, IFDSSurface
    {
        /// <summary>
        /// Set through the SF_FileName property, which is hidden and read-only in the editor but
        /// still calls onQuantityChanged when it changes.
        /// </summary>
        private string _SF_FileName = string.Empty;

        /// <summary>
        /// Backs the hidden SMV_Short_Quantity property; it is changed only through the interface
        /// setter.
        /// </summary>
        private string _SMV_Short_Quantity = string.Empty;

        /// <summary>
        /// Backs the hidden SMV_Unit property; it is changed only through the interface setter.
        /// </summary>
        private string _SMV_Unit = string.Empty;

        /// <summary>
        /// Backs a hidden, read-only property, so it is assigned only through the SPEC_ID setter.
        /// </summary>
        private string _SPEC_ID = string.Empty;

        /// <summary>
        /// Time points in seconds used when the frame-count method is AtGivenTime. The editor shows
        /// them read-only, so they are filled only through the AtGivenTime setter.
        /// </summary>
        private List<double> _AtGivenTime = new List<double>();

        /// <summary>
        /// Read and written only through IsShowColorBar; no editor property is registered for it.
        /// </summary>
        protected bool _isShowColorBar = true;
        /// <summary>
        /// NaN means no threshold has been set yet. UpdateMaxParameterValueIsNaN checks for NaN
        /// before it queries a value.
        /// </summary>
        private double _MaxParameterValue = double.NaN;
        /// <summary>
        /// The editor limits this to 0..20 and lets it be edited only while autoscale is off.
        /// </summary>
        private int _IsolineThickness = 5;
        /// <summary>
        /// Stays -1 until a value is assigned through SLCFIndex; its property is hidden.
        /// </summary>
        private int _SLCFIndex = -1;

        /// <summary>
        /// Текущая координата/положение изолинии.
        /// </summary>
        protected double _axisPosition;

        /// <summary>
        /// Расчет в центре ячейки?
        /// </summary>
        protected bool _isCellCentered;

        /// <summary>
        /// Имя выбранной координаты.
        /// </summary>
        protected string _axisName = string.Empty;

        /// <summary>
        /// Выбранная для отображения величина.
        /// </summary>
        protected string _quantity = string.Empty;

        /// <summary>
        /// Инверсия координаты.
        /// </summary>
        protected bool _isInvertAxis;

        /// <summary>
        /// Автоматическое масштабирование оси.
        /// </summary>
        protected bool _isAutoScale = true;

        /// <summary>
        /// Минимальное значение.
        /// </summary>
        protected double _axisMinValue;

        /// <summary>
        /// Максимальное значение.
        /// </summary>
        protected double _axisMaxValue = 100;
            
        /// <summary>
        /// Кол-во точек импорта.
        /// </summary>
        protected int _timeStepCount = 10;

        /// <summary>
        /// Период экспорта импорта в секундах.
        /// </summary>
        protected double _exportPeriod = 30;

        /// <summary>
        /// Cпособ задания количества кадров.
        /// </summary>
        protected string _defineCountMethod;

        /// <summary>
        /// Окно обрезается по границе сбоку.
        /// </summary>
        protected bool _isClip = true;

        /// <summary>
        /// Угол поворота относительно оси X.
        /// </summary>
        protected double _angleOX;

        /// <summary>
        /// Угол поворота относительно оси Z.
        /// </summary>
        protected double _angleOZ;

        /// <summary>
        /// Отображается ли линейка.
        /// </summary>
        protected bool _isShowRulers;

        /// <summary>
        /// Отображаются ли датчики.
        /// </summary>
        protected bool _isShowSensors;

        /// <summary>
        /// Величина сдвига камеры настроек экспорта по оси OX, м.
        /// </summary>
        protected double _cameraShiftX;

        /// <summary>
        /// Величина сдвига камеры настроек экспорта по оси OY, м.
        /// </summary>
        protected double _cameraShiftY;

        /// <summary>
        /// Величина сдвига камеры настроек экспорта по оси OZ, м.
        /// </summary>
        protected double _cameraShiftZ;

        /// <summary>
        /// Минимальное значение для автомасштабирования.
        /// </summary>
        protected double _axisMinAutoscaleValue = double.NaN;

        /// <summary>
        /// Максимальное значение для автомасштабирования.
        /// </summary>
        protected double _axisMaxAutoscaleValue = double.NaN;

        /// <summary>
        /// Коллекция обозначений.
        /// </summary>
        private List<IFDSSurfaceLabel> _labels = new List<IFDSSurfaceLabel>();

        /// <summary>
        /// Each property is bound to its backing field by the field name passed as a string, so
        /// renaming a field also requires changing that string here.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // Replaces the field initializer of 10 with the configured value, with 2 passed as the
            // fallback.
            _timeStepCount = ConfigBus.getParameter<int>("DefaultTimeStepCount", 2);

            IProperty prop = this.getProperty("Name");
            if (prop != null)
            {
                prop.WidthEditField = 150;
            }

            CStringProperty porp = new CStringProperty("SF_FileName", this, "_SF_FileName");
            porp.DisplayName = "SF_FileName";
            porp.Category = "00_Identification";
            porp.IsReadOnly = true;
            porp.IsVisible = false;
            porp.WidthEditField = 155;
            // Both this hidden property and Quantity call onQuantityChanged when they change.
            porp.setOnChange(onQuantityChanged);
            addProperty(porp);

            // Read-only in the editor, so the quantity is changed only through the Quantity
            // setter.
            CStringProperty quantity = new CStringProperty("Quantity", this, "_quantity");
            quantity.DisplayName = "Quantity";
            quantity.Category = "00_Identification";
            quantity.IsReadOnly = true;
            quantity.WidthEditField = 155;
            quantity.setOnChange(onQuantityChanged);
            addProperty(quantity);

            CStringProperty prop1 = new CStringProperty("SMV_Short_Quantity", this, "_SMV_Short_Quantity");
            prop1.DisplayName = "SMV_Short_Quantity";
            prop1.Category = "00_Identification";
            prop1.IsVisible = false;
            addProperty(prop1);

            CStringProperty prop2 = new CStringProperty("SMV_Unit", this, "_SMV_Unit");
            prop2.DisplayName = "SMV_Unit";
            prop2.Category = "00_Identification";
            prop2.IsVisible = false;
            addProperty(prop2);

            CStringProperty prop3 = new CStringProperty("SPEC_ID", this, "_SPEC_ID");
            prop3.DisplayName = "SPEC_ID";
            prop3.Category = "00_Identification";
            prop3.IsReadOnly = true;
            prop3.IsVisible = false;
            addProperty(prop3);

            CBoolProperty isCellCentered = new CBoolProperty("IsCellCentered", this, "_isCellCentered");
            isCellCentered.DisplayName = "IsCellCentered";
            isCellCentered.Category = "01_Quantity";
            isCellCentered.IsVisible = false;
            addProperty(isCellCentered);

            CStringProperty axisName = new CStringProperty("AxisName", this, "_axisName");
            axisName.DisplayName = "AxisName";
            axisName.Category = "02_Axis";
            axisName.IsReadOnly = true;
            axisName.WidthEditField = 155;
            axisName.IsVisible = false;
            addProperty(axisName);

            // Hidden position of the surface along the selected axis; SurfacePosition reads and
            // writes it, and it becomes part of the render folder name.
            CDoubleProperty prop7 = new CDoubleProperty("AxisPosition", this, "_axisPosition");
            prop7.DisplayName = "Position";
            prop7.Category = "02_Axis";
            prop7.IsVisible = false;
            addProperty(prop7);

            // The stored value is the localized text itself, not an index, and it starts equal to
            // the first list item. isUsePeriod, isUseUser and isUseGivenTime compare against the
            // same localized strings.
            _defineCountMethod = LocalizerBus.getL("FrameCountUserDefined");
            CStringListProperty defineCountMethod = new CStringListProperty("DefineCountMethod", this, "_defineCountMethod");
            defineCountMethod.DisplayName = "DefineCountMethod";
            defineCountMethod.Category = "03_Export";
            defineCountMethod.WidthEditField = 135;
            List<string> items3 = new List<string>();
            items3.Add(LocalizerBus.getL("FrameCountUserDefined"));
            items3.Add(LocalizerBus.getL("FrameCountPeriodDefined"));
            items3.Add(LocalizerBus.getL("AtGivenTime"));
            defineCountMethod.Items = items3;
            // onDefineCountMethodChanged decides which of TimeStepCount, ExportPeriod and
            // AtGivenTime is visible.
            defineCountMethod.setOnChangedByUser(onDefineCountMethodChanged);
            addProperty(defineCountMethod);

            CIntProperty prop8 = new CIntProperty("TimeStepCount", this, "_timeStepCount");
            prop8.DisplayName = "Count";
            prop8.Category = "03_Export";
            addProperty(prop8);

            CConvertibleUnitOfMeasurementProperty prop9 = new CConvertibleUnitOfMeasurementProperty("ExportPeriod", this, "_exportPeriod");
            prop9.DisplayName = "Period";
            prop9.Category = "03_Export";
            prop9.Format = "{0:0.##}";
            prop9.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            // The period is entered and displayed in seconds with up to two decimals.
            addProperty(prop9);

            var prop10 = new CConvertibleUnitOfMeasurementListProperty("AtGivenTime", this, "_AtGivenTime")
            {
                DisplayName = "AtGivenTime",
                Category = "03_Export",
                Format = "{0:0.##}",
                IsReadOnly = true,
                MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds"),
            };
            addProperty(prop10);

            // prop7 is reused for a new property object; the AxisPosition property it held before
            // has already been added.
            prop7 = new CDoubleProperty("AngleOX", this, "_angleOX");
            prop7.DisplayName = "AngleOX";
            prop7.Category = "03_Export";
            addProperty(prop7);

            prop7 = new CDoubleProperty("AngleOZ", this, "_angleOZ");
            prop7.DisplayName = "AngleOZ";
            prop7.Category = "03_Export";
            addProperty(prop7);

            CBoolProperty isInvertAxis = new CBoolProperty("IsInvertAxis", this, "_isInvertAxis");
            isInvertAxis.DisplayName = "InvertAxis";
            isInvertAxis.Category = "04_Camera";
            addProperty(isInvertAxis);

            CBoolProperty prop4 = new CBoolProperty("IsAutoScale", this, "_isAutoScale");
            prop4.DisplayName = "AutoScale";
            prop4.Category = "04_Camera";
            // onIsAutoScaleChanged makes the manual range, the threshold and the isoline thickness
            // read-only while autoscale is on.
            prop4.setOnChangedByUser(onIsAutoScaleChanged);
            addProperty(prop4);

            CDoubleProperty prop5 = new CDoubleProperty("AxisMinValue", this, "_axisMinValue");
            prop5.DisplayName = "MinValue";
            prop5.Category = "04_Camera";
            addProperty(prop5);

            prop5 = new CDoubleProperty("AxisMaxValue", this, "_axisMaxValue");
            prop5.DisplayName = "MaxValue";
            prop5.Category = "04_Camera";
            addProperty(prop5);

            prop8 = new CIntProperty("IsolineThickness", this, "_IsolineThickness");
            prop8.DisplayName = "Толщина изолинии";
            prop8.Category = "04_Camera";
            prop8.IsVisible = true;
            prop8.MinValue = 0;
            prop8.MaxValue = 20;
            addProperty(prop8);

            // Editable, but turned read-only by onIsAutoScaleChanged while autoscale is on. It
            // shows up to six decimals because thresholds can be small fractions.
            var maxValueProp = new CDoubleProperty("MaxParameterValue", this, "_MaxParameterValue");
            maxValueProp.DisplayName = "MaxParameterValue";
            maxValueProp.Category = "04_Camera";
            maxValueProp.IsReadOnly = false;
            maxValueProp.Format = "{0:0.######}";
            addProperty(maxValueProp);

            prop5 = new CDoubleProperty("CameraShiftX", this, "_cameraShiftX");
            prop5.DisplayName = "CameraShiftX";
            prop5.Category = "04_Camera";
            prop5.IsVisible = false;
            addProperty(prop5);

            prop5 = new CDoubleProperty("CameraShiftY", this, "_cameraShiftY");
            // Of the three camera shifts, only Y is visible. It is edited with a slider between -1
            // and 1, while X and Z stay hidden.
            prop5.DisplayName = "CameraShiftY";
            prop5.Category = "04_Camera";
            prop5.MinValue = -1;
            prop5.MaxValue = 1;
            prop5.EditorType = "telraraBaseClasses, telrara.Controls.SliderPropertyEditorWithText";
            addProperty(prop5);

            prop5 = new CDoubleProperty("CameraShiftZ", this, "_cameraShiftZ");
            prop5.DisplayName = "CameraShiftZ";
            prop5.Category = "04_Camera";
            prop5.IsVisible = false;
            addProperty(prop5);

            CBoolProperty isShowRulers = new CBoolProperty("IsShowRulers", this, "_isShowRulers");
            isShowRulers.DisplayName = "Ruler";
            isShowRulers.Category = "05_Additional";
            addProperty(isShowRulers);

            CBoolProperty isShowSensors = new CBoolProperty("IsShowSensors", this, "_isShowSensors");
            isShowSensors.DisplayName = "Sensors";
            isShowSensors.Category = "05_Additional";
            addProperty(isShowSensors);

            CBoolProperty isClip = new CBoolProperty("IsClip", this, "_isClip");
            isClip.DisplayName = "Clip";
            isClip.Category = "05_Additional";
            addProperty(isClip);

            CIntProperty slcfIndex = new CIntProperty("SLCFIndex", this, "_SLCFIndex");
            slcfIndex.DisplayName = "SLCFIndex";
            slcfIndex.Category = "02_Axis";
            slcfIndex.IsVisible = false;
            addProperty(slcfIndex);

            // These calls run after every property exists, because the handlers look properties up
            // by name to change their visibility and read-only state. afterLoad repeats the same
            // three calls.
            onDefineCountMethodChanged(null);
            onIsAutoScaleChanged(null);
            onQuantityChanged(null);
        }

        /// <summary>
        /// Returns the quantity, so an object with no quantity set is shown as an empty string.
        /// </summary>
        public override string ToString()
        {
            return Quantity;
        }

        /// <summary>
        /// Узнать предельные значения величины, если таковые есть.
        /// </summary>
        public static void getCriticalValues(string quantity, out double minCriticalValue, out double maxCriticalValue)
        {
            // Both outputs start as NaN and only one is set below, so a caller can tell a lower
            // bound from an upper bound by which value is not NaN.
            minCriticalValue = double.NaN;
            maxCriticalValue = double.NaN;

            // "soot visibility" in any letter case is queried under the name VISIBILITY; every
            // other quantity is sent unchanged.
            if (quantity.Equals("soot visibility", StringComparison.InvariantCultureIgnoreCase))
            {
                quantity = "VISIBILITY";
            }

            // The specID parameter is always sent empty.
            string specID = string.Empty;
            CQuery query = new CQuery(4110);
            query.setParameter("Quantity", quantity);
            query.setParameter("specID", specID);
            // The threshold is read from the query's Value parameter after sendQuery returns.
            MessageBus.sendQuery(query);

            // The check uses the possibly renamed quantity. A name containing "visibility" or
            // "oxygen" in any case gives a lower limit; any other name gives an upper limit. For
            // example, "OXYGEN VOLUME FRACTION" fills minCriticalValue, and "TEMPERATURE" fills
            // maxCriticalValue.
            if (Array.FindIndex(new string[] { "visibility", "oxygen" }, s => quantity.IndexOf(s, StringComparison.InvariantCultureIgnoreCase) != -1) != -1)
            {
                minCriticalValue = query.getParameter<double>("Value");
            }
            else
            {
                maxCriticalValue = query.getParameter<double>("Value");
            }
        }

        /// <summary>
        /// Re-runs the handlers so the editor state matches the loaded values. It then queries the
        /// threshold only if the loaded value is NaN, so a stored value is kept.
        /// </summary>
        public override void afterLoad()
        {
            base.afterLoad();
            onDefineCountMethodChanged(null);
            onIsAutoScaleChanged(null);
            onQuantityChanged(null);

            UpdateMaxParameterValueIsNaN();
        }

        public void UpdateMaxParameterValueIsNaN()
        {
            if (double.IsNaN(_MaxParameterValue))
            {
                UpdateMaxParameterValue();
            }
        }

        /// <summary>
        /// Overwrites any current value, unlike UpdateMaxParameterValueIsNaN. If minCriticalValue
        /// is NaN, the quantity was classed as an upper-limit one and maxCriticalValue is used;
        /// otherwise the lower limit is stored. The field is written directly rather than through
        /// the property.
        /// </summary>
        public void UpdateMaxParameterValue()
        {
            double minCriticalValue;
            double maxCriticalValue;
            getCriticalValues(Quantity, out minCriticalValue, out maxCriticalValue);

            if (double.IsNaN(minCriticalValue))
            {
                _MaxParameterValue = maxCriticalValue;
            }
            else
            {
                _MaxParameterValue = minCriticalValue;
            }
        }

        /// <summary>
        /// With autoscale on, the four manually set display values become read-only; with it off,
        /// they are editable. UPDATE_PROPERTY_VIEW is then sent so the editor redraws.
        /// </summary>
        private void onIsAutoScaleChanged(object args)
        {
            setPropertyReadOnly("AxisMinValue", _isAutoScale);
            setPropertyReadOnly("AxisMaxValue", _isAutoScale);
            setPropertyReadOnly("MaxParameterValue", _isAutoScale);
            setPropertyReadOnly("IsolineThickness", _isAutoScale);
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        /// <summary>
        /// Shows exactly one of ExportPeriod, TimeStepCount and AtGivenTime for the selected
        /// method. If the stored text matches none of the three localized names, visibility stays
        /// as it was, but the view update is still sent.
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
        /// IsIsolineVisible is always true, so this always makes IsolineThickness visible.
        /// </summary>
        private void onQuantityChanged(object args)
        {
            setPropertyVisible("IsolineThickness", IsIsolineVisible);

            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        public bool IsIsolineVisible
        {
            get
            {
                return true;
            }
        }

        #region CObject

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("FDSSurface");
        }

        /// <summary>
        /// A null argument gives null; otherwise the parent is the IFDSSurfaceGroup obtained from
        /// obj.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.getObject<IFDSSurfaceGroup>();
        }

        /// <summary>
        /// Copies values through the interface setters with change notification turned off for the
        /// whole copy, then turns notification back on before returning the clone.
        /// </summary>
        public override object cloneSelf()
        {
            var clone = base.cloneSelf() as IFDSSurface;
            clone.IsChangeNotificationEnabled = false;

            clone.FDSObjectId = FDSObjectId;
            clone.SF_FileName = _SF_FileName;
            clone.Quantity = _quantity;
            clone.TimeStepCount = _timeStepCount;
            clone.AxisMinValue = _axisMinValue;
            clone.AxisMaxValue = _axisMaxValue;
            clone.AxisName = _axisName;
            clone.SurfacePosition = _axisPosition;
            clone.AngleOX = _angleOX;
            clone.AngleOZ = _angleOZ;
            clone.MaxParameterValue = _MaxParameterValue;
            clone.IsolineThickness = _IsolineThickness;
            clone.IsAutoScale = _isAutoScale;
            clone.IsInvertAxis = _isInvertAxis;
            clone.IsShowRulers = _isShowRulers;
            clone.IsShowSensors = _isShowSensors;
            clone.IsClip = _isClip;
            clone.CameraShiftX = _cameraShiftX;
            clone.CameraShiftY = _cameraShiftY;
            clone.CameraShiftZ = _cameraShiftZ;
            clone.IsChangeNotificationEnabled = true;

            return clone;
        }

        /// <summary>
        /// Copies the prototype's rendered PNG images into this object's render folder, so the
        /// clone starts with the same pictures. A missing prototype, scenario, FDS file name,
        /// source folder or source image ends the method without copying anything.
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            IFDSSurface us = ClonePrototypeObject as IFDSSurface;
            if (us == null)
            {
                return;
            }
            IScenario usScenario = us.getObjectCast<IScenario>();
            if (usScenario == null)
            {
                return;
            }
            string usScenarioFile = usScenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(usScenarioFile))
            {
                return;
            }

            // The source folder sits next to the prototype scenario's FDS file. The numeric-ID
            // name is tried first, then the old scenario-name form. For example, C:\calc\a.fds
            // with RenderDirectory 0007_TEMPERATURE_Z_1.50 gives C:\calc\0007_TEMPERATURE_Z_1.50.
            string usFoldName = Path.GetDirectoryName(usScenarioFile) + @"\" + us.RenderDirectory;
            if (!Directory.Exists(usFoldName))
            {
                usFoldName = Path.GetDirectoryName(usScenarioFile) + @"\" + us.RenderDirectoryOldStyle;
            }
            if (!Directory.Exists(usFoldName))
            {
                return;
            }

            IScenario thisScenario = this.getObjectCast<IScenario>();
            if (thisScenario == null)
            {
                return;
            }

            string thisScenarioFile = thisScenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(thisScenarioFile))
            {
                return;
            }

            string[] files = Directory.GetFiles(usFoldName, "*.png");
            if (files.Length == 0)
            {
                return;
            }
            // The target always uses the new-style name under this object's scenario folder,
            // whichever name form the source folder had.
            string thisFoldName = Path.GetDirectoryName(thisScenarioFile) + @"\" + RenderDirectory;
            if (!Directory.Exists(thisFoldName))
            {
                // If creating the folder throws, the exception is caught and the copy loop still
                // runs.
                try
                {
                    Directory.CreateDirectory(thisFoldName);
                }
                catch (Exception)
                {
                }
            }
            foreach (string file in files)
            {
                string thisFile = thisFoldName + @"\" + Path.GetFileName(file);
                try
                {
                    // Overwrites files with the same name. An exception on one file is caught, so
                    // the remaining files are still copied.
                    File.Copy(file, thisFile, true);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion CObject

        #region IFDSSurfaceGroup

        /// <summary>
        /// For example, scenario NumericID 7, quantity TEMPERATURE, axis Z and position 1.5 give
        /// 0007_TEMPERATURE_Z_1.50. The invariant culture always writes the position with a dot and
        /// two decimals. With no scenario found, the name starts with the underscore.
        /// </summary>
        public string getDefaultRenderDirectory()
        {
            string result = "";
            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
            {
                result += scenario.NumericID.ToString("0000");
            }
            result += "_" + _quantity + "_" + _axisName + "_" + _axisPosition.ToString("0.00", CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>
        /// Uses the same pattern, with the scenario name in place of the zero-padded numeric ID.
        /// replaceClonePrototypeLinks falls back to this name when the new-style folder does not
        /// exist.
        /// </summary>
        public string getDefaultRenderDirectoryOldStyle()
        {
            string result = "";
            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
            {
                result += scenario.getName();
            }
            result += "_" + _quantity + "_" + _axisName + "_" + _axisPosition.ToString("0.00", CultureInfo.InvariantCulture);
            return result;
        }

        /// <summary>Получить строку, по которой стоит различать поверхности</summary>
        public string getFileSuffix()
        {
            // Identical to the render directory name, so the suffix changes whenever the quantity,
            // axis, position or scenario ID changes.
            return getDefaultRenderDirectory();
        }

        public bool isUsePeriod()
        {
            // string.Equals compares ordinally, so the stored text must match the current
            // localized string exactly, including case.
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
        /// Null labels are ignored; duplicates are kept.
        /// </summary>
        public void addLabel(IFDSSurfaceLabel label)
        {
            if (label == null)
            {
                return;
            }
            _labels.Add(label);
        }

        /// <summary>
        /// Clears the label list; it is not tied to any registered property.
        /// </summary>
        public void removeAllLabels()
        {
            _labels.Clear();
        }

        public IFDSSurfaceLabel[] getLabels()
        {
            // Returns a new array, so changes to it do not alter the stored list.
            return _labels.ToArray();
        }

        #endregion IFDSSurfaceGroup

        #region IFDSSurface

        /// <summary>
        /// The surface identifier is the object name: the getter reads _name and the setter writes
        /// through the Name property.
        /// </summary>
        public string FDSObjectId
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

        public string SF_FileName
        {
            get
            {
                return _SF_FileName;
            }
            set
            {
                setPropertyValue(ref _SF_FileName, value, "SF_FileName");
            }
        }

        public string Quantity
        {
            get
            {
                return _quantity;
            }
            set
            {
                // Goes only through the Quantity property, which also runs onQuantityChanged.
                setPropertyValue("Quantity", value);
            }
        }

        public string SMV_Short_Quantity
        {
            get
            {
                return _SMV_Short_Quantity;
            }
            set
            {
                setPropertyValue(ref _SMV_Short_Quantity, value, "SMV_Short_Quantity");
            }
        }

        public string SMV_Unit
        {
            get
            {
                return _SMV_Unit;
            }
            set
            {
                setPropertyValue(ref _SMV_Unit, value, "SMV_Unit");
            }
        }

        public string SPEC_ID
        {
            get
            {
                return _SPEC_ID;
            }
            set
            {
                setPropertyValue(ref _SPEC_ID, value, "SPEC_ID");
            }
        }

        public bool IsCellCentered
        {
            get
            {
                return _isCellCentered;
            }
            set
            {
                setPropertyValue("IsCellCentered", value);
            }
        }

        public string AxisName
        {
            get
            {
                return _axisName;
            }
            set
            {
                // The named property is set first, then the backing field is assigned directly;
                // most setters below follow the same order.
                setPropertyValue("AxisName", value);
                _axisName = value;
            }
        }

        public double SurfacePosition
        {
            get
            {
                return _axisPosition;
            }
            set
            {
                setPropertyValue("AxisPosition", value);
                _axisPosition = value;
            }
        }

        public bool IsInvertAxis
        {
            get
            {
                return _isInvertAxis;
            }
            set
            {
                setPropertyValue("IsInvertAxis", value);
                _isInvertAxis = value;
            }
        }

        public bool IsAutoScale
        {
            get
            {
                return _isAutoScale;
            }
            set
            {
                setPropertyValue("IsAutoScale", value);
                _isAutoScale = value;
                // Besides storing the value, re-applies the read-only state through
                // onIsAutoScaleChanged, so programmatic changes also update the editor.
                onIsAutoScaleChanged(null);
            }
        }

        public double AxisMinValue
        {
            get
            {
                return _axisMinValue;
            }
            set
            {
                setPropertyValue("AxisMinValue", value);
                _axisMinValue = value;
            }
        }

        public double AxisMaxValue
        {
            get
            {
                return _axisMaxValue;
            }
            set
            {
                setPropertyValue("AxisMaxValue", value);
                _axisMaxValue = value;
            }
        }

        public int TimeStepCount
        {
            get
            {
                return _timeStepCount;
            }
            set
            {
                setPropertyValue("TimeStepCount", value);
                _timeStepCount = value;
            }
        }

        public double ExportPeriod
        {
            get
            {
                return _exportPeriod;
            }
            set
            {
                setPropertyValue("ExportPeriod", value);
                _exportPeriod = value;
            }
        }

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

        public string RenderDirectory
        {
            get
            {
                // Always derived from the current quantity, axis, position and scenario; any
                // assigned value is discarded.
                return getDefaultRenderDirectory();
            }
            set
            {
            }
        }

        public string RenderDirectoryOldStyle
        {
            get
            {
                // Always derived, like RenderDirectory; assignments are discarded.
                return getDefaultRenderDirectoryOldStyle();
            }
            set
            {
            }
        }

        public double AngleOX
        {
            get
            {
                return _angleOX;
            }
            set
            {
                setPropertyValue("AngleOX", value);
                _angleOX = value;
            }
        }

        public double AngleOZ
        {
            get
            {
                return _angleOZ;
            }
            set
            {
                setPropertyValue("AngleOZ", value);
                _angleOZ = value;
            }
        }

        public bool IsShowRulers
        {
            get
            {
                return _isShowRulers;
            }
            set
            {
                setPropertyValue("IsShowRulers", value);
                _isShowRulers = value;
            }
        }

        public bool IsShowSensors
        {
            get
            {
                return _isShowSensors;
            }
            set
            {
                setPropertyValue("IsShowSensors", value);
                _isShowSensors = value;
            }
        }

        public bool IsClip
        {
            get
            {
                return _isClip;
            }
            set
            {
                setPropertyValue("IsClip", value);
                _isClip = value;
            }
        }

        public bool IsShowTimeBar
        {
            get
            {
                // Always true; the setter ignores its value.
                return true;
            }
            set
            {
            }
        }

        public double CameraShiftX
        {
            get
            {
                return _cameraShiftX;
            }
            set
            {
                setPropertyValue("CameraShiftX", value);
                _cameraShiftX = value;
            }
        }

        public double CameraShiftY
        {
            get
            {
                return _cameraShiftY;
            }
            set
            {
                setPropertyValue("CameraShiftY", value);
                _cameraShiftY = value;
            }
        }

        public double CameraShiftZ
        {
            get
            {
                return _cameraShiftZ;
            }
            set
            {
                setPropertyValue("CameraShiftZ", value);
                _cameraShiftZ = value;
            }
        }

        public bool IsNeedUpdateSMVFile
        {
            get
            {
                // Always false; the setter ignores its value.
                return false;
            }
            set
            {
            }
        }

        public bool IsNeedDeleteOldFiles
        {
            get
            {
                // Always true; the setter ignores its value.
                return true;
            }
            set
            {
            }
        }

        public bool IsAddPositionToImageName
        {
            get
            {
                // Always false; the setter ignores its value.
                return false;
            }
            set
            {
            }
        }

        public bool IsShowLabels
        {
            get
            {
                // Always false; the setter ignores its value.
                return false;
            }
            set
            {
            }
        }

        public double AxisMinAutoscaleValue
        {
            get
            {
                return _axisMinAutoscaleValue;
            }
            set
            {
                // No editor property is registered for this value, so it is stored without going
                // through setPropertyValue; NaN means no value has been set yet.
                _axisMinAutoscaleValue = value;
            }
        }

        public double AxisMaxAutoscaleValue
        {
            get
            {
                return _axisMaxAutoscaleValue;
            }
            set
            {
                _axisMaxAutoscaleValue = value;
            }
        }

        public bool IsShowColorBar
        {
            get
            {
                return _isShowColorBar;
            }
            set
            {
                _isShowColorBar = value;
            }
        }

        public double MaxParameterValue
        {
            get
            {
                return _MaxParameterValue;
            }
            set
            {
                // Uses the ref overload, which updates the field and the MaxParameterValue
                // property together.
                setPropertyValue(ref _MaxParameterValue, value, "MaxParameterValue");
            }
        }

        public int IsolineThickness
        {
            get
            {
                return _IsolineThickness;
            }
            set
            {
                _IsolineThickness = value;
            }
        }

        public int SLCFIndex
        {
            get
            {
                return _SLCFIndex;
            }
            set
            {
                // Uses the ref overload for the hidden SLCFIndex property.
                setPropertyValue(ref _SLCFIndex, value, "SLCFIndex");
            }
        }

        #endregion IFDSSurface
    }
}
