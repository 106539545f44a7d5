/*
 * Stores the fire-load inputs of a scenario and computes tmax, the time for fire to cover the
 * whole combustible surface. It also builds a curve of burning rate over time from those inputs.
 * initialize registers one editable property per input, and each input edit goes through
 * Update_tmax, which recomputes tmax with Calc_tmax and broadcasts view-refresh and fire-dynamics
 * messages. The fire type chooses between a circular-spread formula and a linear-strip formula,
 * and it also decides whether the strip width b is shown. Calculate fills the spread rate, burnout
 * rate and heat of combustion from FDS objects of the parent scenario. cloneSelf and afterLoad
 * switch IsChangeNotificationEnabled off around bulk updates so no messages go out mid-update.
 */
using telrara.Info;
using telrara;
using telrara.Buses;
using telrara.Objects;
using Chart;
using System;
using System.Collections.Generic;
using System.Linq;

namespace rsk.Objects
{
    public class rskFireLoading : CObject, IFireLoading
    {
        /// <summary>
        /// The property objects built in initialize name these fields by string ("_F", "_k" and so
        /// on), so renaming a field means changing the matching string too.
        /// </summary>
        bool _FireLoadingEnabled;
        string _FireType;
        Double _k;
        Double _F;
        Double _v;
        Double _b;
        Double _psi;
        Double _Qn;
        Double _tmax;



        /// <summary>
        /// Multiplier applied to F in both tmax formulas; it is read through Calc_k, and a new
        /// object starts with 2.
        /// </summary>
        public double k
        {
            get { return this._k; }
            set { setPropertyValue<double>(ref _k, value, "k"); }
        }
        public double F
        {
            get { return this._F; }
            set { setPropertyValue<double>(ref _F, value, "F"); }
        }

        public double v
        {
            get { return this._v; }
            set { setPropertyValue<double>(ref _v, value, "v"); }
        }

        public double b
        {
            get { return this._b; }
            set { setPropertyValue<double>(ref _b, value, "b"); }
        }

        public double psi
        {
            get { return this._psi; }
            set { setPropertyValue<double>(ref _psi, value, "psi"); }
        }

        public double Qn
        {
            get { return this._Qn; }
            set { setPropertyValue<double>(ref _Qn, value, "Qn"); }
        }

        /// <summary>
        /// Derived value: Update_tmax overwrites it on every input change, so a value assigned here
        /// from outside lasts only until the next recomputation.
        /// </summary>
        public double tmax
        {
            get { return this._tmax; }
            set { setPropertyValue<double>(ref _tmax, value, "tmax"); }
        }

        /// <summary>
        /// Properties must all be added before the final Update_tmax and UpdateFireLoadingEnabled
        /// calls, because those calls look properties up by name.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            // The user cannot delete this object from the scenario.
            setCanBeDeleted(false);
            // Name is hidden, so the object appears under its default localized name.
            var p = getProperty("Name");
            p.IsVisible = false;

            var p01 = new CBoolProperty("FireLoadingEnabled", this, "_FireLoadingEnabled")
            {
                DisplayName = "Включить расчёт пожарной нагрузки",
                Category = "02_EquipmentSettings",
                ToolTip = "Включить расчёт пожарной нагрузки",
                OnChange = (a) => UpdateFireLoadingEnabled()
            };
            addProperty(p01);

            // The stored FireType is the localized item text itself, so IsLinear, Calc_tmax,
            // getSeriesData and the b visibility checks all compare against the same LocalizerBus
            // lookup.
            CStringListProperty p0 = new CStringListProperty("FireType", this, "_FireType")
            {
                DisplayName = "FireType",
                Category = "02_EquipmentSettings",
                WidthEditField = 260,
                Items = new List<string>() { LocalizerBus.getL("CircularFireType"), LocalizerBus.getL("LinearFireType") }
            };
            // Runs only on user edits; it updates the visibility of b and recomputes tmax, because
            // the formula depends on the type.
            p0.setOnChangedByUser(onFireTypeChanged);
            // A new object defaults to the circular type, which also keeps b hidden.
            this._FireType = LocalizerBus.getL("CircularFireType");
            addProperty(p0);

            var p1 = new CDoubleProperty("F", this, "_F")
            {
                DisplayName = "F",
                Category = "02_EquipmentSettings",
                Format = "{0:0.#}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitMeterSquare"),
                ToolTip = "Площадь помещения пожара",
                OnChange = (a) => Update_tmax()
            };
            addProperty(p1);

