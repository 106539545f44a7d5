using System;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// The common base of the FDS meshes, obstacles, vents, reactions, surfaces and devices in this
    /// set.
    /// </summary>
    public interface IFDSObject : IObject,ICloneable // код:OBST (объект:OBST (препятствие), ID (Имя), XB (границы), RGB (цвет), SURF_ID (поверхность)
    {
        string FDSObjectId { get; set; }

    }
}
