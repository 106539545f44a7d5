/*
 * Builds a .docx report from the model. execute dispatches each query by operation code to one of
 * three things: a pre-check that answers through the query's "Result" parameter, the settings
 * dialog, or report creation. Creation copies a template chosen by calculation methodic and
 * language to the output file and splits it into sections. It then rebuilds the document: each
 * scenario, variant or room section is cloned once per matching model object and filled, and every
 * other section is copied unchanged. _progressValue and _progress_maximum hold the start and end
 * of a progress window that createReportLogic and the replace methods narrow and restore.
 * replaceScenario reads the scenario ids that CheckGroupByFloor stores, so that query has to run
 * first for its answer to take effect.
 */
namespace rsk.Executors
{
    using telrara.Report;
    using rsk.Info;
    using rsk.Objects;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Drawing.Imaging;
    using System.IO.Compression;
    using Microsoft.Win32;
    using System.Windows.Interop;

    public partial class rskReportCreateExecutor : telrara.Executors.CExecutor
    {
        /// <summary>
        /// Created lazily by createReport and closed and set to null in its finally block, so each
        /// report run gets a fresh dialog.
        /// </summary>
        private telrara.Controls.ProgressDialog _progressDialog;
        /// <summary>
        /// Set by replaceScenario to the number of scenarios marked for the report.
        /// </summary>
        private int _scenarioCount;
        /// <summary>
        /// Start of the current progress window. After a stage finishes it is moved up to
        /// _progress_maximum, so the next stage starts where the last one ended.
        /// </summary>
        double _progressValue = 0.0;
        /// <summary>
        /// End of the current progress window. The replace methods split the range between it and
        /// _progressValue evenly across their items.
        /// </summary>
        double _progress_maximum = 0.0;
        /// <summary>
        /// Floor grouping flag. CheckGroupByFloor sets it from the user's answer, and
        /// replaceScenario resets it per scenario before that scenario's data is added.
        /// </summary>
        bool _bGroupByFloor = false;
        /// <summary>
        /// Registers the four operation codes this executor answers and copies the bundled .docx
        /// templates. It then sets default chart image sizes without overwriting values already in
        /// the configuration.
        /// </summary>
        public override void initialize()
        {
            base.initialize();           
            addOperationCode((int)OperationCodes.CreateReport);
            addOperationCode((int)OperationCodes.ReportShowSettingsDialog);
            addOperationCode((int)OperationCodes.ReportQueryAvailabilityVELBELIA);            
            addOperationCode((int)OperationCodes.ReportQueryGroupByFloor);            
            checkUserReportTemplates();
            // The defaults are written only when the parameter is missing, so a size the user
            // changed survives a restart.
            if (!telrara.Buses.ConfigBus.isParameterExists("ReportChartImageWidth"))
            {
                telrara.Buses.ConfigBus.setParameter("ReportChartImageWidth", 600);
            }
            if (!telrara.Buses.ConfigBus.isParameterExists("ReportChartImageHeight"))
            {
                telrara.Buses.ConfigBus.setParameter("ReportChartImageHeight", 400);
            }            
        }

        public override bool isCreatable()
        {            
            return true;
        }

