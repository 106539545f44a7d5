/*
 * Runs two checks on the files a project's scenarios use. Code 4140 gathers scenarios from the
 * query's Object and lists those whose FDS or PathFinder file path fails a check against the
 * project folder. It adds a warning when the data filtration settings differ from their defaults,
 * and shows a modal dialog if anything was found. Paths chosen in that dialog are written back to
 * the scenario properties by name. Code 4141 parses an FDS file and logs each line where a &SPEC
 * ID or a &DEVC ID or QUANTITY value holds a character above code 255.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Executors;
using telrara.Helpers;
using telrara.Objects;
using telrara.Utils;
using FDS.Interfaces;
using parser_fds.VELBELIA;
using rsk.Controls;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace rsk.Executors
{
    /// <summary>
    /// Исполнитель проверки на корректность шаблонов имён файлов и папок
    /// </summary>
    public class rskCheckFDSPFFilenameExecutor : CExecutor
    {
        /// <summary>
        /// Операции
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(4140);
            addOperationCode(4141);
        }

        /// <summary>
        /// Может создавать объект
        /// </summary>
        /// <returns>флаг</returns>
        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Выполняет запрос
        /// </summary>
        /// <param name="query">Запрос</param>
        public override void execute(IQuery query)
        {
            if (query == null)
            {
                return;
            }

            // Any other operation code falls through the switch and is ignored.
            switch (query.OperationCode)
            {
                case 4140:
                    CheckFDSPFFilename(query);
                    break;
                case 4141:
                    CheckFDSLatin(query);
                    break;
            }
        }

        private void UpdateRelativePaths(IQuery query)
        {
            foreach (IScenario scenario in this._model.getObjectsCast<IScenario>())
            {
                scenario.FdsRelativeFileName = scenario.FdsFileName;
                scenario.PfRelativeFileName = scenario.PfFileName;
            }
        }

        private void CheckFDSPFFilename(IQuery query)
        {
            List<IScenario> scenarios = GetScenarios(query);
            // Maps each scenario to pairs of a property name and a proposed path. Only scenarios
            // with at least one pair are added, so an empty map means no path needs replacing.
            Dictionary<IScenario, List<KeyValuePair<string, string>>> data = new Dictionary<IScenario, List<KeyValuePair<string, string>>>();
            foreach (IScenario scenario in scenarios)
            {
                var fileNames = GetFileNameFromRalative(scenario);
                if (fileNames.Count > 0)
                {
                    data.Add(scenario, fileNames);
                }
            }
            string override_message = string.Empty;
            // The defaults true and 20 apply when the settings are absent. Either one differing
            // triggers the warning; for example, a window width of 30 warns even with filtration
            // enabled.
            bool df_disabled = !ConfigBus.getParameter<bool>("IsDataFiltrationEnabled", true);
            bool wind_width_not_equal = ConfigBus.getParameter<int>("FiltrationWindowWidth", 20) != 20;
            if (df_disabled || wind_width_not_equal)
                override_message += "Предупреждеие: настройка фильтрации графиков (Настройка-Графики-Фильтрация данных) переопределены из текущего проекта FireRisk";
            // The dialog opens if paths need replacing or a warning exists. With neither, the
            // method ends silently.
            if (data.Count > 0 || !string.IsNullOrEmpty(override_message))

            {
                ShowReplacePathDialog(override_message, data);
            }
        }

        private void CheckFDSLatin(IQuery query)
        {
            string fileName = query.getParameter<string>("FileName");
            List<FDS.Interfaces.IFDSObject> objectFDS = new CParserVELBELIA().parse(fileName);
            bool success = true;
            // Only these record names and keys are checked; other records and keys are skipped.
            Dictionary<string, List<string>> latinValues = new Dictionary<string, List<string>> {
                { "&SPEC", new List<string>(){ "ID" } },
                { "&DEVC", new List<string>(){ "ID", "QUANTITY" } },
            };

            List<IssueInfo> issues = new List<IssueInfo>();
            foreach (var obj in objectFDS)
            {
                // A null objName marks that the record's first property has not been read yet.
                string objName = null;
                foreach (var keyValue in obj.getProperties())
                {
                    if (objName == null)
                    {
                        // The first property's key is taken as the record name. If that name is
                        // not in the table, break skips the rest of the record.
                        objName = keyValue.Key;
                        if (!latinValues.ContainsKey(objName)) break;
                        continue;
                    }

                    if (!latinValues[objName].Contains(keyValue.Key)) continue;
                    // The break after the first offending character logs one issue per value. A
                    // &DEVC line with bad characters in both ID and QUANTITY is therefore listed
                    // twice.
                    foreach (char ch in keyValue.Value.ToCharArray())
                    {
                        // A char above 255 lies outside the Latin-1 range.
                        if (ch > 255)
                        {
                            issues.Add(new IssueInfo() { Line = obj.Line });
                            break;
                        }
                    }
                }
            }

            // Issues are logged as one block between separator lines; nothing is logged when there
            // are none.
            if (issues.Count > 0)
            {
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, "--- Проверка допустимых символов -----------------------------------------------");
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, $"В файле {fileName} обнаружены недопустимые символы. Результаты для этих измерителей могут быть неверными.");
                string message;
                foreach (var issue in issues)
                {
                    message = $"Строка \"{issue.Line}\"";
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                }
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, "-----------------------------------------------------------------------------------------");
            }
            query.setParameter("Success", success);
        }

        /// <summary>
        /// Holds the text of the parsed line that contains an offending value.
        /// </summary>
        private class IssueInfo
        {
            public string Line { get; set; } = string.Empty;
        }

        private void ShowReplacePathDialog(string override_message_DataFiltration, Dictionary<IScenario, List<KeyValuePair<string, string>>> scenarios_paths)
        {
            // The dialog must be built on the UI thread. From another thread, the method
            // re-invokes itself there and waits, so the caller blocks until the dialog closes.
            if (!ThreadHelper.IsMainThread())
            {
                ThreadHelper.RunInMainThreadWait(() => ShowReplacePathDialog(override_message_DataFiltration, scenarios_paths));
                return;
            }

            RskCheckFDSPFFilenameDialog controlScenarioPathDialog = new RskCheckFDSPFFilenameDialog();
            controlScenarioPathDialog.PathData = RskCheckFDSPFFilenameDialog.CreatePathData(scenarios_paths);
            controlScenarioPathDialog.OverrideDevices = RskCheckFDSPFFilenameDialog.CreateCollectionView(controlScenarioPathDialog.PathData);
            controlScenarioPathDialog.SetOOverrideMessage_DataFiltration(override_message_DataFiltration);
            // Passing the count hides the path list when only the filtration warning is shown.
            controlScenarioPathDialog.ShowScenarioPath(scenarios_paths.Count > 0);

            Window window = new Window();
            window.Content = controlScenarioPathDialog;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Owner = ParameterBus.getParameter("MainWindow", (Window)null);
            window.ResizeMode = ResizeMode.NoResize;
            window.Width = 350;
            window.Height = 450;

            // Localization is requested before ShowDialog, so the window shows translated text
            // from the start.
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", window);
            bool? result = window.ShowDialog();
            // A null or false result, such as closing the window, leaves every scenario unchanged.
            if (result.GetValueOrDefault())
            {
                foreach (GridData item in controlScenarioPathDialog.PathData)
                {
                    if (item.IsSelect)
                    {
                        string propName;
                        // "FDS" maps to FDSFileName and anything else to PathFinderFileName. These
                        // are the same property names GetFileNameFromRalative uses as keys.
                        if (item.TypeProgramm == "FDS")
                        {
                            propName = "FDSFileName";
                        }
                        else
                        {
                            propName = "PathFinderFileName";
                        }
                        item.Scenario.setPropertyValue(propName, item.NewFile);
                    }
                }
            }
        }

        private List<KeyValuePair<string, string>> GetFileNameFromRalative(IScenario scenario)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();

            string newFileName;
            // The out variable is reused for both checks. The FDS pair, when present, always comes
            // before the PathFinder pair.
            if (!CheckPath(scenario.FdsFileName, scenario.FdsRelativeFileName, out newFileName))
            {
                result.Add(new KeyValuePair<string, string>("FDSFileName", newFileName));
            }
            if (!CheckPath(scenario.PfFileName, scenario.PfRelativeFileName, out newFileName))
            {
                result.Add(new KeyValuePair<string, string>("PathFinderFileName", newFileName));
            }

            return result;
        }

        private bool CheckPath(string old_file_name, string relative_file_name, out string new_file_name)
        {
            new_file_name = string.Empty;

            string projectPath = ParameterBus.getParameter<string>("ProjectFileName", string.Empty);
            // Without a saved project there is no folder to resolve the relative path against, so
            // the path counts as valid and nothing is offered.
            if (string.IsNullOrWhiteSpace(projectPath))
            {
                return true;
            }
            // An empty path or a file that exists on disk counts as valid, and the relative path
            // is not consulted.
            bool success = string.IsNullOrEmpty(old_file_name) || File.Exists(old_file_name);
            if (!success)
            {
                // The relative path is resolved against the folder that holds the project file,
                // taken from ProjectFileName.
                new_file_name = PathHelper.GetAbsolutePath(Path.GetDirectoryName(projectPath), relative_file_name);
                success = !File.Exists(new_file_name);
            }

            return success;
        }

        /// <summary>
        /// Resolves the query's Object to scenarios. A scenario yields itself. A scenario manager,
        /// or a calculation's manager, yields all scenarios under it. Otherwise getObjectCast
        /// supplies one scenario. A missing Object gives an empty list.
        /// </summary>
        private List<IScenario> GetScenarios(IQuery query)
        {
            List<IScenario> scenarios = new List<IScenario>();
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
    }
}
