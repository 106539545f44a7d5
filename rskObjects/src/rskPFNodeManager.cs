/*
 * Fixed, non-deletable container for PF nodes. Its parent is the PF objects manager, and its
 * default name is localized.
 */
using telrara;
using telrara.Buses;
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public class rskPFNodeManager : CObject, IPFNodeManager
    {
        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);
        }

        public override Boolean isCreatable()
        {
            return true;
        }

        public override String getDefaultName()
        {
            return LocalizerBus.getL("PFNodes");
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
