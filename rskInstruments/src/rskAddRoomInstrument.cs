/*
 * Creation instrument for rooms that is usable only under the Medium calculation methodic, checked
 * in both select() and castToParent. findParent returns the model's first room manager. After a
 * creation, every calculation point in the model refreshes its rooms and queries 4136, 4137 and
 * 4138 are sent. The new room then copies its air exchange coefficients and exit flag from the
 * room manager reached from it.
 */
using telrara.Buses;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using rsk.Info;
using rsk.Objects;
using System.Collections.Generic;

namespace rsk.Instruments
{
    /// <summary>Инструмент добавления помещения.</summary>
    public class rskAddRoomInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addClassName("rskRoom");
            addComponentName("btnAddRoom");
            setToolTip("AddRoom");
            setHotKeyToolTip("Ctrl+J");
            setCheckCursor(true);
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
            // parent, so no room can be placed there.
            ICalculation calc = obj.getObjectCast<ICalculation>();
            if (calc == null ||
                calc.getCalculationMethodic() != Info.CalculationMethodic.Medium)
                return null;

            return obj;
        }

        /// <see cref="CCreateObjectInstrument.findParent()"/>
        protected override IObject findParent()
        {
            return _model.getFirstObject<IRoomManager>();
        }

        /// <see cref="CCreateObjectInstrument.afterObjectCreate"/>
        protected override void afterObjectCreate(IObject obj)
        {
            // All calculation points in the model are updated, and this happens before the queries
            // are sent.
            List<ICalculationPoint> calcPoints = _model.getObjectsCast<ICalculationPoint>();
            for (int i = 0; i < calcPoints.Count; i++)
            {
                calcPoints[i].updateRooms();
            }

            /// Запросы пересчета после добавления помещения.
            MessageBus.sendQuery(new CQuery(4136));
            MessageBus.sendQuery(new CQuery(4137));
            MessageBus.sendQuery(new CQuery(4138));

            // If obj is not a room, the queries have already gone out. Only the copying of the
            // manager's values is skipped.
            IRoom createdRoom = obj as IRoom;
            if (createdRoom == null)
                return;

            // The manager is reached from the new room itself. If none is found, the room keeps
            // its own values.
            IRoomManager roomManager = obj.getObjectCast<IRoomManager>();
            if (roomManager == null)
                return;

            /// Присваеваем значения воздухообмена только что-созданному помещению.
            createdRoom.KapIndustry = roomManager.KapIndustry;
            createdRoom.KpdzIndustry = roomManager.KpdzIndustry;
            createdRoom.KdrIndustry = roomManager.KdrIndustry;
            createdRoom.KplanIndustry = roomManager.KplanIndustry;
            createdRoom.KsoueIndustry = roomManager.KsoueIndustry;
            createdRoom.IsExitsExists = roomManager.IsExitsExists;
        }


        /// <summary>
        /// Same gate as castToParent. base.select() is reached only when the current object's
        /// calculation uses the Medium methodic.
        /// </summary>
        public override void select()
        {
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
