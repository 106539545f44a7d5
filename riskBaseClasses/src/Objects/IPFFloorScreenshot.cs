using telrara.Objects;
using System;
using System.Collections.Generic;

namespace rsk.Objects
{
    /// <summary>
    /// Camera view of a PathFinder floor for screenshots: centre, field of view, a cut box and
    /// export timing.
    /// </summary>
    public interface IPFFloorScreenshot : IObject, ICloneable, IOrderedObject
    {
        // Позиция центра в текущем масштабе
        double CenterX { get; set; }
        double CenterY { get; set; }

        //Позиция камеры
        double Fov { get; set; }

        //Область отсеивания
        double CutBoxMinX { get; set; }
        /// <summary>
        /// The cut box is given as a minimum and maximum for each axis.
        /// </summary>
        double CutBoxMaxX { get; set; }
        double CutBoxMinY { get; set; }
        double CutBoxMaxY { get; set; }
        double CutBoxMinZ { get; set; }
        double CutBoxMaxZ { get; set; }

        // Максимальное время расчета
        double MaxTime { get; set; }


        // Кадры, Параметры времени экспорта с симуляции
        int TimeStepCount { get; set; }

        double ExportPeriod { get; set; }

        /// <summary>
        /// The same export-time checks as on surfaces.
        /// </summary>
        bool isUsePeriod();
        bool isUseUser();
        bool isUseGivenTime();

        //Указанные времена
        List<double> AtGivenTime { get; set; }

    }
}
