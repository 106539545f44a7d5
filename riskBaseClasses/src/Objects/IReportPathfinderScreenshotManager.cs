/*
 * Declares an ordered, clonable object whose only added member is a linked object.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IReportPathfinderScreenshotManager : IObject, ICloneable, IOrderedObject
    {
        IObject LinkedObject { get; set; }
    }
}
