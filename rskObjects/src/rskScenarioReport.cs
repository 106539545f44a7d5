/*
 * Creates a non-deletable report object with a localized default name and no properties of its
 * own; its parent is looked up as an IScenario, and a null argument gives null.
 */
namespace rsk.Objects
{
    public class rskScenarioReport : telrara.Objects.CObject, IScenarioReport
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
            return telrara.Buses.LocalizerBus.getL("Report");
        }

        public override telrara.Objects.IObject castToParent(telrara.Objects.IObject obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.getObject<IScenario>();
        }
    }
}
