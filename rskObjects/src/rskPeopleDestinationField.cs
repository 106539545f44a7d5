/*
 * Provides a scenario-owned field object that shows axis scaling, view angles, camera shift and
 * ruler settings as editable properties, and carries many surface-style members, several of them
 * constants or pass-throughs. Turning auto scale on locks the axis minimum and maximum, whether
 * the change comes from the user, initialize, afterLoad or the IsAutoScale setter. Render folder
 * names and file suffixes are built from the owning scenario's NumericID or name plus the quantity
 * and axis name. After cloning, replaceClonePrototypeLinks copies the prototype's PNG images into
 * this object's render folder. Visibility follows the scenario's IsUseRiskField flag.
 */
using telrara.Info;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskPeopleDestinationField : CObject, IPeopleDestinationField
    {
        public override void initialize()
        {
            base.initialize();
            this.setCanBeDeleted(false);

            // Name may be absent, hence the null check before its editor is widened.
            IProperty p = getProperty("Name");
            if (p != null)
                p.WidthEditField = 150;

            CBoolProperty prop;
            // IsCellCentered is registered hidden; the IsCellCentered setter writes through this
            // property.
            prop = new CBoolProperty("IsCellCentered", this, "_isCellCentered");
            prop.DisplayName = "IsCellCentered";
            prop.Category = "01_Quantity";
            prop.IsVisible = false;
            addProperty(prop);

            prop = new CBoolProperty("IsAutoScale", this, "_isAutoScale");
            prop.DisplayName = "AutoScale";
            prop.Category = "02_Axis";
            // Each time the user toggles auto scale, onIsAutoScaleChanged runs to lock or unlock
            // the axis bounds.
            prop.setOnChangedByUser(onIsAutoScaleChanged);
            addProperty(prop);

            CDoubleProperty dprop;
            dprop = new CDoubleProperty("AxisMinValue", this, "_axisMinValue");
            dprop.DisplayName = "MinValue";
            dprop.Category = "02_Axis";
            addProperty(dprop);

            dprop = new CDoubleProperty("AxisMaxValue", this, "_axisMaxValue");
            dprop.DisplayName = "MaxValue";
            dprop.Category = "02_Axis";
            addProperty(dprop);

            dprop = new CDoubleProperty("AngleOX", this, "_angleOX");
            dprop.DisplayName = "AngleOX";
            dprop.Category = "03_Export";
            addProperty(dprop);

            dprop = new CDoubleProperty("AngleOZ", this, "_angleOZ");
            dprop.DisplayName = "AngleOZ";
            dprop.Category = "03_Export";
            addProperty(dprop);

            // Only CameraShiftY is shown, as a slider limited to -1 through 1; X and Z stay
            // hidden.
            dprop = new CDoubleProperty("CameraShiftX", this, "_cameraShiftX");
            dprop.DisplayName = "CameraShiftX";
            dprop.Category = "04_Camera";
            dprop.IsVisible = false;
            addProperty(dprop);

            dprop = new CDoubleProperty("CameraShiftY", this, "_cameraShiftY");
            dprop.DisplayName = "CameraShiftY";
            dprop.Category = "04_Camera";
            dprop.MinValue = -1;
            dprop.MaxValue = 1;
            dprop.EditorType = "telraraBaseClasses, telrara.Controls.SliderPropertyEditorWithText";
            addProperty(dprop);

            dprop = new CDoubleProperty("CameraShiftZ", this, "_cameraShiftZ");
            dprop.DisplayName = "CameraShiftZ";
            dprop.Category = "04_Camera";
            dprop.IsVisible = false;
            addProperty(dprop);

            prop = new CBoolProperty("IsShowRulers", this, "_isShowRulers");
            prop.DisplayName = "Ruler";
            prop.Category = "05_Additional";
            addProperty(prop);

            // Applied at the end so AxisMinValue and AxisMaxValue exist before their read-only
            // state is set.
            onIsAutoScaleChanged(null);
        }

        public override void afterLoad()
        {
            base.afterLoad();
            // Re-applied after loading because a stored _isAutoScale can differ from the initial
            // false.
            onIsAutoScaleChanged(null);
        }

        /// <summary>
        /// Reads the field rather than the argument, so null is fine. True makes both axis bounds
        /// read-only and false makes them editable, then the view is refreshed.
        /// </summary>
        private void onIsAutoScaleChanged(object args)
        {
            setPropertyReadOnly("AxisMinValue", _isAutoScale);
            setPropertyReadOnly("AxisMaxValue", _isAutoScale);
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("PeopleDestinationField");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            // The parent is the IScenario reached from the given object; null input gives null.
            return obj.getObject<IScenario>();
        }

        /// <summary>
        /// Copies the axis, angle, camera, scale and ruler settings onto the clone through its
        /// interface setters, with change notification off on the clone during the batch and back
        /// on before returning. The IsAutoScale setter also runs onIsAutoScaleChanged on the clone,
        /// so the clone's axis bounds end up locked or unlocked to match.
        /// </summary>
        public override object cloneSelf()
        {
            IFDSSurface obj = base.cloneSelf() as IFDSSurface;
            obj.IsChangeNotificationEnabled = false;

            obj.FDSObjectId = FDSObjectId;
            obj.Quantity = _quantity;
            obj.TimeStepCount = _timeStepCount;
            obj.AxisMinValue = _axisMinValue;
            obj.AxisMaxValue = _axisMaxValue;
            obj.AxisName = _axisName;
            obj.SurfacePosition = _axisPosition;
            obj.AngleOX = _angleOX;
            obj.AngleOZ = _angleOZ;
            obj.IsAutoScale = _isAutoScale;
            obj.IsInvertAxis = _isInvertAxis;
            obj.IsShowRulers = _isShowRulers;

            obj.CameraShiftX = _cameraShiftX;
            obj.CameraShiftY = _cameraShiftY;
            obj.CameraShiftZ = _cameraShiftZ;

            obj.IsChangeNotificationEnabled = true;
            return obj;
        }

        /// <summary>
        /// Copies the prototype's rendered PNG images into this object's render folder, so a clone
        /// starts with the prototype's pictures. Each folder is the directory of the owning
        /// scenario's FdsFileName joined with a render directory name. That name embeds the
        /// scenario's NumericID, so it can differ between prototype and clone. If any piece is
        /// missing (prototype, scenario, file name, source folder or images), the method returns
        /// without doing anything.
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            IFDSSurface this_clone_prototype = ClonePrototypeObject as IFDSSurface;
            if (this_clone_prototype == null)
                return;

            IScenario scenario = this_clone_prototype.getObjectCast<IScenario>();
            if (scenario == null)
                return;
            string folder_name = scenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(folder_name))
                return;

            string picture_folder_input = Path.GetDirectoryName(folder_name) + "\\" + this_clone_prototype.RenderDirectory;
            // Falls back to the name-based folder when the NumericID-based one is absent, for
            // example from 0007_PD_PBZ to the scenario name followed by _PD_PBZ.
            if (!Directory.Exists(picture_folder_input))
                picture_folder_input = Path.GetDirectoryName(folder_name) + "\\" + this_clone_prototype.RenderDirectoryOldStyle;
            if (!Directory.Exists(picture_folder_input))
                return;

            IScenario current_scenario = this.getObjectCast<IScenario>();
            if (current_scenario == null)
                return;
            string current_folder_name = current_scenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(current_folder_name))
                return;

            string[] picture_filenames = Directory.GetFiles(picture_folder_input, "*.png");
            if (picture_filenames.Length == 0)
                return;

            // The target is this object's own RenderDirectory under the current scenario's folder.
            // A failed directory creation is ignored, and the copies below then fail one by one.
            string picture_folder_output = Path.GetDirectoryName(current_folder_name) + "\\" + RenderDirectory;
            if (!Directory.Exists(picture_folder_output))
            {
                try { Directory.CreateDirectory(picture_folder_output); }
                catch (Exception) { }
            }

            foreach (string picture_filename_input in picture_filenames)
            {
                string picture_filename_output = picture_folder_output + "\\" + Path.GetFileName(picture_filename_input);
                // Overwrites existing files of the same name; a failure on one file is swallowed
                // and the loop moves on to the next.
                try { File.Copy(picture_filename_input, picture_filename_output, true); }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Joins the scenario's NumericID padded to four digits, the quantity and the axis name
        /// with underscores: NumericID 7 with the defaults gives 0007_PD_PBZ. Without a scenario
        /// the result begins with the underscore, as _PD_PBZ.
        /// </summary>
        public string getDefaultRenderDirectory()
        {
            string ret = "";
            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
                ret += scenario.NumericID.ToString("0000");
            ret += "_" + _quantity + "_" + _axisName;
            return ret;
        }

        /// <summary>
        /// Same shape as the default name, but led by the scenario's name instead of its NumericID.
        /// </summary>
        public string getDefaultRenderDirectoryOldStyle()
        {
            string ret = "";
            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
                ret += scenario.getName();
            ret += "_" + _quantity + "_" + _axisName;
            return ret;
        }

        /// <summary>
        /// Adds the axis position to the render directory pattern, formatted to two decimals with
        /// the invariant culture so the separator is a dot: the default 1.75 gives
        /// 0007_PD_PBZ_1.75.
        /// </summary>
        public string getFileSuffix()
        {
            string ret = "";
            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
                ret += scenario.NumericID.ToString("0000");
            ret += "_" + _quantity + "_" + _axisName + "_" + _axisPosition.ToString("0.00", CultureInfo.InvariantCulture);
            return ret;
        }

        /// <summary>
        /// All three export mode queries answer false, so this object selects no frame count mode.
        /// </summary>
        public bool isUsePeriod()
        {
            return false;
        }

        public bool isUseUser()
        {
            return false;
        }

        public bool isUseGivenTime()
        {
            return false;
        }

        /// <summary>
        /// Null labels are ignored; duplicates are kept.
        /// </summary>
        public void addLabel(IFDSSurfaceLabel label)
        {
            if (label == null) return;
            _labels.Add(label);
        }

        public void removeAllLabels()
        {
            _labels.Clear();
        }

        /// <summary>
        /// ToArray returns a new array, so callers cannot change the stored list through it.
        /// </summary>
        public IFDSSurfaceLabel[] getLabels()
        {
            return _labels.ToArray();
        }

        /// <summary>
        /// With an owning scenario, visibility is exactly its IsUseRiskField flag; the base rule
        /// applies only when there is no scenario.
        /// </summary>
        public override bool isVisible()
        {
            IScenario scenario = getObjectCast<IScenario>();
            if (scenario == null) return base.isVisible();
            return scenario.IsUseRiskField;
        }

        public void UpdateMaxParameterValueIsNaN()
        {
            throw new NotImplementedException();
        }

        public void UpdateMaxParameterValue()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Defaults used by the name builders and the clone: quantity PD, axis name PBZ and
        /// position 1.75 give a suffix ending in _PD_PBZ_1.75.
        /// </summary>
        protected string _axisName = "PBZ";
        protected double _axisPosition = 1.75;
        protected string _quantity = "PD";
        protected double _axisMaxValue = 0.999;
        protected int _timeStepCount = 1;
        protected double _evacuationPossibility = double.NaN;
        protected bool _isNeedDeleteOldFiles = true;
        protected bool _isAddPositionToImageName = true;
        /// <summary>
        /// Labels are kept only in this list; cloneSelf does not copy them.
        /// </summary>
        private List<IFDSSurfaceLabel> _labels = new List<IFDSSurfaceLabel>();

        /// <summary>
        /// Reads the name field and writes through the Name property, so this is the object's name
        /// under another member.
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
                return string.Empty;
            }
            set
            {
                throw new NotImplementedException();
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
                _quantity = value;
            }
        }

        /// <summary>
        /// Alias of Quantity in both directions.
        /// </summary>
        public string SMV_Short_Quantity
        {
            get
            {
                return Quantity;
            }
            set
            {
                Quantity = value;
            }
        }

        public string SMV_Unit
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public string SPEC_ID
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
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
                _axisPosition = value;
            }
        }

        protected bool _isInvertAxis;
        public bool IsInvertAxis
        {
            get
            {
                return _isInvertAxis;
            }
            set
            {
                _isInvertAxis = value;
            }
        }

        protected bool _isCellCentered;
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

        protected bool _isAutoScale;
        public bool IsAutoScale
        {
            get
            {
                return _isAutoScale;
            }
            // Writes through the property, stores the field again, then updates the axis bounds'
            // read-only state and refreshes the view.
            set
            {
                setPropertyValue("IsAutoScale", value);
                _isAutoScale = value;
                onIsAutoScaleChanged(null);
            }
        }

        protected double _axisMinValue;
        public double AxisMinValue
        {
            get
            {
                return _axisMinValue;
            }
            set
            {
                // Like the setters below, this writes through the named property and then also
                // stores the field directly.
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

        /// <summary>
        /// Always 30; assignments are ignored.
        /// </summary>
        public double ExportPeriod
        {
            get
            {
                return 30;
            }
            set
            {
            }
        }

        /// <summary>
        /// Worked out again on every read from the scenario, quantity and axis name; assignments
        /// are ignored.
        /// </summary>
        public string RenderDirectory
        {
            get
            {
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
                return getDefaultRenderDirectoryOldStyle();
            }
            set
            {
            }
        }

        protected double _angleOX;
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

        protected double _angleOZ;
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

        protected bool _isShowRulers;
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

        /// <summary>
        /// IsShowSensors and IsShowTimeBar always read false and ignore assignments.
        /// </summary>
        public bool IsShowSensors
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool IsShowTimeBar
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        protected double _cameraShiftX;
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

        protected double _cameraShiftY;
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

        protected double _cameraShiftZ;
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

        public double EvacuationPossibility
        {
            get
            {
                return _evacuationPossibility;
            }
            set
            {
                setPropertyValue("EvacuationPossibility", value);
                _evacuationPossibility = value;
            }
        }

        protected bool _isNeedUpdateSMVFile;
        public bool IsNeedUpdateSMVFile
        {
            get
            {
                return _isNeedUpdateSMVFile;
            }
            set
            {
                _isNeedUpdateSMVFile = value;
            }
        }

        public bool IsNeedDeleteOldFiles
        {
            get
            {
                return _isNeedDeleteOldFiles;
            }
            set
            {
                _isNeedDeleteOldFiles = value;
            }
        }

        public bool IsAddPositionToImageName
        {
            get
            {
                return _isAddPositionToImageName;
            }
            set
            {
                _isAddPositionToImageName = value;
            }
        }

        protected bool _isShowLabels;
        public bool IsShowLabels
        {
            get
            {
                return _isShowLabels;
            }
            set
            {
                setPropertyValue("IsShowLabels", value);
                _isShowLabels = value;
            }
        }

        /// <summary>
        /// Both autoscale bounds start as NaN and are plain fields with no registered property.
        /// </summary>
        protected double _axisMinAutoscaleValue = double.NaN;
        public double AxisMinAutoscaleValue
        {
            get
            {
                return _axisMinAutoscaleValue;
            }
            set
            {
                _axisMinAutoscaleValue = value;
            }
        }

        protected double _axisMaxAutoscaleValue = double.NaN;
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

        protected bool _isShowColorBar = true;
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

        /// <summary>
        /// Starts as NaN; its setter uses the ref overload of setPropertyValue, unlike the setters
        /// above that pass a property name and value.
        /// </summary>
        private double _MaxParameterValue = double.NaN;
        public double MaxParameterValue
        {
            get
            {
                return _MaxParameterValue;
            }
            set
            {
                setPropertyValue(ref _MaxParameterValue, value, "MaxParameterValue");
            }
        }

        /// <summary>
        /// Plain field-backed setting with default 5; initialize does not register it as a
        /// property.
        /// </summary>
        private int _IsolineThickness = 5;
        public int IsolineThickness
        {
            get { return _IsolineThickness; }
            set { _IsolineThickness = value; }
        }


        /// <summary>
        /// Always true; assignments are ignored.
        /// </summary>
        public bool IsClip
        {
            get { return true; }
            set
            { }
        }

        public List<double> AtGivenTime
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public int SLCFIndex
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Always false, with no setter.
        /// </summary>
        public bool IsIsolineVisible
        {
            get
            {
                return false;
            }
        }
    }
}
