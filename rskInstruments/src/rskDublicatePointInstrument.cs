/*
 * Duplicates the calculation point under the cursor. It clones the point, puts the clone under the
 * original's parent and gives it a unique name. It then copies the linked door and room and the
 * people counts from the original, and refreshes all views. Change notification on the clone is
 * off while it is being filled in.
 */
using telrara.Buses;
using telrara.Instruments;
using telrara.Objects;
using rsk.Objects;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструмент операции дублирования точки.</summary>
    public class rskDublicatePointInstrument : CPushButtonInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("btnDublicatePoint");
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

            ICalculationPoint calcPoint = getCurrentObject() as ICalculationPoint;
            if (calcPoint == null)
                return;

            // Order for the clone is the point manager's child count plus one. For example, 4
            // children give Order 5. With no point manager, Order stays -1.
            int childCount = -1;
            IObject originalObj = calcPoint.getObject<IPointManager>();
            if(originalObj != null)
                childCount = originalObj.getChildCount() + 1;

            // If Clone() does not return a calculation point, nothing is set, but the views are
            // still refreshed.
            ICalculationPoint point = calcPoint.Clone() as ICalculationPoint;
            if (point != null)
            {
                // All the property changes below are made with notification off. It is switched
                // back on only after the last copy.
                point.IsChangeNotificationEnabled = false;
                point.setParent(calcPoint.getParent());
                point.IsUserCreated = true;
                // Without a model the clone keeps the name Clone() gave it. Otherwise
                // getUniqueName applies the suffix format "_{0:00}", a two-digit number.
                if (_model != null)
                    point.setName(_model.getUniqueName(point, "", "_{0:00}", false));

                /// Обновить свойства в списках выбора.
                point.updateComboBoxProperties();

                /// Скопировать свойства исходной точки.
                point.LinkedDoor = calcPoint.LinkedDoor;
                point.LinkedRoom = calcPoint.LinkedRoom;
                point.Order = childCount;
                point.NonEvacuatedPeopleCount = calcPoint.NonEvacuatedPeopleCount;
                point.TotalPeopleCount = calcPoint.TotalPeopleCount;
                point.IsChangeNotificationEnabled = true;
            }

            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
        }

        /// <see cref="CCreateObjectInstrument.castToParent(IObject)"/>
        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            return obj.getObject<IScenario>(); 
        }
    }
}
