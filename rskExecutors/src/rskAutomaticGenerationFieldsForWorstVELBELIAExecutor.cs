using telrara.Buses;
using telrara.Executors;
using telrara.Objects;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using telrara.Info;

namespace rsk.Executors
{
    /// <summary>
    /// Класс исполнителя запроса на создание изображений основных факторов пожара
    /// </summary>
    public class rskAutomaticGenerationFieldsForWorstVELBELIAExecutor : CExecutor
    {
        /// <summary>
        /// сообщение
        /// </summary>
        private string _no_data_for_image_velbelia =
            "Не найдено данных для создания изображений ОФП для {0}" +
            "Добавьте 2D или 3D сечения с данной величиной в файл PyroSim, выполните расчет и попробуйте заново";

        /// <summary>
        /// сообщение
        /// </summary>
        private string _fail_detect_critical_velbelia =
            "Не удалось определить наиболее критичный опасный фактор. " +
            "Создать изображения для всех опасных факторов в сценарии?";

        /// <summary>
        /// инициализация
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            this.addOperationCode(4161);
        }

        /// <summary>
        /// возможность создавать
        /// </summary>
        /// <returns>флаг</returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// исполнить
        /// </summary>
        /// <param name="query">запрос</param>
        public override void execute(IQuery query)
        {
            if (query == null)
            {
                return;
            }

            if (query.OperationCode == 4161)
            {
                GenerateWorstVELBELIA(query);
            }
        }

        /// <summary>
        /// Обновить ОФП на 2D или 3D сечениях для указанных табличных точек расчета.
        /// </summary>
        /// <param name="query">Объект запрос</param>
        private void GenerateWorstVELBELIA(IQuery query)
        {
            // Collects per-scenario messages. All scenarios are processed before any dialog is
            // shown, so the user answers once for every problem scenario.
            string message = string.Empty;

            List<IScenario> scenarios = this.GetScenarios(query);
            List<IScenario> problemScenarios = new List<IScenario>();
            List<IFDSObject> surfaces = new List<IFDSObject>();

            //Важно чтобы сначала выполнились все операции, определения делегатов добавлены в очередь.
            foreach (IScenario scenario in scenarios)
            {
                string currentMessage = string.Empty;
                // A false result means no critical factor was found at any point of the scenario.
                // That scenario may later fall back to generating all factors.
                if (!this.GenerateWorstVELBELIA(scenario, surfaces, ref currentMessage))
                {
                    problemScenarios.Add(scenario);
                }

                if (!string.IsNullOrEmpty(currentMessage))
                {
                    message += scenario.getName() + ": " + currentMessage + "\n\n";
                }
            }

            string text = string.Empty;
            foreach (IScenario item in problemScenarios)
            {
                text += item.getName() + ", ";
            }

            if (!string.IsNullOrEmpty(text))
            {
                // Removes the trailing ", " from the joined scenario names, for example "A, B, "
                // becomes "A, B".
                message += text.Remove(text.Length - 2, 2) + ": " + _fail_detect_critical_velbelia;
            }

            if (!string.IsNullOrEmpty(message))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // Unmarks this scenario's sections before asking, so a "No" answer leaves none
                    // of them queued. A "Yes" answer marks them again through GenerateAllVELBELIA.
                    problemScenarios.ForEach(scenario =>
                    {
                        List<IFDSSurface> surfaces2d = new List<IFDSSurface>();
                        scenario.getAllChildsCast<IFDSSurface>(surfaces2d);
                        List<IFDS3DSurface> surfaces3d = new List<IFDS3DSurface>();
                        scenario.getAllChildsCast<IFDS3DSurface>(surfaces3d);
                        surfaces2d.ForEach(surface => surfaces.Remove(surface));
                        surfaces3d.ForEach(surface => surfaces.Remove(surface));
                    });

                    if (MessageBox.Show(message, "Предупреждение", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        message = string.Empty;
                        foreach (IScenario scenario in problemScenarios)
                        {
                            string message2 = string.Empty;
                            this.GenerateAllVELBELIA(scenario, surfaces, ref message2);
                            if (!string.IsNullOrEmpty(message2))
                            {
                                message += scenario.getName() + ": " + message2 + "\n\n";
                            }
                        }

                        if (!string.IsNullOrEmpty(message))
                        {
                            MessageBox.Show(message);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message);
                }
            }

            // A single request for all scenarios, sent only when at least one section was marked.
            // The callback runs once per processed object.
            if (surfaces.Count > 0)
            {
                //Отправка запроса на обновление данных
                CQuery currentQuery = new CQuery(4142);
                currentQuery.setParameter("Surfaces", surfaces);
                currentQuery.setParameter("CallBackProcessExit", new Action<IFDSObject>(this.AutomaticGenerationFieldsForWorstVELBELIADelegate));
                MessageBus.sendQueryInMainThread(currentQuery);
            }
        }

