/*
 * Defines the creatable, non-deletable "Scenarios" node under an ICalculation. The node is
 * expanded in the tree by default and has an Order that starts at 1.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {

    public class rskScenarioManager : CObject, IScenarioManager, IOrderedObject {
        /// <summary>
        /// Backs both the Order accessor and the hidden "Order" property, which binds to it by
        /// name; 1 is the starting position.
        /// </summary>
        private int _order = 1;

        public int Order {
            get { return _order; }
            // Passes _order by reference together with the new value, and reports the change under
            // the name Order.
            set { setPropertyValue(ref _order, value, nameof(Order)); }
        }

        #region override

        public override void initialize() {
            base.initialize();

            setCanBeDeleted(false);

            {
                CIntProperty p = new CIntProperty(nameof(Order), this, "_order");
                p.Category = "Order";
                p.DisplayName = "Order";
                p.IsVisible = false;
                addProperty(p);
            }
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("Scenarios");
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<ICalculation>();
        }

        public override bool IsTreeNodeExpandByDefault {
            get { return true; }
        }

        #endregion override
    }
}
