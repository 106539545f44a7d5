/*
 * Creation instrument for rskPeopleDistribution objects, bound to btnAddPeopleDistribution.
 * castToParent makes the room resolved from the given object the parent of the new distribution.
 */
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary> Инструмент добавления распределения людей в помещении </summary>
    public class rskAddPeopleDistributionInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addClassName("rskPeopleDistribution");
            addComponentName("btnAddPeopleDistribution");
            setToolTip("AddPeopleDistribution");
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

            return obj.getObject<IRoom>();
        }
    }
}
