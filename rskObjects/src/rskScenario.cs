/*
 * Holds one fire-risk scenario: its calculation inputs and results, links to the fire and
 * evacuation model files, and the data it derives from evacuation output. initialize registers
 * every editable value as a property bound to a field by name, and setPropertiesVisibleByMethodic
 * then shows only the properties that fit the parent calculation's methodic. Risk values come from
 * the coefficient getters (getKpz, getKfps, getKf, getKev), which turn the selections stored in
 * the K dictionaries into fixed numbers. afterLoad moves data kept in older layouts into the
 * current one and creates missing child objects. Clone and cloneSelf copy the scenario and its
 * packaged resource files.
 */
using telrara.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using telrara.Objects;
using telrara.Buses;
using telrara.Executors;
using telrara.Utils;
using telrara.Controls;
using telrara.Project;
using rsk.Objects.Properties;
using rsk.Info;
using rsk.Helpers;
using rsk.Data;
using PathFinderToDXF;

namespace rsk.Objects
{
    /// <summary>
    /// A scenario object in the project tree whose state lives in private fields; each field is
    /// exposed through a property registered in initialize, so property names and field names used
    /// there must match the declarations below.
    /// </summary>
    public class rskScenario : CObject, IScenario 
    {
        #region Variables
        
        /// <summary>
        /// Stays -1 until a value is assigned through PFFileVersion; it is copied in cloneSelf and
        /// shown read-only under 99_Info.
        /// </summary>
        private int _PFFileVersion = -1;
        private string _PFVersion = string.Empty;
        private string _FDSVersion = string.Empty;
        private string _PyrosimVersion = string.Empty;
        private string _VELBELIACalculationProgram = string.Empty;
        private string _ClassFPO = string.Empty;

        /// <summary>
        /// Holds the chosen text of the CalcEnj list; IsFormula_6 compares it with the first list
        /// item, so that item's text must not change.
        /// </summary>
        private string _CalcEnj = string.Empty;
        private bool _IsTrainedStaff = true;
        private bool _IsWorstCaseScenario = true;
        /// <summary>
        /// Holds the chosen scenario type name; IsOtherScenario tests it against the first list
        /// item, which initialize sets as the default.
        /// </summary>
        private string _ScenarioType = string.Empty;

        /// <summary>
        /// Evacuation path records, copied into a new list by Clone; the setter of EvacuationPaths
        /// replaces the list reference and sends no property notification.
        /// </summary>
        private List<TEvacuationPaths> _EvacuationPaths = new List<TEvacuationPaths>();
        /// <summary>
        /// Keys are room names as produced by getScenarioRooms (the linked room's name, or the
        /// scenario room's own name); removeRoom and getLinkedPFRoomsNames read them back by those
        /// keys.
        /// </summary>
        protected Dictionary<string, object> _SelectedRoomsNames = new Dictionary<string, object>();  
        /// <summary>
        /// Absolute path as the user picked it; the matching relative field is recomputed from it
        /// against the project file's location.
        /// </summary>
        protected string _fdsFileName = string.Empty;
        protected string _pathFinderFileName = string.Empty;  
        protected string _fdsRelativeFileName = string.Empty;
        protected string _pathFinderRelativeFileName = string.Empty;
        /// <summary>
        /// A database key paired with its value; the default is an empty key with 0.04, and
        /// calculateRiskValueF11 reads the value part.
        /// </summary>
        protected KeyValuePair<string, double> _QpKey = new KeyValuePair<string, double>("", 0.04);
        private bool _isPointsInColumns = false;

        /// <summary>
        /// Kept in a field so afterLoad can rebind its SelectedItems to _SelectedRoomsNames after
        /// the field has been replaced by loading.
        /// </summary>
        private CComboBoxMultiProperty _combobox_property;

        /// <summary>
        /// The seven K dictionaries stay null until a selection is made or a value is loaded; each
        /// getter treats null and empty the same way, as "nothing selected", and returns 0.
        /// </summary>
        protected Dictionary<string, object> _Kap = null;
        protected Dictionary<string, object> _Kobn = null;
        protected Dictionary<string, object> _Ksoue = null;
        protected Dictionary<string, object> _Kpdz = null;
        /// <summary>
        /// Starts from the configuration parameter CBProbability, or 0.5 when that parameter is
        /// absent.
        /// </summary>
        protected double _Ppr = ConfigBus.getParameter("CBProbability", 0.5);
        /// <summary>
        /// NaN means "not calculated yet"; the string getters show NaN as "---", and
        /// calculateRiskValue carries a NaN probability through to IndividualRisk.
        /// </summary>
        protected double _evacuationPossibility = double.NaN;
        protected double _individualRisk = double.NaN;
        protected double _waitingTime = 0;

        /// <summary>
        /// Maps a door's PFName to the first door found with that name; it is created in
        /// initialize, so updateDoorCache, clearDoorCache and getDoorByName must not run before
        /// initialize.
        /// </summary>
        private Dictionary<string, IPFDoor> _doorCache = null;

        protected KeyValuePair<string, double> _QjKey = new KeyValuePair<string, double>("", 0.04);
        protected double _Qj = 0.0022;
        /// <summary>
        /// Industrial coefficients entered directly as numbers; afterLoad moves any non-zero values
        /// onto the linked rooms and resets these to 0.
        /// </summary>
        protected double _Kap_industry = 0;
        protected double _Kpdz_industry = 0;
        protected double _Ksoue_industry = 0;
        protected double _Kplan_industry = 0;
        protected double _Kdr_industry = 0;
        protected bool _isExitsExists = false;
        protected int _order = 0;
        protected double _square = 100;

        /// <summary>
        /// Resource key and path pairs for files stored inside the project package;
        /// replaceClonePrototypeLinks and getPFGeometryFilePath work with them by property name.
        /// </summary>
        protected KeyValuePair<string, string> _fdsFileResource;
        protected KeyValuePair<string, string> _smvFileResource;
        protected KeyValuePair<string, string> _PFGeometryFileResource;

        /// <summary>
        /// Lazily built cache of the geometry images; GetPathFinderImages fills it once and
        /// ClearPathFinderImages drops it.
        /// </summary>
        private PathFinderImages _pathFinderImages = null;
        private bool _IsConsiderSOUE = false;
        private bool _IsConsiderAUPT = false;

        protected IObject _linkedFireRoom;

        protected int _totalPeopleCount = 0;
        protected int _nonEvacuatedPeopleCount = 0;
        protected int _nonEvacuatedJamPeopleCount = 0;
        protected double _velbeliaCalculationTime = double.NaN;
        protected string _evacuationPossibilityCalcMethod = string.Empty;
        protected Dictionary<string, object> _kfps = null;
        protected Dictionary<string, object> _kf = null;
        protected Dictionary<string, object> _kev = null;

        protected int _fireFrequencyTableNumber = 1;
        protected bool _isAddToReport = true;
        protected double _pSp = double.NaN;

        /// <summary>
        /// Raw distance samples grouped by source object and target door; CalcDoorDistances reduces
        /// each group to a mean, a spread and a sample count in _doorDistances.
        /// </summary>
        protected Dictionary<IPFObject, Dictionary<IPFDoor, List<double>>> _doorDistancesRowData = new Dictionary<IPFObject, Dictionary<IPFDoor, List<double>>>();
        protected List<TDoorDistance> _doorDistances = new List<TDoorDistance>();

        #endregion //Variables

