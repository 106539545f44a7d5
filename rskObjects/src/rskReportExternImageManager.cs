/*
 * Groups external report images under the IScenarioReport resolved from the given object. The user
 * cannot delete it, though it is creatable, and its default name is localized.
 */
using System;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskReportExternImageManager : CObject, IReportExternImageManager
    {

        #region Properties

		public int Order
		{
			get { return 3; }
			// The setter discards the value, so Order stays 3 whatever callers assign.
			set {}
		}

        #endregion

		#region Object

        public override void initialize()
        {
            base.initialize();

            setCanBeDeletedByUser(false);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("ExternImages");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IScenarioReport>();
        }

		#endregion
    }
}
