/*
 * Declares an ordered group of surface images tied to one linked object.
 */
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public interface IReportSurfaceImageGroup : IObject, ICloneable, IOrderedObject
    {
        IObject LinkedObject { get; set; }
    }
}
