/*
 * Defines a room object whose properties feed a fire-risk calculation: the computed risk value P,
 * the probability D, and four per-system coefficients (Daupt, Dsoue, Dspdz, Daups). initialize
 * registers the property editors, and afterLoad converts legacy single-number coefficients into
 * the dictionary form and copies each dictionary into its combo-box property. The DCalc flag
 * selects the mode. When it is set, the four dictionaries, Kdr_industry and SystemDependencies are
 * shown and D is read-only. D_BaseCacl then combines the per-system getters according to the
 * chosen dependency option.
 */
using telrara.Info;
using System;
using System.Collections.Generic;
using telrara.Buses;
using telrara.Objects;
using telrara.Utils;
using rsk.Objects.Properties;

namespace rsk.Objects
{
    public class rskRoom : CObject, IRoom
    {
        /// <summary>
        /// Each of these four maps holds the selected items for one system, keyed by item key. A
        /// single entry under string.Empty that holds a double is the legacy form: its getter
        /// returns that number directly.
        /// </summary>
        private Dictionary<string, object> _Daupt;
        private Dictionary<string, object> _Dsoue;
        private Dictionary<string, object> _Dspdz;
        private Dictionary<string, object> _Daups;

        /// <summary>
        /// Holds one of the strings "1" to "5" offered by the SOUEType list; initialize sets it to
        /// "2".
        /// </summary>
        private string _SOUEType;
        /// <summary>
        /// Must equal one of the four option strings matched in D_BaseCacl's switch. Any other
        /// value leaves that calculation at NaN.
        /// </summary>
        private string _SystemDependencies;

