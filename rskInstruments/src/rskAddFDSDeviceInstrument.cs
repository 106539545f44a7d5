using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Instruments;
using telrara.Objects;
using Parser.VELBELIA;
using rsk.Objects;
using System.Collections.Generic;
using System.Linq;
using telrara.Info;

namespace rsk.Instruments
{
    /// <summary>Инструмент добавления датчика FDS.</summary>
    public class rskAddFDSDeviceInstrument : CCreateObjectInstrument
    {
        /// <see cref="IInstrument.initialize"/>
        public override void initialize()
        {
            base.initialize();

            addClassName("rskFDSDevice");
            addComponentName("btnAddFDSDevice");
            setToolTip("AddFDSDevice");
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
            // Any object is accepted, since findParent always picks the model's device manager.
            return obj;
        }

        /// <see cref="CCreateObjectInstrument.findParent()"/>
        protected override IObject findParent()
        {
            return _model.getFirstObject<IFDSDeviceManager>();
        }

        /// <see cref="CCreateObjectInstrument.afterObjectCreate"/>
        protected override void afterObjectCreate(IObject obj)
        {
            // Only FDS devices get the data fill; other objects return before the final query
            // 4112.
            IFDSDevice fdsDevice = obj as IFDSDevice;
            if (fdsDevice == null)
                return;

            /// Отметить, что датчик создан пользователем.
            fdsDevice.IsUserCreated = true;

            // The scenario may be null; it is passed to query 4154 and read again below.
            IScenario scenario = fdsDevice.getObjectCast<IScenario>();

            /// Созать запрос на получение первого очага пожара для данного сценария.
            CQuery firstFirePoint = new CQuery(4154);
            firstFirePoint.setParameter("Scenario", scenario);
            MessageBus.sendQuery(firstFirePoint);

            // When the query returns no "Slices", the device keeps its defaults and query 4112 is
            // not sent.
            List<CSlice> slices = firstFirePoint.getParameter<List<CSlice>>("Slices", null);
            if (slices == null)
                return;

            /// Датчик измеряет температуру.
            string currentQuantity = "TEMPERATURE";
            fdsDevice.Quantity = currentQuantity;            

            /// Для каждого среза определим значения для пересечения датчика с ним.
            for (int ss = 0; ss < slices.Count; ss++)
            {
                CSlice slice = slices[ss];

                /// Обрабатываются только срезы температуры по оси PBZ.
                if (slice.Quantity != "TEMPERATURE" || slice.getAxisName() != "PBZ")
                    continue;

                /// Задаем параметры точки для которой хотим получить данные.
                Dictionary<float, float> elementValueSequence = new Dictionary<float, float>();
                // The same fixed point is read in every slice, whatever the device position.
                double radius = 27;
                double height = 4.5;
                double floorNumber = 1.75;

                /// Получим блок значений.
                slice.getValues(radius, height, floorNumber, elementValueSequence);

                /// Создаем набор записей.
                List<IDataRecord> dataRecords = new List<IDataRecord>();
                foreach (KeyValuePair<float, float> elementValue in elementValueSequence)
                {
                    IDataRecord record = new CDataRecord();
                    record.SourceID = obj.getName();
                    record.ParameterName = "C";
                    record.RelativeTime = elementValue.Key;
                    record.Value = elementValue.Value;
                    record.Tag = "FDS";

                    dataRecords.Add(record);
                }

                /// Дадим привязку наборов данных сценарию для этих данных.
                string sectionID;                    
                // This throws when the device is not inside a scenario and slices came back.
                sectionID = scenario.getId();

                /// Задать набор данных и идентификатор привязки сценария
                /// к которому эти данные привязаны.
                if (dataRecords.Count() > 0)
                {
                    CQuery setDataRecords = new CQuery((int)QueryCode.ADD_DATA_RECORDS, 
                        "DataRecords", 
                        dataRecords);
                    setDataRecords.setParameter("SectionId", sectionID);
                    MessageBus.sendQuery(setDataRecords);
                }
            }

            /// Завершающий запрос после добавления датчика.
            MessageBus.sendQuery(new CQuery(4112));
        }

        /// <see cref="IInstrument.select"/>
        public override void select()
        {
            base.select();           
        }
    }
}
