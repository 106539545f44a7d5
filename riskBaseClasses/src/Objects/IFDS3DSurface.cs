using System;
using System.Collections.Generic;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// A 3D slice of an FDS quantity. It holds field bounds, per-axis slice positions, palette
    /// range, export timing, Smokeview options and the geometry of an arbitrary slice plane. It
    /// repeats most IFDSSurface members but does not derive from it.
    /// </summary>
    public interface IFDS3DSurface : IFDSObject, IObject, ICloneable // код:SURF (объект:SURFЯ GRID (сетка), SF_FILE (имя файла) 
    {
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

        // Границы поля
        double XMin { get; set; }
        double YMin { get; set; }
        double ZMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
        double ZMax { get; set; }


        // Положение сечения
        string SurfacePositionForFileName { get; }
        /// <summary>
        /// Position and visibility are kept separately for X, Y and Z. IFDSSurface has one AxisName
        /// and one SurfacePosition instead.
        /// </summary>
        double SurfacePositionX { get; set; }
        double SurfacePositionY { get; set; }
        double SurfacePositionZ { get; set; }
        bool SurfaceVisibleX { get; set; }
        bool SurfaceVisibleY { get; set; }
        bool SurfaceVisibleZ { get; set; }


        // Настройки палитры
        
        bool IsInvertAxis { get; set; }
        /// <summary>
        /// Manual limits and autoscale limits are stored as two separate pairs.
        /// </summary>
        bool IsAutoScale { get; set; }
        double AxisMinValue { get; set; }
        double AxisMinAutoscaleValue { get; set; }
        double AxisMaxValue { get; set; }
        double AxisMaxAutoscaleValue { get; set; }

        // Кадры, Параметры времени экспорта с симуляции
        int TimeStepCount { get; set; }

        double ExportPeriod { get; set; }

        /// <summary>
        /// Export times can come from ExportPeriod, a user choice or the AtGivenTime list. These
        /// checks tell which one applies.
        /// </summary>
        bool isUsePeriod();
        bool isUseUser();
        bool isUseGivenTime();

        List<double> AtGivenTime { get; set; }

        string RenderDirectory { get; set; }
        double AngleOX { get; set; }
        double AngleOZ { get; set; }



        // Только SMV настройки
        bool IsShowRulers { get; set; }
        bool IsShowSensors { get; set; }
        bool IsClip { get; set; }
        bool IsShowTimeBar { get; set; }
        bool IsShowColorBar { get; set; }
        int IsolineThickness { get; set; }
        double CameraShiftX { get; set; }
        double CameraShiftY { get; set; }
        double CameraShiftZ { get; set; }
        bool IsNeedUpdateSMVFile { get; set; }
        bool IsNeedDeleteOldFiles { get; set; }
        bool IsAddPositionToImageName { get; set; }
        bool IsShowLabels { get; set; }

        // Расположение данных в ячейках сетки FDS: в углах сетки или в центре
        bool IsCellCentered { get; set; }

        // Индекс среза
        int SLCFIndex { get; set; }


        /// <summary>
        /// A plain string naming how the slice plane is placed. IsOrthogonalMethod,
        /// IsByPointAndTwoPointsMethod and IsThreePointsMethod test it.
        /// </summary>
        string GSliceMethod { get; set; }
        /// <summary>
        /// Fills all five placement values at once through out parameters.
        /// </summary>
        void GetGSlicePosition(out double GSlicePositionX, out double GSlicePositionY, out double GSlicePositionZ, out double GSliceAzimuth, out double GSliceElevation);
        double GSlicePositionX { get; set; }
        double GSlicePositionY { get; set; }
        double GSlicePositionZ { get; set; }
        double GSliceAzimuth { get; set; }                 // Азимут - угол против часовой стрелки со стороны положительных направлений осей Y и Z
        double GSliceElevation { get; set; }               // Угол возвышения - угол от горизонтальной плоскости по направлению к оси Z ( от -90 до 90 градусов )

        /// <summary>
        /// Three points, each given as X, Y and Z. They are used by the point-based placements.
        /// </summary>
        double GSlicePoint1X { get; set; }
        double GSlicePoint1Y { get; set; }
        double GSlicePoint1Z { get; set; }
        double GSlicePoint2X { get; set; }
        double GSlicePoint2Y { get; set; }
        double GSlicePoint2Z { get; set; }
        double GSlicePoint3X { get; set; }
        double GSlicePoint3Y { get; set; }
        double GSlicePoint3Z { get; set; }

        /// <summary>
        /// Read-only.
        /// </summary>
        bool IsIsolineVisible { get; }


        bool IsOrthogonalMethod();
        bool IsByPointAndTwoPointsMethod();
        bool IsThreePointsMethod();
    }
}