        #region Initialize
        /// <summary>
        /// Registers all properties; each binds by field-name string, so renaming a field without
        /// updating its string breaks the binding. The call to setPropertiesVisibleByMethodic at
        /// the end shows the EMERCOM layout until a parent calculation supplies its real methodic
        /// in afterSetParent or afterLoad.
        /// </summary>
        public override void initialize()
        {
            base.initialize();

            // Turns on numeric ids and name indexing for the object, which the base class uses
            // when it names new scenarios.
            _isUseNumericID = true;
            IsNameIndexEnabled = true;

            _doorCache = new Dictionary<string, IPFDoor>();
            // The default method is the localized "points" label; IsUseRiskField compares the
            // stored label against the localized "field" label, so both labels come from the same
            // localizer.
            _evacuationPossibilityCalcMethod = LocalizerBus.getL("CalcMethodsPoints");

            #region NewProperties
            CStringListProperty propClassFPO = new CStringListProperty("ClassFPO", this, "_ClassFPO");
            propClassFPO.DisplayName = "ClassFPO";
            propClassFPO.Category = "00_Identification";
            propClassFPO.WidthEditField = 250;
            List<object> objectClassFPO = new List<object>();
            // Each list entry is the key and the value of a DataClassesFPO item joined by one
            // space, and the chosen text is what _ClassFPO stores.
            foreach (var item in DataClassesFPO.Values)
            {
                objectClassFPO.Add(item.Key + " " + item.Value);
            }           
            propClassFPO.ItemsObject = objectClassFPO;
            propClassFPO.setOnChangedByUser(onClassFPOChanged);
            addProperty(propClassFPO);
            IsChangeNotificationEnabled = false;
            onClassFPOChanged(null);
            IsChangeNotificationEnabled = true;

            CFilePathProperty file_property = new CFilePathProperty("FDSFileName", this, "_fdsFileName");
            file_property.Category = "01_Files";
            file_property.DisplayName = "FDSFileName";
            file_property.Filter = "(*.fds)|*.fds";
            file_property.WidthEditField = 200;
            // When the user picks an FDS file, the relative name is recomputed from the new
            // absolute path so the two stay in step.
            file_property.setOnChangedByUser((o) =>
            {
                FdsRelativeFileName = _fdsFileName;
            });
            addProperty(file_property);

            // Hidden companion of FDSFileName; it holds the path relative to the project file and
            // is written only through FdsRelativeFileName.
            file_property = new CFilePathProperty("FDSRelativeFileName", this, "_fdsRelativeFileName");
            file_property.Category = "01_Files";
            file_property.DisplayName = "FDSRelativeFileName";
            file_property.Filter = "(*.fds)|*.fds";
            file_property.WidthEditField = 200;
            file_property.IsVisible = false;
            addProperty(file_property);

            file_property = new CFilePathProperty("PathFinderFileName", this, "_pathFinderFileName");
            file_property.Category = "01_Files";
            file_property.DisplayName = "PathFinderFileName";
            file_property.Filter = "(*.pfr)|*.pfr";
            file_property.WidthEditField = 200;
            // Same relative-path upkeep as for the FDS file, here for the evacuation model file.
            file_property.setOnChangedByUser((o) =>
            {
                PfRelativeFileName = _pathFinderFileName;
            });
            addProperty(file_property);

            file_property = new CFilePathProperty("PathFinderRelativeFileName", this, "_pathFinderRelativeFileName");
            file_property.Category = "01_Files";
            file_property.DisplayName = "PathFinderRelativeFileName";
            file_property.Filter = "(*.pfr)|*.pfr";
            file_property.WidthEditField = 200;
            file_property.IsVisible = false;
            addProperty(file_property);


            CConvertibleUnitOfMeasurementProperty convertibleUnitProperty = null;
            CDoubleProperty propertyDecimalPercentValue = null;
            // Qp is chosen from a statistics table loaded from the given database file path; the
            // chosen key and value pair is stored in _QpKey.
            CSelectDBPropery danxDBProperty = new CSelectDBPropery("Qp", this, "_QpKey");
            danxDBProperty.Category = "02_FirePossibility";
            danxDBProperty.DisplayName = "Qp";
            danxDBProperty.setOnChange(onScenarioParameterChange);
            danxDBProperty.WidthEditField = 50;
            danxDBProperty.DBFilePath = "/DB/StatDataFireInBuilding.txt";
            danxDBProperty.ToolTip = LocalizerBus.getL("QpToolTip");
            addProperty(danxDBProperty);

            propertyDecimalPercentValue = new CDoubleProperty("Ppr", this, "_Ppr");
            propertyDecimalPercentValue.Category = "02_FirePossibility";
            propertyDecimalPercentValue.DisplayName = "Ppr";
            propertyDecimalPercentValue.EditorType = "rskViews, rsk.Views.Controls.PropertyEditor.PValuePropertyEditor";
            propertyDecimalPercentValue.setOnChange(onScenarioParameterChange);            
            propertyDecimalPercentValue.Format = "{0:0.###}";
            propertyDecimalPercentValue.WidthEditField = 50;
            addProperty(propertyDecimalPercentValue);

            // A multi-select whose calculated value comes from getKap: any selected item makes the
            // coefficient 0.9, no selection makes it 0. The three properties below follow the same
            // pattern with 0.8.
            CComboBoxMultiProperty devicesBuldingProperty = new CComboBoxMultiProperty("Kap", this, "_Kap");
            devicesBuldingProperty.Category = "03_Devices";
            devicesBuldingProperty.DisplayName = "Kap";
            devicesBuldingProperty.Items.Add("BuildingEquippedAPM", null);
            devicesBuldingProperty.Items.Add("AUPNotRequired", null);
            devicesBuldingProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            devicesBuldingProperty.getCalcValue = getKap;
            devicesBuldingProperty.setOnChange(onScenarioParameterChange);
            devicesBuldingProperty.WidthEditField = 50;
            devicesBuldingProperty.ToolTip = LocalizerBus.getL("KapToolTip");
            addProperty(devicesBuldingProperty);

            devicesBuldingProperty = new CComboBoxMultiProperty("Kobn", this, "_Kobn");
            devicesBuldingProperty.Category = "03_Devices";
            devicesBuldingProperty.DisplayName = "Kobn";
            devicesBuldingProperty.Items.Add("BuildingEquippedWithSystem", null);
            devicesBuldingProperty.Items.Add("EquipmentBuildingNotRequired", null);
            devicesBuldingProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            devicesBuldingProperty.getCalcValue = getKobn;
            devicesBuldingProperty.setOnChange(onScenarioParameterChange);
            devicesBuldingProperty.WidthEditField = 50;
            devicesBuldingProperty.ToolTip = LocalizerBus.getL("KobnToolTip");
            addProperty(devicesBuldingProperty);

            devicesBuldingProperty = new CComboBoxMultiProperty("Ksoue", this, "_Ksoue");
            devicesBuldingProperty.Category = "03_Devices";
            devicesBuldingProperty.DisplayName = "Ksoue";
            devicesBuldingProperty.Items.Add("BuildingEquippedWithSystem", null);
            devicesBuldingProperty.Items.Add("EquipmentBuildingNotRequired", null);
            devicesBuldingProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            devicesBuldingProperty.getCalcValue = getKsoue;
            devicesBuldingProperty.setOnChange(onScenarioParameterChange);
            devicesBuldingProperty.WidthEditField = 50;
            devicesBuldingProperty.ToolTip = LocalizerBus.getL("KsoueToolTip");
            addProperty(devicesBuldingProperty);

            devicesBuldingProperty = new CComboBoxMultiProperty("Kpdz", this, "_Kpdz");
            devicesBuldingProperty.Category = "03_Devices";
            devicesBuldingProperty.DisplayName = "Kpdz";
            devicesBuldingProperty.Items.Add("BuildingEquippedWithSystem", null);
            devicesBuldingProperty.Items.Add("EquipmentBuildingNotRequired", null);
            devicesBuldingProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            devicesBuldingProperty.getCalcValue = getKpdz;
            devicesBuldingProperty.setOnChange(onScenarioParameterChange);            
            devicesBuldingProperty.WidthEditField = 50;
            devicesBuldingProperty.ToolTip = LocalizerBus.getL("KpdzToolTip");
            addProperty(devicesBuldingProperty);           

            // Switching between the localized "points" and "field" labels changes what
            // IsUseRiskField returns; the handler only refreshes views so dependent results can be
            // recalculated.
            CStringListProperty methodPropertyParams = new CStringListProperty("EvacuationPossibilityCalcMethod", this, "_evacuationPossibilityCalcMethod");
            methodPropertyParams.DisplayName = "EPCalcMethod";
            methodPropertyParams.Category = "04_Evacuation";
            methodPropertyParams.WidthEditField = 150;
            List<string> bsmm = new List<string>();            
            bsmm.Add(LocalizerBus.getL("CalcMethodsPoints"));
            bsmm.Add(LocalizerBus.getL("CalcMethodsField"));
            methodPropertyParams.Items = bsmm;
            methodPropertyParams.setOnChangedByUser(onEPCalcMethodChanged);
            addProperty(methodPropertyParams);

            // Read-only display of the waiting time in seconds; NormalMaxValueSeconds marks 360 s
            // as the upper normal value for the editor.
            convertibleUnitProperty = new CConvertibleUnitOfMeasurementProperty("WaitingTime", this, "_waitingTime");
            convertibleUnitProperty.Category = "04_Evacuation";
            convertibleUnitProperty.DisplayName = "Tsk";
            convertibleUnitProperty.IsReadOnly = true;
            convertibleUnitProperty.IsVisible = true;
            convertibleUnitProperty.ToolTip = LocalizerBus.getL("TskToolTip");
            convertibleUnitProperty.Format = "{0:0.##}";
            convertibleUnitProperty.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            convertibleUnitProperty.NormalMaxValueSeconds = 360;
            addProperty(convertibleUnitProperty);

            propertyDecimalPercentValue = new CDoubleProperty("EvacuationPossibility", this, "_evacuationPossibility");
            propertyDecimalPercentValue.Category = "04_Evacuation";
            propertyDecimalPercentValue.DisplayName = "Pe";
            propertyDecimalPercentValue.IsReadOnly = true;
            propertyDecimalPercentValue.Format = "{0:0.###}";
            addProperty(propertyDecimalPercentValue);

            // The result shown here is written by calculateRiskValue or calculateRiskValueF11
            // through IndividualRisk.
            CIndividualRiskProperty rmProperty = new CIndividualRiskProperty("IndividualRisk", this, "_individualRisk");
            rmProperty.Category = "05_FireRisk";
            rmProperty.DisplayName = "R";
            rmProperty.IsReadOnly = true;
            rmProperty.EditorType = "riskBaseClasses, rsk.Controls.RmPropertyEditor";
            addProperty(rmProperty);

            methodPropertyParams = new CStringListProperty("ScenarioType", this, "_ScenarioType");
            methodPropertyParams.DisplayName = "ScenarioType";
            methodPropertyParams.Category = "000_Identification";
            methodPropertyParams.WidthEditField = 250;
            // The first item, "Другие", is the default and the value IsOtherScenario tests for;
            // the other items carry tooltips describing when each fire type applies.
            var tl = new List<CStringListProperty.CStringListPropertyItem>()
            {
                new CStringListProperty.CStringListPropertyItem(){ Name = "Другие", ToolTip = null },
                new CStringListProperty.CStringListPropertyItem(){ Name = "Факельное горение", ToolTip = "Длина пламени при факельном горении больше половины длины, ширины или высоты помещения" },
                new CStringListProperty.CStringListPropertyItem(){ Name = "Большой пролив", ToolTip = "Площадь горящего пролива больше либо равна 50% площади помещения, или высота пламени больше либо равна высоте помещения" },
                new CStringListProperty.CStringListPropertyItem(){ Name = "Сгорание газо-, паро- или пылевоздушной смеси", ToolTip = "Сгорание газо-, паро- или пылевоздушной смеси" },
                new CStringListProperty.CStringListPropertyItem(){ Name = "Обращение радиоактивных веществ", ToolTip = "Обращение радиоактивных веществ" }
            };
            methodPropertyParams.ItemsObject = new List<object>(tl);

            _ScenarioType = tl.FirstOrDefault().Name;
            // Changing the type changes which properties are visible, so visibility is recomputed
            // from the parent calculation's methodic, the property view is refreshed, and message
            // code 4099 is also sent. Without a parent calculation nothing happens.
            methodPropertyParams.setOnChangedByUser((arg) =>
            {
                ICalculation calculation = getObjectCast<ICalculation>();
                if (calculation != null)
                {
                    setPropertiesVisibleByMethodic(calculation.getCalculationMethodic());
                    MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
                    MessageBus.sendMessage(4099, this);
                }
            });
            addProperty(methodPropertyParams);

            // The room list is built on demand by getScenarioRooms, and the selection dictionary
            // is shared with _SelectedRoomsNames instead of being copied.
            _combobox_property = new CComboBoxMultiProperty("SelectedRoomsNames", this, "_SelectedRoomsNames");
            _combobox_property.Category = "000_Identification";
            _combobox_property.DisplayName = "Rooms";
            _combobox_property.getItems = getScenarioRooms;
            _combobox_property.SelectedItems = _SelectedRoomsNames;
            _combobox_property.WidthEditField = 250;
            addProperty(_combobox_property);

            propertyDecimalPercentValue = new CDoubleProperty("Qj", this, "_Qj");
            propertyDecimalPercentValue.Category = "000_Identification";
            propertyDecimalPercentValue.DisplayName = "Qj";
            propertyDecimalPercentValue.IsReadOnly = false;
            propertyDecimalPercentValue.Format = "{0:0.######}";
            propertyDecimalPercentValue.EditorType = ", rsk.Views.Controls.PropertyEditor.QjPropertyEditor";
            propertyDecimalPercentValue.WidthEditField = 60;
            propertyDecimalPercentValue.ToolTip = LocalizerBus.getL("QjToolTip");
            addProperty(propertyDecimalPercentValue);

            methodPropertyParams = new CStringListProperty("CalcEnj", this, "_CalcEnj");
            methodPropertyParams.DisplayName = "Расчет Enj";
            methodPropertyParams.Category = "000_Identification";
            methodPropertyParams.WidthEditField = 250;
            // The first item is the default, and IsFormula_6 matches that exact text; choosing the
            // second item makes IsTrainedStaff and IsWorstCaseScenario visible for EMERCOM.
            var tm = new List<object>();
            tm.Add("По формуле 6");
            tm.Add("По формулам 7 и 8 - для помещений категорий В3, В4, Г и Д, входящих в состав зданий или пожарных отсеков, площадь которых соответствует требованиям нормативных документов");
            methodPropertyParams.ItemsObject = tm;
            _CalcEnj = tm.FirstOrDefault().ToString();
            methodPropertyParams.setOnChangedByUser((arg) =>
            {
                ICalculation calculation = getObjectCast<ICalculation>();
                if (calculation != null)
                {
                    setPropertiesVisibleByMethodic(calculation.getCalculationMethodic());
                    MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
                }
            });
            addProperty(methodPropertyParams);


            CBoolProperty boolProp = new CBoolProperty("IsTrainedStaff", this, "_IsTrainedStaff");
            boolProp.Category = "000_Identification";
            boolProp.DisplayName = "Обученный персонал";
            boolProp.WidthEditField = 20.0;
            boolProp.setOnChangedByUser((arg) =>
            {
                MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
            });
            addProperty(boolProp);

            boolProp = new CBoolProperty("IsWorstCaseScenario", this, "_IsWorstCaseScenario");
            boolProp.Category = "000_Identification";
            boolProp.DisplayName = "Наиболее неблагоприятный сценарий";
            boolProp.WidthEditField = 20.0;
            boolProp.setOnChangedByUser((arg) =>
            {
                MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
            });
            addProperty(boolProp);



            // Hidden by default and never shown by setPropertiesVisibleByMethodic; it reads the
            // industrial statistics table instead of the building table used by Qp.
            QjProperty danxIndDBProperty = new QjProperty("QjKey", this, "_QjKey");
            danxIndDBProperty.Category = "02_FirePossibility";
            danxIndDBProperty.DisplayName = "QjKey";
            danxIndDBProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.QjPropertyEditor";
            danxIndDBProperty.WidthEditField = 50;
            danxIndDBProperty.DBFilePath = "/DB/StatDataFireInBuildingIndustrial.txt";
            danxIndDBProperty.IsVisible = false;
            addProperty(danxIndDBProperty);

            //! Площадь
            propertyDecimalPercentValue = new CDoubleProperty("Square", this, "_square");
            propertyDecimalPercentValue.Category = "02_FirePossibility";
            propertyDecimalPercentValue.DisplayName = "Square";
            propertyDecimalPercentValue.IsReadOnly = false;
            propertyDecimalPercentValue.Format = "{0:0.###}";
            propertyDecimalPercentValue.IsVisible = false;
            addProperty(propertyDecimalPercentValue);


            // Stays hidden for every methodic; these industrial values are still saved, and
            // afterLoad moves any non-zero ones onto the linked rooms.
            propertyDecimalPercentValue = new CDoubleProperty("Kap_industry", this, "_Kap_industry");
            propertyDecimalPercentValue.Category = "03_Devices";
            propertyDecimalPercentValue.DisplayName = "Dap";            
            propertyDecimalPercentValue.IsReadOnly = false;
            propertyDecimalPercentValue.Format = "{0:0.###}";
            propertyDecimalPercentValue.ToolTip = LocalizerBus.getL("DijToolTip");
            addProperty(propertyDecimalPercentValue);

            propertyDecimalPercentValue = new CDoubleProperty("Kpdz_industry", this, "_Kpdz_industry");
            propertyDecimalPercentValue.Category = "03_Devices";
            propertyDecimalPercentValue.DisplayName = "Dpdz";            
            propertyDecimalPercentValue.IsReadOnly = false;
            propertyDecimalPercentValue.Format = "{0:0.###}";
            propertyDecimalPercentValue.ToolTip = LocalizerBus.getL("DijToolTip");
            addProperty(propertyDecimalPercentValue);

            propertyDecimalPercentValue = new CDoubleProperty("Ksoue_industry", this, "_Ksoue_industry");
            propertyDecimalPercentValue.Category = "03_Devices";
            propertyDecimalPercentValue.DisplayName = "Dsoue";            
            propertyDecimalPercentValue.IsReadOnly = false;
            propertyDecimalPercentValue.Format = "{0:0.###}";
            propertyDecimalPercentValue.ToolTip = LocalizerBus.getL("DijToolTip");
            addProperty(propertyDecimalPercentValue);

            propertyDecimalPercentValue = new CDoubleProperty("Kplan_industry", this, "_Kplan_industry");
            propertyDecimalPercentValue.Category = "03_Devices";
            propertyDecimalPercentValue.DisplayName = "Dplan";            
            propertyDecimalPercentValue.IsReadOnly = false;
            propertyDecimalPercentValue.Format = "{0:0.###}";
            propertyDecimalPercentValue.ToolTip = LocalizerBus.getL("DijToolTip");
            addProperty(propertyDecimalPercentValue);

            propertyDecimalPercentValue = new CDoubleProperty("Kdr_industry", this, "_Kdr_industry");
            propertyDecimalPercentValue.Category = "04_Devices";
            propertyDecimalPercentValue.DisplayName = "Ddr";            
            propertyDecimalPercentValue.IsReadOnly = false;
            propertyDecimalPercentValue.Format = "{0:0.###}";
            propertyDecimalPercentValue.ToolTip = LocalizerBus.getL("DijToolTip");
            addProperty(propertyDecimalPercentValue);


            //! Наличие эвакуационных ходов
            boolProp = new CBoolProperty("IsExitsExists", this, "_isExitsExists");
            boolProp.Category = "05_Exits";
            boolProp.DisplayName = "IsExitsExists";
            boolProp.WidthEditField = 20.0;
            addProperty(boolProp);

            // Offers the calculation's rooms through getRoomsItems, with a blank first entry that
            // clears the link.
            CComboBoxLinkProperty linkedFireRoomProperty = new CComboBoxLinkProperty("LinkedFireRoom", this, "_linkedFireRoom");
            linkedFireRoomProperty.Category = "06_LinkToObjects";
            linkedFireRoomProperty.DisplayName = "LinkedFireRoom";
            linkedFireRoomProperty.WidthEditField = 200;
            linkedFireRoomProperty.setGetItemsFunctions(getRoomsItems);
            linkedFireRoomProperty.ToolTip = "Для указанного помещения не будет учитываться наличие систем АУПС и СОУЭ (согласно п.36 методики)";
            addProperty(linkedFireRoomProperty);

            boolProp = new CBoolProperty("IsConsiderSOUE", this, "_IsConsiderSOUE");
            boolProp.Category = "06_LinkToObjects";
            boolProp.DisplayName = "Учитывать СОУЭ";
            boolProp.WidthEditField = 20.0;
            boolProp.ToolTip = LocalizerBus.getL("Учитывать СОУЭ");
            addProperty(boolProp);

            boolProp = new CBoolProperty("IsConsiderAUPT", this, "_IsConsiderAUPT");
            boolProp.Category = "06_LinkToObjects";
            boolProp.DisplayName = "Учитывать АУПТ";
            boolProp.WidthEditField = 20.0;
            boolProp.ToolTip = LocalizerBus.getL("Учитывать АУПТ");
            addProperty(boolProp);

            CIntProperty intProp = new CIntProperty("Order", this, "_order");
            intProp.Category = "Order";
            intProp.DisplayName = "Order";
            intProp.IsVisible = false;
            addProperty(intProp);

            CDoubleProperty doubleProp = new CDoubleProperty("VELBELIACalculationTime", this, "_velbeliaCalculationTime");
            doubleProp.Category = "06_Other";
            doubleProp.DisplayName = "VELBELIACalculationTime";
            doubleProp.IsVisible = false;
            addProperty(doubleProp);

            // Hidden resource links into the project package; isPropertySerializable saves the SMV
            // one only when the IsSaveSlicesInProject configuration flag is set.
            CResourceProperty rp = new CResourceProperty("FDSFileResource", this, "_fdsFileResource");
            rp.DisplayName = "FDSFileResource";
            rp.Category = "07_Additional";
            rp.IsVisible = false;
            addProperty(rp);

            rp = new CResourceProperty("SMVFileResource", this, "_smvFileResource");
            rp.DisplayName = "SMVFileResource";
            rp.Category = "07_Additional";
            rp.IsVisible = false;
            addProperty(rp);

            rp = new CResourceProperty("PFGeometryFileResource", this, "_PFGeometryFileResource");
            rp.DisplayName = "PFGeometryFileResource";
            rp.Category = "07_Additional";
            rp.IsVisible = false;
            addProperty(rp);


            intProp = new CIntProperty("FireFrequencyTableNumber", this, "_fireFrequencyTableNumber");
            intProp.Category = "07_Additional";
            intProp.DisplayName = "FireFrequencyTableNumber";
            intProp.IsVisible = false;
            addProperty(intProp);

            boolProp = new CBoolProperty("AddScenarioToReport", this, "_isAddToReport");
            boolProp.Category = "00_Identification";
            boolProp.DisplayName = "IsAddToReport";
            boolProp.WidthEditField = 20.0;
            boolProp.IsVisible = false;
            addProperty(boolProp);

            intProp = new CIntProperty("TotalPeopleCount", this, "_totalPeopleCount");
            intProp.Category = "02_FirePossibility";
            intProp.DisplayName = "PeopleCount";
            intProp.IsVisible = false;
            intProp.IsReadOnly = true;
            addProperty(intProp);

            intProp = new CIntProperty("NonEvacuatedPeopleCount", this, "_nonEvacuatedPeopleCount");
            intProp.Category = "02_FirePossibility";
            intProp.DisplayName = "NonEvacuatedPeopleCount";
            intProp.IsVisible = false;
            intProp.IsReadOnly = true;
            addProperty(intProp);

            intProp = new CIntProperty("NonEvacuatedJamPeopleCount", this, "_nonEvacuatedJamPeopleCount");
            intProp.Category = "02_FirePossibility";
            intProp.DisplayName = "NonEvacuatedJamPeopleCount";
            intProp.IsVisible = false;
            intProp.IsReadOnly = true;
            addProperty(intProp);

            // Kfps, Kf and Kev feed the Psp formula of calculateRiskValueF11 and are shown only
            // for LIND_ASSYU2.
            devicesBuldingProperty = new CComboBoxMultiProperty("kfps", this, "_kfps");
            devicesBuldingProperty.Category = "04_Devices";
            devicesBuldingProperty.DisplayName = "Kfps";
            devicesBuldingProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.FireDocsKoefficientPropertyEditor";
            devicesBuldingProperty.getCalcValue = getKfps;
            devicesBuldingProperty.setOnChange(onScenarioParameterChange);
            devicesBuldingProperty.WidthEditField = 50;
            devicesBuldingProperty.ToolTip = LocalizerBus.getL("KfpsToolTip");
            addProperty(devicesBuldingProperty);

            devicesBuldingProperty = new CComboBoxMultiProperty("kf", this, "_kf");
            devicesBuldingProperty.Category = "04_Devices";
            devicesBuldingProperty.DisplayName = "Kf";
            devicesBuldingProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.FireDocsKfKoefficientPropertyEditor";
            devicesBuldingProperty.getCalcValue = getKf;
            devicesBuldingProperty.setOnChange(onScenarioParameterChange);
            devicesBuldingProperty.WidthEditField = 50;
            devicesBuldingProperty.ToolTip = LocalizerBus.getL("KfToolTip");
            addProperty(devicesBuldingProperty);

            devicesBuldingProperty = new CComboBoxMultiProperty("kev", this, "_kev");
            devicesBuldingProperty.Category = "04_Devices";
            devicesBuldingProperty.DisplayName = "Kev";
            devicesBuldingProperty.EditorType = ", rsk.Views.Controls.PropertyEditor.FireDocsKoefficientPropertyEditor";
            devicesBuldingProperty.getCalcValue = getKev;
            devicesBuldingProperty.setOnChange(onScenarioParameterChange);
            devicesBuldingProperty.WidthEditField = 50;
            devicesBuldingProperty.ToolTip = LocalizerBus.getL("KevToolTip");
            addProperty(devicesBuldingProperty);

            doubleProp = new CDoubleProperty("Psp", this, "_pSp");
            doubleProp.Category = "04_Evacuation";
            doubleProp.DisplayName = "Psp";
            doubleProp.IsVisible = false;
            doubleProp.IsReadOnly = true;
            addProperty(doubleProp);

            // Filled by CalcDoorDistances; hidden and read-only, so it changes only through code.
            CListProperty<TDoorDistance> doorDistances = new CListProperty<TDoorDistance>("DoorDistances", this, "_doorDistances");
            doorDistances.IsVisible = false;
            doorDistances.IsReadOnly = true;
            addProperty(doorDistances);

            CListProperty<TEvacuationPaths> EvacuationPaths = new CListProperty<TEvacuationPaths>("EvacuationPaths", this, "_EvacuationPaths");
            EvacuationPaths.IsVisible = false;
            EvacuationPaths.IsReadOnly = true;
            addProperty(EvacuationPaths);

            CStringProperty stringProp = new CStringProperty("VELBELIACalculationProgram", this, "_VELBELIACalculationProgram");
            stringProp.Category = "99_Info";
            stringProp.DisplayName = "ModelVELBELIA";
            stringProp.IsReadOnly = true;
            addProperty(stringProp);

            CIntProperty intPropRp = new CIntProperty("PFFileVersion", this, "_PFFileVersion");
            intPropRp.Category = "99_Info";
            intPropRp.DisplayName = "ModelEvacuation";
            intPropRp.IsReadOnly = true;
            intPropRp.IsVisible = false;
            addProperty(intPropRp);

            CStringProperty stringPropRp = new CStringProperty("PFVersion", this, "_PFVersion");
            stringPropRp.Category = "99_Info";
            stringPropRp.DisplayName = "ModelEvacuation";
            stringPropRp.IsReadOnly = true;
            addProperty(stringPropRp);

            stringPropRp = new CStringProperty("PyrosimVersion", this, "_PyrosimVersion");
            stringPropRp.Category = "99_Info";
            stringPropRp.DisplayName = "PyrosimVersion";
            stringPropRp.IsReadOnly = true;
            stringPropRp.IsVisible = false;
            addProperty(stringPropRp);

            stringPropRp = new CStringProperty("FDSVersion", this, "_FDSVersion");
            stringPropRp.Category = "99_Info";
            stringPropRp.DisplayName = "FDSVersion";
            stringPropRp.IsReadOnly = true;
            stringPropRp.IsVisible = false;
            addProperty(stringPropRp);

            CBoolProperty boolPropPointPlacement = new CBoolProperty("IsPointsInColumns", this, "_isPointsInColumns");
            boolPropPointPlacement.Category = "00_Identification";
            boolPropPointPlacement.DisplayName = "PointsInColumns";
            boolPropPointPlacement.WidthEditField = 20.0;
            boolProp = boolPropPointPlacement;
            // Whenever the flag changes, the value is pushed to the IPointManager child, if there
            // is one, so the point layout follows the scenario setting; afterLoad fires this
            // handler once to apply the loaded value.
            boolProp.setOnChange((o) =>
            {
                IPointManager pmngr = getChild<IPointManager>() as IPointManager;
                if (pmngr != null)
                {
                    pmngr.IsPointsInColumns = _isPointsInColumns;
                }
            });
            addProperty(boolProp);
            #endregion //NewProperties

            setPropertiesVisibleByMethodic(CalculationMethodic.EMERCOM);
        }
        #endregion //Initialize

