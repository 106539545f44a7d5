/*
 * Abstract base for objects that show evacuation results. initialize registers the timing, flow
 * and head-count fields as read-only properties, labelled with localized units of seconds or
 * persons per second and shown with at most two decimals. Each public setter calls
 * setPropertyValue and then writes the field, so the property layer and the field stay in step.
 * DataSourceId and PFName are two views of the object's name, and cloneSelf copies every
 * registered property by name onto the new object with change notifications off.
 */
using System;
using telrara.Buses;
using telrara.Objects;
using rsk.Objects;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using telrara.Common;
namespace rsk.Objects
{
    public abstract class rskPFObject : CObject, IPFObject
    {
        #region 封印プロパティ
        /// <summary>
        /// Both evacuation times start as NaN until a result is assigned, while the other results
        /// start at 0.
        /// </summary>
        protected double _startEvacuationTime = Double.NaN;
        protected double _evacuationTime = Double.NaN;

        /// <summary>
        /// Plain field with accessors: it is not registered in initialize and its setter bypasses
        /// setPropertyValue, so it is not among the properties this class registers for cloneSelf
        /// to copy.
        /// </summary>
        protected double _startEvacuationTimePeopleTime = Double.NaN;
        public double StartEvacuationTimePeopleTime { get { return this._startEvacuationTimePeopleTime; } set { this._startEvacuationTimePeopleTime = value; } }
        #endregion

        #region メンバ
        /// <summary>
        /// 床の配置順
        /// </summary> 
        protected int _floorIndex = 0;
        /// <summary>階名</summary>
        protected string _floorName;
        /// <summary>最初の避難者通過時間</summary>
        protected double _firstPeopleTime = 0;
        /// <summary>最後の避難者通過時間</summary>
        protected double _lastPeopleTime = 0;
        /// <summary>平均流量</summary>
        protected double _meanFlowRate = 0;
        /// <summary>総避難者人数</summary>
        protected int _totalPeopleCount = 0;
        #endregion

        #region 初期化
        public override void initialize()
        {
            base.initialize();

            //最初の避難者通過時間
            var FirstPeopleTime = new CConvertibleUnitOfMeasurementProperty("FirstPeopleTime", this, nameof(_firstPeopleTime));
            FirstPeopleTime.DisplayName = nameof(FirstPeopleTime);
            FirstPeopleTime.Category = "03_Evacuation";
            FirstPeopleTime.IsReadOnly = true;
            // "{0:0.##}" shows at most two decimals and drops trailing zeros: 3.0 prints as 3,
            // 12.5 as 12.5 and 1.234 as 1.23.
            FirstPeopleTime.Format = "{0:0.##}";
            FirstPeopleTime.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(FirstPeopleTime);
            //最後の避難者通過時間
            CConvertibleUnitOfMeasurementProperty LastPeopleTime = new CConvertibleUnitOfMeasurementProperty("LastPeopleTime", this, nameof(_lastPeopleTime));
            LastPeopleTime.DisplayName = nameof(LastPeopleTime);
            LastPeopleTime.Category = "03_Evacuation";
            LastPeopleTime.IsReadOnly = true;
            LastPeopleTime.Format = "{0:0.##}";
            LastPeopleTime.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(LastPeopleTime);
            //平均流量
            CDoubleProperty MeanFlowRate = new CDoubleProperty("MeanFlowRate", this, nameof(_meanFlowRate));
            MeanFlowRate.DisplayName = nameof(MeanFlowRate);
            MeanFlowRate.Category = "03_Evacuation";
            MeanFlowRate.IsReadOnly = true;
            MeanFlowRate.Format = "{0:0.##}";
            MeanFlowRate.MeasureUnit = LocalizerBus.getL("MeasureUnitPersPerSecond");
            addProperty(MeanFlowRate);
            //総避難者人数
            CIntProperty TotalPeopleCount = new CIntProperty("TotalPeopleCount", this, nameof(_totalPeopleCount));
            TotalPeopleCount.DisplayName = nameof(TotalPeopleCount);
            TotalPeopleCount.Category = "03_Evacuation";
            TotalPeopleCount.IsReadOnly = true;
            addProperty(TotalPeopleCount);
            //避難時間
            CConvertibleUnitOfMeasurementProperty EvacuationTime = new CConvertibleUnitOfMeasurementProperty("EvacuationTime", this, nameof(_evacuationTime));
            EvacuationTime.DisplayName = nameof(EvacuationTime);
            // Evacuation and start times go in category 01_Evacuation, apart from the passing-time
            // and flow results in 03_Evacuation.
            EvacuationTime.Category = "01_Evacuation";
            EvacuationTime.IsReadOnly = true;
            EvacuationTime.Format = "{0:0.##}";
            EvacuationTime.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(EvacuationTime);
            //避難開始時間
            CConvertibleUnitOfMeasurementProperty StartEvacuationTime = new CConvertibleUnitOfMeasurementProperty("StartEvacuationTime", this, nameof(_startEvacuationTime));
            StartEvacuationTime.DisplayName = nameof(StartEvacuationTime);
            StartEvacuationTime.Category = "01_Evacuation";
            StartEvacuationTime.IsReadOnly = true;
            StartEvacuationTime.Format = "{0:0.##}";
            StartEvacuationTime.MeasureUnit = LocalizerBus.getL("MeasureUnitSeconds");
            addProperty(StartEvacuationTime);
        }
        public override object cloneSelf()
        {
            IObject obj = base.cloneSelf() as IObject;
            // Notifications are off while values are copied, so the clone raises no change events
            // during its setup, and they are switched back on before returning.
            obj.IsChangeNotificationEnabled = false;
            //プロパティのクローン。最初のプロパティのクラスを新規作成し、それに前のプロパティから得た値をセットする。
            foreach (IProperty p in getProperties())
            {
                //指定したプロパティの値をセット
                obj.setPropertyValue(p.Name, p.getValueAsObject());
            }
            obj.IsChangeNotificationEnabled = true;
            return obj;
        }

