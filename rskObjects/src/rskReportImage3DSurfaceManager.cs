/*
 * Groups 3D surface images under the IReportImageManager resolved from the given object. It cannot
 * be deleted, is creatable, uses a localized default name and reports a constant Order.
 */
using System;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

using rsk.Helpers;
using telrara.Helpers;

namespace rsk.Objects
{
    public class rskReportImage3DSurfaceManager : CObject, IReportImage3DSurfaceManager
    {
        #region Properties

		public int Order
		{
			get { return 0; }
			// Writes are ignored, so Order is fixed at 0.
			set { }
		}

        #endregion

		#region Object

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
            return LocalizerBus.getL("FDS3DSurfaces");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IReportImageManager>();
        }

        #endregion
    }
}
