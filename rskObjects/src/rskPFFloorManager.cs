/*
 * Fixed, non-deletable container for floor objects. Its parent is the PF objects manager, and its
 * default name is localized.
 */
using telrara;
using telrara.Buses;
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public class rskPFFloorManager : CObject, IPFFloorManager
    {
        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);
        }

        public override String getDefaultName()
        {
            return LocalizerBus.getL("Floors");
        }

        public override Boolean isCreatable()
        {
            return true;
        }

        /// <summary>
        /// The parent of this object is the PF objects manager found from obj.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IPFObjectsManager>();
        }
    }
}
