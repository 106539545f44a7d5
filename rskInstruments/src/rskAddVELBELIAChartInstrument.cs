using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary> Инструмент добавления графика ОФП </summary>
    public class rskAddVELBELIAChartInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addClassName("rskVELBELIAChart");
            addComponentName("btnAddVELBELIAChart");
            setToolTip("AddVELBELIAChart");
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

            // The chart goes into the manager that holds the selected object.
            return obj.getObject<IOFPChartManager>();
        }

        /// <see cref="CCreateObjectInstrument.findParent()"/>
        protected override IObject findParent()
        {
            // With no selection, the chart goes to the model's first VELBELIA chart manager.
            return _model.getFirstObject<IOFPChartManager>();
        }
    }
}
