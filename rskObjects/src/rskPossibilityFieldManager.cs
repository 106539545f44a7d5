/*
 * Acts as the container node for possibility fields. It cannot be deleted, takes a localized
 * default name and attaches under the IScenario found from the given object.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskPossibilityFieldManager: CObject, IPossibilityFieldManager {
        public override void initialize() {
            base.initialize();
            setCanBeDeleted(false);
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("PossibilityFields");
        }

        public override IObject castToParent(IObject obj) {
            if(obj == null) {
                return null;
            }
            return obj.getObject<IScenario>();
        }
    }
}
