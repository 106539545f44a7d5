/*
 * Holds the settings of one surface slice for a 3D scene and exposes them as named properties in
 * the shared property system. initialize registers each property, wires change handlers and then
 * runs those handlers once, so the visible and read-only state of each editor group matches the
 * stored values; afterLoad repeats most of that pass. The chosen slice method and frame-count
 * method are stored as localized strings and compared against LocalizerBus text to decide which
 * editors show. cloneSelf copies the settings into a new object, and replaceClonePrototypeLinks
 * copies the prototype's rendered PNG files into the clone's own render directory.
 */
using System;
using System.Windows.Media.Media3D;
using telrara.Buses;
using telrara.Common;
using telrara.Objects;
using rsk.Helpers;
using System.Collections.Generic;
using System.IO;
using telrara.Info;


namespace rsk.Objects
{
	/// <summary>
	/// Surface object whose fields are bound by name to property editors; most setters go through
	/// setPropertyValue with the matching property name, while a few write the field directly.
	/// </summary>
	public class rskFDS3DSurface : CObject, IFDS3DSurface
	{
		/// <summary>
		/// Bound to a hidden, read-only property whose change also reruns onQuantityChanged.
		/// </summary>
		private string _SF_FileName = string.Empty;
		private double _XMin;
		private double _YMin;
		private double _ZMin;
		private double _XMax;
		private double _YMax;
		private double _ZMax;
		/// <summary>
		/// The three slice positions feed SurfacePositionForFileName and get their editor limits
		/// from the Min/Max fields above.
		/// </summary>
		private double _SurfacePositionX;
		private double _SurfacePositionY;
		private double _SurfacePositionZ;
		private string _SMV_Short_Quantity = string.Empty;
		private string _SMV_Unit = string.Empty;
		/// <summary>
		/// Holds the localized text of one of the three slice methods, so every comparison against
		/// it depends on the current LocalizerBus strings.
		/// </summary>
		private string _GSliceMethod;
		private double _GSliceAzimuth;
		private double _GSliceElevation;
		private bool _SurfaceVisibleX = true;
		private bool _SurfaceVisibleY = true;
		private bool _SurfaceVisibleZ = true;
		/// <summary>
		/// Times listed for the at-given-time frame mode; its editor is read-only.
		/// </summary>
		private List<double> _AtGivenTime = new List<double>();
		protected bool _isShowColorBar = true;
		/// <summary>
		/// Editor range is 0 to 20, set in initialize.
		/// </summary>
		private int _IsolineThickness = 5;
		private int _SLCFIndex = -1;

		/// <summary>
		/// Each of these four lists must keep three elements, because the X/Y/Z accessors index
		/// them at 0, 1 and 2.
		/// </summary>
		private List<double> _GSlicePosition = new List<double> { 0, 0, 0 };
		private List<double> _GSlicePoint1 = new List<double> { 0, 0, 0 };
		private List<double> _GSlicePoint2 = new List<double> { 0, 0, 0 };
		private List<double> _GSlicePoint3 = new List<double> { 0, 0, 0 };

		protected string _axisName = string.Empty;
		protected string _quantity = string.Empty;

		protected bool _isCellCentered;

		protected bool _isInvertAxis;

		protected bool _isAutoScale = true;

		protected double _axisMinValue;

		protected double _axisMaxValue = 100;

		protected string _defineCountMethod;

		protected int _timeStepCount = 10;

		protected double _exportPeriod = 30;

		protected double _angleOX = 45;

		protected double _angleOZ = 45;

		protected bool _isShowRulers;

		protected bool _isShowSensors;

		protected bool _isClip = true;

		protected double _cameraShiftX;

		protected double _cameraShiftY;

		protected double _cameraShiftZ;

		/// <summary>
		/// NaN means no autoscale value has been assigned yet; these two are set directly and raise
		/// no property notification.
		/// </summary>
		protected double _axisMinAutoscaleValue = double.NaN;

		protected double _axisMaxAutoscaleValue = double.NaN;


		/// <summary>
		/// Labels are kept only in memory here; they are not registered as a property.
		/// </summary>
		private List<IFDSSurfaceLabel> _labels = new List<IFDSSurfaceLabel>();