        #endregion

        #region プロパティ
        public string DataSourceId
        {
            get
            {
                // Reads the inherited _name directly but writes through the Name property, in the
                // same way as PFName.
                return _name;
            }
            set
            {
                setPropertyValue("Name", value);
            }
        }
        /// <summary>
        /// 床の配置順
        /// </summary>
        public int FloorIndex
        {
            get { return _floorIndex; }
            // initialize in this class registers no property of this name, and the field is still
            // written directly after setPropertyValue.
            set { setPropertyValue("FloorIndex", value); _floorIndex = value; }
        }
        /// <summary>階名</summary>
        public string FloorName 
        {
            get { return _floorName; }
            set { setPropertyValue("FloorName", value); _floorName = value; } 
        }
        /// <summary>最初の避難者通過時間</summary>
        public double FirstPeopleTime
        {
            get { return _firstPeopleTime; }
            set { setPropertyValue("FirstPeopleTime", value); _firstPeopleTime = value; }
        }
        /// <summary>最後の避難者通過時間</summary>
        public double LastPeopleTime
        {
            get { return _lastPeopleTime; }
            set { setPropertyValue("LastPeopleTime", value); _lastPeopleTime = value; }
        }
        /// <summary>平均流量</summary>
        public double MeanFlowRate
        {
            get { return _meanFlowRate; }
            set { setPropertyValue("MeanFlowRate", value); _meanFlowRate = value; }
        }
        /// <summary>総避難者人数</summary>
        public int TotalPeopleCount
        {
            get { return _totalPeopleCount; }
            set { setPropertyValue("TotalPeopleCount", value); _totalPeopleCount = value; }
        }

        public string PFName
        {
            get
            {
                return this._name;
            }
            // Writing PFName renames the object through the Name property; PFName and DataSourceId
            // always read the same value.
            set { setPropertyValue("Name", value); }
        }
        //避難時間
        public double EvacuationTime
        {
            get { return _evacuationTime; }
            set { setPropertyValue("EvacuationTime", value); _evacuationTime = value; }
        }
        //避難開始時間
        public double StartEvacuationTime
        {
            get { return _startEvacuationTime; }
            set { setPropertyValue("StartEvacuationTime", value); _startEvacuationTime = value; }
        }
        #endregion
    }
}
