/*
 * Charts container under a scenario report that cannot be deleted; its parent is the
 * IScenarioReport of a given object.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskReportChartManager : CObject, IReportChartManager
    {
        #region IObject
        public int Order
        {
            // Order is fixed at 1, and assignments are ignored.
            get { return 1; }
            set { }
        }

        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Charts");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IScenarioReport>();
        }

        public override void afterLoad()
        {
            base.afterLoad();
            // After loading, it sends an UpdateFDSDevice query tagged "ReportChartManager" with
            // itself as argument.
            MessageBus.sendQuery((int)OQueryType.UpdateFDSDevice, "ReportChartManager", this);
        }
        #endregion
    }
}
