/*
 * Declares a minimal object type that can be created, adds nothing to the base initialization and
 * always takes the fixed default name "TestObject".
 */
using telrara.Objects;


namespace rsk.Objects
{
    public class TestObject : CObject
    {
        public override void initialize()
        {
            base.initialize();
        }

        // объект можно создавать
        public override bool isCreatable()
        {
            return true;
        }

        // имя по умолчанию
        public override string getDefaultName()
        {
            return "TestObject";
        }
    }
}
