/*
 * Keeps building-wide probability settings for rooms and passes them down to child rooms.
 * initialize registers hidden legacy doubles, four multi-select dictionary properties, a plain Kdr
 * value, an exits flag and a button. The numeric values of the four dictionaries are read through
 * getDaupt, getDsoue, getDaups and getDspdz. afterLoad turns each non-NaN legacy value into a
 * one-entry dictionary, then refreshes every combo's SelectedItems from the stored dictionaries. A
 * user edit of one dictionary runs onDChanged, which copies only that property to the rooms from
 * getChildsCast. The button copies every value to all rooms collected by getAllChildsCast.
 */
using System;
using System.Collections.Generic;
using telrara.Objects;
using telrara.Buses;
using rsk.Info;

namespace rsk.Objects
{
    public class rskRoomManager : CObject, IRoomManager, IOrderedObject
    {
        /// <summary>
        /// Selections behind the four combo properties. A null or empty dictionary means nothing is
        /// selected. An entry keyed by the empty string holds an explicit numeric value, as
        /// afterLoad writes for legacy numbers and the getters read back.
        /// </summary>
        private Dictionary<string, object> _Daupt;
        private Dictionary<string, object> _Dsoue;
        private Dictionary<string, object> _Dspdz;
        private Dictionary<string, object> _Daups;

        /// <summary>
        /// Numeric coefficients bound by field name to the CDoubleProperty objects in initialize.
        /// Here the first four are read only in afterLoad and ClickAction, and ClickAction copies
        /// all five to each room.
        /// </summary>
        protected double _Kap_industry;
        protected double _Kpdz_industry;
        protected double _Ksoue_industry;
        protected double _Kplan_industry;
        protected double _Kdr_industry;
        protected bool _isExitsExists;
        /// <summary>
        /// Fixed sort position 0; the empty setter discards any assignment, so the value never
        /// changes.
        /// </summary>
        public int Order
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);

            // Hidden legacy coefficients stay registered so loaded values still reach the
            // _K*_industry fields; they are also listed in _deprecated_properties below, and
            // afterLoad converts them into the dictionary properties.
            CDoubleProperty Kap = new CDoubleProperty("Kap_industry", this, "_Kap_industry");
            Kap.Category = "03_Devices";
            Kap.DisplayName = "Dap";
            Kap.IsReadOnly = false;
            Kap.Format = "{0:0.###}";
            Kap.ToolTip = LocalizerBus.getL("DijToolTip");
            Kap.IsVisible = false;
            addProperty(Kap);

            CDoubleProperty Kpdz = new CDoubleProperty("Kpdz_industry", this, "_Kpdz_industry");
            Kpdz.Category = "03_Devices";
            Kpdz.DisplayName = "Dpdz";
            Kpdz.IsReadOnly = false;
            Kpdz.Format = "{0:0.###}";
            Kpdz.ToolTip = LocalizerBus.getL("DijToolTip");
            Kpdz.IsVisible = false;
            addProperty(Kpdz);

            CDoubleProperty Ksoue = new CDoubleProperty("Ksoue_industry", this, "_Ksoue_industry");
            Ksoue.Category = "03_Devices";
            Ksoue.DisplayName = "Dsoue";
            Ksoue.IsReadOnly = false;
            Ksoue.Format = "{0:0.###}";
            Ksoue.ToolTip = LocalizerBus.getL("DijToolTip");
            Ksoue.IsVisible = false;
            addProperty(Ksoue);

            CDoubleProperty Kplan = new CDoubleProperty("Kplan_industry", this, "_Kplan_industry");
            Kplan.Category = "03_Devices";
            Kplan.DisplayName = "Dplan";
            Kplan.IsReadOnly = false;
            Kplan.Format = "{0:0.###}";
            Kplan.ToolTip = LocalizerBus.getL("DijToolTip");
            Kplan.IsVisible = false;
            addProperty(Kplan);

            _deprecated_properties.Add("Kap_industry");
            _deprecated_properties.Add("Kpdz_industry");
            _deprecated_properties.Add("Ksoue_industry");
            _deprecated_properties.Add("Kplan_industry");

            // Each combo stores its selection in the matching dictionary field and shows the
            // number its getter returns via getCalcValue. On a user change it calls onDChanged,
            // which acts only when its argument is an IProperty.
            CComboBoxMultiProperty Daupt = new CComboBoxMultiProperty("Daupt", this, "_Daupt");
            Daupt.Category = "03_Devices";
            Daupt.DisplayName = "Daupt_industry";
            Daupt.EditorType = $", {nameof(rsk)}.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            Daupt.getCalcValue = getDaupt;
            Daupt.WidthEditField = 50;
            Daupt.ToolTip = "Вероятность эффективного срабатывания системы автоматических установок пожаротушения";
            Daupt.setOnChangedByUser(onDChanged);
            addProperty(Daupt);

