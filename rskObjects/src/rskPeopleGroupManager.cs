/*
 * Registers the people-groups container as an object that can be created but not deleted. It is
 * named by the localized "PeopleGroups" string and has a fixed order of 2. castToParent attaches
 * it under the ICalculation taken from the given object.
 */
using telrara.Objects;
using telrara.Buses;
using rsk.Info;

namespace rsk.Objects
{
    public class rskPeopleGroupManager : CObject, IPeopleGroupManager, IOrderedObject
    {
        public int Order
        {
            get
            {
                return 2;
            }
            set
            {
            }
        }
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
            return LocalizerBus.getL("PeopleGroups");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<ICalculation>();
        }

    }
}
