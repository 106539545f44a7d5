using System;

namespace telrara.Objects
{
    public interface IOrderedObject: IObject, ICloneable
    {
        /// <summary>
        /// Position used to sort this object among its siblings.
        /// </summary>
        int Order { get; set; }
    }
}
