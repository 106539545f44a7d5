/*
 * Defines the creatable, non-deletable "Images" node for report images. It sits under an
 * IScenarioReport and has a fixed place in the ordering.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskReportImageManager : CObject, IReportImageManager, IOrderedObject {

        /// <summary>
        /// Order is always 2, and the setter discards any value, so assigning an order never
        /// changes this node's position.
        /// </summary>
        public int Order {
            get { return 2; }
            set { }
        }

        #region override

        public override void initialize() {
            base.initialize();

            setCanBeDeleted(false);
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("Images");
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<IScenarioReport>();
        }

        #endregion override

        #region property
        #endregion property
    }
}
