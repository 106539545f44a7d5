/*
 * Describes one series source for a chart: a linked object, the quantity plotted on the Y axis, a
 * chart name, a source type, an optional data converter and the line style. initialize registers
 * each of these fields as a named property bound to its field by name, and the public setters
 * route changes through setPropertyValue. The converter is resolved lazily from its id by a
 * MessageBus query and then cached. cloneSelf copies the values with change notifications off, and
 * replaceClonePrototypeLinks then repoints the link from the prototype's object to the matching
 * object inside the cloned scenario, so these two calls must run in that order.
 */
using System;
using telrara.Objects;
using telrara.Executors;
using rsk.Objects.Charts;
using rsk.Objects;
using System.Windows.Media;
using telrara.Buses;
namespace rsk.Objects
{
    public class CChartDataSourceObject : CObject, IChartDataSource
    {
        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("DataSource");
        }

        #region メンバ
        protected string _ChartName = String.Empty;
        protected IObject _linkedObject = null;
        protected string _quantity = String.Empty; // チャートのY値に設定する物理量
        protected int _chartSourceType = 0;
        /// <summary>
        /// Id used to look the converter up; it is registered as a property, unlike the resolved
        /// converter held in _dataConverter.
        /// </summary>
        protected string _dataConverterId = String.Empty;
        /// <summary>
        /// Cache filled by getDataConverter; it is not registered as a property, so it is not
        /// handed over by the property system.
        /// </summary>
        private IChartDataConverter _dataConverter = null;
        /// <summary>
        /// 線の色
        /// </summary>
        protected System.Windows.Media.Color _lineColor = System.Windows.Media.Color.FromArgb(0, 255, 255, 255);
        /// <summary>
        /// 線の幅
        /// </summary>
        protected double _lineWidth = 1.0;
        /// <summary>
        /// 線の種類
        /// </summary>
        protected int _lineType = 0;
        #endregion
        #region 初期化
        public override void initialize()
        {
            base.initialize();

            // Binding by nameof keeps the property tied to the field at compile time, so renaming
            // the field updates the binding too.
            CLinkProperty LinkedObject = new CLinkProperty("LinkedObject", this, nameof(_linkedObject));
            LinkedObject.Category = "LinkedObject";
            LinkedObject.DisplayName = "LinkedObject";
            LinkedObject.isRemoveOwnerWithLinkedObject = true;
            this.addProperty(LinkedObject);

            // The remaining properties are all marked not visible, but they are still registered,
            // so their values stay reachable by name through setPropertyValue and
            // getPropertyValue.
            var Quantity = new CStringProperty("Quantity", this, nameof(_quantity));
            Quantity.Category = "Source";
            Quantity.DisplayName = nameof(Quantity);
            Quantity.IsVisible = false;
            this.addProperty(Quantity);

            var Name = new CStringProperty("ChartName", this, nameof(_ChartName));
            Name.Category = "Source";
            Name.DisplayName = nameof(ChartName);
            Name.IsVisible = false;
            this.addProperty(Name);


            CIntProperty ChartSourceType = new CIntProperty("ChartSourceType", this, nameof(_chartSourceType));
            ChartSourceType.Category = "Source";
            ChartSourceType.DisplayName = nameof(ChartSourceType);
            ChartSourceType.IsVisible = false;
            this.addProperty(ChartSourceType);

            var DataConverterId = new CStringProperty("DataConverterId", this, nameof(_dataConverterId));
            DataConverterId.Category = "Source";
            DataConverterId.DisplayName = nameof(DataConverterId);
            DataConverterId.IsVisible = false;
            this.addProperty(DataConverterId);

            CDoubleProperty LineWidth = new CDoubleProperty("LineWidth", this, nameof(_lineWidth));
            LineWidth.Category = "Source";
            LineWidth.DisplayName = nameof(LineWidth);
            LineWidth.IsVisible = false;
            this.addProperty(LineWidth);

            CIntProperty LineType = new CIntProperty("LineType", this, nameof(_lineType));
            LineType.Category = "Source";
            LineType.DisplayName = nameof(LineType);
            LineType.IsVisible = false;
            this.addProperty(LineType);

            CColorProperty LineColor = new CColorProperty("LineColor", this, nameof(_lineColor));
            LineColor.Category = "Source";
            LineColor.DisplayName = nameof(LineColor);
            LineColor.IsVisible = false;
            this.addProperty(LineColor);
        }
        /// <summary>
        /// チャートのデフォルトの線スタイルの設定
        /// </summary>
        /// <param name="index">順序指標</param>
        public void DefineDefaultLineSettings(int index)
        {
            // index chooses which configured default style is used. The config gives the width as
            // an index, which LineWidthIndex2Width turns into a width, while color and type are
            // used as given.
            System.Windows.Media.Color color;
            int width;
            int type;
            ConfigBus.GetChartLineColor(index, out color, out width, out type);

            // Assigning through the public setters updates both the registered properties and the
            // fields.
            LineColor = color;
            LineWidth = ConfigBus.LineWidthIndex2Width(width);
            LineType = type;
        }
        public override bool isPropertySerializable(IProperty property)
        {
            // A property named IsVisible is always serialized, whatever the base rule says; every
            // other property falls back to the base decision.
            if (property.Name == "IsVisible")
            {
                return true;
            }
            return base.isPropertySerializable(property);
        }
        /// <summary>
        /// コンバータを取得する
        /// </summary>
        /// <returns>IChartDataConverter:コンバータ</returns>
        public rsk.Objects.Charts.IChartDataConverter getDataConverter()
        {
            // A converter resolved once keeps being returned even if DataConverterId changes
            // later, because that setter does not clear this cache.
            if (_dataConverter != null)
            {
                return _dataConverter;
            }
            // A blank or whitespace-only id means no converter: null is returned without sending
            // any query.
            if (string.IsNullOrWhiteSpace(_dataConverterId))
            {
                return null;
            }

            //コンバータIDからコンバータを探す
            CQuery q = new CQuery(4132, "ConverterId", _dataConverterId);
            // The answer is read from the query's Converter parameter after sendQuery returns, or
            // null when none is set. A null answer leaves the cache empty, so the next call
            // queries again.
            MessageBus.sendQuery(q);
            _dataConverter = q.getParameter<IChartDataConverter>("Converter", null);

            return _dataConverter;
        }
        /// <summary>
        /// ラインの色が定義されているか
        /// </summary>
        /// <returns>true:定義されている</returns>
        public bool IsLineColorDefined()
        {
            // Transparent white, the initial value of _lineColor, marks that no color was chosen.
            // Any other color counts as defined, including opaque white (A=255) and transparent
            // black.
            if (_lineColor.A == 0
            && _lineColor.R == 255
            && _lineColor.G == 255
            && _lineColor.B == 255)
            {
                return false;
            }
            return true;
        }



