/*
 * Container for scenario rooms that can be created but not deleted, named by the localized "Rooms"
 * string. castToParent attaches it under the IScenario taken from the given object, or returns
 * null when that object is null.
 */
using telrara.Objects;
using telrara.Buses;
using rsk.Info;

namespace rsk.Objects
{
    public class rskScenarioRoomManager : CObject, IScenarioRoomManager
    {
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
            return LocalizerBus.getL("Rooms");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null) return null;
            return obj.getObject<IScenario>();
        }

    }
}
