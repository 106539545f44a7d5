/*
 * Holds the identifying data and overall risk results of a calculation as one object that cannot
 * be deleted, with its fields exposed as registered properties. initialize registers each field
 * under a property name bound to its backing field. It fills the list choices from localized
 * strings and from the DataClassesFPO and DataReasonForCalculation tables, and then decides which
 * risk rows are visible. getCalculationMethodic maps the selected method text to a
 * CalculationMethodic value. It is consulted whenever visibility is refreshed: at the end of
 * initialize, after the user changes the method, and after load. afterLoad also expands a stored
 * short FPO class into its full "key value" form before sending queries on the message bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using telrara.Buses;
using telrara.Objects;
using telrara.Utils;
using rsk.Data;
using rsk.Info;
using rsk.Objects.Properties;
using telrara.Info;

namespace rsk.Objects
{
    // основные данные расчета
    // **********************************************************************
    public class rskCalculation : CObject, ICalculation
    {
        /// <summary>
        /// Q is stored in _q but reported under the property name "FireRisk", the name it is
        /// registered with in initialize, so the two names must stay paired.
        /// </summary>
        public double Q
        {
            get => _q;
            set
            {
                setPropertyValue("FireRisk", value);
                _q = value;
            }
        }
        public double Rm
        {
            get => _Rm;
            set
            {
                setPropertyValue("Rm", value);
                _Rm = value;
            }
        }
        public string CalculationMethod
        {
            get => _calculationMethod;
            set => setPropertyValue(ref _calculationMethod, value);
        }

        private string _Address = string.Empty;
        public string Address
        {
            get => _Address;
            set
            {
                setPropertyValue("Address", value);
                _Address = value;
            }
        }

        private string _FacilityName = string.Empty;
        public string FacilityName
        {
            get => _FacilityName;
            set => setPropertyValue(ref _FacilityName, value);
        }

        private string _ClassFPO = string.Empty;
        public string ClassFPO
        {
            get => _ClassFPO;
            set
            {
                setPropertyValue("ClassFPO", value);
                _ClassFPO = value;
            }
        }

        private string _ReasonForCalculation = string.Empty;
        public string ReasonForCalculation
        {
            get => _ReasonForCalculation;
            set
            {
                setPropertyValue("ReasonForCalculation", value);
                _ReasonForCalculation = value;
            }
        }

        /// <summary>
        /// Both flags default to true and are registered in initialize as hidden bool properties,
        /// so they are held by the object but not shown for editing.
        /// </summary>
        private bool _IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished = true;
        public bool IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished
        {
            get => _IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished;
            set => setPropertyValue(ref _IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished, value);
        }

        private bool _IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished = true;
        public bool IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished
        {
            get => _IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished;
            set => setPropertyValue(ref _IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished, value);
        }

        /// <summary>
        /// Both risk results read as NaN until something assigns them.
        /// </summary>
        private double _q = double.NaN;
        private double _Rm = double.NaN;
        private string _calculationMethod;

        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);

            // Each property is built from its registered name, this owner and the backing field's
            // name as a string; that string has to match the field declared above.
            var Address = new CStringProperty("Address", this, "_Address");
            Address.Category = "00_Identification";
            Address.DisplayName = "Address";
            Address.WidthEditField = 250;
            addProperty(Address);

            var FacilityName = new CStringProperty("FacilityName", this, "_FacilityName");
            FacilityName.Category = "00_Identification";
            FacilityName.DisplayName = "FacilityName";
            FacilityName.WidthEditField = 250;
            addProperty(FacilityName);


            var calculationMethod = new CStringListProperty("CalculationMethod", this, "_calculationMethod");
            calculationMethod.DisplayName = "CalculationMethod";
            calculationMethod.Category = "01_CalculationMethod";
            calculationMethod.IsReadOnly = false;
            calculationMethod.WidthEditField = 260;
            calculationMethod.Items = new List<string>
            {
                LocalizerBus.getL("CommonBuildings"),
                LocalizerBus.getL("IndustrialBuildings"),
            };
            calculationMethod.setOnChangedByUser(onCalculationMethodChanged);
            // The default is written straight to the field, bypassing the setter. It must equal
            // the localized text of a list entry so that getCalculationMethodic can compare
            // against it.
            _calculationMethod = LocalizerBus.getL("CommonBuildings");
            addProperty(calculationMethod);


            var ClassFPO = new CStringListProperty("ClassFPO", this, "_ClassFPO");
            ClassFPO.DisplayName = "ClassFPO";
            ClassFPO.Category = "01_CalculationMethod";
            ClassFPO.WidthEditField = 260;
            // ClassFPO starts hidden, and nothing in this class makes it visible again.
            ClassFPO.IsVisible = false;

            var Items = new List<string>();
            foreach (var data in DataClassesFPO.Values)
            {
                // Each entry is the table key and its value joined by one space;
                // SelectFPOByShortName relies on this format to rebuild an entry from the key
                // alone.
                Items.Add(data.Key + " " + data.Value);
            }

            ClassFPO.Items = Items;
            ClassFPO.setOnChangedByUser(onClassFPOChanged);
            addProperty(ClassFPO);


            var ReasonForCalculation = new CStringListProperty("ReasonForCalculation", this, "_ReasonForCalculation");
            ReasonForCalculation.DisplayName = "ReasonForCalculation";
            ReasonForCalculation.Category = "01_CalculationMethod";
            ReasonForCalculation.WidthEditField = 260;
            ReasonForCalculation.Items = new List<string>(DataReasonForCalculation.Values);
            // Defaults to the first reason in the table, or null if the table is empty.
            _ReasonForCalculation = DataReasonForCalculation.Values.FirstOrDefault();
            addProperty(ReasonForCalculation);



            // Both risk rows are read-only, and whether they are shown is decided later by
            // setPropertiesVisibleByMethodic.
            var fireRisk = new CIndividualRiskProperty("FireRisk", this, "_q");
            fireRisk.Category = "02_FireRisk";
            fireRisk.DisplayName = "R";
            fireRisk.IsReadOnly = true;
            fireRisk.EditorType = "riskBaseClasses, rsk.Controls.RmPropertyEditor";
            addProperty(fireRisk);

            fireRisk = new CIndividualRiskProperty("Rm", this, "_Rm");
            fireRisk.Category = "02_FireRisk";
            fireRisk.DisplayName = "Rm";
            fireRisk.IsReadOnly = true;
            fireRisk.EditorType = "riskBaseClasses, rsk.Controls.RmPropertyEditor";
            addProperty(fireRisk);

            var CountActiveScenarios = new CBoolProperty("IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished", this, "_IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished");
            CountActiveScenarios.Category = "000_Identification";
            CountActiveScenarios.DisplayName = "IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished";
            CountActiveScenarios.WidthEditField = 20;
            CountActiveScenarios.IsVisible = false;
            addProperty(CountActiveScenarios);

            CountActiveScenarios = new CBoolProperty("IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished", this, "_IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished");
            CountActiveScenarios.Category = "000_Identification";
            CountActiveScenarios.DisplayName = "IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished";
            CountActiveScenarios.WidthEditField = 20;
            CountActiveScenarios.IsVisible = false;
            addProperty(CountActiveScenarios);

            // This has to run after all properties are added, because it shows or hides the
            // FireRisk and Rm rows by name.
            setPropertiesVisibleByMethodic();

        }
        // объект можно создавать
        public override bool isCreatable()
        {
            return true;
        }
        public override bool isDefaultSelectedObject()
        {
            return true;
        }
        // имя по умолчанию
        public override string getDefaultName()
        {
            return LocalizerBus.getL("Facility");
        }

        /// <summary>
        /// Compares against the current localized text: "IndustrialBuildings" gives Methodic_2012
        /// and every other value gives Methodic_2009. A stored "MethodicBuildingsF11" value is also
        /// rewritten to "CommonBuildings" with a log message, so calling this getter can change the
        /// object's state.
        /// </summary>
        public CalculationMethodic getCalculationMethodic()
        {
            if (_calculationMethod == LocalizerBus.getL("IndustrialBuildings"))
            {
                return CalculationMethodic.Methodic_2012;
            }

            if (_calculationMethod == LocalizerBus.getL("MethodicBuildingsF11"))
            {
                // The previous text is kept only for the log line; the field is replaced directly,
                // not through the CalculationMethod setter.
                var oldmethodic = _calculationMethod;
                _calculationMethod = LocalizerBus.getL("CommonBuildings");
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, getName() + ": свойство '" +
                    LocalizerBus.getL("CalculationMethod") + "' изменено с '" +
                    oldmethodic + "' на '" + _calculationMethod + "'");
                return CalculationMethodic.Methodic_2009;
            }
            return CalculationMethodic.Methodic_2009;
        }

        /// <summary>
        /// The two numeric messages go out before the visibility refresh and the cursor message
        /// goes out last, each carrying this object.
        /// </summary>
        private void onCalculationMethodChanged(object arg)
        {
            MessageBus.sendMessage(4101, this);
            MessageBus.sendMessage(4102, this);
            setPropertiesVisibleByMethodic();
            MessageBus.sendMessage((int)MessageCode.CURSOR_CHANGED, this);
        }

        private void onClassFPOChanged(object arg)
        {
        }

        /// <summary>
        /// Because getCalculationMethodic returns only Methodic_2009 or Methodic_2012, FireRisk
        /// ends up visible in every case, while Rm is shown only for Methodic_2012.
        /// </summary>
        public void setPropertiesVisibleByMethodic()
        {
            var methodic = getCalculationMethodic();
            setPropertyVisible("FireRisk", methodic == CalculationMethodic.Methodic_2009 ||
                methodic == CalculationMethodic.Methodic_2012);
            setPropertyVisible("Rm", methodic == CalculationMethodic.Methodic_2012);
        }

        public override void afterLoad()
        {
            base.afterLoad();

            // Goes through the ClassFPO setter so the normalized text is also passed to
            // setPropertyValue; values already in full form come back unchanged.
            ClassFPO = SelectFPOByShortName(ClassFPO);
            // Refreshing here also applies the legacy method rewrite in getCalculationMethodic to
            // freshly loaded data.
            setPropertiesVisibleByMethodic();
            MessageBus.sendQuery(4139);
            var childs = new List<IScenario>();
            getAllChildsCast(childs);
            MessageBus.sendQuery(4140, "Object", this);
        }

        /// <summary>
        /// Only a value with no space is treated as a short key, and it is replaced by the first
        /// table entry whose key equals it, in "key value" form. For example, a stored "K" with the
        /// table entry K→"V" becomes "K V". Values containing a space, keys with no match and the
        /// empty string, which splits into one empty element, are returned as given.
        /// </summary>
        private string SelectFPOByShortName(string classFPO)
        {
            var newClassFPO = classFPO;
            var split = classFPO.Split(' ');
            if (split.Length == 1)
            {
                foreach (var data in DataClassesFPO.Values)
                {
                    if (data.Key == split[0])
                    {
                        newClassFPO = data.Key + " " + data.Value;
                        break;
                    }
                }
            }
            return newClassFPO;
        }

        /// <summary>
        /// This object's tree node is shown expanded by default.
        /// </summary>
        public override bool IsTreeNodeExpandByDefault => true;
    }
}
