/*
 * Abstract base for 2D chart objects. It keeps the quantity, converter id, chart id and axis
 * scaling as registered properties, and rebuilds chart settings from them on every read.
 * initialize registers those properties and connects user edits to handlers. The handlers lock the
 * min/max bounds while auto-scale is on and send bus messages. When an axis is manual,
 * UpdateMinMaxValues scans the visible data sources through the subclass's getAllData, normalises
 * mixed surface quantities, and fills in collapsed ranges. The data converter is requested over
 * the bus and cached once a query returns one.
 */
using rsk.Objects.Charts;
using System;
using System.Collections.Generic;
using Chart;
using telrara.Objects;
using rsk.Objects.Properties.ConvertibleUnits;
using rsk.Objects;
using telrara.Data;
using telrara.Buses;
using telrara.Utils;
using telrara.Executors;
using telrara.Info;

namespace rsk.Objects
{
    /// <summary>
    /// 2d object
    /// </summary>
    public abstract class CChartObject : CObject, IChart
    {
        /// <summary>
        /// Read through IsNormalizeLineVisible and copied by cloneSelf.
        /// </summary>
        protected bool _IsNormalizeLineVisible = true;
        /// <summary>
        /// Backs the hidden Quantity property; it also selects the Y-axis title and the rounding
        /// degree in UpdateMinMaxValues.
        /// </summary>
        protected string _quantity = String.Empty;
        /// <summary>
        /// Id sent in the bus query that getDataConverter uses to find a converter; blank means no
        /// converter.
        /// </summary>
        protected string _dataConverterId = String.Empty;
        /// <summary>
        /// When blank, the ChartId getter replaces it with the object's name on first read.
        /// </summary>
        protected string _chartId = String.Empty;
        /// <summary>
        /// While true, the matching min/max properties are read-only and the axis is passed to the
        /// chart as auto-scaled.
        /// </summary>
        protected bool _isXAutoScale = true;
        protected bool _isYAutoScale = true;
        /// <summary>
        /// When non-empty, it overrides every other source of the Y-axis title in ChartSettings.
        /// </summary>
        protected string _AxisYName = String.Empty;

        /// <summary>
        /// Cache filled by getDataConverter; it is not cleared when DataConverterId changes.
        /// </summary>
        protected IChartDataConverter _dataConverter;
        /// <summary>
        /// Created in initialize; the ChartSettings getter overwrites its titles, flags and ranges
        /// on each read.
        /// </summary>
        protected IChartSettings _chartSettings;
        /// <summary>
        /// Axis bounds bound to the min/max properties; UpdateMinMaxValues fills them from the data
        /// only when min equals max.
        /// </summary>
        protected double _xMinValue;
        protected double _xMaxValue;
        protected double _yMinValue;
        protected double _yMaxValue;

        /// <summary>
        /// Supplies the raw records of one source; UpdateMinMaxValues turns them into points to
        /// find the data range.
        /// </summary>
        public abstract List<IDataRecord> getAllData(IChartDataSource source);

