/*
 * Provides the non-deletable container for imported FDS objects. It is named with the localized
 * FDSObjects text and placed under the imported-objects manager.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    /// <summary>
    /// Контейнер для FDS-объектов импорта.
    /// </summary>
    public class rskImportFDSObjectManager : CObject, IImportFDSObjectManager
    {
        public override void initialize()
        {
            base.initialize();

            setCanBeDeleted(false);
            IProperty _name = this.getProperty("Name");
            if (_name != null)
            {
                _name.WidthEditField = -1;
            }
        }

        #region IObject

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("FDSObjects");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            // A null argument gives null; otherwise the parent is the IImportObjectsManager
            // obtained from obj, so this container sits under that node rather than directly under
            // the scenario.
            return obj.getObject<IImportObjectsManager>();
        }

        #endregion IObject
    }
}