        /// <summary>
        /// Получить сценарии
        /// </summary>
        /// <param name="query">Запрос</param>
        /// <returns>Список сценариев</returns>
        private List<IScenario> GetScenarios(IQuery query)
        {
            List<IScenario> scenarios = new List<IScenario>();
            // Accepts a scenario, a scenario manager, a calculation that owns a manager, or any
            // object that can resolve to a scenario. Anything else gives an empty list.
            IObject obj = query.getParameter<IObject>("Object", null);
            if (obj != null)
            {
                IScenario scenario = obj as IScenario;
                if (scenario != null)
                {
                    scenarios.Add(scenario);
                }
                else
                {
                    IScenarioManager scenarioManager = obj as IScenarioManager;
                    if (scenarioManager == null)
                    {
                        ICalculation calculation = obj as ICalculation;
                        if (calculation != null)
                        {
                            scenarioManager = calculation.getChild<IScenarioManager>() as IScenarioManager;
                        }
                    }

                    if (scenarioManager != null)
                    {
                        scenarioManager.getAllChildsCast(scenarios);
                    }
                    else
                    {
                        scenario = obj.getObjectCast<IScenario>();
                        if (scenario != null)
                        {
                            scenarios.Add(scenario);
                        }
                    }
                }
            }
            return scenarios;
        }

        /// <summary>
        /// Взять наиболее критичный ОФП и пометить поверхность на сценарии на сохранение.
        /// </summary>
        /// <param name="scenario">Сценарий на котором нужно пометить сечения</param>
        /// <param name="surfaces">Список уже помеченных сечений</param>
        /// <param name="message">Сообщение с указанием определённых поверхностей на которых не удалось определить наиболее критичный ОФП</param>
        /// <returns>true - наиболее критичные ОФП определены на всех точках, false - не удалось определить наиболее критичные ОФП</returns>
        private bool GenerateWorstVELBELIA(IScenario scenario, List<IFDSObject> surfaces, ref string message)
        {
            List<ICalculationPoint> points = new List<ICalculationPoint>();
            scenario.getAllChildsCast(points);
            List<IFDSDevice> worstDevicesVELBELIA = new List<IFDSDevice>();
            List<IFDSDevice> allPointDevices = new List<IFDSDevice>();

            //Определяем наименее допустимые величины для зон (ОФП)
            foreach (ICalculationPoint point in points)
            {
                // Points whose value method is not calculated have no devices, so they add no
                // worst device.
                List<IFDSDevice> pointDevices = this.GetPointDevices(scenario, point);
                IFDSDevice pointDevice = this.GetWorstDeviceVELBELIA(pointDevices);
                if (pointDevice != null)
                {
                    worstDevicesVELBELIA.Add(pointDevice);
                }
                allPointDevices.AddRange(pointDevices);
            }

            if (worstDevicesVELBELIA.Count != 0)
            {
                //Помечаем поверхности для отправки в PyroSim на генерацию срезов.
                this.ImportSurfaces(scenario, worstDevicesVELBELIA, surfaces, ref message);
            }
            // Returns true when at least one point had a device with a defined block time, even if
            // no section matched it.
            return worstDevicesVELBELIA.Count != 0;
        }