		/// <summary>
		/// Order matters: base.initialize must run before properties are looked up or added, and
		/// the handler calls at the end need every property to exist already.
		/// </summary>
		public override void initialize()
		{
			base.initialize();
			// Replaces the field initializer of 10 with the configured value, falling back to 2
			// when the parameter is absent.
			_timeStepCount = ConfigBus.getParameter<int>("DefaultTimeStepCount", 2);
			IProperty property = getProperty("Name");
			if (property != null)
			{
				property.WidthEditField = 150.0;
			}
			CStringProperty x = new CStringProperty("SF_FileName", this, "_SF_FileName");
			x.DisplayName = "SF_FileName";
			x.Category = "00_Identification";
			x.IsReadOnly = true;
			x.IsVisible = false;
			x.WidthEditField = 155.0;
			// Uses setOnChange rather than setOnChangedByUser, like the Quantity property below,
			// so the isoline editor's visibility is re-evaluated.
			x.setOnChange(onQuantityChanged);
			addProperty(x);
			CStringProperty x2 = new CStringProperty("Quantity", this, "_quantity");
			x2.DisplayName = "Quantity";
			x2.Category = "00_Identification";
			x2.IsReadOnly = true;
			x2.WidthEditField = 155.0;
			x2.setOnChange(onQuantityChanged);
			addProperty(x2);
			CStringProperty x3 = new CStringProperty("SMV_Short_Quantity", this, "_SMV_Short_Quantity");
			x3.DisplayName = "SMV_Short_Quantity";
			x3.Category = "00_Identification";
			addProperty(x3);
			CStringProperty x4 = new CStringProperty("SMV_Unit", this, "_SMV_Unit");
			x4.DisplayName = "SMV_Unit";
			x4.Category = "00_Identification";
			addProperty(x4);
			CBoolProperty x5 = new CBoolProperty("IsCellCentered", this, "_isCellCentered");
			x5.DisplayName = "IsCellCentered";
			x5.Category = "01_Quantity";
			x5.IsVisible = false;
			addProperty(x5);
			CStringListProperty x6;
			List<string> list = new List<string>();
			// Given a starting value before the list property is bound, so isUseUser and the
			// visibility pass in onDefineCountMethodChanged have a non-null value matching the
			// first item.
			_defineCountMethod = LocalizerBus.getL("FrameCountUserDefined");
			x6 = new CStringListProperty("DefineCountMethod", this, "_defineCountMethod");
			x6.DisplayName = "DefineCountMethod";
			x6.Category = "03_Export";
			x6.WidthEditField = 135.0;
			list = new List<string>();
			list.Add(LocalizerBus.getL("FrameCountUserDefined"));
			list.Add(LocalizerBus.getL("FrameCountPeriodDefined"));
			list.Add(LocalizerBus.getL("AtGivenTime"));
			x6.Items = list;
			x6.setOnChangedByUser(onDefineCountMethodChanged);
			addProperty(x6);
			CDoubleProperty x7;
			CBoolProperty x8;
			CIntProperty x9 = new CIntProperty("TimeStepCount", this, "_timeStepCount");
			x9.DisplayName = "Count";
			x9.Category = "03_Export";
			addProperty(x9);
			CConvertibleUnitOfMeasurementProperty x10 = new CConvertibleUnitOfMeasurementProperty("ExportPeriod", this, "_exportPeriod");
			x10.DisplayName = "Period";
			x10.Category = "03_Export";
			x10.Format = "{0:0.##}";
			x10.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
			addProperty(x10);
			CConvertibleUnitOfMeasurementListProperty x11 = new CConvertibleUnitOfMeasurementListProperty("AtGivenTime", this, "_AtGivenTime");
			x11.DisplayName = "AtGivenTime";
			x11.Category = "03_Export";
			x11.Format = "{0:0.##}";
			x11.IsReadOnly = true;
			x11.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
			// x12 is the same instance as x11; only the reference is registered.
			CConvertibleUnitOfMeasurementListProperty x12 = x11;
			addProperty(x12);
			x7 = new CDoubleProperty("AngleOX", this, "_angleOX");
			x7.DisplayName = "AngleOX";
			x7.Category = "03_Export";
			addProperty(x7);
			x7 = new CDoubleProperty("AngleOZ", this, "_angleOZ");
			x7.DisplayName = "AngleOZ";
			x7.Category = "03_Export";
			addProperty(x7);
			// The isoline editor's visibility is later set by onQuantityChanged and its read-only
			// state by onIsAutoScaleChanged.
			x9 = new CIntProperty("IsolineThickness", this, "_IsolineThickness");
			x9.DisplayName = "Толщина изолинии";
			x9.Category = "04_Camera";
			x9.IsVisible = true;
			x9.MinValue = 0.0;
			x9.MaxValue = 20.0;
			addProperty(x9);
			x7 = new CDoubleProperty("CameraShiftX", this, "_cameraShiftX");
			x7.DisplayName = "CameraShiftX";
			x7.Category = "04_Camera";
			x7.IsVisible = false;
			addProperty(x7);
			x7 = new CDoubleProperty("CameraShiftY", this, "_cameraShiftY");
			x7.DisplayName = "CameraShiftY";
			x7.Category = "04_Camera";
			// Only the Y camera shift is shown, as a slider limited to -1..1; the X and Z shifts
			// stay hidden.
			x7.MinValue = -1.0;
			x7.MaxValue = 1.0;
			x7.EditorType = "telraraBaseClasses, telrara.Controls.SliderPropertyEditorWithText";
			addProperty(x7);
			x7 = new CDoubleProperty("CameraShiftZ", this, "_cameraShiftZ");
			x7.DisplayName = "CameraShiftZ";
			x7.Category = "04_Camera";
			x7.IsVisible = false;
			addProperty(x7);
			x8 = new CBoolProperty("IsShowRulers", this, "_isShowRulers");
			x8.DisplayName = "Ruler";
			x8.Category = "05_Additional";
			addProperty(x8);
			x8 = new CBoolProperty("IsShowSensors", this, "_isShowSensors");
			x8.DisplayName = "Sensors";
			x8.Category = "05_Additional";
			addProperty(x8);
			x8 = new CBoolProperty("IsClip", this, "_isClip");
			x8.DisplayName = "Clip";
			x8.Category = "05_Additional";
			x8.IsVisible = false;
			addProperty(x8);
			x9 = new CIntProperty("SLCFIndex", this, "_SLCFIndex");
			x9.DisplayName = "SLCFIndex";
			x9.Category = "06_Axis";
			x9.IsVisible = false;
			addProperty(x9);
			// The method list is read-only in the editor but still carries a user-change handler
			// that updates which coordinate editors are visible.
			x6 = new CStringListProperty("GSliceMethod", this, "_GSliceMethod");
			x6.DisplayName = "GSliceMethod";
			x6.Category = "06_GSLICE";
			x6.IsReadOnly = true;
			x6.WidthEditField = 260.0;
			list = new List<string>();
			list.Add(LocalizerBus.getL("GSliceOrthogonalMethod"));
			list.Add(LocalizerBus.getL("GSliceByPointAndTwoPointsMethod"));
			list.Add(LocalizerBus.getL("GSliceThreePointsMethod"));
			x6.Items = list;
			x6.setOnChangedByUser(onGSliceMethodChanged);
			addProperty(x6);
			// Set through the property setter so it goes through setPropertyValue; the
			// onGSliceMethodChanged call at the end of initialize then shows the orthogonal group.
			GSliceMethod = LocalizerBus.getL("GSliceOrthogonalMethod");
			x7 = new CDoubleProperty("SurfacePositionX", this, "_SurfacePositionX");
			x7.DisplayName = "X";
			x7.Category = "06_GSLICE";
			x7.IsVisible = true;
			addProperty(x7);
			// Every slice position or visibility edit sends bus message 4098, the same code
			// onAxisNameChanged sends.
			getProperty("SurfacePositionX").setOnChangedByUser(delegate
			{
				MessageBus.sendMessage(4098);
			});
			x7 = new CDoubleProperty("SurfacePositionY", this, "_SurfacePositionY");
			x7.DisplayName = "Y";
			x7.Category = "06_GSLICE";
			x7.IsVisible = true;
			addProperty(x7);
			getProperty("SurfacePositionY").setOnChangedByUser(delegate
			{
				MessageBus.sendMessage(4098);
			});
			x7 = new CDoubleProperty("SurfacePositionZ", this, "_SurfacePositionZ");
			x7.DisplayName = "Z";
			x7.Category = "06_GSLICE";
			x7.IsVisible = true;
			addProperty(x7);
			getProperty("SurfacePositionZ").setOnChangedByUser(delegate
			{
				MessageBus.sendMessage(4098);
			});
			// PropertyLinkedName pairs this checkbox with the X position editor; the narrow width
			// applies only to the X checkbox.
			x8 = new CBoolProperty("SurfaceVisibleX", this, "_SurfaceVisibleX");
			x8.Category = "06_GSLICE";
			x8.PropertyLinkedName = "SurfacePositionX";
			x8.IsVisible = true;
			x8.MinWidthEditField = 20.0;
			x8.WidthEditField = 20.0;
			addProperty(x8);
			// After notifying, re-evaluates which position editors are read-only; the Y and Z
			// checkboxes below do the same.
			getProperty("SurfaceVisibleX").setOnChangedByUser(delegate
			{
				MessageBus.sendMessage(4098);

				OnSurfaceVisibleChanged();
			});
			x8 = new CBoolProperty("SurfaceVisibleY", this, "_SurfaceVisibleY");
			x8.Category = "06_GSLICE";
			x8.PropertyLinkedName = "SurfacePositionY";
			x8.IsVisible = true;
			addProperty(x8);
			getProperty("SurfaceVisibleY").setOnChangedByUser(delegate
			{
				MessageBus.sendMessage(4098);

				OnSurfaceVisibleChanged();
			});
			x8 = new CBoolProperty("SurfaceVisibleZ", this, "_SurfaceVisibleZ");
			x8.Category = "06_GSLICE";
			x8.PropertyLinkedName = "SurfacePositionZ";
			x8.IsVisible = true;
			addProperty(x8);
			getProperty("SurfaceVisibleZ").setOnChangedByUser(delegate
			{
				MessageBus.sendMessage(4098);

				OnSurfaceVisibleChanged();
			});
			// The six bounds are hidden; their setters push the values into the position editors'
			// Min/Max.
			x7 = new CDoubleProperty("XMin", this, "_XMin");
			x7.DisplayName = "XMin";
			x7.Category = "06_GSLICE";
			x7.IsVisible = false;
			addProperty(x7);
			x7 = new CDoubleProperty("XMax", this, "_XMax");
			x7.DisplayName = "XMax";
			x7.Category = "06_GSLICE";
			x7.IsVisible = false;
			addProperty(x7);
			x7 = new CDoubleProperty("YMin", this, "_YMin");
			x7.DisplayName = "YMin";
			x7.Category = "06_GSLICE";
			x7.IsVisible = false;
			addProperty(x7);
			x7 = new CDoubleProperty("YMax", this, "_YMax");
			x7.DisplayName = "YMax";
			x7.Category = "06_GSLICE";
			x7.IsVisible = false;
			addProperty(x7);
			x7 = new CDoubleProperty("ZMin", this, "_ZMin");
			x7.DisplayName = "ZMin";
			x7.Category = "06_GSLICE";
			x7.IsVisible = false;
			addProperty(x7);
			x7 = new CDoubleProperty("ZMax", this, "_ZMax");
			x7.DisplayName = "ZMax";
			x7.Category = "06_GSLICE";
			x7.IsVisible = false;
			addProperty(x7);
			// Scale settings are grouped under 02_GSLICE, separate from the 06_GSLICE geometry
			// editors.
			x8 = new CBoolProperty("IsInvertAxis", this, "_isInvertAxis");
			x8.DisplayName = "InvertAxis";
			x8.Category = "02_GSLICE";
			addProperty(x8);
			x8 = new CBoolProperty("IsAutoScale", this, "_isAutoScale");
			x8.DisplayName = "AutoScale";
			x8.Category = "02_GSLICE";
			// Toggling autoscale switches the manual min/max and isoline editors between editable
			// and read-only.
			x8.setOnChangedByUser(onIsAutoScaleChanged);
			addProperty(x8);
			x7 = new CDoubleProperty("AxisMinValue", this, "_axisMinValue");
			x7.DisplayName = "MinValue";
			x7.Category = "02_GSLICE";
			addProperty(x7);
			x7 = new CDoubleProperty("AxisMaxValue", this, "_axisMaxValue");
			x7.DisplayName = "MaxValue";
			x7.Category = "02_GSLICE";
			addProperty(x7);
			// Bound to the three-element list; the same editor type is used for the three plane
			// points below.
			CDoubleCoordinates3DProperty x13 = new CDoubleCoordinates3DProperty("GSlicePosition", this, "_GSlicePosition");
			x13.DisplayName = "Point";
			x13.Category = "06_GSLICE";
			x13.IsVisible = true;
			x13.WidthEditField = 70.0;
			addProperty(x13);
			x7 = new CDoubleProperty("GSliceAzimuth", this, "_GSliceAzimuth");
			x7.DisplayName = "Azimuth";
			x7.Category = "06_GSLICE";
			addProperty(x7);
			x7 = new CDoubleProperty("GSliceElevation", this, "_GSliceElevation");
			x7.DisplayName = "Elevation";
			x7.Category = "06_GSLICE";
			addProperty(x7);
			CDoubleCoordinates3DProperty x14 = new CDoubleCoordinates3DProperty("GSlicePoint1", this, "_GSlicePoint1");
			x14.DisplayName = "Point";
			x14.Category = "06_GSLICE";
			x14.IsVisible = true;
			x14.WidthEditField = 70.0;
			addProperty(x14);
			CDoubleCoordinates3DProperty x15 = new CDoubleCoordinates3DProperty("GSlicePoint2", this, "_GSlicePoint2");
			x15.DisplayName = "Point";
			x15.Category = "06_GSLICE";
			x15.IsVisible = true;
			x15.WidthEditField = 70.0;
			addProperty(x15);
			CDoubleCoordinates3DProperty x16 = new CDoubleCoordinates3DProperty("GSlicePoint3", this, "_GSlicePoint3");
			x16.DisplayName = "Point";
			x16.Category = "06_GSLICE";
			x16.IsVisible = true;
			x16.WidthEditField = 70.0;
			addProperty(x16);
			// Applies the visibility rules once for the freshly initialized values;
			// onAxisNameChanged runs after onGSliceMethodChanged, so when _axisName matches one of
			// its cases, its choice of position editors wins.
			onGSliceMethodChanged(null);
			onDefineCountMethodChanged(null);
			onIsAutoScaleChanged(null);
			onAxisNameChanged(null);
			onQuantityChanged(null);
		}

