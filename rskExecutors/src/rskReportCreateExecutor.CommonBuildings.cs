/*
 * Fills a Word report template for one scenario. It replaces text tags with computed values,
 * attaches tables, charts and images to template tags through ReplaceKey, and removes template
 * paragraphs, tables or blocks when the data behind them is missing.
 * addScenarioData_CommonBuildings drives the fixed order of these steps: main values, input
 * tables, result tables and charts, fire-load and heat-release charts, scenario images, evacuation
 * start time data, then the remaining image insertion. The shared fields _progress_maximum and
 * _progressValue carry progress across calls. Around each costly chart-building call the method
 * narrows _progress_maximum to a slice of the remaining range and then restores it.
 * GetImagesByType and GetJsonInfoPeople are helpers that turn scenario children into report images
 * and into per-profile JSON of mobility-group counts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Helpers;
using telrara.Objects;
using telrara.Report;
using AutoCad;
using Newtonsoft.Json;
using rsk.Data;
using rsk.Objects;

namespace rsk.Executors
{
    public partial class rskReportCreateExecutor : CExecutor
    {
        /// <summary>
        /// Определить количество групп людей из мобильных групп, в зависимости от количества групп в FireM
        /// </summary>
        /// <param name="scenario"></param>
        /// <returns></returns>
        private int GetMobileGroupRecordCount(IScenario scenario)
        {
            // Counts distinct ProfileName values among people standing on any of the scenario's
            // floors. The per-floor grouping and ordering do not change the result, because the
            // HashSet keeps each profile once. For example, floor 1 with profiles A and B and
            // floor 2 with profiles A and C gives 3. People whose Floor is not in the floor list
            // add nothing. IsAddToReport is not checked here.
            var mobileGroupsHashSet = new HashSet<string>();
            var floors = scenario.getChildCast<IPFFloorManager>().getChildsCast<IPFFloor>();
            // Sort uses the default comparer of the floor type, so the floors are visited in that
            // order.
            floors.Sort();
            var allPeoples = scenario.getChildCast<IPFPeopleManager>().getChildsCast<IPFPeople>();
            foreach (var floor in floors)
            {
                // Floor is compared with == against each listed floor, so only people tied to one
                // of these floor objects are grouped.
                var peoplesGroupValue =     allPeoples.Where(     x => x.Floor == floor)
                                                      .GroupBy(   x => x.ProfileName)
                                                      .OrderBy(   x => x.Key);

                foreach (var peoplesGroup in peoplesGroupValue)
                {
                    foreach (var people in peoplesGroup)
                    {
                        // Adding a profile that is already present leaves the set unchanged, so
                        // duplicates across floors and within a group are counted once.
                        mobileGroupsHashSet.Add(people.ProfileName);
                    }
                }
            }
            return mobileGroupsHashSet.Count;
        }

        /// <summary>
        /// Записать данные о мобильных группах в формате JSON
        /// </summary>
        /// <param name="scenario">Сценарий</param>
        /// <returns></returns>
        private Dictionary<string, string> GetJsonInfoPeople(IScenario scenario)
        {
            // The records come back in the query's "GroupRecords" parameter. When that parameter
            // is absent, getParameter returns the empty list passed as the default.
            CQuery q = new CQuery(4152);
            MessageBus.sendQuery(q);

            // Получить все записи о мобильных группах
            var mobilityGroupRecords = q.getParameter("GroupRecords", new List<MobilityGroupRecord>());
            // для случаев когда в записях одна запись, иначе цвета не раскрашиваются( т.к. количество групп 1)
            GetAdditionalMobileGroupRecords(scenario, mobilityGroupRecords);

            // Указвает нужно ли добавлять тег цвета
            bool isColoredMobileGroup = ConfigBus.getParameter("IsColoredMobileGroups", false);


            // Keys are the people's ProfileName values, which are the group keys below, not floor
            // names. Values are JSON strings shaped as {"Groups":[{GroupName, PeopleCount,
            // IsColored}, ...]}.
            Dictionary<string, string> floorToJson = new Dictionary<string, string>();
            var floors = scenario.getChildCast<IPFFloorManager>().getChildsCast<IPFFloor>();
            // Floors are sorted before the loop, so when one profile appears on several floors,
            // the floor that comes first in this order supplies the JSON kept at the ContainsKey
            // check below.
            floors.Sort();
            var allPeoples = scenario.getChildCast<IPFPeopleManager>().getChildsCast<IPFPeople>();
            foreach (var floor in floors)
            {
                // Floors excluded from the report are skipped, and so are people excluded from it
                // in the filter below. A profile found only on such floors gets no entry.
                if (!floor.IsAddToReport) continue;

                var peoplesGroupValue = allPeoples.Where(x => (x.Floor == floor) && x.IsAddToReport)
                                                     .GroupBy(x => x.ProfileName)
                                                     .OrderBy(x => x.Key);
                foreach (var peoplesGroup in peoplesGroupValue)
                {
                    // Each profile group gets its own writer, so each dictionary value is a
                    // complete standalone JSON object.
                    StringWriter stringWriter = new StringWriter();
                    JsonTextWriter jsonTextWriter = new JsonTextWriter(stringWriter);

                    jsonTextWriter.WriteStartObject();
                    jsonTextWriter.WritePropertyName("Groups");
                    jsonTextWriter.WriteStartArray();
                    var floorName = peoplesGroup.Key;
                    // peoplesGroupsArray pairs a group name (Key) with a collection whose Count
                    // becomes PeopleCount. It is built from the query's mobility group records and
                    // the people of this profile.
                    var peoplesGroupsArray = groupPeopleByPFMobileGroup(mobilityGroupRecords, peoplesGroup);
                    // Для добавления отступов в 3 строчки 
                    int marginCount = 0;
                    // marginCount decides when a spacer object (the AutoCadNewLine value as its
                    // name, count 0, no IsColored property) is written before a group entry.
                    // Uncolored, it starts at 0, so one spacer comes first and marginCount then
                    // stays negative: spacer, g1, g2, g3, g4, g5. Colored, it resets to 3 after
                    // each spacer, and each group entry lowers it by one. With five groups that
                    // gives spacer, g1, g2, g3, spacer, g4, g5.
                    foreach (var keyValue in peoplesGroupsArray)
                    {
                        // Добавление строки данных
                        if (marginCount == 0)
                        {
                            jsonTextWriter.WriteStartObject();
                            jsonTextWriter.WritePropertyName("GroupName");
                            jsonTextWriter.WriteValue(AutoCADEnvironment.AutoCadNewLine);
                            jsonTextWriter.WritePropertyName("PeopleCount");
                            jsonTextWriter.WriteValue(0);
                            jsonTextWriter.WriteEndObject();
                            // This decrement matters only when coloring is off. It keeps the
                            // counter below zero so the spacer is not written again; when coloring
                            // is on, the next line overwrites it with 3.
                            marginCount--;

                            if (isColoredMobileGroup)
                            {
                                // Пропуск добавления 2-х пустых строк (добавляют отступ)
                                marginCount = 3;
                            }
                        }
                        jsonTextWriter.WriteStartObject();
                        jsonTextWriter.WritePropertyName("GroupName");
                        jsonTextWriter.WriteValue(keyValue.Key);
                        jsonTextWriter.WritePropertyName("PeopleCount");
                        jsonTextWriter.WriteValue(keyValue.Value.Count);
                        jsonTextWriter.WritePropertyName("IsColored");
                        // The same config flag is written into every group entry, so all entries
                        // of one report share one IsColored value.
                        jsonTextWriter.WriteValue(isColoredMobileGroup);
                        jsonTextWriter.WriteEndObject();
                        marginCount--;
                    }
                    jsonTextWriter.WriteEndArray();
                    jsonTextWriter.WriteEndObject();

                    // The first JSON produced for a profile wins. Later groups with the same
                    // profile on other floors are built but discarded.
                    if (!floorToJson.ContainsKey(floorName))
                    {
                        floorToJson.Add(floorName, stringWriter.ToString());
                    }
                }
            }
            return floorToJson;
        }
        
        /// <summary>
        /// Добавить в текст отчёта графику (результирующие графики, графики всех пожаров) по всем объектам, если выделена панель сценария.
        /// </summary>
        /// <param name="document">Формируемый документ</param>
        /// <param name="scenario">Текущий сценарий</param>
        /// <param name="progressBarHelper">Объект, управляющий отображением загрузки расчётов</param>
        private void addScenarioExternalImages(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            /// 1. Вставка внешних изображений - РЭ
            {
                // The width in centimetres comes from configuration, with 14.0 as the default. The
                // FDS block below reads its own key with the same default.
                var reportImageWidth_cm = ConfigBus.getParameter("ReportPFImageWidth_cm", 14.0);      
                // A zero progress share is passed, and the tag name has no angle brackets, unlike
                // the tags in the scenario data method.
                InsertImagesToReport(document, GetImagesByType<IReportExternImagesEvac>(scenario, reportImageWidth_cm), 0, "image_extern_evac");
            }
            /// 2. Вставка внешних изображений - ФДС
            {
                var reportImageWidth_cm = ConfigBus.getParameter("ReportFDSImageWidth_cm", 14.0);
                InsertImagesToReport(document, GetImagesByType<IReportExternImagesVELBELIA>(scenario, reportImageWidth_cm), 0, "image_extern_velbelia");
            }
        }

        
        /// <summary>
        /// Collects every IDrawingBitmap below the scenario child of type T and wraps each into a
        /// CReportImage with the given width in centimetres, the bitmap's name as header and the
        /// IsEvac flag. Bitmaps are ordered by Order ascending, with ties broken by name. For
        /// example, (Order 2, "c"), (1, "b"), (1, "a") becomes a, b, c. Bitmaps without a
        /// SourceImage are left out. The content is a new Bitmap built from the source image, so
        /// the report image does not hold the source Bitmap instance itself.
        /// </summary>
        private List<CReportImage> GetImagesByType<T>(IScenario scenario, double reportImageWidth_cm)
        {
            var reportImages = new List<CReportImage>();
            var drawingBitmaps = new List<IDrawingBitmap>();
            scenario.getChild<T>().getAllChildsCast(drawingBitmaps);

            // IsEvac is set for every image of this call only when T is the evacuation image
            // interface; every other type is treated as VELBELIA.
            bool isEvac = typeof(T).Equals(typeof(IReportExternImagesEvac)); ;

            // Order is compared first. Only equal Orders fall back to string.CompareTo on the
            // names, which compares with the current culture's rules.
            drawingBitmaps.Sort((x, y) =>
            {
                if (x.Order == y.Order)
                {
                    return x.getName().CompareTo(y.getName());
                }
                return x.Order.CompareTo(y.Order);
            });

            foreach (var drawingBitmap in drawingBitmaps)
            {
                IReportImage reportImage = drawingBitmap;
                // A bitmap whose source image is null yields no report image, so the returned list
                // can be shorter than the collected list, or empty.
                if (reportImage.SourceImage == null)
                {
                    continue;
                }
                CReportImage reportImg = new CReportImage()
                {
                    ReportImageWidth_cm = (float)reportImageWidth_cm,
                    Header = reportImage.getName(),
                    IsEvac = isEvac,
                    Content = new Bitmap(reportImage.SourceImage)
                };
                reportImages.Add(reportImg);
            }
            return reportImages;
        }
        

        /// <summary>
        /// Добавить в текст отчёта данные о параметрах сценария общие для всех типов объектов.
        /// </summary>
        /// <param name="document">Формируемый документ</param>
        /// <param name="scenario">Текущий сценарий</param>
        /// <param name="progressBarHelper">Объект, управляющий отображением загрузки расчётов</param>
        private void addScenarioData_CommonBuildings(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            // The sub helper is created with 5 steps, matching the five entries of sub_pr_dists.
            // This method calls Step three times; the array is also passed on to
            // InsertImages_FDS_PF_ToReport at the end.
            using (ProgressBarHelper subProgressBarHelper = progressBarHelper.CreateSubProgressBarHelper(5))
            {
                // The five 0.2 shares split progress_left among the chart and image stages.
                // Indices 0, 1 and 2 are used here, and index 3 just before the final call.
                double[] sub_pr_dists = { .2, .2, .2, .2, .2 };
                // progress_left is the progress range still left when this method starts. For
                // example, with a maximum of 100 and a current value of 40, it is 60, and each 0.2
                // share is 12.
                double progress_left = _progress_maximum - _progressValue;

                #region Вставка основной информации
                /// Название сценария.#whole #1
                var name = scenario.getName();
                // Every placeholder below is replaced by literal text match, so the tag strings
                // must match the template exactly, angle brackets included.
                document.replaceText("<scenario_name>", name);

                /// Q_PF_SJAM(AB,1). Время образования и существования очередей в эвакуационных путях и на выходах сценария (мин)
                var jamTimeScenario = scenario.WaitingTime / 60;
                // WaitingTime is divided by 60 to get minutes. For example, 390 gives 6.5, printed
                // as "6.50". NaN prints as "---".
                var jamTimeString = double.IsNaN(jamTimeScenario) ? "---" : jamTimeScenario.ToString("F2");
                document.replaceText("<jam_time>", jamTimeString);

                /// Q_PF_SJAM_O(AB,1). Время образования и существования очередей в эвакуационных путях и на выходах сценария (мин) - превышение.
                /// Если превышение в расчётном времени 6 мин- пишет "превышены нормативные значения", если нет - оставляет абзац пустым.
                {
                    // The 6-minute threshold is compared against the minute value: 6.5 inserts the
                    // localized overload text, while exactly 6.0 does not. A NaN time fails the
                    // comparison, so the tag is cleared.
                    if (jamTimeScenario > 6.0)
                    {
                        document.replaceText("<jam_time_overload_string>", LocalizerBus.getL("ReportJamTimeOverloadString"));
                    }
                    else
                    {
                        document.replaceText("<jam_time_overload_string>", string.Empty);
                    }
                }

                /// Q_PF_EvacPos(AB,5). Вероятность эвакуации сценария
                var possibilityString = double.IsNaN(scenario.EvacuationPossibility) ? "---" : scenario.EvacuationPossibility.ToString("F3");
                document.replaceText("<evacuation_possibility>", possibilityString);

                /// P”=Q·(1-Кап)·Рпр·(1-Р…)·(1-Кпз)
                ///                
                var individualRiskResultBuilder = new StringBuilder();
                // The formula is assembled from already-formatted pieces. Only Ppr is formatted
                // here, with "0.###", so 0.8 prints as "0.8" and 0.12345 as "0.123". The other
                // factors use their own ToString or string helpers.
                individualRiskResultBuilder.Append(scenario.Qp.Value + "·");
                individualRiskResultBuilder.Append("(1 - " + scenario.getKap() + ")·");
                individualRiskResultBuilder.Append(scenario.Ppr.ToString("0.###") + "·");
                individualRiskResultBuilder.Append("(1 - " + scenario.getEvacuationPossibilityString() + ")·");
                individualRiskResultBuilder.Append("(1 - " + scenario.getKpz() + ")");
                individualRiskResultBuilder.Append(" = " + scenario.getIndividualRiskStringShortFormat());

                document.replaceText("<individual_risk_result>", individualRiskResultBuilder.ToString());

                /// Q_DELTAXYZ_METHODIC(UN, 1).Использование методики на основе полей расстояний.
                if (scenario.IsUseRiskField)
                {
                    document.replaceText("<report_pe_methodic>", LocalizerBus.getL("ReportPeMethodicFields"));
                }
                else
                {
                    document.replaceText("<report_pe_methodic>", LocalizerBus.getL("ReportPeMethodicPoints"));
                }


                /// Таблица с данными по ширине дверей
                if (ConfigBus.getParameter("IsAddDoorsInfoToReport", true))
                {
                    // Each table follows the same pattern: it is built from the scenario, tagged
                    // with the template placeholder through ReplaceKey, and handed to
                    // document.add.
                    CReportObject table = createDoorsWidthTable(scenario);
                    table.ReplaceKey = "<doors_width_table>";
                    document.add(table);
                }
                else
                {
                    document.removeTable("<doors_width_table>", true);
                }

                /// Таблица с данными по ширине лестниц
                List<IStairDataReport> stairList = scenario.GetPathFinderImages(progressBarHelper).GetStairsWidthLength();
                // With no stairs, the placeholder table is replaced by a fixed message instead of
                // an empty table.
                if (stairList.Count > 0)
                {
                    CReportObject table = createStairsWidthTable(scenario, stairList);
                    table.ReplaceKey = "<stairs_width_table>";
                    document.add(table);
                }
                else
                {
                    document.replaceTable("<stairs_width_table>", "Лестничные марши в модели отсутствуют");
                }


                /// Таблица с данными о количестве людей в помещениях.
                {
                    CReportObject table = createPeopleInRoomsTable(scenario);
                    table.ReplaceKey = "<peoples_in_rooms_table>";
                    document.add(table);
                }

                /// Таблица с данными о расстояниях по выходам.
                {
                    CReportObject table = createDoorDistancesTable(scenario);
                    table.ReplaceKey = "<door_distances_table>";
                    document.add(table);
                }
                ///2. Таблица с соответсвиями групп в FIREM и групп мобильности.
                {
                    IReportObject table = CreateTable_MobilityGroupPF_Match_MobilityGroup(scenario);
                    table.ReplaceKey = "<mobilitygrouppf_match_mobilitygroup>";
                    document.add(table);
                }         

                /// Таблица с данными о распределении людей по входам.
                {
                    CReportObject table = createExitPeopleTableGroupedExit(scenario);
                    table.ReplaceKey = "<peoples_to_exits_table>";
                    document.add(table);
                }

                /// графики расчетных точек 
                InsertCalculationPointsCharts(document, scenario, progressBarHelper);

                /// Таблица с данными о расчетных точках
                {
                    CReportObject table = createCalculationPointsTable(scenario);
                    table.ReplaceKey = "<points_evacuation_table>";
                    document.add(table);
                }

                /// Таблица с данными о расчетных профилях
                {
                    IReportObject table = createPointsEvacuationProfileTable(scenario);
                    table.ReplaceKey = "<points_evacuation_profile_table>";
                    document.add(table);
                }

                /// Таблица с данными по расчетным профилям
                {
                    IReportObject table = createEvacuationPossibilityProfileTable(scenario);
                    table.ReplaceKey = "<evacuation_possibility_profile_table>";
                    document.add(table);
                }
                #endregion

                /// Вставка результатов в новый отчет
                #region Вставка результатов в новый отчет
                /// Вставка графиков
                InsertTimeMoveToExistsCharts(document, scenario, progressBarHelper);

                /// Таблица 1 с данными о времени движения к выходам
                {
                    IReportObject table = createTimeMoveToExistsTable(scenario);
                    table.ReplaceKey = "<time_move_to_exists>"; ;
                    document.add(table);
                }

                /// Таблица с данными очередей на путях и выходах.
                {
                    IReportObject table = createPeopleJamTimeTable(scenario);
                    table.ReplaceKey = "<people_jamtime_table>";
                    document.add(table);
                }

                /// Таблица с данными по путям, в которых образовались максимальные очереди.
                {
                    string key = "<max_jam_time_paths_table>";
                    // Only this table checks for its tag first, so templates without the tag never
                    // build it.
                    if (document.KeyExist(key))
                    {
                        IReportObject table = createMaxJamTimePathsTableTable(scenario);
                        table.ReplaceKey = key;
                        document.add(table);
                    }
                }

                /// Таблица с данными по дверям
                if (ConfigBus.getParameter("IsAddDoorsInfoToReport", true))
                {
                    CReportObject table = createDoorsTimeTable(scenario);
                    table.ReplaceKey = "<doors_table>";
                    document.add(table);
                }
                else
                {
                    document.removeTable("<doors_table>", true);
                }

                /// Таблица с данными по расчетным профилям.
                {
                    IReportObject table = createRoomsTimeTable(scenario);
                    table.ReplaceKey = "<rooms_table>";
                    document.add(table);
                }

                // Profile charts are inserted between the rooms table and the profile results
                // table.
                InsertTimeMoveAndDistanceByProfilesCharts(document, scenario, progressBarHelper);

                /// Таблица с данными по расчетным профилям.
                {
                    IReportObject table = createProfileResultsTable(scenario);
                    table.ReplaceKey = "<profiles_results_table>";
                    document.add(table);
                }

                // Behavior charts come right before the behavior results table.
                InsertTimeMoveAndDistanceByBehaviorsCharts(document, scenario, progressBarHelper);

                /// Таблица с данными по типам поведения.
                {
                    IReportObject table = createBehaviorResultsTable(scenario);
                    table.ReplaceKey = "<behaviors_results_table>";
                    document.add(table);
                }

                /// Таблица с данными по датчикам.
                {
                    CReportObject table = createFDSSensorsTable(scenario);
                    table.ReplaceKey = "<fds_sensor_name_table>";
                    document.add(table);
                }

                /// Таблица с данными по критическим значениям.
                {
                    CReportObject table = createFDSCriticalValuesTable(scenario);
                    table.ReplaceKey = "<fds_critical_values_table>";
                    document.add(table);
                }

                // Block-time charts precede the loss-of-visibility table.
                InsertBlockTimeCharts(document, scenario, progressBarHelper);

                /// Таблица с данными о потере видимости.
                {
                    CReportObject table = createBlockTimeTable(scenario);
                    table.ReplaceKey = "<block_time_table>";
                    document.add(table);
                }

                /// Таблица с данными о возможности эвакуации.
                
                InsertEvacuationPossibilityCharts(document, scenario, progressBarHelper);
                // Import version 2 uses the older table builder. Any other version number, not
                // only 3, takes the V3 builder. Both fill the same tag.
                if(scenario.GetDataImportVersion() == 2)
                {
                    var table = createEvacuationPossibilityTable(scenario);
                    table.ReplaceKey = "<evacuation_possibility_table>";
                    document.add(table);
                }
                else
                {
                    var table = createEvacuationPossibilityTableV3(scenario);
                    table.ReplaceKey = "<evacuation_possibility_table>";
                    document.add(table);
                }

                /// Таблица для результатов индивидуального пожарного риска
                {
                    CReportObject table = createIndividualRiskTable(scenario);
                    table.ReplaceKey = "<individual_risk_table>";
                    document.add(table);
                }

                /// Строка с внешним оборудованием с корректированной площадью
                {
                    // The three values start empty, so when the scenario has no IFDSReac child,
                    // all three tags are cleared, not left in place.
                    string reac_id_value = string.Empty;
                    string reac_fyi_value = string.Empty;
                    string area_value = string.Empty;

                    var reac = scenario.getChildCast<IFDSReac>();
                    if (reac != null)
                    {
                        reac_id_value = reac.ReacID;
                        reac_fyi_value = reac.FYI;
                        
                        // When the BELRORA engine is not used at import time, the area is reported as
                        // not determined, even if FireLoadArea holds a value.
                        if (ConfigBus.getParameter("IsUseBELRORAEngineAtImportTime", true))
                        {
                            // A NaN area gives the failure message. Otherwise the area is printed
                            // with up to two decimals and the unit, for example 40 as "40 м²" and
                            // 12.5 as "12.5 м²".
                            if (double.IsNaN(reac.FireLoadArea))
                            {
                                area_value = "не удалось определить площадь, проверьте ограничения BELRORA";
                            }
                            else
                            {
                                area_value = reac.FireLoadArea.ToString("0.##") + " м²";
                            }
                        }
                        else
                        {
                            area_value = "определение площади не выполнялось";
                        }
                    }

                    document.replaceText("<reac_id>", reac_id_value);
                    document.replaceText("<reac_fyi>", reac_fyi_value);
                    document.replaceText("<fire_load_area>", area_value);
                }

                /// Графики ОФП

                var allChildes = new List<IObject>();

                // The fire-loading child is read here but used only in the block below.
                var VELBELIAChartManager = scenario.getChildCast<IOFPChartManager>();
                var fireLoading = scenario.getChildCast<IFireLoading>();
                // Only chart children whose Quantity equals "hrr" ignoring case (such as "HRR")
                // are collected. Children that are not IChart make the null-conditional yield
                // null, which is not true, so they are excluded. Without a chart manager, the list
                // stays empty.
                if (VELBELIAChartManager != null)
                {
                    (VELBELIAChartManager as IObject)?.getAllChilds(allChildes, obj => (obj as IChart)?.Quantity.Equals("hrr", StringComparison.InvariantCultureIgnoreCase) == true);
                }

                List<CReportImage> VELBELIAReportImages;

                /// #аэ-РЭ Добавляется Прогресс бар
                {
                    var saveProgressMax = _progress_maximum;
                    // _progress_maximum is narrowed to a 0.2 slice of the remaining range while
                    // createCharts runs. With the earlier example (40 of 100, 60 left) it becomes
                    // 52, and it is restored to 100 afterwards. The slice starts from the current
                    // _progressValue.
                    _progress_maximum = _progressValue + progress_left * sub_pr_dists[0];
                    // The list is built from every collected hrr chart, but only its first image
                    // is used below.
                    VELBELIAReportImages = createCharts(allChildes, subProgressBarHelper); // аэ-ОФП
                    subProgressBarHelper.Step();
                    ThreadHelper.DoEvents();

                    _progress_maximum = saveProgressMax;
                }

                /// Добавление ЛПП
                /// аэ-РЭ
                {
                    // When fire loading is disabled, no chart is built, and the chart paragraph
                    // and its parameter table are removed from the template.
                    var fireLoadingChartReport = fireLoading.FireLoadingEnabled ? createChartFireLoading(fireLoading) : null;

                    if (fireLoadingChartReport != null)
                    {
                        fireLoadingChartReport.ReplaceKey = "<psi_chart>";
                        document.add(fireLoadingChartReport);

                        /// после вставки графика в отчет шаблонный график с именем chart.emf удаляется;
                        try
                        {
                            // The file is deleted only after document.add has been called. Any
                            // exception from the check or the delete is ignored, so report
                            // building continues.
                            if (File.Exists(fireLoadingChartReport.ImageFilePath))
                            {
                                File.Delete(fireLoadingChartReport.ImageFilePath);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        // The properties table is added only together with the chart. Both belong
                        // to the enabled case.
                        var table = createFireLoadingPropertiesTable(fireLoading);
                        table.ReplaceKey = "<psi_param_table>";
                        document.add(table);
                    }
                    else
                    {
                        document.removeParagraph("<psi_chart>", 0, 1);
                        document.removeTable("<psi_param_table>", true);
                    }

                    /// Добавление ТВСФ

                    CReportImage hrrReportImageTotal = VELBELIAReportImages.Count > 0 ? VELBELIAReportImages.First() : null;
                    /// аэ-ОФП
                    if (hrrReportImageTotal != null)
                    {
                        // The first hrr image fills the chart tag, and its name tag gets the
                        // localized chart name.
                        hrrReportImageTotal.ReplaceKey = "<hrr_chart>";
                        document.add(hrrReportImageTotal);
                        /// после вставки графика в отчет шаблонный график с именем chart.emf удаляется;
                        try
                        {
                            if (File.Exists(hrrReportImageTotal.ImageFilePath))
                            {
                                File.Delete(hrrReportImageTotal.ImageFilePath);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        document.replaceText("<hrr_chart_name>", LocalizerBus.getL("HRRChartName"));
                    }
                    else
                    {
                        // Without an hrr image, both tags are replaced with empty text rather than
                        // having their paragraphs removed, unlike the fire-loading case above.
                        document.replaceText("<hrr_chart>", string.Empty);
                        document.replaceText("<hrr_chart_name>", string.Empty);
                    }

                    /// #аэ-РЭ Добавляется Прогресс бар
                    {
                        var saveProgressMax = _progress_maximum;
                        // Same slice technique with share 1. Here the maximum is restored before
                        // Step, while the first block steps before restoring.
                        _progress_maximum = _progressValue + progress_left * sub_pr_dists[1];

                        // When the document does not take graphics, an empty list is used. Both
                        // content lists then stay empty.
                        List<CReportImage> scenarioImagesTotal = document.IsGraphicsInsert ? createScenarioCharts(scenario, subProgressBarHelper, false) : new List<CReportImage>(); // аэ-РЭ

                        _progress_maximum = saveProgressMax;
                        subProgressBarHelper.Step();
                        ThreadHelper.DoEvents();

                        /// Вставка остальной графики
                        List<CReportImage> evacContent = new List<CReportImage>();
                        List<CReportImage> velbeliaContent = new List<CReportImage>();

                        // Images are split by their IsEvac flag. Anything not marked evac goes to
                        // the velbelia list.
                        foreach (var content in scenarioImagesTotal)
                        {
                            if (content.IsEvac)
                            {
                                evacContent.Add(content);
                            }
                            else
                            {
                                velbeliaContent.Add(content);
                            }
                        }

                        // The keys are tag suffixes, not labels. They are appended to "chart" when
                        // images are inserted below.
                        Dictionary<string, List<CReportImage>> content_docs = new Dictionary<string, List<CReportImage>>();
                        content_docs.Add("_evac", evacContent);
                        content_docs.Add("_velbelia", velbeliaContent);


                        // Share 2 of the remaining range is spread over all scenario images. For
                        // example, 60 left gives 12, and with 4 images each image gets 3.
                        double progress_share = progress_left * sub_pr_dists[2];
                        // content_docs always holds exactly two keys, "_evac" and "_velbelia", so this
                        // check counts dictionary entries, not images.
                        if (content_docs.Count == 0)
                        {
                            _progressValue += progress_share;
                            updateProgress((int)_progressValue);
                        }
                        else
                        {
                            // The total counts images across both lists, not dictionary entries.
                            int all = 0;
                            foreach (var content_doc in content_docs)
                            {
                                all += content_doc.Value.Count;
                            }

                            // When both lists are empty, all is zero and progress_share becomes a division
                            // by zero. The content_docs.Count == 0 branch never runs, because two
                            // entries are always added just above.
                            progress_share = (progress_share) / all;
                        }

                        // The sub helper is sized by the same total image count used to divide
                        // progress_share.
                        using (ProgressBarHelper evacInsertPbh = subProgressBarHelper.CreateSubProgressBarHelper(content_docs.Select(x => x.Value.Count).Sum()))
                        {
                            foreach (var pair in content_docs)
                            {
                                var content = pair.Value;
                                var add = pair.Key;
                                // The key suffix is appended to "chart", so the template tags used
                                // are "chart_evac" and "chart_velbelia". progress_share is the progress share
                                // given to each inserted image.
                                InsertImagesToReport(document, content, progress_share, "chart" + add);
                            }
                        }
                    }
                }

                /// для Массового пребывания:
                ///  - добавление данных о автоматическом определении времени начала эвакуации. Если расчет не выполнялся, в отчет будет выведена соответствующая запись;
                ///  - изображение из редактора Tпож;
                ///  - график распространения ОФП.
                /// аэ-РЭ
                {
                    // The flag stays false when there is no start-time detection child. It then
                    // drives the negation and block choices below.
                    bool building_is_equipped_aps_soue_value = false;

                    // The "as" cast yields null when the child is missing or of another type, and
                    // that null selects the not-calculated branch.
                    var evacTimeDetect = scenario.getChild<IEvacuationStartTimeDetect>() as IEvacuationStartTimeDetect;
                    if (evacTimeDetect != null)
                    {
                        building_is_equipped_aps_soue_value = evacTimeDetect.BuildingIsEquippedAPS_SOUE;
                    }
                    // Both a missing detection object and a NaN start time count as not
                    // calculated. The note is inserted while the start tag still exists, and
                    // removeBlock runs after it.
                    if (evacTimeDetect == null || double.IsNaN(evacTimeDetect.EvacuationStartTime))
                    {
                        document.removeParagraph("<building_is_equipped_aps_soue>", 0);
                        document.removeParagraph("<evacuation_start_time_detect_tne>", 0);
                        document.insertTextPrev("<building_equipped_aps_soue_start>", "Расчёт времени начала эвакуации не был выполнен");
                        document.removeBlock("<building_equipped_aps_soue_start>", "<building_equipped_aps_soue_end>");
                    }
                    else
                    {
                        {
                            // Not equipped inserts the negation word into the sentence. Equipped
                            // clears the tag.
                            document.replaceText("<building_is_equipped_aps_soue>", building_is_equipped_aps_soue_value ? string.Empty : "не");

                            // When equipped, only the two marker paragraphs are removed, which
                            // keeps the block's contents. When not equipped, the whole block
                            // between the markers is removed.
                            if (building_is_equipped_aps_soue_value)
                            {
                                document.removeParagraph("<building_equipped_aps_soue_start>", 0);
                                document.removeParagraph("<building_equipped_aps_soue_end>", 0);

                                CReportTable tableReport = new CReportTable();

                                // These three properties supply row names at run time. When a
                                // getter returns null, its row gets an empty name and is kept only
                                // if getProperty finds a visible property under that name.
                                var thresholdValueProperty = evacTimeDetect.GetThresholdValueProperty();
                                var maximumDistanceBetweenFireDetectors_FieldAreaProperty = evacTimeDetect.GetMaximumDistanceBetweenFireDetectors_FieldAreaProperty();
                                var tInertProperty = evacTimeDetect.GetTinertProperty();

                                // Each row pairs a table label with a property name. Two labels
                                // share the composite distance/area property, and the label later
                                // decides which part is shown.
                                var table = new[]
                                {
                                    new []{ "Тип извещателя", "DetectorType"},
                                    new []{ "Сечение", "FDSSurface"},
                                    new []{ "Устройство", "FDSDevice"},
                                    new []{ "Пороговое значение", thresholdValueProperty == null ? string.Empty : thresholdValueProperty.Name},
                                    new []{ "Максимальное расстояние между пожарными извещателями, м", maximumDistanceBetweenFireDetectors_FieldAreaProperty == null ? string.Empty : maximumDistanceBetweenFireDetectors_FieldAreaProperty.Name},
                                    new []{ "Площадь области, м2", maximumDistanceBetweenFireDetectors_FieldAreaProperty == null ? string.Empty : maximumDistanceBetweenFireDetectors_FieldAreaProperty.Name},
                                    new []{ "Время достижения порогового значения срабатывания пожарного извещателя tпор", "TimeReachThresholdValue"},
                                    new []{ "Время задержки, связанное с инерционностью системы обнаружения пожара tинерц", tInertProperty == null ? string.Empty : tInertProperty.Name},
                                    new []{ "Время задержки, связанное с задержкой оповещения людей при пожаре tсоуэ", "DelayTimeAlertingPeopleCaseOfFire"},
                                    new []{ "Время проведения предварительных действий, предшествующих началу эвакуации tпредв", "TimePreliminaryActionsPrecedingStartOfEvacuation"},
                                    new []{ "Время начала эвакуации tнэ", "EvacuationStartTime"},
                                };

                                // The change handler runs on DetectorType before any row is read,
                                // so its effects on the object are in place when visibility and
                                // values are checked below.
                                evacTimeDetect.getProperty("DetectorType").onValueChangedByUser();

                                foreach (var strings in table)
                                {
                                    var key = strings[0];
                                    var propertyName = strings[1];

                                    var property = evacTimeDetect.getProperty(propertyName);

                                    // Missing or hidden properties produce no row, so the table
                                    // holds only the visible rows, in array order.
                                    if (property == null || !property.IsVisible)
                                    {
                                        continue;
                                    }

                                    object valueString = string.Empty;

                                    // Surface and device rows show the referenced object's name,
                                    // or stay empty when it is null, instead of the property's own
                                    // string.
                                    if (propertyName == "FDSSurface")
                                    {
                                        if (evacTimeDetect.FDSSurface != null) valueString = evacTimeDetect.FDSSurface.getName();
                                    }
                                    else if (propertyName == "FDSDevice")
                                    {
                                        if (evacTimeDetect.FDSDevice != null) valueString = evacTimeDetect.FDSDevice.getName();
                                    }
                                    else if (propertyName == "MaximumDistanceBetweenFireDetectors_FieldArea")
                                    {
                                        // For the composite property, the area label takes
                                        // sub-property 1 and the distance label takes sub-property
                                        // 0. A property that is not a CCompositeProperty leaves
                                        // the value empty.
                                        var cCompositeProperty = property as CCompositeProperty;
                                        if (cCompositeProperty != null)
                                        {
                                            if (key == "Площадь области, м2")
                                            {
                                                valueString = cCompositeProperty.GetProperties()[1].ToFormattedString();
                                            }
                                            else
                                            {
                                                valueString = cCompositeProperty.GetProperties()[0].ToFormattedString();
                                            }
                                        }
                                    }
                                    else valueString = property?.ToFormattedString();

                                    // A null value turns into an empty cell, so every visible row
                                    // still gets a cell.
                                    var value = valueString == null ? string.Empty : valueString.ToString();

                                    tableReport.addRow(createTableRow(key, value));
                                }

                                tableReport.ReplaceKey = "<evacuation_start_time_detect_table>";

                                document.add(tableReport);

                                // The full Tne time is formatted. When GetTneSeconds(1e6) is at
                                // least the full value, the negation word is appended. For
                                // example, with both at 120, " не" follows the time.
                                var seconds = evacTimeDetect.GetTimeFormatted(evacTimeDetect.GetTneSecondsFull());
                                seconds += evacTimeDetect.GetTneSeconds(1e6) >= evacTimeDetect.GetTneSecondsFull() ? " не" : "";
                                document.replaceText("<evacuation_start_time_above>", seconds);
                            }
                            else
                            {
                                document.removeBlock("<building_equipped_aps_soue_start>", "<building_equipped_aps_soue_end>");
                            }

                            if (evacTimeDetect != null)
                            {
                                // The tne tag gets the formatted EvacuationStartTime property,
                                // which the branch test above has already checked is not NaN.
                                document.replaceText("<evacuation_start_time_detect_tne>", evacTimeDetect.getProperty("EvacuationStartTime").ToFormattedString());
                                /// Вставка изображения из редактора Tпож
                                {
                                    var evacuationStartTimeDetectScreenshot = createEvacuationStartTimeDetectScreenshot(evacTimeDetect);

                                    if (evacuationStartTimeDetectScreenshot != null)
                                    {
                                        // The screenshot is placed after the paragraph holding the
                                        // tag. replaceText then turns that same tag into a caption
                                        // of the form "surface label=surface name. threshold
                                        // label=time", with an empty name when no surface is set.
                                        evacuationStartTimeDetectScreenshot.ReplaceKey = "<image_tpor>";
                                        evacuationStartTimeDetectScreenshot.IsInsertAfterParagraphKey = true;
                                        document.add(evacuationStartTimeDetectScreenshot);

                                        string reac_id = string.Empty;
                                        if (evacTimeDetect.FDSSurface != null) reac_id = evacTimeDetect.FDSSurface.getName();

                                        string timeReachThresholdValueString = evacTimeDetect.getTimeReachThresholdValueStringAutoUnit();
                                        var tag_value = LocalizerBus.getL("FDSSurface") + "=" + reac_id + ". " +
                                                        LocalizerBus.getL("TimeReachThresholdValue") + "=" + timeReachThresholdValueString;
                                        
                                        document.replaceText(evacuationStartTimeDetectScreenshot.ReplaceKey, tag_value);
                                    }
                                }

                                {
                                    var evacuationStartTimeDetectChart = createEvacuationStartTimeDetectChart(evacTimeDetect);

                                    // When no chart is produced, this code leaves the <chart_tpor>
                                    // tag as it is.
                                    if (evacuationStartTimeDetectChart != null)
                                    {
                                        evacuationStartTimeDetectChart.ReplaceKey = "<chart_tpor>";
                                        document.add(evacuationStartTimeDetectChart);
                                    }
                                }
                            }
                        }

                        // The smoke image is inserted only on this branch, where detection exists
                        // and its start time is a number.
                        InsertImage_image_tpor_smoke(document, scenario);
                    }

                    subProgressBarHelper.Step();
                    ThreadHelper.DoEvents();

                    // аэ-РЭ Изменение размера Прогрессбара
                    var saveProgressMax = _progress_maximum;
                    // Share 3 narrows the maximum for the final image insertion. The remaining
                    // range and the whole share array are passed along, and the previous maximum
                    // is not restored afterwards.
                    _progress_maximum = _progressValue + progress_left * sub_pr_dists[3];

                    /// Вставляет изображения в документ
                    /// выбирает только необходимые типы изображений и вызывает метод InsertImagesToReport
                    InsertImages_FDS_PF_ToReport(document, scenario, progress_left, sub_pr_dists, subProgressBarHelper);
                }
                #endregion
            }
        }
    }
}
