/*
 * Defines a fixed report-tree node for VELBELIA charts. It cannot be deleted, its Name is
 * read-only, users cannot create it, and its default name comes from the localizer.
 */
using System;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

using rsk.Helpers;
using telrara.Helpers;

namespace rsk.Objects
{
    public class rskReportChartManagerVELBELIA : CObject, IReportChartManagerVELBELIA
    {
		#region Object

        public override void initialize()
        {
            base.initialize();

            base.setCanBeDeleted(false);
            getProperty("Name").IsReadOnly = true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("VELBELIACharts");
        }

        public override bool isCreatable()
        {
            return false;
        }

        public override IObject castToParent(IObject obj)
        {
            // A null argument yields null. Otherwise the parent is the IReportChartManager that
            // getObject resolves from the given object.
            if (obj == null) return null;
            return obj.getObject<IReportChartManager>();
        }

		#endregion
    }
}
