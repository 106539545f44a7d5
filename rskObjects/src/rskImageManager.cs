/*
 * Provides the non-deletable image container for a scenario, shown under the localized name
 * Images.
 */
using telrara.Buses;
using telrara.Objects;

namespace rsk.Objects
{
    public class rskImageManager : CObject, IImageManager
    {
        public override void initialize()
        {
            base.initialize();

            setCanBeDeleted(false);
        }

        #region IObject

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("Images");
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
    }
}