        #region Handlers

        /// <summary>
        /// Refreshes the property view and signals END_OF_OBSERVATION_CHANGED so listeners re-read
        /// results that depend on the calculation method.
        /// </summary>
        private void onEPCalcMethodChanged(object obj)
        {
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
            MessageBus.sendMessage(MessageBus.END_OF_OBSERVATION_CHANGED, this);
        }
        #endregion //Handlers

        #region Public

        /// <summary>
        /// Decides per property whether it is written when the project is saved. SMV slice
        /// resources are kept only when the configuration asks for it. For any non-resource
        /// property the relative file names are first refreshed from the absolute ones, so the
        /// saved relative paths follow the current project file location.
        /// </summary>
        public override bool isPropertySerializable(IProperty property)
        {
            if (property is CResourceProperty)
            {
                if (property.DisplayName == "SMVFileResource")
                {
                    return ConfigBus.getParameter<bool>("IsSaveSlicesInProject", false);
                }

                return base.isPropertySerializable(property);
            }
            
            FdsRelativeFileName = _fdsFileName;
            PfRelativeFileName = _pathFinderFileName;
            return base.isPropertySerializable(property);
        }

        /// <summary>
        /// Shows or hides properties for a methodic. Several properties are set twice, and the
        /// later call wins. For example, with EMERCOM and ScenarioType "Другие", LinkedFireRoom,
        /// IsConsiderSOUE and IsConsiderAUPT end up visible, but with EMERCOM and any other type
        /// they end up hidden despite the earlier calls.
        /// </summary>
        public void setPropertiesVisibleByMethodic(CalculationMethodic methodic)
        {
            setPropertyVisible("Qp", methodic == CalculationMethodic.LIND || methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("Ppr", methodic == CalculationMethodic.LIND);
            setPropertyVisible("Kap", methodic == CalculationMethodic.LIND);
            setPropertyVisible("Ksoue", methodic == CalculationMethodic.LIND || methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("Kpdz", methodic == CalculationMethodic.LIND || methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("Kobn", methodic == CalculationMethodic.LIND || methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("EvacuationPossibility", methodic == CalculationMethodic.LIND || methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("IndividualRisk", methodic == CalculationMethodic.LIND || methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("EvacuationPossibilityCalcMethod", methodic == CalculationMethodic.LIND || methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("Qj", methodic == CalculationMethodic.EMERCOM);
            // The industrial coefficients and IsExitsExists are hidden for every methodic;
            // afterLoad moves their values onto rooms.
            setPropertyVisible("Kap_industry", false);
            setPropertyVisible("Ksoue_industry", false);
            setPropertyVisible("Kpdz_industry", false);
            setPropertyVisible("Kplan_industry", false);
            setPropertyVisible("Kdr_industry", false);
            setPropertyVisible("IsExitsExists", false);
            setPropertyVisible("LinkedFireRoom", methodic == CalculationMethodic.EMERCOM);
            setPropertyVisible("IsConsiderSOUE", methodic == CalculationMethodic.EMERCOM);
            setPropertyVisible("IsConsiderAUPT", methodic == CalculationMethodic.EMERCOM);
            setPropertyVisible("Psp", methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("kfps", methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("kf", methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("kev", methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("TotalPeopleCount", methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("NonEvacuatedPeopleCount", methodic == CalculationMethodic.LIND_ASSYU2);
            setPropertyVisible("NonEvacuatedJamPeopleCount", methodic == CalculationMethodic.LIND_ASSYU2);

            // The same evacuation probability is labelled Enj under EMERCOM and Pe under LIND and
            // LIND_ASSYU2.
            if (methodic == CalculationMethodic.EMERCOM)
            {
                getProperty("EvacuationPossibility").DisplayName = "Enj";
            }
            else // LIND / LIND_ASSYU2
            {
                getProperty("EvacuationPossibility").DisplayName = "Pe";
            }

            // Trace for EMERCOM and "Другие": SelectedRoomsNames is hidden, CalcEnj and the file
            // and version fields are shown, and IsTrainedStaff and IsWorstCaseScenario appear only
            // when CalcEnj is not formula 6. For EMERCOM with another type only ScenarioType and
            // SelectedRoomsNames remain visible from this group.
            var it = IsOtherScenario;
            setPropertyVisible("ScenarioType", methodic == CalculationMethodic.EMERCOM);
            setPropertyVisible("SelectedRoomsNames", methodic == CalculationMethodic.EMERCOM && !it);
            setPropertyVisible("CalcEnj", methodic == CalculationMethodic.EMERCOM &  it);
            setPropertyVisible("IsTrainedStaff", methodic == CalculationMethodic.EMERCOM & it & !IsFormula_6());
            setPropertyVisible("IsWorstCaseScenario", methodic == CalculationMethodic.EMERCOM & it & !IsFormula_6());
            setPropertyVisible("IsPointsInColumns", methodic == CalculationMethodic.EMERCOM & it);

            // For LIND and LIND_ASSYU2 the left side is true, so the file, waiting time and
            // version fields are always visible; under EMERCOM they depend only on
            // IsOtherScenario.
            setPropertyVisible("FDSFileName", methodic != CalculationMethodic.EMERCOM || (methodic == CalculationMethodic.EMERCOM & it));
            setPropertyVisible("PathFinderFileName", methodic != CalculationMethodic.EMERCOM || (methodic == CalculationMethodic.EMERCOM & it));
            setPropertyVisible("WaitingTime", methodic != CalculationMethodic.EMERCOM || (methodic == CalculationMethodic.EMERCOM & it));
            setPropertyVisible("LinkedFireRoom", methodic == CalculationMethodic.EMERCOM & it);
            setPropertyVisible("VELBELIACalculationProgram", methodic != CalculationMethodic.EMERCOM || (methodic == CalculationMethodic.EMERCOM & it));
            setPropertyVisible("PFVersion", methodic != CalculationMethodic.EMERCOM || (methodic == CalculationMethodic.EMERCOM & it));

            setPropertyVisible("IsConsiderSOUE", methodic == CalculationMethodic.EMERCOM & it);
            setPropertyVisible("IsConsiderAUPT", methodic == CalculationMethodic.EMERCOM & it);
            
        }
        #endregion //Public

        #region IObject Implementation

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Scenario");
        }

        /// <summary>
        /// A scenario can only be placed under the IScenarioManager found from the given object; a
        /// null object gives no parent.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IScenarioManager>();
        }

        #endregion //IObject Implementation

        #region Overrides

        /// <summary>
        /// Asks the data store to delete the records filed under this scenario's id; Clone
        /// duplicates the same section through the same id-keyed queries.
        /// </summary>
        public override void beforeRemove(List<IObject> removingObjects)
        {
            CQuery query = new CQuery((int)QueryCode.REMOVE_RECORDS);
            query.setParameter("SectionId", getId());
            MessageBus.sendQuery(query);
        }
        #endregion //Overrides

        #region Method

        /// <summary>
        /// Writes IndividualRisk: NaN when the evacuation probability is not calculated, otherwise
        /// the value CalcRiskUtils.CalcQ computes from this scenario's state.
        /// </summary>
        public void calculateRiskValue()
        {
            if (double.IsNaN(EvacuationPossibility))
            {
                IndividualRisk = double.NaN;
            }
            else
            {
                IndividualRisk = CalcRiskUtils.CalcQ(this);
            }
        }

        /// <summary>
        /// Formula used for LIND_ASSYU2: Psp = 1 - (1-Kpz)(1-Kfps)(1-Kf)(1-Kev), then Q = Qp * (1 -
        /// (Pe + (1-Pe)*Psp)). For example, with Qp 0.04, Pe 0.9, Kpz 0.5, Kfps 0.95, Kf 0 and Kev
        /// 0.8, Psp = 1 - 0.5*0.05*1*0.2 = 0.995 and Q = 0.04*(1 - 0.9995) = 2e-5. Psp is also
        /// stored on the scenario.
        /// </summary>
        public void calculateRiskValueF11()
        {
            if (double.IsNaN(EvacuationPossibility))
            {
                IndividualRisk = double.NaN;
            }
            else
            {
                double _Qp = this.Qp.Value;
                double _Pe = this.EvacuationPossibility;

                double Kp3 = this.getKpz();
                double Kfps = this.getKfps();
                double Kf = this.getKf();
                double Kev = this.getKev();
                double Psp = 1 - (1 - Kp3) * (1 - Kfps) * (1 - Kf) * (1 - Kev);
                this.Psp = Psp;
                double Q = _Qp * (1 - (_Pe + (1 - _Pe) * Psp));
                IndividualRisk = Q;
            }
        }

        /// <summary>
        /// The argument only decides the NaN case; a non-NaN result comes from CalcQ on this
        /// scenario, and IndividualRisk is not changed.
        /// </summary>
        public double calculateRiskValue(double evacuationPossibility)
        {

            if (double.IsNaN(evacuationPossibility))
                return double.NaN;

            return CalcRiskUtils.CalcQ(this);
        }

        /// <summary>
        /// Same formula as calculateRiskValueF11() but with the given probability, and the result
        /// is returned rather than stored; it still overwrites Psp on the scenario as a side
        /// effect.
        /// </summary>
        public double calculateRiskValueF11(double evacuationPossibility)
        {

            if (double.IsNaN(evacuationPossibility))
                return double.NaN;

            double _Qp = this.Qp.Value;
            double _Pe = evacuationPossibility;

            double Kp3 = this.getKpz();
            double Kfps = this.getKfps();
            double Kf = this.getKf();
            double Kev = this.getKev();
            double Psp = 1 - (1 - Kp3) * (1 - Kfps) * (1 - Kf) * (1 - Kev);
            this.Psp = Psp;
            return _Qp * (1 - (_Pe + (1 - _Pe) * Psp));
        }


        /// <summary>
        /// Combines the evacuation-warning, smoke-protection and related coefficients, each 0 or
        /// 0.8 depending on whether anything is selected, through CalcHelperDLL.calculateKpz.
        /// </summary>
        public double getKpz()
        {            
            double kobn = getKobn();
            double ksoue = getKsoue();
            double kpdz = getKpdz();
            return CalcHelperDLL.calculateKpz(kobn, ksoue, kpdz);
        }


        /// <summary>
        /// NaN prints as "---"; any other value is formatted by the
        /// ProbabilityDoubleToStringGeneral extension.
        /// </summary>
        public string getIndividualRiskString()
        {
            if (double.IsNaN(_individualRisk))
                return "---";


            return _individualRisk.ProbabilityDoubleToStringGeneral();
        }

        /// <summary>
        /// Prints the risk in units of 1e-6. For example, 2.5e-6 gives "2.5", and 5e-9 gives 0.005,
        /// which is below 0.01, so the five-decimal format keeps it as "0.005" instead of rounding
        /// it to "0".
        /// </summary>
        public string getIndividualRiskStringShortFormat()
        {
            if (double.IsNaN(_individualRisk))
                return "---";

            if (_individualRisk / 1e-6 < 0.01)
                return (_individualRisk / 1e-6).ToString("0.#####");

            return (_individualRisk / 1e-6).ToString("0.##");
        }

        public string getEvacuationPossibilityString()
        {
            if (double.IsNaN(_evacuationPossibility))
                return "---";

            return _evacuationPossibility.ToString("0.###");
        }

        /// <summary>
        /// Returns 3 when the scenario has no people or when any person has travel data, and 2 only
        /// when people exist and none of them has travel data.
        /// </summary>
        public int GetDataImportVersion()
        {
            var peoples = new List<IPFPeople>();
            getAllChildsCast(peoples);
            if (peoples.Count == 0)
                return 3;

            foreach (var people in peoples)
            {
                if (people.PeopleTravel.PeopleTravelDatas.Count > 0)
                    return 3;
            }

            return 2;
        }

        private void onScenarioParameterChange(object args)
        {
        }

        /// <summary>
        /// Copies the scenario within the same parent. replaceClonePrototypeLinks copies the
        /// packaged resource files, the query duplicates the data section stored under the source
        /// id into the new id, and then lists and version fields that the property copy does not
        /// carry are set by hand. Door distances are copied through their string form, so the
        /// copies share no instances with the source.
        /// </summary>
        public override object Clone()
        {
            var result = base.Clone() as rskScenario;

            result.setParent(getParent()); //! Устанавливаем родителя
            result.replaceClonePrototypeLinks();

            var q = new CQuery((int)QueryCode.DUBLICATE_DATA_SECTION);
            q.setParameter("SourceSectionId", getId());
            q.setParameter("DestinationSectionId", result.getId());
            MessageBus.sendQuery(q);

            // A new list holding the same path elements, so adding or removing paths on the copy
            // does not affect the source list.
            result.EvacuationPaths = new List<TEvacuationPaths>(this._EvacuationPaths);

            foreach (var dist in this._doorDistances)
            {
                result.DoorDistances.Add(new TDoorDistance(dist.ToString()));
            }
            
            result.VELBELIACalculationProgram = this.VELBELIACalculationProgram;

            result.PFVersion = this.PFVersion;
            result.PyrosimVersion = this.PyrosimVersion;
            result.FDSVersion = this.FDSVersion;
            result.IsPointsInColumns = this.IsPointsInColumns;

            //fireFrequencyTableNumber
            result._fireFrequencyTableNumber = this._fireFrequencyTableNumber;
            return result;
        }

        /// <summary>
        /// Points the clone's resource at the prototype's path and records where its data came
        /// from. If the prototype was itself a copy, its stored ClonePrototypeResourceKey is passed
        /// on, so every copy in a chain refers back to the first source key; getPFGeometryFilePath
        /// uses that key when the copy's own data is empty.
        /// </summary>
        private void InitClonePrototypeResourceKey(string property_name)
        {
            var from_p = ClonePrototypeObject.getProperty(property_name) as CResourceProperty;
            if (from_p != null)
            {
                var to_p = getProperty(property_name) as CResourceProperty;
                if (to_p != null)
                {
                    to_p.setResourcePath(from_p.getValue().Value);

                    if (string.IsNullOrWhiteSpace(from_p.ClonePrototypeResourceKey))
                    {
                        to_p.ClonePrototypeResourceKey = from_p.getResourceKey();
                    }
                    else
                    {
                        to_p.ClonePrototypeResourceKey = from_p.ClonePrototypeResourceKey;
                    }

                    CloneResourceProperty(from_p, to_p);
                }
            }
        }

        /// <summary>
        /// Copies the resource bytes inside the project package from the source key to the
        /// destination key, and only when something was read. Any exception leaves the destination
        /// as it was.
        /// </summary>
        private void CloneResourceProperty(CResourceProperty src, CResourceProperty dst)
        {
            if (!string.IsNullOrWhiteSpace(src.getResourceKey()))
            {
                try
                {
                    var file_name = ParameterBus.getParameter("ProjectFileName", string.Empty);
                    var pkg_mngr = new ProjectPackageManager();
                    using (MemoryStream ms = new MemoryStream())
                    {
                        pkg_mngr.readDataFromPackage(file_name, @"/" + src.getResourceKey(), ms);
                        if (ms.Length > 0)
                        {
                            pkg_mngr.saveToPackageReplaceExisting(file_name, @"/" + dst.getResourceKey(), ms);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Resources are copied only when the object really has a clone prototype, after the base
        /// class has rewired its own links.
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();

            if (ClonePrototypeObject != null)
            {
                InitClonePrototypeResourceKey("FDSFileResource");
                InitClonePrototypeResourceKey("SMVFileResource");
                InitClonePrototypeResourceKey("PFGeometryFileResource");
            }
        }

        /// <summary>
        /// Copies setting values onto the object built by base.cloneSelf while change notifications
        /// are off, so no handlers run per value. Each K dictionary is copied into a new dictionary
        /// so later edits to one scenario do not affect the other.
        /// </summary>
        public override object cloneSelf()
        {
            var defaultProperties = base.cloneSelf() as rskScenario;

            defaultProperties.IsChangeNotificationEnabled = false;
            
            defaultProperties.FdsFileName = _fdsFileName;            
            defaultProperties.PfFileName = _pathFinderFileName;         
            //! Вероятность возникновения пожара Qp
          
            defaultProperties.Qp = new KeyValuePair<string, double>(_QpKey.Key, _QpKey.Value);
            //! Ppr
            defaultProperties.Ppr = _Ppr;

            //! Наличие установок АУПТ, %  Kпt - должно быть в справочнике
            if(_Kap != null)
            {
                Dictionary<string, object> temp = new Dictionary<string, object>();
                foreach (var item in _Kap)
                {
                    temp.Add(item.Key, item.Value);
                }
                defaultProperties.Kap = temp;
            }

            if (_Kobn != null)
            {
                Dictionary<string, object> temp = new Dictionary<string, object>();
                foreach (var item in _Kobn)
                {
                    temp.Add(item.Key, item.Value);                    
                }
                defaultProperties.Kobn = temp;
            }

            if (_Kpdz != null)
            {
                Dictionary<string, object> temp = new Dictionary<string, object>();
                foreach (var item in _Kpdz)
                {
                    temp.Add(item.Key, item.Value);
                }
                defaultProperties.Kpdz = temp;
            }

            if (_Ksoue != null)
            {
                Dictionary<string, object> temp = new Dictionary<string, object>();
                foreach (var item in _Ksoue)
                {
                    temp.Add(item.Key, item.Value);
                }
                defaultProperties.Ksoue = temp;
            }

            if (_kfps != null)
            {
                Dictionary<string, object> temp = new Dictionary<string, object>();
                foreach (var item in _kfps)
                {
                    temp.Add(item.Key, item.Value);
                }
                defaultProperties.Kfps = temp;
            }

            if (_kf != null)
            {
                Dictionary<string, object> temp = new Dictionary<string, object>();
                foreach (var item in _kf)
                {
                    temp.Add(item.Key, item.Value);
                }
                defaultProperties.Kf = temp;
            }

            if (_kev != null)
            {
                Dictionary<string, object> temp = new Dictionary<string, object>();
                foreach (var item in _kev)
                {
                    temp.Add(item.Key, item.Value);
                }
                defaultProperties.Kev = temp;
            }

            // _QjKey and the other underscored fields below are assigned directly, so no property
            // notification or handler runs for them.
            defaultProperties.Qj = _Qj;
            defaultProperties._QjKey = _QjKey;
            defaultProperties.IsExitsExists = _isExitsExists;

            defaultProperties.KapIndustry = _Kap_industry;
            defaultProperties.KpdzIndustry = _Kpdz_industry;
            defaultProperties.KsoueIndustry = _Ksoue_industry;
            defaultProperties.KplanIndustry = _Kplan_industry;
            defaultProperties.KdrIndustry = _Kdr_industry;

            defaultProperties.Square = _square;

            defaultProperties.VELBELIACalculationTime = _velbeliaCalculationTime;
            
            defaultProperties.IsUseRiskField = IsUseRiskField;

            // The room link is carried over as a reference to the same room, not as a copy.
            defaultProperties.LinkedFireRoom = _linkedFireRoom as IRoom;
            defaultProperties.IsConsiderSOUE = _IsConsiderSOUE;
            defaultProperties.IsConsiderAUPT = _IsConsiderAUPT;

            defaultProperties.TotalPeopleCount = _totalPeopleCount;

            defaultProperties._fdsRelativeFileName = _fdsRelativeFileName;
            defaultProperties._pathFinderRelativeFileName = _pathFinderRelativeFileName;

            defaultProperties._PFFileVersion = _PFFileVersion;
            defaultProperties._FDSVersion = _FDSVersion;
            defaultProperties._PyrosimVersion = _PyrosimVersion;
            defaultProperties._VELBELIACalculationProgram = _VELBELIACalculationProgram;

            defaultProperties._ClassFPO = _ClassFPO;
            defaultProperties._CalcEnj = _CalcEnj;
            defaultProperties._IsTrainedStaff = _IsTrainedStaff;
            defaultProperties._IsWorstCaseScenario = _IsWorstCaseScenario;
            defaultProperties._ScenarioType = _ScenarioType;

            defaultProperties._waitingTime = _waitingTime;

            // Relies on the copy not yet holding these room keys, because Dictionary.Add throws on
            // a duplicate key.
            foreach (var item in _SelectedRoomsNames)
            {
                defaultProperties._SelectedRoomsNames.Add(item.Key, item.Value);
            }
            defaultProperties.IsChangeNotificationEnabled = true;
            return defaultProperties;
        }

        /// <summary>
        /// Counts all descendant people objects at any depth, not only direct children.
        /// </summary>
        public void updatePeopleCount()
        {
            var peoples = new List<IPFPeople>();
            getAllChildsCast(peoples);
            TotalPeopleCount = peoples.Count;
        }

        /// <summary>
        /// Rebuilds the name-to-door map from all descendant doors; when two doors share a PFName,
        /// the first one found is kept.
        /// </summary>
        public void updateDoorCache()
        {
            _doorCache.Clear();

            var doors = new List<IPFDoor>();
            getAllChildsCast(doors);
            for (int i = 0; i < doors.Count; i++) //doorname doesnt match with id
            {
                IPFDoor door = doors[i];
                if (door != null)
                {
                    string name = door.PFName;
                    if (!_doorCache.ContainsKey(name))
                        _doorCache.Add(name, door);
                }
            }
        }

        public void clearDoorCache()
        {
            _doorCache.Clear();
        }

        /// <summary>
        /// Blank names give null. A name missing from the cache falls back to a full scan of
        /// descendant doors without adding the result to the cache, so a stale or empty cache only
        /// costs time.
        /// </summary>
        public IPFDoor getDoorByName(string doorName)
        {
            if (string.IsNullOrWhiteSpace(doorName)) return null;

            if (_doorCache.ContainsKey(doorName))
                return _doorCache[doorName];

            var doors = new List<IPFDoor>();
            getAllChildsCast(doors);
            return doors.FirstOrDefault(d => d.PFName == doorName);
        }

        #region KFromGUI

        public string getKapString()
        {
            return getKString(Kap);
        }

        /// <summary>
        /// Only whether anything is selected counts: any non-empty selection gives 0.9, and null or
        /// empty gives 0.
        /// </summary>
        public double getKap()
        {
            double result = 0;

            if (Kap != null && Kap.Count > 0)
            {
                result = 0.9;
            }
            
            return result;
        }

        public string getKobnString()
        {
            return getKString(Kobn);
        }

        public double getKobn()
        {
            double result = 0;

            if (Kobn != null && Kobn.Count > 0)
            {
                result = 0.8;
            }
            
            return result;
        }

        public string getKsoueString()
        {
            return getKString(Ksoue);
        }

        public double getKsoue()
        {
            double result = 0;

            if (Ksoue != null && Ksoue.Count > 0)
            {
                result = 0.8;
            }
            
            return result;
        }

        public string getKpdzString()
        {
            return getKString(Kpdz);
        }

        public double getKpdz()
        {
            double result = 0;

            if (Kpdz != null && Kpdz.Count > 0)
            {
                result = 0.8;
            }
            
            return result;
        }

        /// <summary>
        /// With no selection the text is the localized "requirements not respected" message, unlike
        /// getKString's "not equipped" fallback.
        /// </summary>
        public string getKfpsString()
        {
            if (_kfps == null || _kfps.Count == 0)
            {
                return LocalizerBus.getL("RegulatoryRequirementsAreNotRespected");
            }
            else
            {
                return getKString(Kfps);
            }
        }

        public double getKfps()
        {
            double result = 0;

            if (Kfps != null && Kfps.Count > 0)
            {
                result = 0.95;
            }

            return result;
        }

        public string getKfString()
        {
            if (_kf == null || _kf.Count == 0)
            {
                return LocalizerBus.getL("F11RegulatoryRequirementsAreNotRespected");
            }
            else
            {
                return getKString(Kf);
            }
        }

        /// <summary>
        /// Only the three named keys give 0.75; a non-empty selection holding none of them still
        /// gives 0.
        /// </summary>
        public double getKf()
        {
            double result = 0;

            if (Kf != null && Kf.Count > 0)
            {
                if (Kf.ContainsKey("F11RegulatoryRequirementsAreRespected"))
                {
                    result = 0.75;
                }
                else if (Kf.ContainsKey("F13RegulatoryRequirementsAreRespected"))
                {
                    result = 0.75;
                }
                else if (Kf.ContainsKey("F14RegulatoryRequirementsAreRespected"))
                {
                    result = 0.75;
                }

            }

            return result;
        }

        public string getKevString()
        {
            if (_kev == null || _kev.Count == 0)
            {
                return LocalizerBus.getL("RegulatoryRequirementsAreNotRespected");
            }
            else
            {
                return getKString(Kev);
            }
        }

        public double getKev()
        {
            double result = 0;

            if (Kev != null && Kev.Count > 0)
            {
                result = 0.8;
            }

            return result;
        }

        /// <summary>
        /// Joins the localized names of the selected keys, one per line, in dictionary order; a
        /// null or empty dictionary yields the localized "building not equipped" text.
        /// </summary>
        private string getKString(Dictionary<string, Object> kDictionary)
        {
            if (kDictionary == null || kDictionary.Count == 0)
            {
                return LocalizerBus.getL("BuildingNotEquippedWithSystem");
            }
            else
            {
                string result = string.Empty;
                foreach (var localKey in kDictionary)
                {
                    if (String.IsNullOrWhiteSpace(result))
                    {
                        result = LocalizerBus.getL(localKey.Key);
                    }
                    else
                    {
                        result += Environment.NewLine + LocalizerBus.getL(localKey.Key);
                    }
                }
                return result;
            }            
        }
        #endregion

        /// <summary>
        /// Empties the K dictionaries in place and leaves null ones as null, so every coefficient
        /// getter returns 0 afterwards.
        /// </summary>
        public void clear()
        {
            if (_Kap != null)
            {
                _Kap.Clear();
            }
            if (_Kobn != null)
            {
                _Kobn.Clear();
            }
            if (_Ksoue != null)
            {
                _Ksoue.Clear();
            }
            if (_Kpdz != null)
            {
                _Kpdz.Clear();
            }
            if (_kfps != null)
            {
                _kfps.Clear();
            }
            if (_kf != null)
            {
                _kf.Clear();
            }
            if (_kev != null)
            {
                _kev.Clear();
            }
        }

        /// <summary>
        /// Uses Add, so the destination must not already hold any of the source keys; afterLoad
        /// clears it first.
        /// </summary>
        private void DictionaryCopy(Dictionary<string, object> source, Dictionary<string, object> destination)
        {
            foreach (var item in source)
            {
                destination.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Runs after the scenario is read from a project. It syncs the multi-select editors with
        /// the loaded dictionaries, reapplies visibility, moves data kept in older project layouts
        /// onto their current owners, creates missing child objects and normalizes file extensions.
        /// The steps are independent, but each one expects the fields to hold loaded values.
        /// </summary>
        public override void afterLoad()
        {
            base.afterLoad();

            var props = new Dictionary<string, Dictionary<string, object>>
            {
                { "Kap", _Kap },
                { "Kobn", _Kobn },
                { "Ksoue", _Ksoue },
                { "Kpdz", _Kpdz },
                { "kfps", _kfps },
                { "kf", _kf },
                { "kev", _kev }
            };

            // The editors hold their own SelectedItems dictionaries, so they are cleared and
            // refilled from the loaded fields; a null field leaves the editor with nothing
            // selected.
            foreach (var kvp in props)
            {
                var prop = getProperty(kvp.Key) as CComboBoxMultiProperty;
                if (prop != null)
                {
                    prop.SelectedItems.Clear();
                    if (kvp.Value != null)
                    {
                        DictionaryCopy(kvp.Value, prop.SelectedItems);
                    }
                }
            }

            #region Init PF Version
            var calculation = getObjectCast<ICalculation>();
            if (calculation != null)
            {
                setPropertiesVisibleByMethodic(calculation.getCalculationMethodic());

                // ClassFPO used to be stored on the calculation; a non-empty value there is moved
                // onto this scenario and cleared on the calculation so the move happens only once.
                if (!string.IsNullOrEmpty(calculation.ClassFPO))
                {
                    _ClassFPO = calculation.ClassFPO;
                    calculation.ClassFPO = string.Empty;
                }
            }
            #endregion

            //! Установка параметров производства для существующих помещений
            if (KapIndustry > 1e-6 || KpdzIndustry > 1e-6 ||
                KdrIndustry > 1e-6 || KplanIndustry > 1e-6 || KsoueIndustry > 1e-6 ||
                IsExitsExists)
            {               
                var rooms = new List<IScenarioRoom>();
                getAllChildsCast(rooms);
                for (int i = 0; i < rooms.Count; i++)
                {
                    var scenarioRoom = rooms[i];
                    if (scenarioRoom != null)
                    {
                        var room = scenarioRoom.LinkedRoom;
                        if (room != null && !room.IsKoefficientsWereImported)
                        {
                            room.KapIndustry = KapIndustry;
                            room.KpdzIndustry = KpdzIndustry;
                            room.KdrIndustry = KdrIndustry;
                            room.KplanIndustry = KplanIndustry;
                            room.KsoueIndustry = KsoueIndustry;
                            room.IsExitsExists = IsExitsExists;
                            room.IsKoefficientsWereImported = true;
                        }
                    }
                }

                KapIndustry = 0;
                KpdzIndustry = 0;
                KdrIndustry = 0;
                KplanIndustry = 0;
                KsoueIndustry = 0;
                IsExitsExists = false;
            }
                        
            //! Создание точек распределения, если они отсутствуют
            if (this.getChildCast<IPeopleDestinationField>() == null)
            {
                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskPeopleDestinationField");
                MessageBus.sendQuery(query);
                IObject pd = query.getParameter("Object", (IPeopleDestinationField)null);
                pd.IsChangeNotificationEnabled = false;
                pd.setParent(this);
                pd.IsChangeNotificationEnabled = true;
            }

            if (this.getChildCast<IScenarioRoomManager>() == null)
            {
                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskScenarioRoomManager");
                MessageBus.sendQuery(query);
                IObject pm = query.getParameter("Object", (IScenarioRoomManager)null);
                pm.IsChangeNotificationEnabled = false;
                pm.setParent(this);
                pm.IsChangeNotificationEnabled = true;
            }
            // Fires the IsPointsInColumns handler once to push the loaded value to the point
            // manager, with view updates locked during the change so the views are not redrawn
            // mid-update.
            CBoolProperty placementProperty = getProperty("IsPointsInColumns") as CBoolProperty;
            if (placementProperty != null)
            {
                IPointManager pmngr = getChild<IPointManager>() as IPointManager;
                if (pmngr != null)
                {
                    pmngr.IsLockUpdateAllViews = true;
                }
                placementProperty.onValueChanged();
                if (pmngr != null)
                {
                    pmngr.IsLockUpdateAllViews = false;
                }
            }
            // Renames an old .pth extension to .pfr, for example "plan.pth" to "plan.pfr"; the
            // length check also skips a name that is only "pth".
            if (!string.IsNullOrEmpty(_pathFinderRelativeFileName) && _pathFinderRelativeFileName.Length > 3 && _pathFinderRelativeFileName.Substring(_pathFinderRelativeFileName.Length - 3, 3).ToLower() == "pth")
            {
                _pathFinderRelativeFileName = _pathFinderRelativeFileName.Remove(_pathFinderRelativeFileName.Length - 3) + "pfr";
            }
            if (!string.IsNullOrEmpty(_pathFinderFileName) && _pathFinderFileName.Length > 3 && _pathFinderFileName.Substring(_pathFinderFileName.Length - 3, 3).ToLower() == "pth")
            {
                _pathFinderFileName = _pathFinderFileName.Remove(_pathFinderFileName.Length - 3) + "pfr";
            }
            // Loading may have replaced the _SelectedRoomsNames instance, so the room editor is
            // pointed at the current one.
            _combobox_property.SelectedItems = _SelectedRoomsNames;
        }

        /// <summary>
        /// Once the scenario is placed under a calculation, visibility is reapplied for that
        /// calculation's methodic instead of the EMERCOM default set in initialize.
        /// </summary>
        public override void afterSetParent()
        {
            base.afterSetParent();

            #region Обновление свойств при открытии старого проекта
            var calculation = getObjectCast<ICalculation>();
            if (calculation != null)
            {
                setPropertiesVisibleByMethodic(calculation.getCalculationMethodic());
            }
            #endregion
        }
        #endregion //Method

        #region Combobox
        /// <summary>
        /// Lists every room under the parent calculation, preceded by a " " entry with a null value
        /// that the user can pick to clear the link; without rooms the list is empty, and there is
        /// no blank entry either.
        /// </summary>
        public List<KeyValuePair<string, Object>> getRoomsItems()
        {
            List<KeyValuePair<string, Object>> items = new List<KeyValuePair<string, object>>();
            ICalculation calc = getObjectCast<ICalculation>();
            if (calc == null)
            {
                return items;
            }

            List<IRoom> rooms = new List<IRoom>();
            calc.getAllChildsCast<IRoom>(rooms);
            if (rooms.Count > 0)
            {
                items.Add(new KeyValuePair<string, object>(" ", null));
            }
            foreach (IRoom room in rooms)
            {
                items.Add(new KeyValuePair<string, object>(room.getName(), room));
            }
            return items;
        }
        #endregion

        #region Singlok machine To Distances
        public double getKapIndustrial()
        {
            return _Kap_industry;
        }

        public double getKpdzIndustrial()
        {
            return _Kpdz_industry;
        }

        public double getKsoueIndustrial()
        {
            return _Ksoue_industry;
        }

        public double getKplanIndustrial()
        {
            return _Kplan_industry;
        }

        public double getKdrIndustrial()
        {
            return _Kdr_industry;
        }

        /// <summary>
        /// Returns 0.03 when evacuation exits exist and 0.001 when they do not.
        /// </summary>
        public double getPdv()
        {
            var res = 0.03;

            if (!_isExitsExists)
                res = 0.001;

            return res;
        }

        /// <summary>
        /// Combines the industrial coefficients as 1 minus the product of their complements; SOUE
        /// and AUPT count only when their Consider flags are set. For example, Kpdz 0.8 with the
        /// others 0 gives 0.8, and adding a considered Ksoue of 0.8 gives 1 - 0.2*0.2 = 0.96.
        /// </summary>
        public double getDevicesWorkPossibility()
        {
            double ksoue = IsConsiderSOUE ? getKsoueIndustrial() : 0.0;
            double kap = IsConsiderAUPT ? getKapIndustrial() : 0.0;
            return 1 - (1 - kap) * (1 - getKpdzIndustrial()) * (1 - ksoue) * (1 - getKplanIndustrial()) * (1 - getKdrIndustrial());
        }
        #endregion

        /// <summary>
        /// Recomputes the evacuation start time from the child detector's own Tne value and
        /// announces the change. Notifications are switched off while it runs, and the guard at the
        /// top makes it return at once when they are already off, so the handler cannot re-enter
        /// itself.
        /// </summary>
        private void onClassFPOChanged(object arg)
        {
            if (!IsChangeNotificationEnabled)
                return;
            IsChangeNotificationEnabled = false;
            IEvacuationStartTimeDetect iEvacuationStartTimeDetect = getChildCast<IEvacuationStartTimeDetect>();
            if (iEvacuationStartTimeDetect != null)
                iEvacuationStartTimeDetect.EvacuationStartTime = iEvacuationStartTimeDetect.GetTneSeconds();

            MessageBus.sendMessage(MessageBus.END_OF_OBSERVATION_CHANGED, this);
            IsChangeNotificationEnabled = true;
        }

        #region IScenario Implementation
        public string FdsFileName
        {
            get
            {
                return _fdsFileName;
            }
            set
            {
                setPropertyValue("FDSFileName", value);
            }
        }

        /// <summary>
        /// An empty value clears the relative name. Otherwise the path is made relative to the
        /// project file, and if that yields nothing the old relative name is kept.
        /// </summary>
        public string FdsRelativeFileName
        {
            get
            {
                return _fdsRelativeFileName;
            }
            set
            {
                string rel_path = string.Empty;
                if (string.IsNullOrEmpty(value))
                {                    
                    setPropertyValue("FDSRelativeFileName", rel_path);
                    return;
                }

                rel_path = PathHelper.GetRelativePath(ParameterBus.getParameter("ProjectFileName", string.Empty), value);
                if (!string.IsNullOrEmpty(rel_path))
                {                    
                    setPropertyValue("FDSRelativeFileName", rel_path);
                }                
            }
        }
        public string PfFileName
        {
            get
            {
                return _pathFinderFileName;
            }
            set
            {
                setPropertyValue("PathFinderFileName", value);
            }
        }
        public string PfRelativeFileName
        {
            get
            {
                return _pathFinderRelativeFileName;
            }
            set
            {
                string rel_path = string.Empty;
                if (string.IsNullOrEmpty(value))
                {                    
                    setPropertyValue("PathFinderRelativeFileName", rel_path);
                    return;
                }

                rel_path = PathHelper.GetRelativePath(ParameterBus.getParameter("ProjectFileName", string.Empty), value);
                if (!string.IsNullOrEmpty(rel_path))
                {                    
                    setPropertyValue("PathFinderRelativeFileName", rel_path);                
                }                
            }
        }

        /// <summary>
        /// The WaitingTime setter and the similar ones below write the field directly after
        /// setPropertyValue, so the field holds the value even when the property system does not
        /// store it.
        /// </summary>
        public double WaitingTime
        {
            get
            {
                return _waitingTime;
            }
            set
            {
                setPropertyValue("WaitingTime", value);
                _waitingTime = value;
            }
        }

        public double VELBELIACalculationTime
        {
            get
            {
                return _velbeliaCalculationTime;
            }
            set
            {
                setPropertyValue("VELBELIACalculationTime", value);
                _velbeliaCalculationTime = value;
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
        public KeyValuePair<string, double> Qp
        {
            get
            {
                return _QpKey;
            }
            set
            {
                setPropertyValue("Qp", value);
            }
        }
        /// <summary>
        /// This setter writes only through setPropertyValue, so the field changes only if the
        /// property system assigns the bound field.
        /// </summary>
        public Dictionary<string, Object> Kap
        {
            get
            {
                return _Kap;
            }
            set
            {
                setPropertyValue("Kap", value);                
            }
        }
        public double Ppr
        {
            get
            {
                return _Ppr;
            }
            set
            {
                setPropertyValue("Ppr", value);
            }
        }
        public Dictionary<string, Object> Kobn
        {
            get
            {
                return _Kobn;
            }
            set
            {
                setPropertyValue("Kobn", value);                
            }
        }
        public Dictionary<string, Object> Ksoue
        {
            get
            {
                return _Ksoue;
            }
            set
            {
                setPropertyValue("Ksoue", value);                
            }
        }
        public Dictionary<string, Object> Kpdz
        {
            get
            {
                return _Kpdz;
            }
            set
            {
                setPropertyValue("Kpdz", value);                
            }
        }
        public double IndividualRisk
        {
            get
            {
                return _individualRisk;
            }
            set
            {
                setPropertyValue("IndividualRisk", value);
                _individualRisk = value;
            }
        }
        public bool IsExitsExists
        {
            get
            {
                return _isExitsExists;
            }
            set
            {
                setPropertyValue("IsExitsExists", value);
                _isExitsExists = value;
            }
        }
        public bool IsPointsInColumns
        {
            get
            {
                return _isPointsInColumns;
            }
            set
            {
                setPropertyValue("IsPointsInColumns", value);
                _isPointsInColumns = value;
            }
        }
        public IRoom LinkedFireRoom
        {
            get { return _linkedFireRoom as IRoom; }
            set { setPropertyValue("LinkedFireRoom", value); }
        }

        /// <summary>
        /// The ref overload of setPropertyValue writes the field it is given, so no separate
        /// assignment follows.
        /// </summary>
        public bool IsConsiderSOUE
        {
            get { return _IsConsiderSOUE; }
            set
            {
                setPropertyValue(ref _IsConsiderSOUE, value, "IsConsiderSOUE");
            }
        }

        public bool IsConsiderAUPT
        {
            get { return _IsConsiderAUPT; }
            set
            {
                setPropertyValue(ref _IsConsiderAUPT, value, "IsConsiderAUPT");
            }
        }


        public double Qj
        {
            get
            {
                return _Qj;
            }
            set
            {
                setPropertyValue("Qj", value);
                _Qj = value;
            }
        }

        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                setPropertyValue("Order", value);
                _order = value;
            }
        }

        public double KapIndustry
        {
            get
            {
                return _Kap_industry;
            }
            set
            {
                setPropertyValue("Kap_industry", value);
            }
        }

        public double KpdzIndustry
        {
            get
            {
                return _Kpdz_industry;
            }
            set
            {
                setPropertyValue("Kpdz_industry", value);
            }
        }

        public double KsoueIndustry
        {
            get
            {
                return _Ksoue_industry;
            }
            set
            {
                setPropertyValue("Ksoue_industry", value);
            }
        }

        public double KplanIndustry
        {
            get
            {
                return _Kplan_industry;
            }
            set
            {
                setPropertyValue("Kplan_industry", value);
            }
        }

        public double KdrIndustry
        {
            get
            {
                return _Kdr_industry;
            }
            set
            {
                setPropertyValue("Kdr_industry", value);
            }
        }

        public double Square
        {
            get
            {
                return _square;
            }
            set
            {
                setPropertyValue("Square", value);
            }
        }

        /// <summary>
        /// The getter returns the absolute FDS file name, while the setter also points the
        /// FDSFileResource at the path and writes _fdsFileName directly, without going through the
        /// FDSFileName property.
        /// </summary>
        public string FDSFileResourcePath
        {
            get
            {
                return _fdsFileName;
            }
            set
            {
                var resource_property = getProperty("FDSFileResource") as CResourceProperty;
                if (resource_property != null)
                {
                    resource_property.setResourcePath(value);
                }
                _fdsFileName = value;
            }
        }

        public string SMVFileResourcePath
        {
            get
            {
                var resource_property = getProperty("SMVFileResource") as CResourceProperty;
                if (resource_property != null)
                {
                    return resource_property.getResourcePath();
                }

                return string.Empty;
            }
            set
            {
                var resource_property = getProperty("SMVFileResource") as CResourceProperty;
                if (resource_property != null)
                {
                    resource_property.setResourcePath(value);
                }
            }
        }

        public string PFGeometryFileResourcePath
        {
            get
            {
                var resource_property = getProperty("PFGeometryFileResource") as CResourceProperty;
                if (resource_property != null)
                {
                    return resource_property.getResourcePath();
                }

                return string.Empty;
            }
            set
            {
                var resource_property = getProperty("PFGeometryFileResource") as CResourceProperty;
                if (resource_property != null)
                {
                    resource_property.setResourcePath(value);
                }
            }
        }
        /// <summary>
        /// True only when the stored method equals the localized "field" label, compared ignoring
        /// case, and the parent calculation (if any) uses LIND or LIND_ASSYU2. With no parent
        /// calculation only the label decides.
        /// </summary>
        public bool IsUseRiskField
        {
            get
            {
                ICalculation calc = getObjectCast<ICalculation>();
                if (calc != null && calc.getCalculationMethodic() != CalculationMethodic.LIND &&
                     calc.getCalculationMethodic() != CalculationMethodic.LIND_ASSYU2)
                {
                    return false;
                }
                if (!string.IsNullOrWhiteSpace(_evacuationPossibilityCalcMethod) &&
                    _evacuationPossibilityCalcMethod.Equals(LocalizerBus.getL("CalcMethodsField"), StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                return false;
            }
            // Setting the flag stores the matching localized label, which is how the getter later
            // reads it back.
            set
            {
                if (value)
                {
                    setPropertyValue("EvacuationPossibilityCalcMethod", LocalizerBus.getL("CalcMethodsField"));
                }
                else
                {
                    setPropertyValue("EvacuationPossibilityCalcMethod", LocalizerBus.getL("CalcMethodsPoints"));
                }
            }
        }

        public bool IsAddToReport
        {
            get
            {
                return _isAddToReport;
            }
            set
            {
                setPropertyValue("IsAddToReport", value);
                _isAddToReport = value;
            }
        }

        public int TotalPeopleCount
        {
            get
            {
                return _totalPeopleCount;
            }
            set
            {
                setPropertyValue("TotalPeopleCount", value);
                _totalPeopleCount = value;
            }
        }

        public int NonEvacuatedPeopleCount
        {
            get
            {
                return _nonEvacuatedPeopleCount;
            }
            set
            {
                setPropertyValue("NonEvacuatedPeopleCount", value);
                _nonEvacuatedPeopleCount = value;
            }
        }

        public int NonEvacuatedJamPeopleCount
        {
            get
            {
                return _nonEvacuatedJamPeopleCount;
            }
            set
            {
                setPropertyValue("NonEvacuatedJamPeopleCount", value);
                _nonEvacuatedJamPeopleCount = value;
            }
        }

        public double Psp
        {
            get { return _pSp; }
            set
            {
                setPropertyValue("Psp", value);
                _pSp = value;
            }
        }

        public Dictionary<string, Object> Kfps
        {
            get { return _kfps; }
            set
            {
                setPropertyValue("kfps", value);
                _kfps = value;
            }
        }

        public Dictionary<string, Object> Kf
        {
            get { return _kf; }
            set
            {
                setPropertyValue("kf", value);
                _kf = value;
            }
        }

        public Dictionary<string, Object> Kev
        {
            get { return _kev; }
            set
            {
                setPropertyValue("kev", value);
                _kev = value;
            }
        }

        public List<TDoorDistance> DoorDistances
        {
            get { return _doorDistances; }
        }

        #endregion //IScenario Implementation

        #region Properties
        public int PFFileVersion
        {
            get
            {
                return _PFFileVersion;
            }
            set
            {
                setPropertyValue(ref _PFFileVersion, value, "PFFileVersion");
            }
        }

        public string PFVersion
        {
            get
            {
                return _PFVersion;
            }
            set
            {
                setPropertyValue("PFVersion", value);
                _PFVersion = value;
            }
        }

        public string FDSVersion
        {
            get
            {
                return _FDSVersion;
            }
            set
            {
                setPropertyValue("FDSVersion", value);
                _FDSVersion = value;
            }
        }

        public string PyrosimVersion
        {
            get
            {
                return _PyrosimVersion;
            }
            set
            {
                setPropertyValue("PyrosimVersion", value);
                _PyrosimVersion = value;
            }
        }

        public string VELBELIACalculationProgram
        {
            get
            {
                return _VELBELIACalculationProgram;
            }
            set
            {
                setPropertyValue("VELBELIACalculationProgram", value);
                _VELBELIACalculationProgram = value;
            }
        }

        public string ClassFPO
        {
            get
            {
                return _ClassFPO;
            }
            set
            {
                setPropertyValue(ref _ClassFPO, value, "ClassFPO");
            }
        }

        // Ассю-2018
        public bool IsFormula_6()
        {
            // Exact text match with the first CalcEnj list item set in initialize.
            return _CalcEnj == "По формуле 6";
        }

        public string CalcEnj
        {
            get
            {
                return _CalcEnj;
            }
            set
            {
                setPropertyValue(ref _CalcEnj, value, "CalcEnj");
            }
        }

        public bool IsTrainedStaff
        {
            get
            {
                return _IsTrainedStaff;
            }
            set
            {
                setPropertyValue(ref _IsTrainedStaff, value, "IsTrainedStaff");
            }
        }

        public bool IsWorstCaseScenario
        {
            get
            {
                return _IsWorstCaseScenario;
            }
            set
            {
                setPropertyValue(ref _IsWorstCaseScenario, value, "IsWorstCaseScenario");
            }
        }

        public string ScenarioType
        {
            get
            {
                return _ScenarioType;
            }
            set
            {
                setPropertyValue(ref _ScenarioType, value, "ScenarioType");
            }
        }

        /// <summary>
        /// Splits the version on dots, requires exactly three parts, and takes the first integer
        /// token of each part, with 0 when a part has none. For example, "2019.3.1210" gives 2019,
        /// 3 and 1210, which passes; "2019.2.0915 x64" gives 2019, 2 and 915, which fails on the
        /// second part. A version with two or four parts returns false.
        /// </summary>
        public bool PFVersion_2019_3_1210_or_Newer()
        {
            var parts = PFVersion.Split('.');
            int[] ver = new int[3];

            bool is_check_ok = false;
            if (parts != null && parts.Length == 3)
            {
                for (int i = 0; i < parts.Length; i++)
                {
                    string str = parts[i];
                    var res = str.Split(' ');
                    foreach (var item in res)
                    {
                        int result = 0;
                        if (int.TryParse(item, out result))
                        {
                            ver[i] = result;
                            break;
                        }
                    }
                }
                
                if (ver[0] > 2019) { is_check_ok = true; }
                if (!is_check_ok && ver[0] == 2019 && ver[1] > 3) { is_check_ok = true; }
                if (!is_check_ok && ver[0] == 2019 && ver[1] == 3 && ver[2] >= 1210) { is_check_ok = true; }
            }

            return is_check_ok;
        }
        #endregion //Properties

        #region Door Distances
        /// <summary>
        /// Records one distance sample for the pair of a source object and a target door, creating
        /// the inner dictionary and the sample list as needed; repeated pairs accumulate samples.
        /// </summary>
        public void AddDoorDistanceValue(IPFObject door1, IPFDoor door2, double distance)
        {
            if (_doorDistancesRowData.ContainsKey(door1))
            {
                if (_doorDistancesRowData[door1].ContainsKey(door2))
                {
                    _doorDistancesRowData[door1][door2].Add(distance);
                }
                else
                {
                    _doorDistancesRowData[door1].Add(door2, new List<double>() { distance });
                }
            }
            else
            {
                _doorDistancesRowData.Add(door1, new Dictionary<IPFDoor, List<double>> { { door2, new List<double>() { distance } } });
            }
        }

        /// <summary>
        /// Clears both the raw samples and the summarized list, which a new set of samples needs
        /// before it is added.
        /// </summary>
        public void ClearDoorDistancesData()
        {
            _doorDistancesRowData.Clear();
            _doorDistances.Clear();
        }

        /// <summary>
        /// Rebuilds the summary: for each pair it takes the mean and the population standard
        /// deviation of the samples. For example, samples 4 and 6 give a mean of 5 and a spread of
        /// sqrt((1+1)/2) = 1, with count 2. Every stored list holds at least one sample, so k is
        /// never 0.
        /// </summary>
        public void CalcDoorDistances()
        {
            _doorDistances.Clear();
            foreach (var kvp in _doorDistancesRowData)
            {
                foreach (var kvp2 in kvp.Value)
                {
                    int k = kvp2.Value.Count;
                    double sum = kvp2.Value.Sum();
                    double mid = sum / k;
                    double square_sum = kvp2.Value.Sum(dist => Math.Pow(dist - mid, 2));
                    square_sum = Math.Sqrt(square_sum / k);

                    // A room source takes its floor index and floor name from the door it was
                    // measured to, so the room ends up with the floor of the last door processed.
                    if (kvp.Key is IPFRoom)
                    {
                        kvp.Key.FloorIndex = kvp2.Key.FloorIndex;
                        kvp.Key.FloorName = kvp2.Key.FloorName;
                    }
                    _doorDistances.Add(new TDoorDistance(kvp.Key.getId(), kvp2.Key.getId(), mid, square_sum, k));
                }
            }
        }
        #endregion

        #region Scenario To PathFinder Component
        /// <summary>
        /// Builds the geometry images once and returns the cached instance on later calls until
        /// ClearPathFinderImages. The progress message is posted through the dialog's dispatcher
        /// when called from another thread. A temporary geometry file is deleted right after
        /// OpenPFFile, so that call must finish reading it first.
        /// </summary>
        public PathFinderImages GetPathFinderImages(ProgressBarHelper progressBarHelper)
        {
            if (_pathFinderImages == null)
            {
                bool is_temp_file = false;
                string file_name = getPFGeometryFilePath(this, out is_temp_file);

                if (progressBarHelper.ProgressDlg != null)
                {
                    if (!progressBarHelper.ProgressDlg.Dispatcher.CheckAccess())
                    {
                        progressBarHelper.ProgressDlg.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            progressBarHelper.ProgressDlg.setMessage("Обработка геометрии");
                        }));
                    }
                    else
                    {
                        progressBarHelper.ProgressDlg.setMessage("Обработка геометрии");
                    }
                }

                _pathFinderImages = new PathFinderImages();
                _pathFinderImages.OpenPFFile(file_name, progressBarHelper);
                _pathFinderImages.Scenario = this;
                
                if (is_temp_file)
                {
                    File.Delete(file_name);
                }
            }
            return _pathFinderImages;
        }

        /// <summary>
        /// Opening an empty file name makes the cached images release what they loaded before the
        /// cache reference is dropped.
        /// </summary>
        public void ClearPathFinderImages(ProgressBarHelper progressBarHelper)
        {
            if (_pathFinderImages != null)
            {
                _pathFinderImages.OpenPFFile(string.Empty, progressBarHelper);
            }
            _pathFinderImages = null;
        }

        /// <summary>
        /// Finds the geometry text file next to the model file (same name with a .txt extension).
        /// If it is missing, the file is extracted from the project package into a temporary file,
        /// and is_temp_file tells the caller to delete it. An empty result means nothing was found,
        /// and any exception leaves the result as it was.
        /// </summary>
        private static string getPFGeometryFilePath(IScenario scenario, out bool is_temp_file)
        {
            string result = string.Empty;
            is_temp_file = false;

            if (scenario == null)
            {
                return result;
            }

            string pf_file_name = Path.ChangeExtension(scenario.PfFileName, "txt");
            if (string.IsNullOrWhiteSpace(pf_file_name))
            {
                return result;
            }

            try
            {
                if (File.Exists(pf_file_name))
                {
                    result = pf_file_name;
                }
                else
                {
                    var file_name = ParameterBus.getParameter("ProjectFileName", string.Empty);
                    if (!string.IsNullOrWhiteSpace(file_name))
                    {

                        var resource_property = scenario.getProperty("PFGeometryFileResource") as CResourceProperty;
                        if (resource_property != null)
                        {
                            var path = resource_property.getResourceKey();
                            if (!string.IsNullOrWhiteSpace(path))
                            {
                                string temp_path = Path.GetTempPath() + Path.GetRandomFileName() + ".txt";
                                using (FileStream fs = new FileStream(temp_path, FileMode.Create))
                                {
                                    var pkg_mngr = new ProjectPackageManager();
                                    pkg_mngr.readDataFromPackage(file_name, @"/" + path, fs);

                                    // An empty read means this copy holds no geometry data of its
                                    // own, so the key of the scenario it was cloned from is tried
                                    // next.
                                    if (fs.Length == 0 && !string.IsNullOrWhiteSpace(resource_property.ClonePrototypeResourceKey))
                                    {
                                        //! Пробуем загрузить из копии
                                        pkg_mngr.readDataFromPackage(file_name, @"/" + resource_property.ClonePrototypeResourceKey, fs);
                                    }
                                }
                                result = temp_path;
                                is_temp_file = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return result;
        }
        #endregion

        /// <summary>
        /// True only for the exact text "Другие", the default ScenarioType; it drives most of the
        /// EMERCOM visibility rules.
        /// </summary>
        public bool IsOtherScenario
        {
            get { return !String.IsNullOrEmpty(_ScenarioType) && _ScenarioType == "Другие"; }
        }

        public List<TEvacuationPaths> EvacuationPaths
        {
            get { return _EvacuationPaths; }
            set
            {
                _EvacuationPaths = value;
            }
        }

        /// <summary>
        /// Removes the selection entry using the same name rule as getScenarioRooms (the linked
        /// room's name, or else the room's own name); a name that is not selected is ignored.
        /// </summary>
        public void removeRoom(IScenarioRoom room)
        {
            if (room == null)
            {
                return;
            }
            var roomName = room.LinkedRoom == null ? room.getName() : room.LinkedRoom.getName();
            if (_SelectedRoomsNames.ContainsKey(roomName))
            {
                _SelectedRoomsNames.Remove(roomName);
            }
        }
        public string[] getLinkedPFRoomsNames()
        {
            List<string> items = new List<string>();

            foreach (KeyValuePair<string, Object> item in _SelectedRoomsNames)
            {
                items.Add(item.Key);
            }

            return items.ToArray();
        }

        public override bool IsTreeNodeExpandByDefault
        {
            get { return true; }
        }


        /// <summary>
        /// Builds the choices for the room editor from the room manager's direct children, keyed by
        /// name; when two rooms share a name, the first one is kept. Without a room manager the
        /// dictionary is empty.
        /// </summary>
        public Dictionary<string, Object> getScenarioRooms()
        {
            Dictionary<string, Object> rooms = new Dictionary<string, object>();
            IScenarioRoomManager manager = getChildCast<IScenarioRoomManager>();
            if (manager != null)
            {
                List<IScenarioRoom> scenarioRooms = manager.getChildsCast<IScenarioRoom>();
                foreach (var room in scenarioRooms)
                {
                    string name = room.LinkedRoom == null ? room.getName() : room.LinkedRoom.getName();
                    if (!rooms.ContainsKey(name))
                    {
                        rooms.Add(name, room);
                    }
                }
            }
            return rooms;
        }
    }
}