            // The strip width is used only by the linear formulas, so it starts hidden and is
            // shown when the type is linear.
            var p2 = new CDoubleProperty("b", this, "_b")
            {
                DisplayName = "b",
                Category = "02_EquipmentSettings",
                Format = "{0:0.#}",
                ToolTip = "Ширина полосы горючей нагрузки",
                IsVisible = false,
                OnChange = (a) => Update_tmax()
            };
            addProperty(p2);

            var p3 = new CDoubleProperty("k", this, "_k")
            {
                DisplayName = "k",
                Category = "05_EquipmentSettings",
                Format = "{0:0.#}",
                ToolTip = "Коэффициент, учитывающий отличие фактической площади горючей нагрузки в помещении и площади помещения",
                OnChange = (a) => Update_tmax()
            };
            addProperty(p3);
            // Default k of 2 is set after the property is added, so it is the value shown on a new
            // object.
            _k = 2;

            var p4 = new CDoubleProperty("v", this, "_v")
            {
                DisplayName = "v",
                Category = "05_EquipmentSettings",
                Format = "{0:0.###}",
                MeasureUnit = "м/с",
                ToolTip = "Линейная скорость распространения пламени",
                OnChange = (a) => Update_tmax()
            };
            addProperty(p4);

            var p5 = new CDoubleProperty("psi", this, "_psi")
            {
                DisplayName = "ψуд",
                Category = "05_EquipmentSettings",
                Format = "{0:0.####}",
                MeasureUnit = "кг/с/м2",
                ToolTip = "Удельная скорость выгорания",
                OnChange = (a) => Update_tmax()
            };
            addProperty(p5);

            var p6 = new CDoubleProperty("Qn", this, "_Qn")
            {
                DisplayName = "Qн",
                Category = "05_EquipmentSettings",
                Format = "{0:0.#}",
                MeasureUnit = "кДж/кг",
                ToolTip = "Низшая теплота сгорания",
                OnChange = (a) => Update_tmax()
            };
            addProperty(p6);

            // Read-only with no OnChange handler, so the write in Update_tmax does not start
            // another recomputation.
            var p61 = new CConvertibleUnitOfMeasurementProperty("tmax", this, "_tmax")
            {
                DisplayName = "tmax",
                Category = "05_EquipmentSettings",
                Format = "{0:0.##}",
                MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds"),
                ToolTip = "Время охвата пожаром всей поверхности горючей нагрузки в помещении",
                IsReadOnly = true
            };
            addProperty(p61);

            // The button runs Calculate, which overwrites v, psi and Qn with values taken from the
            // FDS objects.
            var p7 = new CButtonActionProperty()
            {
                Name = "CalculateButton",
                DisplayName = "Заполнить из FDS",
                Category = "02_EquipmentSettings",
                ToolTip = "Заполнить поля из объектов FDS (если FDS файл изменён, тогда сначала выполните импорт)",
                ClickAction = Calculate,
                UpMargin = 3
            };
            addProperty(p7);

            // Hidden holder for error text; Calculate shows it in a message box when it is not
            // empty.
            var p8 = new CStringProperty("MessageErrors", this, "_MessageErrors")
            {
                DisplayName = "MessageErrors",
                Category = "Info",
                IsReadOnly = true,
                IsVisible = false
            };
            addProperty(p8);