        public override void initialize()
        {
            base.initialize();

            // The Name handler is attached after base.initialize, so a rename also renames the
            // linked people distributions (see onChangeName).
            IsNameIndexEnabled = true;

            var prop_name = getProperty("Name") as CStringProperty;
            if (prop_name != null)
            {
                prop_name.setOnChangedByUser(null);
                prop_name.setOnChangedByUser(onChangeName);
            }

            // P is read-only in the editor. It is assigned through the P property setter, which
            // bypasses setPropertyValue.
            var prop_p = new CIndividualRiskProperty("P", this, "_p");
            prop_p.Category = "02_Risk";
            prop_p.DisplayName = "P";
            prop_p.IsReadOnly = true;
            prop_p.ToolTip = LocalizerBus.getL("ReportPotencialRisk");
            addProperty(prop_p);

            var prop_D = new CDoubleProperty("D", this, "_D");
            prop_D.Category = "02_Risk";
            prop_D.Format = "{0:0.####}";
            prop_D.DisplayName = "D";
            prop_D.ToolTip = LocalizerBus.getL("Вероятность эффективного срабатывания систем противопожарной защиты");
            addProperty(prop_D);

            // Toggling DCalc calls onDCalcChanged, which switches between computing D from the
            // system inputs and entering D by hand.
            var prop_DCalc = new CBoolProperty("DCalc", this, "_DCalc");
            prop_DCalc.Category = "02_Risk";
            prop_DCalc.DisplayName = "CalculationD";
            prop_DCalc.WidthEditField = 20;
            prop_DCalc.setOnChangedByUser(onDCalcChanged);
            addProperty(prop_DCalc);

            // Industry
            {
                // The four K*_industry properties are hidden and listed in _deprecated_properties.
                // Their values are read only in afterLoad, which converts them into the
                // Daupt/Dpdz/Dsoue/Daups dictionaries.
                var prop_Kap_industry = new CDoubleProperty("Kap_industry", this, "_Kap_industry");
                prop_Kap_industry.Category = "03_Devices";
                prop_Kap_industry.DisplayName = "Dap";
                prop_Kap_industry.IsReadOnly = false;
                prop_Kap_industry.Format = "{0:0.###}";
                prop_Kap_industry.ToolTip = LocalizerBus.getL("DijToolTip");
                prop_Kap_industry.IsVisible = false;
                addProperty(prop_Kap_industry);

                var prop_Kpdz_industry = new CDoubleProperty("Kpdz_industry", this, "_Kpdz_industry");
                prop_Kpdz_industry.Category = "03_Devices";
                prop_Kpdz_industry.DisplayName = "Dpdz";
                prop_Kpdz_industry.IsReadOnly = false;
                prop_Kpdz_industry.Format = "{0:0.###}";
                prop_Kpdz_industry.ToolTip = LocalizerBus.getL("DijToolTip");
                prop_Kpdz_industry.IsVisible = false;
                addProperty(prop_Kpdz_industry);

                var prop_Ksoue_industry = new CDoubleProperty("Ksoue_industry", this, "_Ksoue_industry");
                prop_Ksoue_industry.Category = "03_Devices";
                prop_Ksoue_industry.DisplayName = "Dsoue";
                prop_Ksoue_industry.IsReadOnly = false;
                prop_Ksoue_industry.Format = "{0:0.###}";
                prop_Ksoue_industry.ToolTip = LocalizerBus.getL("DijToolTip");
                prop_Ksoue_industry.IsVisible = false;
                addProperty(prop_Ksoue_industry);

                var prop_Kplan_industry = new CDoubleProperty("Kplan_industry", this, "_Kplan_industry");
                prop_Kplan_industry.Category = "03_Devices";
                prop_Kplan_industry.DisplayName = "Dplan";
                prop_Kplan_industry.IsReadOnly = false;
                prop_Kplan_industry.Format = "{0:0.###}";
                prop_Kplan_industry.ToolTip = LocalizerBus.getL("DijToolTip");
                prop_Kplan_industry.IsVisible = false;
                addProperty(prop_Kplan_industry);
                _deprecated_properties.Add("Kap_industry");
                _deprecated_properties.Add("Kpdz_industry");
                _deprecated_properties.Add("Ksoue_industry");
                _deprecated_properties.Add("Kplan_industry");
            }

            // Each multi-select coefficient property gets its numeric value from the matching get*
            // method through getCalcValue, so the editor shows the same number that D_BaseCacl
            // uses.
            var prop_Daupt = new CComboBoxMultiProperty("Daupt", this, "_Daupt");
            prop_Daupt.Category = "03_Devices";
            prop_Daupt.DisplayName = "Daupt_industry";
            prop_Daupt.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            prop_Daupt.getCalcValue = getDaupt;
            prop_Daupt.WidthEditField = 50;
            prop_Daupt.ToolTip = LocalizerBus.getL("Вероятность эффективного срабатывания системы автоматических установок пожаротушения");
            addProperty(prop_Daupt);

            var prop_Dsoue = new CComboBoxMultiProperty("Dsoue", this, "_Dsoue");
            prop_Dsoue.Category = "03_Devices";
            prop_Dsoue.DisplayName = "Dsoue_industry";
            prop_Dsoue.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            prop_Dsoue.getCalcValue = getDsoue;
            prop_Dsoue.WidthEditField = 50;
            prop_Dsoue.ToolTip = LocalizerBus.getL("Вероятность эффективного срабатывания системы оповещения людей о пожаре и управления эвакуацией");
            addProperty(prop_Dsoue);

            var prop_Daups = new CComboBoxMultiProperty("Daups", this, "_Daups");
            prop_Daups.Category = "03_Devices";
            prop_Daups.DisplayName = "Daups_industry";
            prop_Daups.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            prop_Daups.getCalcValue = getDaups;
            prop_Daups.WidthEditField = 50;
            prop_Daups.ToolTip = LocalizerBus.getL("Вероятность эффективного срабатывания автоматических установок пожарной сигнализации");
            addProperty(prop_Daups);

            var prop_Dspdz = new CComboBoxMultiProperty("Dspdz", this, "_Dspdz");
            prop_Dspdz.Category = "03_Devices";
            prop_Dspdz.DisplayName = "Dspdz_industry";
            prop_Dspdz.EditorType = ", rsk.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            prop_Dspdz.getCalcValue = getDspdz;
            prop_Dspdz.WidthEditField = 50;
            prop_Dspdz.ToolTip = LocalizerBus.getL("Вероятность эффективного срабатывания системы противодымной защиты");
            addProperty(prop_Dspdz);

            var prop_Kdr_industry = new CDoubleProperty("Kdr_industry", this, "_Kdr_industry");
            prop_Kdr_industry.Category = "04_Devices";
            prop_Kdr_industry.DisplayName = "Ddr";
            prop_Kdr_industry.IsReadOnly = false;
            prop_Kdr_industry.Format = "{0:0.###}";
            prop_Kdr_industry.ToolTip = LocalizerBus.getL("DijToolTip");
            addProperty(prop_Kdr_industry);

            // The default "2" is assigned to the field directly, before addProperty, so no change
            // notification is raised during setup.
            var prop_SOUEType = new CStringListProperty("SOUEType", this, "_SOUEType");
            prop_SOUEType.DisplayName = "Тип СОУЭ";
            prop_SOUEType.Category = "04_Devices";
            prop_SOUEType.IsReadOnly = false;
            prop_SOUEType.WidthEditField = 260;
            var SoueTypes = new List<object>();
            SoueTypes.Add("1");
            SoueTypes.Add("2");
            SoueTypes.Add("3");
            SoueTypes.Add("4");
            SoueTypes.Add("5");
            prop_SOUEType.ItemsObject = SoueTypes;
            _SOUEType = "2";
            addProperty(prop_SOUEType);

            var prop_SystemDependencies = new CStringListProperty("SystemDependencies", this, "_SystemDependencies");
            prop_SystemDependencies.DisplayName = "Зависимости систем";
            prop_SystemDependencies.Category = "04_Devices";
            prop_SystemDependencies.IsReadOnly = false;
            prop_SystemDependencies.WidthEditField = 260;
            var SystemDependencies = new List<object>();
            SystemDependencies.Add("АУПТ и СПДЗ самостоятельно, СОУЭ от АУПС");
            SystemDependencies.Add("АУПТ самостоятельно, СПДЗ и СОУЭ от АУПС");
            SystemDependencies.Add("СПДЗ самостоятельно, АУПТ и СОУЭ от АУПС");
            SystemDependencies.Add("СОУЭ, АУПТ и СПДЗ от АУПС");
            prop_SystemDependencies.ItemsObject = SystemDependencies;
            // Index 1 picks the second option as the default dependency scheme, which is one of
            // the four cases handled in D_BaseCacl.
            _SystemDependencies = SystemDependencies[1].ToString();
            addProperty(prop_SystemDependencies);

            var prop_isExitsExists = new CBoolProperty("IsExitsExists", this, "_isExitsExists");
            prop_isExitsExists.Category = "05_Exits";
            prop_isExitsExists.DisplayName = "IsExitsExists";
            prop_isExitsExists.WidthEditField = 20;
            addProperty(prop_isExitsExists);

            var prop_Order = new CIntProperty("Order", this, "_order");
            prop_Order.Category = "Order";
            prop_Order.DisplayName = "Order";
            prop_Order.IsVisible = false;
            addProperty(prop_Order);

            // Applies the visibility rules for the initial _DCalc value (true), so the system
            // inputs start visible and D starts read-only.
            setPropertiesVisibleUpdate();
        }

