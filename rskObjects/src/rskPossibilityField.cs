/*
 * Presents the scenario's evacuation possibility field as an object shaped like a surface plot. It
 * keeps axis, scale, camera and export settings, a read-only Pe value and a list of labels. Most
 * settings are registered as properties in initialize and are also exposed through interface
 * setters that call setPropertyValue. The AutoScale flag decides whether the axis limits are
 * editable, and that state is reapplied after initialize, after loading and whenever the flag
 * changes. When the object is cloned, replaceClonePrototypeLinks copies the prototype's rendered
 * PNG images into this scenario's render directory.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using telrara.Info;

namespace rsk.Objects {
    public class rskPossibilityField: CObject, IPossibilityField {
        #region Properties

        /// <summary>
        /// Stays NaN until set through MaxParameterValue, whose setter goes through
        /// setPropertyValue.
        /// </summary>
        private double _MaxParameterValue = double.NaN;
        public double MaxParameterValue {
            get => _MaxParameterValue;
            set => setPropertyValue<double>(ref _MaxParameterValue, value);
        }

        private int _IsolineThickness = 5;
        public int IsolineThickness {
            get => _IsolineThickness;
            set => _IsolineThickness = value;
        }

        #endregion
        #region Ported from IFDSSurface

        /// <summary>
        /// Defaults: quantity Pe on the axis named PBZ at position 1.75, inverted, with an upper
        /// axis limit of 0.999. Quantity and axis name go into the render directory name, and the
        /// position also goes into the file suffix, so changing them changes where images are
        /// looked for.
        /// </summary>
        protected string _axisName = "PBZ";
        protected double _axisPosition = 1.75;
        protected string _quantity = "Pe";
        protected bool _isInvertAxis = true;
        protected double _axisMaxValue = 0.999;
        protected int _timeStepCount = 1;
        /// <summary>
        /// Stays NaN until a value is assigned through EvacuationPossibility.
        /// </summary>
        protected double _evacuationPossibility = Double.NaN;

        protected bool _isAutoScale = false;
        protected bool _isCellCentered = false;
        protected double _axisMinValue = 0.0;
        protected double _angleOX = 0;
        protected double _angleOZ = 0;
        protected bool _isShowRulers = false;
        protected double _cameraShiftX = 0;
        protected double _cameraShiftY = -0;
        protected double _cameraShiftZ = 0;
        protected bool _isNeedUpdateSMVFile = false;
        protected bool _isNeedDeleteOldFiles = true;
        protected bool _isAddPositionToImageName = true;
        protected bool _isShowLabels = false;

        public override void initialize() {
            base.initialize();
            setCanBeDeleted(false);

            IProperty pName = getProperty("Name");
            if(pName != null) {
                pName.WidthEditField = 150;
            }

            // Shown read-only with format {0:0.###}, so 0.98765 displays as 0.988.
            CDoubleProperty prop_evacuationPossibility = new CDoubleProperty("EvacuationPossibility", this, "_evacuationPossibility");
            prop_evacuationPossibility.Category = "01_Evacuation";
            prop_evacuationPossibility.DisplayName = "Pe";
            prop_evacuationPossibility.IsReadOnly = true;
            prop_evacuationPossibility.Format = "{0:0.###}";
            addProperty(prop_evacuationPossibility);


            // Registered but hidden, so it changes only through the IsCellCentered setter.
            CBoolProperty prop_IsCellCentered = new CBoolProperty("IsCellCentered", this, "_isCellCentered");
            prop_IsCellCentered.DisplayName = "IsCellCentered";
            prop_IsCellCentered.Category = "01_Quantity";
            prop_IsCellCentered.IsVisible = false;
            addProperty(prop_IsCellCentered);

            CBoolProperty prop_IsAutoScale = new CBoolProperty("IsAutoScale", this, "_isAutoScale");
            prop_IsAutoScale.DisplayName = "AutoScale";
            prop_IsAutoScale.Category = "02_Axis";
            // User edits of AutoScale call onIsAutoScaleChanged, so the min/max fields lock or
            // unlock at once.
            prop_IsAutoScale.setOnChangedByUser(onIsAutoScaleChanged);
            addProperty(prop_IsAutoScale);

            CDoubleProperty prop_AxisMinValue = new CDoubleProperty("AxisMinValue", this, "_axisMinValue");
            prop_AxisMinValue.DisplayName = "MinValue";
            prop_AxisMinValue.Category = "02_Axis";
            addProperty(prop_AxisMinValue);

            CDoubleProperty prop_AxisMaxValue = new CDoubleProperty("AxisMaxValue", this, "_axisMaxValue");
            prop_AxisMaxValue.DisplayName = "MaxValue";
            prop_AxisMaxValue.Category = "02_Axis";
            addProperty(prop_AxisMaxValue);

            CDoubleProperty prop_AngleOX = new CDoubleProperty("AngleOX", this, "_angleOX");
            prop_AngleOX.DisplayName = "AngleOX";
            prop_AngleOX.Category = "03_Export";
            addProperty(prop_AngleOX);

            CDoubleProperty prop_AngleOZ = new CDoubleProperty("AngleOZ", this, "_angleOZ");
            prop_AngleOZ.DisplayName = "AngleOZ";
            prop_AngleOZ.Category = "03_Export";
            addProperty(prop_AngleOZ);

            CDoubleProperty prop_CameraShiftX = new CDoubleProperty("CameraShiftX", this, "_cameraShiftX");
            prop_CameraShiftX.DisplayName = "CameraShiftX";
            prop_CameraShiftX.Category = "04_Camera";
            prop_CameraShiftX.IsVisible = false;
            addProperty(prop_CameraShiftX);

            CDoubleProperty prop_CameraShiftY = new CDoubleProperty("CameraShiftY", this, "_cameraShiftY");
            prop_CameraShiftY.DisplayName = "CameraShiftY";
            prop_CameraShiftY.Category = "04_Camera";
            // CameraShiftY is the only camera shift shown, and it is edited with a slider limited
            // to -1..1. X and Z are hidden.
            prop_CameraShiftY.MinValue = -1;
            prop_CameraShiftY.MaxValue = 1;
            prop_CameraShiftY.EditorType = "telraraBaseClasses, telrara.Controls.SliderPropertyEditorWithText";
            addProperty(prop_CameraShiftY);

            CDoubleProperty prop_CameraShiftZ = new CDoubleProperty("CameraShiftZ", this, "_cameraShiftZ");
            prop_CameraShiftZ.DisplayName = "CameraShiftZ";
            prop_CameraShiftZ.Category = "04_Camera";
            prop_CameraShiftZ.IsVisible = false;
            addProperty(prop_CameraShiftZ);

            CBoolProperty prop_IsShowRulers = new CBoolProperty("IsShowRulers", this, "_isShowRulers");
            prop_IsShowRulers.DisplayName = "Ruler";
            prop_IsShowRulers.Category = "05_Additional";
            addProperty(prop_IsShowRulers);

            CBoolProperty prop_IsShowLabels = new CBoolProperty("IsShowLabels", this, "_isShowLabels");
            prop_IsShowLabels.DisplayName = "ValueLabels";
            prop_IsShowLabels.Category = "05_Additional";
            addProperty(prop_IsShowLabels);

            // Applies the axis-limit read-only state for the starting AutoScale value, which is
            // false by default, so the limits start editable.
            onIsAutoScaleChanged(null);
        }

        public override void afterLoad() {
            base.afterLoad();
            // Loading can restore an AutoScale value other than the default, so the read-only
            // flags are recomputed to match it.
            onIsAutoScaleChanged(null);
        }

        void onIsAutoScaleChanged(object args) {
            // With AutoScale on, the manual min and max become read-only. The property view is
            // then asked to refresh so the change shows.
            setPropertyReadOnly("AxisMinValue", _isAutoScale);
            setPropertyReadOnly("AxisMaxValue", _isAutoScale);
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("PossibilityField");
        }

        public override IObject castToParent(IObject obj) {
            if(obj == null) {
                return null;
            }
            // Possibility fields attach directly under the enclosing scenario.
            return obj.getObject<IScenario>();
        }

        public override object cloneSelf() {
            IFDSSurface surface = base.cloneSelf() as IFDSSurface;
            // The copy covers the name (through FDSObjectId), quantity, step count, axis,
            // position, angles, scale and camera settings. It does not cover labels, IsShowLabels,
            // IsCellCentered or EvacuationPossibility.
            surface.IsChangeNotificationEnabled = false;
            {
                surface.FDSObjectId         =   FDSObjectId;
                surface.Quantity            =   _quantity;
                surface.TimeStepCount       =   _timeStepCount;
                surface.AxisMinValue        =   _axisMinValue;
                surface.AxisMaxValue        =   _axisMaxValue;
                surface.AxisName            =   _axisName;
                surface.SurfacePosition     =   _axisPosition;
                surface.AngleOX             =   _angleOX;
                surface.AngleOZ             =   _angleOZ;
                surface.IsAutoScale         =   _isAutoScale;
                surface.IsInvertAxis        =   _isInvertAxis;
                surface.IsShowRulers        =   _isShowRulers;
                surface.CameraShiftX        =   _cameraShiftX;
                surface.CameraShiftY        =   _cameraShiftY;
                surface.CameraShiftZ        =   _cameraShiftZ;
            }
            surface.IsChangeNotificationEnabled = true;
            return surface;
        }

        public override void replaceClonePrototypeLinks() {
            base.replaceClonePrototypeLinks();
            // Each early return below leaves the clone without images. This happens when there is
            // no prototype surface, no prototype scenario or FDS file name, no render directory,
            // no current scenario or FDS file name, or no PNG files.
            IFDSSurface surface = ClonePrototypeObject as IFDSSurface;
            if(surface == null) {
                return;
            }
            IScenario prototypeScenario = surface.getObjectCast<IScenario>();
            if(prototypeScenario == null) {
                return;
            }
            string fdsPrototypeFileName = prototypeScenario.FdsFileName;
            if(string.IsNullOrWhiteSpace(fdsPrototypeFileName)) {
                return;
            }
            // Render directories sit next to the scenario's FDS file, and the new-style name is
            // tried first. For example, FDS file dir\a.fds with NumericID 7, quantity Pe and axis
            // PBZ gives dir\0007_Pe_PBZ. If that directory does not exist, the old-style name is
            // tried.
            string renderPrototypePath = Path.GetDirectoryName(fdsPrototypeFileName) + "\\" + surface.RenderDirectory;
            if(!Directory.Exists(renderPrototypePath)) {
                renderPrototypePath = Path.GetDirectoryName(fdsPrototypeFileName) + "\\" + surface.RenderDirectoryOldStyle;
            }
            if(!Directory.Exists(renderPrototypePath)) {
                return;
            }

            IScenario scenario = getObjectCast<IScenario>();
            if(scenario == null) {
                return;
            }
            string fdsFileName = scenario.FdsFileName;
            if(string.IsNullOrWhiteSpace(fdsFileName)) {
                return;
            }
            // Only PNG files at the top level of the directory are copied.
            string[] srcFileNames = Directory.GetFiles(renderPrototypePath, "*.png");
            if(srcFileNames.Length == 0) {
                return;
            }
            // The destination is built from this object's own scenario, so its NumericID prefix
            // differs from the prototype's whenever the scenario ids differ.
            string dstPath = Path.GetDirectoryName(fdsFileName) + "\\" + RenderDirectory;
            if(!Directory.Exists(dstPath)) {
                // A failure to create the directory is ignored. The copies below then each fail
                // and are skipped.
                try {
                    Directory.CreateDirectory(dstPath);
                }
                catch(Exception) {
                }
            }
            foreach(string srcFileName in srcFileNames) {
                string dstFile = dstPath + "\\" + Path.GetFileName(srcFileName);
                try {
                    // Existing files of the same name are overwritten. A file that cannot be
                    // copied is skipped, and the rest are still tried.
                    File.Copy(srcFileName, dstFile, true);
                }
                catch(Exception) {
                    continue;
                }
            }
        }

        #endregion
        #region Ported from IFDSSurfcae:Targil

        /// <summary>
        /// New-style name: a four-digit scenario NumericID, then quantity and axis name. For
        /// example, 7, Pe and PBZ give 0007_Pe_PBZ. Without a scenario the result starts with the
        /// underscore: _Pe_PBZ.
        /// </summary>
        public string getDefaultRenderDirectory() {
            string path = "";

            IScenario scenario = getObjectCast<IScenario>();
            if(scenario != null) {
                path += scenario.NumericID.ToString("0000");
            }
            path += "_" + _quantity + "_" + _axisName;

            return path;
        }


        /// <summary>
        /// Old-style name uses the scenario's name instead of its number, so scenario Base gives
        /// Base_Pe_PBZ. replaceClonePrototypeLinks falls back to it when the new-style directory is
        /// missing.
        /// </summary>
        public string getDefaultRenderDirectoryOldStyle() {
            string path = "";

            IScenario scenario = getObjectCast<IScenario>();
            if(scenario != null) {
                path += scenario.getName();
            }
            path += "_" + _quantity + "_" + _axisName;

            return path;
        }
        /// <summary>
        /// Appends the axis position with two decimals in invariant culture, so the separator is
        /// always a dot. The defaults with NumericID 7 give 0007_Pe_PBZ_1.75.
        /// </summary>
        public string getFileSuffix() {
            string result = "";

            IScenario scenario = getObjectCast<IScenario>();
            if(scenario != null) {
                result += scenario.NumericID.ToString("0000");
            }

            result += "_" + _quantity + "_" + _axisName + "_" + _axisPosition.ToString("0.00", CultureInfo.InvariantCulture);

            return result;
        }
        public bool isUsePeriod() {
            return false;
        }
        public bool isUseUser() {
            return false;
        }
        public bool isUseGivenTime() {
            return false;
        }

        #endregion
        #region Ported from IFDSSurface:Default

        /// <summary>
        /// FDSObjectId is an alias of the object's name, and setting it goes through the Name
        /// property.
        /// </summary>
        public string FDSObjectId { get => _name; set => setPropertyValue("Name", value); }
        public string SF_FileName { get => string.Empty; set => throw new NotImplementedException(); }
        public string Quantity { get => _quantity; set => _quantity = value; }
        public string SMV_Short_Quantity { get => Quantity; set => Quantity = value; }
        public string SMV_Unit { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string SPEC_ID { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string AxisName { get => _axisName; set => _axisName = value; }
        public double SurfacePosition { get => _axisPosition; set => _axisPosition = value; }
        public bool IsInvertAxis { get => _isInvertAxis; set => _isInvertAxis = value; }
        public bool IsCellCentered { get => _isCellCentered; set => setPropertyValue("IsCellCentered", value); }
        /// <summary>
        /// Besides setPropertyValue, the setter assigns the field and reapplies the axis-limit
        /// read-only state. Code that sets it therefore locks or unlocks min/max the same way user
        /// edits do.
        /// </summary>
        public bool IsAutoScale { get => _isAutoScale; set { setPropertyValue("IsAutoScale", value); _isAutoScale = value; onIsAutoScaleChanged(null); } }
        public double AxisMinValue { get => _axisMinValue; set { setPropertyValue("AxisMinValue", value); _axisMinValue = value; } }
        public double AxisMaxValue { get => _axisMaxValue; set { setPropertyValue("AxisMaxValue", value); _axisMaxValue = value; } }
        public int TimeStepCount { get => _timeStepCount; set { setPropertyValue("TimeStepCount", value); _timeStepCount = value; } }
        /// <summary>
        /// ExportPeriod is fixed at 30 and the render directory names are always derived, so these
        /// setters discard the value.
        /// </summary>
        public double ExportPeriod { get { return 30; } set { } }
        public string RenderDirectory { get => getDefaultRenderDirectory(); set { } }
        public string RenderDirectoryOldStyle { get => getDefaultRenderDirectoryOldStyle(); set { } }
        public double AngleOX { get => _angleOX; set { setPropertyValue("AngleOX", value); _angleOX = value; } }
        public double AngleOZ { get => _angleOZ; set { setPropertyValue("AngleOZ", value); _angleOZ = value; } }
        public bool IsShowRulers { get => _isShowRulers; set { setPropertyValue("IsShowRulers", value); _isShowRulers = value; } }
        public bool IsShowSensors { get => false; set { } }
        public bool IsShowTimeBar { get => false; set { } }
        public double CameraShiftX { get => _cameraShiftX; set { setPropertyValue("CameraShiftX", value); _cameraShiftX = value; } }
        public double CameraShiftY { get => _cameraShiftY; set { setPropertyValue("CameraShiftY", value); _cameraShiftY = value; } }
        public double CameraShiftZ { get => _cameraShiftZ; set { setPropertyValue("CameraShiftZ", value); _cameraShiftZ = value; } }
        public double EvacuationPossibility { get => _evacuationPossibility; set { setPropertyValue("EvacuationPossibility", value); _evacuationPossibility = value; } }
        /// <summary>
        /// These three flags are plain fields with no registered property.
        /// </summary>
        public bool IsNeedUpdateSMVFile { get => _isNeedUpdateSMVFile; set => _isNeedUpdateSMVFile = value; }
        public bool IsNeedDeleteOldFiles { get => _isNeedDeleteOldFiles; set => _isNeedDeleteOldFiles = value; }
        public bool IsAddPositionToImageName { get => _isAddPositionToImageName; set => _isAddPositionToImageName = value; }
        public bool IsShowLabels { get => _isShowLabels; set { setPropertyValue("IsShowLabels", value); _isShowLabels = value; } }

        #endregion
        #region Unimplemented

        public double AxisMinAutoscaleValue { get => _axisMinAutoscaleValue; set => _axisMinAutoscaleValue = value; }
        public double AxisMaxAutoscaleValue { get => _axisMaxAutoscaleValue; set => _axisMaxAutoscaleValue = value; }
        public bool IsClip { get => true; set { } }
        public bool IsShowColorBar { get => _isShowColorBar; set => _isShowColorBar = value; }
        public List<double> AtGivenTime { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int SLCFIndex { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsIsolineVisible => false;
        protected double _axisMinAutoscaleValue = double.NaN;
        protected double _axisMaxAutoscaleValue = double.NaN;
        protected bool _isShowColorBar = true;
        /// <summary>
        /// Null labels are ignored, and duplicates are kept.
        /// </summary>
        public void addLabel(IFDSSurfaceLabel label) {
            if(label == null) {
                return;
            }

            _labels.Add(label);
        }

        public void removeAllLabels() {
            _labels.Clear();
        }

        /// <summary>
        /// Returns a new array, so callers cannot change the stored list through it.
        /// </summary>
        public IFDSSurfaceLabel[] getLabels() {
            return _labels.ToArray();
        }

        private List<IFDSSurfaceLabel> _labels = new List<IFDSSurfaceLabel>();


        /// <summary>
        /// Visibility follows the owning scenario's IsUseRiskField. The base rule applies only when
        /// there is no scenario.
        /// </summary>
        public override bool isVisible() {
            IScenario scenario = getObjectCast<IScenario>();
            if(scenario == null) {
                return base.isVisible();
            }
            return scenario.IsUseRiskField;
        }

        public void UpdateMaxParameterValueIsNaN() {
            throw new NotImplementedException();
        }

        public void UpdateMaxParameterValue() {
            throw new NotImplementedException();
        }

        #endregion
    }
}
