using System;
using System.Collections.Generic;
using telrara.Objects;

namespace rsk.Objects
{

    // Информация о поверхности поля FDS
    public interface IFDSSurface : IFDSObject, IObject, ICloneable // код:SURF (объект:SURFЯ GRID (сетка), SF_FILE (имя файла) 
    {
        /// <summary>
        /// Labels are added one at a time but can only be removed all together.
        /// </summary>
        void addLabel(IFDSSurfaceLabel label);
        void removeAllLabels();
        IFDSSurfaceLabel[] getLabels();
        string getFileSuffix();

        // Имя SF файла
        string SF_FileName { get; set; }

        // Имя физической величины binaryOutput
        string Quantity { get; set; }

        string SMV_Short_Quantity { get; set; }

        string SMV_Unit { get; set; }

        // ID спецификации реакции горения
        string SPEC_ID { get; set; }

        // Координатная ось
        string AxisName { get; set; }

        /// <summary>
        /// Position along the single axis named by AxisName.
        /// </summary>
        double SurfacePosition { get; set; }

        /// <summary>
        /// Manual limits and autoscale limits are stored as two separate pairs.
        /// </summary>
        bool IsInvertAxis { get; set; }
        bool IsAutoScale { get; set; }
        double AxisMinValue { get; set; }
        double AxisMinAutoscaleValue { get; set; }
        double AxisMaxValue { get; set; }
        double AxisMaxAutoscaleValue { get; set; }

        // Кадры, Параметры времени экспорта с симуляции
        int TimeStepCount { get; set; }

        // Период в секундах, через которое будут сохраняться графики
        double ExportPeriod { get; set; }


        /// <summary>
        /// Export times can come from ExportPeriod, a user choice or AtGivenTime. These checks tell
        /// which applies.
        /// </summary>
        bool isUsePeriod();
        bool isUseUser();
        bool isUseGivenTime();

        // Проводит обновление свойства MaxParameterValueIsNaN
        void UpdateMaxParameterValueIsNaN();
        // Проводит обновление свойства MaxParameterValue, вызывает обновление MaxParameterValueIsNaN.
        void UpdateMaxParameterValue();

        //Указанные времена
        List<double> AtGivenTime { get; set; }

        /// <summary>
        /// The old-style render directory is kept alongside RenderDirectory as a separate path.
        /// </summary>
        string RenderDirectory { get; set; }
        string RenderDirectoryOldStyle { get; set; }

        double AngleOX { get; set; }
        double AngleOZ { get; set; }



        // Только SMV настройки
        bool IsShowRulers { get; set; }
        bool IsShowSensors { get; set; }
        bool IsClip { get; set; }
        bool IsShowTimeBar { get; set; }
        bool IsShowColorBar { get; set; }

        // Значение для auto-scale от 0 до 1
        double MaxParameterValue { get; set; }

        int IsolineThickness { get; set; }

        double CameraShiftX { get; set; }
        double CameraShiftY { get; set; }
        double CameraShiftZ { get; set; }

        //Необходимость обновить список срезов в файле 3dsmv
        bool IsNeedUpdateSMVFile { get; set; }
        //Необходимость удалить файлы
        bool IsNeedDeleteOldFiles { get; set; }
        // Добавлять позицию среза к наименованию картнки
        bool IsAddPositionToImageName { get; set; }

        // Показывать лэйблы на срезе
        bool IsShowLabels { get; set; }

        // Расположение данных в ячейках сетки FDS: в углах сетки или в центре
        //0 (value 256): data is recorded at one of the cell corners. [VertCentered]
        //1 (value 512): data is recorded at cell centers. [CellCentered]
        bool IsCellCentered { get; set; }


        // Индекс среза, устанавливается для BLOCK, 3D даные  и для 3DSMV
        int SLCFIndex { get; set; }

        /// <summary>
        /// Read-only.
        /// </summary>
        bool IsIsolineVisible { get; }
    }
}
