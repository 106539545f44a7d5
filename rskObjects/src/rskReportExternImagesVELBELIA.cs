/*
 * Reuses the base class's image import and is creatable. Its castToParent returns null for null
 * input and otherwise returns the IReportExternImageManager resolved from the given object, while
 * its default name comes from the localizer.
 */
using System;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

using rsk.Helpers;
using telrara.Helpers;

namespace rsk.Objects
{
    /// <summary>
    /// Folder for VELBELIA images, placed under the external image manager.
    /// </summary>
    public class rskReportExternImagesVELBELIA : rskReportExternImagesBase, IReportExternImagesVELBELIA
    {
		#region Object

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("VELBELIAImages");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IReportExternImageManager>();
        }

		#endregion
    }
}
