/*
 * Sets up an object that cannot be deleted, with a read-only name and a localized default name;
 * castToParent finds its parent as the IPFObjectsManager reached from the given object, or returns
 * null for null input.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskPFFloorScreenshotManager : CObject, IPFFloorScreenshotManager
    {
        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);
            getProperty("Name").IsReadOnly = true;
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("PFFloors");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IPFObjectsManager>();
        }
    }
}
