using System;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// An FDS SURF entry with burning parameters. The units in the trailing comments follow FDS
    /// input.
    /// </summary>
    public interface IFDSSurf : IFDSObject, IObject, ICloneable // код:OBST (объект:OBST (препятствие), ID (Имя), XB (границы), RGB (цвет), SURF_ID (поверхность)
    {
        // from FDSSURFInfo

        // Параметры конфигурации горения горючего покрытия.
        double SPREAD_RATE { get; set; }    // скорость распространения огня по поверхности (m/s) 
        double VOLUME_FLOW { get; set; }    // начальная скорость V0 (??? m/s) — коэффициент пропорциональности между коэффициентом полноты сгорания и скоростью горения. Подробнее см. руководство стр 101.
        double HRRPUA { get; set; }         // тепловыделение на единицу площади сгорания (kW/m2)
        double TMP_FRONT { get; set; }      // температура начала горения (°C)
        double MLRPUA { get; set; }         // коэффициент активизации горения (g/s) на единицу площади (kg/s*m2)

        /// <summary>
        /// Refers to a material by its id, as in FDS input.
        /// </summary>
        string MATL_ID { get; set; }

    }
}
