/*
 * Represents a grouping node for surfaces in the object tree. It can be created, takes a localized
 * default name, and attaches under the IFDSSurfaceManager found from the given object. Cloning
 * copies only the name.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskFDSSurfaceGroup: CObject, IFDSSurfaceGroup {
        public override void initialize() {
            base.initialize();
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("Surfaces");
        }

        public override IObject castToParent(IObject obj) {
            if(obj == null) {
                return null;
            }
            return obj.getObject<IFDSSurfaceManager>();
        }

        public override object cloneSelf() {
            IFDSSurfaceGroup SurfaceGroup = base.cloneSelf() as IFDSSurfaceGroup;
            // The name is set while change notification is disabled on the clone, and notification
            // is turned back on before the clone is returned.
            SurfaceGroup.IsChangeNotificationEnabled = false;
            {
                SurfaceGroup.setName(_name);
            }
            SurfaceGroup.IsChangeNotificationEnabled = true;
            return SurfaceGroup;
        }
    }
}
