/*
 * Push-button instrument that calls Clone() on the current object and then asks every view to
 * refresh. castToParent resolves the scenario reached from the given object.
 */
using telrara.Buses;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструмент операции дублирования объекта.</summary>
    public class rskDublicateObjectInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("btnDublicateObject");
            setToolTip("Dublicate");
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
            // With no current object, neither the clone nor the view refresh happens.
            if (current == null)
                return;


            current.Clone();

            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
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
