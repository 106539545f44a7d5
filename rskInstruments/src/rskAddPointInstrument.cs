using telrara.Buses;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;

namespace rsk.Instruments
{
    /// <summary>Инструмент добавления расчетной точки.</summary>
    public class rskAddPointInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addClassName("rskCalculationPoint");
            addComponentName("btnAddPoint");
            setToolTip("AddPoint");
            setHotKeyToolTip("Ctrl+K");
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

            /// Получить сценарий.
            return obj.getObject<IScenario>();
        }

        /// <see cref="CCreateObjectInstrument.findParent()"/>
        protected override IObject findParent()
        {
            /// Получить текущий объект.
            IObject currentObj = getCurrentObject();
            if (currentObj == null)
                return null;

            /// Получить текущий сценарий.
            IScenario currentScenario = currentObj.getObjectCast<IScenario>();
            // Without a scenario, the point has nowhere to go.
            if (currentScenario == null)
                return null;

            /// Вернуть менеджер расчетных точек в сценарии.
            return currentScenario.getChild<IPointManager>();
        }

        /// <see cref="CCreateObjectInstrument.afterObjectCreate"/>
        protected override void afterObjectCreate(IObject obj)
        {
            /// Получить точку.
            ICalculationPoint pt = obj as ICalculationPoint;
            if (pt == null)
                return;

            /// Выставим, что точка была добавлена пользователем вручную.
            pt.IsUserCreated = true;


            /// Обновить свойства в списках выбора.
            pt.updateComboBoxProperties();

            /// Запрос обновления после добавления точки.
            MessageBus.sendQuery(4122);            
        }
    }
}
