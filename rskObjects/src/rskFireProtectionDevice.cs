/*
 * Defines a creatable object kind with no properties of its own. It is named from the localized
 * "FireProtectionDevice" text and placed under the IScenarioRoom that the candidate parent yields.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskFireProtectionDevice : CObject, IFireProtectionDevice {
        #region override

        public override void initialize() {
            base.initialize();
        }

        public override bool isCreatable() {
            return true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("FireProtectionDevice");
        }

        /// <summary>
        /// A null candidate gives null at once; otherwise the parent is whatever
        /// getObject&lt;IScenarioRoom&gt;() returns for it.
        /// </summary>
        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }

            return obj.getObject<IScenarioRoom>();
        }

        #endregion override

        #region property
        #endregion property
    }
}