        /// <summary>
        /// Пометить поверхности всех измерителей на указанном сценарии на создание картинок для сохранения.
        /// </summary>
        /// <param name="scenario">Сценарий</param>
        /// <param name="surfaces">Список всех помеченных поверхностей для сохранения визуализации</param>
        /// <param name="message">Сообщение с необнаруженными помеченными поверхностями</param>
        private void GenerateAllVELBELIA(IScenario scenario, List<IFDSObject> surfaces, ref string message)
        {
            List<ICalculationPoint> points = new List<ICalculationPoint>();
            scenario.getAllChildsCast(points);

            List<IFDSDevice> allPointDevices = new List<IFDSDevice>();

            //Определяем наименее допустимые величины для зон (ОФП)
            foreach (ICalculationPoint point in points)
            {
                List<IFDSDevice> pointDevices = this.GetPointDevices(scenario, point);
                allPointDevices.AddRange(pointDevices);
            }

            //Помечаем поверхности для отправки в PyroSim на генерацию срезов.
            this.ImportSurfaces(scenario, allPointDevices, surfaces, ref message);
        }

        /// <summary>
        /// Помечает/импортирует поверхность
        /// </summary>
        /// <param name="scenario">Сценарий в котором ищутся поверхности</param>
        /// <param name="worstDevicesVELBELIA">Список измерителей, по которым ищеются поверхности</param>
        /// <param name="surfaces">Список поверхностей для визулизации</param>
        /// <param name="message">Сообщение с указанием не обнаруженнных сечений с визуализацией</param>
        private void ImportSurfaces(IScenario scenario, List<IFDSDevice> worstDevicesVELBELIA, List<IFDSObject> surfaces, ref string message)
        {
            CQuery currentQuery1 = new CQuery(4145);
            MessageBus.sendQuery(currentQuery1);
            // When automatic generation is off, nothing is marked and no message is set.
            bool automaticGeneration = currentQuery1.getParameter<bool>("Result");

            if (!automaticGeneration)
            {
                return;
            }

            List<IFDSSurface> surfaces2dTotal = new List<IFDSSurface>();
            scenario.getAllChildsCast(surfaces2dTotal);

            List<IFDS3DSurface> surfaces3dTotal = new List<IFDS3DSurface>();
            scenario.getAllChildsCast(surfaces3dTotal);

            //Не учитывать диалоговые окна создания изображений. Список всех сечений
            List<IFDSSurface> surfacesTotal = new List<IFDSSurface>();
            foreach (IFDSSurface surface in surfaces2dTotal)
            {
                // Computed fields for people, possibility and risk are sections too, but they are
                // not simulation output, so they are excluded.
                if (!(surface is IPeopleDestinationField) &&
                    !(surface is IPossibilityField) &&
                    !(surface is IRiskField))
                {
                    surfacesTotal.Add(surface);
                }

            }

            HashSet<string> problemDevices = new HashSet<string>();
            // Devices whose quantity contains "HEAT" are skipped entirely and are never reported
            // as problems.
            string[] skipped = { "HEAT" };

            foreach (IFDSDevice worstDeviceVELBELIA in worstDevicesVELBELIA)
            {
                //если пока что не нужно разбираться с температурами - отсеиваем содержащие температуру
                if (Array.Exists(skipped, x => !(worstDeviceVELBELIA).Quantity.IndexOf(x).Equals(-1)))
                    continue;
                bool already_exist = false;
                // The count before adding is used to detect whether this device matched any new
                // section.
                int before_count = surfaces.Count;
                surfaces.AddRange(surfacesTotal.FindAll(d =>
                {
                    string item = d.Quantity;
                    // Soot visibility sections count as visibility so they match visibility
                    // devices.
                    if (item == "SOOT VISIBILITY")
                    {
                        item = "VISIBILITY";
                    }

                    // A device with a species id matches a section whose quantity is "<SpecId>
                    // <Quantity>".
                    string worstDeviceVELBELIAQuantity = string.IsNullOrEmpty(worstDeviceVELBELIA.SpecId) ?
                        worstDeviceVELBELIA.Quantity : worstDeviceVELBELIA.SpecId + " " + worstDeviceVELBELIA.Quantity;
                    if (item != worstDeviceVELBELIAQuantity)
                    {
                        return false;
                    }
                    // A section is added only once across all devices and scenarios. A repeat hit
                    // of the same quantity still counts as found and suppresses the problem report.
                    if (surfaces.Contains(d))
                    {
                        already_exist = true;
                        return false;
                    }
                    return true;
                }));

                surfaces.AddRange(surfaces3dTotal.FindAll(d =>
                {
                    string item = d.Quantity;
                    if (item == "SOOT VISIBILITY")
                    {
                        item = "VISIBILITY";
                    }

                    string worstDeviceVELBELIAQuantity = string.IsNullOrEmpty(worstDeviceVELBELIA.SpecId) ?
                        worstDeviceVELBELIA.Quantity : worstDeviceVELBELIA.SpecId + " " + worstDeviceVELBELIA.Quantity;
                    if (item != worstDeviceVELBELIAQuantity)
                    {
                        return false;
                    }
                    if (surfaces.Contains(d))
                    {
                        already_exist = true;
                        return false;
                    }
                    return true;
                }));

                if (!already_exist && before_count == surfaces.Count)
                {
                    string problemDevice = worstDeviceVELBELIA.Quantity;
                    // For density the species id is appended so the user can tell the density
                    // devices apart.
                    if (worstDeviceVELBELIA.Quantity == "DENSITY")
                    {
                        problemDevice += " " + worstDeviceVELBELIA.SpecId;
                    }

                    problemDevices.Add(problemDevice);
                }
            }

            if (problemDevices.Count > 0)
            {
                string problemDevicesString = string.Empty;
                foreach (string problemDevice in problemDevices)
                {
                    problemDevicesString += "\n" + problemDevice;
                }
                problemDevicesString += "\n";

                // Replaces the message rather than appending to it, so only the last problem list
                // for this call remains.
                message = string.Format(_no_data_for_image_velbelia, problemDevicesString);
            }
        }

