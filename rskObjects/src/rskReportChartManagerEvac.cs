/*
 * Acts as the node for evacuation charts under the IReportChartManager found from the given
 * object. It cannot be deleted, isCreatable reports false, and its localized name is read-only.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects {
    public class rskReportChartManagerEvac : CObject, IReportChartManagerEvac {
        public override void initialize() {
            base.initialize();
            setCanBeDeleted(false);
            getProperty("Name").IsReadOnly = true;
        }

        public override string getDefaultName() {
            return LocalizerBus.getL("EvacuationCharts");
        }

        public override bool isCreatable() {
            return false;
        }

        public override IObject castToParent(IObject obj) {
            if (obj == null) {
                return null;
            }
            return obj.getObject<IReportChartManager>();
        }
    }
}