            CComboBoxMultiProperty Dsoue = new CComboBoxMultiProperty("Dsoue", this, "_Dsoue");
            Dsoue.Category = "03_Devices";
            Dsoue.DisplayName = "Dsoue_industry";
            Dsoue.EditorType = $", {nameof(rsk)}.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            Dsoue.getCalcValue = getDsoue;
            Dsoue.WidthEditField = 50;
            Dsoue.ToolTip = "Вероятность эффективного срабатывания системы оповещения людей о пожаре и управления эвакуацией";
            Dsoue.setOnChangedByUser(onDChanged);
            addProperty(Dsoue);

            CComboBoxMultiProperty Daups = new CComboBoxMultiProperty("Daups", this, "_Daups");
            Daups.Category = "03_Devices";
            Daups.DisplayName = "Daups_industry";
            Daups.EditorType = $", {nameof(rsk)}.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            Daups.getCalcValue = getDaups;
            Daups.WidthEditField = 50;
            Daups.ToolTip = "Вероятность эффективного срабатывания автоматических установок пожарной сигнализации";
            Daups.setOnChangedByUser(onDChanged);
            addProperty(Daups);

            CComboBoxMultiProperty Dspdz = new CComboBoxMultiProperty("Dspdz", this, "_Dspdz");
            Dspdz.Category = "03_Devices";
            Dspdz.DisplayName = "Dspdz_industry";
            Dspdz.EditorType = $", {nameof(rsk)}.Views.Controls.PropertyEditor.KoefficientPropertyEditor";
            Dspdz.getCalcValue = getDspdz;
            Dspdz.WidthEditField = 50;
            Dspdz.ToolTip = "Вероятность эффективного срабатывания системы противодымной защиты";
            Dspdz.setOnChangedByUser(onDChanged);
            addProperty(Dspdz);

            // Kdr stays a single editable number with no change handler, so rooms receive it only
            // through the SetDefaultValues button.
            CDoubleProperty Kdr = new CDoubleProperty("Kdr_industry", this, "_Kdr_industry");
            Kdr.Category = "04_Devices";
            Kdr.DisplayName = "Ddr";
            Kdr.IsReadOnly = false;
            Kdr.Format = "{0:0.###}";
            Kdr.ToolTip = "Вероятность эффективной работы других технических средств по обеспечению безопасности людей";
            addProperty(Kdr);

            // The exits flag likewise reaches rooms only through ClickAction.
            CBoolProperty isExitsExists = new CBoolProperty("IsExitsExists", this, "_isExitsExists");
            isExitsExists.Category = "05_Exits";
            isExitsExists.DisplayName = "IsExitsExists";
            isExitsExists.WidthEditField = 20;
            addProperty(isExitsExists);

