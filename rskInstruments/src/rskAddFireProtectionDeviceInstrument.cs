/*
 * Creation instrument for rskFireProtectionDevice objects, bound to btnAddFireProtectionDevice.
 * castToParent makes the scenario room resolved from the given object the parent of a new device.
 */
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary>Инструмент добавления средства пожаротушения.</summary>
    public class rskAddFireProtectionDeviceInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addClassName("rskFireProtectionDevice");
            addComponentName("btnAddFireProtectionDevice");
            setToolTip("AddFireProtectionDevice");
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="CCreateObjectInstrument.castToParent"/>
        protected override IObject castToParent(IObject obj)
        {
            // A null object yields a null parent instead of a getObject call on null.
            if (obj == null)
                return null;

            return obj.getObject<IScenarioRoom>();
        }
    }
}
