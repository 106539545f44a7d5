/*
 * A creatable node implementing IOFPChartManager whose default name comes from the localizer key
 * VELBELIA. setCanBeDeleted(false) runs immediately after base initialization.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// The fixed, undeletable node grouping threshold (VELBELIA) charts under the chart manager.
    /// </summary>
    public class rskVELBELIAChartManager : CObject, IOFPChartManager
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
            return LocalizerBus.getL("VELBELIA");
        }

        /// <summary>
        /// Returns what obj.getObjectCast&lt;IChartManager&gt;() yields. It returns null for a null
        /// obj or when no such cast exists.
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
