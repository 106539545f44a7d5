/*
 * Acts as the container node for stairs. initialize marks it non-deletable, its default name is
 * localized, and it attaches under the IPFObjectsManager found from the given object.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskPFStairManager: CObject, IPFStairManager {
        public override void initialize() {
            base.initialize();
            setCanBeDeleted(false);
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("PFStairs");
        }

        public override IObject castToParent(IObject obj) {
            if(obj == null) {
                return null;
            }
            return obj.getObject<IPFObjectsManager>();
        }
    }
}
