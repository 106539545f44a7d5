using System;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// An FDS VENT. Besides its XMin to ZMax box it has a separate point given by XYZ_X, XYZ_Y and
    /// XYZ_Z.
    /// </summary>
    public interface IFDSVent : IFDSObject, IObject, ICloneable // код:VENT (объект:VENT (811), 
    {        
        string SURF_ID { get; set; }    // поверхность, которая описывает в симуляциях фиксированный пожар (SURFACE_2)

        double SPREAD_RATE { get; set; }    // скорость распространения огня по поверхности (m/s) VENT.TXT

        // границы препятствия
        double XMin { get; set; }
        double XMax { get; set; }

        double YMin { get; set; }
        double YMax { get; set; }

        double ZMin { get; set; }
        double ZMax { get; set; }

        double XYZ_X { get; set; }
        double XYZ_Y { get; set; }
        double XYZ_Z { get; set; }
    }
}
