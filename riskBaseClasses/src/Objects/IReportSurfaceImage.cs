/*
 * Extends IReportImage with a linked object and an int frame time, unlike the double used by the
 * screenshot interface.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IReportSurfaceImage : IReportImage, IObject, ICloneable, IOrderedObject
    {
        IObject LinkedObject { get; set; }
        int FrameTime { get; set; }
    }
}
