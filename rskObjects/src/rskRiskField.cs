using telrara.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Objects;
using telrara.Buses;


using System.Globalization;
using System.IO;
using rsk.Objects.Properties;


namespace rsk.Objects
{
    /// <summary>
    /// <para>Описание Поля полного риска для отображения в Рендере</para>
    /// </summary>
    public class rskRiskField : CObject, IRiskField
    {
    #region Поля
        /// <summary>
        /// Имя параметра, для которого создается сечения
        /// </summary>
        protected string _axisName = "PBZ";

        /// <summary>
        /// Значение по оси отвечающей за имя параметра, для которого создается сечения
        /// </summary>
        protected double _axisPosition = 1.75;

        /// <summary>
        /// Инвертировать ось
        /// </summary>
        protected bool _isInvertAxis = false;

        /// <summary>
        /// Имя рассчитываемого метрика
        /// </summary>
        protected string _quantity = "FireRisk";

        /// <summary>
        /// Использовать режим вершин в центре (смещение проекции на пол куба в положительную сторону)
        /// </summary>
        protected bool _isCellCentered = false;

        /// <summary>
        /// Входят ли точки на концах рассчетной области в рисование поля
        /// </summary>
        protected bool _isCornerClosed = false;

        /// <summary>
        /// Использовать автоматическое масштабирование
        /// </summary>
        protected bool _isAutoScale = false;

        /// <summary>
        /// Минимальное значение оси рассчитываемого параметра при рисовании
        /// </summary>
        protected double _axisMinValue = 0.0;

        /// <summary>
        /// Максимальное значение оси рассчитываемого параметра при рисовании
        /// </summary>
        protected double _axisMaxValue = 0.000001;

        /// <summary>
        /// Количество картинок рассчитанного параметра
        /// </summary>
        protected int _timeStepCount = 1;

      
        /// <summary>
        /// Угол поворота сцены вокруг оси OX в градусах
        /// </summary>
        protected double _angleOX = 0;

        /// <summary>
        /// Угол поворота сцены вокруг оси OZ в градусах
        /// </summary>
        protected double _angleOZ = 0;

        /// <summary>
        /// Показывать линейки, обозначающие координаты
        /// </summary>
        protected bool _isShowRulers = false;

      
        /// <summary>
        /// Адрес камеры по оси OX
        /// </summary>
        protected double _cameraShiftX = 0;

        /// <summary>
        /// Адрес камеры по оси OY
        /// </summary>
        protected double _cameraShiftY = 0;

        /// <summary>
        /// Адрес камеры по оси OZ
        /// </summary>
        protected double _cameraShiftZ = 0;


        /// <summary>
        /// Вероятность эвакуации.
        /// </summary>
        protected double _evacuationPossibility = Double.NaN;

        /// <summary>
        /// Удалять ли предыдущие файлы при выгрузке
        /// </summary>
        protected bool _isNeedDeleteOldFiles = true;

        /// <summary>
        /// Добавлять ли позицию к имени выгружаемого файла
        /// </summary>
        protected bool _isAddPositionToImageName = true;

        /// <summary>
        /// Нужно ли обновлять выгруженный SMV-файл
        /// </summary>
        protected bool _isNeedUpdateSMVFile = false;

        /// <summary>
        /// Подписи на срезах
        /// </summary>
        private List<IFDSSurfaceLabel> _labels = new List<IFDSSurfaceLabel>();

        /// <summary>
        /// Показывать метки (подписи) на картинках значений
        /// </summary>
        protected bool _isShowLabels = false;       

        /// <summary>
        /// Минимальное значение диапазона автомасштабирования
        /// </summary>
        protected double _axisMinAutoscaleValue = Double.NaN;

        /// <summary>
        /// Максимальное значение диапазона автомасштабирования
        /// </summary>
        protected double _axisMaxAutoscaleValue = Double.NaN;

        /// <summary>
        /// Допустимый индивидуальный риск
        /// </summary>
        protected double _individualRisk = Double.NaN;
        /// <summary>
        /// Нужно ли показывать цветовую шкалу
        /// </summary>
        protected bool _isShowColorBar = true;

    #endregion

    #region Инициализация

      

