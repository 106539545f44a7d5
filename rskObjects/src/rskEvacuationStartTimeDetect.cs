using telrara.Info;
using telrara;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using telrara.Objects.Properties;
using telrara.Utils;
using rsk.Controls;
using rsk.Exceptions;
using rsk.Info;
using rsk.Objects.Properties;
using rsk.Objects.Properties.ConvertibleUnits;
using rsk.VELBELIA;
using rsk.VELBELIA.EffectiveDiameterFinder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace rsk.Objects
{
	/// <summary>
	/// Объект определения времени эвакуации людей
	/// </summary>
	public class rskEvacuationStartTimeDetect : rskVELBELIAChart, IEvacuationStartTimeDetect
	{
		/// <summary>
		/// Можжество свойств скрытия и отображения 
		/// </summary>
		private List<IProperty> _show_hide_properties;

		/// <summary>
		/// Можжество свойств методики промышленных объектов
		/// </summary>
		private List<IProperty> _industrial_properties;

		/// <summary>
		/// Можжество свойств пороговых значений параметров 
		/// </summary>
		private List<IProperty> _threshold_value_properties;

		/// <summary>
		/// Можжество свойств максимальных расстояний между пожарными извещателями 
		/// </summary>
		private List<IProperty> _maximum_distance_between_fire_detectors_properties;

		/// <summary>
		/// Можжество свойств расстояний между пожарными извещателями если указаны максимальные расстояния между пожарными извещателями 
		/// </summary>
		private List<IProperty> _area_properties;

		/// <summary>
		/// Можжество свойств времени инертности системы обнаружения пожара 
		/// </summary>
		private List<IProperty> _tinert_properties;

		/// <summary>
		/// Можжество свойств радиуса зоны контроля 
		/// </summary>
		private List<IProperty> _radiuscontrolzone_properties;

		/// <summary>
		/// Здание оборудовано системой оповещения людей при пожаре (Да-Нет)
		/// </summary>
		private bool _BuildingIsEquippedAPS_SOUE;

		/// <summary>
		/// Поверхность FDS для <see cref="DetectorType"/> PointOptoelectronicSmokeDetector, MaximumHeatDetector, DifferentialHeatDetector, MaximumDifferentialHeatDetector или SmokeAspirationDetector
		/// </summary>
		protected IFDSSurface _FDSSurface;

		/// <summary>
		/// Устройство FDS для <see cref="DetectorType"/> LinearSmokeDetector
		/// </summary>
		protected IFDSDevice _FDSDevice;

		/// <summary>
		/// Тип пожарного извещателя
		/// </summary>
		private string _DetectorType;

		/// <summary>
		/// Класс аспирационного извещателя
		/// </summary>
		private string _SmokeAspirationDetectorClass;

		/// <summary>
		/// Пороговое значение точки помещения для PointOptoelectronicSmokeDetector
		/// </summary>
		private double _ThresholdValue_PointOptoelectronicSmokeDetector;

		/// <summary>
		/// Пороговое значение точки помещения для MaximumHeatDetector
		/// </summary>
		private double _ThresholdValue_MaximumHeatDetector;

		/// <summary>
		/// Пороговое значение точки помещения для DifferentialHeatDetector
		/// </summary>
		private double _ThresholdValue_DifferentialHeatDetector;

		/// <summary>
		/// Пороговое значение точки помещения для MaximumDifferentialHeatDetector
		/// </summary>
		private double _ThresholdValue_MaximumDifferentialHeatDetector;

		/// <summary>
		/// Пороговое значение точки помещения для MaximumDifferentialHeatDetector
		/// </summary>
		private double _ThresholdValueT_MaximumDifferentialHeatDetector;

		/// <summary>
		/// Пороговое значение точки помещения для SmokeAspirationDetector - класс A
		/// </summary>
		private double _ThresholdValueA_SmokeAspirationDetector;

		/// <summary>
		/// Пороговое значение точки помещения для SmokeAspirationDetector - класс B
		/// </summary>
		private double _ThresholdValueB_SmokeAspirationDetector;

		/// <summary>
		/// Пороговое значение точки помещения для SmokeAspirationDetector - класс C
		/// </summary>
		private double _ThresholdValueC_SmokeAspirationDetector;

		/// <summary>
		/// Пороговое значение точки помещения для CO_GasDetector
		/// </summary>
		private double _ThresholdValue_CO_GasDetector;

		/// <summary>
		/// Пороговое значение точки помещения для SprinklerAUP
		/// </summary>
		private double _ThresholdValue_SprinklerAUP;

		/// <summary>
		/// Пороговое значение точки помещения для LinearSmokeDetector
		/// </summary>
		private double _ThresholdValue_LinearSmokeDetector;

		/// <summary>
		/// Параметр максимального расстояния между пожарными извещателями или размер области (Расстояние или Площадь)
		/// </summary>
		private string _MaximumDistanceOrArea;

		/// <summary>
		/// Площадь для <see cref="MaximumDistanceOrArea"/> - Площадь
		/// </summary>
		private double _Area_If_MaximumDistanceOrArea_Equal_Area;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для PointOptoelectronicSmokeDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector = double.NaN;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для MaximumHeatDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_MaximumHeatDetector = double.NaN;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для DifferentialHeatDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector = double.NaN;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для MaximumDifferentialHeatDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector = double.NaN;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для SmokeAspirationDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector = double.NaN;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для CO_GasDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_CO_GasDetector = double.NaN;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для SprinklerAUP (расчётное значение)
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_SprinklerAUP = double.NaN;

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для LinearSmokeDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_LinearSmokeDetector = double.NaN;

		/// <summary>
		/// Максимальная площадь контролируемая одним пожарным извещателем, м2 для PointOptoelectronicSmokeDetector
		/// </summary>
		private double _MaximumDistanceBetweenFireDetectors_FieldArea = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для PointOptoelectronicSmokeDetector
		/// </summary>
		private double _Area_PointOptoelectronicSmokeDetector = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для MaximumHeatDetector
		/// </summary>
		private double _Area_MaximumHeatDetector = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для DifferentialHeatDetector
		/// </summary>
		private double _Area_DifferentialHeatDetector = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для MaximumDifferentialHeatDetector
		/// </summary>
		private double _Area_MaximumDifferentialHeatDetector = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для SmokeAspirationDetector
		/// </summary>
		private double _Area_SmokeAspirationDetector = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для CO_GasDetector
		/// </summary>
		private double _Area_CO_GasDetector = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для SprinklerAUP
		/// </summary>
		private double _Area_SprinklerAUP = double.NaN;

		/// <summary>
		/// Владеющая площадь, м2 для LinearSmokeDetector
		/// </summary>
		private double _Area_LinearSmokeDetector = double.NaN;

		/// <summary>
		/// Время достижения порогового значения срабатывания пожарного извещателя, с
		/// </summary>
		private double _TimeReachThresholdValue;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для PointOptoelectronicSmokeDetector
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для MaximumHeatDetector
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для DifferentialHeatDetector
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для MaximumDifferentialHeatDetector
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SmokeAspirationDetector - класс A
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SmokeAspirationDetector - класс B
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SmokeAspirationDetector - класс C
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для CO_GasDetector
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SprinklerAUP
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для LinearSmokeDetector
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector;

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для FlameDetector
		/// </summary>
		private double _DelayTimeInertiaOfFireDetectionSystem_FlameDetector;

		/// <summary>
		/// Время задержки, связанное с задержкой оповещения людей при пожаре, с
		/// </summary>
		private double _DelayTimeAlertingPeopleCaseOfFire;

		/// <summary>
		/// Время надевания и включения в средства индивидуальной защиты органов дыхания
		/// </summary>
		private double _Tsizod;


		/// <summary>
		/// Время проведения предварительных действий, предшествующих началу эвакуации
		/// </summary>
		private CReadOnlyPropertyValue<string> _TimePreliminaryActionsPrecedingStartOfEvacuation;

		/// <summary>
		/// Время начала эвакуации, с
		/// </summary>
		private double _EvacuationStartTime = double.NaN;

		/// <summary>
		/// Площадь в помещении, м2
		/// </summary>
		private double _RoomArea;

		/// <summary>
		/// Высота помещения, м.
		/// </summary>
		private double _RoomHeight;

		/// <summary>
		/// Количество извещателей на расчётное число точек помещения согласно регламенту 314-ФЗ
		/// </summary>
		private string _FireAlarms;

		/// <summary>
		/// Выбор контроля каждой точки помещения одним или двумя извещателями
		/// </summary>
		private string _PointControlsFireAlarms;

		/// <summary>
		/// Радиус зоны контроля. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone = double.NaN;

		/// <summary>
		/// Радиус зоны контроля для PointOptoelectronicSmokeDetector. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_PointOptoelectronicSmokeDetector = 6.4;

		/// <summary>
		/// Радиус зоны контроля для MaximumHeatDetector. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_MaximumHeatDetector = 3.5;

		/// <summary>
		/// Радиус зоны контроля для DifferentialHeatDetector. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_DifferentialHeatDetector = 3.5;

		/// <summary>
		/// Радиус зоны контроля для MaximumDifferentialHeatDetector. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_MaximumDifferentialHeatDetector = 3.5;

		/// <summary>
		/// Радиус зоны контроля для SmokeAspirationDetector. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_SmokeAspirationDetector = 6.4;

		/// <summary>
		/// Радиус зоны контроля для CO_GasDetector. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_CO_GasDetector = 6.4;

		/// <summary>
		/// Радиус зоны контроля для SprinklerAUP. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_SprinklerAUP = 3.5;

		/// <summary>
		/// Радиус зоны контроля для LinearSmokeDetector. Расчетное значение.
		/// </summary>
		private double _RadiusControlZone_LinearSmokeDetector = 6.4;

		/// <summary>
		/// Максимальное расстояние между потенциально удаленными друг от друга точками горения, м.
		/// </summary>
		private double _MaxDistance;

		/// <summary>
		/// Разделитель для подсчета 2 и более
		/// </summary>
		private int _Separator;

		/// <summary>
		/// Рисунок сечения поля
		/// </summary>
		protected System.Drawing.Bitmap _Image = null;

		/// <summary>
		/// Прорисовка объекта в модели дерева
		/// </summary>
		public override void initialize()
		{
			// The chart axis properties fetched below with getProperty (IsXAutoScale, XMinValue
			// and the rest) come from the base setup, so this call has to come first.
			base.initialize();
			// The Name property may be missing, hence the null check; only the width of its edit
			// field is changed.
			IProperty nameProperty = getProperty("Name");
			if (nameProperty != null)
				nameProperty.WidthEditField = 250;

            setCanBeDeleted(false);

			// CheckBox Здание оборудовано системой оповещения людей при пожаре
			addProperty(new CBoolProperty("BuildingIsEquippedAPS_SOUE", this, "_BuildingIsEquippedAPS_SOUE")
			{
				DisplayName = "BuildingIsEquippedAPS_SOUE",
				Category = "00_Identification"
			});
			// This checkbox controls most of the object's visibility: onIsEquippedChanged shows or
			// hides every property in _show_hide_properties from its value and then reruns the
			// detector-type pass.
			getProperty("BuildingIsEquippedAPS_SOUE").setOnChangedByUser(onIsEquippedChanged);

			// Holds properties that only apply under CalculationMethodic.IndustrialMethodic_NEW;
			// Tsizod is its only member here. onIsEquippedChanged hides its members again when the
			// parent calculation uses another methodic.
			_industrial_properties = new List<IProperty>();

			// helper_z seeds the show/hide group with the six chart scale properties; its list,
			// minus the explicit removals near the end of initialize, becomes
			// _show_hide_properties, so clearing BuildingIsEquippedAPS_SOUE also hides the chart
			// scale controls.
			CGetNewPropertiesHelper helper_z = new CGetNewPropertiesHelper(this);
			helper_z.Add(getProperty("IsXAutoScale"));
			helper_z.Add(getProperty("XMinValue"));
			helper_z.Add(getProperty("XMaxValue"));
			helper_z.Add(getProperty("IsYAutoScale"));
			helper_z.Add(getProperty("YMinValue"));
			helper_z.Add(getProperty("YMaxValue"));

			// helper gathers the inputs whose change makes the computed times stale. After the
			// result, delay, Tprev and Tsizod properties are removed from it, every property it
			// returns gets PropertyOnChange, which clears both computed times and the stored
			// AREA_HRR records.
			CGetNewPropertiesHelper helper = new CGetNewPropertiesHelper(this);
			helper.Add(getProperty("BuildingIsEquippedAPS_SOUE"));

			// Items are stored as localized text, and every later test (visibility, property
			// lookup, surface and device filters) compares _DetectorType with LocalizerBus.getL of
			// a key. The selected value is therefore the localized string, not the key.
			CStringListProperty detectortype_prop = new CStringListProperty("DetectorType", this, "_DetectorType");
			detectortype_prop.DisplayName = "DetectorType";
			detectortype_prop.Category = "02_2EquipmentSettings";
			detectortype_prop.WidthEditField = 260;
			var details_list = new List<object>();
			details_list.Add(LocalizerBus.getL("PointOptoelectronicSmokeDetector"));
			details_list.Add(LocalizerBus.getL("MaximumHeatDetector"));
			details_list.Add(LocalizerBus.getL("SmokeAspirationDetector"));
			details_list.Add(LocalizerBus.getL("CO_GasDetector"));
			details_list.Add(LocalizerBus.getL("SprinklerAUP"));
			details_list.Add(LocalizerBus.getL("LinearSmokeDetector"));
			// FlameDetector has no FDS data source: choosing it hides both pickers, makes the
			// slice preview read-only and fixes the threshold time at 30 s.
			details_list.Add(LocalizerBus.getL("FlameDetector"));
			detectortype_prop.ItemsObject = details_list;
			// A user change reruns the full visibility pass in onDetectorTypeChanged, which also
			// recomputes the field area for the new control radius.
			detectortype_prop.setOnChangedByUser(onDetectorTypeChanged);
			// A new object starts as a point optoelectronic smoke detector, so getSurfacesItems
			// initially offers extinction-coefficient surfaces.
			_DetectorType = LocalizerBus.getL("PointOptoelectronicSmokeDetector");
			addProperty(detectortype_prop);

			// The aspiration class chooses between three class-specific threshold and delay
			// properties. Lookups compare it with the single character just before the first
			// underscore of each name, for example the 'A' in
			// ThresholdValueA_SmokeAspirationDetector.
			detectortype_prop = new CStringListProperty("SmokeAspirationDetectorClass", this, "_SmokeAspirationDetectorClass");
			detectortype_prop.DisplayName = "SmokeAspirationDetectorClass";
			detectortype_prop.Category = "02_2EquipmentSettings";
			detectortype_prop.IsReadOnly = true;
			detectortype_prop.WidthEditField = 260;
			details_list = new List<object>();
			details_list.Add("A");
			details_list.Add("B");
			details_list.Add("C");
			detectortype_prop.ItemsObject = details_list;
			detectortype_prop.setOnChangedByUser(onSmokeAspirationDetectorClassChanged);
			// The default class is the first item, "A".
			_SmokeAspirationDetectorClass = details_list.FirstOrDefault().ToString();
			addProperty(detectortype_prop);

			// The surface picker lists only surfaces fitting the detector type (see
			// getSurfacesItems). Selecting one runs onSelectSurface, which deletes stored AREA_HRR
			// records. It starts hidden, and onDetectorTypeChanged shows it for every type except
			// the linear and flame detectors.
			CComboBoxLinkProperty cb_link_prop = new CComboBoxLinkProperty("FDSSurface", this, "_FDSSurface");
			cb_link_prop.Category = "02_2EquipmentSettings";
			cb_link_prop.DisplayName = "FDSSurface";
			cb_link_prop.WidthEditField = 260;
			cb_link_prop.setGetItemsFunctions(getSurfacesItems);
			cb_link_prop.setOnChangedByUser(onSelectSurface);
			cb_link_prop.IsVisible = false;
			addProperty(cb_link_prop);

			// The device picker is the linear smoke detector's data source. getFDSDevicesItems
			// fills it only for that type, and only with PATH OBSCURATION devices.
			cb_link_prop = new CComboBoxLinkProperty("FDSDevice", this, "_FDSDevice");
			cb_link_prop.Category = "02_2EquipmentSettings";
			cb_link_prop.DisplayName = "Устройство";
			cb_link_prop.WidthEditField = 260;
			cb_link_prop.setGetItemsFunctions(getFDSDevicesItems);
			cb_link_prop.setOnChangedByUser(onSelectFDSDevice);
			cb_link_prop.IsVisible = false;
			addProperty(cb_link_prop);

			// Thresholds
			{
				// dBToNp is ln(10)/20, the factor from decibels to nepers. With the default point
				// threshold of 0.023 Np/m, the dB/m field shows 0.023 / 0.11513 ≈ 0.2.
				double dBToNp = 0.11512925465;

				// helper2 spans the whole threshold block. Its list becomes
				// _threshold_value_properties, which GetThresholdValueProperty and
				// onDetectorTypeChanged search by name suffix or class letter.
				CGetNewPropertiesHelper helper2 = new CGetNewPropertiesHelper(this);

				// Composite properties

				// ThresholdValue_PointOptoelectronicSmokeDetector
				var threshold_value_point_prop = new CCompositeProperty("ThresholdValue_PointOptoelectronicSmokeDetector", this, "_ThresholdValue_PointOptoelectronicSmokeDetector");
				// The composite's main quantity, added first, is Np/m. GetThresholdValue reads the
				// first sub-property, so the stored threshold is in Np/m and the dB/m field is
				// only a second view of it.
				threshold_value_point_prop.DisplayName = "ThresholdValue";
				threshold_value_point_prop.WidthEditField = 260;
				threshold_value_point_prop.Category = "02_2EquipmentSettings";
				addProperty(threshold_value_point_prop);

				var Np_prop = threshold_value_point_prop.AddMainQuantity<CDoubleProperty>();
				Np_prop.Format = "{0:0.###}";
				Np_prop.MeasureUnit = "Нп/м";
				Np_prop.WidthEditField = 130;
				Np_prop.ToolTip = "Пороговое значение в Нп/м";

				// The first lambda turns a dB/m entry into the stored Np/m value; the second turns
				// the stored value back into dB/m for display.
				var db_prop = threshold_value_point_prop.AddQuantity<CDoubleProperty>(
					OtherQuantity => (double)OtherQuantity * dBToNp,
					MainQuantity => (double)MainQuantity / dBToNp);
				db_prop.Format = "{0:0.##}";
				db_prop.MeasureUnit = "дБ/м";
				db_prop.WidthEditField = 130;
				db_prop.ToolTip = "Пороговое значение в дБ/м";


				// Heat, CO and sprinkler thresholds are whole numbers: after a user edit the value
				// is floored, so 57.9 °C becomes 57. Math.Floor rounds toward negative infinity,
				// so -0.5 becomes -1.
				Action<object> ThresholdFloorAction = (o) => { ((IProperty)o).setValue(Math.Floor((double)((IProperty)o).getValueAsObject())); };

				// ThresholdValue_MaximumHeatDetector
				var threshold_value_maximum_heat_prop = new CDoubleProperty("ThresholdValue_MaximumHeatDetector", this, "_ThresholdValue_MaximumHeatDetector");
				threshold_value_maximum_heat_prop.DisplayName = "ThresholdValue";
				threshold_value_maximum_heat_prop.WidthEditField = 260;
				threshold_value_maximum_heat_prop.Category = "02_2EquipmentSettings";
				threshold_value_maximum_heat_prop.IsReadOnly = false;
				threshold_value_maximum_heat_prop.Format = "{0:0}";
				threshold_value_maximum_heat_prop.MeasureUnit = "ºC";
				addProperty(threshold_value_maximum_heat_prop);

				// Only the user-edit hook floors the value; defaults set in
				// SetThresholdDefaultValue are not passed through it.
				getProperty("ThresholdValue_MaximumHeatDetector").setOnChangedByUser(ThresholdFloorAction);

				// ThresholdValue_DifferentialHeatDetector
				var threshold_value_differential_heat_prop = new CDoubleProperty("ThresholdValue_DifferentialHeatDetector", this, "_ThresholdValue_DifferentialHeatDetector");
				threshold_value_differential_heat_prop.DisplayName = "ThresholdValue";
				threshold_value_differential_heat_prop.WidthEditField = 260;
				threshold_value_differential_heat_prop.Category = "02_2EquipmentSettings";
				threshold_value_differential_heat_prop.IsReadOnly = false;
				threshold_value_differential_heat_prop.Format = "{0:0.######}";
				threshold_value_differential_heat_prop.MeasureUnit = "°С/мин";
				threshold_value_differential_heat_prop.IsVisible = false;
				addProperty(threshold_value_differential_heat_prop);

				// ThresholdValue_MaximumDifferentialHeatDetector
				var threshold_value_maximum_differential_heat_prop = new CDoubleProperty("ThresholdValue_MaximumDifferentialHeatDetector", this, "_ThresholdValue_MaximumDifferentialHeatDetector");
				threshold_value_maximum_differential_heat_prop.DisplayName = "ThresholdValue";
				threshold_value_maximum_differential_heat_prop.WidthEditField = 260;
				threshold_value_maximum_differential_heat_prop.Category = "02_2EquipmentSettings";
				threshold_value_maximum_differential_heat_prop.IsReadOnly = false;
				threshold_value_maximum_differential_heat_prop.Format = "{0:0}";
				threshold_value_maximum_differential_heat_prop.MeasureUnit = "ºC";
				addProperty(threshold_value_maximum_differential_heat_prop);

				getProperty("ThresholdValue_MaximumDifferentialHeatDetector").setOnChangedByUser(ThresholdFloorAction);

				// ThresholdValueT_MaximumDifferentialHeatDetector
				var threshold_valueT_maximum_differential_heat_prop = new CDoubleProperty("ThresholdValueT_MaximumDifferentialHeatDetector", this, "_ThresholdValueT_MaximumDifferentialHeatDetector");
				threshold_valueT_maximum_differential_heat_prop.DisplayName = "ThresholdValue";
				threshold_valueT_maximum_differential_heat_prop.WidthEditField = 260;
				threshold_valueT_maximum_differential_heat_prop.Category = "02_2EquipmentSettings";
				threshold_valueT_maximum_differential_heat_prop.IsReadOnly = false;
				threshold_valueT_maximum_differential_heat_prop.Format = "{0:0.######}";
				threshold_valueT_maximum_differential_heat_prop.MeasureUnit = "°С/мин";
				addProperty(threshold_valueT_maximum_differential_heat_prop);

				// ThresholdValueA_SmokeAspirationDetector
				var threshold_valueA_smoke_aspiration_prop = new CCompositeProperty("ThresholdValueA_SmokeAspirationDetector", this, "_ThresholdValueA_SmokeAspirationDetector");
				threshold_valueA_smoke_aspiration_prop.DisplayName = "ThresholdValue";
				threshold_valueA_smoke_aspiration_prop.WidthEditField = 260;
				threshold_valueA_smoke_aspiration_prop.Category = "02_2EquipmentSettings";
				addProperty(threshold_valueA_smoke_aspiration_prop);

				Np_prop = threshold_valueA_smoke_aspiration_prop.AddMainQuantity<CDoubleProperty>();
				Np_prop.Format = "{0:0.###}";
				Np_prop.MeasureUnit = "Нп/м";
				Np_prop.WidthEditField = 130;
				Np_prop.ToolTip = "Пороговое значение в Нп/м";

				db_prop = threshold_valueA_smoke_aspiration_prop.AddQuantity<CDoubleProperty>(
					OtherQuantity => (double)OtherQuantity * dBToNp,
					MainQuantity => (double)MainQuantity / dBToNp);
				db_prop.Format = "{0:0.##}";
				db_prop.MeasureUnit = "дБ/м";
				db_prop.WidthEditField = 130;
				db_prop.ToolTip = "Пороговое значение в дБ/м";

				// ThresholdValueB_SmokeAspirationDetector
				var threshold_valueB_smoke_aspiration_prop = new CCompositeProperty("ThresholdValueB_SmokeAspirationDetector", this, "_ThresholdValueB_SmokeAspirationDetector");
				threshold_valueB_smoke_aspiration_prop.DisplayName = "ThresholdValue";
				threshold_valueB_smoke_aspiration_prop.WidthEditField = 260;
				threshold_valueB_smoke_aspiration_prop.Category = "02_2EquipmentSettings";
				addProperty(threshold_valueB_smoke_aspiration_prop);

				Np_prop = threshold_valueB_smoke_aspiration_prop.AddMainQuantity<CDoubleProperty>();
				Np_prop.Format = "{0:0.###}";
				Np_prop.MeasureUnit = "Нп/м";
				Np_prop.WidthEditField = 130;
				Np_prop.ToolTip = "Пороговое значение в Нп/м";

				db_prop = threshold_valueB_smoke_aspiration_prop.AddQuantity<CDoubleProperty>(
					OtherQuantity => (double)OtherQuantity * dBToNp,
					MainQuantity => (double)MainQuantity / dBToNp);
				db_prop.Format = "{0:0.##}";
				db_prop.MeasureUnit = "дБ/м";
				db_prop.WidthEditField = 130;
				db_prop.ToolTip = "Пороговое значение в дБ/м";

				// ThresholdValueC_SmokeAspirationDetector
				var threshold_valueC_smoke_aspiration_prop = new CCompositeProperty("ThresholdValueC_SmokeAspirationDetector", this, "_ThresholdValueC_SmokeAspirationDetector");
				threshold_valueC_smoke_aspiration_prop.DisplayName = "ThresholdValue";
				threshold_valueC_smoke_aspiration_prop.WidthEditField = 260;
				threshold_valueC_smoke_aspiration_prop.Category = "02_2EquipmentSettings";
				addProperty(threshold_valueC_smoke_aspiration_prop);

				Np_prop = threshold_valueC_smoke_aspiration_prop.AddMainQuantity<CDoubleProperty>();
				Np_prop.Format = "{0:0.###}";
				Np_prop.MeasureUnit = "Нп/м";
				Np_prop.WidthEditField = 130;
				Np_prop.ToolTip = "Пороговое значение в Нп/м";

				db_prop = threshold_valueC_smoke_aspiration_prop.AddQuantity<CDoubleProperty>(
					OtherQuantity => (double)OtherQuantity * dBToNp,
					MainQuantity => (double)MainQuantity / dBToNp);
				db_prop.Format = "{0:0.##}";
				db_prop.MeasureUnit = "дБ/м";
				db_prop.WidthEditField = 130;
				db_prop.ToolTip = "Пороговое значение в дБ/м";

				// ThresholdValue_CO_GasDetector
				var threshold_valueT_co_gas_detector_prop = new CDoubleProperty("ThresholdValue_CO_GasDetector", this, "_ThresholdValue_CO_GasDetector");
				threshold_valueT_co_gas_detector_prop.DisplayName = "ThresholdValue";
				threshold_valueT_co_gas_detector_prop.WidthEditField = 260;
				threshold_valueT_co_gas_detector_prop.Category = "02_2EquipmentSettings";
				threshold_valueT_co_gas_detector_prop.IsReadOnly = false;
				threshold_valueT_co_gas_detector_prop.Format = "{0:0}";
				threshold_valueT_co_gas_detector_prop.MeasureUnit = "ppm";
				addProperty(threshold_valueT_co_gas_detector_prop);

				getProperty("ThresholdValue_CO_GasDetector").setOnChangedByUser(ThresholdFloorAction);

				// ThresholdValue_SprinklerAUP
				var threshold_valueT_sprinkler_aup_prop = new CDoubleProperty("ThresholdValue_SprinklerAUP", this, "_ThresholdValue_SprinklerAUP");
				threshold_valueT_sprinkler_aup_prop.DisplayName = "ThresholdValue";
				threshold_valueT_sprinkler_aup_prop.WidthEditField = 260;
				threshold_valueT_sprinkler_aup_prop.Category = "02_2EquipmentSettings";
				threshold_valueT_sprinkler_aup_prop.IsReadOnly = false;
				threshold_valueT_sprinkler_aup_prop.Format = "{0:0}";
				threshold_valueT_sprinkler_aup_prop.MeasureUnit = "ºC";
				addProperty(threshold_valueT_sprinkler_aup_prop);

				getProperty("ThresholdValue_SprinklerAUP").setOnChangedByUser(ThresholdFloorAction);

				// ThresholdValue_LinearSmokeDetector
				var threshold_value_linear_prop = new CCompositeProperty("ThresholdValue_LinearSmokeDetector", this, "_ThresholdValue_LinearSmokeDetector");
				threshold_value_linear_prop.DisplayName = "ThresholdValue";
				threshold_value_linear_prop.WidthEditField = 260;
				threshold_value_linear_prop.Category = "02_2EquipmentSettings";
				addProperty(threshold_value_linear_prop);

				var db_linear_prop = threshold_value_linear_prop.AddMainQuantity<CDoubleProperty>();
				db_linear_prop.Format = "{0:0.##}";
				db_linear_prop.MeasureUnit = "дБ";
				db_linear_prop.WidthEditField = 130;
				db_linear_prop.ToolTip = "Пороговое значение в дБ";

				var percent_linear_prop = threshold_value_linear_prop.AddQuantity<CDoubleProperty>(
					OtherQuantity =>
					{
						// Прямая задача
						double res = 100 - (double)OtherQuantity;
						// At 100 % the divisor is zero, so the forward conversion returns NaN
						// instead of an infinite dB value. For example, 50 % gives
						// 10·log10(100/50) ≈ 3.01 dB.
						if (Math.Abs(res) < 1e-20)
							return double.NaN;
						else
							return 10 * Math.Log10(100 / res);
					},
					MainQuantity =>
					{
						// Обратная задача
						return 100 * (1 - Math.Pow(10, -(double)MainQuantity / 10));
					});
				// The reverse formula turns the default 5.2 dB into 100·(1 − 10^−0.52) ≈ 69.8 %.
				// OnMaximumDistanceBetweenFireDetectors_FieldAreaChange uses the same expression
				// to compare device records with the threshold.
				percent_linear_prop.Format = "{0:0.###}";
				percent_linear_prop.MeasureUnit = "%";
				percent_linear_prop.WidthEditField = 130;
				percent_linear_prop.ToolTip = "Пороговое значение в %";

				_threshold_value_properties = helper2.GetNewProperties();
			}

			{
				// The selector is read-only, and onDetectorTypeChanged keeps it hidden. Its
				// default is the first item, the localized "MaximumDistance", so IsArea stays
				// false unless the value is set otherwise.
				CStringListProperty maximum_distance_archa_prop = new CStringListProperty("MaximumDistanceOrArea", this, "_MaximumDistanceOrArea");
				maximum_distance_archa_prop.DisplayName = "MaximumDistanceOrArea";
				maximum_distance_archa_prop.Category = "02_2EquipmentSettings";
				maximum_distance_archa_prop.IsReadOnly = true;
				maximum_distance_archa_prop.IsVisible = false;
				maximum_distance_archa_prop.WidthEditField = 260;
				details_list = new List<object>();
				details_list.Add(LocalizerBus.getL("MaximumDistance"));
				details_list.Add(LocalizerBus.getL("Area"));
				maximum_distance_archa_prop.ItemsObject = details_list;
				_MaximumDistanceOrArea = details_list.FirstOrDefault().ToString();
				addProperty(maximum_distance_archa_prop);

				// MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector
				var maximum_distance_between_prop_1 = new CDoubleProperty("MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector", this, "_MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector");
				maximum_distance_between_prop_1.DisplayName = "MaximumDistanceBetweenFireDetectorsShort";
				maximum_distance_between_prop_1.WidthEditField = 260;
				maximum_distance_between_prop_1.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_1.Format = "{0:0.######}";
				maximum_distance_between_prop_1.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				maximum_distance_between_prop_1.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");
				maximum_distance_between_prop_1.IsVisible = false;
				addProperty(maximum_distance_between_prop_1);

				// MaximumDistanceBetweenFireDetectors_MaximumHeatDetector
				var maximum_distance_between_prop_2 = new CDoubleProperty("MaximumDistanceBetweenFireDetectors_MaximumHeatDetector", this, "_MaximumDistanceBetweenFireDetectors_MaximumHeatDetector");
				maximum_distance_between_prop_2.DisplayName = "MaximumDistanceBetweenFireDetectorsShort";
				maximum_distance_between_prop_2.WidthEditField = 260;
				maximum_distance_between_prop_2.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_2.Format = "{0:0.######}";
				maximum_distance_between_prop_2.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				maximum_distance_between_prop_2.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");
				maximum_distance_between_prop_2.IsVisible = false;
				addProperty(maximum_distance_between_prop_2);

				// MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector
				var maximum_distance_between_prop_3 = new CDoubleProperty("MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector", this, "_MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector");
				maximum_distance_between_prop_3.DisplayName = "MaximumDistanceBetweenFireDetectorsShort";
				maximum_distance_between_prop_3.WidthEditField = 260;
				maximum_distance_between_prop_3.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_3.Format = "{0:0.######}";
				maximum_distance_between_prop_3.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				maximum_distance_between_prop_3.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");
				maximum_distance_between_prop_3.IsVisible = false;
				addProperty(maximum_distance_between_prop_3);

				// MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector
				var maximum_distance_between_prop_4 = new CDoubleProperty("MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector", this, "_MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector");
				maximum_distance_between_prop_4.DisplayName = "MaximumDistanceBetweenFireDetectorsShort";
				maximum_distance_between_prop_4.WidthEditField = 260;
				maximum_distance_between_prop_4.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_4.Format = "{0:0.######}";
				maximum_distance_between_prop_4.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				maximum_distance_between_prop_4.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");
				maximum_distance_between_prop_4.IsVisible = false;
				addProperty(maximum_distance_between_prop_4);

				// MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector
				var maximum_distance_between_prop_5 = new CDoubleProperty("MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector", this, "_MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector");
				maximum_distance_between_prop_5.DisplayName = "MaximumDistanceBetweenFireDetectorsShort";
				maximum_distance_between_prop_5.WidthEditField = 260;
				maximum_distance_between_prop_5.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_5.Format = "{0:0.######}";
				maximum_distance_between_prop_5.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				maximum_distance_between_prop_5.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");
				maximum_distance_between_prop_5.IsVisible = false;
				addProperty(maximum_distance_between_prop_5);

				// MaximumDistanceBetweenFireDetectors_CO_GasDetector
				var maximum_distance_between_prop_6 = new CDoubleProperty("MaximumDistanceBetweenFireDetectors_CO_GasDetector", this, "_MaximumDistanceBetweenFireDetectors_CO_GasDetector");
				maximum_distance_between_prop_6.DisplayName = "MaximumDistanceBetweenFireDetectorsShort";
				maximum_distance_between_prop_6.WidthEditField = 260;
				maximum_distance_between_prop_6.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_6.Format = "{0:0.######}";
				maximum_distance_between_prop_6.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				maximum_distance_between_prop_6.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");
				maximum_distance_between_prop_6.IsVisible = false;
				addProperty(maximum_distance_between_prop_6);

				// MaximumDistanceBetweenFireDetectors_SprinklerAUP
				var maximum_distance_between_prop_7 = new CDoubleProperty("MaximumDistanceBetweenFireDetectors_SprinklerAUP", this, "_MaximumDistanceBetweenFireDetectors_SprinklerAUP");
				maximum_distance_between_prop_7.DisplayName = "MaximumDistanceBetweenFireDetectorsShort";
				maximum_distance_between_prop_7.WidthEditField = 260;
				maximum_distance_between_prop_7.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_7.Format = "{0:0.######}";
				maximum_distance_between_prop_7.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				maximum_distance_between_prop_7.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");
				maximum_distance_between_prop_7.IsVisible = false;
				addProperty(maximum_distance_between_prop_7);

				CGetNewPropertiesHelper helper3 = new CGetNewPropertiesHelper(this);
				_maximum_distance_between_fire_detectors_properties = helper3.GetNewProperties();

				// Если максимальное расстояния
				var maximum_distance_between_prop_8 = new CDoubleProperty("Area_If_MaximumDistanceOrArea_Equal_Area", this, "_Area_If_MaximumDistanceOrArea_Equal_Area");
				maximum_distance_between_prop_8.DisplayName = "Squarem2";
				maximum_distance_between_prop_8.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_8.Format = "{0:0.#}";
				maximum_distance_between_prop_8.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_8.IsVisible = false;
				addProperty(maximum_distance_between_prop_8);

				// Area_PointOptoelectronicSmokeDetector
				var maximum_distance_between_prop_9 = new CDoubleProperty("Area_PointOptoelectronicSmokeDetector", this, "_Area_PointOptoelectronicSmokeDetector");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				// Area_MaximumHeatDetector
				maximum_distance_between_prop_9 = new CDoubleProperty("Area_MaximumHeatDetector", this, "_Area_MaximumHeatDetector");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				// Area_DifferentialHeatDetector
				maximum_distance_between_prop_9 = new CDoubleProperty("Area_DifferentialHeatDetector", this, "_Area_DifferentialHeatDetector");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				// Area_MaximumDifferentialHeatDetector
				maximum_distance_between_prop_9 = new CDoubleProperty("Area_MaximumDifferentialHeatDetector", this, "_Area_MaximumDifferentialHeatDetector");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				// Area_SmokeAspirationDetector
				maximum_distance_between_prop_9 = new CDoubleProperty("Area_SmokeAspirationDetector", this, "_Area_SmokeAspirationDetector");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				// Area_CO_GasDetector
				maximum_distance_between_prop_9 = new CDoubleProperty("Area_CO_GasDetector", this, "_Area_CO_GasDetector");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				// Area_SprinklerAUP
				maximum_distance_between_prop_9 = new CDoubleProperty("Area_SprinklerAUP", this, "_Area_SprinklerAUP");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				// Area_LinearSmokeDetector
				maximum_distance_between_prop_9 = new CDoubleProperty("Area_LinearSmokeDetector", this, "_Area_LinearSmokeDetector");
				maximum_distance_between_prop_9.DisplayName = "Squarem2";
				maximum_distance_between_prop_9.Category = "02_2EquipmentSettings";
				maximum_distance_between_prop_9.Format = "{0:0.#}";
				maximum_distance_between_prop_9.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				maximum_distance_between_prop_9.IsVisible = false;
				addProperty(maximum_distance_between_prop_9);

				CGetNewPropertiesHelper new_area_helper = new CGetNewPropertiesHelper(this);
				_area_properties = new_area_helper.GetNewProperties();
			}

			// MaximumDistanceBetweenFireDetectors_FieldArea
			var maximum_distance_between_prop_fieldarea = new CCompositeProperty("MaximumDistanceBetweenFireDetectors_FieldArea", this, "_MaximumDistanceBetweenFireDetectors_FieldArea");
			maximum_distance_between_prop_fieldarea.DisplayName = "Размер области";
			maximum_distance_between_prop_fieldarea.WidthEditField = 260;
			maximum_distance_between_prop_fieldarea.Category = "02_2EquipmentSettings";

			// A user edit reruns the threshold search with the new area before refreshing the
			// view, so the shown times match the current area.
			maximum_distance_between_prop_fieldarea.setOnChangedByUser((arg) =>
			{
				OnMaximumDistanceBetweenFireDetectors_FieldAreaChange();
				MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
			});

			addProperty(maximum_distance_between_prop_fieldarea);

			var Length_prop = maximum_distance_between_prop_fieldarea.AddMainQuantity<CDoubleProperty>();
			Length_prop.Format = "{0:0.##}";
			Length_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
			Length_prop.WidthEditField = 130;
			Length_prop.ToolTip = LocalizerBus.getL("MaximumDistanceBetweenFireDetectors");

			// Area to L gives the diameter of a circle of that area; L to area is CalcF. Round
			// trip: 20 m² → 2·√(20/π) ≈ 5.05 m → π·5.05²/4 ≈ 20 m².
			var sqr_prop = maximum_distance_between_prop_fieldarea.AddQuantity<CDoubleProperty>(
				Area => Math.Sqrt((double)Area / Math.PI) * 2,
				L => CalcF((double)L));
			sqr_prop.Format = "{0:0.##}";
			sqr_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
			sqr_prop.WidthEditField = 130;
			sqr_prop.ToolTip = "Площадь области";

			// Taken out of helper so it does not also get PropertyOnChange; its own handler above
			// already resets and recomputes.
			helper.Remove(getProperty("MaximumDistanceBetweenFireDetectors_FieldArea"));

			// TimeReachThresholdValue
			var time_reach_threshold_value_prop = new CConvertibleUnitOfMeasurementProperty("TimeReachThresholdValue", this, "_TimeReachThresholdValue");
			time_reach_threshold_value_prop.DisplayName = "TimeReachThresholdValue";
			time_reach_threshold_value_prop.Category = "02_3EquipmentSettings";
			time_reach_threshold_value_prop.Format = "{0:0.##}";
			time_reach_threshold_value_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
			time_reach_threshold_value_prop.ToolTip = "Время достижения порогового значения срабатывания пожарного извещателя";
			time_reach_threshold_value_prop.IsReadOnly = true;
			time_reach_threshold_value_prop.ToFormattedStringSpecific = getTimeReachThresholdValueStringAutoUnit;
			addProperty(time_reach_threshold_value_prop);

			// Kept out of PropertyOnChange: otherwise writing the result would itself trigger a
			// reset of the result.
			helper.Remove(getProperty("TimeReachThresholdValue"));

			// Delay
			{
				// new_delay_helper spans the inertia delays, and its list becomes
				// _tinert_properties, which GetDelayTimeInertiaOfFireDetectionSystemProperty and
				// GetTinertProperty search. In this group only the flame detector's delay is
				// read-only.
				CGetNewPropertiesHelper new_delay_helper = new CGetNewPropertiesHelper(this);

				// DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector
				var delay_1_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector", this, "_DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector");
				delay_1_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_1_prop.Category = "02_3EquipmentSettings";
				delay_1_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_1_prop.ToolTip = "Время задержки, связанное с инерционностью системы обнаружения пожара";
				delay_1_prop.Format = "{0:0.##}";
				addProperty(delay_1_prop);

				// DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector
				var delay_2_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector", this, "_DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector");
				delay_2_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_2_prop.Category = "02_3EquipmentSettings";
				delay_2_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_2_prop.Format = "{0:0.##}";
				addProperty(delay_2_prop);

				// DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector
				var delay_3_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector", this, "_DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector");
				delay_3_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_3_prop.Category = "02_3EquipmentSettings";
				delay_3_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_3_prop.Format = "{0:0.##}";
				addProperty(delay_3_prop);

				// DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector
				var delay_4_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector", this, "_DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector");
				delay_4_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_4_prop.Category = "02_3EquipmentSettings";
				delay_4_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_4_prop.Format = "{0:0.##}";
				addProperty(delay_4_prop);

				// DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector
				var delay_5_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector", this, "_DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector");
				delay_5_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_5_prop.Category = "02_3EquipmentSettings";
				delay_5_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_5_prop.Format = "{0:0.##}";
				addProperty(delay_5_prop);

				// DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector
				var delay_6_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector", this, "_DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector");
				delay_6_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_6_prop.Category = "02_3EquipmentSettings";
				delay_6_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_6_prop.Format = "{0:0.##}";
				addProperty(delay_6_prop);

				// DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector
				var delay_7_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector", this, "_DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector");
				delay_7_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_7_prop.Category = "02_3EquipmentSettings";
				delay_7_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_7_prop.Format = "{0:0.##}";
				addProperty(delay_7_prop);

				// DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector
				var delay_8_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector", this, "_DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector");
				delay_8_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_8_prop.Category = "02_3EquipmentSettings";
				delay_8_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_8_prop.Format = "{0:0.##}";
				addProperty(delay_8_prop);

				// DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP
				var delay_9_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP", this, "_DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP");
				delay_9_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_9_prop.Category = "02_3EquipmentSettings";
				delay_9_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_9_prop.Format = "{0:0.##}";
				addProperty(delay_9_prop);

				// DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector
				var delay_10_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector", this, "_DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector");
				delay_10_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_10_prop.Category = "02_3EquipmentSettings";
				delay_10_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_10_prop.Format = "{0:0.##}";
				addProperty(delay_10_prop);

				// DelayTimeInertiaOfFireDetectionSystem_FlameDetector
				var delay_11_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeInertiaOfFireDetectionSystem_FlameDetector", this, "_DelayTimeInertiaOfFireDetectionSystem_FlameDetector");
				delay_11_prop.DisplayName = "DelayTimeInertiaOfFireDetectionSystem";
				delay_11_prop.Category = "02_3EquipmentSettings";
				delay_11_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				delay_11_prop.Format = "{0:0.##}";
				delay_11_prop.IsReadOnly = true;
				addProperty(delay_11_prop);

				_tinert_properties = new_delay_helper.GetNewProperties();

				// Remove delay proto properties
				foreach (IProperty delay_prop in getProperties())
				{
					// Every inertia delay is removed from helper by name prefix. A delay edit then
					// reaches UpdateTne, attached near the end of initialize, which recomputes Tne
					// without clearing the threshold time.
					if (delay_prop.Name.StartsWith("DelayTimeInertiaOfFireDetectionSystem"))
						helper.Remove(delay_prop);
				}
			}

			// DelayTimeAlertingPeopleCaseOfFire
			var delay_time_alerting_prop = new CConvertibleUnitOfMeasurementProperty("DelayTimeAlertingPeopleCaseOfFire", this, "_DelayTimeAlertingPeopleCaseOfFire");
			delay_time_alerting_prop.DisplayName = "DelayTimeAlertingPeopleCaseOfFire";
			delay_time_alerting_prop.Category = "02_3EquipmentSettings";
			delay_time_alerting_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
			delay_time_alerting_prop.ToolTip = "Время задержки, связанное с задержкой оповещения людей при пожаре";
			delay_time_alerting_prop.Format = "{0:0.##}";
			addProperty(delay_time_alerting_prop);

			// Like the inertia delays, a change here goes to UpdateTne rather than
			// PropertyOnChange.
			helper.Remove(getProperty("DelayTimeAlertingPeopleCaseOfFire"));

			// TimePreliminaryActionsPrecedingStartOfEvacuation
			_TimePreliminaryActionsPrecedingStartOfEvacuation = new CReadOnlyPropertyValue<string>(() => GetTprevFormattedString());
			addProperty(new CProperty<CReadOnlyPropertyValue<string>>("TimePreliminaryActionsPrecedingStartOfEvacuation", this, "_TimePreliminaryActionsPrecedingStartOfEvacuation")
			{
				DisplayName = "TimePreliminaryActionsPrecedingStartOfEvacuation",
				Category = "02_3EquipmentSettings",
				ToolTip = "Время проведения предварительных действий, предшествующих началу эвакуации",
				IsReadOnly = true
			});
			helper.Remove(getProperty("TimePreliminaryActionsPrecedingStartOfEvacuation"));

			// Tsizod
			var tsizod_prop = new CConvertibleUnitOfMeasurementProperty("Tsizod", this, "_Tsizod");
			tsizod_prop.DisplayName = "tсизод";
			tsizod_prop.Category = "02_3EquipmentSettings";
			tsizod_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
			tsizod_prop.ToolTip = "Время надевания и включения в средства индивидуальной защиты органов дыхания";
			tsizod_prop.Format = "{0:0.##}";
			addProperty(tsizod_prop);

			helper.Remove(getProperty("Tsizod"));
			// As an industrial property, it is hidden again by onIsEquippedChanged whenever the
			// parent calculation is not IndustrialMethodic_NEW.
			_industrial_properties.Add(getProperty("Tsizod"));

			// This must run after all the removals above. Otherwise the delay, Tprev, Tsizod and
			// result properties would also get PropertyOnChange, and a delay edit would wipe the
			// threshold time.
			foreach (IProperty prop in helper.GetNewProperties())
				prop.setOnChange(PropertyOnChange);

			//Редактируемые свойства
			{
				// RoomArea is created after PropertyOnChange was handed out, so it gets its own
				// handler: recompute the field diameter, rerun the threshold search, refresh the
				// view.
				CDoubleProperty room_area_prop = new CDoubleProperty("RoomArea", this, "_RoomArea");
				room_area_prop.DisplayName = "Площадь помещения";
				room_area_prop.WidthEditField = 130;
				room_area_prop.Category = "02_2EquipmentSettings1";
				room_area_prop.IsReadOnly = false;
				room_area_prop.Format = "{0:0.##}";
				room_area_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare");
				addProperty(room_area_prop);
				// A 20 m² room with the point smoke radius of 6.4 m gives a field diameter of
				// 2·min(√(20/π), 6.4) ≈ 5.05 m.
				_RoomArea = 20;

				getProperty("RoomArea").setOnChangedByUser((x) => {
					CalcMaximumDistanceBetweenFireDetectors_FieldArea();
					OnMaximumDistanceBetweenFireDetectors_FieldAreaChange();
					MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
				});

				// The room height is hidden and defaults to 3 m. Removing it from helper_z keeps
				// onIsEquippedChanged from showing it when the checkbox is ticked.
				CDoubleProperty room_height_prop = new CDoubleProperty("RoomHeight", this, "_RoomHeight");
				room_height_prop.DisplayName = "Высота помещения - removed";
				room_height_prop.WidthEditField = 130;
				room_height_prop.Category = "02_2EquipmentSettings1";
				room_height_prop.IsReadOnly = false;
				room_height_prop.IsVisible = false;
				room_height_prop.Format = "{0:0.##}";
				room_height_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				addProperty(room_height_prop);
				_RoomHeight = 3;
				helper_z.Remove(getProperty("RoomHeight"));

				// This hidden choice defaults to "1". Its handler recomputes the field area the
				// same way RoomArea does, and removing it from helper_z keeps it hidden when the
				// equipped flag changes.
				CStringListProperty gas_station_prop = new CStringListProperty("FireAlarms", this, "_FireAlarms");
				gas_station_prop.DisplayName = "Количество извещателей - removed";
				gas_station_prop.Category = "02_2EquipmentSettings1";
				gas_station_prop.IsReadOnly = false;
				gas_station_prop.IsVisible = false;
				gas_station_prop.WidthEditField = 130;
				var gas_station_list = new List<object>();
				gas_station_list.Add("1");
				gas_station_list.Add("больше 1");
				gas_station_prop.ItemsObject = gas_station_list;
				_FireAlarms = "1";
				addProperty(gas_station_prop);

				getProperty("FireAlarms").setOnChangedByUser((x) => {
					CalcMaximumDistanceBetweenFireDetectors_FieldArea();
					OnMaximumDistanceBetweenFireDetectors_FieldAreaChange();
					MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
				});

				helper_z.Remove(getProperty("FireAlarms"));

				// The items carry tooltips, but the stored value is the item Name, which
				// GetPointControlsFireAlarms maps to 1 or 2.
				CStringListProperty control_point_property = new CStringListProperty("PointControlsFireAlarms", this, "_PointControlsFireAlarms");
				control_point_property.DisplayName = "Контроль - removed";
				control_point_property.Category = "02_2EquipmentSettings1";
				control_point_property.IsReadOnly = false;
				control_point_property.IsVisible = false;
				control_point_property.WidthEditField = 130;
				var control_point_list = new List<CStringListProperty.CStringListPropertyItem>()
				{
					new CStringListProperty.CStringListPropertyItem {Name = "одним извещателем", ToolTip = "Каждая точка помещения контролируется одним извещателем"},
					new CStringListProperty.CStringListPropertyItem {Name = "двумя извещателями", ToolTip = "Каждая точка помещения контролируется двумя извещателями"}
				};
				control_point_property.ItemsObject = new List<object>(control_point_list);
				_PointControlsFireAlarms = control_point_list.FirstOrDefault().Name;
				addProperty(control_point_property);

				getProperty("PointControlsFireAlarms").setOnChangedByUser((x) => {
					CalcMaximumDistanceBetweenFireDetectors_FieldArea();
					OnMaximumDistanceBetweenFireDetectors_FieldAreaChange();
					MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
				});

				helper_z.Remove(getProperty("PointControlsFireAlarms"));

				// The generic radius is hidden and read-only. The class's RadiusControlZone
				// property reads and writes the per-type radius through
				// GetRadiusControlZoneProperty instead of this field.
				CDoubleProperty radius_control_prop = new CDoubleProperty("RadiusControlZone", this, "_RadiusControlZone");
				radius_control_prop.DisplayName = "Радиус зоны контроля - removed";
				radius_control_prop.WidthEditField = 130;
				radius_control_prop.Category = "02_2EquipmentSettings1";
				radius_control_prop.IsReadOnly = true;
				radius_control_prop.IsVisible = false;
				radius_control_prop.Format = "{0:0.##}";
				radius_control_prop.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
				addProperty(radius_control_prop);
				helper_z.Remove(getProperty("RadiusControlZone"));

				{
					// The per-type radii are read-only and keep their field defaults: 6.4 m for
					// the smoke, aspiration, CO and linear types and 3.5 m for the heat types and
					// the sprinkler. onDetectorTypeChanged shows only the one
					// GetRadiusControlZoneProperty returns.
					CGetNewPropertiesHelper radius_control_helper = new CGetNewPropertiesHelper(this);

					// RadiusControlZone_PointOptoelectronicSmokeDetector
					var radius_control_prop_1 = new CDoubleProperty("RadiusControlZone_PointOptoelectronicSmokeDetector", this, "_RadiusControlZone_PointOptoelectronicSmokeDetector");
					radius_control_prop_1.DisplayName = "Радиус зоны контроля";
					radius_control_prop_1.WidthEditField = 130;
					radius_control_prop_1.Category = "02_2EquipmentSettings1";
					radius_control_prop_1.IsReadOnly = true;
					radius_control_prop_1.Format = "{0:0.##}";
					radius_control_prop_1.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
					addProperty(radius_control_prop_1);

					// RadiusControlZone_MaximumHeatDetector
					var radius_control_prop_2 = new CDoubleProperty("RadiusControlZone_MaximumHeatDetector", this, "_RadiusControlZone_MaximumHeatDetector");
					radius_control_prop_2.DisplayName = "Радиус зоны контроля";
					radius_control_prop_2.WidthEditField = 130;
					radius_control_prop_2.Category = "02_2EquipmentSettings1";
					radius_control_prop_2.IsReadOnly = true;
					radius_control_prop_2.Format = "{0:0.##}";
					radius_control_prop_2.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
					addProperty(radius_control_prop_2);

					// RadiusControlZone_DifferentialHeatDetector
					var radius_control_prop_3 = new CDoubleProperty("RadiusControlZone_DifferentialHeatDetector", this, "_RadiusControlZone_DifferentialHeatDetector");
					radius_control_prop_3.DisplayName = "Радиус зоны контроля";
					radius_control_prop_3.WidthEditField = 130;
					radius_control_prop_3.Category = "02_2EquipmentSettings1";
					radius_control_prop_3.IsReadOnly = true;
					radius_control_prop_3.Format = "{0:0.##}";
					radius_control_prop_3.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
					addProperty(radius_control_prop_3);

					// RadiusControlZone_MaximumDifferentialHeatDetector
					var radius_control_prop_4 = new CDoubleProperty("RadiusControlZone_MaximumDifferentialHeatDetector", this, "_RadiusControlZone_MaximumDifferentialHeatDetector");
					radius_control_prop_4.DisplayName = "Радиус зоны контроля";
					radius_control_prop_4.WidthEditField = 130;
					radius_control_prop_4.Category = "02_2EquipmentSettings1";
					radius_control_prop_4.IsReadOnly = true;
					radius_control_prop_4.Format = "{0:0.##}";
					radius_control_prop_4.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
					addProperty(radius_control_prop_4);

					// RadiusControlZone_SmokeAspirationDetector
					var radius_control_prop_5 = new CDoubleProperty("RadiusControlZone_SmokeAspirationDetector", this, "_RadiusControlZone_SmokeAspirationDetector");
					radius_control_prop_5.DisplayName = "Радиус зоны контроля";
					radius_control_prop_5.WidthEditField = 130;
					radius_control_prop_5.Category = "02_2EquipmentSettings1";
					radius_control_prop_5.IsReadOnly = true;
					radius_control_prop_5.Format = "{0:0.##}";
					radius_control_prop_5.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");
					addProperty(radius_control_prop_5);

					// RadiusControlZone_CO_GasDetector
					var radius_control_prop_6 = new CDoubleProperty("RadiusControlZone_CO_GasDetector", this, "_RadiusControlZone_CO_GasDetector");
					radius_control_prop_6.DisplayName = "Радиус зоны контроля";
					radius_control_prop_6.WidthEditField = 130;
					radius_control_prop_6.Category = "02_2EquipmentSettings1";
					radius_control_prop_6.IsReadOnly = true;
					radius_control_prop_6.Format = "{0:0.##}";
					radius_control_prop_6.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");

					addProperty(radius_control_prop_6);

					// RadiusControlZone_SprinklerAUP
					var radius_control_prop_7 = new CDoubleProperty("RadiusControlZone_SprinklerAUP", this, "_RadiusControlZone_SprinklerAUP");
					radius_control_prop_7.DisplayName = "Радиус зоны контроля";
					radius_control_prop_7.WidthEditField = 130;
					radius_control_prop_7.Category = "02_2EquipmentSettings1";
					radius_control_prop_7.IsReadOnly = true;
					radius_control_prop_7.Format = "{0:0.##}";
					radius_control_prop_7.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");

					addProperty(radius_control_prop_7);

					// RadiusControlZone_LinearSmokeDetector
					var radius_control_prop_8 = new CDoubleProperty("RadiusControlZone_LinearSmokeDetector", this, "_RadiusControlZone_LinearSmokeDetector");
					radius_control_prop_8.DisplayName = "Радиус зоны контроля";
					radius_control_prop_8.WidthEditField = 130;
					radius_control_prop_8.Category = "02_2EquipmentSettings1";
					radius_control_prop_8.IsReadOnly = true;
					radius_control_prop_8.Format = "{0:0.##}";
					radius_control_prop_8.MeasureUnit = LocalizerBus.getL("MeasureUnitMeter");

					addProperty(radius_control_prop_8);

					_radiuscontrolzone_properties = radius_control_helper.GetNewProperties();
				}

				// The removals keep the per-type area and distance properties, the shared area and
				// the MaximumDistanceOrArea selector out of the show/hide group. Ticking the
				// equipped checkbox therefore leaves them hidden.
				_show_hide_properties = helper_z.GetNewProperties();
				_show_hide_properties.Remove(getProperty("Area_PointOptoelectronicSmokeDetector"));
				_show_hide_properties.Remove(getProperty("Area_MaximumHeatDetector"));
				_show_hide_properties.Remove(getProperty("Area_DifferentialHeatDetector"));
				_show_hide_properties.Remove(getProperty("Area_MaximumDifferentialHeatDetector"));
				_show_hide_properties.Remove(getProperty("Area_SmokeAspirationDetector"));
				_show_hide_properties.Remove(getProperty("Area_CO_GasDetector"));
				_show_hide_properties.Remove(getProperty("Area_SprinklerAUP"));
				_show_hide_properties.Remove(getProperty("Area_LinearSmokeDetector"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceBetweenFireDetectors_MaximumHeatDetector"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceBetweenFireDetectors_CO_GasDetector"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceBetweenFireDetectors_SprinklerAUP"));
				_show_hide_properties.Remove(getProperty("Area_If_MaximumDistanceOrArea_Equal_Area"));
				_show_hide_properties.Remove(getProperty("MaximumDistanceOrArea"));

				// The inertia delays, the alert delay and Tsizod get UpdateTne, which recomputes
				// Tne from the stored threshold time without querying any data.
				foreach (IProperty time_prop in getProperties())
				{
					if (time_prop.Name.StartsWith("DelayTimeInertiaOfFireDetectionSystem"))
						time_prop.setOnChange(UpdateTne);
					else if (time_prop.Name == "DelayTimeAlertingPeopleCaseOfFire")
						time_prop.setOnChange(UpdateTne);
					else if (time_prop.Name == "Tsizod")
						time_prop.setOnChange(UpdateTne);
				}

				// Tne is the final result: read-only, placed next to the calculation button, and
				// NaN until first computed.
				CConvertibleUnitOfMeasurementProperty prop = new CConvertibleUnitOfMeasurementProperty("EvacuationStartTime", this, "_EvacuationStartTime");
				prop.DisplayName = "Tne";
				prop.Category = "00_Identification";
				prop.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
				prop.Format = "{0:0.##}";
				prop.ToolTip = "Время начала эвакуации";
				prop.IsReadOnly = true;
				addProperty(prop);

				CButtonActionProperty tne_prop = new CButtonActionProperty();
				tne_prop.Name = "CalculateButton";
				tne_prop.DisplayName = "Расчёт";
				tne_prop.Category = "00_Identification";
				tne_prop.ClickAction = () =>
				{
					// A numeric ClassFPO on the scenario is required. With one, the threshold
					// search runs as a model query and the view is refreshed; without one, a
					// validation exception names the scenario property to set. If no scenario is
					// found, the click does nothing.
					if(CheckClassFPO())
					{
						CalculateTimeReachThresholdValue();
						MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
					}
					else
					{
						IScenario scenario = getObjectCast<IScenario>();
						if(scenario != null)
						{
							throw new rskModelValidationException(string.Format("Установите свойство {0}.{1}", scenario.getName(), LocalizerBus.getL("ClassFPO")));
						}
					}
				};
				addProperty(tne_prop);

				// Opens the HRRPUV slice viewer at the frame nearest the threshold time; see
				// ClickAction. onDetectorTypeChanged makes it read-only for the flame and linear
				// detectors, which have no surface.
				CButtonActionProperty button_slice_prop = new CButtonActionProperty();
				button_slice_prop.Name = "PreviewSliceButton";
				button_slice_prop.DisplayName = "Просмотр сечения";
				button_slice_prop.Category = "00_Identification";
				button_slice_prop.UpMargin = 5;
				button_slice_prop.ClickAction = ClickAction;
				addProperty(button_slice_prop);

				// Store slice bitmap
				var bitmap_prop = new telrara.Objects.Properties.CDrawingBitmapProperty("Image", this, "_Image");
				bitmap_prop.IsVisible = false;
				addProperty(bitmap_prop);

				// Defaults are assigned before the visibility pass, so the first display already
				// shows values for the chosen type.
				SetThresholdDefaultValue();
				SetDelayTimeInertiaOfFireDetectionSystemDefaultValue();

				// getObjectCast can return null while no calculation is above the object;
				// afterSetParent repeats this step once a parent is set.
				var calc = getObjectCast<ICalculation>();
				if (calc != null)
					setPropertiesVisibleByMethodic(calc.getCalculationMethodic());

				// With notifications off, the handlers below neither clear results through
				// PropertyOnChange nor send view updates while they set values such as the flame
				// detector's 30 s. onIsEquippedChanged already calls onDetectorTypeChanged, so the
				// second call repeats the same pass.
				IsChangeNotificationEnabled = false;
				CalcMaximumDistanceBetweenFireDetectors_FieldArea(); // т.к. площадь помещения и площадь, контролируемая одним извещателем, меняются независимо
				onIsEquippedChanged(null);
				onDetectorTypeChanged(null);
				IsChangeNotificationEnabled = true;
			}
		}

		/// <summary>
		/// Maps the hidden PointControlsFireAlarms choice to a detector count. "одним извещателем"
		/// in any letter case gives 1, and any other text gives 2. The stored value must not be
		/// null, since ToLower is called on it.
		/// </summary>
		private int GetPointControlsFireAlarms()
		{
			if (_PointControlsFireAlarms.ToLower() == "одним извещателем")
			{
				return 1;
			}
			else
			{
				return 2;
			}
		}

		public void setPropertiesVisibleByMethodic(CalculationMethodic methodic)
		{
			// Расчётный показатель для имитирования зданий и помещений с массовым пребыванием людей
			setPropertyVisible("Tsizod", methodic == CalculationMethodic.IndustrialMethodic_NEW && _BuildingIsEquippedAPS_SOUE);
		}

		private void ClearAREA_HRR()
		{
			// Requires a scenario above the object: the cast result is used without a null check.
			string SectionId = getObjectCast<IScenario>().getId();
			string SourceID = CStringGlobalStorage.GetString("AREA_HRR");
			string Tag = CStringGlobalStorage.GetString("FDS");

			// Deletes the scenario section's stored records whose source is AREA_HRR and whose tag
			// is FDS. The threshold search and the chart read from these records, so later reads
			// do not see data from before the change.
			CQuery query = new CQuery((int)QueryCode.REMOVE_RECORDS);
			query.setParameter("SectionId", SectionId);
			query.setParameter("SourceID", SourceID);
			query.setParameter("Tag", Tag);
			MessageBus.sendQuery(query);

			// A System.Drawing bitmap holds unmanaged resources, so it is disposed before the
			// reference is dropped.
			if (_Image != null)
			{
				// освобождаем ресурсы, если нужно
				_Image.Dispose();
				_Image = null;
			}
		}

		#region implement rskObject methods

		/// <summary>
		/// Возвращает возможность создания объекта.
		/// </summary>
		/// <returns>true - можно создать объект</returns>
		public override bool isCreatable()
		{
			return true;
		}

		/// <summary>
		/// Возвращает имя по умолчанию.
		/// </summary>
		/// <returns></returns>
		public override string getDefaultName()
		{
			return LocalizerBus.getL("DeterminationStartTimeEvacuation");
		}

		public override void afterLoad()
		{
			base.afterLoad();
			// Handlers skip their resets while loaded values are re-applied, so afterLoad neither
			// deletes stored records nor clears the loaded results.
			IsChangeNotificationEnabled = false;
			// onDetectorTypeChanged recomputes the field area from the room area and radius. The
			// loaded value is saved here and written back right after the visibility pass.
			double saved_area = MaximumDistanceBetweenFireDetectors_FieldArea;
			onIsEquippedChanged(null);
			onDetectorTypeChanged(null);
			MaximumDistanceBetweenFireDetectors_FieldArea = saved_area;
			// Copies the per-type area of the current detector type into the shared area. The name
			// is cut at its first underscore, so Area_CO_GasDetector yields CO_GasDetector. The
			// loop stops at the match even when its value is NaN, leaving the shared area as it
			// was.
			foreach (IProperty prop in _area_properties)
			{
				string prop_name = prop.Name;
				prop_name = prop_name.Substring(prop_name.IndexOf("_") + 1);
				if (LocalizerBus.getL(prop_name) == _DetectorType)
				{
					var p = getProperty("Area_" + prop_name) as CDoubleProperty;
					if (p == null || double.IsNaN(p.getValue()))
						break;
					_Area_If_MaximumDistanceOrArea_Equal_Area = p.getValue();
					break;
				}
			}

			// Methodic-based visibility depends on the parent calculation and is not stored, so it
			// is re-applied after loading.
			var calc = getObjectCast<ICalculation>();
			if (calc != null)
				setPropertiesVisibleByMethodic(calc.getCalculationMethodic());

			{
				// Searches the property table for the maximum distance property of the current
				// detector type. The first match holding a non-NaN double is copied into the field
				// area composite, replacing the value restored above.
				string radius_control_prefix = "MaximumDistanceBetweenFireDetectors_";
				for (int i = 0; i < _properties.Count; i++)
				{
					var kp = _properties.ElementAt(i);
					if (!kp.Key.StartsWith(radius_control_prefix))
						continue;

					string radius_control_class = kp.Key.Substring(radius_control_prefix.Length);
					if (LocalizerBus.getL(radius_control_class) == _DetectorType)
					{
						object kpv = kp.Value.getValueAsObject();
						if (kpv is double)
						{
							double v = (double)kpv;
							if (!double.IsNaN(v))
							{
								getProperty(radius_control_prefix + "FieldArea").setValue(kp.Value.getValueAsObject());
								break;
							}
						}
					}
				}
			}

			IsChangeNotificationEnabled = true;

			// Обновляем отображение так как оно не сохраняется в модель.
			var composite_props = getProperties<CCompositeProperty>();

			foreach (var pr in composite_props)
				pr.onValueChanged();
		}

		/// <summary>
		/// Событие после установки родителя в объект
		/// </summary>
		public override void afterSetParent()
		{
			// Once the object has a parent, the calculation's methodic can be read, so Tsizod
			// visibility is set here too.
			base.afterSetParent();

			var calc = getObjectCast<ICalculation>();
			if (calc != null)
				setPropertiesVisibleByMethodic(calc.getCalculationMethodic());
		}

		public string getTimeReachThresholdValueStringAutoUnit()
		{
			// Without a scenario, calc_time stays NaN and the text can only show the stored value
			// or "---".
			IScenario scenario = getObjectCast<IScenario>();
			double calc_time = double.NaN;
			if (scenario != null)
				calc_time = scenario.VELBELIACalculationTime;

			double val = _TimeReachThresholdValue;
			// Если время достижения порогового значения не существует (задача не решалась или некорректные данные или ещё что). Другое условие: время больше время расчета.
			bool is_more_calc_time = double.IsNaN(val) && !double.IsNaN(calc_time) && IsDataExist();
			// Comparing with NaN is false, so an unknown calculation time never produces ">".
			if (!is_more_calc_time)
				is_more_calc_time = val > calc_time;

			double real_val = val;


			if (is_more_calc_time)
			{
				real_val = calc_time;
				double Tne_val;
				// Reaching here requires calc_time to be a number, which only happens with a
				// scenario, so scenario is not null. The ClassFPO limit replaces calc_time when it
				// parses. Example: calc time 600 s, limit 120 s → ">120" plus the unit.
				if (GetTneForClassFPO(scenario.ClassFPO, out Tne_val))
				{
					real_val = Tne_val;
				}
			}

			// A missing value without data, or with no calculation time, prints as "---".
			if (double.IsNaN(real_val))
				return "---";

			// "0." rounds to a whole number. Minutes mode divides by 60 and allows two decimals,
			// so 90 s shows as "1.5".
			string format = "0.";

			if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
			{
				real_val = real_val / 60;
				format = "0.##";
			}

			if (is_more_calc_time)
				return ">" + real_val.ToString(format) + " " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());

			return real_val.ToString(format) + " " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());
		}

		public override bool isPropertySerializable(IProperty property)
		{
			// These properties are not written to the model. Tprev is computed from ClassFPO on
			// every read, and the per-type areas and distances, the shared area and the selector
			// are hidden properties.
			if (property.Name == "TimePreliminaryActionsPrecedingStartOfEvacuation")
				return false;
			if (property.Name == "Area_PointOptoelectronicSmokeDetector")
				return false;
			if (property.Name == "Area_MaximumHeatDetector")
				return false;
			if (property.Name == "Area_DifferentialHeatDetector")
				return false;
			if (property.Name == "Area_MaximumDifferentialHeatDetector")
				return false;
			if (property.Name == "Area_SmokeAspirationDetector")
				return false;
			if (property.Name == "Area_CO_GasDetector")
				return false;
			if (property.Name == "Area_SprinklerAUP")
				return false;
			if (property.Name == "Area_LinearSmokeDetector")
				return false;
			if (property.Name == "MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector")
				return false;
			if (property.Name == "MaximumDistanceBetweenFireDetectors_MaximumHeatDetector")
				return false;
			if (property.Name == "MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector")
				return false;
			if (property.Name == "MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector")
				return false;
			if (property.Name == "MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector")
				return false;
			if (property.Name == "MaximumDistanceBetweenFireDetectors_CO_GasDetector")
				return false;
			if (property.Name == "MaximumDistanceBetweenFireDetectors_SprinklerAUP")
				return false;

			if (property.Name == "Area_If_MaximumDistanceOrArea_Equal_Area")
				return false;
			if (property.Name == "MaximumDistanceOrArea")
				return false;

			return base.isPropertySerializable(property);
		}

		/// <summary>
		/// Клонирует свойства этого объекта. Появление нового объект получается при помощи <see cref="IModelDataContextSelect.CreatePrototypeObject"/>, далее через этот метод свойства копируются в клон.
		/// </summary>
		/// <returns>Новое значение свойств</returns>
		public override object cloneSelf()
		{
			IEvacuationStartTimeDetect cl = base.cloneSelf() as IEvacuationStartTimeDetect;

			// With the clone's notifications off, its PropertyOnChange cannot clear results or
			// delete AREA_HRR records while values are copied in.
			cl.IsChangeNotificationEnabled = false;
			cl.BuildingIsEquippedAPS_SOUE = BuildingIsEquippedAPS_SOUE;

			// Visibility is copied along with the value because, for these properties, it is set
			// by handlers rather than stored as a value.
			foreach (IProperty prop in _show_hide_properties)
			{
				IProperty clProp = cl.getProperty(prop.Name);
				clProp.IsVisible = prop.IsVisible;
				clProp.setValue(prop.getValueAsObject());
			}

			// Tne is not in the show/hide group, so it is copied separately; the threshold time is
			// not copied here.
			cl.EvacuationStartTime = EvacuationStartTime;

			if (SourceImage != null)
				cl.getProperty("Image").setValue(SourceImage.Clone());

			// Копирование изображения среза в клон
			if (_Image != null)
				cl.getProperty<telrara.Objects.Properties.CDrawingBitmapProperty>().setValue(_Image.Clone());

			// Firing the clone's DetectorType user-change handler reruns its visibility pass for
			// the copied type while notifications are still off.
			cl.getProperty("DetectorType").onValueChangedByUser();

			cl.IsChangeNotificationEnabled = true;
			return cl;
		}

		public override void replaceClonePrototypeLinks()
		{
			// PropertyOnChange is attached to the surface and device links and checks this flag,
			// so remapping them below does not clear results or delete records.
			IsChangeNotificationEnabled = false;

			base.replaceClonePrototypeLinks();

			// prototype class links
			if (FDSSurface != null)
			{
				// A surface that points at a prototype is swapped for the object with its
				// ClonedId. If that object is not a surface the link is cleared. The device link
				// is remapped the same way below.
				IFDSSurface FDSSurface_Prot = _model.getObjectById(FDSSurface.ClonedId) as IFDSSurface;
				if (FDSSurface_Prot != null)
					FDSSurface = FDSSurface_Prot;
				else
					FDSSurface = null;
			}
			if (FDSDevice != null)
			{
				IFDSDevice FDSDevice_Prot = _model.getObjectById(FDSDevice.ClonedId) as IFDSDevice;
				if (FDSDevice_Prot != null)
					FDSDevice = FDSDevice_Prot;
				else
					FDSDevice = null;
			}

			IsChangeNotificationEnabled = true;
		}
		#endregion

		#region implement rskscenario methods
		/// <summary>
		/// Вызывается при всех свойствах
		/// </summary>
		/// <param name="arg">Объект</param>
		private void PropertyOnChange(object arg)
		{
			// The flag and a selected object at the model cursor are both required, so changes
			// during setup, loading, cloning or with nothing selected leave results alone.
			// Otherwise both times become NaN and stored AREA_HRR records and the slice image are
			// dropped, so a new calculation is needed.
			if (IsChangeNotificationEnabled && _model.Cursor.Object != null)
			{
				EvacuationStartTime = double.NaN;
				TimeReachThresholdValue = double.NaN;

				ClearAREA_HRR();
				MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
			}
		}
		private void UpdateTne(object arg)
		{
			if (IsChangeNotificationEnabled && _model.Cursor.Object != null)
			{
				// Only Tne is recomputed, from the stored threshold time and the current delays.
				// For a building without a warning system this is just the ClassFPO limit.
				EvacuationStartTime = GetTneSeconds();
				MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
			}
		}
		#endregion

		#region methods of property changed

		/// <summary>
		/// Вызывается при оборудовании здания системой APS_SOUE
		/// </summary>
		/// <param name="arg">Объект</param>
		private void onIsEquippedChanged(object arg)
		{
			// Every member of the show/hide group follows the checkbox, including the chart scale
			// controls and Tsizod; the methodic check below may hide Tsizod again.
			foreach (IProperty prop in _show_hide_properties)
			{
				prop.IsVisible = _BuildingIsEquippedAPS_SOUE;
			}

			// При изменении методики
			var calc = getObjectCast<ICalculation>();
			if (calc != null)
			{
				// Under another methodic the industrial properties are hidden even though the loop
				// just showed them. Without a calculation they keep the visibility set by the
				// loop.
				if (calc.getCalculationMethodic() != CalculationMethodic.IndustrialMethodic_NEW)
				{
					foreach (IProperty prop in _industrial_properties)
					{
						prop.IsVisible = false;
					}
				}
			}

			// The detector-type pass then narrows the per-type properties. It changes no
			// visibility when the checkbox is off, so everything stays hidden.
			onDetectorTypeChanged(null);

			if (IsChangeNotificationEnabled)
				MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		/// <summary>
		/// Вызывается при изменении SmokeAspirationDetectorClass
		/// </summary>
		///	<param name="arg">Объект</param>
		private void onSmokeAspirationDetectorClassChanged(object arg)
		{
			// The class letter decides which threshold and delay properties match, so the whole
			// type pass is rerun.
			onDetectorTypeChanged(null);
		}

		/// <summary>
		/// Вызывается при изменении MaximumDistanceOrArea
		/// </summary>
		///	<param name="arg">Объект</param>
		private void onMaximumDistanceOrAreaChanged(object arg)
		{
			onDetectorTypeChanged(null);
		}

		/// <summary>
		/// Расчет площади помещения
		/// </summary>
		private void CalcMaximumDistanceBetweenFireDetectors_FieldArea()
		{
			double MaximumDistanceBetweenFireDetectors_FieldArea;
			// The diameter is the smaller of the circle equal to the room and the detector's
			// control circle. A 20 m² room with radius 6.4 m gives 2·2.52 ≈ 5.05 m. A 200 m² room
			// gives 2·min(7.98, 6.4) = 12.8 m, about 128.7 m². For flame and linear detectors the
			// radius is NaN, and Math.Min returns NaN.
			MaximumDistanceBetweenFireDetectors_FieldArea = 2 * Math.Min(Math.Sqrt(RoomArea / Math.PI), GetRadiusControlZonePropertyValue());

			getProperty("MaximumDistanceBetweenFireDetectors_FieldArea").setValue(MaximumDistanceBetweenFireDetectors_FieldArea);
		}

		public bool IsArea
		{
			get
			{
				// True only when the selector holds the localized "Area" text; the default
				// "MaximumDistance" gives false.
				return _MaximumDistanceOrArea == LocalizerBus.getL("Area");
			}
		}

		/// <summary>
		/// Вызывается при изменении DetectorType
		/// </summary>
		///	<param name="arg">Объект</param>
		private void onDetectorTypeChanged(object arg)
		{
			// With no warning system nothing is re-shown, so all detector-specific properties stay
			// as onIsEquippedChanged left them.
			if (_BuildingIsEquippedAPS_SOUE)
			{
				foreach (IProperty prop in _threshold_value_properties)
				{
					string threshold_prop = prop.Name;
					// The text after the first underscore is the type key:
					// ThresholdValue_CO_GasDetector yields CO_GasDetector, whose localized form is
					// compared with _DetectorType.
					threshold_prop = threshold_prop.Substring(threshold_prop.IndexOf("_") + 1);
					if (_DetectorType == LocalizerBus.getL("SmokeAspirationDetector"))
					{
						// For the aspiration detector, only the character before the first
						// underscore counts. With class B only
						// ThresholdValueB_SmokeAspirationDetector matches. Names such as
						// ThresholdValue_MaximumHeatDetector have 'e' there and stay hidden.
						prop.IsVisible = prop.Name.Substring(prop.Name.IndexOf("_") - 1, 1) == _SmokeAspirationDetectorClass;
					}
					else
					{
						prop.IsVisible = LocalizerBus.getL(threshold_prop) == _DetectorType;
					}
				}

				{
					bool radius_control_visible = true;
					if (radius_control_visible)
					{
						// Flame and linear detectors have no control radius, so the field area and
						// room area inputs are hidden for them.
						if (_DetectorType == LocalizerBus.getL("FlameDetector")
							|| _DetectorType == LocalizerBus.getL("LinearSmokeDetector"))
						{
							radius_control_visible = false;
						}
					}

					foreach (IProperty prop in _maximum_distance_between_fire_detectors_properties)
					{
						string maximum_distance_between_prop = prop.Name;
						maximum_distance_between_prop = maximum_distance_between_prop.Substring(maximum_distance_between_prop.IndexOf("_") + 1);
						prop.IsVisible = LocalizerBus.getL(maximum_distance_between_prop) == _DetectorType;
					}

					getProperty("MaximumDistanceBetweenFireDetectors_FieldArea").IsVisible = radius_control_visible;
					getProperty("RoomArea").IsVisible = radius_control_visible;

					// All delays are hidden first, then the single matching one is shown. Every
					// DetectorType item, and each aspiration class, has a delay property.
					foreach (IProperty prop in _tinert_properties)
					{
						prop.IsVisible = false;
					}
					GetDelayTimeInertiaOfFireDetectionSystemProperty().IsVisible = true;

					getProperty("SmokeAspirationDetectorClass").IsVisible = _DetectorType == LocalizerBus.getL("SmokeAspirationDetector");

					// The distance-or-area selector is hidden for every detector type.
					getProperty("MaximumDistanceOrArea").IsVisible = false;

					if(_DetectorType == LocalizerBus.getL("FlameDetector"))
					{
						getProperty("FDSSurface").IsVisible = false;
						getProperty("FDSDevice").IsVisible = false;
						getProperty("PreviewSliceButton").IsReadOnly = true;
						// The flame detector gets a fixed 30 s threshold time and an immediate
						// Tne, with no data query.
						TimeReachThresholdValue = 30;
						EvacuationStartTime = GetTneSeconds();
					}
					else
					{
						// The linear detector reads a device and the other types read a surface.
						// The slice preview needs a surface, so it is read-only for the linear
						// type.
						getProperty("FDSSurface").IsVisible = _DetectorType != LocalizerBus.getL("LinearSmokeDetector");
						getProperty("FDSDevice").IsVisible = _DetectorType == LocalizerBus.getL("LinearSmokeDetector");
						getProperty("PreviewSliceButton").IsReadOnly = _DetectorType == LocalizerBus.getL("LinearSmokeDetector");
					}

					foreach (IProperty prop in _radiuscontrolzone_properties)
					{
						prop.IsVisible = false;
					}

					// No radius is shown for flame and linear detectors, because the lookup
					// returns null for them.
					IProperty radiuscontrolzone = GetRadiusControlZoneProperty();
					if (radiuscontrolzone != null)
						radiuscontrolzone.IsVisible = true;


					// The field area is recomputed for the new radius. Switching from point smoke
					// (6.4 m) to maximum heat (3.5 m) in a 200 m² room changes L from 12.8 m to 7
					// m.
					CalcMaximumDistanceBetweenFireDetectors_FieldArea();
				}
			}

			if (IsChangeNotificationEnabled)
				MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}
		#endregion

		#region methods

		/// <summary>
		/// Приведение к IScenario для дочерних объектов
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <returns>Возвращает сценарий</returns>
		public override IObject castToParent(IObject obj)
		{
			// A null input gives null; otherwise the parent is the nearest scenario found from the
			// given object.
			if (obj == null)
				return null;

			return obj.getObject<IScenario>();
		}

		private void SetThresholdDefaultValue()
		{
			// The room temperature comes from configuration, with 35 as fallback. Heat thresholds
			// are derived from it: 55 °C for the maximum and maximum-differential types, 65 °C for
			// the sprinkler.
			double max_temperature = ConfigBus.getParameter<double>("MaximumRoomTemperature", 35);

			// Пороговые значения
			ThresholdValue_PointOptoelectronicSmokeDetector = 0.023;
			_ThresholdValue_DifferentialHeatDetector = 10;
			_ThresholdValueT_MaximumDifferentialHeatDetector = 10;
			ThresholdValueA_SmokeAspirationDetector = 0.004;
			ThresholdValueB_SmokeAspirationDetector = 0.01;
			ThresholdValueC_SmokeAspirationDetector = 0.023;
			_ThresholdValue_CO_GasDetector = 100;
			ThresholdValue_LinearSmokeDetector = 5.2;

			// Температурные пороговые значения
			SetThresholdDefaultTemperatureValue(max_temperature);
		}

		public void SetThresholdDefaultTemperatureValue(double Tmax)
		{
			// Public so callers can re-derive the temperature thresholds for another maximum. Tmax
			// 40 gives 60 °C for both heat types and 70 °C for the sprinkler; the user floor hook
			// is not applied.
			_ThresholdValue_MaximumHeatDetector = Tmax + 20;
			_ThresholdValue_MaximumDifferentialHeatDetector = Tmax + 20;
			_ThresholdValue_SprinklerAUP = Tmax + 30;
		}

		private void SetMaximumDistanceBetweenFireDetectorsDefaultValue()
		{
			// Максимальное расстояние между пожарными извещателями
			_MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector = 9;
			_MaximumDistanceBetweenFireDetectors_MaximumHeatDetector = 5;
			_MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector = 5;
			_MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector = 5;
			_MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector = 9;
			_MaximumDistanceBetweenFireDetectors_CO_GasDetector = 9;
			_MaximumDistanceBetweenFireDetectors_SprinklerAUP = 3.5;
			_MaximumDistanceBetweenFireDetectors_LinearSmokeDetector = 9;
		}

		/// <summary>
		/// Sets the inertia delay defaults. Aspiration classes A/B/C get 80/110/140 s and the
		/// sprinkler 180 s.
		/// </summary>
		private void SetDelayTimeInertiaOfFireDetectionSystemDefaultValue()
		{
			// Время задержки, связанное с инерционностью системы обнаружения пожара
			_DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector = 20;
			_DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector = 20;
			_DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector = 20;
			_DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector = 20;
			_DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector = 80;
			_DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector = 110;
			_DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector = 140;
			_DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector = 20;
			_DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP = 180;
			_DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector = 20;
			_DelayTimeInertiaOfFireDetectionSystem_FlameDetector = 20;
		}

		public double GetThresholdValue()
		{
			// Returns the active detector's threshold in its stored unit: Np/m for smoke and
			// aspiration, dB for linear, °C for heat and sprinkler, and ppm scaled to a fraction
			// for CO. Without a matching property, the result is NaN.
			double val = double.NaN;

			IProperty prop = GetThresholdValueProperty();
			if (prop != null)
			{
				if (prop is CCompositeProperty)
				{
					var subprops = ((CCompositeProperty)prop).GetProperties();
					if (subprops != null && subprops.Length > 0)
					{
						// For a composite the first sub-property is the main quantity, which holds
						// the stored value.
						prop = subprops[0];
					}
				}

				CDoubleProperty dprop = prop as CDoubleProperty;

				// The property found must be a CDoubleProperty; the cast result is used directly.
				// For CO, 100 ppm becomes 0.0001 on the next line.
				val = dprop.getValue();
				// Для PPM расчётная величина обнаружения будет равна
				if (dprop.MeasureUnit == "ppm")
					val *= 0.000001;
			}

			return val;
		}

		public double GetRadiusControlZonePropertyValue()
		{
			// NaN for flame and linear detectors, which have no radius property. This NaN also
			// makes the field diameter NaN.
			double val = double.NaN;

			IProperty prop = GetRadiusControlZoneProperty();
			if (prop != null)
			{
				CDoubleProperty dprop = prop as CDoubleProperty;
				if (dprop != null)
				{
					val = dprop.getValue();
				}
			}

			return val;
		}

		public bool SetRadiusControlZonePropertyValue(double val)
		{
			// Returns false when no per-type radius applies, so writing RadiusControlZone for a
			// flame or linear detector changes nothing.
			bool result = false;

			IProperty prop = GetRadiusControlZoneProperty();
			if (prop != null)
			{
				CDoubleProperty dprop = prop as CDoubleProperty;
				if (dprop != null)
				{
					result = true;
					dprop.setValue(val);
				}
			}

			return result;
		}

		public IProperty GetRadiusControlZoneProperty()
		{
			// Flame and linear detectors have no control zone.
			if (_DetectorType == LocalizerBus.getL("FlameDetector")
							|| _DetectorType == LocalizerBus.getL("LinearSmokeDetector"))
				return null;

			foreach (IProperty prop in _radiuscontrolzone_properties)
			{
				string radiuscontrolzone_prop = prop.Name;
				// The first underscore splits the name: RadiusControlZone_CO_GasDetector gives
				// CO_GasDetector, and RadiusControlZone_SmokeAspirationDetector matches the
				// aspiration type directly, without a class letter.
				radiuscontrolzone_prop = radiuscontrolzone_prop.Substring(radiuscontrolzone_prop.IndexOf("_") + 1);

				IProperty returned_prop = prop;
				// The per-type radii are plain double properties, so this unwrapping leaves them
				// unchanged; it matters only for composites.
				if (prop is CCompositeProperty)
				{
					var subprops = ((CCompositeProperty)prop).GetProperties();
					if (subprops != null && subprops.Length > 0)
					{
						returned_prop = subprops[0];
					}
				}

				if (LocalizerBus.getL(radiuscontrolzone_prop) == _DetectorType)
					return returned_prop;
			}

			return null;
		}

		public IProperty GetThresholdValueProperty()
		{
			// Returns the first match in creation order. For composites it returns the main
			// sub-property rather than the composite itself, which is what GetThresholdValue
			// expects.
			foreach (IProperty prop in _threshold_value_properties)
			{
				string threshold_prop = prop.Name;
				threshold_prop = threshold_prop.Substring(threshold_prop.IndexOf("_") + 1);

				IProperty returned_prop = prop;
				if (prop is CCompositeProperty)
				{
					var subprops = ((CCompositeProperty)prop).GetProperties();
					if (subprops != null && subprops.Length > 0)
					{
						returned_prop = subprops[0];
					}
				}

				// Two ways to match. For the aspiration detector, the class letter before the
				// first underscore must equal the selected class. Otherwise the suffix after the
				// first underscore, localized, must equal the detector type. For the aspiration
				// detector only the class letter decides.
				if(_DetectorType == LocalizerBus.getL("SmokeAspirationDetector")
					? prop.Name.Substring(prop.Name.IndexOf("_") - 1, 1) == _SmokeAspirationDetectorClass
					: LocalizerBus.getL(threshold_prop) == _DetectorType)
					return returned_prop;
			}

			return null;
		}

		public IProperty GetMaximumDistanceBetweenFireDetectors_FieldAreaProperty()
		{
			// The field area composite applies only to types with a control radius; flame and
			// linear get null.
			if (_DetectorType != LocalizerBus.getL("LinearSmokeDetector")
							&& _DetectorType != LocalizerBus.getL("FlameDetector"))
				// Возможно нужно переименовать (касается концепции MaximumDistanceBetweenFireDetectors_FieldArea)
				return getProperty("MaximumDistanceBetweenFireDetectors_FieldArea");

			return null;
		}

		public IProperty GetTinertProperty()
		{
			// Same matching as GetDelayTimeInertiaOfFireDetectionSystemProperty: class letter for
			// the aspiration detector, localized suffix otherwise. Returns the first match or
			// null.
			foreach (IProperty prop in _tinert_properties)
			{
				string tinert_prop = prop.Name;
				tinert_prop = tinert_prop.Substring(tinert_prop.IndexOf("_") + 1);
				if(_DetectorType == LocalizerBus.getL("SmokeAspirationDetector")
					? prop.Name.Substring(prop.Name.IndexOf("_") - 1, 1) == _SmokeAspirationDetectorClass
					: LocalizerBus.getL(tinert_prop) == _DetectorType)
					return prop;
			}
			return null;
		}

		public double GetF()
		{
			// Index 1 is the area quantity added second through AddQuantity; index 0 would be the
			// length. For a 5.05 m diameter this returns about 20 m².
			return ((CDoubleProperty)((CCompositeProperty)getProperty("MaximumDistanceBetweenFireDetectors_FieldArea")).GetProperties()[1]).getValue();
		}

		public double CalcF(double L)
		{
			// Калькулятор по формуле
			return Math.PI * L * L / 4;
		}

		private string GetTprevFormattedString()
		{
			// Shows "---" while ClassFPO yields no number; otherwise the value is converted to the
			// configured time unit.
			string prev = "---";
			// Время проведения предварительных действий, предшествующих началу эвакуации (Tprev)
			var tprev_seconds = GetTprevSeconds();
			if (!double.IsNaN(tprev_seconds))
				prev = CTimeUnitOfMeasurement.GetValue(tprev_seconds) + " " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());
			return prev;
		}

		public double GetTthrSeconds()
		{
			// Returns the raw stored value. While it is NaN, the Tne sum in GetTneSecondsFull is
			// NaN too.
			return _TimeReachThresholdValue;
		}

		private IProperty GetDelayTimeInertiaOfFireDetectionSystemProperty()
		{
			foreach (IProperty prop in _tinert_properties)
			{
				string tinert_prop = prop.Name;
				tinert_prop = tinert_prop.Substring(tinert_prop.IndexOf("_") + 1);

				// For the aspiration detector only the class letter decides. Class B returns the B
				// delay, which defaults to 110 s.
				if (_DetectorType == LocalizerBus.getL("SmokeAspirationDetector"))
				{
					if (prop.Name.Substring(prop.Name.IndexOf("_") - 1, 1) != _SmokeAspirationDetectorClass)
					{
						continue;
					}
					return prop;
				}
				else
				{
					if (LocalizerBus.getL(tinert_prop) == _DetectorType)
						return prop;
				}
			}

			return null;
		}

		private double GetTinertsSeconds()
		{
			double val = double.NaN;

			// NaN unless a matching property exists and is a CDoubleProperty.
			IProperty prop = GetDelayTimeInertiaOfFireDetectionSystemProperty();
			CDoubleProperty dprop = prop as CDoubleProperty;
			if (dprop != null)
				val = dprop.getValue();

			return val;
		}

		private double GetTsoueSeconds()
		{
			// This is the alert delay, the same for every detector type.
			return _DelayTimeAlertingPeopleCaseOfFire;
		}

		private double GetTprevSeconds()
		{
			double Tprev = double.NaN;
			if (_model != null)
			{
				IScenario scenario = getObjectCast<IScenario>();
				if (scenario != null)
				{
					// Requires ClassFPO on the scenario; its value is converted to text with
					// ToString.
					string velbelia_st = (scenario.getProperty("ClassFPO").getValueAsObject()).ToString();
					string velbelia_num = null;
					// Dots are removed, the first space-separated token is kept, and leading
					// characters are dropped one by one until the rest parses. "1.3 x" gives 13
					// and 60 s. "X1.2" gives 12 and 60 s. "5" gives 30 s. An empty token leaves
					// NaN.
					var pars = velbelia_st.Replace(".", string.Empty).Split(' ');
					if (pars.Length > 0)
						velbelia_num = pars[0];

					if (velbelia_num != null)
					{
						while (velbelia_num.Length > 0)
						{
							int n;
							if (int.TryParse(velbelia_num, out n))
							{
								// Проведение предварительных действий до начала эвакуации. 
								Tprev = 30;
								if (n >= 11 && n <= 14)
								{
									Tprev = 60;
								}
								break;
							}

							velbelia_num = velbelia_num.Remove(0, 1);
						}
					}
				}
			}
			return Tprev;
		}

		public string GetTimeFormatted(double seconds)
		{
			// Converts seconds into the configured unit with CTimeUnitOfMeasurement and formats up
			// to two decimals plus the localized unit name, so NaN shows as "---".
			double val = seconds;
			val = CTimeUnitOfMeasurement.GetValue(val);
			string measure_unit = LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName());

			string format = "{0:0.##}";

			if (double.IsNaN(val))
				return "---";

			if (string.IsNullOrWhiteSpace(format))
				return val.ToString();

			if (string.IsNullOrWhiteSpace(measure_unit))
				return string.Format(format, val);

			return string.Format(format + " " + measure_unit, val);
		}

		public double GetTsizod()
		{
			// Расчёт продолжительности пожара производится по методике
			if (getObjectCast<ICalculation>().getCalculationMethodic() == CalculationMethodic.IndustrialMethodic_NEW
				&& _BuildingIsEquippedAPS_SOUE)
				// Расчётный показатель для имитирования зданий и помещений с массовым пребыванием людей
				return _Tsizod;
			else
				return 0;
		}

		public double GetTneSecondsFull()
		{
			// Any NaN term makes the sum NaN. Example: threshold 45 s, inertia 20 s, alert 0 s,
			// Tprev 30 s, Tsizod 0 s gives 95 s.
			return GetTthrSeconds() + GetTinertsSeconds() + GetTsoueSeconds() + GetTprevSeconds() + GetTsizod();
		}

		public bool CheckClassFPO()
		{
			// True when some suffix of the first ClassFPO token parses as an integer. The loop
			// strips characters to the end, but once res is true it stays true. Empty or blank
			// ClassFPO, or a missing scenario, gives false.
			bool res = false;
			IScenario scenario = getObjectCast<IScenario>();
			if (scenario != null)
			{
				string velbelia_st = (scenario.getProperty("ClassFPO").getValueAsObject()).ToString();
				if(!string.IsNullOrWhiteSpace(velbelia_st))
				{
					string velbelia_num = null;
					var pars = velbelia_st.Replace(".", string.Empty).Split(' ');
					if (pars.Length > 0)
						velbelia_num = pars[0];

					while (velbelia_num.Length > 0)
					{
						int n;
						if (int.TryParse(velbelia_num, out n))
						{
							res = true;
						}

						velbelia_num = velbelia_num.Remove(0, 1);
					}
				}
			}

			return res;
		}

		public double GetTneSeconds()
		{
			double result = double.NaN;

			// Without a numeric ClassFPO no time limit can be found, so Tne stays NaN.
			if (CheckClassFPO())
			{
				// An equipped building also needs computed data (IsDataExist, always true for the
				// flame type). An unequipped one does not, because its Tne is just the ClassFPO
				// limit.
				if (!BuildingIsEquippedAPS_SOUE
					|| IsDataExist())
				{
					double result_full = GetTneSecondsFull();

					// Критическая продолжительность пожара
					result = GetTneSeconds(result_full);
				}
			}

			return result;
		}
		/// <summary>
		/// Расчитывает критическую продолжительность пожара исходя из продолжительности работы системы обнаружения пожара, оповещения и пороговогового значения
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public double GetTneSeconds(double result)
		{
			// Without a model, scenario or parsable ClassFPO, the given value is only passed
			// through TruncateUp(2).
			if (_model != null)
			{
				IScenario scenario = getObjectCast<IScenario>();
				if (scenario != null)
				{
					string velbelia_st = (scenario.getProperty("ClassFPO").getValueAsObject()).ToString();
					// Ограничения времени пожара в зависимости от класса ОФП
					double Time_ClassFPO_limit;
					if (GetTneForClassFPO(velbelia_st, out Time_ClassFPO_limit))
					{
						
						// частный случай, когда время срабатывания извещателя не определено - тогда критическое время назначается по условию, что пожар развивается до опасной зоны.
						if (double.IsNaN(result))
						{
							double calc_time = double.NaN;
							if (scenario != null)
							{
								calc_time = scenario.VELBELIACalculationTime;
							}
							// Если Tlsf и Тсу больше времени расчёта То результат назначается временем, время считанное ранее исходя из классов ОФП и пожара.
							if (calc_time + GetTinertsSeconds() + GetTsoueSeconds() + GetTprevSeconds() > Time_ClassFPO_limit)
							{
								result = Time_ClassFPO_limit;
							}
						}
						// An equipped building takes the smaller value: 95 s against a 120 s limit
						// gives 95, 150 s gives 120. Math.Min returns NaN if either value is NaN.
						if (BuildingIsEquippedAPS_SOUE)
						{
							result = Math.Min(result, Time_ClassFPO_limit);
						}
						else
						{
							// Without a warning system, Tne is the ClassFPO limit regardless of
							// detector times.
							result = Time_ClassFPO_limit;
						}


					}

				}
			}

			return result.TruncateUp(2);
		}

		public bool GetTneForClassFPO(string ClassFPO, out double result)
		{
			// result is NaN on every false return.
			result = double.NaN;

			if (_model != null)
			{
				ICalculation calc = getObjectCast<ICalculation>();
				IScenario scenario = getObjectCast<IScenario>();
				if (scenario != null)
				{
					string velbelia_num = null;
					// ClassFPO is parsed the same way as in GetTprevSeconds. Numbers 11 to 14 give
					// 120 s under IndustrialMethodic_NEW and 360 s otherwise; other numbers give
					// 120 s and 180 s. The calculation from getObjectCast is used without a null
					// check.
					var pars = ClassFPO.Replace(".", string.Empty).Split(' ');
					if (pars.Length > 0)
						velbelia_num = pars[0];

					if (velbelia_num != null)
					{
						while (velbelia_num.Length > 0)
						{
							int n;
							if (int.TryParse(velbelia_num, out n))
							{
								// Ограничения времени пожара в зависимости от класса ОФП
								if (n >= 11 && n <= 14)
								{
									if (calc.getCalculationMethodic() == CalculationMethodic.IndustrialMethodic_NEW)
									{
										result = 120;
									}
									else
									{
										result = 360;
									}
								}
								else
								{
									if (calc.getCalculationMethodic() == CalculationMethodic.IndustrialMethodic_NEW)
									{
										result = 120;
									}
									else
									{
										result = 180;
									}
								}

								return true;
							}
							else
							{
								velbelia_num = velbelia_num.Remove(0, 1);
							}
						}
					}
				}
			}

			return false;
		}

		public List<KeyValuePair<string, object>> getSurfacesItems()
		{
			Func<IFDSSurface, bool> filter_func = null;
			// Each type is paired with the FDS quantities it reads: extinction for smoke and
			// aspiration, temperature for maximum heat and sprinkler, CO volume fraction for the
			// gas detector.
			if (_DetectorType == LocalizerBus.getL("PointOptoelectronicSmokeDetector"))
			{
				filter_func = (IFDSSurface surface) => surface.Quantity == "EXTINCTION COEFFICIENT" ||
																			   surface.Quantity == "SOOT EXTINCTION COEFFICIENT";
			}
			else if (_DetectorType == LocalizerBus.getL("MaximumHeatDetector"))
			{
				filter_func = (IFDSSurface surface) => surface.Quantity == "TEMPERATURE";
			}
			else if (_DetectorType == LocalizerBus.getL("DifferentialHeatDetector") ||
				_DetectorType == LocalizerBus.getL("MaximumDifferentialHeatDetector"))
			{
			}
			else if (_DetectorType == LocalizerBus.getL("SmokeAspirationDetector"))
			{
				filter_func = (IFDSSurface surface) => surface.Quantity == "EXTINCTION COEFFICIENT" ||
																			   surface.Quantity == "SOOT EXTINCTION COEFFICIENT";
			}
			else if (_DetectorType == LocalizerBus.getL("CO_GasDetector"))
			{
				filter_func = (IFDSSurface surface) => surface.Quantity == "CARBON MONOXIDE VOLUME FRACTION" ||
															   (surface.Quantity == "VOLUME FRACTION" && surface.SPEC_ID == "CARBON MONOXIDE");
			}
			else if (_DetectorType == LocalizerBus.getL("SprinklerAUP"))
			{
				filter_func = (IFDSSurface surface) => surface.Quantity == "TEMPERATURE";
			}

			// Types without a filter (the differential heat types, linear and flame) get an empty
			// list.
			var items = new List<KeyValuePair<string, object>>();

			if (filter_func != null)
			{
				// Requires a scenario; without an import manager under it the list is empty.
				var import_mgr = getObjectCast<IScenario>().getChildCast<IImportFDSObjectManager>();
				if (import_mgr == null)
					return items;

				var surfaces = new List<IFDSSurface>();
				import_mgr.getAllChildsCast<IFDSSurface>(surfaces);

				foreach (var surface in surfaces)
				{
					// Only surfaces whose AxisName is "PBZ" are offered, each listed by name.
					if (surface.AxisName == "PBZ" && filter_func(surface))
						items.Add(new KeyValuePair<string, object>(surface.getName(), surface));
				}
			}

			return items;
		}

		/// <summary>
		/// Реакция на выбор поверхности
		/// </summary>
		/// <param name="args"></param>
		private void onSelectSurface(object args)
		{
			ClearAREA_HRR();
			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		public List<KeyValuePair<string, object>> getFDSDevicesItems()
		{
			Func<IFDSDevice, bool> filter_func = null;
			// Only the linear detector has a device filter; all other types get an empty list.
			if (_DetectorType == LocalizerBus.getL("LinearSmokeDetector"))
			{
				filter_func = (IFDSDevice device) => device.Quantity == "PATH OBSCURATION";
			}

			var items = new List<KeyValuePair<string, object>>();

			if (filter_func != null)
			{
				// Requires a scenario; without a device manager under it the list is empty.
				var device_mgr = getObjectCast<IScenario>().getChildCast<IFDSDeviceManager>();
				if (device_mgr == null)
					return items;

				var devices = new List<IFDSDevice>();
				device_mgr.getAllChildsCast<IFDSDevice>(devices);

				foreach (var device in devices)
				{
					if (filter_func(device))
						items.Add(new KeyValuePair<string, object>(device.getName(), device));
				}
			}

			return items;
		}

		/// <summary>
		/// Реакция на выбор устройства
		/// </summary>
		/// <param name="args"></param>
		private void onSelectFDSDevice(object args)
		{
			// Unlike onSelectSurface, a new device also clears the threshold time before deleting
			// stored records.
			TimeReachThresholdValue = double.NaN;
			ClearAREA_HRR();
			MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
		}

		public void CalculateTimeReachThresholdValue()
		{
			// The computation runs in whatever handles this query; this method sends it and
			// returns nothing.
			CQuery query = new CQuery((int)QueryTypes.Q_FPO_CALCULATE_TIME_REACH_TRESHOLD_VALUE);
			query.setParameter("Object", this);
			MessageBus.sendQuery(query);
		}

		public void OnMaximumDistanceBetweenFireDetectors_FieldAreaChange()
		{
			rskEvacuationStartTimeDetect start_time_det = this;
			// Tne, the slice image and the threshold time are cleared first, so a search that
			// finds nothing leaves them cleared.
			start_time_det.EvacuationStartTime = double.NaN;
			start_time_det.setPropertyValue("Image", null);
			start_time_det.TimeReachThresholdValue = double.NaN;

			IScenario scenario = getObjectCast<IScenario>();
			// The comparison relies on the DetectorType property's string form being the selected
			// item text.
			string det_type = start_time_det.getProperty("DetectorType").ToString();
			if (det_type == LocalizerBus.getL("FlameDetector"))
			{
				start_time_det.TimeReachThresholdValue = 30d;
				start_time_det.EvacuationStartTime = GetTneSeconds();
				return;
			}

			IFDSDevice dev = null;
			if (det_type == LocalizerBus.getL("LinearSmokeDetector"))
			{
				dev = start_time_det.FDSDevice;
			}

			// A linear detector with a device uses its obscuration records; a linear detector
			// without one continues to the surface path below.
			if (dev != null)
			{
				string SectionId = scenario.getId();
				string SourceID = dev.FDSObjectId;
				CQuery query_1 = new CQuery((int)QueryCode.GET_RECORDS);
				query_1.setParameter("SectionId", SectionId);
				query_1.setParameter("SourceId", SourceID);
				query_1.setParameter("LinkedObject", dev);
				MessageBus.sendQuery(query_1);

				var updated_datarecords = query_1.getParameter<List<IDataRecord>>("DataRecords");

				// The dB threshold becomes a percentage with the reverse formula of the linear
				// composite: 5.2 dB gives about 69.8 %. A NaN threshold skips the search.
				double threshold_10 = 100 * (1 - Math.Pow(10, -start_time_det.GetThresholdValue() / 10));

				if (!double.IsNaN(threshold_10))
				{
					int first_record = -1;
					// Finds the first record strictly above the threshold; a record equal to it
					// does not count.
					for (int i = 0; i < updated_datarecords.Count; i++)
					{
						if (updated_datarecords[i].Value > threshold_10)
						{
							first_record = i;
							break;
						}
					}
					if (first_record >= 0)
					{
						IDataRecord curr = updated_datarecords[first_record];
						IDataRecord prev;
						// When the first record already exceeds the threshold, the curve is taken
						// to start at time 0 with value 0.
						if (first_record > 0)
							prev = updated_datarecords[first_record - 1];
						else
						{
							prev = new CDataRecord();
							prev.RelativeTime = 0;
							prev.Value = 0;
						}

						double x1 = prev.RelativeTime;
						double x2 = curr.RelativeTime;

						double El1 = prev.Value;
						double El2 = curr.Value;

						//calc
						start_time_det.TimeReachThresholdValue = (threshold_10 - El1) * (x2 - x1) / (El2 - El1) + x1;
						start_time_det.EvacuationStartTime = GetTneSeconds();
					}
				}

				// If no record exceeds the threshold, the threshold time and Tne stay NaN.
				return;
			}

			// Without a surface nothing more is computed and the cleared values remain.
			if (start_time_det.FDSSurface == null)
				return;

			//Определяем Area_HRR
			string SectionId1 = scenario.getId();
			string SourceID1 = CStringGlobalStorage.GetString("AREA_HRR");

			// Находим критическую площадь очага пожара Ff.
			float Ff = (float)start_time_det.GetF();

			double Tmax;
			start_time_det.GetTneForClassFPO(scenario.ClassFPO, out Tmax);

			CQuery query_2 = new CQuery((int)QueryCode.GET_RECORDS);
			query_2.setParameter("SectionId", SectionId1);
			query_2.setParameter("SourceId", SourceID1);
			MessageBus.sendQuery(query_2);

			var datarecords = query_2.getParameter<List<IDataRecord>>("DataRecords");

			// Takes the time of the first AREA_HRR record whose value reaches Ff, with no
			// interpolation. With Ff = 20 and records (30 s, 12), (40 s, 21), the result is 40 s.
			foreach (var datarecord in datarecords)
			{
				if (datarecord.Value >= Ff)
				{
					start_time_det.TimeReachThresholdValue = datarecord.RelativeTime;
					break;
				}
			}

			// Tne is recomputed even when no record reached Ff. GetTneSeconds then falls back to
			// the ClassFPO limit when the calculated time plus delays exceeds it.
			EvacuationStartTime = GetTneSeconds();
		}

		private void ClickAction()
		{
			// The viewer needs a surface, which is why the button is read-only for flame and
			// linear detectors.
			if (FDSSurface != null)
			{
				CQuery query3 = new CQuery((int)QueryTypes.Q_GET_HRRPUV_SLICE_ELEMENT_VALUES);
				query3.setParameter("Object", this);
				MessageBus.sendQuery(query3);

				// The query may return no element values, and width, height, cell sizes and R fall
				// back to 0. The dialog opens only with at least one time and a positive grid
				// size.
				ISliceElementsValues element_values = query3.isParameterExists("ElementsValues") ? query3.getParameter<ISliceElementsValues>("ElementsValues") : null;
				int width = query3.getParameter<int>("Width", 0);
				int height = query3.getParameter<int>("Height", 0);

				double CellWidthM = query3.getParameter<double>("CellWidthM", 0);
				double CellHeightM = query3.getParameter<double>("CellHeightM", 0);

				int R = query3.getParameter<int>("R", 0);

				if (element_values != null)
				{
					if (element_values.GetTimes().Length > 0)
					{
						if (width > 0 && height > 0)
						{
							CSlicePlayer player = new CSlicePlayer(width, height);
							int start_position = 0;
							player.CellWidthM = CellWidthM;
							player.CellHeightM = CellHeightM;
							player.SetElementsValues(element_values);
							// The start frame is the count of leading frame times below the
							// threshold time. Times 0, 10, 20, 30 with threshold 25 give position
							// 3, the 30 s frame. A NaN threshold fails the comparison at once,
							// giving position 0.
							foreach (float time in element_values.GetTimes())
							{
								if (!(time < TimeReachThresholdValue))
									break;
								start_position++;
							}
							player.Position = start_position;

							EffectiveDiameterSliceViewDialog dlg = new EffectiveDiameterSliceViewDialog(player, R);
							// The title shows the surface name and the threshold time with up to
							// two decimals in the configured unit name; the value itself is not
							// converted.
							string seconds_tr_str = string.Format("{0:0.##} " + LocalizerBus.getL(CTimeUnitOfMeasurement.GetUnitName()), TimeReachThresholdValue);
							dlg.Title = LocalizerBus.getL("FDSSurface") + "=" + FDSSurface.getName() + ". " + LocalizerBus.getL("TimeReachThresholdValue") + "=" + seconds_tr_str;

							dlg.ShowDialog();
						}
					}
				}
			}
		}
		#endregion

		#region Свойства
		/// <summary>
		/// Order
		/// </summary>
		public int Order
		{
			get;
			set;
		} = 5;

		/// <summary>
		/// Здание оборудовано системой оповещения людей при пожаре (Да-Нет)
		/// </summary>
		public bool BuildingIsEquippedAPS_SOUE
		{
			get
			{
				return _BuildingIsEquippedAPS_SOUE;
			}
			set
			{
				setPropertyValue(ref _BuildingIsEquippedAPS_SOUE, value);
			}
		}
		public IFDSSurface FDSSurface
		{
			get { return _FDSSurface; }
			set { setPropertyValue(ref _FDSSurface, value); }
		}
		public IFDSDevice FDSDevice
		{
			get { return _FDSDevice; }
			set { setPropertyValue(ref _FDSDevice, value); }
		}
		/// <summary>
		/// Тип пожарного извещателя
		/// </summary>
		public string DetectorType
		{
			get
			{
				return _DetectorType;
			}
			set
			{
				setPropertyValue(ref _DetectorType, value);
			}
		}
		/// <summary>
		/// Класс аспирационного извещателя
		/// </summary>
		public string SmokeAspirationDetectorClass
		{
			get
			{
				return _SmokeAspirationDetectorClass;
			}
			set
			{
				setPropertyValue(ref _SmokeAspirationDetectorClass, value);
			}
		}
		/// <summary>
		/// Пороговое значение точки помещения для PointOptoelectronicSmokeDetector
		/// </summary>
		public double ThresholdValue_PointOptoelectronicSmokeDetector
		{
			get { return _ThresholdValue_PointOptoelectronicSmokeDetector; }
			set { setPropertyValue(ref _ThresholdValue_PointOptoelectronicSmokeDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для MaximumHeatDetector
		/// </summary>
		public double ThresholdValue_MaximumHeatDetector
		{
			get { return _ThresholdValue_MaximumHeatDetector; }
			set { setPropertyValue(ref _ThresholdValue_MaximumHeatDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для DifferentialHeatDetector
		/// </summary>
		public double ThresholdValue_DifferentialHeatDetector
		{
			get { return _ThresholdValue_DifferentialHeatDetector; }
			set { setPropertyValue(ref _ThresholdValue_DifferentialHeatDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для MaximumDifferentialHeatDetector
		/// </summary>
		public double ThresholdValue_MaximumDifferentialHeatDetector
		{
			get { return _ThresholdValue_MaximumDifferentialHeatDetector; }
			set { setPropertyValue(ref _ThresholdValue_MaximumDifferentialHeatDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для MaximumDifferentialHeatDetector
		/// </summary>
		public double ThresholdValueT_MaximumDifferentialHeatDetector
		{
			get { return _ThresholdValueT_MaximumDifferentialHeatDetector; }
			set { setPropertyValue(ref _ThresholdValueT_MaximumDifferentialHeatDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для SmokeAspirationDetector - класс A
		/// </summary>
		public double ThresholdValueA_SmokeAspirationDetector
		{
			get { return _ThresholdValueA_SmokeAspirationDetector; }
			set { setPropertyValue(ref _ThresholdValueA_SmokeAspirationDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для SmokeAspirationDetector - класс B
		/// </summary>
		public double ThresholdValueB_SmokeAspirationDetector
		{
			get { return _ThresholdValueB_SmokeAspirationDetector; }
			set { setPropertyValue(ref _ThresholdValueB_SmokeAspirationDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для SmokeAspirationDetector - класс C
		/// </summary>
		public double ThresholdValueC_SmokeAspirationDetector
		{
			get { return _ThresholdValueC_SmokeAspirationDetector; }
			set { setPropertyValue(ref _ThresholdValueC_SmokeAspirationDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для CO_GasDetector
		/// </summary>
		public double ThresholdValue_CO_GasDetector
		{
			get { return _ThresholdValue_CO_GasDetector; }
			set { setPropertyValue(ref _ThresholdValue_CO_GasDetector, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для SprinklerAUP
		/// </summary>
		public double ThresholdValue_SprinklerAUP
		{
			get { return _ThresholdValue_SprinklerAUP; }
			set { setPropertyValue(ref _ThresholdValue_SprinklerAUP, value); }
		}

		/// <summary>
		/// Пороговое значение точки помещения для LinearSmokeDetector
		/// </summary>
		public double ThresholdValue_LinearSmokeDetector
		{
			get { return _ThresholdValue_LinearSmokeDetector; }
			set { setPropertyValue(ref _ThresholdValue_LinearSmokeDetector, value); }
		}

		/// <summary>
		///  Параметр максимального расстояния между пожарными извещателями или размер области (Расстояние или Площадь) 
		/// </summary>
		public string MaximumDistanceOrArea
		{
			get { return _MaximumDistanceOrArea; }
			set { setPropertyValue(ref _MaximumDistanceOrArea, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями или размер области
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_FieldArea
		{
			get { return _MaximumDistanceBetweenFireDetectors_FieldArea; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_FieldArea, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для PointOptoelectronicSmokeDetector
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector
		{
			get { return _MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_PointOptoelectronicSmokeDetector, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для MaximumHeatDetector
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_MaximumHeatDetector
		{
			get { return _MaximumDistanceBetweenFireDetectors_MaximumHeatDetector; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_MaximumHeatDetector, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для DifferentialHeatDetector
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector
		{
			get { return _MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_DifferentialHeatDetector, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для MaximumDifferentialHeatDetector
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector
		{
			get { return _MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_MaximumDifferentialHeatDetector, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для SmokeAspirationDetector
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector
		{
			get { return _MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_SmokeAspirationDetector, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для CO_GasDetector
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_CO_GasDetector
		{
			get { return _MaximumDistanceBetweenFireDetectors_CO_GasDetector; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_CO_GasDetector, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для SprinklerAUP (расчётное значение)
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_SprinklerAUP
		{
			get { return _MaximumDistanceBetweenFireDetectors_SprinklerAUP; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_SprinklerAUP, value); }
		}

		/// <summary>
		/// Максимальное расстояние между пожарными извещателями, м для LinearSmokeDetector
		/// </summary>
		public double MaximumDistanceBetweenFireDetectors_LinearSmokeDetector
		{
			get { return _MaximumDistanceBetweenFireDetectors_LinearSmokeDetector; }
			set { setPropertyValue(ref _MaximumDistanceBetweenFireDetectors_LinearSmokeDetector, value); }
		}

		/// <summary>
		/// Владеющая площадь для <see cref="MaximumDistanceOrArea"/> - Расстояние
		/// </summary>
		private void SetAreaByMaximumDistanceOrArea(ref double storage, double val, [CallerMemberName] string propertyName = null)
		{
			setPropertyValue(ref _Area_If_MaximumDistanceOrArea_Equal_Area, val, "Area_If_MaximumDistanceOrArea_Equal_Area");
		}
		private double GetAreaByMaximumDistanceOrArea(double storage)
		{
			return _Area_If_MaximumDistanceOrArea_Equal_Area;
		}

		/// <summary>
		/// Время достижения порогового значения срабатывания пожарного извещателя в с
		/// </summary>
		public double TimeReachThresholdValue
		{
			get { return _TimeReachThresholdValue; }
			set { setPropertyValue(ref _TimeReachThresholdValue, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для PointOptoelectronicSmokeDetector
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_PointOptoelectronicSmokeDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для MaximumHeatDetector
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_MaximumHeatDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для DifferentialHeatDetector
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_DifferentialHeatDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для MaximumDifferentialHeatDetector
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_MaximumDifferentialHeatDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SmokeAspirationDetector - класс A
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystemA_SmokeAspirationDetector, value); }
		}
		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SmokeAspirationDetector - класс B
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector, value); }
		}
		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SmokeAspirationDetector - класс C
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystemC_SmokeAspirationDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для CO_GasDetector
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_CO_GasDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для SprinklerAUP
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_SprinklerAUP, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для LinearSmokeDetector
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_LinearSmokeDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с инерционностью системы обнаружения пожара, с для FlameDetector
		/// </summary>
		public double DelayTimeInertiaOfFireDetectionSystem_FlameDetector
		{
			get { return _DelayTimeInertiaOfFireDetectionSystem_FlameDetector; }
			set { setPropertyValue(ref _DelayTimeInertiaOfFireDetectionSystem_FlameDetector, value); }
		}

		/// <summary>
		/// Время задержки, связанное с задержкой оповещения людей при пожаре, с
		/// </summary>
		public double DelayTimeAlertingPeopleCaseOfFire
		{
			get { return _DelayTimeAlertingPeopleCaseOfFire; }
			set { setPropertyValue(ref _DelayTimeAlertingPeopleCaseOfFire, value); }
		}

		/// <summary>
		/// Время надевания и включения в средства индивидуальной защиты органов дыхания
		/// </summary>
		public double Tsizod
		{
			get { return _Tsizod; }
			set { setPropertyValue(ref _Tsizod, value); }
		}

		/// <summary>
		/// Время начала эвакуации, с
		/// </summary>
		public double EvacuationStartTime
		{
			get { return _EvacuationStartTime; }
			set { setPropertyValue(ref _EvacuationStartTime, value); }
		}

		/// <summary>
		/// Площадь в помещении, м2
		/// </summary>
		public double RoomArea
		{
			get { return _RoomArea; }
			set { setPropertyValue(ref _RoomArea, value); }
		}

		/// <summary>
		/// Количество извещателей на расчётное число точек помещения согласно регламенту 314-ФЗ
		/// </summary>
		public string FireAlarms
		{
			get { return _FireAlarms; }
			set { setPropertyValue(ref _FireAlarms, value); }
		}

		/// <summary>
		/// Выбор контроля каждой точки помещения одним или двумя извещателями
		/// </summary>
		public string PointControlsFireAlarms
		{
			get { return _PointControlsFireAlarms; }
			set { setPropertyValue(ref _PointControlsFireAlarms, value); }
		}

		/// <summary>
		/// Радиус зоны контроля. Расчетное значение.
		/// </summary>
		public double RadiusControlZone
		{
			// Reads and writes the per-type radius for the current detector type. The read gives
			// NaN and the write is ignored for flame and linear detectors.
			get { return GetRadiusControlZonePropertyValue(); }
			set { SetRadiusControlZonePropertyValue(value); }
		}

		/// <summary>
		/// Максимальное расстояние между потенциально удаленными друг от друга точками горения, м.
		/// </summary>
		public double MaxDistance
		{
			get { return _MaxDistance; }
			set { setPropertyValue(ref _MaxDistance, value); }
		}

		/// <summary>
		/// Рисунок сечения поля
		/// </summary>
		public Image SourceImage
		{
			// Returns the stored bitmap itself, not a copy.
			get { return _Image; }
		}
		#endregion

		#region instance of rskChart
		/// <summary>
		/// Обновление максимальных и минимальных значение
		/// </summary>
		protected override void UpdateMinMaxValues()
		{
			int ndigits = 0;

			double dmin2 = 0;

			// Для иллюстрации сложно определить max и min и поэтому принял решение авто определения
			double max1 = 0;
			double max2 = 0;

			List<IDataRecord> dat2_ = null;

			// Data is fetched only when an axis is not auto-scaled and its min and max coincide
			// within 1e-6, which is treated as no range being set.
			if (!_isXAutoScale && Math.Abs(XMinValue - XMaxValue) < 1e-06
				|| !_isYAutoScale && Math.Abs(YMinValue - YMaxValue) < 1e-06)
			{
				dat2_ = getAllData(null);
			}

			if (dat2_ != null && dat2_.Count > 0)
			{
				if (!_isXAutoScale && Math.Abs(XMinValue - XMaxValue) < 1e-06)
				{
					// Если критическое время определено, то ось X растягивается до него
					IScenario scenario = getObjectCast<IScenario>();
					// The X range runs from 0 to the scenario's calculated time, or to the last
					// record's time without a scenario, and is truncated to whole numbers.
					double calc_time = dat2_.Last().RelativeTime;
					if (scenario != null)
						calc_time = scenario.VELBELIACalculationTime;

					max1 = calc_time; // меняем для случая расчётного времени
					XMinValue = dmin2.Truncate(ndigits);
					XMaxValue = max1.Truncate(ndigits);
				}

				if (!_isYAutoScale && Math.Abs(YMinValue - YMaxValue) < 1e-06)
				{
					// The Y range runs from 0 to the last record's value, not the largest one.
					max2 = (dat2_).Last().Value;

					YMinValue = dmin2.TruncateUp(ndigits);
					YMaxValue = max2.TruncateUp(ndigits);
				}
			}
		}

		/// <summary>
		/// Получение полного набора данных для графика
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public override List<IDataRecord> getAllData(IChartDataSource source)
		{
			List<IDataRecord> res = new List<IDataRecord>();

			IEvacuationStartTimeDetect time_detect = this;

			// Получаем реальный пороговый график
			if (!time_detect.BuildingIsEquippedAPS_SOUE)
				return res;

			string det = getProperty("DetectorType").ToString();
			if (det == LocalizerBus.getL("FlameDetector"))
				return res;

			if (det == LocalizerBus.getL("LinearSmokeDetector"))
			{
				// A linear detector's curve is its device's records, found through the device's
				// DataSourceId; without a device, id or scenario the list stays empty.
				IFDSDevice dev = time_detect.FDSDevice;
				if (dev == null)
					return res;

				string SourceId = dev.DataSourceId;
				if (string.IsNullOrWhiteSpace(SourceId))
					return res;

				IScenario scenario = getObjectCast<IScenario>();
				if (scenario == null)
					return res;
				string SectionId = scenario.getId();

				CQuery query_1 = new CQuery((int)QueryCode.GET_RECORDS);
				query_1.setParameter("SectionId", SectionId);
				query_1.setParameter("SourceId", SourceId);
				query_1.setParameter("LinkedObject", dev);
				MessageBus.sendQuery(query_1);

				res = query_1.getParameter<List<IDataRecord>>("DataRecords");
			}
			else
			{
				// Every other type charts the AREA_HRR records linked to this object in the
				// scenario's section.
				string SourceId = "AREA_HRR";
				if (string.IsNullOrWhiteSpace(SourceId))
					return res;

				IScenario scenario = getObjectCast<IScenario>();
				if (scenario == null)
					return res;
				string SectionId = scenario.getId();

				CQuery query_1 = new CQuery((int)QueryCode.GET_RECORDS);
				query_1.setParameter("SectionId", SectionId);
				query_1.setParameter("SourceId", SourceId);
				query_1.setParameter("LinkedObject", time_detect);
				MessageBus.sendQuery(query_1);

				res = query_1.getParameter<List<IDataRecord>>("DataRecords");
			}

			return res;
		}

		/// <summary>
		/// Расчитаны ли данные для выбранной поверхности
		/// </summary>
		/// <returns></returns>
		private bool IsDataExist()
		{
			// False without a scenario. A flame detector always counts as having data, because its
			// threshold time is fixed.
			bool res = false;

			IEvacuationStartTimeDetect time_detect = this;
			IScenario scenario = getObjectCast<IScenario>();
			if (scenario == null)
				return false;

			string det = getProperty("DetectorType").ToString();
			if (det == LocalizerBus.getL("FlameDetector"))
				res = true;

			else if (det == LocalizerBus.getL("LinearSmokeDetector"))
			{
				// A linear detector needs a device with a non-blank DataSourceId and stored
				// records for it.
				IFDSDevice dev = time_detect.FDSDevice;
				if (dev != null)
				{
					string SourceId = dev.DataSourceId;
					if (!string.IsNullOrWhiteSpace(SourceId))
					{
						string SectionId = scenario.getId();

						CQuery query_1 = new CQuery((int)QueryCode.CHECK_EXIST_RECORDS);
						query_1.setParameter("SectionId", SectionId);
						query_1.setParameter("SourceId", SourceId);
						query_1.setParameter("LinkedObject", dev);
						MessageBus.sendQuery(query_1);

						// If the handler sets no IsExistRecords, the default false is used.
						res = query_1.getParameter<bool>("IsExistRecords", false);
					}
				}
			}
			else
			{
				// Other types check for AREA_HRR records linked to this object.
				string SourceId = "AREA_HRR";

				if (!string.IsNullOrWhiteSpace(SourceId))
				{
					string SectionId = scenario.getId();

					CQuery query_1 = new CQuery((int)QueryCode.CHECK_EXIST_RECORDS);
					query_1.setParameter("SectionId", SectionId);
					query_1.setParameter("SourceId", SourceId);
					query_1.setParameter("LinkedObject", time_detect);
					MessageBus.sendQuery(query_1);

					res = query_1.getParameter<bool>("IsExistRecords", false);
				}
			}

			return res;
		}
		#endregion
	}
}
