/*
 * Defines a manager that cannot be deleted, takes its name from LocalizerBus and sits under an
 * IImportFDSObjectManager; rskFDSObst and rskFDSVent both resolve this type as their parent.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskFDSGeometryManager : CObject, IFDSGeometryManager
	{
        #region PROPERTIES
        public int Order { get; set; } = 3;
        #endregion

        #region Override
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
            return LocalizerBus.getL("FDSGeometry");
        }
        #endregion

        /// <summary>
        /// A null object gives null without calling getObject; otherwise the parent is the
        /// IImportFDSObjectManager found through obj.
        /// </summary>
        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IImportFDSObjectManager>();
        }
    }
}