        /// <summary>
        /// Выполнить действия при инициализации
        /// </summary>
        public override void initialize()
        {
            // The base initialization runs first so that the inherited "Name" property exists
            // before its edit width is set. The risk field cannot be deleted by the user.
            base.initialize();
            setCanBeDeleted(false);

            // Вырегнять название свойства
            IProperty property = getProperty("Name");
            if (property != null)
                property.WidthEditField = 150;


            //Вероятность эвакуации
            CDoubleProperty propertyEvacuationPossibility = new CDoubleProperty("EvacuationPossibility", this, "_evacuationPossibility");
            // The evacuation probability is read-only and hidden in the editor. It holds NaN until
            // a value is assigned through EvacuationPossibility.
            propertyEvacuationPossibility.Category = "01_Evacuation";
            propertyEvacuationPossibility.DisplayName = "Pe";
            propertyEvacuationPossibility.IsReadOnly = true;
            propertyEvacuationPossibility.Format = "{0:0.###}";
            propertyEvacuationPossibility.IsVisible = false;
            addProperty(propertyEvacuationPossibility);

            //Индивидуальный риск
            CIndividualRiskProperty propertyIndividualRisk = new CIndividualRiskProperty("IndividualRisk", this, "_individualRisk");
            propertyIndividualRisk.Category = "01_Evacuation";
            propertyIndividualRisk.DisplayName = "Q";
            propertyIndividualRisk.IsReadOnly = true;

            addProperty(propertyIndividualRisk);

            //Использовать режим смещения проекции
            CBoolProperty propertyIsCellCentered = new CBoolProperty("IsCellCentered", this, "_isCellCentered");
            propertyIsCellCentered.DisplayName = "IsCellCentered";
            propertyIsCellCentered.Category = "01_Quantity";
            propertyIsCellCentered.IsVisible = false;
            addProperty(propertyIsCellCentered);
            propertyIsCellCentered = new CBoolProperty("IsAutoScale", this, "_isAutoScale");
            propertyIsCellCentered.DisplayName = "AutoScale";
            propertyIsCellCentered.Category = "02_Axis";
            // Toggling AutoScale in the editor switches AxisMinValue and AxisMaxValue between
            // editable and read-only.
            propertyIsCellCentered.setOnChangedByUser(onIsAutoScaleChanged);
            addProperty(propertyIsCellCentered);
            // The axis bounds default to 0 and 0.000001, so a new field never starts with an empty
            // range.
            CDoubleProperty propertyAxisMinValue = new CDoubleProperty("AxisMinValue", this, "_axisMinValue");
            propertyAxisMinValue.DisplayName = "MinValue";
            propertyAxisMinValue.Category = "02_Axis";
            addProperty(propertyAxisMinValue);
            CDoubleProperty propertyAxisMaxValue = new CDoubleProperty("AxisMaxValue", this, "_axisMaxValue");
            propertyAxisMaxValue.DisplayName = "MaxValue";
            propertyAxisMaxValue.Category = "02_Axis";
            addProperty(propertyAxisMaxValue);


            // Scene rotation angles are in degrees and appear under the export category.
            CDoubleProperty propertyAngle = new CDoubleProperty("AngleOX", this, "_angleOX");
            propertyAngle.DisplayName = "AngleOX";
            propertyAngle.Category = "03_Export";
            addProperty(propertyAngle);
            propertyAngle = new CDoubleProperty("AngleOZ", this, "_angleOZ");
            propertyAngle.DisplayName = "AngleOZ";
            propertyAngle.Category = "03_Export";

            addProperty(propertyAngle);
            // Camera shifts along X and Z are hidden and have no range set. Only the Y shift is
            // user-editable.
            CDoubleProperty propertyCameraShift = new CDoubleProperty("CameraShiftX", this, "_cameraShiftX");
            propertyCameraShift.DisplayName = "CameraShiftX";
            propertyCameraShift.Category = "04_Camera";
            propertyCameraShift.IsVisible = false;
            addProperty(propertyCameraShift);

            // The Y shift is edited with a slider limited to the range -1 to 1.
            propertyCameraShift = new CDoubleProperty("CameraShiftY", this, "_cameraShiftY");
            propertyCameraShift.DisplayName = "CameraShiftY";
            propertyCameraShift.Category = "04_Camera";
            propertyCameraShift.MinValue = -1;
            propertyCameraShift.MaxValue = 1;
            propertyCameraShift.EditorType = @"telraraBaseClasses, telrara.Controls.SliderPropertyEditorWithText";
            addProperty(propertyCameraShift);

            propertyCameraShift = new CDoubleProperty("CameraShiftZ", this, "_cameraShiftZ");
            propertyCameraShift.DisplayName = "CameraShiftZ";
            propertyCameraShift.Category = "04_Camera";
            propertyCameraShift.IsVisible = false;
            addProperty(propertyCameraShift);

            propertyIsCellCentered = new CBoolProperty("IsShowRulers", this, "_isShowRulers");
            propertyIsCellCentered.DisplayName = "Ruler";
            propertyIsCellCentered.Category = "05_Additional";
            addProperty(propertyIsCellCentered);

            propertyIsCellCentered = new CBoolProperty("IsShowLabels", this, "_isShowLabels");
            propertyIsCellCentered.DisplayName = "ValueLabels";
            propertyIsCellCentered.Category = "05_Additional";
            addProperty(propertyIsCellCentered);
            // This call comes after the axis bound properties are added, so their read-only state
            // matches _isAutoScale from the start. Called earlier, setPropertyReadOnly would find
            // no properties.
            onIsAutoScaleChanged(null);

       }
        /// <summary>
        /// Выполнить действия после загрузки
        /// </summary>
        public override void afterLoad()
        {
            base.afterLoad();
            // Field values are restored from the saved project before this point, so the read-only
            // state of the axis bounds is recomputed from the loaded _isAutoScale.
            onIsAutoScaleChanged(null);
        }

       