        public override void initialize()
        {
            // The base runs first, before any property is added here.
            base.initialize();

            _chartSettings = new CChartSettings();
            // The X-axis title follows the IsTimeInMinutes flag as it stands when initialize runs;
            // a later change of the flag does not retitle this chart.
            if (ConfigBus.getParameter<Boolean>("IsTimeInMinutes", false))
            {
                _chartSettings.OXAxisSettings.Title = LocalizerBus.getL("TimeMinutesAxisTitle");
            }
            else
            {
                _chartSettings.OXAxisSettings.Title = LocalizerBus.getL("TimeAxisTitle");
            }

            // The third argument names the backing field, so these strings must match the field
            // names declared above.
            CStringProperty strProperty = new CStringProperty("Quantity", this, "_quantity");
            strProperty.Category = "Source";
            strProperty.DisplayName = "Quantity";
            strProperty.IsVisible = false;
            addProperty(strProperty);

            strProperty = new CStringProperty("DataConverterId", this, "_dataConverterId");
            strProperty.Category = "Source";
            strProperty.DisplayName = "DataConverterId";
            strProperty.IsVisible = false;
            addProperty(strProperty);

            strProperty = new CStringProperty("ChartId", this, "_chartId");
            strProperty.Category = "Source";
            strProperty.DisplayName = "ChartId";
            strProperty.IsVisible = false;
            addProperty(strProperty);

            CBoolProperty boolProperty = new CBoolProperty("IsXAutoScale", this, "_isXAutoScale");
            boolProperty.Category = "02_XAxis";
            boolProperty.DisplayName = "IsXAutoScale";
            // Toggling either auto-scale flag runs onAutoScalePropertyChanged, which can refill
            // the bounds from data.
            boolProperty.setOnChangedByUser(onAutoScalePropertyChanged);
            addProperty(boolProperty);

            // The X bounds use a convertible unit property shown with up to two decimals, while
            // the Y bounds are plain double properties.
            CConvertibleUnitOfMeasurementProperty doubleProperty = new CConvertibleUnitOfMeasurementProperty("XMinValue", this, "_xMinValue") { Category = "02_XAxis" };
            doubleProperty.DisplayName = "XminValue";
            doubleProperty.Format = "{0:0.##}";
            CConvertibleUnitOfMeasurementProperty pXMin = doubleProperty;
            this.addProperty(pXMin);
            pXMin.setOnChangedByUser(onScalePropertyChanged);

            CConvertibleUnitOfMeasurementProperty doubleXProperty = new CConvertibleUnitOfMeasurementProperty("XMaxValue", this, "_xMaxValue") { Category = "02_XAxis" };
            doubleXProperty.DisplayName = "XmaxValue";
            doubleXProperty.Format = "{0:0.##}";
            CConvertibleUnitOfMeasurementProperty pXMax = doubleXProperty;
            this.addProperty(pXMax); ;
            pXMax.setOnChangedByUser(onScalePropertyChanged);

            boolProperty = new CBoolProperty("IsYAutoScale", this, "_isYAutoScale");
            boolProperty.Category = "03_YAxis";
            boolProperty.DisplayName = "IsYAutoScale";
            boolProperty.setOnChangedByUser(onAutoScalePropertyChanged);
            addProperty(boolProperty);

            CDoubleProperty doubleYProperty = new CDoubleProperty("YMinValue", this, "_yMinValue");
            doubleYProperty.Category = "03_YAxis";
            doubleYProperty.DisplayName = "YminValue";
            doubleYProperty.setOnChangedByUser(onScalePropertyChanged);
            addProperty(doubleYProperty);

            doubleYProperty = new CDoubleProperty("YMaxValue", this, "_yMaxValue");
            doubleYProperty.Category = "03_YAxis";
            doubleYProperty.DisplayName = "YmaxValue";
            doubleYProperty.setOnChangedByUser(onScalePropertyChanged);
            addProperty(doubleYProperty);

            // Both flags default to true, so all four bounds start read-only.
            updatePropertiesReadOnly();
        }

        public override void afterLoad()
        {
            base.afterLoad();
            // Loaded flag values may differ from the defaults, so the read-only states are applied
            // again after load.
            updatePropertiesReadOnly();
        }

