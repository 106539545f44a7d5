/*
 * Defines a creatable people group under an IPeopleGroupManager, with name indexing on, a
 * read-only risk value Rm and a hidden Order. When the Name property's change hook fires, the
 * group walks the calculation's room tree and renames each people distribution that points at this
 * group. It then sends one message asking all views to update. Rm starts as NaN, which both string
 * getters show as "---".
 */
using System.Collections.Generic;
using telrara.Buses;
using telrara.Objects;
using telrara.Utils;
using rsk.Objects.Properties;
using telrara.Info;

namespace rsk.Objects {
    public class rskPeopleGroup : CObject, IPeopleGroup, IOrderedObject {
        private double _Rm = double.NaN;

        /// <summary>
        /// Stays -1 until an order is assigned; the hidden Order property binds to it by field
        /// name.
        /// </summary>
        protected int _order = -1;

        #region override

        public override void initialize() {
            base.initialize();

            IsNameIndexEnabled = true;

            {
                CStringProperty p = getProperty("Name") as CStringProperty;

                if (p != null) {
                    // The hook is attached only when the base Name property is a CStringProperty;
                    // otherwise renames do not reach the distributions.
                    p.setOnChangedByUser(onChangeName);
                }
            }

            {
                CIndividualRiskProperty p = new CIndividualRiskProperty(nameof(Rm), this, "_Rm");
                p.Category = "02_FireRisk";
                p.DisplayName = "Rm";
                p.IsReadOnly = true;
                p.ToolTip = LocalizerBus.getL("RmToolTip");
                p.EditorType = "riskBaseClasses, rsk.Controls.RmPropertyEditor";
                addProperty(p);
            }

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
            return LocalizerBus.getL("PeopleGroup");
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<IPeopleGroupManager>();
        }

        /// <summary>
        /// Returns without doing anything when getObjectCast finds no ICalculation, or when that
        /// calculation has no IRoomManager child.
        /// </summary>
        private void onChangeName(object obj) {
            ICalculation c = getObjectCast<ICalculation>();

            if (c == null) {
                return;
            }

            IRoomManager rm = c.getChildCast<IRoomManager>();

            if (rm == null) {
                return;
            }

            List<IPeopleDistribution> l = new List<IPeopleDistribution>();

            // Collects every IPeopleDistribution below the room manager into l, which starts
            // empty.
            rm.getAllChildsCast(l);

            for (int i = 0; i < l.Count; i++) {
                IPeopleDistribution pd = l[i];

                if (pd.PeopleGroup == this) {
                    // Notifications are switched off around setName so that the rename raises no
                    // change event for each distribution; one UPDATE_ALL_VIEWS message follows the
                    // loop instead.
                    pd.IsChangeNotificationEnabled = false;
                    pd.setName(_name);
                    pd.IsChangeNotificationEnabled = true;
                }
            }

            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, this);
        }

        public string getRmString() {
            if (double.IsNaN(_Rm)) {
                return "---";
            }

            return _Rm.ProbabilityDoubleToStringGeneral();
        }

        public string getRmStringShort() {
            if (double.IsNaN(_Rm)) {
                return "---";
            }

            return _Rm.ProbabilityDoubleToStringGeneral();
        }

        #endregion override

        #region property

        public double Rm {
            get { return _Rm; }
            set {
                setPropertyValue(nameof(Rm), value);
                _Rm = value;
            }
        }

        public int Order {
            get { return _order; }
            set {
                setPropertyValue(nameof(Order), value);
                _order = value;
            }
        }

        #endregion property
    }
}