        /// <summary>
        /// Обработка события изменения свойства "использовать автоматическое масштабирование оси"
        /// </summary>
        /// <param name="args"></param>
        private void onIsAutoScaleChanged(object args)
        {
            // When auto scaling is on, the manual minimum and maximum are locked. When it is off,
            // they are editable again.
            setPropertyReadOnly("AxisMinValue", _isAutoScale);
            setPropertyReadOnly("AxisMaxValue", _isAutoScale);

            // The property editor is told to redraw so the changed read-only flags become visible.
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, this);
        }

    #endregion   // Инициализация

    #region IObject
        /// <summary>
        /// Является ли объект создаваемым
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Получить имя объекта по умолчанию
        /// </summary>
        public override string getDefaultName()
        {
            return LocalizerBus.getL("RiskField");
        }

        /// <summary>
        /// Привести объект к типу родителя. Возвращает объект, если это не возможно
        /// </summary>
        /// <param name="obj">Объект для приведения</param>
        /// <returns>Интерфейс родительского типа объекта, полученного в результате приведения</returns>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            // The parent of a risk field is the nearest scenario in the hierarchy.
            return obj.getObject<IScenario>();
        }


        /// <summary>
        /// Создать копию объекта
        /// </summary>
        public override object cloneSelf()
        {
            // Change notifications stay off while the copy is filled, so each assignment does not
            // broadcast separately. The labels, Pe, individual risk, IsCellCentered and
            // IsShowLabels are not copied here.
            IFDSSurface obj = base.cloneSelf() as IFDSSurface;
            obj.IsChangeNotificationEnabled = false;
            obj.FDSObjectId = FDSObjectId;
            obj.Quantity = _quantity;
            obj.TimeStepCount = _timeStepCount;
            obj.AxisMinValue = _axisMinValue;
            obj.AxisMaxValue = _axisMaxValue;
            obj.AxisName = _axisName;
            obj.SurfacePosition = _axisPosition;
            obj.AngleOX = _angleOX;
            obj.AngleOZ = _angleOZ;
            obj.IsAutoScale = _isAutoScale;
            obj.IsInvertAxis = _isInvertAxis;
            obj.IsShowRulers = _isShowRulers;
            obj.CameraShiftX = _cameraShiftX;
            obj.CameraShiftY = _cameraShiftY;
            obj.CameraShiftZ = _cameraShiftZ;
            obj.IsChangeNotificationEnabled = true;
            return obj;
        }
        /// <summary>
        /// Заменить ссылки на клонированные объекты после процесса клонирования. 
        /// Вызывается после клонирования всех объектов
        /// </summary>
        public override void replaceClonePrototypeLinks()
        {
            base.replaceClonePrototypeLinks();
            // This runs after every object is cloned, so both the prototype and this copy already
            // have their scenarios. It copies the prototype's rendered PNG slices into this
            // field's render directory.
            IFDSSurface prototype = ClonePrototypeObject as IFDSSurface;

            if (prototype == null)
                return;

            IScenario prototypeScenario = prototype.getObjectCast<IScenario>();

            if (prototypeScenario == null)
                return;

            string scenarioFile = prototypeScenario.FdsFileName;

            if (string.IsNullOrWhiteSpace(scenarioFile))
                return;

            // The source folder is the prototype scenario file's folder plus the render directory
            // name. For example, "C:\proj\a.fds" with RenderDirectory "0003_FireRisk_PBZ" gives
            // "C:\proj\0003_FireRisk_PBZ".
            string sourceSmvDirectory = Path.GetDirectoryName(scenarioFile) + "\\" + prototype.RenderDirectory;

            if (!Directory.Exists(sourceSmvDirectory))
            {
                // new - Unification old && new style
                sourceSmvDirectory = Path.GetDirectoryName(scenarioFile) + "\\" + prototype.RenderDirectoryOldStyle;
            }

            if (!Directory.Exists(sourceSmvDirectory))
                return;

            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario == null)
                return;
            
            string targetScenarioFile = scenario.FdsFileName;
            if (string.IsNullOrWhiteSpace(targetScenarioFile))
                return;

            // Only PNG files directly in the folder are copied. Subfolders are ignored.
            string[] sourceFiles = Directory.GetFiles(sourceSmvDirectory, "*.png");
            if (sourceFiles.Length == 0)
                return;

            string targetDirectory = Path.GetDirectoryName(targetScenarioFile) + "\\" + RenderDirectory;
            if (!Directory.Exists(targetDirectory))
            {
                // A failure to create the folder is swallowed. Each later copy then fails and is
                // swallowed too, so cloning itself never throws here.
                try
                {
                    Directory.CreateDirectory(targetDirectory);
                }
                catch (System.Exception)
                {

                }
            }

            foreach (string sourceFile in sourceFiles)
            {
                string targetFile = targetDirectory + "\\" + Path.GetFileName(sourceFile);

                try
                {
                    // Existing files with the same name in the target are overwritten.
                    File.Copy(sourceFile, targetFile, true);
                }
                catch (System.Exception)
                {

                }
            }

        }
    #endregion   // IObject

    #region IFDSSurface
        /// <summary>
        /// Получить директорию по умолчанию для картинок
        /// </summary>
        /// <returns></returns>

        public string getDefaultRenderDirectory()
        {
            // The name is scenario NumericID padded to four digits, then quantity and axis name.
            // For example, ID 7 with "FireRisk" and "PBZ" gives "0007_FireRisk_PBZ". Without a
            // scenario the result starts with "_".
            string dir = "";

            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
                dir += scenario.NumericID.ToString("0000");

            dir += "_" + _quantity + "_" + _axisName;
            return dir;
        }

        /// <summary>
        /// Получить директорию по умолчанию для картинок OldStyle
        /// </summary>
        /// <returns></returns>
        public string getDefaultRenderDirectoryOldStyle()
        {
            // Same pattern as the default directory, but the scenario's display name is used in
            // place of its numeric ID.
            string dir = "";

            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
                dir += scenario.getName();

            dir += "_" + _quantity + "_" + _axisName;
            return dir;
        }

        /// <summary>
        /// Получить часть имени к имени выгружаемого файла
        /// </summary>
        /// <returns></returns>
        public string getFileSuffix()
        {
            string suff = "";

            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario != null)
                suff += scenario.NumericID.ToString("0000");

            // The position is formatted with invariant culture so the decimal separator is always
            // a dot. For example, "0007_FireRisk_PBZ_1.75".
            suff = suff + "_" + _quantity + "_" + _axisName + "_" + _axisPosition.ToString("0.00", CultureInfo.InvariantCulture);

            return suff;
        }

        /// <summary>
        /// Использовать настройки 3d-сечения (про диапазон времени)
        /// </summary>
        /// <returns></returns>
        public bool isUsePeriod()
        {
            // no realization
            return false;
        }

        /// <summary>
        /// Использовать пользовательский диапазон времени
        /// </summary>
        /// <returns></returns>
        public bool isUseUser()
        {
            // no realization
            return false;
        }

        /// <summary>
        /// Использовать заданные моменты времени
        /// </summary>
        /// <returns></returns>
        public bool isUseGivenTime()
        {
            // no realization
            return false;
        }
        /// <summary>
        /// Добавить подпись на срез
        /// </summary>
        /// <param name="label">Подпись</param>
        public void addLabel(IFDSSurfaceLabel label)
        {
            // Null labels are ignored, so the list never holds null.
            if (label == null)
                return;

            _labels.Add(label);
        }
        /// <summary>
        /// Удалить все подписи на срезе
        /// </summary>
        public void removeAllLabels()
        {
            _labels.Clear();
        }
        /// <summary>
        /// Получить все подписи на срез
        /// </summary>
        public IFDSSurfaceLabel[] getLabels()
        {
            // A new array is returned, so changing it does not alter the stored labels.
            return _labels.ToArray();
        }

        /// <summary>
        /// Является ли объект видимым
        /// </summary>
        /// <returns></returns>
        public override bool isVisible()
        {
            // Inside a scenario, visibility follows only the scenario's IsUseRiskField flag. The
            // base rule applies only when there is no scenario.
            IScenario scenario = this.getObjectCast<IScenario>();
            if (scenario == null)
                return base.isVisible();

            return scenario.IsUseRiskField;
        }

        #region new

        public void UpdateMaxParameterValueIsNaN()
        {
            throw new System.NotImplementedException();
        }

        public void UpdateMaxParameterValue()
        {
            throw new System.NotImplementedException();
        }

        private double _MaxParameterValue = double.NaN;
        #endregion    // new
        
    #endregion   //IFDSSurface

    #region Свойства
        #region IFDSSurface
        /// <summary>
        /// Аббревиатура объекта в файле FDS(&SF)
        /// </summary>
        public string FDSObjectId
        {
            // The FDS identifier is the object's Name. Setting it renames the object through the
            // property system.
            get
            {
                return _name;
            }
            set
            {
                setPropertyValue("Name", value);
            }
        }

        /// <summary>
        /// Имя файла, в котором хранится сечение
        /// </summary>
        public string SF_FileName
        {
            get
            {
                return string.Empty;
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }
            /// <summary>
            /// Имя рассчитываемого метрика
            /// </summary>
            public string Quantity
            {
                get
                {
                    return _quantity;
                }
                set
                {
                    _quantity = value;
                }
            }


            /// <summary>
            /// Краткое имя Quantity
            /// </summary>
            public string SMV_Short_Quantity
            {
                get
                {
                    // The short quantity is the same value as Quantity, and writing it changes
                    // Quantity.
                    return Quantity;
                }
                set
                {
                    Quantity = value;
                }
            }
            /// <summary>
            /// Имя единицы измерения рассчитываемого метрика
            /// </summary>
            public string SMV_Unit
            {
                get
                {
                    throw new System.NotImplementedException();
                }
                set
                {
                    throw new System.NotImplementedException();
                }
            }
            public string SPEC_ID
            {
                get
                {
                    throw new System.NotImplementedException();
                }
                set
                {
                    throw new System.NotImplementedException();
                }
            }
            /// <summary>
            /// Имя параметра, для которого создается сечения
            /// </summary>
            public string AxisName
            {
                get
                {
                    return _axisName;
                }
                set
                {
                    _axisName = value;
                }
            }
            /// <summary>
            /// Значение по оси отвечающей за имя параметра, для которого создается сечения
            /// </summary>
            public double SurfacePosition
            {
                get
                {
                    return _axisPosition;
                }
                set
                {
                    _axisPosition = value;
                }
            }
            /// <summary>
            /// Инвертировать ось
            /// </summary>
            public bool IsInvertAxis
            {
                get
                {
                    return _isInvertAxis;
                }
                set
                {
                    _isInvertAxis = value;
                }
            }
            /// <summary>
            /// Использовать режим вершин в центре (смещение проекции на пол куба в положительную сторону)
            /// </summary>
            public bool IsCellCentered
            {
                get
                {
                    return _isCellCentered;
                }
                set
                {
                    setPropertyValue("IsCellCentered", value);
                }
            }
            /// <summary>
            /// Использовать автоматическое масштабирование
            /// </summary>
            public bool IsAutoScale
            {
                get
                {
                    return _isAutoScale;
                }
                set
                {
                    // The property is updated first, then the field, then the read-only state of
                    // the axis bounds is refreshed from the new value.
                    setPropertyValue("IsAutoScale", value);
                    _isAutoScale = value;
                    onIsAutoScaleChanged(null);
                }
            }
            /// <summary>
            /// Минимальное значение оси рассчитываемого параметра при рисовании
            /// </summary>
            public double AxisMinValue
            {
                get
                {
                    return _axisMinValue;
                }
                set
                {
                    setPropertyValue("AxisMinValue", value);
                    _axisMinValue = value;
                }
            }
            /// <summary>
            /// Максимальное значение оси рассчитываемого параметра при рисовании
            /// </summary>
            public double AxisMaxValue
            {
                get
                {
                    return _axisMaxValue;
                }
                set
                {
                    setPropertyValue("AxisMaxValue", value);
                    _axisMaxValue = value;
                }
            }
            /// <summary>
            /// Количество картинок рассчитанного параметра
            /// </summary>
            public int TimeStepCount
            {
                get
                {
                    return _timeStepCount;
                }
                set
                {
                    setPropertyValue("TimeStepCount", value);
                    _timeStepCount = value;
                }
            }
            
            /// <summary>
            /// Смещение со времени начала выгрузки со значением периода
            /// </summary>
            public double ExportPeriod
            {
                // The export period is always 30. Assigned values are discarded.
                get
                {
                    return 30;
                }
                set
                {
                }
            }
            /// <summary>
            /// Имя директории для хранения рассчитанных изображений
            /// </summary>
            public string RenderDirectory
            {
                get
                {
                    // The directory is always derived from scenario ID, quantity and axis name,
                    // and the setter ignores its value. Changing any of those three moves where
                    // images are looked up.
                    return getDefaultRenderDirectory();
                }
                set
                {
                    // nothing
                }
            }

            public string RenderDirectoryOldStyle
            {
                get
                {
                    // The old-style name is derived from the scenario name. Renaming the scenario
                    // changes this path.
                    return getDefaultRenderDirectoryOldStyle();
                }
                set
                {
                    // nothing
                }
            }

            /// <summary>
            /// Угол поворота сцены вокруг оси OX в градусах
            /// </summary>
            public double AngleOX
            {
                get
                {
                    return _angleOX;
                }
                set
                {
                    setPropertyValue("AngleOX", value);
                    _angleOX = value;
                }
            }
            /// <summary>
            /// Угол поворота сцены вокруг оси OZ в градусах
            /// </summary>
            public double AngleOZ
            {
                get
                {
                    return _angleOZ;
                }
                set
                {
                    setPropertyValue("AngleOZ", value);
                    _angleOZ = value;
                }
            }
            /// <summary>
            /// Показывать линейки, обозначающие координаты
            /// </summary>
            public bool IsShowRulers
            {
                get
                {
                    return _isShowRulers;
                }
                set
                {
                    setPropertyValue("IsShowRulers", value);
                    _isShowRulers = value;
                }
            }
            /// <summary>
            /// Показывать сенсоры
            /// </summary>
            public bool IsShowSensors
            {
                get
                {
                    // Sensors and the time bar are never shown for a risk field. Their setters
                    // ignore the value.
                    return false;
                }
                set
                {
                }
            }
            /// <summary>
            /// Показывать полосу времени
            /// </summary>
            public bool IsShowTimeBar
            {
                get
                {
                    return false;
                }
                set
                {
                    
                }
            }
            /// <summary>
            /// Адрес камеры по оси OX
            /// </summary>
            public double CameraShiftX
            {
                get
                {
                    return _cameraShiftX;
                }
                set
                {
                    setPropertyValue("CameraShiftX", value);
                    _cameraShiftX = value;
                }
            }
            /// <summary>
            /// Адрес камеры по оси OY
            /// </summary>
            public double CameraShiftY
            {
                get
                {
                    return _cameraShiftY;
                }
                set
                {
                    setPropertyValue("CameraShiftY", value);
                    _cameraShiftY = value;
                }
            }
            /// <summary>
            /// Адрес камеры по оси OZ
            /// </summary>
            public double CameraShiftZ
            {
                get
                {
                    return _cameraShiftZ;
                }
                set
                {
                    setPropertyValue("CameraShiftZ", value);
                    _cameraShiftZ = value;
                }
            }

            /// <summary>
            /// Вероятность эвакуации
            /// </summary>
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

            /// <summary>
            /// Индивидуальный риск
            /// </summary>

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

            /// <summary>
            /// Нужно ли обновлять выгруженный SMV-файл
            /// </summary>
            public bool IsNeedUpdateSMVFile
            {
                get
                {
                    return _isNeedUpdateSMVFile;
                }
                set
                {
                    _isNeedUpdateSMVFile = value;
                }
            }            
      
            /// <summary>
            /// Удалять ли предыдущие файлы при выгрузке
            /// </summary>
            public bool IsNeedDeleteOldFiles
            {
                get
                {
                    return _isNeedDeleteOldFiles;
                }
                set
                {
                    _isNeedDeleteOldFiles = value;
                }
            }

            /// <summary>
            /// Добавлять ли позицию к имени выгружаемого файла
            /// </summary>
            public bool IsAddPositionToImageName
            {
                get
                {
                    return _isAddPositionToImageName;
                }
                set
                {
                    _isAddPositionToImageName = value;
                }
            }

        /// <summary>
        /// Показывать подписи со значениями поля на картинках
        /// </summary>
            public bool IsShowLabels
            {
                get
                {
                    return _isShowLabels;
                }
                set
                {
                    setPropertyValue("IsShowLabels", value);
                    _isShowLabels = value;
                }
            }

            

            /// <summary>
            /// Минимальное значение диапазона автомасштабирования оси рассчитываемого параметра при рисовании
            /// </summary>
            public double AxisMinAutoscaleValue
            {
                get
                {
                    return _axisMinAutoscaleValue;
                }
                set
                {
                    _axisMinAutoscaleValue = value;
                }
            }
            /// <summary>
            /// Максимальное значение диапазона автомасштабирования оси рассчитываемого параметра при рисовании
            /// </summary>
            public double AxisMaxAutoscaleValue
            {
                get
                {
                    return _axisMaxAutoscaleValue;
                }
                set
                {
                    _axisMaxAutoscaleValue = value;
                }
            }

            /// <summary>
            /// Нужно ли показывать цветовую шкалу
            /// </summary>
            public bool IsShowColorBar
            {
                get
                {
                    return _isShowColorBar;
                }
                set
                {
                    _isShowColorBar = value;
                }
            }

            /// <summary>
            /// Максимальное значение оси рассчитанного параметра
            /// </summary>
            public double MaxParameterValue { get => _MaxParameterValue;
                // The setter goes through the generic setPropertyValue, which receives the backing
                // field by reference.
                set => setPropertyValue<double>(ref _MaxParameterValue, value, "MaxParameterValue"); }

            private int _IsolineThickness = 5;
           
            public int IsolineThickness { get => _IsolineThickness;
                set => _IsolineThickness = value; }

            public bool IsClip
            {
                // Clipping is always on. Assigned values are discarded.
                get
                {
                    return true;
                }
                set
                {

                }
            }

            public List<double> AtGivenTime
            {
                get
                {
                    throw new System.NotImplementedException();
                }
                set
                {
                    throw new System.NotImplementedException();
                }
            }

            public int SLCFIndex
            {
                get
                {
                    throw new System.NotImplementedException();
                }
                set
                {
                    throw new System.NotImplementedException();
                }
            }

            public bool IsIsolineVisible => false;

            #endregion
    #endregion   //Свойства
    }
}
