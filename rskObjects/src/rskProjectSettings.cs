/*
 * Holds project-wide chart settings as hidden properties: legend docking and size, data filtration
 * on/off and filtration window width. On initialize it publishes itself as
 * ConfigBus.ProjectSettingsObject so other code can reach it. Each public setter goes through
 * setPropertyValue by property name, so that name must match the one registered in initialize.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    class rskProjectSettings: CObject, IProjectSettings {
        /// <summary>
        /// Defaults: legend docked at size 100, filtration on with a window width of 20.
        /// </summary>
        private bool _IsChartLegendDocking  = true;
        private int  _ChartLegendSize       = 100;

        private bool _IsDataFiltrationEnabled   = true;
        private int  _FiltrationWindowWidth     = 20;

        private string _calculationMethod   = null;
        private double _q   =   double.NaN;
        private double _Rm  =   double.NaN;

        public override void initialize() {
            base.initialize();
            setCanBeDeleted(false);
            // Change notification is switched off before the properties are registered and is not
            // switched back on within this class.
            IsChangeNotificationEnabled = false;

            CBoolProperty pIsChartLegendDocking = new CBoolProperty("IsChartLegendDocking", this, "_IsChartLegendDocking");
            pIsChartLegendDocking.IsVisible     = false;
            addProperty(pIsChartLegendDocking);

            CIntProperty pChartLegendSize = new CIntProperty("ChartLegendSize", this, "_ChartLegendSize");
            pChartLegendSize.IsVisible    = false;
            addProperty(pChartLegendSize);

            CBoolProperty pIsDataFiltrationEnabled = new CBoolProperty("IsDataFiltrationEnabled", this, "_IsDataFiltrationEnabled");
            pIsDataFiltrationEnabled.IsVisible    = false;
            addProperty(pIsDataFiltrationEnabled);

            CIntProperty pFiltrationWindowWidth = new CIntProperty("FiltrationWindowWidth", this, "_FiltrationWindowWidth");
            pFiltrationWindowWidth.IsVisible    = false;
            addProperty(pFiltrationWindowWidth);

            // The global reference is set last, after all properties exist. Each instance that
            // initializes replaces the one published before it.
            ConfigBus.ProjectSettingsObject = this;
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return "ProjectSettings";
        }

        public bool IsChartLegendDocking { 
            get => _IsChartLegendDocking;
            set => setPropertyValue("IsChartLegendDocking", value);
        }
        public int ChartLegendSize {
            get => _ChartLegendSize;
            set => setPropertyValue("ChartLegendSize", value);
        }
        public bool IsDataFiltrationEnabled {
            get => _IsDataFiltrationEnabled;
            set => setPropertyValue("IsDataFiltrationEnabled", value);
        }
        public int FiltrationWindowWidth {
            get => _FiltrationWindowWidth;
            set => setPropertyValue("FiltrationWindowWidth", value);
        }
    }
}