        /// <summary>
        /// Делегат отображения сообщения после анализа состояния расчета.
        /// </summary>
        /// <param name="obj">Объект</param>
        public void AutomaticGenerationFieldsForWorstVELBELIADelegate(IFDSObject obj)
        {
            CQuery currentQuery0 = new CQuery(4144, "Object", obj);
            // An empty image path list and the add-all flag make request 4144 attach every
            // generated file to the object.
            currentQuery0.setParameter("ImagePaths", new List<string>());
            currentQuery0.setParameter("IsAddAllFilesForCurrent", true);

            MessageBus.sendQuery(currentQuery0);


            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, this);
        }



        /// <summary>
        /// Возвращает устройство с наименьшим значением времени блокировки. Т.е. с наиболее критичным ОФП.
        /// </summary>
        /// <param name="pointDevices">Список устройств</param>
        /// <returns>Наиболее критичное устройство</returns>
        private IFDSDevice GetWorstDeviceVELBELIA(List<IFDSDevice> pointDevices)
        {
            IFDSDevice worstDeviceVELBELIA = null;
            // Devices with a NaN block time are ignored. If every device is NaN, or the list is
            // empty, null is returned.
            double worstDeviceVELBELIATime = double.MaxValue;

            foreach (IFDSDevice pointDevice in pointDevices)
            {
                // A strict comparison keeps the first device on ties.
                if (!double.IsNaN(pointDevice.BlockTime) && (worstDeviceVELBELIATime > pointDevice.BlockTime))
                {
                    worstDeviceVELBELIATime = pointDevice.BlockTime;
                    worstDeviceVELBELIA = pointDevice;
                }
            }

            return worstDeviceVELBELIA;
        }

        /// <summary>
        /// Получить измерители связанные с точкой расчета.
        /// </summary>
        /// <param name="scenario">Сценарий, из которого берутся измерители</param>
        /// <param name="point">Точка, с которой связанны ОФП</param>
        /// <returns>Список измерителей</returns>
        private List<IFDSDevice> GetPointDevices(IScenario scenario, ICalculationPoint point)
        {
            List<IFDSDevice> pointDevices = new List<IFDSDevice>();
            if (point.IsGetValuesMethodCalc)
            {
                string[] pointFDSDeviceNames = point.getLinkedFDSDeviceNames();
                List<IFDSDevice> devices = new List<IFDSDevice>();
                scenario.getAllChildsCast(devices);

                for (int j = 0; j < devices.Count; j++)
                {
                    // Matching is by FDS object id against the names linked to the point. Every
                    // device in the scenario is scanned once per point.
                    if (pointFDSDeviceNames.Contains(devices[j].FDSObjectId))
                    {
                        pointDevices.Add(devices[j]);
                    }
                }
            }
            return pointDevices;
        }
    }
}
