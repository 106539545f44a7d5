/*
 * Runs the ImportData operation for the scenario named in the query, or for every scenario in
 * Order. For each one it loads fire results through importFDSData and evacuation results through
 * importPFData, then asks for indicators to be recalculated. Each stage is a query sent over
 * MessageBus to other executors, so this class mostly builds result-file paths from the source
 * file name, checks that they exist and puts the queries in order. Progress is reported through
 * nested ProgressBarHelper objects, and each stage takes a sub-helper of its caller's. One
 * cancellation flag, set from the progress bar's cancel message, is checked between stages; it
 * stops later stages without undoing finished ones.
 */
namespace rsk.Executors
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using telrara.Buses;
    using telrara.Info;
    using telrara.Common;
    using telrara.Controls;
    using telrara.Executors;
    using telrara.Objects;
    using telrara.Utils;
    using telrara.Helpers;
    using rsk.Data;
    using rsk.Helpers;
    using rsk.Objects;
    using rsk.Views;
    using Parser;

    /// <summary>
    /// Исполнительный модуль для импорта данных
    /// </summary>
    public class rskImportDataExecutor : CExecutor
    {
        /// <summary>
        /// Set to true by the cancel-button message subscribed in initialize and reset to false at
        /// the start of each import. It is only polled between stages, so a query already sent to
        /// MessageBus runs to completion before the flag is looked at again.
        /// </summary>
        protected Boolean _IsOperationCanceled;

        /// <summary>
        /// Must run before execute is used: it registers ImportData as the code this executor
        /// handles and hooks the cancel message that drives _IsOperationCanceled.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            this.addOperationCode((Int32)eOperationType.ImportData);

            // The handler ignores its argument. Any cancel press, even one between imports, just
            // sets the flag, which importData(IQuery) clears again before it starts.
            MessageBus.subscribeToMessage((Int32)eMessageType.ProgressBarHeplerCancelButtonWasPressed, obj =>
            {
                this._IsOperationCanceled = true;
            });
        }

        /// <summary>
        /// Определяет, может ли этот класс создаваться 
        /// </summary>
        /// <returns>
        /// True, только если этот конкретный класс может быть создан.
        /// False, если класс является родительским для многих модификаций.
        /// </returns>
        /// <remarks>Невозможно поместить статическую функцию в интерфейс. Поэтому присутствует такой метод.</remarks>
        public override Boolean isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Выполняет запрос
        /// </summary>
        /// <param name="query">запрос, который необходимо выполнить.</param>
        public override void execute(IQuery query)
        {
            // A null query is ignored silently rather than raising.
            if (query == null)
            {
                return;
            }

            // Queries with any other operation code are ignored.
            if (query.OperationCode == (int)eOperationType.ImportData)
            {
                importData(query);
            }
        }

        /// <summary>
        /// Top-level import for one query: it picks the scenarios, runs importData(IScenario, ...)
        /// for each, then sends CalcIndicatorsAfterImportData. The finally block allows the log
        /// view to be closed again, which the per-scenario import forbids at its start, so the log
        /// can be closed even when the calculation step throws.
        /// </summary>
        private void importData(IQuery query)
        {
            // Отобразим в заголовке время, прошедшее со старта моделирования.
            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_SET_DIALOG_TITLE, LocalizerBus.getL("ImportDataTitle"));

            // Clearing here means a cancel pressed during an earlier import does not abort this
            // one.
            this._IsOperationCanceled = false;

            // This helper is disposed before the indicator calculation begins. That calculation
            // uses its own helper, created with 95 and 100 where this one uses 0 and 95.
            using (ProgressBarHelper progressBarHelper = new ProgressBarHelper(1, 0, 95))
            {
                // A Scenario parameter restricts the import to that one scenario; without it,
                // every scenario in the model is imported.
                IScenario scenario = query.getParameter<IScenario>("Scenario", null);
                List<IScenario> allScenarioList = new List<IScenario>();
                if (scenario != null)
                {
                    allScenarioList.Add(scenario);
                }
                else
                {
                    // This list is used only by the new-point check below; the import loop builds
                    // its own list from the same ordered query.
                    allScenarioList.AddRange(_model.getObjectsCast<IScenario>().OrderBy<IScenario, Int32>(s => s.Order));
                }

                // The check runs only when the NeedImportNewPoint setting is off and the import is
                // not evacuation-only. Example: two scenarios whose getChild<ICalculationPoint>()
                // both return null, setting off, ImportDataName empty → the prompt appears; if
                // either scenario already has a point, it does not.
                if (!ConfigBus.getParameter("NeedImportNewPoint", true) && (query.getParameter<String>("ImportDataName", String.Empty) != "Evacuation"))
                {
                    if (allScenarioList.TrueForAll(s => s.getChild<ICalculationPoint>() == null))
                    {
                        if (MessageBox.Show("В программе отключено создание новых точек при импорте. Вы хотите включить создание точек?", "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        {
                            // After a Yes the setting is saved and the matching instrument is told
                            // to refresh its state. A No leaves the setting off, and the import
                            // goes on either way.
                            ConfigBus.setParameter("NeedImportNewPoint", true);
                            MessageBus.sendMessage((int)MessageCode.UPDATE_STATE_INSTRUMENT, "rskNeedImportNewPointInstrument");
                        }
                    }
                }

                // Multi-scenario path: ImportScenariosWasBegin and ImportScenariosWasFinished
                // bracket the loop, and the finish query is sent even when the loop stops on
                // cancel.
                if (scenario == null)
                {
                    List<IScenario> scenarios = _model.getObjectsCast<IScenario>().OrderBy<IScenario, Int32>(s => s.Order).ToList();
                    MessageBus.sendQuery(eOperationType.ImportScenariosWasBegin);

                    // One sub-step per scenario. With zero scenarios the loop body never runs, but
                    // the begin and finish queries are still sent.
                    using (ProgressBarHelper scenariosProgressbarHelper = progressBarHelper.CreateSubProgressBarHelper(scenarios.Count))
                    {
                        for (Int32 i = 0; i < scenarios.Count; i++)
                        {
                            IScenario s = scenarios[i];
                            importData(s, scenariosProgressbarHelper, query);
                            // Two blank lines in the log separate the output of consecutive
                            // scenarios.
                            String unknoken = Environment.NewLine + Environment.NewLine;
                            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, unknoken);

                            // On the UI thread, an empty delegate invoked at Background priority
                            // makes the dispatcher first run queued work of higher priority. A
                            // pending cancel click can therefore set the flag before it is tested
                            // below.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, () => { });

                            // Cancel stops after the current scenario; scenarios already imported
                            // keep their data.
                            if (this._IsOperationCanceled)
                            {
                                break;
                            }
                        }
                    }

                    MessageBus.sendQuery(eOperationType.ImportScenariosWasFinished);
                }
                else
                {
                    // Single-scenario path passes the outer helper on directly, with no
                    // per-scenario sub-helper.
                    this.importData(scenario, progressBarHelper, query);
                }
            }

            try
            {
                // The indicator calculation runs even after a cancel, over whatever data was
                // loaded.
                using (ProgressBarHelper phForCalc = new ProgressBarHelper(1, 95, 100))
                {
                    CQuery queryCalc = new CQuery(eOperationType.CalcIndicatorsAfterImportData);
                    queryCalc.setParameter("ProgressBarHelper", phForCalc);
                    // Scenario and ImportDataName are forwarded as they were in the incoming
                    // query, null when absent, so the calculation covers the same scope and import
                    // type.
                    queryCalc.setParameter("Scenario", query.getParameter<Object>("Scenario", null));
                    queryCalc.setParameter("ImportDataName", query.getParameter<Object>("ImportDataName", null));
                    MessageBus.sendQuery(queryCalc);
                }
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // Runs whether or not the calculation throws: it allows the log view to be closed
                // again, selects the first active error and refreshes all views.
                CLogViewCommand cmd = new CLogViewCommand();
                cmd.IsClosingEnabled = true;
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_COMMAND, cmd);
                MessageBus.sendQuery(eOperationType.SelectTheFirstActiveError);
                MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
                MessageBus.sendMessage(eMessageType.GUIChanged, null);
            }
        }

        /// <summary>
        /// Imports one scenario. A null scenario is skipped; otherwise the fire half and then the
        /// evacuation half run under one sub-helper of progressbarStepCount steps.
        /// </summary>
        private void importData(IScenario scenario, ProgressBarHelper progressBarHelper, IQuery queryImportData)
        {
            if (scenario == null)
            {
                return;
            }

            // Read with an empty-string default, so a query without ImportDataName runs the full
            // import.
            String importDataName = queryImportData.getParameter<String>("ImportDataName", String.Empty);

            // "VELBELIA" imports keep existing evacuation paths, since they do not touch evacuation
            // data; every other import type rebuilds them later.
            if (importDataName != "VELBELIA")
            {
                scenario.EvacuationPaths.Clear();
            }

            String message = String.Format(LocalizerBus.getL("importDataStarted"), scenario.getName());
            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
            // Full imports use two progress steps, fire then evacuation. "VELBELIA" and "Evacuation"
            // imports run only one of the two halves, so they use one step.
            Int32 progressbarStepCount = 2;

            if ((importDataName == "VELBELIA") || (importDataName == "Evacuation"))
            {
                progressbarStepCount = 1;
            }

            // The log view is made non-closable while the scenario imports. Only the finally block
            // in importData(IQuery) turns closing back on, after all scenarios and the
            // calculation.
            CLogViewCommand cmd = new CLogViewCommand();
            cmd.IsClosingEnabled = false;
            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_COMMAND, cmd);

            // Both halves get the same helper and take their own sub-helpers from it. Example:
            // "Evacuation" → importFDSData returns at once and only importPFData runs; "VELBELIA"
            // → AfterImportFDSData returns at once and only the fire half runs; any other value →
            // both run.
            using (ProgressBarHelper phd = progressBarHelper.CreateSubProgressBarHelper(progressbarStepCount))
            {
                this.importFDSData(scenario, phd, queryImportData);
                AfterImportFDSData(scenario, phd, importDataName);
            }
        }

        /// <summary>
        /// Evacuation data is imported only when the import is not "VELBELIA" and the fire part was not
        /// cancelled.
        /// </summary>
        private void AfterImportFDSData(IScenario scenario, ProgressBarHelper progressBarHelper, String ImportDataName)
        {
            if (scenario == null || ImportDataName == "VELBELIA")
            {
                return;
            }

            if (!this._IsOperationCanceled)
            {
                // After a cancel during the fire half, the indicator step in AfterImportPFData is
                // skipped for this scenario as well.
                this.importPFData(scenario, progressBarHelper);
                // AfterImportPFData runs even when importPFData returned early over a missing
                // file, so indicators are still recalculated over what the scenario holds.
                AfterImportPFData(scenario, progressBarHelper);
            }
        }

        /// <summary>
        /// Refreshes state that depends on the evacuation results. It updates the combo-box
        /// property lists of the scenario's calculation points, then runs CalcIndicator for this
        /// scenario with logging and linked-room update on, then refreshes the table views.
        /// </summary>
        private void AfterImportPFData(IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            if (scenario == null)
            {
                return;
            }

            // обновим данные для списков выбора свойств.
            List<ICalculationPoint> calculationPoints = new List<ICalculationPoint>();
            // getAllChildsCast fills the list passed in with the scenario's calculation points.
            scenario.getAllChildsCast(calculationPoints);

            for (Int32 i = 0; i < calculationPoints.Count; i++)
            {
                calculationPoints[i].updateComboBoxProperties();
            }

            // An empty message separates the calculation output from the import output in the log.
            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, String.Empty);

            CQuery queryCalcIndicator = new CQuery(eOperationType.CalcIndicator);
            queryCalcIndicator.setParameter("Scenario", scenario);
            queryCalcIndicator.setParameter("IsLogging", true);
            queryCalcIndicator.setParameter("IsUpdatePointLinkedRoomPF", true);
            // The calculation reports progress on the same helper the import used, so its steps
            // count inside this scenario's share.
            queryCalcIndicator.setParameter("ProgressBarHelper", progressBarHelper);

            MessageBus.sendQuery(queryCalcIndicator);

            MessageBus.sendMessage(MessageNames.UPDATE_TABLE_VIEWS, null);
        }

        /// <summary>
        /// Loads the fire results of one scenario from the file in FdsFileName and the CSV files
        /// beside it. A blank name or a missing file is only logged, and the method returns before
        /// any earlier data is removed. Otherwise it reads versions, removes old FDS-tagged records
        /// and loads objects. It then loads device, heat-release and optional slice data, and
        /// finally links points.
        /// </summary>
        private void importFDSData(IScenario scenario, ProgressBarHelper progressBarHelper, IQuery queryImportData)
        {
            // An evacuation-only import skips this method entirely, leaving the scenario's earlier
            // fire data in place.
            if (queryImportData.getParameter<String>("ImportDataName", String.Empty) == "Evacuation")
            {
                return;
            }

            String message = LocalizerBus.getL("importFDSDataStarted");
            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

            String fdsFileName = scenario.FdsFileName;

            if (String.IsNullOrWhiteSpace(fdsFileName))
            {
                message = String.Format(LocalizerBus.getL("FDSFileNameIsEmpty"));
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                return;
            }

            // The path is normalised by LongPathHelper before any file check, and every companion
            // file name below is derived from this form.
            fdsFileName = LongPathHelper.GetCompatibleLongOrShortPath(fdsFileName);

            if (!File.Exists(fdsFileName))
            {
                // The \\?\ long-path prefix, if present, is stripped only from the path shown in
                // the log.
                message = String.Format(LocalizerBus.getL("fdsFileNotFound"), fdsFileName.Replace(@"\\?\", ""));
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                return;
            }

            CQuery query = null;
            // Seven sub-steps for this half. The device and heat-release loaders receive the same
            // helper and can report on it too.
            const Int32 progressBarHelperStepCount = 7;
            Int32 progressBarHelperWorkStepCount = progressBarHelperStepCount;

            using (ProgressBarHelper phd = progressBarHelper.CreateSubProgressBarHelper(progressBarHelperStepCount))
            {
                //Проверить наличие кирилицы в пути если стоит параметр
                if (ConfigBus.getParameter<Boolean>("IsCheckFDSLatin", false))
                {
                    // Runs only when IsCheckFDSLatin is set. Nothing is read back from this query,
                    // so its outcome does not stop the import here.
                    MessageBus.sendQuery(eOperationType.CheckForLatinInPath, "FileName", fdsFileName);
                }

                // Получим версию FDS, VELBELIA и FDS ввода (Source).
                query = new CQuery(eOperationType.LoadFDSVersion);
                query.setParameter("Scenario", scenario);
                query.setParameter("FileName", fdsFileName);
                MessageBus.sendQuery(query);
                // Each of the three version queries returns its value as a parameter on the same
                // query object. A missing parameter stores an empty string in the scenario
                // property, overwriting any earlier value.
                String fdsVersion = query.getParameter<String>("FDSVersion", String.Empty);
                scenario.setPropertyValue("FDSVersion", fdsVersion);
                phd.Step();
                progressBarHelperWorkStepCount--;

                query = new CQuery(eOperationType.LoadPyrosimVersion);
                query.setParameter("Scenario", scenario);
                query.setParameter("FileName", fdsFileName);
                MessageBus.sendQuery(query);
                String pyrosimVersion = query.getParameter<String>("PyrosimVersion", String.Empty);
                scenario.setPropertyValue("PyrosimVersion", pyrosimVersion);
                phd.Step();
                progressBarHelperWorkStepCount--;

                query = new CQuery(eOperationType.LoadVELBELIACalculationProgramName);
                query.setParameter("Scenario", scenario);
                query.setParameter("FileName", fdsFileName);
                MessageBus.sendQuery(query);
                String velbeliaCalculationProgram = query.getParameter<String>("VELBELIACalculationProgramName", String.Empty);
                scenario.setPropertyValue("VELBELIACalculationProgram", velbeliaCalculationProgram);
                phd.Step();
                progressBarHelperWorkStepCount--;

                // Доп. файлы.
                Boolean isSuccessfully = true;

                // Получим путь к файлу с показаниями прибора.
                HashSet<String> deviceFiles = new HashSet<String>();
                // Companion files share the source file's directory and base name. Example:
                // dir\run.fds gives dir\run_devc.csv.
                String deviceFile1 = Path.GetDirectoryName(fdsFileName) + @"\" + Path.GetFileNameWithoutExtension(fdsFileName) + "_devc.csv";
                if (File.Exists(deviceFile1))
                {
                    deviceFiles.Add(deviceFile1);
                }
                else
                {
                    // When the plain name is absent, the name returned by
                    // CCommonFunctions.getEncodedFileName is tried instead.
                    String encFile = CCommonFunctions.getEncodedFileName(deviceFile1);
                    if (File.Exists(encFile))
                        deviceFiles.Add(encFile);
                }

                // Numbered device files are probed from _1 upward, and the search stops at the
                // first number for which neither name exists, with 999 the last one tried.
                // Example: run_1_devc.csv and run_2_devc.csv present, run_3 absent → two numbered
                // files. A missing run_devc.csv does not stop this search.
                for (Int32 i = 1; i < 1000; i++)
                {
                    Boolean flag = false;
                    String deviceFile = Path.GetDirectoryName(fdsFileName) + @"\" + Path.GetFileNameWithoutExtension(fdsFileName) + "_" + i + "_devc.csv";

                    if (File.Exists(deviceFile))
                    {
                        // The set drops a name seen twice.
                        deviceFiles.Add(deviceFile);
                        flag = true;
                    }
                    else
                    {
                        String encFile = CCommonFunctions.getEncodedFileName(deviceFile);
                        if (File.Exists(encFile))
                        {
                            deviceFiles.Add(encFile);
                            flag = true;
                        }
                    }
                    if (!flag)
                    {
                        break;
                    }
                }


                // With no device file at all the import continues, but the final message reports a
                // plain finish instead of a successful one.
                if (deviceFiles.Count == 0)
                {
                    message = String.Format(LocalizerBus.getL("fdsDevsFileNotFound"), deviceFile1.Replace(@"\\?\", ""));
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                    isSuccessfully = false;
                }


                // Удаление ранее загруженных точек.
                query = new CQuery((int)QueryCode.REMOVE_RECORDS);
                // Removal runs before loading, so the load below starts without the records tagged
                // FDS by the previous import of this scenario.
                query.setParameter("SectionId", scenario.getId());
                query.setParameter("Tag", "FDS");
                MessageBus.sendQuery(query);
                phd.Step();
                progressBarHelperWorkStepCount--;

                // Загрузка данных.
                query = new CQuery(eOperationType.LoadObjectsFromFDSFile);
                query.setParameter("Scenario", scenario);
                query.setParameter("FileName", fdsFileName);
                MessageBus.sendQuery(query);

                List<IFDSDevice> FDSDevicesWithMaxValues;
                // Devices reported by the loader are appended to a list kept on the outer import
                // query, so a multi-scenario import collects every scenario's entries. Example:
                // scenario 1 adds 2 devices and scenario 2 adds 3 → the list stored under
                // FDSDevicesWithSETPOINT holds 5.
                if (queryImportData.isParameterExists("FDSDevicesWithSETPOINT"))
                {
                    FDSDevicesWithMaxValues = queryImportData.getParameter<List<IFDSDevice>>("FDSDevicesWithSETPOINT");
                }
                else
                {
                    FDSDevicesWithMaxValues = new List<IFDSDevice>();
                }
                if (query.isParameterExists("FDSDevicesWithSETPOINT"))
                {
                    FDSDevicesWithMaxValues.AddRange(query.getParameter<List<IFDSDevice>>("FDSDevicesWithSETPOINT"));
                }
                queryImportData.setParameter("FDSDevicesWithSETPOINT", FDSDevicesWithMaxValues);

                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, () => { });

                // Everything after object loading is nested under cancel checks, so each later
                // stage runs only if no cancel arrived during the one before. Data already loaded
                // is not rolled back.
                if (!this._IsOperationCanceled)
                {
                    phd.Step();
                    progressBarHelperWorkStepCount--;
                    // Device files are loaded with one query each, and the cancel flag is checked
                    // after every file.
                    foreach (String deviceFile in deviceFiles)
                    {
                        // Загрузка данных за период.
                        query = new CQuery(eOperationType.LoadMeasuringResultsFromFDSDeviceFile);
                        query.setParameter("Scenario", scenario);
                        query.setParameter("FileName", deviceFile);
                        query.setParameter("ProgressBarHelper", phd);

                        MessageBus.sendQuery(query);
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, () => { });

                        if (this._IsOperationCanceled)
                        {
                            // Прервано пользователем.
                            break;
                        }
                    }

                    if (!this._IsOperationCanceled)
                    {
                        phd.Step();
                        progressBarHelperWorkStepCount--;

                        // Файл с HRR.
                        String hrrFile1 = Path.GetDirectoryName(fdsFileName) + @"\" + Path.GetFileNameWithoutExtension(fdsFileName) + "_hrr.csv";
                        String hrrEncFile = CCommonFunctions.getEncodedFileName(hrrFile1);
                        if (File.Exists(hrrFile1) || File.Exists(hrrEncFile))
                        {
                            query = new CQuery(eOperationType.LoadMeasuringResultsFromFDSDeviceFile);
                            query.setParameter("Scenario", scenario);
                            query.setParameter("FileName", hrrFile1);
                            query.setParameter("ProgressBarHelper", phd);

                            MessageBus.sendQuery(query);
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, () => { });
                        }
                        else
                        {
                            message = String.Format(LocalizerBus.getL("hrrFileNotFound"), hrrFile1.Replace(@"\\?\", ""));
                            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                            isSuccessfully = false;
                        }

                        if (!this._IsOperationCanceled)
                        {
                            // Slices are imported only when IsImportSlicesAutomatically is on and
                            // the executable path from the SmokeViewPath setting exists. A missing
                            // executable is logged but leaves isSuccessfully unchanged.
                            if (ConfigBus.getParameter<Boolean>("IsImportSlicesAutomatically", false))
                            {
                                message = LocalizerBus.getL("importFrames");
                                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                                String fileName = ConfigBus.getParameter<string>("SmokeViewPath", ConfigBus.SmokeViewPathDefaultPath);

                                if (String.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
                                {
                                    message = LocalizerBus.getL("SmokeViewExeNotFound");
                                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                                }
                                else
                                {
                                    // Слайсы.
                                    query = new CQuery(eOperationType.ImportSlices);
                                    query.setParameter("Scenario", scenario);
                                    MessageBus.sendQuery(query);

                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, () => { });
                                }
                            }

                            if (!this._IsOperationCanceled)
                            {
                                // Связывание точек.
                                CQuery lnkPointsQuery = new CQuery(eOperationType.LinkPoints);
                                // Points are linked last, after every data file has loaded; a
                                // cancel seen at any earlier check skips this step.
                                lnkPointsQuery.setParameter("Scenario", scenario);
                                MessageBus.sendQuery(lnkPointsQuery);
                            }
                        }
                    }
                }

                // Cancellation takes precedence over success; otherwise isSuccessfully picks
                // between the two completion texts. The cancel text carries the same WNG prefix as
                // the warning block in importPFData.
                if (!this._IsOperationCanceled)
                {
                    if (isSuccessfully)
                        message = LocalizerBus.getL("ImportDataWasSuccessfullyFinished");
                    else
                        message = LocalizerBus.getL("ImportDataWasFinished");
                }
                else
                {
                    message = "WNG" + LocalizerBus.getL("ImportDataWasCancelled");
                }
            }

            // Sent after the helper is disposed. The early returns above exit without this status
            // line.
            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
        }

        /// <summary>
        /// Loads evacuation results of one scenario from PfFileName and its companion files.
        /// Previous IPFPeople objects are removed before any file check, so a missing file still
        /// leaves the scenario without them. Required files are the source, _doors.csv, _rooms.csv,
        /// _occupants.csv and the .txt. A missing one is logged and ends the method, skipping both
        /// the status message and the rebuild of evacuation paths at the end.
        /// </summary>
        private void importPFData(IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            Boolean isSuccessfully = true;
            const Int32 progressbarStepCount = 7;
            Int32 progressbarWorkStepCount = progressbarStepCount;

            using (ProgressBarHelper phd = progressBarHelper.CreateSubProgressBarHelper(progressbarStepCount))
            {
                // Удаление предыдущих результатов расчета.
                List<IPFPeople> people = new List<IPFPeople>();
                scenario.getAllChildsCast(people);
                // ConvertAll only widens each item to IObject for removeObjects.
                base.Model.removeObjects(people.ConvertAll<IObject>((o => { return o; })));

                String message = Environment.NewLine + LocalizerBus.getL("ImportPFDataStarted");
                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                String pfFileName = scenario.PfFileName;

                if (String.IsNullOrWhiteSpace(pfFileName))
                {
                    message = String.Format(LocalizerBus.getL("PFFileNameIsEmpty"));
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                    return;
                }

                pfFileName = LongPathHelper.GetCompatibleLongOrShortPath(pfFileName);

                // Проверим наличие исходного файла.
                if (!File.Exists(pfFileName))
                {
                    message = String.Format(LocalizerBus.getL("pfFileNotFound"), pfFileName.Replace(@"\\?\", ""));
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                    return;
                }

                // Проверим наличие файла с дверями.
                String doorsFile1 = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + "_doors.csv";

                if (!File.Exists(doorsFile1))
                {
                    message = String.Format(LocalizerBus.getL("doorsFileNotFound"), doorsFile1.Replace(@"\\?\", ""));
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                    return;
                }

                // Проверим наличие файла с зонами.
                String zonesFile1 = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + "_rooms.csv";

                if (!File.Exists(zonesFile1))
                {
                    message = String.Format(LocalizerBus.getL("roomsFileNotFound"), zonesFile1.Replace(@"\\?\", ""));
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                    return;
                }

                // Проверим наличие файла с измерительными зонами.
                String regionsFile = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + "_measurement-regions.csv";

                // Проверим наличие файла с основными параметрами.
                String occupantsFile1 = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + "_occupants.csv";
                if (!File.Exists(occupantsFile1))
                {
                    message = String.Format(LocalizerBus.getL("occupantsFileNotFound"), occupantsFile1.Replace(@"\\?\", ""));
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                    return;
                }

                // Проверим наличие общего файла с информацией.
                String commonFileName1 = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + ".txt";

                if (!File.Exists(commonFileName1))
                {
                    message = String.Format(LocalizerBus.getL("commonPFFileNotFound"), commonFileName1.Replace(@"\\?\", ""));
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                    return;
                }

                //Удаление ранее созданных объектов.
                IQuery query = new CQuery((int)QueryCode.REMOVE_RECORDS);
                // PF-tagged records are removed only after every required file was found but
                // before the version check, so an unsupported version still leaves the scenario
                // without them.
                query.setParameter("SectionId", scenario.getId());
                query.setParameter("Tag", "PF");
                MessageBus.sendQuery(query);

                // Получим версию файла.
                query = new CQuery(eOperationType.GetPFFileVersion);
                query.setParameter("FileName", commonFileName1);
                MessageBus.sendQuery(query);
                // A version missing from the reply defaults to 0, which the check below rejects.
                Int32 fileVersion = query.getParameter<Int32>("Version", 0);
                scenario.PFFileVersion = fileVersion;

                // Определим кодировку файла.
                Encoding encoding = Encoding.Default;
                // Version 6 and higher select UTF8 and lower versions keep Encoding.Default, but
                // anything below 7 stops just after. Example: version 5 → Default, then rejected
                // with PFFileNotSupportedVersion; version 7 → UTF8, and the import continues.
                if (fileVersion >= 6)
                {
                    encoding = Encoding.UTF8;
                }

                if (fileVersion < 7)
                {
                    message = String.Format(LocalizerBus.getL("PFFileNotSupportedVersion"), fileVersion);
                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                    return;
                }

                // Загрузка информации об обрабатываемом файле.
                query = new CQuery(eOperationType.LoadInfoFromPFFile);
                // The chosen encoding is passed with every read query below.
                query.setParameter("Encoding", encoding);
                query.setParameter("FileName", commonFileName1);
                MessageBus.sendQuery(query);

                // Обнулим версию.
                scenario.setPropertyValue("PFVersion", String.Empty);

                // Получим версию программы, осуществляющий расчет по ППТСЛ, (9.7.0.2080 или 6.19.0.0) исходя из данных в файле _summary.txt (если таковой имеется). 
                String summaryFile1 = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + "_summary.txt";

                // The program version is taken from _summary.txt only when the file exists and the
                // reply carries PFProgramVersion. Otherwise PFVersion stays empty after the reset
                // above.
                if (File.Exists(summaryFile1))
                {
                    query = new CQuery(eOperationType.GetPFProgramVersion);
                    query.setParameter("Scenario", scenario);
                    query.setParameter("Encoding", encoding);
                    query.setParameter("FileName", summaryFile1);
                    MessageBus.sendQuery(query);

                    if (query.isParameterExists("PFProgramVersion"))
                    {
                        String programVersion = query.getParameter<String>("PFProgramVersion", String.Empty);
                        scenario.setPropertyValue("PFVersion", programVersion);
                    }
                }

                phd.Step();
                progressbarWorkStepCount--;

                // Импортируем пороги опасностей дверей.
                query = new CQuery(eOperationType.LoadPFDataFile);
                query.setParameter("Scenario", scenario);
                query.setParameter("Encoding", encoding);
                query.setParameter("FileName", doorsFile1);
                query.setParameter("ProgressBarHelper", phd);

                // The data files load in a fixed order: doors, rooms, occupants, the optional
                // regions file, then the common .txt. Each load runs only if no cancel has been
                // seen, and all of them report on the same helper.
                MessageBus.sendQuery(query);

                if (!_IsOperationCanceled)
                {
                    //Импортируем пороги опасностей зон.
                    query = new CQuery(eOperationType.LoadPFDataFile);
                    query.setParameter("Scenario", scenario);
                    query.setParameter("Encoding", encoding);
                    query.setParameter("FileName", zonesFile1);
                    query.setParameter("ProgressBarHelper", phd);

                    MessageBus.sendQuery(query);

                    if (!_IsOperationCanceled)
                    {
                        //Импортируем пороги опасностей людей.
                        query = new CQuery(eOperationType.LoadPFDataFile);
                        query.setParameter("Scenario", scenario);
                        query.setParameter("Encoding", encoding);
                        query.setParameter("FileName", occupantsFile1);
                        query.setParameter("ProgressBarHelper", phd);

                        MessageBus.sendQuery(query);

                        if (!_IsOperationCanceled)
                        {
                            // _measurement-regions нет в файлах последних версий ППТСЛ
                            if (File.Exists(regionsFile))
                            {
                                //Импортируем пороги опасностей построенных областей.
                                query = new CQuery(eOperationType.LoadPFDataFile);
                                query.setParameter("Scenario", scenario);
                                query.setParameter("Encoding", encoding);
                                query.setParameter("FileName", regionsFile);
                                query.setParameter("ProgressBarHelper", phd);

                                MessageBus.sendQuery(query);
                            }

                            if (!_IsOperationCanceled)
                            {
                                // Импортируем результаты в файле с информацией.
                                query = new CQuery(eOperationType.LoadPFDataFile);
                                query.setParameter("Scenario", scenario);
                                query.setParameter("Encoding", encoding);
                                query.setParameter("FileName", commonFileName1);
                                query.setParameter("ProgressBarHelper", phd);
                                MessageBus.sendQuery(query);
                            }

                            if (!_IsOperationCanceled)
                            {
                                // Удалим время начала движения.
                                List<IPFDoor> doors = new List<IPFDoor>();
                                scenario.getAllChildsCast(doors);
                                for (Int32 i = 0; i < doors.Count; i++)
                                {
                                    doors[i].IsChangeNotificationEnabled = false;
                                    // Change notification is off only while each door's
                                    // StartEvacuationTime is reset to NaN, and is turned back on
                                    // straight after.
                                    doors[i].StartEvacuationTime = Double.NaN;
                                    doors[i].IsChangeNotificationEnabled = true;
                                }

                                //Определим общий файл.
                                Boolean isAllInOne = PFUtils.IsAllInOne(pfFileName, out List<string> otherFiles);

                                // The single detailed file is used only when IsAllInOne reports
                                // one; otherwise the per-person files listed in otherFiles are
                                // loaded.
                                String occupantsDetailedFile = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + "_occupants_detailed.csv";

                                // Проверим наличие отдельных файлов _occupants_*.csv.
                                if (!isAllInOne && otherFiles.Count == 0)
                                {
                                    // Neither form of detailed occupant data exists. This is
                                    // logged and marks the import as not fully successful, but the
                                    // remaining steps still run with nothing to load.
                                    message = LocalizerBus.getL("OccupantsDetailedFilesNotFound");
                                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                                    isSuccessfully = false;
                                }

                                // Требуется обновить график направления движения людей.

                                query = new CQuery(eOperationType.RemoveGraphInfo);
                                // Old route graph data is removed before the per-person files are
                                // read.
                                query.setParameter("Scenario", scenario);
                                query.setParameter("IsAllInOne", true);
                                MessageBus.sendQuery(query);

                                // Door distance data is cleared here and rebuilt by
                                // CalcDoorDistances after loading, so values from the previous
                                // import are not mixed in.
                                scenario.ClearDoorDistancesData();

                                // One list is handed to each detailed-file load, so positions
                                // reported from all files collect together for the warning below.
                                List<KeyValuePair<String, List<String>>> UnknownNearestDoorPositions = new List<KeyValuePair<String, List<String>>>();

                                if (isAllInOne)
                                {
                                    // The progress line shows 0 percent for the single detailed
                                    // file; its end line is sent with LOG_LAST_STRING_MESSAGE.
                                    message = String.Format(LocalizerBus.getL("ImportFileProcess"), "*_occupants_detailed.csv", 0);
                                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                                    query = new CQuery(eOperationType.LoadPFDataFile);
                                    query.setParameter("Scenario", scenario);
                                    query.setParameter("Encoding", encoding);
                                    query.setParameter("FileName", occupantsDetailedFile);
                                    query.setParameter("UnknownNearestDoorPositions", UnknownNearestDoorPositions);
                                    query.setParameter("ProgressBarHelper", phd);
                                    MessageBus.sendQuery(query);

                                    message = String.Format(LocalizerBus.getL("ImportFileProcessEnd"), occupantsDetailedFile);
                                    MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, message);
                                }
                                else
                                {
                                    Int32 k = 1;
                                    Int32 max = otherFiles.Count;
                                    // Each file gets one step of a sub-helper sized to the file
                                    // count. With zero files the loop is skipped, but
                                    // ImportPFDataFileProcessing is still sent.
                                    using (ProgressBarHelper phdPaths = phd.CreateSubProgressBarHelper(max))
                                    {
                                        foreach (String f in otherFiles)
                                        {
                                            // Percent is the file index over the count, truncated,
                                            // and is computed before file k loads. Example: 3
                                            // files → 33, 66, 100, since 1/3*100 = 33.3 and
                                            // 2/3*100 = 66.7 both cut down.
                                            Int32 percent = (Int32)(k / (Single)max * 100);
                                            message = String.Format(LocalizerBus.getL("ImportFileProcess"), "*_occupants_*.csv", percent);
                                            MessageBus.sendMessage((int)MessageCode.LOG_LAST_STRING_MESSAGE, message);


                                            query = new CQuery(eOperationType.LoadPFDataFile);
                                            query.setParameter("Scenario", scenario);
                                            query.setParameter("Encoding", encoding);
                                            query.setParameter("FileName", f);
                                            query.setParameter("UnknownNearestDoorPositions", UnknownNearestDoorPositions);
                                            query.setParameter("ProgressBarHelper", phdPaths);

                                            MessageBus.sendQuery(query);

                                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, () => { });

                                            // A cancel stops before the next file and also skips
                                            // ImportPFDataFileProcessing.
                                            if (this._IsOperationCanceled)
                                                break;

                                            k += 1;
                                        }

                                        if (!this._IsOperationCanceled)
                                        {
                                            // The processing query runs once after all per-person
                                            // files, not after each.
                                            query = new CQuery(eOperationType.ImportPFDataFileProcessing, "Scenario", scenario);
                                            MessageBus.sendQuery(query);
                                        }
                                    }
                                }

                                if (!this._IsOperationCanceled)
                                {
                                    // Вывод.
                                    if (UnknownNearestDoorPositions.Count > 0)
                                    {
                                        // Warnings are sorted by key with String.CompareTo, and
                                        // each entry's values are joined with ", ". Example: key
                                        // D2 with [7, 9] and key D1 with [3] → the D1 line first,
                                        // then D2 with "7, 9".
                                        UnknownNearestDoorPositions.Sort((x, y) => x.Key.CompareTo(y.Key));
                                        StringBuilder sb = new StringBuilder("WNG");
                                        String msgFormat = LocalizerBus.getL("UnknownNearestDoor");

                                        foreach (KeyValuePair<String, List<String>> kv in UnknownNearestDoorPositions)
                                        {
                                            String id = String.Empty;
                                            for (Int32 i = 0; i < kv.Value.Count; i++)
                                            {
                                                if (i > 0)
                                                    id += ", ";
                                                id += kv.Value[i];
                                            }
                                            sb.AppendFormat(msgFormat, kv.Key, id);
                                            sb.AppendLine();
                                        }

                                        // A closing hint from the DecreaseCSVfrequency text
                                        // follows the list, and the whole block goes out as one
                                        // WNG-prefixed log message.
                                        String warningMessages = LocalizerBus.getL("DecreaseCSVfrequency");
                                        sb.AppendLine(warningMessages);

                                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, sb.ToString());
                                    }
                                    // Door distances are recalculated from the freshly loaded
                                    // data, even when some positions had no known nearest door.
                                    scenario.CalcDoorDistances();

                                    // Результат расчета (*_summary.txt).
                                    String summaryFile = Path.GetDirectoryName(pfFileName) + @"\" + Path.GetFileNameWithoutExtension(pfFileName) + "_summary.txt";

                                    // The summary file is optional for loading, but its absence
                                    // marks the import as not fully successful.
                                    if (!File.Exists(summaryFile))
                                    {
                                        message = String.Format(LocalizerBus.getL("summaryPFFileNotFound"), summaryFile.Replace(@"\\?\", ""));
                                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                                        isSuccessfully = false;
                                    }
                                    else
                                    {
                                        query = new CQuery(eOperationType.LoadPFDataFile);
                                        query.setParameter("Scenario", scenario);
                                        query.setParameter("Encoding", encoding);
                                        query.setParameter("FileName", summaryFile);
                                        query.setParameter("ProgressBarHelper", phd);
                                        MessageBus.sendQuery(query);
                                    }

                                    // Screenshots are made only when
                                    // IsImportPathfinderScreenshotsAutomatically is on and the
                                    // executable path from PathfinderResultsEXE_Path exists. A
                                    // missing executable is logged without affecting
                                    // isSuccessfully.
                                    if (ConfigBus.getParameter("IsImportPathfinderScreenshotsAutomatically", false))
                                    {
                                        message = LocalizerBus.getL("CreatingPathfinderScreenshots");
                                        MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);

                                        String pathfinderResultsEXE_Path = ConfigBus.getParameter<string>("PathfinderResultsEXE_Path", PFUtils.DefaultPathfinderResultsEXE_Path);

                                        if (String.IsNullOrWhiteSpace(pathfinderResultsEXE_Path) || !File.Exists(pathfinderResultsEXE_Path))
                                        {
                                            message = LocalizerBus.getL("PathfinderResultsEXENotFound");
                                            MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
                                        }
                                        else
                                        {
                                            query = new CQuery(eOperationType.CreatePathfinderScreenshots, "Object", scenario);
                                            MessageBus.sendQuery(query);

                                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, () => { });
                                        }
                                    }

                                    //проверка на повторяющиеся имена объектов в сценарии
                                    if (!this._IsOperationCanceled)
                                    {
                                        // The duplicate-name check covers only IPFRegion objects
                                        // among the scenario's children.
                                        List<IObject> objs = new List<IObject>();
                                        List<IObject> zones = new List<IObject>();
                                        scenario.getAllChilds(objs);
                                        zones.AddRange(objs.FindAll(x => (x is IPFRegion)));
                                        {
                                            Dictionary<String, List<IObject>> listZones = new Dictionary<String, List<IObject>>();
                                            foreach (IObject zone in zones)
                                            {
                                                String name = zone.getName();
                                                // Regions are grouped by getName, and IndexOf keeps
                                                // the same object from being counted twice in its
                                                // group.
                                                if (!listZones.ContainsKey(name))
                                                {
                                                    listZones.Add(name, new List<IObject>());
                                                }
                                                if (listZones[name].IndexOf(zone) == -1)
                                                    listZones[name].Add(zone);
                                            }
                                            {
                                                List<string> message2 = new List<string>();
                                                foreach (KeyValuePair<String, List<IObject>> list in listZones)
                                                {
                                                    // Only names shared by more than one region are
                                                    // reported. Example: three regions named Hall → one
                                                    // line giving Hall and the count 3.
                                                    if (list.Value.Count > 1)
                                                    {
                                                        message = $"Объект с именем {"\"" + list.Key + "\""} повторяется {list.Value.Count} раз(а)";
                                                        message2.Add(message);
                                                    }
                                                }
                                                if (message2.Count > 0)
                                                {
                                                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Empty);
                                                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, "Проверка имён объектов");
                                                    // Each duplicate line is prefixed with
                                                    // Header:Attention; and the block is framed by blank
                                                    // lines and a heading line before and after.
                                                    message2.ForEach(msg2 => MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, $"Header:Attention;{msg2}"));
                                                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, "Проверка имён объектов завершена");
                                                    MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, string.Empty);
                                                }
                                                ThreadHelper.DoEvents();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The status text is chosen here but sent only after the evacuation paths are
                // rebuilt.
                if (!_IsOperationCanceled)
                {
                    if (isSuccessfully)
                        message = LocalizerBus.getL("ImportDataWasSuccessfullyFinished");
                    else
                        message = LocalizerBus.getL("ImportDataWasFinished");
                }
                else
                {
                    message = "WNG" + LocalizerBus.getL("ImportDataWasCancelled");
                }

                #region Создание путей эвакуации

                // Any exception while rebuilding paths is caught and dropped, so the status
                // message below is still sent. Because the list is cleared first, the scenario may
                // then hold no evacuation paths.
                try
                {
                    // Evacuation paths are rebuilt even after a cancel, as long as the method got
                    // past its early returns.
                    scenario.EvacuationPaths.Clear();

                    CEvacuationPathsHelper evacuationPathsHelper = new CEvacuationPathsHelper(scenario);
                    // Paths come from CEvacuationPathsHelper over the scenario as it now stands;
                    // afterwards each person's own EvacuationPath is emptied.
                    List<TEvacuationPaths> evacuationPaths = evacuationPathsHelper.GetEvacuationPaths();

                    scenario.EvacuationPaths.AddRange(evacuationPaths);

                    foreach (IPFPeople item in scenario.getChildCast<IPFPeopleManager>().getChildsCast<IPFPeople>())
                    {
                        item.EvacuationPath.Clear();
                    }
                }
                catch (Exception)
                {
                }

                #endregion

                MessageBus.sendMessage((int)MessageCode.LOG_VIEW_MESSAGE, message);
            }
        }
    }
}