        /// <summary>
        /// Uses Add, so it throws if a key already exists in destination. afterLoad clears the
        /// destination first, and source keys are unique, so this only appends.
        /// </summary>
        private void DictionaryCopy(Dictionary<string, object> source, Dictionary<string, object> destination)
        {
            foreach (var i in source)
            {
                destination.Add(i.Key, i.Value);
            }
        }

        public override void afterLoad()
        {
            base.afterLoad();

            #region old import
            // Legacy import: a stored number that is not NaN replaces the dictionary with
            // {string.Empty: number}. For example, _Kap_industry = 0.95 makes getDaupt return
            // 0.95. Kpdz maps to Dspdz and Kplan maps to Daups.
            if (!Double.IsNaN(_Kap_industry))
            {
                Daupt = new Dictionary<string, object>() { { string.Empty, _Kap_industry } };
            }
            if (!Double.IsNaN(_Ksoue_industry))
            {
                Dsoue = new Dictionary<string, object>() { { string.Empty, _Ksoue_industry } };
            }
            if (!Double.IsNaN(_Kpdz_industry))
            {
                Dspdz = new Dictionary<string, object>() { { string.Empty, _Kpdz_industry } };
            }
            if (!Double.IsNaN(_Kplan_industry))
            {
                Daups = new Dictionary<string, object>() { { string.Empty, _Kplan_industry } };
            }
            #endregion

            // This runs after the legacy conversion, so the converted dictionaries are what get
            // copied into the editors' SelectedItems.
            Dictionary<string, Dictionary<string, object>> props = new Dictionary<string, Dictionary<string, object>>();
            props.Add("Daupt", _Daupt);
            props.Add("Dsoue", _Dsoue);
            props.Add("Daups", _Daups);
            props.Add("Dspdz", _Dspdz);

            foreach (var i in props)
            {
                var prop = getProperty(i.Key) as CComboBoxMultiProperty;
                if (prop != null)
                {
                    // SelectedItems is cleared even when the stored dictionary is null, so a room
                    // without a system shows no selection and not stale items.
                    prop.SelectedItems.Clear();
                    if (i.Value != null)
                    {
                        DictionaryCopy(i.Value, prop.SelectedItems);
                    }
                }
            }
            // Reapplied because loading may have changed _DCalc since initialize ran.
            setPropertiesVisibleUpdate();
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Room");
        }

