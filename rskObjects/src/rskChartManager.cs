/*
 * Container node for scenario charts that cannot be deleted and resolves its parent as the
 * IScenario reached from a given object, or null when given null.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskChartManager : CObject, IChartManager
    {
        #region IObject
        /// <summary>
        /// Order defaults to 8 and can be reassigned, unlike the report chart manager, whose Order
        /// is fixed at 1.
        /// </summary>
        public int Order { get; set; } = 8;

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
            return obj.getObject<IScenario>();
        }
        #endregion
    }
}
