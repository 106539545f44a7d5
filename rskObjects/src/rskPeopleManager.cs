/*
 * Provides the creatable people manager object, which cannot be deleted once initialized. Its
 * parent is the ICalculation that getObject returns, or null when no candidate is given.
 */
using telrara.Objects;
using telrara.Buses;
using telrara.Data;

namespace rsk.Objects
{
    public class rskPeopleManager : CObject, IPeopleManager
    {
        public override void initialize()
        {
            base.initialize();
            setCanBeDeleted(false);
        }

        public override bool isCreatable()
        { return true; }

        public override string getDefaultName()
        { return LocalizerBus.getL("People"); }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<ICalculation>();
        }
    }
}