        /// <summary>
        /// Resolves the parent as the IRoomManager reached from obj through getObject. A null obj
        /// gives null.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            return obj.getObject<IRoomManager>();
        }

        /// <summary>
        /// NaN means no result yet and is shown as "---". Other values go through
        /// ProbabilityDoubleToStringGeneral.
        /// </summary>
        public string getPString()
        {
            if (Double.IsNaN(_p))
            {
                return "---";
            }

            return _p.ProbabilityDoubleToStringGeneral();
        }

        /// <summary>
        /// Keeps the names of linked people distributions in step with the room name. Each
        /// IRoomPeopleDistribution under the calculation's IPeopleGroupManager whose LinkedRoom is
        /// this room gets the new name.
        /// </summary>
        private void onChangeName(object obj)
        {
            var calculation = this.getObjectCast<ICalculation>();
            // With no calculation or no people-group manager, the method returns before sending
            // any view update.
            if (calculation == null)
                return;

            var peoples = calculation.getChildCast<IPeopleGroupManager>();
            if (peoples == null)
                return;

            var distributions = new List<IRoomPeopleDistribution>();
            peoples.getAllChildsCast(distributions);

            for (int i = 0; i < distributions.Count; ++i)
            {
                var d = distributions[i];
                if (d.LinkedRoom == this)
                {
                    // Notifications are turned off around setName so renaming a distribution does
                    // not start its own change handling. They are turned back on right after.
                    d.IsChangeNotificationEnabled = false;
                    d.setName(_name);
                    d.IsChangeNotificationEnabled = true;
                }
            }

            // The property view is refreshed once, after all distributions are renamed.
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        public double getKdrIndustrial()
        {
            return KdrIndustry;
        }

        public bool IsKoefficientsWereImported
        {
            get;
            set;
        }

        #region D
        double _D = double.NaN;
        bool _DCalc = true;

        /// <summary>
        /// Returns the localized "not equipped" text for a null or empty map. Otherwise it returns
        /// the localized key of every entry, one per line.
        /// </summary>
        private string getDString(Dictionary<string, object> val)
        {
            if (val == null || val.Count == 0)
            {
                return LocalizerBus.getL("BuildingNotEquippedWithSystem");
            }
            else
            {
                string value = string.Empty;
                foreach (var i in val)
                {
                    // The first localized key starts the text, and each later key is appended
                    // after a newline. If the text so far is blank or whitespace, the next key
                    // replaces it instead.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        value = LocalizerBus.getL(i.Key);
                    }
                    else
                    {
                        value += Environment.NewLine + LocalizerBus.getL(i.Key);
                    }
                }
                return value;
            }
        }

        public string getDauptString()
        {
            return getDString(Daupt);
        }

        /// <summary>
        /// Returns 0.0 when no item is selected, the stored double when the legacy empty-string
        /// entry holds one, and 0.9 for any other non-empty selection. For example, a map with a
        /// single ordinary key gives 0.9.
        /// </summary>
        public double getDaupt()
        {
            double _value = 0.0;
            if (Daupt != null && Daupt.Count > 0)
            {
                // вырожденный случай
                if (Daupt.ContainsKey(string.Empty))
                {
                    object txt = Daupt[string.Empty];
                    if (txt is double)
                    {
                        double koef = (double)txt;
                        _value = koef;
                    }
                    else
                    {
                        _value = 0.9;
                    }
                }
                else
                {
                    _value = 0.9;
                }
            }
            return _value;
        }

        public string getDsoueString()
        {
            return getDString(Dsoue);
        }