        /// <summary>
        /// Runs a check through CalcHelperDLL before anything else. If the call returns true or
        /// throws, a message is shown and the query is not handled. A null query and any
        /// unregistered operation code are ignored.
        /// </summary>
        public override void execute(telrara.Executors.IQuery query)
        {
            try
            {
                if (CalcHelperDLL.ConditionEvacuationPossibility0(0, 0))
                {
                    System.Windows.MessageBox.Show("Protect error!");
                    return;
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
            if (query == null)
            {
                return;
            }
            switch (query.OperationCode)
            {                
                case (int)OperationCodes.CreateReport:
                    {
                        createReport(query);
                    }
                    break;
                case (int)OperationCodes.ReportShowSettingsDialog:
                    {
                        showReportSettingsDialog(query);
                    }
                    break;
                case (int)OperationCodes.ReportQueryAvailabilityVELBELIA:
                    {
                        CheckVELBELIAFields(query);
                    }
                    break;
                case (int)OperationCodes.ReportQueryGroupByFloor:
                    {
                        CheckGroupByFloor(query);
                    }
                    break;                
            }
        }

        /// <summary>
        /// Asks whether to continue when scenarios marked for the report have no floor manager or
        /// no floors. Result is set to true first and only becomes false if the user answers Yes.
        /// </summary>
        private void CheckGroupByFloor(telrara.Executors.IQuery query)
        {
            // Cleared first, so only the scenarios found in this check are skipped by
            // replaceScenario.
            _scenariosWithoutGroupByFloor.Clear();
            query.setParameter("Result", true);
            _bGroupByFloor = true;
            List<IScenario> scenariosForReport = getScenariosForReport();
            List<IScenario> scenarios_message = new List<IScenario>();
            foreach (IScenario scenario in scenariosForReport)
            {
                var pf_manager = scenario.getChild<IPFFloorManager>();
                // A scenario counts as lacking floors when it has no floor manager at all, or when
                // its manager has zero IPFFloor children.
                if ((pf_manager == null)
                    || (pf_manager.getChildsCast<IPFFloor>().Count == 0))
                {                   
                    scenarios_message.Add(scenario);
                }
            }
            if (scenarios_message.Count > 0)
            {
                string names = "";
                // Builds a comma-separated name list and records each scenario id at the same
                // time. For scenarios A and B, names becomes "A, B".
                for (int i = 0; i < scenarios_message.Count; i++)
                {
                    if (i > 0)
                    {
                        names += ", ";
                    }
                    names += scenarios_message[i].getName();
                    // The ids are stored whatever the user answers. replaceScenario uses them to
                    // turn floor grouping off for these scenarios only.
                    _scenariosWithoutGroupByFloor.Add(scenarios_message[i].getId());
                }
                // The localized format receives the names as {0} and a line break as {1}.
                var res = System.Windows.MessageBox.Show(string.Format(telrara.Buses.LocalizerBus.getL("CreateReportGroupByFloorDialog"), names, "\n"), telrara.Buses.LocalizerBus.getL("CreateReport"), MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                if (res == MessageBoxResult.Yes)
                {
                    query.setParameter("Result", false);
                }
                else
                {
                    // On No, Result stays true and grouping is switched off here. replaceScenario
                    // still sets the flag again for every scenario it writes.
                    _bGroupByFloor = false;
                }
            }
        }

        /// <summary>
        /// Checks that each selected scenario has the hazard-field charts or images its calculation
        /// program needs. If anything is missing, the user is asked whether to cancel. Result is
        /// true when nothing is missing or when the user chose not to cancel.
        /// </summary>
        private void CheckVELBELIAFields(telrara.Executors.IQuery query)
        {
            List<IScenario> sel_scenarios = getScenariosForReport();            
            string message = string.Empty;
            List<string> int_scenarios = new List<string>();
            List<string> cfast_scenarios = new List<string>();
            List<string> fds_scenarios = new List<string>();
            string int_template = "Согласно п.5.2.1 СП \"Расчет пожарного риска. Требования к оформлению\" в случае использования интегрального метода моделирования " +
                       "поля опасных факторов приводятся в виде графиков зависимостей опасных факторов пожара от времени.\n\n" +
                       "В \"{0}\" в разделе \"Отчет\" - \"Графики\" - \"Графики ОФП\" данные отсутствуют.";
            string cfast_template = "Согласно п.5.2.1 СП \"Расчет пожарного риска. Требования к оформлению\" в случае использования зонного метода моделирования " +
                       "поля опасных факторов приводятся в виде графиков зависимостей опасных факторов пожара в задымленной зоне и " +
                       "высоты нижней границы задымленной зоны от времени.\n\n" +
                       "В \"{0}\" в разделе \"Отчет\" - \"Графики\" - \"Графики ОФП\" данные отсутствуют.";
            string fds_template = "Согласно п.5.2.1 СП \"Расчет пожарного риска. Требования к оформлению\" в случае использования полевого метода моделирования " +
                       "поля опасных факторов приводятся в виде рисунков, иллюстрирующих распределение опасных факторов пожара в различные моменты " +
                       "времени в горизонтальном сечении на высоте 1,7 м от пола и (или) вертикальном сечении.\n\n" +
                       "В \"{0}\" в разделе \"Отчет\" - \"Изображения\" данные о полях опасных факторов отсутствуют.";
            foreach (IScenario scenario in sel_scenarios)
            {                
                // The program name is matched case-insensitively as a substring, in the order
                // IntModel, CFAST, FDS. A name containing more than one of these goes to the first
                // branch that matches. A name matching none is not checked.
                if (scenario.VELBELIACalculationProgram.IndexOf("IntModel", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    // Integral and zone programs need at least one child in the VELBELIA chart
                    // manager. A missing manager counts the same as an empty one.
                    var rem = scenario.getChildCast<IReportChartManagerVELBELIA>();
                    if ((rem == null) || (rem.getChildCount() == 0))
                    {
                        int_scenarios.Add(scenario.getName());
                    }                    
                }
                else if (scenario.VELBELIACalculationProgram.IndexOf("CFAST", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    var rem = scenario.getChildCast<IReportChartManagerVELBELIA>();
                    if ((rem == null) || (rem.getChildCount() == 0))
                    {
                        cfast_scenarios.Add(scenario.getName());
                    }                    
                }
                else if (scenario.VELBELIACalculationProgram.IndexOf("FDS", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    // For field-model scenarios, surface images are gathered into a list and the
                    // scenario is reported when none are found. A missing image manager leaves the
                    // list empty.
                    IReportImageManager iobj = scenario.getChildCast<IReportImageManager>();
                    List<IReportSurfaceImage> surfaceimages = new List<IReportSurfaceImage>();
                    if (iobj != null)
                    {
                        iobj.getAllChildsCast<IReportSurfaceImage>(surfaceimages);
                    }
                    if (surfaceimages.Count == 0)
                    {
                        fds_scenarios.Add(scenario.getName());
                    }
                }
            }
            // Each template contributes text only when its list is non-empty, so message stays
            // empty if every scenario passed.
            message = message + MakeMessageFromTemplate(int_scenarios, int_template);
            message = message + MakeMessageFromTemplate(cfast_scenarios, cfast_template);
            message = message + MakeMessageFromTemplate(fds_scenarios, fds_template);
            if (string.IsNullOrEmpty(message) == false)
            {
                message = message + "Отменить создание отчета?";
                // Answering Yes keeps message non-empty, which makes Result false. Answering No
                // clears it, which makes Result true.
                if (System.Windows.MessageBox.Show(message, "Предупреждение", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    message = string.Empty;
                }
            }
            query.setParameter("Result", string.IsNullOrEmpty(message));
        }

        /// <summary>
        /// Puts a comma-separated list of scenario names into the {0} slot of the template and adds
        /// two line breaks. For an empty list it returns an empty string.
        /// </summary>
        private string MakeMessageFromTemplate(List<string> scenarios, string stemplate)
        {
            string message = string.Empty;
            if (scenarios.Count > 0)
            {
                string sc = string.Empty;
                foreach (var s in scenarios)
                {
                    sc = sc + s + ", ";
                }
                // Removes the trailing ", " added after the last name. ["A","B"] first builds "A,
                // B, " and becomes "A, B".
                sc = sc.Remove(sc.Length - 2, 2);
                message = message + string.Format(stemplate, sc) + Environment.NewLine + Environment.NewLine;
            }
            return message;                
        }       

        /// <summary>
        /// Wraps createReportLogic with the progress dialog and a disabled main window. If more
        /// than one scenario is marked for the report, it shows the localized limitation message
        /// and creates nothing.
        /// </summary>
        private void createReport(telrara.Executors.IQuery query)
        {
            if (getScenariosForReport().Count > 1)
            {
                MessageBox.Show(telrara.Buses.LocalizerBus.getL("DemoLimitations"), 
                    telrara.Buses.LocalizerBus.getL("DemoVersion"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }            
            if (_progressDialog == null)
            {
                _progressDialog = new telrara.Controls.ProgressDialog();
                _progressDialog.setMessage(telrara.Buses.LocalizerBus.getL("CreatingReportPleaseWait"));
            }
            try
             {
                 _progressDialog.setProgress(0);
                _progressDialog.Show();
                 // disable main window
                 var mainWindow = telrara.Buses.ParameterBus.getParameter<System.Windows.Window>("MainWindow", null);
                if (mainWindow != null)
                {
                    mainWindow.IsEnabled = false;
                }
                 // perform report creation
                createReportLogic(query);
             }
             catch (Exception ex)
             {
                // Exceptions that escape createReportLogic are shown here. The finally block below
                // still runs.
                MessageBox.Show(telrara.Buses.LocalizerBus.getL("ReportCreationError") + ": " + ex.Message);
             }
             finally
             {
                // close progress only if it is exist and may be not closed
                if (_progressDialog != null)
                {
                    // Nulling the field makes the next createReport build a new dialog. A closed
                    // dialog cannot be shown again.
                    _progressDialog.Close();
                    _progressDialog = null;
                }
                // enable main window
                var mainWindow = telrara.Buses.ParameterBus.getParameter<System.Windows.Window>("MainWindow", null);
                if (mainWindow != null)
                {
                    mainWindow.IsEnabled = true;
                }
            }
        }

        private void reportCreationCallback(IAsyncResult result)
        {
        }

        /// <summary>
        /// Copies the template to the output file and opens that copy as the template document. It
        /// builds a new document section by section and saves it over the same output file.
        /// Afterwards it records the path on the report object, sends message 4100 and opens the
        /// file. Every failure shows a message and returns early. The caller's finally block then
        /// closes the dialog and re-enables the window.
        /// </summary>
        private void createReportLogic(telrara.Executors.IQuery query)
        {
            string outputFileName = query.getParameter<string>("FileName");
            string sculDir = telrara.Buses.ConfigBus.getParameter<string>("CultureName", "ru-RU");
            string tdir = "RU";
            // Any culture name containing "en" selects the EN template folder. That folder, like
            // RU, is used only if it exists under Templates; otherwise the Templates root is used.
            if (sculDir.Contains("en"))
            {
                tdir = "EN";
            }
            string templatesDir = telrara.Common.CCommonFunctions.getFullFileNameFromCommonApp("Templates");
            if (Directory.Exists(templatesDir + "\\" + tdir))
            {
                templatesDir = templatesDir + "\\" + tdir;
            }
            // Without a calculation object there is no methodic to pick a template by, so nothing
            // is created.
            var calc = _model.getFirstObject<ICalculation>() as ICalculation;
            if (calc == null)
            {
                return;
            }
            var method = calc.getCalculationMethodic();
            string smeth = "";
            // The methodic picks the template subfolder: CB gives "cb", IB gives "ib", F1 gives
            // "f1". Any other value leaves smeth empty.
            switch (method)
            {
                case CalculationMethodic.CB:
                    {
                        smeth = "cb";
                    }
                    break;
                case CalculationMethodic.IB:
                    {
                        smeth = "ib";
                    }
                    break;
                case CalculationMethodic.F1:
                    {
                        smeth = "f1";
                    }
                    break;
            }
            string fileName = templatesDir + "\\" + smeth + @"\" + _reportTemplateFileName;
            try
            {
                // The template is copied over the output file, overwriting it. The copy is then
                // both the source opened below and the target of the final save.
                File.Copy(fileName, outputFileName, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(telrara.Buses.LocalizerBus.getL("ReportCreationError") + ": " + ex.Message);
                return;
            }
            using (telrara.Controls.ProgressBarHelper progresBarHelper = new telrara.Controls.ProgressBarHelper(1, 0.0, 100, _progressDialog))
            {
                using (IWordDocument mainDocument = new telrara.Spire.Report.CWordDocument())
                {
                    using (IWordDocument templateDocument = new telrara.Spire.Report.CWordDocument())
                    {
                        // Moves the progress to 2 and opens the window 2–5 for loading and
                        // splitting the template.
                        progresBarHelper.ManualStep(2);
                        _progress_maximum = 2.0;
                        updateProgress((int)_progress_maximum);
                        _progressValue = _progress_maximum;

                        _progress_maximum = 5.0;

                        #region Открытие документов
                        List<telrara.Report.WordDocumentSectionContainer> templateSectionList = null;
                        try
                        {
                            templateDocument.open(outputFileName);
                            ApplyTemplateSettings(templateDocument);

                            // SplitDocument returns the template's sections tagged with their
                            // type. A null result is treated as a bad template format.
                            templateSectionList = templateDocument.SplitDocument();
                            if (templateSectionList == null)
                            {
                                throw new FormatException("Не верный формат шаблона");
                            }
                            mainDocument.open();
                            mainDocument.OutputFileName = outputFileName;

                            // The insert flags are read from the template copy after the report
                            // settings have been applied to it. They are then passed on to the
                            // document being built.
                            mainDocument.IsGraphicsInsert = templateDocument.IsGraphicsInsert;
                            mainDocument.IsImagesInsert = templateDocument.IsImagesInsert;
                            mainDocument.IsExternImagesInsert = templateDocument.IsExternImagesInsert;
                            mainDocument.IsSourceFDSInsert = templateDocument.IsSourceFDSInsert;                            
                        }
                        catch (System.FormatException ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                            return;
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message);
                            return;
                        }
                        #endregion
                        progresBarHelper.ManualStep(3);
                        updateProgress((int)_progress_maximum);
                        _progressValue = _progress_maximum;

                        // The section loop below gets the window from 5 to 95.
                        _progress_maximum = 95.0;

                        // These shared collections are cleared before the sections are filled, so
                        // nothing from an earlier report run carries over.
                        _wrong_geomenry_scenario.Clear();
                        _dxf_name_filter.Clear();

                        #region Заполнение тегов (часть 1)
                        // The three counts give the number of sub-progress steps for the loop
                        // below. Each Scenario, Variant or Room section takes one step, whatever
                        // number of items it expands to.
                        int scenario_count = 0;
                        int variant_count = 0;
                        int room_count = 0;

                        foreach (var cont in templateSectionList)
                        {
                            if (cont.SectionType ==
                                WordDocumentSectionContainer.SectionTypes.Scenario)
                            {
                                scenario_count++;
                            }
                        }
                        foreach (var cont in templateSectionList)
                        {
                            if (cont.SectionType ==
                                WordDocumentSectionContainer.SectionTypes.Variant)
                            {
                                variant_count++;
                            }
                        }
                        foreach (var cont in templateSectionList)
                        {
                            if (cont.SectionType ==
                                WordDocumentSectionContainer.SectionTypes.Room)
                            {
                                room_count++;
                            }
                        }

                        // Template sections are handled in their original order, so the report
                        // keeps the template's layout. Scenario, Variant and Room sections are
                        // expanded per item; all others are cloned once as they are.
                        using (var pbHelper = progresBarHelper.CreateSubProgressBarHelper(scenario_count + variant_count + room_count, 95))
                        {
                            foreach (var cont in templateSectionList)
                            {
                                if (cont.SectionType == WordDocumentSectionContainer.SectionTypes.Scenario)
                                {                                    
                                    replaceScenario(mainDocument, cont.Section, pbHelper);
                                    pbHelper.Step();
                                }
                                else if (cont.SectionType == WordDocumentSectionContainer.SectionTypes.Variant)
                                {                                    
                                    replaceVariant(mainDocument, cont.Section, pbHelper);
                                    pbHelper.Step();
                                }
                                else if (cont.SectionType == WordDocumentSectionContainer.SectionTypes.Room)
                                {
                                    replaceRoom(mainDocument, cont.Section, pbHelper);
                                    pbHelper.Step();
                                }
                                else
                                {                                    
                                    mainDocument.AddCloneSection(cont.Section);
                                }                                
                                // Pumps UI events after each section so the progress dialog keeps
                                // repainting during a long build.
                                telrara.Helpers.ThreadHelper.DoEvents();
                            }
                        }
                        // The closing parts are added after all template sections, in this fixed
                        // order. They are followed by the fire-situation frequency table.
                        addConclusion(mainDocument);
                        addAppendix(mainDocument);
                        addVersion(mainDocument);
                        addCalculationDescription(mainDocument);

                        // Добавить в отчет таблицу с частотой реализации пожароопасных ситуаций                            
                        InsertFrequencyRealizationFireSituationsTable(mainDocument);
                        progresBarHelper.ManualStep(2);
                        updateProgress((int)_progress_maximum);
                        _progressValue = _progress_maximum;
                        #endregion

                        // Progress reaches 97 before saving. _progressValue is then set to 100, so
                        // the next updateProgress call passes 97 while the value is already 100.
                        _progress_maximum = 97.0;
                        updateProgress((int)_progress_maximum);
                        // 3 Сохранение
                        _progressValue = 100.0;
                        try
                        {
                            // The built document is saved over the template copy at
                            // outputFileName.
                            mainDocument.saveAs(outputFileName);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show(telrara.Buses.LocalizerBus.getL("ReportSavingError") + ": " + ex.Message);
                            mainDocument.close();

                            // удалить файл если он создался в процессе записи
                            if (ex is IOException && File.Exists(outputFileName))
                            {
                                File.Delete(outputFileName);
                            }
                            return;
                        }
                    }
                    // save path - need only for image saving logic
                    var report = _model.getFirstObject<IReport>() as IReport;
                    if (report != null)
                    {
                        report.ReportPath = outputFileName;
                    }
                    updateProgress((int)_progress_maximum);                    
                    _progressValue = _progress_maximum;
                    // 4 Закрытие
                    mainDocument.close();
                }
            }
            // send command to save the document
            telrara.Buses.MessageBus.sendMessage(4100, null);            
            // The progress dialog is hidden before the finished report is opened. An error while
            // opening is shown but does not undo the saved file.
            hideProgressDialog();
            // opening document
            try
            {
                openReportFile(outputFileName);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(telrara.Buses.LocalizerBus.getL("ReportOpeningError") + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Entry point for adjusting the template document before it is split. Currently it only
        /// applies the configured report settings.
        /// </summary>
        void ApplyTemplateSettings(telrara.Report.IWordDocument out_document)
        {
            ApplyTemplateSettingsRemoveTables(out_document);
        }

        /// <summary>
        /// Each report setting from the configuration is handed the document through Accept. Each
        /// setting then applies its own change to the document.
        /// </summary>
        void ApplyTemplateSettingsRemoveTables(telrara.Report.IWordDocument out_document)
        {
            var settings = telrara.Buses.ConfigBus.GetReportSettings();
            foreach (var s in settings)
            {
                s.Accept(out_document);
            }
        }

        // сохранить часть шаблона в темповый файл
        private string GetSectionTempFile(telrara.Report.IWordDocument document, string section_key)
        {
            // The temp file name comes from a new GUID, so repeated calls do not collide. If the
            // section cannot be saved, the returned path is empty instead of the temp name.
            string path = Path.GetTempPath() + Guid.NewGuid() + ".docx";
            if (!document.SaveSectionToFile(path, section_key))
            {
                path = "";
            }
            return path;           
        }

        /// <summary>
        /// Same as the overload above, but the section is chosen by its number instead of a key.
        /// </summary>
        private string GetSectionTempFile(telrara.Report.IWordDocument document, int section_no)
        {
            string path = Path.GetTempPath() + Guid.NewGuid() + ".docx";
            if (!document.SaveSectionToFile(path, section_no))
            {
                path = "";
            }
            return path;
        }

        private void checkUserReportTemplates()
        {
            checkUserReportDocxFiles("Templates");            
        }

        /// <summary>
        /// Copies every .docx found under the named folder next to the entry executable into
        /// datapath, keeping the same relative layout. A file that already exists there is never
        /// overwritten, so user-edited templates are kept.
        /// </summary>
        private void checkUserReportDocxFiles(string folder_name)
        {
            string dir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), folder_name);
            string[] files = System.IO.Directory.GetFiles(dir, "*.docx", SearchOption.AllDirectories);
            string datapath = telrara.Common.CCommonFunctions.getFullFileNameFromCommonApp(string.Empty);
            foreach (var file in files)
            {
                int appinddex = file.IndexOf(folder_name);
                // Cuts the path one character before the folder name so the leading separator is
                // kept. For "C:\App\Templates\RU\cb\a.docx" this gives "\Templates\RU\cb\a.docx",
                // which is appended to datapath.
                string dif_path = file.Substring(appinddex - 1);
                string newfilename = datapath + dif_path;
                // Creates the missing directories of the target path before the copy.
                telrara.Common.CCommonFunctions.CreatePathToFile(newfilename);
                if (!File.Exists(newfilename))
                    File.Copy(file, newfilename);      
            }
        }

        /// <summary>
        /// Lists the template file names, not full paths, in the subfolder for the methodic, sorted
        /// with the default string comparer. A folder error is shown in a message box, and the
        /// names gathered so far are still returned.
        /// </summary>
        private List<string> GetTemplatesByMethodic(CalculationMethodic methodic)
        {
            List<string> templates = new List<string>();            
            string dir = telrara.Common.CCommonFunctions.getFullFileNameFromCommonApp("Templates");
            string method = "";
            switch (methodic)
            {
                case CalculationMethodic.CB:
                    {
                        method = "cb";
                    }
                    break;
                case CalculationMethodic.IB:
                    {
                        method = "ib";
                    }
                    break;
                case CalculationMethodic.F1:
                    {
                        method = "f1";
                    }
                    break;
            }
            try
            {
                foreach (var s in Directory.GetFiles(dir + @"\" + method))
                {
                    var sfile = Path.GetFileName(s);                    
                    templates.Add(sfile);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            templates.Sort();
            return templates;
        }

        /// <summary>
        /// Получить последний методик расчета по методике
        /// </summary>
        /// <param name="methodic"></param>
        /// <returns></returns>
        private string GetLastUsedMethodic(CalculationMethodic methodic)
        {
            // The key is built from the enum name, for example "LastUsedCalculationMethodic_CB".
            // An empty string is returned when the key is missing.
            return telrara.Buses.ConfigBus.getParameter("LastUsedCalculationMethodic_" + methodic.ToString(), string.Empty);
        }

        /// <summary>
        /// Returns the scenarios whose IsAddToReport is set, in the order the model gives them.
        /// </summary>
        private List<IScenario> getScenariosForReport()
        {
            var resultOfFind = _model.getObjectsCast<IScenario>();
            var scenarios = new List<IScenario>();
            for (var i = 0; i < resultOfFind.Count; i++)
            {
                var scenario = resultOfFind[i];
                if (scenario.IsAddToReport)
                {
                    scenarios.Add(scenario);
                }
            }
            return scenarios;
        }

        /// <summary>
        /// Adds scenarios from the variants marked for the report to the selected scenarios. Null
        /// entries and scenarios already in the list are skipped, so each one appears once and the
        /// directly selected ones come first.
        /// </summary>
        private List<IScenario> getAllScenariosForReport() //создание отчета наборами
        {
            var result = getScenariosForReport();
            var variants = getVariantsForReport();

            foreach (var fdv in variants)
            {
                foreach (var scenario in fdv.Scenarios)
                {
                    if ((scenario != null) && (result.Contains(scenario) == false))
                    {
                        result.Add(scenario);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Works on a copy, so the list passed in is not changed. Remove deletes one occurrence for
        /// each time a scenario appears in a variant.
        /// </summary>
        private List<IScenario> ExcludeScenariosInVariants(List<IScenario> scenarios, List<IFireDoorsCompositeScenario> variants)
        {
            List<IScenario> outputList = new List<IScenario>(scenarios);
            foreach (var fdv in variants)
            {
                foreach (var scenario in fdv.Scenarios)
                {
                    if (outputList.Contains(scenario))
                    {
                        outputList.Remove(scenario);
                    }
                }
            }

            return outputList;
        }


        /// <summary>
        /// Variants are collected only when a calculation exists and its methodic is not IB.
        /// Otherwise the list is empty and replaceVariant writes nothing.
        /// </summary>
        private List<IFireDoorsCompositeScenario> getVariantsForReport() //создание отчета наборами
        {
            var result = new List<IFireDoorsCompositeScenario>();
            var calc = _model.getFirstObject<ICalculation>() as ICalculation;
            if (calc != null && calc.getCalculationMethodic() != CalculationMethodic.IB)
            {
                var resultOfFind = _model.getObjectsCast<IFireDoorsCompositeScenario>();
                for (var i = 0; i < resultOfFind.Count; i++)
                {
                    var scenario = resultOfFind[i];
                    if (scenario.IsAddToReport)
                    {
                        result.Add(scenario);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Clones the scenario section once per selected scenario and fills each copy with that
        /// scenario's data. The current progress window is shared evenly across the scenarios.
        /// </summary>
        private void replaceScenario(IWordDocument mainDocument,
                                                             object section_scenario, telrara.Controls.ProgressBarHelper progressBarHelper)
        {
            // Сценарии
            List<IScenario> scenarios = getScenariosForReport();
            _scenarioCount = scenarios.Count;
            if (_scenarioCount == 0)
            {
                return;
            }
            // The remaining window is divided by the item count. With the window 5–95 and 3
            // scenarios, step is 30 and the ends go 35, 65, 95.
            double step = (scenarios.Count == 0) ? 100.0 : (_progress_maximum - _progressValue) /
                                                                                  scenarios.Count;
            // The outer end is saved and restored after the loop, so the caller's next stage sees
            // the same end it set.
            double storeValue = _progress_maximum;
            // Sorted by Order, then by name when Order is equal. Order 0 "C", Order 1 "B" and
            // Order 1 "A" give C, A, B.
            scenarios.Sort(new Comparison<IScenario>((x, y) => {                
                if (x.Order == y.Order)
                {
                    return x.getName().CompareTo(y.getName());
                }
                return x.Order.CompareTo(y.Order);
                }));

            using (var pbHelper = progressBarHelper.CreateSubProgressBarHelper(scenarios.Count))
            {
                foreach (IScenario scenario in scenarios)
                {
                    
                    // Grouping is turned off only for scenarios recorded by CheckGroupByFloor and
                    // on for all others. This overrides whatever the earlier check left in the
                    // flag.
                    if (_scenariosWithoutGroupByFloor.Contains(scenario.getId()))
                    {
                        _bGroupByFloor = false;
                    }
                    else
                    {
                        _bGroupByFloor = true;
                    }

                    _progress_maximum = _progressValue + step;
                    // A fresh copy of the template section is appended first, then filled with
                    // this scenario's data.
                    mainDocument.AddCloneSection(section_scenario);
                    addScenarioData(mainDocument, scenario, pbHelper);
                    pbHelper.Step();
                    telrara.Helpers.ThreadHelper.DoEvents();
                    updateProgress((int)_progress_maximum);
                    // Moves the start of the window to the end just reached, so the next
                    // scenario's window begins there.
                    _progressValue = _progress_maximum;
                }
                _progress_maximum = storeValue;
            }
        }

        /// <summary>
        /// Rooms are collected only when the calculation methodic is IB, which is the one case
        /// where variants are not. All rooms in the model are taken; there is no IsAddToReport
        /// filter.
        /// </summary>
        private List<IRoom> getRoomsForReport()
        {
            var rooms = new List<IRoom>();
            var calc = _model.getFirstObject<ICalculation>() as ICalculation;
            if (calc != null && calc.getCalculationMethodic() == CalculationMethodic.IB)
            {
                var resultOfFind = _model.getObjectsCast<IRoom>();
                for (var i = 0; i < resultOfFind.Count; i++)
                {
                    var room = resultOfFind[i];
                    rooms.Add(room);
                }
            }
            return rooms;
        }

        /// <summary>
        /// Clones the room section once per room and fills it, using the same progress splitting
        /// and Order-then-name sorting as replaceScenario. When a previous stage has already used
        /// up the window, step is 0.
        /// </summary>
        private void replaceRoom(IWordDocument mainDocument,
                                        object section_room, telrara.Controls.ProgressBarHelper progressBarHelper)
        {
            // Помещения
            List<IRoom> rooms = getRoomsForReport();
            if (rooms.Count == 0)
            {
                return;
            }
            double step = (rooms.Count == 0) ? 100.0 : (_progress_maximum - _progressValue) /
                                                                                  rooms.Count;
            double storeValue = _progress_maximum;
            rooms.Sort(new Comparison<IRoom>((x, y) => {
                if (x.Order == y.Order)
                {
                    return x.getName().CompareTo(y.getName());
                }
                return x.Order.CompareTo(y.Order);
            }));
                               
            using (var pbHelper = progressBarHelper.CreateSubProgressBarHelper(rooms.Count))
            {
                foreach (IRoom room in rooms)
                {                                        
                    _progress_maximum = _progressValue + step;
                    mainDocument.AddCloneSection(section_room);
                    addRoomData(mainDocument, room, pbHelper);
                    pbHelper.Step();
                    telrara.Helpers.ThreadHelper.DoEvents();
                    updateProgress((int)_progress_maximum);
                    _progressValue = _progress_maximum;
                }
                _progress_maximum = storeValue;
            }
        }

        /// <summary>
        /// Clones the variant section once per variant marked for the report and fills it, with the
        /// same progress splitting and sorting as replaceScenario. It writes nothing for IB
        /// calculations.
        /// </summary>
        private void replaceVariant(IWordDocument mainDocument,
                                                object section_variant, telrara.Controls.ProgressBarHelper progressBarHelper)
        {
            // Варианты
            List<IFireDoorsCompositeScenario> variants = getVariantsForReport();
            if (variants.Count == 0)
            {
                return;
            }
            double step = (variants.Count == 0) ? 100.0 : (_progress_maximum - _progressValue) /
                                                                                  variants.Count;
            double storeValue = _progress_maximum;
            variants.Sort(new Comparison<IFireDoorsCompositeScenario>((x, y) => {                
                if (x.Order == y.Order)
                {
                    return x.getName().CompareTo(y.getName());
                }
                return x.Order.CompareTo(y.Order);
            }));

            using (var pbHelper = progressBarHelper.CreateSubProgressBarHelper(variants.Count))
            {
                foreach (IFireDoorsCompositeScenario variant in variants)
                {
                    // Each variant's window is one equal share of what was left when the method
                    // started. The saved end is restored after the loop.
                    _progress_maximum = _progressValue + step;
                    mainDocument.AddCloneSection(section_variant);
                    addVariantData(mainDocument, variant, pbHelper);
                    pbHelper.Step();
                    telrara.Helpers.ThreadHelper.DoEvents();
                    updateProgress((int)_progress_maximum);
                    _progressValue = _progress_maximum;
                }
                _progress_maximum = storeValue;
            }
        }        
    }
}
