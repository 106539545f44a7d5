/*
 * A device-list node that cannot be deleted. It is named from the localizer key FDSDevices and
 * carries a settable Order value.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskFDSDeviceManager : CObject, IFDSDeviceManager
    {
        public int Order { get; set; }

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
            return LocalizerBus.getL("FDSDevices");
        }

        /// <summary>
        /// Accepts as parent what obj.getObjectCast&lt;IImportFDSObjectManager&gt;() yields. It
        /// returns null for a null obj or when no such cast exists.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            IImportFDSObjectManager parent = obj.getObjectCast<IImportFDSObjectManager>();
            if (parent != null)
                return parent;

            return null;
        }
    }
}