        /// <summary>
        /// Works like getDaupt, but the fallback for a non-empty selection without a numeric legacy
        /// entry is 0.8. An empty or null map gives 0.0.
        /// </summary>
        public double getDsoue()
        {
            double _value = 0.0;
            if (Dsoue != null && Dsoue.Count > 0)
            {
                // вырожденный случай
                if (Dsoue.ContainsKey(string.Empty))
                {
                    object txt = Dsoue[string.Empty];
                    if (txt is double)
                    {
                        double koef = (double)txt;
                        _value = koef;
                    }
                    else
                    {
                        _value = 0.8;
                    }
                }
                else
                {
                    _value = 0.8;
                }
            }
            return _value;
        }

        public string getDspdzString()
        {
            return getDString(Dspdz);
        }

        /// <summary>
        /// Works like getDsoue: 0.0 when empty or null, the legacy double when present, otherwise
        /// 0.8.
        /// </summary>
        public double getDspdz()
        {
            double _value = 0.0;
            if (Dspdz != null && Dspdz.Count > 0)
            {
                // вырожденный случай
                if (Dspdz.ContainsKey(string.Empty))
                {
                    object txt = Dspdz[string.Empty];
                    if (txt is double)
                    {
                        double koef = (double)txt;
                        _value = koef;
                    }
                    else
                    {
                        _value = 0.8;
                    }
                }
                else
                {
                    _value = 0.8;
                }
            }
            return _value;
        }

        public string getDaupsString()
        {
            return getDString(Daups);
        }

        /// <summary>
        /// Works like getDsoue: 0.0 when empty or null, the legacy double when present, otherwise
        /// 0.8.
        /// </summary>
        public double getDaups()
        {
            double _value = 0.0;
            if (Daups != null && Daups.Count > 0)
            {
                // вырожденный случай
                if (Daups.ContainsKey(string.Empty))
                {
                    object txt = Daups[string.Empty];
                    if (txt is double)
                    {
                        double koef = (double)txt;
                        _value = koef;
                    }
                    else
                    {
                        _value = 0.8;
                    }
                }
                else
                {
                    _value = 0.8;
                }
            }
            return _value;
        }

        /// <summary>
        /// Does nothing while change notifications are off. Otherwise it updates which inputs are
        /// visible for the new DCalc value and asks every view to refresh.
        /// </summary>
        private void onDCalcChanged(object arg)
        {
            if (!IsChangeNotificationEnabled)
                return;

            setPropertiesVisibleUpdate();

            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);

            IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// When _DCalc is true, the system inputs are visible and D is read-only because it is
        /// derived. When _DCalc is false, the inputs are hidden and D can be edited.
        /// </summary>
        public void setPropertiesVisibleUpdate()
        {
            setPropertyVisible("Daupt", _DCalc);
            setPropertyVisible("Dsoue", _DCalc);
            setPropertyVisible("Dspdz", _DCalc);
            setPropertyVisible("Daups", _DCalc);
            setPropertyVisible("Kdr_industry", _DCalc);
            setPropertyVisible("SOUEType", _DCalc);
            setPropertyVisible("SystemDependencies", _DCalc);
            setPropertyReadOnly("D", _DCalc);
        }

        /// <summary>
        /// Calls go through the IRoom interface. temp is the combined probability of the systems
        /// under the chosen dependency scheme, and Kdr_industry is then combined with temp as an
        /// independent alternative.
        /// </summary>
        public double D_BaseCacl()
        {
            IRoom calculation = this;
            double DijSoue = calculation.getDsoue();
            double Diptz = calculation.getDaupt();
            double temp = double.NaN;
            // Worked example for the default second option, with Daupt 0.9 and Daups, Dspdz and
            // Dsoue each 0.8. The inner term is 1-(0.2·0.2) = 0.96, and 0.8·0.96 = 0.768. That
            // gives temp = 1-(0.1·0.232) = 0.9768.
            switch (calculation.SystemDependencies)
            {
                case "АУПТ и СПДЗ самостоятельно, СОУЭ от АУПС":
                    temp = 1 - (1 - Diptz) * (1 - calculation.getDspdz()) * (1 - calculation.getDaups() * DijSoue);
                    break;
                case "АУПТ самостоятельно, СПДЗ и СОУЭ от АУПС":
                    temp = 1 - (1 - Diptz) * (1 - calculation.getDaups() * (1 - (1 - calculation.getDspdz()) * (1 - DijSoue)));
                    break;
                case "СПДЗ самостоятельно, АУПТ и СОУЭ от АУПС":
                    temp = 1 - (1 - calculation.getDspdz()) * (1 - calculation.getDaups() * (1 - (1 - Diptz) * (1 - DijSoue)));
                    break;
                case "СОУЭ, АУПТ и СПДЗ от АУПС":
                    temp = calculation.getDaups() * (1 - (1 - Diptz) * (1 - calculation.getDspdz()) * (1 - DijSoue));
                    break;
                // An unmatched SystemDependencies string leaves temp at NaN, which makes D NaN.
                default:
                    break;
            }
            // KdrIndustry starts as NaN, so D stays NaN until it is set. With KdrIndustry 0.8 and
            // temp 0.9768, D = 1-(0.2·0.0232) = 0.99536.
            double D = 1 - (1 - calculation.KdrIndustry) * (1 - temp);
            return D;
        }

