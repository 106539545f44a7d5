/*
 * Push-button instrument that clones the scenario owning the current object and then sends message
 * 4101 with itself as the argument. Unlike the other duplicate tools, it sends no all-views
 * refresh message.
 */
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary>Инструмент операции дублирования объекта.</summary>
    public class rskDublicateScenarioInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("btnDublicateScenario");
            setToolTip("DublicateScenario");
            setHotKeyToolTip("Ctrl+D");
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="IInstrument.select"/>
        public override void select()
        {
            base.select();

            IObject current = getCurrentObject();
            if (current == null)
                return;

            IScenario scenario = current.getObjectCast<IScenario>();
            // If no scenario is reached from the current object, nothing is cloned and no message
            // is sent.
            if (scenario == null)
                return;

            
            /// Клонирование сценария.
            scenario.Clone();

            /// Уведомление после дублирования.
            telrara.Buses.MessageBus.sendMessage(4101, this);
        }

        /// <see cref="CCreateObjectInstrument.castToParent(IObject)"/>
        protected override IObject castToParent(IObject obj)
        {
            // A null object yields a null parent instead of a getObject call on null.
            if (obj == null)
                return null;

            return obj.getObject<IScenario>();
        }
    }
}
