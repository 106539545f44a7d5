using telrara.Objects;
using System;

namespace rsk.Objects
{
    /// <summary>
    /// An ordered group linked to any IObject.
    /// </summary>
    public interface IReportImageGroup : IObject, ICloneable, IOrderedObject
    {
        IObject LinkedObject { get; set; }
    }
}