            // The button runs ClickAction; isPropertySerializable below keeps it out of saved
            // data.
            CButtonActionProperty sda = new CButtonActionProperty();
            sda.DisplayName = "SetDefaultValues";
            sda.Category = "99_Button";
            sda.ClickAction = ClickAction;
            addProperty(sda);
        }

        /// <summary>
        /// Adds every pair of source to destination; Dictionary.Add throws on a key already
        /// present, so every caller in this class passes a new dictionary or one it has just
        /// cleared.
        /// </summary>
        void DictionaryCopy(Dictionary<string, object> source, Dictionary<string, object> destination)
        {
            foreach (var t in source)
            {
                destination.Add(t.Key, t.Value);//здесь источник - словарь системос, поэтому значение в новом словаре - значение, а не того словаря,
                //который используется в этом объекте комнат
            }
        }

        public override void afterLoad()
        {
            base.afterLoad();
            // A legacy value that is not NaN replaces the whole dictionary through the property
            // setter: _Kap_industry = 0.95 gives Daupt = { "" : 0.95 }, which getDaupt then
            // returns as 0.95.
            if (!Double.IsNaN(_Kap_industry))
            {
                Daupt = new Dictionary<string, object> { { string.Empty, _Kap_industry } };
            }
            if (!Double.IsNaN(_Ksoue_industry))
            {
                Dsoue = new Dictionary<string, object> { { string.Empty, _Ksoue_industry } };
            }
            if (!Double.IsNaN(_Kpdz_industry))
            {
                Dspdz = new Dictionary<string, object> { { string.Empty, _Kpdz_industry } };
            }
            if (!Double.IsNaN(_Kplan_industry))
            {
                Daups = new Dictionary<string, object> { { string.Empty, _Kplan_industry } };
            }
            // The conversions above must run first so this map picks up the converted
            // dictionaries; keys are property names, values the stored selections.
            Dictionary<string, Dictionary<string, object>> dics = new Dictionary<string, Dictionary<string, object>>();
            dics.Add(nameof(Daupt), _Daupt);
            dics.Add(nameof(Dsoue), _Dsoue);
            dics.Add(nameof(Daups), _Daups);
            dics.Add(nameof(Dspdz), _Dspdz);
            foreach (var kv in dics)
            {
                // A property that is missing or of another type is skipped; a null stored
                // selection leaves the combo empty after the Clear.
                var prop = getProperty(kv.Key) as CComboBoxMultiProperty;
                if (prop == null) continue;
                prop.SelectedItems.Clear();

                if (kv.Value != null)
                {
                    DictionaryCopy(kv.Value, prop.SelectedItems);//здесь источник - словарь комнат, который может содержать значения, однаковые по имени
                    //с теми, которые есть в списке который создается при инициализации, чтобы не было ошибки при присваивании, необходимо сначала там
                    //очистить список, а затем копировать все.
                }
            }
        }
        public override bool isPropertySerializable(IProperty property)
        {
            if (property is CButtonActionProperty)
                return false;
            return base.isPropertySerializable(property);
        }

        /// <summary>
        /// Pushes every manager setting to each room from getAllChildsCast. The five numbers and
        /// the exits flag go through the rooms' normal setters; the four selections are then
        /// written with the room's notifications off and turned back on afterwards.
        /// </summary>
        void ClickAction()
        {
            List<IRoom> rooms = new List<IRoom>();
            getAllChildsCast<IRoom>(rooms);

            List<IProperty> plist = new List<IProperty>() { getProperty("Daupt"), getProperty("Dsoue"), getProperty("Daups"), getProperty("Dspdz") };
            for (int i = 0; i < rooms.Count; i++)
            {
                IRoom r = rooms[i];
                r.KapIndustry = KapIndustry;
                r.KpdzIndustry = KpdzIndustry;
                r.KdrIndustry = KdrIndustry;
                r.KplanIndustry = KplanIndustry;
                r.KsoueIndustry = KsoueIndustry;
                r.IsExitsExists = IsExitsExists;
                r.IsChangeNotificationEnabled = false;
                foreach (IProperty p in plist)
                {
                    // Each room gets its own new dictionary, so later edits to one room's
                    // selection don't alter the manager's or another room's dictionary object; a
                    // null selection is passed on as null.
                    Dictionary<string, object> v = p.getValueAsObject() as Dictionary<string, object>;
                    Dictionary<string, object> newv = null;
                    if (v != null)
                    {
                        newv = new Dictionary<string, object>();
                        DictionaryCopy(v, newv);
                    }
                    r.setPropertyValue(p.Name, newv);
                }
                r.IsChangeNotificationEnabled = true;
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Rooms");
        }

        /// <summary>
        /// Parent is the ICalculation reachable from obj, or null when obj is null.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<ICalculation>();
        }

        /// <summary>
        /// Propagates a single edited selection to the rooms from getChildsCast. The early return
        /// on disabled notifications also blocks re-entry, because the method switches the
        /// manager's own notifications off while it writes; each room's notifications are off only
        /// around its own write.
        /// </summary>
        void onDChanged(object arg)
        {
            if (!IsChangeNotificationEnabled) return;
            IProperty p = arg as IProperty;
            if (p == null) return;
            IsChangeNotificationEnabled = false;
            foreach (IRoom r in getChildsCast<IRoom>())
            {
                IObject ro = r;
                ro.IsChangeNotificationEnabled = false;

                // The value is read and copied inside the loop, so each room receives a separate
                // dictionary, as in ClickAction.
                Dictionary<string, object> v = p.getValueAsObject() as Dictionary<string, object>;
                Dictionary<string, object> newv = null;
                if (v != null)
                {
                    newv = new Dictionary<string, object>();
                    DictionaryCopy(v, newv);
                }
                ro.setPropertyValue(p.Name, newv);
                ro.IsChangeNotificationEnabled = true;
            }

            IsChangeNotificationEnabled = true;
        }

        /// <summary>
        /// Builds display text: null or empty gives the localized "BuildingNotEquippedWithSystem"
        /// text, otherwise the localized key of each entry, one per line. Keys A and B give
        /// getL("A"), a newline, then getL("B"); while the text so far is blank, the next key
        /// starts it without a newline.
        /// </summary>
        string getDString(Dictionary<string, object> val)
        {
            if (val == null || val.Count == 0)
            {
                return LocalizerBus.getL("BuildingNotEquippedWithSystem");
            }
            string res = string.Empty;
            foreach (var t in val)
            {
                if (string.IsNullOrWhiteSpace(res))
                {
                    res = LocalizerBus.getL(t.Key);
                }
                else
                {
                    res += Environment.NewLine + LocalizerBus.getL(t.Key);
                }
            }
            return res;
        }

        public string getDauptString()
        {
            return getDString(Daupt);
        }

        /// <summary>
        /// Turns the Daupt selection into a number: 0 for null or empty; the empty-key value when
        /// it is a double, so { "" : 0.95 } gives 0.95; otherwise 0.9, for any named selection or a
        /// non-double empty-key value.
        /// </summary>
        public double getDaupt()
        {
            double res = 0;
            if (Daupt != null && Daupt.Count > 0)
            {
                if (Daupt.ContainsKey(string.Empty))
                {
                    object v = Daupt[string.Empty];
                    if (v is double)
                    {
                        double de = (double)v;
                        res = de;
                    }
                    else
                    {
                        res = 0.9;
                    }
                }
                else
                {
                    res = 0.9;
                }
            }
            return res;
        }

        public string getDsoueString()
        {
            return getDString(Dsoue);
        }
        /// <summary>
        /// Same rule as getDaupt but with 0.8 as the fallback; getDspdz and getDaups below follow
        /// it too.
        /// </summary>
        public double getDsoue()
        {
            double res = 0;
            if (Dsoue != null && Dsoue.Count > 0)
            {
                if (Dsoue.ContainsKey(string.Empty))
                {
                    object v = Dsoue[string.Empty];
                    if (v is double)
                    {
                        double de = (double)v;
                        res = de;
                    }
                    else
                    {
                        res = 0.8;
                    }
                }
                else
                {
                    res = 0.8;
                }
            }
            return res;
        }

        public string getDspdzString()
        {
            return getDString(Dspdz);
        }
        //Dspdz
        public double getDspdz()
        {
            // The 0 for no selection makes each (1 - Dspdz) factor in the scenario-room device
            // formulas equal 1, so this system drops out there.
            double res = 0;
            if (Dspdz != null && Dspdz.Count > 0)
            {
                if (Dspdz.ContainsKey(string.Empty))
                {
                    object v = Dspdz[string.Empty];
                    if (v is double)
                    {
                        double de = (double)v;
                        res = de;
                    }
                    else
                    {
                        res = 0.8;
                    }
                }
                else
                {
                    res = 0.8;
                }
            }
            return res;
        }

        public string getDaupsString()
        {
            return getDString(Daups);
        }
        //Daups
        public double getDaups()
        {
            // In those formulas Daups multiplies the systems fed from it, so its 0 for no
            // selection zeroes every term it multiplies.
            double res = 0;
            if (Daups != null && Daups.Count > 0)
            {
                if (Daups.ContainsKey(string.Empty))
                {
                    object v = Daups[string.Empty];
                    if (v is double)
                    {
                        double de = (double)v;
                        res = de;
                    }
                    else
                    {
                        res = 0.8;
                    }
                }
                else
                {
                    res = 0.8;
                }
            }
            return res;
        }

        /// <summary>
        /// The setters pass the field by ref to setPropertyValue, so afterLoad's assignments update
        /// _Daupt and the others through the base class's property handling.
        /// </summary>
        public Dictionary<string, object> Daupt
        {
            get { return _Daupt; }
            set
            {
                setPropertyValue(ref _Daupt, value, "Daupt");
            }
        }

        public Dictionary<string, object> Dsoue
        {
            get { return _Dsoue; }
            set
            {
                setPropertyValue(ref _Dsoue, value, "Dsoue");
            }
        }

        public Dictionary<string, object> Dspdz
        {
            get { return _Dspdz; }
            set
            {
                setPropertyValue(ref _Dspdz, value, "Dspdz");
            }
        }

        public Dictionary<string, object> Daups
        {
            get { return _Daups; }
            set
            {
                setPropertyValue(ref _Daups, value, "Daups");
            }
        }

        /// <summary>
        /// These double setters don't assign the field themselves; they rely on setPropertyValue
        /// and on the property bound to the field in initialize.
        /// </summary>
        public double KapIndustry
        {
            get { return _Kap_industry; }
            set { setPropertyValue("Kap_industry", value); }
        }

        public double KpdzIndustry
        {
            get { return _Kpdz_industry; }
            set { setPropertyValue("Kpdz_industry", value); }
        }

        public double KsoueIndustry
        {
            get { return _Ksoue_industry; }
            set { setPropertyValue("Ksoue_industry", value); }
        }

        public double KplanIndustry
        {
            get { return _Kplan_industry; }
            set { setPropertyValue("Kplan_industry", value); }
        }

        public double KdrIndustry
        {
            get { return _Kdr_industry; }
            set { setPropertyValue("Kdr_industry", value); }
        }

        /// <summary>
        /// Unlike the double setters, this one also assigns the field directly after
        /// setPropertyValue.
        /// </summary>
        public bool IsExitsExists
        {
            get { return _isExitsExists; }
            set
            {
                setPropertyValue("IsExitsExists", value);
                _isExitsExists = value;
            }
        }
    }
}