            // On a new object v is still 0, so the guard in Calc_tmax fails and tmax starts as
            // NaN.
            Update_tmax();
            UpdateFireLoadingEnabled();
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("FireLoading");
        }

        public override Object cloneSelf()
        {
            // Notifications are turned off so that the setter calls below do not broadcast a
            // message for each copied field.
            var clone = base.cloneSelf() as IFireLoading;
            clone.IsChangeNotificationEnabled = false;

            clone.FireLoadingEnabled = this._FireLoadingEnabled;
            clone.FireType = this._FireType;
            clone.F = this._F;
            clone.v = this._v;
            clone.b = this._b;
            clone.psi = this._psi;
            clone.Qn = this._Qn;
            clone.k = this._k;
            // tmax is copied as well, so the clone matches the source without waiting for a
            // recomputation.
            clone.tmax = this._tmax;

            clone.IsChangeNotificationEnabled = true;
            return clone;
        }

        /// <summary>
        /// The parent of this object is the scenario found from obj.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IScenario>();
        }

        public bool FireLoadingEnabled { 
            get { return this._FireLoadingEnabled;}
            set { setPropertyValue<bool>(ref _FireLoadingEnabled, value, "FireLoadingEnabled"); }
        }

        /// <summary>
        /// Shows or hides every input, including the button, according to the enabled flag. It then
        /// narrows b to linear fires only and announces the change.
        /// </summary>
        void UpdateFireLoadingEnabled()
        {
            var names = new string[] { "FireType", "F", "b", "k", "v", "psi", "Qn", "tmax", "CalculateButton" };
            bool visible = this._FireLoadingEnabled;
            foreach (string name in names)
            {
                getProperty(name).IsVisible = visible;
            }
            // When the feature is enabled, b stays visible only for the linear type; for example,
            // a circular fire hides b even with the feature on.
            if(visible)
                getProperty("b").IsVisible = IsLinear;

            // The message is posted on the main thread only when notifications are on, so
            // afterLoad and cloneSelf stay silent.
            if (IsChangeNotificationEnabled)
                MessageBus.sendMessageInMainThread(MessageType.FIRE_LOADING__CHANGED, this);
        }

        public bool IsLinear 
        {
            get
            {
                // This compares against the localized text that initialize put into the FireType
                // list.
                return FireType == LocalizerBus.getL("LinearFireType");
            }
        }

        public string FireType
        {
            get { return this._FireType; }
            set { setPropertyValue<string>(ref _FireType, value, "FireType"); }
        }

        public override void afterLoad()
        {
            base.afterLoad();

            // Notifications stay off while visibility and tmax are refreshed from the loaded
            // fields, and are turned back on afterwards.
            IsChangeNotificationEnabled = false;
            UpdateFireLoadingEnabled();
            getProperty("b").IsVisible = this._FireType == LocalizerBus.getL("LinearFireType");
            // tmax is recomputed from the loaded inputs, so the value shown always follows the
            // current formula.
            Update_tmax();
            IsChangeNotificationEnabled = true;
        }

        void onFireTypeChanged(Object arg)
        {
            getProperty("b").IsVisible = this._FireType == LocalizerBus.getL("LinearFireType");
            if (IsChangeNotificationEnabled)
                MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
            Update_tmax();
        }

        /// <summary>
        /// Pulls input values from the FDS managers under the parent scenario. Each value is the
        /// first non-NaN one found, and anything not found stays NaN.
        /// </summary>
        void Calculate()
        {
            // Values are reset first, so a value missing from the FDS data shows as NaN rather
            // than keeping the previous value.
            _tmax = Double.NaN;
            _v = Double.NaN;
            _psi = Double.NaN;
            _Qn = Double.NaN;

            var scenario = this.getObjectCast<IScenario>();

            // Any of these managers may be absent; its list then stays empty and the matching
            // value remains NaN.
            IObject SURFManager = scenario.getChild<IFDSBoundingSurfacesManager>();
            IObject geomManager = scenario.getChild<IFDSGeometryManager>();
            IObject REACManager = scenario.getChild<IFDSSurfaceManager>();

            List<IFDSSurf> SURFList = new List<IFDSSurf>();
            List<IFDSReac> REACList = new List<IFDSReac>();

            if (SURFManager != null)
                SURFManager.getAllChildsCast<IFDSSurf>(SURFList);

            if (REACManager != null)
                REACManager.getAllChildsCast<IFDSReac>(REACList);

            // psi takes the MLRPUA of the first surface that defines it.
            foreach (var surf in SURFList)
            {
                if (!Double.IsNaN(surf.MLRPUA))
                {
                    _psi = surf.MLRPUA;
                    break;
                }
            }

            // The spread rate is searched for in order: surfaces first, then vents, then
            // obstructions, and the first non-NaN value wins.
            if (Double.IsNaN(_v))
            {
                foreach (var surf in SURFList)
                {
                    if (!Double.IsNaN(surf.SPREAD_RATE))
                    {
                        _v = surf.SPREAD_RATE;
                        break;
                    }

                }
            }


            if (Double.IsNaN(_v))
            {
                List<IFDSVent> VENTList = new List<IFDSVent>();

                if (geomManager != null)
                    geomManager.getAllChildsCast<IFDSVent>(VENTList);

                foreach (var vent in VENTList)
                {
                    if (!Double.IsNaN(vent.SPREAD_RATE))
                    {
                        _v = vent.SPREAD_RATE;
                        break;
                    }

                }
            }

            if (Double.IsNaN(_v))
            {
                List<IFDSObst> OBSTList = new List<IFDSObst>();

                if (geomManager != null)
                    geomManager.getAllChildsCast<IFDSObst>(OBSTList);

                foreach (var obst in OBSTList)
                {
                    if (!Double.IsNaN(obst.SPREAD_RATE))
                    {
                        _v = obst.SPREAD_RATE;
                        break;
                    }

                }
            }

            // Qn takes the heat of combustion of the first reaction that defines it.
            foreach (var reac in REACList)
            {
                if (!Double.IsNaN(reac.HEAT_OF_COMBUSTION))
                {
                    _Qn = reac.HEAT_OF_COMBUSTION;
                    break;
                }

            }

            if (!String.IsNullOrEmpty(MessageErrors))
                System.Windows.MessageBox.Show(MessageErrors, "Ошибки");

            // The fields above were written directly, without setPropertyValue, so the view
            // refresh sent by Update_tmax is what shows the new values.
            Update_tmax();
        }

        /// <summary>
        /// Single entry point after any input change: it stores the new tmax through its setter and
        /// then sends both messages only if notifications are on.
        /// </summary>
        void Update_tmax()
        {
            tmax = Calc_tmax();

            if (IsChangeNotificationEnabled)
                MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
            
            if(IsChangeNotificationEnabled)
                MessageBus.sendMessage((int)CustomMessageType.FIRE_DYNAMICS__INITIAL_FIRE_CHANGED, null);
        }


        /// <summary>
        /// For a linear fire tmax = k·F/(2·v·b); otherwise tmax = √(k·F/(π·v²)). Either way, the
        /// burning area reaches k·F at tmax.
        /// </summary>
        private double Calc_tmax()
        {
            double _tmax = Double.NaN;

            double k = Calc_k();

            if (FireType == LocalizerBus.getL("LinearFireType"))
            {
                // If v·b is zero or NaN (NaN fails the comparison), tmax stays NaN instead of
                // dividing by zero. For example, k=2, F=100, v=0.01 and b=1 give 200/0.02 = 10000
                // s.
                if (Math.Abs(_v * _b) > Double.Epsilon)
                    _tmax = k * _F / (2 * _v * _b);
            }
            else
            {
                // Example: k=2, F=100 and v=0.01 give √(200/(π·0.0001)) ≈ √636620 ≈ 798 s; v=0 or
                // NaN leaves NaN.
                if (Math.Abs(_v * _v) > Double.Epsilon)
                    _tmax = Math.Sqrt(k * _F / (Math.PI * _v * _v));
            }

            return _tmax;
        }

        /// <summary>
        /// The value is returned unchanged; Calc_tmax reads k only through this method.
        /// </summary>
        private double Calc_k()
        {
            return _k;
        }

        /// <summary>
        /// Сформировать список внутренних данных точек для формирования графика.
        /// </summary>
        /// <param name="times_seconds">Список времнных отсчетов в секундах.</param>
        public ISeriesData getSeriesData(List<double> times_seconds)
        {
            // Each point pairs a time with psi times the burning area at that time; the area stops
            // growing at tmax.
            var data = new CSeriesData();

            bool isLinear = FireType == LocalizerBus.getL("LinearFireType");

            // The factor is 1, so each point's x value is the input time in seconds.
            Double koeffForTimeAxis = 1;
            bool isTimeMinutes = ConfigBus.getParameter<bool>("IsTimeInMinutes", false);

            var list = new List<ISeriesDataPoint>(times_seconds.Count);

            if (isLinear)
            {
                // If any value the linear area needs is NaN, no points are added and the series
                // comes back empty.
                if (!Double.IsNaN(_b) && !Double.IsNaN(_v) && !Double.IsNaN(_tmax) && !Double.IsNaN(_psi))
                {
                    foreach (var time in times_seconds)
                    {
                        // The strip grows from both sides: area = 2·b·v·min(t, tmax). With b=1 and
                        // v=0.01, at t=100 s that is 2 m², multiplied by psi.
                        double s = 2 * _b * _v * (Math.Min(time, _tmax));
                        list.Add(new CSeriesDataPoint(time * koeffForTimeAxis, _psi * s));
                    }
                }
            }
            else
            {
                // The circular area does not use b, so b is not checked here.
                if (!Double.IsNaN(_v) && !Double.IsNaN(_tmax) && !Double.IsNaN(_psi))
                {
                    foreach (var time in times_seconds)
                    {
                        // The area π·v²·t² is capped at t = tmax, where it equals k·F; after that
                        // the y value stays flat.
                        double s = Math.PI * _v * _v * Math.Min(time, _tmax) * Math.Min(time, _tmax);
                        list.Add(new CSeriesDataPoint(time * koeffForTimeAxis, _psi * s));
                    }
                }
            }

            data.Points = list;
            return data;
        }

        /// <summary>
        /// Starts empty, so Calculate shows no message box unless error text has been set.
        /// </summary>
        private string _MessageErrors = String.Empty;
        public string MessageErrors
        {
            get
            {
                return _MessageErrors;
            }
            set
            {
                setPropertyValue<string>(ref _MessageErrors, value, "MessageErrors");
            }
        }

        public int Order { get; set; } = 6;
    }
}
