/*
 * An evacuation chart manager node that cannot be deleted, since setCanBeDeleted(false) runs in
 * initialize. Its default name comes from the localizer key Evacuation.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskEvacuationChartManager : CObject, IEvacuationChartManager
    {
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
            return LocalizerBus.getL("Evacuation");
        }

        /// <summary>
        /// Returns the IChartManager that obj.getObjectCast yields. It returns null when obj is
        /// null or no such cast exists.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            IChartManager parent = obj.getObjectCast<IChartManager>();
            if (parent != null)
                return parent;

            return null;
        }
    }
}
