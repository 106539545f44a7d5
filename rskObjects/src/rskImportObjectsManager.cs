/*
 * Provides the non-deletable, scenario-level container for imported objects, with an Order value
 * supplied through IOrderedObject.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskImportObjectsManager : CObject, IImportObjectsManager, IOrderedObject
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
            return LocalizerBus.getL("ImportedObjects");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            // A null argument gives null; otherwise the parent is the IScenario obtained from obj.
            return obj.getObject<IScenario>();
        }

        #endregion IObject

        /// <summary>
        /// An auto-property that defaults to 4; it is not registered as an editor property.
        /// </summary>
        public int Order { get; set; } = 4;
    }
}