        public override object cloneSelf()
        {
            // Notifications are switched off while values are copied, so the clone raises no
            // change events during its own setup, and they are switched back on before returning.
            // The copied link still points at the original's object until
            // replaceClonePrototypeLinks redirects it.
            CChartDataSourceObject obj = base.cloneSelf() as CChartDataSourceObject;
            obj.IsChangeNotificationEnabled = false;
            obj.IsVisible = _isVisible;
            obj.Quantity = _quantity;
            obj.ChartName = _ChartName;
            obj.DataConverterId = _dataConverterId;
            obj.ChartSourceType = _chartSourceType;
            obj.LineColor = _lineColor;
            obj.LineWidth = _lineWidth;
            obj.LineType = _lineType;
            obj.LinkedObject = _linkedObject;
            obj.IsChangeNotificationEnabled = true;
            return obj;
        }

        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();
            // The link is replaced only when getObjectCast yields a scenario. It then points to
            // the scenario child whose ClonePrototypeObject is the currently linked object;
            // otherwise the link to the prototype's object is kept.
            var s = this.getObjectCast<IScenario>();
            if (s != null)
            {
                this.IsChangeNotificationEnabled = false;
                LinkedObject = s.getChildCast<IObject>(obj => (obj.ClonePrototypeObject == _linkedObject));
                this.IsChangeNotificationEnabled = true;
            }
        }

        #endregion
        #region プロパティ
        public IObject LinkedObject
        {
            get
            {
                return _linkedObject;
            }
            set
            {

                // Only the property is set here. Unlike most setters in this class, the field is
                // not also assigned directly.
                setPropertyValue("LinkedObject", value);

            }
        }

        public bool IsVisible
        {
            // The getter reads the property named IsVisible, while the setter also keeps the
            // inherited _isVisible field in step; cloneSelf reads that field.
            get { return getPropertyValue<bool>("IsVisible"); }
            set
            {
                setPropertyValue("IsVisible", value);
                _isVisible = value;
            }
        }
        /// <summary>
        /// チャートのY値に設定する物理量
        /// </summary>
        public string Quantity
        {
            get { return _quantity; }
            set { setPropertyValue("Quantity", value); _quantity = value; }
        }
        public string ChartName
        {
            get { return _ChartName; }
            set
            {
                // Uses the ref overload of setPropertyValue, which is handed the field itself
                // instead of the setter assigning it afterwards.
                setPropertyValue(ref _ChartName, value, "ChartName");
            }
        }
        public int ChartSourceType
        {
            get { return _chartSourceType; }
            set { setPropertyValue("ChartSourceType", value); _chartSourceType = value; }
        }
        public string DataConverterId
        {
            get { return _dataConverterId; }
            set { setPropertyValue("DataConverterId", value); }
        }

        public System.Windows.Media.Color LineColor
        {
            get { return _lineColor; }
            set { setPropertyValue("LineColor", value); _lineColor = value; }
        }
        /// <summary>
        /// 線の幅
        /// </summary>
        public double LineWidth
        {
            get { return _lineWidth; }
            set { setPropertyValue("LineWidth", value); _lineWidth = value; }
        }
        /// <summary>
        /// 線の種類
        /// </summary>
        public int LineType
        {
            get { return _lineType; }
            set { setPropertyValue("LineType", value); _lineType = value; }
        }
        #endregion
    }
}
