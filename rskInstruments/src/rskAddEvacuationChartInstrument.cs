/*
 * Creation instrument for rskEvacuationChart objects, bound to btnAddEvacuationChart. castToParent
 * resolves the evacuation chart manager from the object it is given. findParent returns the first
 * evacuation chart manager in the model.
 */
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary> Инструмент добавления графика эвакуации </summary>
    public class rskAddEvacuationChartInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addClassName("rskEvacuationChart");
            addComponentName("btnAddEvacuationChart");
            setToolTip("AddEvacuationChart");
        }

        /// <see cref="IInstrument.isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

        /// <see cref="CCreateObjectInstrument.castToParent"/>
        protected override IObject castToParent(IObject obj)
        {
            // A null object yields a null parent instead of a lookup on null.
            if (obj == null)
                return null;

            return obj.getObject<IEvacuationChartManager>();
        }

        /// <see cref="CCreateObjectInstrument.findParent()"/>
        protected override IObject findParent()
        {
            // Takes the first manager the model returns. With several managers, later ones are
            // never chosen here.
            return _model.getFirstObject<IEvacuationChartManager>();
        }
    }
}
