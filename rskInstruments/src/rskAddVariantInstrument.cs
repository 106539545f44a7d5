/*
 * Creation instrument for rskFireDoorsCompositeScenario objects, bound to btnAddVariant.
 * castToParent refuses any parent when the model's first calculation uses the Medium methodic,
 * which is the opposite of the room and people group tools. Otherwise castToParent returns the
 * scenario manager reached from the given object. findParent goes from the current object to its
 * scenario manager and returns that manager's composite scenario manager child.
 */
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;
using rsk.Info;


namespace rsk.Instruments
{
    /// <summary>Инструмент добавления сценария из образца.</summary>
    public class rskAddVariantInstrument : CCreateObjectInstrument
    {
        /// <see cref="telrara::IInstrument::initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addClassName("rskFireDoorsCompositeScenario");
            addComponentName("btnAddVariant");
            setToolTip("AddVariant");
        }
        /// <see cref="telrara::IInstrument::isCreatable"/>
        public override bool isCreatable()
        {
            return true;
        }

       
        /// <see cref="CCreateObjectInstrument.castToParent"/>
        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            /// Проверка методики расчета.
            ICalculation calc = _model.getFirstObject<ICalculation>() as ICalculation;
            // The check reads the model's first calculation, not the one above obj. With no
            // calculation in the model, the parent lookup goes ahead.
            if (calc != null && calc.getCalculationMethodic() == CalculationMethodic.Medium)
                return null;

            /// Получить менеджер сценариев.
            return obj.getObject<IScenarioManager>();
        }

        /// <see cref="CCreateObjectInstrument.findParent()"/>
        protected override IObject findParent()
        {
            /// Получить текущий объект.
            IObject currentObj = getCurrentObject();
            if (currentObj == null)
                return null;

            /// Получить менеджер сценариев.
            IScenarioManager scenarioManager = currentObj.getObjectCast<IScenarioManager>();
            // Without a scenario manager reachable from the current object, findParent returns
            // null.
            if (scenarioManager == null)
                return null;

            /// Вернуть менеджер композитных сценариев.
            return scenarioManager.getChild<ICompositeScenarioManager>();
        }
    }
}