		/// <summary>
		/// Editors used by the point-and-angles slice method; names must match those registered in
		/// initialize.
		/// </summary>
		private List<IProperty> GetGSlicePointAndTwoAngleProperties()
		{
			return new List<IProperty>
			{
				getProperty("GSlicePosition"),
				getProperty("GSliceAzimuth"),
				getProperty("GSliceElevation")
			};
		}

		/// <summary>
		/// Editors used by the three-points slice method.
		/// </summary>
		private List<IProperty> GetGSliceThreePointsProperties()
		{
			return new List<IProperty>
			{
				getProperty("GSlicePoint1"),
				getProperty("GSlicePoint2"),
				getProperty("GSlicePoint3")
			};
		}

		/// <summary>
		/// Editors used by the orthogonal slice method: the three positions and their visibility
		/// checkboxes.
		/// </summary>
		private List<IProperty> GetGSliceOrthogonalProperties()
		{
			return new List<IProperty>
			{
				getProperty("SurfacePositionX"),
				getProperty("SurfacePositionY"),
				getProperty("SurfacePositionZ"),
				getProperty("SurfaceVisibleX"),
				getProperty("SurfaceVisibleY"),
				getProperty("SurfaceVisibleZ")
			};
		}

		/// <summary>
		/// Shows only the group matching GSliceMethod; if the stored text matches none of the
		/// localized method names, for example after a language change, all three groups are
		/// hidden.
		/// </summary>
		private void onGSliceMethodChanged(object obj)
		{
			bool GSliceOrthogonalPropertiesIsVisible = GSliceMethod == LocalizerBus.getL("GSliceOrthogonalMethod");
			bool GSlicePointAndTwoAnglePropertiesIsVisible = GSliceMethod == LocalizerBus.getL("GSliceByPointAndTwoPointsMethod");
			bool GSliceThreePointsPropertiesIsVisible = GSliceMethod == LocalizerBus.getL("GSliceThreePointsMethod");

			GetGSliceOrthogonalProperties().ForEach(delegate(IProperty p)
			{
				p.IsVisible = GSliceOrthogonalPropertiesIsVisible;
			});
			GetGSlicePointAndTwoAngleProperties().ForEach(delegate(IProperty p)
			{
				p.IsVisible = GSlicePointAndTwoAnglePropertiesIsVisible;
			});
			GetGSliceThreePointsProperties().ForEach(delegate(IProperty p)
			{
				p.IsVisible = GSliceThreePointsPropertiesIsVisible;
			});
			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		/// <summary>
		/// A position is editable only while its slice is visible; with SurfaceVisibleY false,
		/// SurfacePositionY becomes read-only.
		/// </summary>
		private void OnSurfaceVisibleChanged()
		{
			getProperty("SurfacePositionX").IsReadOnly = !_SurfaceVisibleX;
			getProperty("SurfacePositionY").IsReadOnly = !_SurfaceVisibleY;
			getProperty("SurfacePositionZ").IsReadOnly = !_SurfaceVisibleZ;

			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		/// <summary>
		/// Copies the six bounds into the editors' limits, so with XMin 0 and XMax 10 the X
		/// position editor accepts 0..10; each bound setter and afterLoad call it.
		/// </summary>
		private void OnSurfaceXBChanged()
		{
			CDoubleProperty CDP_SurfacePositionX = getProperty("SurfacePositionX") as CDoubleProperty;
			CDoubleProperty CDP_SurfacePositionY = getProperty("SurfacePositionY") as CDoubleProperty;
			CDoubleProperty CDP_SurfacePositionZ = getProperty("SurfacePositionZ") as CDoubleProperty;
			CDP_SurfacePositionX.MinValue = XMin;
			CDP_SurfacePositionX.MaxValue = XMax;
			CDP_SurfacePositionY.MinValue = YMin;
			CDP_SurfacePositionY.MaxValue = YMax;
			CDP_SurfacePositionZ.MinValue = ZMin;
			CDP_SurfacePositionZ.MaxValue = ZMax;
		}

		/// <summary>
		/// Recomputes visibility, read-only flags and editor limits from the loaded field values;
		/// onAxisNameChanged is not part of this pass.
		/// </summary>
		public override void afterLoad()
		{
			base.afterLoad();
			onGSliceMethodChanged(null);
			onDefineCountMethodChanged(null);
			onIsAutoScaleChanged(null);
			onQuantityChanged(null);
			OnSurfaceXBChanged();
			OnSurfaceVisibleChanged();
		}

		/// <summary>
		/// The manual min and max and the isoline thickness can be edited only while autoscale is
		/// off.
		/// </summary>
		private void onIsAutoScaleChanged(object args)
		{
			setPropertyReadOnly("AxisMinValue", _isAutoScale);
			setPropertyReadOnly("AxisMaxValue", _isAutoScale);
			setPropertyReadOnly("IsolineThickness", _isAutoScale);
			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		/// <summary>
		/// Shows exactly one of the three frame-count editors; if _defineCountMethod matches none
		/// of the localized names, visibility is left as it was and only the view refresh is sent.
		/// </summary>
		private void onDefineCountMethodChanged(object args)
		{
			if (isUsePeriod())
			{
				setPropertyVisible("ExportPeriod", newIsVisible: true);
				setPropertyVisible("TimeStepCount", newIsVisible: false);
				setPropertyVisible("AtGivenTime", newIsVisible: false);
			}
			else if (isUseUser())
			{
				setPropertyVisible("TimeStepCount", newIsVisible: true);
				setPropertyVisible("ExportPeriod", newIsVisible: false);
				setPropertyVisible("AtGivenTime", newIsVisible: false);
			}
			else if (isUseGivenTime())
			{
				setPropertyVisible("AtGivenTime", newIsVisible: true);
				setPropertyVisible("TimeStepCount", newIsVisible: false);
				setPropertyVisible("ExportPeriod", newIsVisible: false);
			}
			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		/// <summary>
		/// The isoline editor is shown only when IsIsolineVisible is true for the current quantity.
		/// </summary>
		private void onQuantityChanged(object args)
		{
			setPropertyVisible("IsolineThickness", IsIsolineVisible);
			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		/// <summary>
		/// Decided by CalcRiskUtils.IsSurfaceForCalcRisk for the current Quantity string.
		/// </summary>
		public bool IsIsolineVisible => CalcRiskUtils.IsSurfaceForCalcRisk(Quantity);

		/// <summary>
		/// Shows only the position editor for the axis named by _axisName; for any other value,
		/// including the empty default, visibility is unchanged and only the two messages are sent.
		/// </summary>
		private void onAxisNameChanged(object args)
		{
			if (_axisName == "PBX")
			{
				setPropertyVisible("SurfacePositionX", newIsVisible: true);
				setPropertyVisible("SurfacePositionY", newIsVisible: false);
				setPropertyVisible("SurfacePositionZ", newIsVisible: false);
			}
			else if (_axisName == "PBY")
			{
				setPropertyVisible("SurfacePositionX", newIsVisible: false);
				setPropertyVisible("SurfacePositionY", newIsVisible: true);
				setPropertyVisible("SurfacePositionZ", newIsVisible: false);
			}
			else if (_axisName == "PBZ")
			{
				setPropertyVisible("SurfacePositionX", newIsVisible: false);
				setPropertyVisible("SurfacePositionY", newIsVisible: false);
				setPropertyVisible("SurfacePositionZ", newIsVisible: true);
			}
			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
			MessageBus.sendMessage(4098);
		}

		public override bool isCreatable()
		{
			return true;
		}

		/// <summary>
		/// The default object name comes from LocalizerBus, so it follows the current language.
		/// </summary>
		public override string getDefaultName()
		{
			return LocalizerBus.getL("FDSSurface");
		}

		/// <summary>
		/// Returns null for a null object; otherwise asks the object for its IFDSSurfaceGroup,
		/// which serves as the parent of this surface.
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
		/// Change notifications are switched off while the settings are copied and switched back on
		/// before returning, so the copy does not fire a notification per field.
		/// </summary>
		public override object cloneSelf()
		{
			IFDS3DSurface iFDS3DSurface = base.cloneSelf() as IFDS3DSurface;
			iFDS3DSurface.IsChangeNotificationEnabled = false;
			iFDS3DSurface.FDSObjectId = FDSObjectId;
			iFDS3DSurface.SF_FileName = _SF_FileName;
			iFDS3DSurface.Quantity = _quantity;
			iFDS3DSurface.AxisMinValue = _axisMinValue;
			iFDS3DSurface.AxisMaxValue = _axisMaxValue;
			iFDS3DSurface.SurfacePositionX = SurfacePositionX;
			iFDS3DSurface.SurfacePositionY = SurfacePositionY;
			iFDS3DSurface.SurfacePositionZ = SurfacePositionZ;
			iFDS3DSurface.ExportPeriod = ExportPeriod;
			iFDS3DSurface.AtGivenTime = AtGivenTime;
			iFDS3DSurface.TimeStepCount = _timeStepCount;
			iFDS3DSurface.SLCFIndex = SLCFIndex;
			iFDS3DSurface.IsCellCentered = IsCellCentered;
			// The frame-count method is written through its property's setValue, since the
			// interface assignments below do not include it.
			iFDS3DSurface.getProperty("DefineCountMethod").setValue(_defineCountMethod);
			iFDS3DSurface.GSliceMethod = GSliceMethod;
			iFDS3DSurface.GSliceAzimuth = GSliceAzimuth;
			iFDS3DSurface.GSliceElevation = GSliceElevation;
			// These coordinate setters write list elements directly, so they raise no
			// notifications even when notifications are enabled.
			iFDS3DSurface.GSlicePositionX = GSlicePositionX;
			iFDS3DSurface.GSlicePositionY = GSlicePositionY;
			iFDS3DSurface.GSlicePositionZ = GSlicePositionZ;
			iFDS3DSurface.GSlicePoint1X = GSlicePoint1X;
			iFDS3DSurface.GSlicePoint1Y = GSlicePoint1Y;
			iFDS3DSurface.GSlicePoint1Z = GSlicePoint1Z;
			iFDS3DSurface.GSlicePoint2X = GSlicePoint2X;
			iFDS3DSurface.GSlicePoint2Y = GSlicePoint2Y;
			iFDS3DSurface.GSlicePoint2Z = GSlicePoint2Z;
			iFDS3DSurface.GSlicePoint3X = GSlicePoint3X;
			iFDS3DSurface.GSlicePoint3Y = GSlicePoint3Y;
			iFDS3DSurface.GSlicePoint3Z = GSlicePoint3Z;
			iFDS3DSurface.XMin = XMin;
			iFDS3DSurface.XMax = XMax;
			iFDS3DSurface.YMin = YMin;
			iFDS3DSurface.YMax = YMax;
			iFDS3DSurface.ZMin = ZMin;
			iFDS3DSurface.ZMax = ZMax;
			iFDS3DSurface.AngleOX = _angleOX;
			iFDS3DSurface.AngleOZ = _angleOZ;
			iFDS3DSurface.IsAutoScale = _isAutoScale;
			iFDS3DSurface.IsInvertAxis = _isInvertAxis;
			iFDS3DSurface.IsShowRulers = _isShowRulers;
			iFDS3DSurface.IsShowSensors = _isShowSensors;
			iFDS3DSurface.IsClip = _isClip;
			iFDS3DSurface.CameraShiftX = _cameraShiftX;
			iFDS3DSurface.CameraShiftY = _cameraShiftY;
			iFDS3DSurface.CameraShiftZ = _cameraShiftZ;
			iFDS3DSurface.IsChangeNotificationEnabled = true;
			return iFDS3DSurface;
		}

		/// <summary>
		/// Copies rendered images from the prototype's render directory to this clone's. It returns
		/// early, with nothing copied, if the prototype is not an IFDSSurface, either object has no
		/// scenario or FDS file name, no render directory exists, or that directory holds no PNG
		/// files.
		/// </summary>
		public override void replaceClonePrototypeLinks()
		{
			base.replaceClonePrototypeLinks();
			IFDSSurface iFDSSurface = base.ClonePrototypeObject as IFDSSurface;
			if (iFDSSurface == null)
			{
				return;
			}
			IScenario objectCast = iFDSSurface.getObjectCast<IScenario>();
			if (objectCast == null)
			{
				return;
			}
			string fdsFileName = objectCast.FdsFileName;
			if (string.IsNullOrWhiteSpace(fdsFileName))
			{
				return;
			}
			// The render directory sits beside the FDS file; with an FDS file at run\case.fds and
			// render name 0007_TEMP_x1_y0_z2, this gives run\0007_TEMP_x1_y0_z2.
			string text = Path.GetDirectoryName(fdsFileName) + "\\" + iFDSSurface.RenderDirectory;
			if (!Directory.Exists(text))
			{
				// Falls back to the prototype's old-style directory name when the current-style
				// one is missing.
				text = Path.GetDirectoryName(fdsFileName) + "\\" + iFDSSurface.RenderDirectoryOldStyle;
			}
			if (!Directory.Exists(text))
			{
				return;
			}
			IScenario objectCast2 = ((IObject)this).getObjectCast<IScenario>();
			if (objectCast2 == null)
			{
				return;
			}
			string fdsFileName2 = objectCast2.FdsFileName;
			if (string.IsNullOrWhiteSpace(fdsFileName2))
			{
				return;
			}
			string[] files = Directory.GetFiles(text, "*.png");
			if (files.Length == 0)
			{
				return;
			}
			// Uses this clone's own RenderDirectory, which reflects its position and quantity
			// values.
			string text2 = Path.GetDirectoryName(fdsFileName2) + "\\" + RenderDirectory;
			if (!Directory.Exists(text2))
			{
				// A failed directory creation is swallowed; each copy below then fails and is
				// swallowed too.
				try
				{
					Directory.CreateDirectory(text2);
				}
				catch (Exception)
				{
				}
			}
			string[] array = files;
			foreach (string text3 in array)
			{
				string text4 = text2 + "\\" + Path.GetFileName(text3);
				try
				{
					// Existing files with the same name are overwritten, and each failed copy is
					// skipped without stopping the loop.
					File.Copy(text3, text4, overwrite: true);
				}
				catch (Exception)
				{
				}
			}
		}

		public string getDefaultRenderDirectory()
		{
			string text = "";
			IScenario objectCast = ((IObject)this).getObjectCast<IScenario>();
			if (objectCast != null)
			{
				text += objectCast.NumericID.ToString("0000");
			}
			_ = XMin;
			return text + "_" + _quantity + "_" + SurfacePositionForFileName;
		}

		/// <summary>
		/// Same string as the render directory name, so files and directory share one naming rule.
		/// </summary>
		public string getFileSuffix()
		{
			return getDefaultRenderDirectory();
		}

		/// <summary>
		/// The three frame-count predicates compare against localized text and need
		/// _defineCountMethod to be non-null, which initialize ensures.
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
		/// Null labels are ignored; duplicates are kept.
		/// </summary>
		public void addLabel(IFDSSurfaceLabel label)
		{
			if (label != null)
			{
				_labels.Add(label);
			}
		}

		public void removeAllLabels()
		{
			_labels.Clear();
		}

		/// <summary>
		/// Returns a new array, so changing the array does not change the stored list.
		/// </summary>
		public IFDSSurfaceLabel[] getLabels()
		{
			return _labels.ToArray();
		}

		/// <summary>
		/// The three method predicates match GSliceMethod against the current localized names, in
		/// the same way as onGSliceMethodChanged.
		/// </summary>
		public bool IsOrthogonalMethod()
		{
			return GSliceMethod == LocalizerBus.getL("GSliceOrthogonalMethod");
		}

		public bool IsByPointAndTwoPointsMethod()
		{
			return GSliceMethod == LocalizerBus.getL("GSliceByPointAndTwoPointsMethod");
		}

		public bool IsThreePointsMethod()
		{
			return GSliceMethod == LocalizerBus.getL("GSliceThreePointsMethod");
		}

		/// <summary>
		/// Shares the object name field, so setting the id renames the object through the Name
		/// property.
		/// </summary>
		public string FDSObjectId
		{
			get
			{
				return _name;
			}
			set
			{
				setPropertyValue(ref _name, value, "Name");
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
				setPropertyValue(ref _quantity, value, "Quantity");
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

		public bool IsCellCentered
		{
			get
			{
				return _isCellCentered;
			}
			set
			{
				setPropertyValue(ref _isCellCentered, value, "IsCellCentered");
			}
		}

		/// <summary>
		/// Each position is formatted with at most two decimals and prefixed by its axis letter.
		/// </summary>
		public string SurfacePositionForFileName => "x" + CCommonFunctions.ToDoubleString(SurfacePositionX, "0.##") + "_y" + CCommonFunctions.ToDoubleString(SurfacePositionY, "0.##") + "_z" + CCommonFunctions.ToDoubleString(SurfacePositionZ, "0.##");

		/// <summary>
		/// Each bound setter stores the value and then refreshes the position editor limits from
		/// all six bounds.
		/// </summary>
		public double XMin
		{
			get
			{
				return _XMin;
			}
			set
			{
				setPropertyValue(ref _XMin, value, "XMin");
				OnSurfaceXBChanged();
			}
		}

		public double YMin
		{
			get
			{
				return _YMin;
			}
			set
			{
				setPropertyValue(ref _YMin, value, "YMin");
				OnSurfaceXBChanged();
			}
		}

		public double ZMin
		{
			get
			{
				return _ZMin;
			}
			set
			{
				setPropertyValue(ref _ZMin, value, "ZMin");
				OnSurfaceXBChanged();
			}
		}

		public double XMax
		{
			get
			{
				return _XMax;
			}
			set
			{
				setPropertyValue(ref _XMax, value, "XMax");
				OnSurfaceXBChanged();
			}
		}

		public double YMax
		{
			get
			{
				return _YMax;
			}
			set
			{
				setPropertyValue(ref _YMax, value, "YMax");
				OnSurfaceXBChanged();
			}
		}

		public double ZMax
		{
			get
			{
				return _ZMax;
			}
			set
			{
				setPropertyValue(ref _ZMax, value, "ZMax");
				OnSurfaceXBChanged();
			}
		}

		public double SurfacePositionX
		{
			get
			{
				return _SurfacePositionX;
			}
			set
			{
				setPropertyValue(ref _SurfacePositionX, value, "SurfacePositionX");
			}
		}

		public double SurfacePositionY
		{
			get
			{
				return _SurfacePositionY;
			}
			set
			{
				setPropertyValue(ref _SurfacePositionY, value, "SurfacePositionY");
			}
		}

		public double SurfacePositionZ
		{
			get
			{
				return _SurfacePositionZ;
			}
			set
			{
				setPropertyValue(ref _SurfacePositionZ, value, "SurfacePositionZ");
			}
		}

		public bool SurfaceVisibleX
		{
			get
			{
				return _SurfaceVisibleX;
			}
			set
			{
				setPropertyValue(ref _SurfaceVisibleX, value, "SurfaceVisibleX");
			}
		}

		public bool SurfaceVisibleY
		{
			get
			{
				return _SurfaceVisibleY;
			}
			set
			{
				setPropertyValue(ref _SurfaceVisibleY, value, "SurfaceVisibleY");
			}
		}

		public bool SurfaceVisibleZ
		{
			get
			{
				return _SurfaceVisibleZ;
			}
			set
			{
				setPropertyValue(ref _SurfaceVisibleZ, value, "SurfaceVisibleZ");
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
				setPropertyValue(ref _isInvertAxis, value, "IsInvertAxis");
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
				// Reruns the read-only pass so code-driven changes update the editors as user
				// edits do.
				setPropertyValue(ref _isAutoScale, value, "IsAutoScale");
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
				setPropertyValue(ref _axisMinValue, value, "AxisMinValue");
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
				setPropertyValue(ref _axisMaxValue, value, "AxisMaxValue");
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
				setPropertyValue(ref _timeStepCount, value, "TimeStepCount");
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
				setPropertyValue(ref _exportPeriod, value, "ExportPeriod");
			}
		}

		/// <summary>
		/// The setter stores the list given to it through setPropertyValue.
		/// </summary>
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
		/// Always derived from getDefaultRenderDirectory; assigned values are discarded.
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

		public double AngleOX
		{
			get
			{
				return _angleOX;
			}
			set
			{
				setPropertyValue(ref _angleOX, value, "AngleOX");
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
				setPropertyValue(ref _angleOZ, value, "AngleOZ");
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
				setPropertyValue(ref _isShowRulers, value, "IsShowRulers");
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
				setPropertyValue(ref _isShowSensors, value, "IsShowSensors");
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
				setPropertyValue(ref _isClip, value, "IsClip");
			}
		}

		/// <summary>
		/// Fixed-value flags: each getter returns a constant and its setter discards the value.
		/// </summary>
		public bool IsShowTimeBar
		{
			get
			{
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
				setPropertyValue(ref _cameraShiftX, value, "CameraShiftX");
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
				setPropertyValue(ref _cameraShiftY, value, "CameraShiftY");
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
				setPropertyValue(ref _cameraShiftZ, value, "CameraShiftZ");
			}
		}

		public bool IsNeedUpdateSMVFile
		{
			get
			{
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
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// These two autoscale values, IsShowColorBar and IsolineThickness write their fields
		/// directly, so no property notification is raised.
		/// </summary>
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
				setPropertyValue(ref _SLCFIndex, value, "SLCFIndex");
			}
		}

		/// <summary>
		/// For the three-points method, PlaneHelper.GetABC derives a plane from the three points
		/// and supplies the output point and the two angles phi and psi; for the other methods, the
		/// stored position and angles are returned unchanged.
		/// </summary>
		public void GetGSlicePosition(out double GSlicePositionX, out double GSlicePositionY, out double GSlicePositionZ, out double GSliceAzimuth, out double GSliceElevation)
		{
			if (GSliceMethod == LocalizerBus.getL("GSliceThreePointsMethod"))
			{
				PlaneHelper.GetABC(new Point3D(GSlicePoint1X, GSlicePoint1Y, GSlicePoint1Z), new Point3D(GSlicePoint2X, GSlicePoint2Y, GSlicePoint2Z), new Point3D(GSlicePoint3X, GSlicePoint3Y, GSlicePoint3Z), out var a, out var b, out var c, out var phi, out var psi, out var createdPoint);
				PlaneHelper.GetPhi(a, b, c);
				PlaneHelper.GetPsi(a, b, c);
				GSlicePositionX = createdPoint.X;
				GSlicePositionY = createdPoint.Y;
				GSlicePositionZ = createdPoint.Z;
				GSliceAzimuth = phi;
				GSliceElevation = psi;
			}
			else
			{
				GSlicePositionX = this.GSlicePositionX;
				GSlicePositionY = this.GSlicePositionY;
				GSlicePositionZ = this.GSlicePositionZ;
				GSliceAzimuth = this.GSliceAzimuth;
				GSliceElevation = this.GSliceElevation;
			}
		}

		/// <summary>
		/// Changing the method through this setter does not by itself rerun the visibility pass;
		/// onGSliceMethodChanged runs from the user-change hook, initialize and afterLoad.
		/// </summary>
		public string GSliceMethod
		{
			get
			{
				return _GSliceMethod;
			}
			set
			{
				setPropertyValue(ref _GSliceMethod, value, "GSliceMethod");
			}
		}

		/// <summary>
		/// Reads and writes element 0 of the shared position list; the Y and Z accessors below use
		/// elements 1 and 2.
		/// </summary>
		public double GSlicePositionX
		{
			get
			{
				return _GSlicePosition[0];
			}
			set
			{
				_GSlicePosition[0] = value;
			}
		}

		public double GSlicePositionY
		{
			get
			{
				return _GSlicePosition[1];
			}
			set
			{
				_GSlicePosition[1] = value;
			}
		}

		public double GSlicePositionZ
		{
			get
			{
				return _GSlicePosition[2];
			}
			set
			{
				_GSlicePosition[2] = value;
			}
		}

		public double GSliceAzimuth
		{
			get
			{
				return _GSliceAzimuth;
			}
			set
			{
				setPropertyValue(ref _GSliceAzimuth, value, "GSliceAzimuth");
			}
		}

		public double GSliceElevation
		{
			get
			{
				return _GSliceElevation;
			}
			set
			{
				setPropertyValue(ref _GSliceElevation, value, "GSliceElevation");
			}
		}

		/// <summary>
		/// The point accessors write list elements directly and raise no notification.
		/// </summary>
		public double GSlicePoint1X
		{
			get
			{
				return _GSlicePoint1[0];
			}
			set
			{
				_GSlicePoint1[0] = value;
			}
		}

		public double GSlicePoint1Y
		{
			get
			{
				return _GSlicePoint1[1];
			}
			set
			{
				_GSlicePoint1[1] = value;
			}
		}

		public double GSlicePoint1Z
		{
			get
			{
				return _GSlicePoint1[2];
			}
			set
			{
				_GSlicePoint1[2] = value;
			}
		}

		public double GSlicePoint2X
		{
			get
			{
				return _GSlicePoint2[0];
			}
			set
			{
				_GSlicePoint2[0] = value;
			}
		}

		public double GSlicePoint2Y
		{
			get
			{
				return _GSlicePoint2[1];
			}
			set
			{
				_GSlicePoint2[1] = value;
			}
		}

		public double GSlicePoint2Z
		{
			get
			{
				return _GSlicePoint2[2];
			}
			set
			{
				_GSlicePoint2[2] = value;
			}
		}

		public double GSlicePoint3X
		{
			get
			{
				return _GSlicePoint3[0];
			}
			set
			{
				_GSlicePoint3[0] = value;
			}
		}

		public double GSlicePoint3Y
		{
			get
			{
				return _GSlicePoint3[1];
			}
			set
			{
				_GSlicePoint3[1] = value;
			}
		}

		public double GSlicePoint3Z
		{
			get
			{
				return _GSlicePoint3[2];
			}
			set
			{
				_GSlicePoint3[2] = value;
			}
		}
	}
}
