using System;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// An FDS OBST obstacle. It has its own ID in addition to the inherited FDSObjectId.
    /// </summary>
    public interface IFDSObst : IFDSObject, IObject, ICloneable // код:OBST (объект:OBST (препятствие), ID (Имя), XB (границы), RGB (цвет), SURF_ID (поверхность)
    {
        // from FDSOBSTInfo
        string ID { get; set; }

        double SPREAD_RATE { get; set; }    // скорость распространения огня по поверхности (m/s) 

        // границы препятствия
        double XMin { get; set; }
        double XMax { get; set; }

        double YMin { get; set; }
        double YMax { get; set; }

        double ZMin { get; set; }
        double ZMax { get; set; }

        // поверхность, которая описывает в симуляциях фиксированный пожар (SURFACE_2).
        string SURF_ID { get; set; }

    }
}
