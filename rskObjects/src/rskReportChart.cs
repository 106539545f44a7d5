/*
 * Report chart that keeps its layout settings as properties: group, order, pixel width and height,
 * and a centimetre size along one chosen axis. It fetches plotted data through the message bus.
 * The SelectedCurrentSize choice between localized "Width" and "Height" decides which centimetre
 * property is visible. UpdateSelectedCurrentSize reapplies that choice after initialize, user
 * edits, assignment and load. getAllData maps each source's linked object to a source id and
 * linked object, queries the scenario and passes the results through the source's converter. New
 * charts under evacuation or VELBELIA report managers are numbered after their siblings, and
 * charts loaded without a stored IsNeedNormalize derive it from their sources' quantities.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace rsk.Objects
{
    public class rskReportChart : CChartObject, IReportChart
    {
        #region Свойства
        /// <summary>
        /// Centimetre sizes default from configuration, falling back to 14, and are read when each
        /// instance is constructed.
        /// </summary>
        protected double _ReportChartWidth_cm = ConfigBus.getParameter<double>("ReportChartWidth_cm", 14);
        protected double _ReportChartHeight_cm = ConfigBus.getParameter<double>("ReportChartHeight_cm", 14);
        /// <summary>
        /// Config index 0 selects the localized "Width" text and any other index selects "Height".
        /// The stored value is that localized string, not the index.
        /// </summary>
        protected string _SelectedCurrentSize = ConfigBus.getParameter<int>("ReportChartSizeSelectedIndex", 0) == 0 ? LocalizerBus.getL("Width") : LocalizerBus.getL("Height");
        protected int _reportChartGroup;
        public int ReportChartGroup
        {
            get { return _reportChartGroup; }
            set { setPropertyValue("ReportChartGroup", value); }
        }

        /// <summary>
        /// Defaults to true, but afterLoad recomputes it when no value arrived during loading.
        /// </summary>
        protected bool _IsNeedNormalize = true;
        /// <summary>
        /// -1 marks a chart that has no position yet; afterSetParent replaces it under certain
        /// parents.
        /// </summary>
        protected int _order = -1;
        public int Order
        {
            get { return _order; }
            set
            {
                setPropertyValue("Order", value);
                _order = value;
            }
        }

        /// <summary>
        /// The 600 default is overwritten in initialize by the ReportChartImageWidth config value.
        /// </summary>
        protected int _width = 600;
        public int Width
        {
            get { return _width; }
            set
            {
                setPropertyValue("Width", value);
                _width = value;
            }
        }

        public double ReportChartWidth_cm
        {
            get => _ReportChartWidth_cm;
            set => setPropertyValue(ref _ReportChartWidth_cm, value, nameof(ReportChartWidth_cm));
        }

        public double ReportChartHeight_cm
        {
            get => _ReportChartHeight_cm;
            set => setPropertyValue(ref _ReportChartHeight_cm, value, nameof(ReportChartHeight_cm));
        }

        /// <summary>
        /// Сохраняем выбранный размер диаграммы в проекте
        /// </summary>
        public string SelectedCurrentSize
        {
            get => _SelectedCurrentSize;
            set
            {
                setPropertyValue(ref _SelectedCurrentSize, value, nameof(SelectedCurrentSize));
                UpdateSelectedCurrentSize();
            }
        }
        /// <summary>
        /// Any value other than the current localized "Width" text, including null, counts as
        /// Height.
        /// </summary>
        public bool IsSelectedCurrentSizeWidth => SelectedCurrentSize == LocalizerBus.getL("Width");

        protected int _height = 400;
        public int Height
        {
            get { return _height; }
            set
            {
                setPropertyValue("Height", value);
                _height = value;
            }
        }

        /// <summary>
        /// Показываем ли данные эвакуации, либо данные ОФП, т.к. это разные хартменеджеры 
        /// </summary>
        public bool IsEvac
        {
            // True when any child source is a door source, or a scenario source linked to an
            // IPFObject; evacuation and VELBELIA data come from different chart managers.
            get
            {
                List<IChartDataSource> sources = new List<IChartDataSource>();
                getAllChildsCast(sources);
                foreach (IChartDataSource source in sources)
                {
                    if (source != null)
                    {
                        IChartDataSource evacSource = source;
                        if (evacSource.ChartSourceType == (int)ChartSourceType.PFDoor)
                        {
                            return true;
                        }
                        else if (evacSource.ChartSourceType == (int)ChartSourceType.Scenario)
                        {
                            // A scenario source counts only when its linked object is an
                            // IPFObject; other scenario sources are skipped and the scan
                            // continues.
                            if (evacSource.LinkedObject is IPFObject obj) { return true; }
                        }
                    }
                }
                return false;
            }
        }

        public bool IsNeedNormalize
        {
            get { return _IsNeedNormalize; }
            set
            {
                setPropertyValue("IsNeedNormalize", value);
                _IsNeedNormalize = value;
            }
        }
        /// <summary>
        /// Becomes true only if the IsNeedNormalize change handler runs before afterLoad removes
        /// it. In that case afterLoad keeps the value instead of deriving one.
        /// </summary>
        bool _property_loaded_IsNeedNormalize;
        protected void IsNeedNormalizeDetectChangeForOldProjectLoad(object obj) => _property_loaded_IsNeedNormalize = true;

        public string AxisYName
        {
            get => _AxisYName;
            set => setPropertyValue(ref _AxisYName, value, nameof(AxisYName));
        }

        public override bool IsNormalizeLineVisible
        {
            get => _IsNormalizeLineVisible;
            set => setPropertyValue(ref _IsNormalizeLineVisible, value, nameof(IsNormalizeLineVisible));
        }
        #endregion

        #region IObject
        public override void initialize()
        {
            base.initialize();
            IsNameIndexEnabled = true;
            var ObjectNameProperty = getProperty("Name");
            if (ObjectNameProperty != null)
            {
                // The Name editor gets a fixed width of 200, where the evacuation and VELBELIA
                // charts use -1.
                ObjectNameProperty.WidthEditField = 200;
            }
            CIntProperty Property;

            // These four int properties are hidden from the editor but still registered and bound
            // to their backing fields by name.
            Property = new CIntProperty("ReportChartGroup", this, "_reportChartGroup");
            Property.Category = "ReportPosition";
            Property.DisplayName = "ReportChartGroup";
            Property.IsVisible = false;
            addProperty(Property);

            Property = new CIntProperty("Order", this, "_order");
            Property.Category = "Order";
            Property.DisplayName = "Order";
            Property.IsVisible = false;
            addProperty(Property);

            Property = new CIntProperty("Width", this, "_width");
            Property.Category = "02_size";
            Property.DisplayName = "Width";
            Property.IsVisible = false;
            addProperty(Property);

            Property = new CIntProperty("Height", this, "_height");
            Property.Category = "02_size";
            Property.DisplayName = "Height";
            Property.IsVisible = false;
            addProperty(Property);

            // Offers the two localized texts. The chosen string lands in _SelectedCurrentSize and
            // is compared by IsSelectedCurrentSizeWidth.
            var prop = new CStringListProperty("SelectedCurrentSize", this, "_SelectedCurrentSize")
            {
                Category = "02_size",
                DisplayName = "Размер",
                Items = new List<string>() { LocalizerBus.getL("Width"), LocalizerBus.getL("Height") }
            };
            // Re-runs the visibility switch after each user change to the size choice, so only the
            // matching centimetre field is shown.
            prop.setOnChangedByUser(o => UpdateSelectedCurrentSize());
            addProperty(prop);

            var prop2 = new CDoubleProperty("ReportChartWidth_cm", this, "_ReportChartWidth_cm")
            {
                Category = "02_size",
                DisplayName = "Width"                
            };
            addProperty(prop2);

            var prop3 = new CDoubleProperty("ReportChartHeight_cm", this, "_ReportChartHeight_cm")
            {
                Category = "02_size",
                DisplayName = "Height"
            };
            addProperty(prop3);


            var IsNeedNormalize = new CBoolProperty("IsNeedNormalize", this, "_IsNeedNormalize")
            {
                Category = "View",
                DisplayName = "IsNeedNormalize",
                IsVisible = false
            };
            // This handler lets afterLoad tell whether IsNeedNormalize was set before loading
            // finished.
            IsNeedNormalize.setOnChange(IsNeedNormalizeDetectChangeForOldProjectLoad);
            addProperty(IsNeedNormalize);

            // Pixel sizes are taken from configuration after the properties exist, replacing the
            // 600 and 400 field defaults.
            _width = ConfigBus.getParameter<int>("ReportChartImageWidth", 600);
            _height = ConfigBus.getParameter<int>("ReportChartImageHeight", 400);

            CStringProperty Property2;
            Property2 = new CStringProperty("AxisYName", this, "_AxisYName");
            Property2.Category = "Source";
            Property2.DisplayName = "AxisYName";
            Property2.IsVisible = false;
            addProperty(Property2);
            var IsNormalizeLineVisible = new CBoolProperty("IsNormalizeLineVisible", this, "_IsNormalizeLineVisible")
            {
                Category = "Source",
                DisplayName = "IsNormalizeLineVisible",
                IsVisible = false
            };
            addProperty(IsNormalizeLineVisible);
            // Applies the initial visibility; with the default config index 0, the width field is
            // shown and the height field hidden.
            UpdateSelectedCurrentSize();
        }

        void SelectedCurrentSizeChangedByUser(object o)
        {
            UpdateSelectedCurrentSize();
        }

        /// <summary>
        /// Shows exactly one of the two centimetre properties, then sends UPDATE_PROPERTY_VIEW with
        /// this chart as argument.
        /// </summary>
        void UpdateSelectedCurrentSize()
        {
            var value = IsSelectedCurrentSizeWidth;
            setPropertyVisible("ReportChartWidth_cm", value);
            setPropertyVisible("ReportChartHeight_cm", !value);
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }


        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("ReportChart");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IReportChartManager>();
        }
        #endregion

        public override List<IDataRecord> getAllData(IChartDataSource source)
        {
            // Every early exit returns this empty list rather than null.
            var dataRecords = new List<IDataRecord>();
            if (source == null)
            {
                return dataRecords;
            }
            var _scenario = this.getObjectCast<IScenario>();
            if (_scenario == null)
            {
                return dataRecords;
            }
            // The source id and linked object start empty and null. If the linked object matches
            // none of the branches below, the query is still sent with these values.
            var sourceId = String.Empty;
            object linkObject = null;
            // An IDataSource supplies its own DataSourceId and is passed itself as the linked
            // object.
            if (source.LinkedObject is IDataSource)
            {
                sourceId = (source.LinkedObject as IDataSource).DataSourceId;
                linkObject = source.LinkedObject;
            }
            else if (source.LinkedObject is ICalculationPoint)
            {
                var calcPoint = source.LinkedObject as ICalculationPoint;
                if (calcPoint == null)
                {
                    return dataRecords;
                }
                var quantity = source.Quantity;
                // Door-type sources use the calculation point's linked door; every other type
                // picks an FDS device.
                if (source.ChartSourceType == (int)ChartSourceType.PFDoor)
                {
                    var doors = new List<IPFDoor>();
                    _scenario.getAllChildsCast(doors);
                    var linkedDoor = calcPoint.LinkedDoor as IPFDoor;
                    if (linkedDoor == null)
                    {
                        return dataRecords;
                    }
                    sourceId = linkedDoor.DataSourceId;
                    linkObject = linkedDoor;
                }
                else
                {
                    var devices = new List<IFDSDevice>();
                    _scenario.getAllChildsCast(devices);
                    var deviceNames = calcPoint.getLinkedFDSDeviceNames();
                    // Takes the first scenario device whose FDSObjectId is among the point's
                    // linked names and whose normalized quantity equals the source quantity,
                    // ignoring case. For example, "temperature" matches a source quantity
                    // "TEMPERATURE".
                    var linkedDevice = devices.FirstOrDefault(device => deviceNames.Contains(device.FDSObjectId) && device.getNormalizedQuantity().Equals(quantity, StringComparison.InvariantCultureIgnoreCase));
                    if (linkedDevice == null)
                    {
                        return dataRecords;
                    }
                    sourceId = linkedDevice.DataSourceId;
                    linkObject = linkedDevice;
                }
            }
            else if (source.LinkedObject is IPFPeople people)
            {
                sourceId = people.PFName;
            }

            var query = new CQuery((int)OQueryType.GetSourceInformation);
            query.setParameter("SectionId", _scenario.getId());
            query.setParameter("SourceId", sourceId);
            query.setParameter("LinkedObject", linkObject);
            MessageBus.sendQuery(query);
            dataRecords = query.getParameter<List<IDataRecord>>("DataRecords");
            //Конвертер данных разных расчетных точек для построения графиков демонстрационных
            //значений на основе данных с точек реальных датчиков
            var converter = source.getDataConverter();
            if (converter != null)
            {
                dataRecords = converter.convert(source, dataRecords);
            }
            return dataRecords;
        }

        public override void afterSetParent()
        {
            base.afterSetParent();
            // Orders only new charts (-1) placed under an evacuation or VELBELIA report manager.
            if (Order == -1 && getParent() != null)
            {
                if (getParent() is IReportChartManagerEvac || getParent() is IReportChartManagerVELBELIA)
                {
                    var orderObjects = getParent().getChildsCast<IOrderedObject>();
                    // If every ordered sibling still has -1, the maximum is reset to 0, so the
                    // first chart gets Order 1. Sibling orders 1, 3 and -1 give Order 4.
                    int maxOrder = orderObjects.Max(x => x.Order);
                    if (maxOrder == -1) { maxOrder = 0; }
                    Order = maxOrder + 1;
                }
            }
        }

        public override object cloneSelf()
        {
            var self = base.cloneSelf() as rskReportChart;
            // Notifications are suspended while every setting is copied and re-enabled before the
            // copy is returned.
            self.IsChangeNotificationEnabled = false;
            self.Quantity = _quantity;
            self.DataConverterId = _dataConverterId;
            self.ChartId = _chartId;
            self.IsNeedNormalize = IsNeedNormalize;
            self.setName(_name);
            self.Order = _order;
            self.Width = _width;
            self.Height = _height;
            self.ReportChartWidth_cm = ReportChartWidth_cm;
            self.ReportChartHeight_cm = ReportChartHeight_cm;
            // Assigned last among the settings, so UpdateSelectedCurrentSize runs on the copy with
            // its own size choice already in place.
            self.SelectedCurrentSize = SelectedCurrentSize;
            self.IsChangeNotificationEnabled = true;
            return self;
        }

        public override void afterLoad()
        {
            base.afterLoad();
            (getProperty(nameof(IsNeedNormalize)) as CBoolProperty).setOnChange(null);
            if (!_property_loaded_IsNeedNormalize)
            {
                DetectPropertyValue_IsNeedNormalize();
            }
            // Reapplies the centimetre field visibility for the loaded size choice.
            UpdateSelectedCurrentSize();
        }

        void DetectPropertyValue_IsNeedNormalize()
        {
            var chartSources = getDataSources();
            // Normalization is needed only when sources disagree on quantity. Quantities A, A, B
            // set true at the third source, while A, A, a single source, or none leave it false.
            _IsNeedNormalize = false;
            string firstQ = null;
            if (chartSources.Count > 0)
            {
                firstQ = chartSources[0].Quantity;
            }
            for (int i = 1; i < chartSources.Count; i++)
            {
                if (chartSources[i].Quantity != firstQ)
                {
                    _IsNeedNormalize = true;
                    return;
                }
            }
        }
    }
}
