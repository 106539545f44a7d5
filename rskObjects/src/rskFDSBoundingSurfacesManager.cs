/*
 * Defines a manager that cannot be deleted, takes its name from LocalizerBus and resolves its
 * parent as an IImportFDSObjectManager; rskFDSSurf objects resolve this type as their parent.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskFDSBoundingSurfacesManager : CObject, IFDSBoundingSurfacesManager
    {
        #region PROPERTIES
        public int Order { get; set; } = 4;
        #endregion

        #region Overrides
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
            return LocalizerBus.getL("FDSBoundingSurfaces");
        }
        #endregion

        /// <summary>
        /// A null object gives null without calling getObject.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IImportFDSObjectManager>();
        }
    }
}
