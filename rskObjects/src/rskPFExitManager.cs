/*
 * Fixed, non-deletable container object placed under the PF objects manager. It implements both
 * the exit-manager and door-manager interfaces, and its Name field is read-only.
 */
using telrara;
using telrara.Buses;
using telrara.Objects;
using System;

namespace rsk.Objects
{
    public class rskPFExitManager : CObject, IPFExitManager, IPFDoorManager
    {
        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);


            var name = getProperty("Name");
            if (name != null)
            {
                // The Name field is made read-only, with -1 passed as its edit-field width.
                name.WidthEditField = -1;
                name.IsReadOnly = true;
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override String getDefaultName()
        {
            return LocalizerBus.getL("PFDoors");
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
