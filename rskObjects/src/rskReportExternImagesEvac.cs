/*
 * Concrete external-image folder for evacuation images that inherits the file import from
 * rskReportExternImagesBase. It is creatable, takes a localized default name and attaches under
 * the IReportExternImageManager resolved from the given object.
 */
using System;

using telrara.Buses;
using telrara.Executors;
using telrara.Objects;

using rsk.Helpers;
using telrara.Helpers;

namespace rsk.Objects
{
    public class rskReportExternImagesEvac : rskReportExternImagesBase, IReportExternImagesEvac
    {
		#region Object

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("EvacuationImages");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IReportExternImageManager>();
        }

		#endregion
    }
}
