/*
 * Extends IReportImage with a linked object and a frame time held as a double.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IReportPathfinderScreenshot : IOrderedObject, IObject, ICloneable, IReportImage
    {
        IObject LinkedObject { get; set; }
        double FrameTime { get; set; }
    }
}