        #endregion

        #region svojstva

        /// <summary>
        /// These setters go through setPropertyValue with the property name, while afterLoad copies
        /// the dictionaries into the editors' SelectedItems separately.
        /// </summary>
        public Dictionary<string, object> Daupt
        {
            get { return _Daupt; }
            set { setPropertyValue(ref _Daupt, value, "Daupt"); }
        }

        public Dictionary<string, object> Dsoue
        {
            get { return _Dsoue; }
            set { setPropertyValue(ref _Dsoue, value, "Dsoue"); }
        }

        public Dictionary<string, object> Dspdz
        {
            get { return _Dspdz; }
            set { setPropertyValue(ref _Dspdz, value, "Dspdz"); }
        }

        public Dictionary<string, object> Daups
        {
            get { return _Daups; }
            set { setPropertyValue(ref _Daups, value, "Daups"); }
        }

        public string SOUEType
        {
            get { return _SOUEType; }
            set { setPropertyValue(ref _SOUEType, value, "SOUEType"); }
        }

        public string SystemDependencies
        {
            get { return _SystemDependencies; }
            set { setPropertyValue(ref _SystemDependencies, value, "SystemDependencies"); }
        }

        /// <summary>
        /// Unlike the other properties, this setter writes the field directly without
        /// setPropertyValue.
        /// </summary>
        public double P
        {
            get { return _p; }
            set { _p = value; }
        }

        public double D
        {
            get { return _D; }
            set { setPropertyValue(ref _D, value, "D"); }
        }

        public bool DCalc
        {
            get { return _DCalc; }
            set { setPropertyValue(ref _DCalc, value, "DCalc"); }
        }
        /// <summary>
        /// Starts at -1. The Order property is hidden in the editor.
        /// </summary>
        protected int _order = -1;
        public int Order
        {
            get { return _order; }
            // setPropertyValue receives the new value before the field is assigned.
            set
            {
                setPropertyValue("Order", value);
                _order = value;
            }
        }

        /// <summary>
        /// NaN means no legacy value was stored. afterLoad only converts the value when it is not
        /// NaN.
        /// </summary>
        protected double _Kap_industry = Double.NaN;
        public double KapIndustry
        {
            get { return _Kap_industry; }
            set { setPropertyValue("Kap_industry", value); }
        }

        protected double _Kpdz_industry = Double.NaN;
        public double KpdzIndustry
        {
            get { return _Kpdz_industry; }
            set { setPropertyValue("Kpdz_industry", value); }
        }

        protected double _Ksoue_industry = Double.NaN;
        public double KsoueIndustry
        {
            get { return _Ksoue_industry; }
            set { setPropertyValue("Ksoue_industry", value); }
        }

        protected double _Kplan_industry = Double.NaN;
        public double KplanIndustry
        {
            get { return _Kplan_industry; }
            set { setPropertyValue("Kplan_industry", value); }
        }

        double _p;
        protected double _square;
        /// <summary>
        /// Starts at NaN, which propagates into D_BaseCacl's result until a value is entered.
        /// </summary>
        protected double _Kdr_industry = Double.NaN;
        public double KdrIndustry
        {
            get { return _Kdr_industry; }
            set { setPropertyValue("Kdr_industry", value); }
        }

        protected bool _isExitsExists = false;
        public bool IsExitsExists
        {
            get { return _isExitsExists; }
            // Like Order, this calls setPropertyValue first and then assigns the field.
            set
            {
                setPropertyValue("IsExitsExists", value);
                _isExitsExists = value;
            }
        }
        #endregion
    }
}
