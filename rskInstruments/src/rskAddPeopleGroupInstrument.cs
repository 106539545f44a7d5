/*
 * Creation instrument for rskPeopleGroup objects that works only when the calculation above the
 * current object uses the Medium methodic. Both select() and castToParent check that methodic, so
 * under any other methodic the tool neither starts nor accepts a parent. findParent returns the
 * model's first people group manager. After each creation, queries 4137 and 4138 are sent in that
 * order.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary> Инструмент добавления группы людей(информация о распределении) </summary>
    public class rskAddPeopleGroupInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addClassName("rskPeopleGroup");
            addComponentName("btnAddPeopleGroup");
            setToolTip("AddPeopleGroup");
            setHotKeyToolTip("Ctrl+H");
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="CCreateObjectInstrument.castToParent"/>
        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            // No calculation above the object, or a methodic other than Medium, gives a null
            // parent.
            ICalculation calc = obj.getObjectCast<ICalculation>();
            if (calc == null ||
                calc.getCalculationMethodic() != Info.CalculationMethodic.Medium)
                return null;

            // The object itself is returned as the parent, not a manager found from it.
            return obj;
        }

        /// <see cref="CCreateObjectInstrument.afterObjectCreate"/>
        protected override void afterObjectCreate(IObject obj)
        {
            // The base handling runs first. The two follow-up queries match the last two that
            // rskAddRoomInstrument sends.
            base.afterObjectCreate(obj);
            MessageBus.sendQuery(new CQuery(4137));
            MessageBus.sendQuery(new CQuery(4138));
        }


        /// <see cref="CCreateObjectInstrument.findParent()"/>
        protected override IObject findParent()
        {
            return _model.getFirstObject<IPeopleGroupManager>();
        }

        /// <see cref="CPushButtonInstrument.select"/>
        public override void select()
        {
            // The methodic check comes before base.select(). With no current object, no
            // calculation or a non-Medium calculation, the instrument is never selected.
            IObject current = getCurrentObject();
            if (current == null)
                return;

            ICalculation calc = current.getObjectCast<ICalculation>();
            if (calc == null)
                return;

            if (calc.getCalculationMethodic() != Info.CalculationMethodic.Medium)
                return;

            base.select();
        }
    }
}