        protected void onAutoScalePropertyChanged(Object obj)
        {
            updatePropertiesReadOnly();
            // Runs if either axis is manual; UpdateMinMaxValues then checks each axis on its own
            // and rewrites only the collapsed one.
            if (!_isXAutoScale || !_isYAutoScale)
            {
                UpdateMinMaxValues();
            }

            // Unlike onScalePropertyChanged, this also refreshes the property view, because
            // UpdateMinMaxValues may have changed the bounds the user sees.
            MessageBus.sendMessage(4097, this);
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

        protected void onScalePropertyChanged(Object obj)
        {
            updatePropertiesReadOnly();
            MessageBus.sendMessage(4097, this);
        }

        protected void updatePropertiesReadOnly()
        {
            setPropertyReadOnly("XMinValue", _isXAutoScale);
            setPropertyReadOnly("XMaxValue", _isXAutoScale);

            setPropertyReadOnly("YMinValue", _isYAutoScale);
            setPropertyReadOnly("YMaxValue", _isYAutoScale);
        }

        /// <summary>
        /// Finds the X and Y extent of all visible source data. It writes that extent into a manual
        /// axis only when the axis's min and max are within 1e-6 of each other, so a range the user
        /// already set is kept.
        /// </summary>
        protected virtual void UpdateMinMaxValues()
        {
            List<IChartDataSource> sources = getDataSources();
            double minX = 0, minY = 0, maxX = 0, maxY = 0;
            bool needNormalize = false;

            // Проверяем, есть ли поверхности разных величин
            HashSet<string> uniqueQuantities = new HashSet<string>();
            for (int i = 0; i < sources.Count; i++)
            {
                IChartDataSource source = sources[i];
                // Add returns false for a repeated quantity, so the check trips only at the second
                // distinct surface quantity; any number of surfaces with one quantity leaves
                // normalisation off.
                if (source.ChartSourceType == (int)ChartSourceType.Surface && uniqueQuantities.Add(source.Quantity) && uniqueQuantities.Count > 1)
                {
                    needNormalize = true;
                    break;
                }
            }

            Boolean first = true;
            double valX = 0, valY = 0;
            for (int i = 0; i < sources.Count; i++)
            {
                var source = sources[i];
                // Null, unlinked and hidden sources add nothing to the range.
                if ((source == null) || (source.LinkedObject == null) || (!source.IsVisible))
                {
                    continue;
                }

                // Data comes through the subclass getAllData, so any conversion applied there also
                // shapes the computed range.
                List<IDataRecord> sourceData = getAllData(source);
                List<ISeriesDataPoint> points = convertToDataPoints(sourceData);
                if (points.Count == 0)
                {
                    continue;
                }

                // Если поверхности разных величин, нормализуем значения
                if (needNormalize && source.ChartSourceType == (int)ChartSourceType.Surface)
                {
                    double maxValue = getMaxValueForSource(source);
                    normalizeValues(points, maxValue);
                }

                // The first point of the first non-empty source seeds all four extremes; if no
                // source has points, they all stay 0.
                if (first)
                {
                    minX = maxX = points[0].X;
                    minY = maxY = points[0].Y;
                    first = false;
                }
                for (int j = 0; j < points.Count; ++j)
                {
                    valX = points[j].X;
                    if (minX > valX)
                    {
                        minX = valX;
                    }
                    if (maxX < valX)
                    {
                        maxX = valX;
                    }
                    valY = points[j].Y;
                    if (minY > valY)
                    {
                        minY = valY;
                    }
                    if (maxY < valY)
                    {
                        maxY = valY;
                    }
                }
            }

            // degree is the argument passed to Truncate and TruncateUp. It depends on this chart's
            // Quantity, not on the quantities of its sources; unlisted quantities keep 0.
            int degree = 0;
            if (Quantity == "HRR")
            {
                degree = 0;
            }
            else
                if ((Quantity == "VISIBILITY") || (Quantity == "TEMPERATURE") || (Quantity == "RADIATIVE HEAT FLUX GAS"))
                {
                    degree = 1;
                }
                else
                    if ((Quantity == "OXYGEN") || (Quantity == "CARBON DIOXIDE"))
                    {
                        degree = 3;
                    }
                    else
                        if (Quantity == "CARBON MONOXIDE")
                        {
                            degree = 4;
                        }
                        else
                            if (Quantity == "HYDROGEN CHLORIDE")
                            {
                                degree = 6;
                            }
            // A user range such as 10 to 50 is left alone; only a collapsed range such as 0 to 0
            // is replaced.
            if (!_isXAutoScale && (Math.Abs(XMinValue - XMaxValue) < 0.000001))
            {
                XMinValue = minX.Truncate(degree);
                XMaxValue = maxX.Truncate(degree);
            }
            if (!_isYAutoScale && (Math.Abs(YMinValue - YMaxValue) < 0.000001))
            {
                // Both Y bounds go through TruncateUp, while the X bounds use Truncate.
                YMinValue = minY.TruncateUp(degree);
                YMaxValue = maxY.TruncateUp(degree);
            }
        }

        /// <summary>
        /// Нормализовать значения относительно заданного максимума
        /// </summary>
        private void normalizeValues(List<ISeriesDataPoint> points, double maxValue)
        {
            // A maximum at or below zero leaves the points unscaled. This includes the 0 returned
            // when no device is found. Otherwise each Y is divided by the maximum, so with a
            // maximum of 60 a Y of 30 becomes 0.5.
            if (maxValue < double.Epsilon)
            {
                return;
            }

            for (int i = 0; i < points.Count; ++i)
            {
                points[i].Y = points[i].Y / maxValue;
            }
        }


        /// <summary>
        /// Получить максимальное значение для источника
        /// </summary>
        private double getMaxValueForSource(IChartDataSource source)
        {
            if (source == null)
            {
                return 0;
            }

            var linkedObject = source.LinkedObject;
            if (linkedObject == null)
            {
                return 0;
            }

            // A directly linked device gives its own maximum. A calculation point gives the
            // maximum of its first device linked for the source's quantity. Anything else gives 0,
            // which turns normalisation off for that source.
            if (linkedObject is IFDSDevice device)
            {
                return device.MaxParameterValue;
            }

            if (linkedObject is ICalculationPoint calcPoint)
            {
                var devices = calcPoint.getLinkedFDSDevices(source.Quantity);
                if (devices.Length > 0)
                {
                    return devices[0].MaxParameterValue;
                }
            }

            return 0;
        }

        /// <summary>
        /// Makes one new point per record, with X from RelativeTime and Y from Value, and carries
        /// the parameter name across; later normalisation changes these points, not the records.
        /// </summary>
        protected List<ISeriesDataPoint> convertToDataPoints(List<IDataRecord> records)
        {
            List<ISeriesDataPoint> points = new List<ISeriesDataPoint>(records.Count);
            for (int i = 0; i < records.Count; ++i)
            {
                IDataRecord record = records[i];
                ISeriesDataPoint point = new CSeriesDataPoint(record.RelativeTime, record.Value);
                point.Quantity = record.ParameterName;
                points.Add(point);
            }

            return points;
        }

        /// <summary>
        /// Builds a new list on each call, so callers may change it freely.
        /// </summary>
        public List<IChartDataSource> getDataSources()
        {
            List<IChartDataSource> sources = new List<IChartDataSource>();
            getAllChildsCast<IChartDataSource>(sources);
            return sources;
        }

        /// <summary>
        /// Returns the cached converter if there is one. Otherwise, when an id is set, it sends
        /// query 4132 keyed by ConverterId and caches the reply. A null reply is not cached, so the
        /// next call queries again; a blank id returns null without querying.
        /// </summary>
        protected IChartDataConverter getDataConverter()
        {
            if (_dataConverter != null)
            {
                return _dataConverter;
            }

            if (String.IsNullOrWhiteSpace(_dataConverterId))
            {
                return null;
            }

            CQuery q = new CQuery(4132, "ConverterId", _dataConverterId);

            MessageBus.sendQuery(q);
            _dataConverter = q.getParameter<IChartDataConverter>("Converter", null);
            return _dataConverter;
        }

        /// <summary>
        /// Maps a quantity to the localisation key for its Y-axis title. Matching is exact and
        /// case-sensitive. Unknown quantities give an empty string, and AREA_HRR returns ready
        /// title text instead of a key.
        /// </summary>
        public static String getAxisTitle(String quantity)
        {
            String res = String.Empty;
            if (quantity == "TEMPERATURE")
            {
                res = "TemperatureAxisTitle";
            }
            else
                if (quantity == "RADIATIVE HEAT FLUX GAS")
                {
                    res = "RadiativeHeateFluxGasAxisTitle";
                }
                else
                    if (quantity == "VISIBILITY")
                    {
                        res = "VisibilityAxisTitle";
                    }
                    else
                        if (quantity == "OXYGEN")
                        {
                            res = "OxygenAxisTitle";
                        }
                        else
                            if (quantity == "CARBON DIOXIDE")
                            {
                                res = "CarbonDioxideAxisTitle";
                            }
                            else
                                if (quantity == "CARBON MONOXIDE")
                                {
                                    res = "CarbonMonoxideAxisTitle";
                                }
                                else
                                    if (quantity == "HYDROGEN CHLORIDE")
                                    {
                                        res = "HydrogenChlorideAxisTitle";
                                    }
                                    else
                                        if (quantity == "NORMALIZED VELBELIA")
                                        {
                                            res = "NormalizedVELBELIAAxisTitle";
                                        }
                                        else
                                            if (quantity == "PEOPLE COUNT")
                                            {
                                                res = "PeopleCountAxisTitle";
                                            }
                                            else
                                                if (quantity == "PEOPLE_COUNT_DOORS")
                                                {
                                                    res = "PeopleCountDoorsAxisTitle";
                                                }
                                                else
                                                    if (quantity == "PEOPLE_COUNT_ROOMS")
                                                    {
                                                        res = "PeopleCountRoomsAxisTitle";
                                                    }
                                                    else
                                                        if (quantity == "PEOPLE_COUNT_DOORS_ACCUMULATION")
                                                        {
                                                            res = "PeopleCountDoorsAccumulationAxisTitle";
                                                        }
                                                        else
                                                            if (quantity == "PEOPLE_COUNT_DOORS_DEC")
                                                            {
                                                                res = "PeopleCountDoorsDecAxisTitle";
                                                            }
                                                            else
                                                                if (quantity == "FLOW_SPEED_DOORS")
                                                                {
                                                                    res = "FlowSpeedDoorsAxisTitle";
                                                                }
                                                                else
                                                                    if (quantity == "RELATIVE_FLOW_SPEED_DOORS")
                                                                    {
                                                                        res = "RelativeFlowSpeedDoorsAxisTitle";
                                                                    }
                                                                    else
                                                                        if (quantity == "MOVE_SPEED_TIME")
                                                                        {
                                                                            res = "MoveSpeedTimeAxisTitle";
                                                                        }
                                                                        else
                                                                            if (quantity == "DENSITY_TIME")
                                                                            {
                                                                                res = "DensityTimeAxisTitle";
                                                                            }
                                                                            else
                                                                                if (quantity == "HRR")
                                                                                {
                                                                                    res = "HrrAxisTitle";
                                                                                }
                                                                                else
                                                                                    if (quantity == "Density")
                                                                                    {
                                                                                        res = "DensityAxisTitle";
                                                                                    }
                                                                                    else
                                                                                        if (quantity == "Velocity")
                                                                                        {
                                                                                            res = "VelocityAxisTitle";
                                                                                        }
                                                                                        else
                                                                                            if (quantity == "AREA_HRR")
                                                                                            {
                                                                                                res = "Площадь области, м2";
                                                                                            }
            return res;
        }

        public override Object cloneSelf()
        {
            // Copies the persisted fields onto the base clone while IsChangeNotificationEnabled is
            // false, then sets it back to true before returning.
            CChartObject obj = base.cloneSelf() as CChartObject;
            obj.IsChangeNotificationEnabled = false;

            obj.Quantity = _quantity;
            obj.DataConverterId = _dataConverterId;
            obj.ChartId = _chartId;
            // The name is copied before ChartId is read on the clone, so a blank id would resolve
            // to this same name.
            obj.setName(_name);

            obj.IsXAutoScale = _isXAutoScale;
            obj.XMinValue = _xMinValue;
            obj.XMaxValue = _xMaxValue;

            obj.IsYAutoScale = _isYAutoScale;
            obj.YMinValue = _yMinValue;
            obj.YMaxValue = _yMaxValue;

            obj.IsNormalizeLineVisible = _IsNormalizeLineVisible;

            obj.IsChangeNotificationEnabled = true;

            return obj;
        }

        #region [================= IChart implementation =================]

        public IChartSettings ChartSettings
        {
            get
            {
                // The Y title comes from _AxisYName first, then from the localised title for the
                // quantity, then from the UserAxisYName of the first source linked to a device.
                string yAxisTitle = _AxisYName;
                if (string.IsNullOrEmpty(yAxisTitle))
                    yAxisTitle = LocalizerBus.getL(getAxisTitle(_quantity));
                if (string.IsNullOrEmpty(yAxisTitle))
                    foreach (var s in getDataSources())
                    {
                        var d = s.LinkedObject as IFDSDevice;
                        if (d != null)
                        {
                            yAxisTitle = d.UserAxisYName;
                            break;
                        }
                    }
                _chartSettings.OYAxisSettings.Title = yAxisTitle;
                // Flags and ranges are copied in on every read, so a settings object given to the
                // setter has them overwritten on the next get.
                _chartSettings.OXAxisSettings.IsAutoScale = _isXAutoScale;
                _chartSettings.OXAxisSettings.MinValue = _xMinValue;
                _chartSettings.OXAxisSettings.MaxValue = _xMaxValue;
                _chartSettings.OYAxisSettings.IsAutoScale = _isYAutoScale;
                _chartSettings.OYAxisSettings.MinValue = _yMinValue;
                _chartSettings.OYAxisSettings.MaxValue = _yMaxValue;

                return _chartSettings;
            }
            set
            {
                _chartSettings = value;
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
                // The field is written by the property system through its bound field name, not
                // assigned here.
                setPropertyValue("Quantity", value);
            }
        }

        public string DataConverterId
        {
            get
            {
                return _dataConverterId;
            }
            set
            {
                setPropertyValue("DataConverterId", value);
            }
        }

        public string ChartId
        {
            get
            {
                // A blank id takes the object's name on first read and is then stored, so later
                // renames leave ChartId unchanged.
                if (String.IsNullOrWhiteSpace(_chartId))
                {
                    setPropertyValue("ChartId", getName());
                    _chartId = _name;
                }

                return _chartId;
            }
            set
            {
                setPropertyValue("ChartId", value);
            }
        }

        public bool IsXAutoScale
        {
            get
            {
                return _isXAutoScale;
            }
            set
            {
                // Unlike Quantity, the axis setters assign the field directly and then pass the
                // value through the bound property as well.
                _isXAutoScale = value;
                setPropertyValue("IsXAutoScale", value);
            }
        }

        public double XMinValue
        {
            get
            {
                return _xMinValue;
            }
            set
            {
                _xMinValue = value;
                setPropertyValue("XMinValue", value);
            }
        }

        public double XMaxValue
        {
            get
            {
                return _xMaxValue;
            }
            set
            {
                _xMaxValue = value;
                setPropertyValue("XMaxValue", value);
            }
        }

        public bool IsYAutoScale
        {
            get
            {
                return _isYAutoScale;
            }
            set
            {
                _isYAutoScale = value;
                setPropertyValue("IsYAutoScale", value);
            }
        }

        public double YMinValue
        {
            get
            {
                return _yMinValue;
            }
            set
            {
                _yMinValue = value;
                setPropertyValue("YMinValue", value);
            }
        }

        public double YMaxValue
        {
            get
            {
                return _yMaxValue;
            }
            set
            {
                _yMaxValue = value;
                setPropertyValue("YMaxValue", value);
            }
        }

        public virtual bool IsNormalizeLineVisible
        {
            get { return _IsNormalizeLineVisible; }
            set { }
        }
        #endregion
    }
}
