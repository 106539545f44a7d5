/*
 * Builds the conclusion sections, tables and charts of a Word report from the loaded model, by
 * filling text placeholders and table keys in a document template. Each conclusion method computes
 * summary strings (a count phrase and the name or names with the highest risk) and writes them
 * with replaceText. It then builds CReportTable objects row by row through createTableRow and
 * attaches them with a ReplaceKey so the document puts each table at its placeholder. One
 * conclusion variant works on scenarios and fire-door variants, the other on people groups, rooms
 * and their people distributions. The chart helpers render model objects into temporary PNG files
 * through a Nevron chart control, advancing both a sub-progress bar and the shared _progressValue
 * counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Helpers;
using telrara.Objects;
using telrara.Report;
using telrara.Utils;
using telrara.Views;

using rsk.Objects;
using rsk.Views;

using Chart;

using Nevron.Chart;
using Nevron.Chart.Wpf;
using Nevron.GraphicsCore;

namespace rsk.Executors {

    /// <summary>
    /// Исполнитель, создающий отчёт в формате *.doc.
    /// </summary>
    public partial class rskReportCreateExecutor : CExecutor {

        /// <summary>
        /// Добавляет в документ заключение.
        /// </summary>
        /// <param name="document">Документ отчёта.</param>
        private void addConclusionCommonBuildings(IWordDocument document) {

            // Берём только сценарии, не входящие в варианты.
            List<IScenario> scenarios = getScenariosForReport();
            // Variants are loaded here because they are needed twice: to drop their member
            // scenarios from the list and to compete with single scenarios for the maximum risk
            // below.
            List<IFireDoorsCompositeScenario> variants = getVariantsForReport();
            // After this step, scenarios that belong to a variant are reported only through that
            // variant, so neither the count nor the maximum counts them twice.
            scenarios = ExcludeScenariosInVariants(scenarios, variants);

            // Составляем строку с количеством сценариев.
            String str_scenario_count;
                // The count picks one of three localized phrasings: exactly 1, from 2 to 4, and
                // everything else. A count of 0 also falls into the last branch, so an empty list
                // is formatted like 5 or more, e.g. count 3 uses the 2_4 key and count 0 uses the
                // _5 key.
                int count = scenarios.Count;
                if (count == 1) {
                    str_scenario_count = LocalizerBus.getL("ReportConclusionScenarioCount_1");
                }
                else if (count >= 2 && count <= 4) {
                    str_scenario_count = String.Format(LocalizerBus.getL("ReportConclusionScenarioCount_2_4"), count);
                }
                else {
                    str_scenario_count = String.Format(LocalizerBus.getL("ReportConclusionScenarioCount_5"), count);
                }
                // The variant suffix is added only when variants exist, so with no variants the
                // phrase stays as the localized text produced above.
                if (variants.Count > 0) {
                    // A trailing period is dropped before appending so the suffix continues the
                    // sentence instead of following a full stop; a phrase without a period is
                    // extended as is.
                    if (str_scenario_count[str_scenario_count.Length - 1] == '.')
                        str_scenario_count = str_scenario_count.Substring(0, str_scenario_count.Length - 1);
                    // This suffix is a hard-coded literal rather than a localized key, so it is
                    // inserted unchanged whatever the report language.
                    str_scenario_count += String.Format(" и {0} вариант(а/ов) расчёта сценариев", variants.Count);
                }
            document.replaceText("<scenario_count_string>", str_scenario_count);



            // The running maximum starts as NaN and means "nothing seen yet"; the display string
            // starts as "---" so that an empty or all-NaN input still has a printable value.
            List<String> max_risk_names = new List<String>();
            double max_risk_value = double.NaN;
            String max_risk_string = "---";
            foreach (IScenario scenario in scenarios) {
                double risk_value = scenario.IndividualRisk;
                if (double.IsNaN(risk_value))
                    continue;
                // Scenarios whose risk is NaN are skipped. The first valid value seeds the
                // maximum. A value equal to it is added as a tie: the tolerance is double.Epsilon,
                // so only exactly equal values count as ties. A strictly larger value replaces the
                // maximum and restarts the name list. For example, risks 2e-6, 5e-6 and 5e-6 leave
                // both 5e-6 names in the list.
                if (double.IsNaN(max_risk_value)) {
                    max_risk_value = risk_value;
                    max_risk_string = scenario.getIndividualRiskStringShortFormat();
                    max_risk_names.Add(scenario.getName());
                }
                else if (Math.Abs(max_risk_value - risk_value) < double.Epsilon) {
                    max_risk_names.Add(scenario.getName());
                }
                else if (max_risk_value < risk_value) {
                    max_risk_value = risk_value;
                    max_risk_string = scenario.getIndividualRiskStringShortFormat();
                    max_risk_names.Clear();
                    max_risk_names.Add(scenario.getName());
                }
            }
            // Variants go through the same maximum search as scenarios, continuing from the value
            // reached there. Their risk is read from Q, while the displayed text comes from
            // getIndividualRiskStringShortFormat.
            for (int i = 0; i < variants.Count; i++) {
                IFireDoorsCompositeScenario variant = variants[i];
                double risk_value = variant.Q;
                if (double.IsNaN(risk_value))
                    continue;
                if (double.IsNaN(max_risk_value)) {
                    max_risk_value = risk_value;
                    max_risk_string = variant.getIndividualRiskStringShortFormat();
                    max_risk_names.Add(variant.getName());
                }
                else if (Math.Abs(max_risk_value - risk_value) < double.Epsilon) {
                    max_risk_names.Add(variant.getName());
                }
                else if (max_risk_value < risk_value) {
                    max_risk_value = risk_value;
                    max_risk_string = variant.getIndividualRiskStringShortFormat();
                    max_risk_names.Clear();
                    max_risk_names.Add(variant.getName());
                }
            }
                // The sentence depends on how many names share the maximum. Zero names reuses the
                // single-name template with "---" in both slots. One name fills the single
                // template. Two or more names use the plural template.
                int max_risk_count = max_risk_names.Count;
                if (max_risk_count == 0) {
                    max_risk_string = String.Format(LocalizerBus.getL("ReportConclusionMaxRisk_1"), "---", "---");
                }
                else if (max_risk_count == 1) {
                    max_risk_string = String.Format(LocalizerBus.getL("ReportConclusionMaxRisk_1"), max_risk_names[0], max_risk_string);
                }
                else {
                    // The tied names are joined with ", " in the order they were found: scenarios
                    // first, then variants.
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < max_risk_count; i++) {
                        sb.Append(max_risk_names[i]);
                        if (i < max_risk_count - 1)
                            sb.Append(", ");
                    }
                    max_risk_string = String.Format(LocalizerBus.getL("ReportConclusionMaxRisk_2"), sb.ToString(), max_risk_string);
                }

            document.replaceText("<scenario_max_risk_string>", max_risk_string);
            // The comparison is false when the maximum is NaN, so a report with no valid risk
            // takes the else branch. For example, a maximum of 2e-6 puts the localized "no" word
            // into <result_no> and clears <result_no_inverse>. A maximum of 1e-6 or lower does the
            // opposite.
            if (max_risk_value > 1e-6) {
                document.replaceText("<result_no>", LocalizerBus.getL("ReportConclusionNo") + " ");
                document.replaceText("<result_no_inverse>", String.Empty);
            }
            else {
                document.replaceText("<result_no>", String.Empty);
                document.replaceText("<result_no_inverse>", LocalizerBus.getL("ReportConclusionNo") + " ");
            }

            // The table is attached by key. The document places it at the <conclusion_table>
            // placeholder, which must be set before the call to add.
            IReportObject table_concl = createConclusionTable();
            table_concl.ReplaceKey = "<conclusion_table>";
            document.add(table_concl);

            // The variants table may be null. In that case the placeholder table is removed from
            // the document instead of being left empty.
            IReportObject table_variants_concl = createVariantsConclusionTable();
            if (table_variants_concl == null) {
                document.removeTable("<variants_conclusion_table>", true);
            }
            else {
                table_variants_concl.ReplaceKey = "<variants_conclusion_table>";
                document.add(table_variants_concl);
            }
            
        }

        /// <summary>
        /// Создаёт таблицу заключения.
        /// </summary>
        /// <returns></returns>
        private IReportObject createConclusionTable() {
            // The result is a two-column table: a header row, then one row per scenario with its
            // full-format individual risk string.
            CReportTable table = new CReportTable();

            String[] header = new String[] {
                LocalizerBus.getL("ReportTableScenarioName"),
                LocalizerBus.getL("ReportTableScenarioRisk"),
            };
            List<IReportObject> header_row = createTableRow(header);
            table.addRow(header_row);

            // This uses getAllScenariosForReport, not the getScenariosForReport call used for the
            // conclusion text. It still excludes scenarios that are members of a variant.
            List<IScenario> scenarios = getAllScenariosForReport();
            scenarios = ExcludeScenariosInVariants(scenarios, getVariantsForReport());
            // Rows are ordered by Order, with ties broken by name. This is the same ordering used
            // by the other scenario and room tables in this file.
            scenarios.Sort((x, y) => x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));
            for (int i = 0; i < scenarios.Count; i++) {
                IScenario scenario = scenarios[i];
                String[] row_data = new String[] {
                    scenario.getName(),
                    scenario.getIndividualRiskString()
                };
                List<IReportObject> row = createTableRow(row_data);
                table.addRow(row);
            }

            return table;
        }

        /// <summary>
        /// Создаёт таблицу заключения.
        /// </summary>
        /// <returns></returns>
        private IReportObject createVariantsConclusionTable() {
            // Returning null here, rather than an empty table, is what lets
            // addConclusionCommonBuildings remove the table placeholder when there are no
            // variants.
            List<IFireDoorsCompositeScenario> variants = getVariantsForReport();
            if (variants.Count == 0)
                return null;

            CReportTable table = new CReportTable();

            // The first header cell is localized by passing a literal text as the key, while the
            // other two use named keys shared with the conclusion table.
            table.addRow(createTableRow(new String[] {
                LocalizerBus.getL("Название варианта"),
                LocalizerBus.getL("ReportTableScenarioName"),
                LocalizerBus.getL("ReportTableScenarioRisk"),
            }));

            foreach (var variant in variants) {
                var scenarios = new List<IScenario>(variant.Scenarios);
                // The member list is copied before sorting so the variant's own collection keeps
                // its order. Null entries are allowed and sort to the end; the rest are ordered by
                // Order, then by name.
                scenarios.Sort((x, y) => {
                    if (x == null && y == null)
                        return 0;
                    if (x == null)
                        return 1;
                    if (y == null)
                        return -1;
                    return x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order);
                });
                // Each variant gets a group row with its name and risk in the outer columns. Its
                // member scenarios follow as indented rows with an empty first cell.
                table.addRow(createTableRow(new String[] {
                    variant.getName(),
                    String.Empty,
                    variant.getIndividualRiskString()
                }));
                foreach (var scenario in scenarios) {
                    // A null member still produces a row, with all three cells blank, so the
                    // number of rows under a variant matches the size of its scenario collection.
                    if (scenario == null) {
                        table.addRow(createTableRow(new String[] {
                            String.Empty,
                            String.Empty,
                            String.Empty
                        }));
                    }
                    else {
                        table.addRow(createTableRow(new String[] {
                            String.Empty,
                            scenario.getName(),
                            scenario.getIndividualRiskString()
                        }));
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Добавляет в документ заключение.
        /// </summary>
        /// <param name="document">Документ отчёта.</param>
        private void addConclusionIndustrialBuildings(IWordDocument document) {

            // Составляем строку с количеством типов работников.
            List<IPeopleGroup> peopleGroups = _model.getObjectsCast<IPeopleGroup>();
            String str_scenario_count;
            // The count phrase follows the same three-way choice as the scenario phrase: 1, 2 to
            // 4, and otherwise. With no people groups the _5 template is used with 0.
            int count = peopleGroups.Count;
            if (count == 1) {
                str_scenario_count = LocalizerBus.getL("ReportConclusionWorkerTypeCount_1");
            }
            else if (count >= 2 && count <= 4) {
                str_scenario_count = String.Format(LocalizerBus.getL("ReportConclusionWorkerTypeCount_2_4"), count);
            }
            else {
                str_scenario_count = String.Format(LocalizerBus.getL("ReportConclusionWorkerTypeCount_5"), count);
            }
            // Unlike the scenario version, this phrase gets no suffix; it is written to its
            // placeholder as is.
            document.replaceText("<worker_type_count_string>", str_scenario_count);



            // Each people group's risk Rm goes through the same maximum-and-ties search as in the
            // scenario conclusion, and the short Rm string is used for display.
            List<String> max_risk_names = new List<String>();
            double max_risk_value = double.NaN;
            String max_risk_string = "---";
            foreach (IPeopleGroup peopleGroup in peopleGroups) {
                double risk_value = peopleGroup.Rm;
                if(double.IsNaN(risk_value))
                    continue;
                if (double.IsNaN(max_risk_value)) {
                    max_risk_value = risk_value;
                    max_risk_string = peopleGroup.getRmStringShort();
                    max_risk_names.Add(peopleGroup.getName());
                }
                else if (Math.Abs(max_risk_value - risk_value) < 1e-323) {
                    max_risk_names.Add(peopleGroup.getName());
                }
                else if (max_risk_value < risk_value) {
                    max_risk_value = risk_value;
                    max_risk_string = peopleGroup.getRmStringShort();
                    max_risk_names.Clear();
                    max_risk_names.Add(peopleGroup.getName());
                }
            }
            int max_risk_count = max_risk_names.Count;
            if (max_risk_count == 0) {
                max_risk_string = String.Format(LocalizerBus.getL("ReportWorkerMaxRisk_1"), "---", "---");
            }
            else if (max_risk_count == 1) {
                max_risk_string = String.Format(LocalizerBus.getL("ReportWorkerMaxRisk_1"), max_risk_names[0], max_risk_string);
            }
            else {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < max_risk_count; i++) {
                    sb.Append(max_risk_names[i]);
                    if (i < max_risk_count - 1)
                        sb.Append(", ");
                }
                max_risk_string = String.Format(LocalizerBus.getL("ReportWorkerMaxRisk_2"), sb.ToString(), max_risk_string);
            }

            document.replaceText("<worker_max_risk_string>", max_risk_string);
            // The same threshold decides which of the two "no" placeholders gets the localized
            // word. A NaN maximum, when there are no groups or all Rm values are NaN, again ends
            // up in the else branch.
            if (max_risk_value > 1e-6) {
                document.replaceText("<result_no>", LocalizerBus.getL("ReportConclusionNo") + " ");
                document.replaceText("<result_no_inverse>", String.Empty);
            }
            else {
                document.replaceText("<result_no>", String.Empty);
                document.replaceText("<result_no_inverse>", LocalizerBus.getL("ReportConclusionNo") + " ");
            }
            // The numeric maximum is written as well, through ProbabilityDoubleToStringGeneral.
            // When no group had a valid Rm, the value passed here is still NaN.
            document.replaceText("<worker_max_risk_value>", max_risk_value.ProbabilityDoubleToStringGeneral());


            // The four tables are built and attached in sequence, each under its own placeholder
            // key. All of them must exist in the template for the tables to appear.
            IReportObject table_ppepl_in_rooms = createProbabilityPresencePeopleInRoomsTable();
            table_ppepl_in_rooms.ReplaceKey = "<ProbabilityPresencePeopleInRoomsTable>";
            document.add(table_ppepl_in_rooms);

            IReportObject table_room_rp = createRoomsPotentialRiskTable();
            table_room_rp.ReplaceKey = "<rooms_potential_risk_table>";
            document.add(table_room_rp);

            IReportObject table_ind_rp = createIndividualRiskTable();
            table_ind_rp.ReplaceKey = "<individual_risk_table>";
            document.add(table_ind_rp);

            IReportObject result_individual_risk_table = createResultIndividualRiskTable();
            result_individual_risk_table.ReplaceKey = "<result_individual_risk_table>";
            document.add(result_individual_risk_table);
        }

        /// <summary>
        /// Создаёт таблицу вероятностей присутствия работников в помещениях.
        /// </summary>
        /// <returns></returns>
        private IReportObject createProbabilityPresencePeopleInRoomsTable() {
            CReportTable table = new CReportTable();

            // Only the first people-group manager found in the model is used; any further managers
            // are ignored. With none, the method returns a table with no rows at all, not even a
            // header.
            List<IPeopleGroupManager> managers = _model.getObjectsCast<IPeopleGroupManager>();
            IPeopleGroupManager manager = null;
            foreach(IPeopleGroupManager m in managers) {
                manager = m;
                break;
            }
            if(manager != null) {
                // The ICalculation object obtained from the manager is the source of the rooms
                // below. If there is none, the table also stays completely empty.
                ICalculation outter_object = manager.getObjectCast<ICalculation>();
                if (outter_object != null) {
                    List<IPeopleGroup> peopleGroups = new List<IPeopleGroup>();
                    manager.getAllChildsCast<IPeopleGroup>(peopleGroups);
                    // People groups here are ordered by Order alone, without a name tiebreak,
                    // unlike the other group tables in this file.
                    peopleGroups.Sort((x, y) => x.Order.CompareTo(y.Order));
                    List<IRoom> rooms = new List<IRoom>();
                    // Rooms are collected from the descendants of that calculation object, not
                    // from the whole model as in createIndividualRiskTable.
                    outter_object.getAllChildsCast<IRoom>(rooms);
                    rooms.Sort((x, y) => x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));
                    List<String> header_row_data = new List<String>()
                    {
                        "Работник",
                        "Помещение",
                        "Количество рабочих часов в день",
                        "Количество рабочих дней в году",
                        "Количество рабочих часов в году",
                        "Вероятность присутствия"
                    };
                    List<IReportObject> header_row = createTableRow(header_row_data.ToArray());
                    table.addRow(header_row);

                    foreach (IPeopleGroup peopleGroup in peopleGroups) {

                        // Each group opens with a row carrying only its name. The room rows that
                        // follow leave the first column empty so they read as belonging to that
                        // group.
                        table.addRow(createTableRow(new String[] {
                            peopleGroup.getName(),
                            "",
                            "",
                            "",
                            "",
                            ""
                            }));

                        // The hour and day columns use format "0.#" and the presence probability
                        // uses "0.###". For example, 8.0 hours prints as "8", 7.5 as "7.5", and a
                        // qnm of 0.12345 prints as "0.123".
                        for (int i = 0; i < rooms.Count; i++) {
                            IRoom room = rooms[i];
                            // Соответствующая настройка.
                            IPeopleDistribution room_dist = room.getChildCast<IPeopleDistribution>(
                                delegate (IPeopleDistribution dist) {
                                    return dist.PeopleGroup == peopleGroup;
                                }
                            );
                            // Rooms with no distribution for this group are skipped, as in
                            // createIndividualRiskTable.
                            if (room_dist != null)
                            table.addRow(createTableRow(new String[] {
                                "",
                                room.getName(),
                                room_dist.getPropertyValue<Double>("HoursInDay").ToString("0.#"),
                                room_dist.getPropertyValue<Double>("DaysInYear").ToString("0.#"),
                                room_dist.getPropertyValue<Double>("HoursInYear").ToString("0.#"),
                                room_dist.qnm.ToString("0.###")
                                }));
                        }
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Создаёт таблицу потенциального риска в помещениях по сценариям.
        /// </summary>
        /// <returns></returns>
        private IReportObject createRoomsPotentialRiskTable() {
            CReportTable table = new CReportTable();

            // This table uses getScenariosForReport without excluding variant members, so it can
            // list scenarios that the conclusion table leaves out.
            List<IScenario> scenarios = getScenariosForReport();
            scenarios.Sort((x, y) => x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));

            // The header starts with an empty corner cell above the room-name column, then has one
            // column per scenario in sorted order, then a final potential-risk column.
            List<String> header = new List<String>();
            header.Add(String.Empty);
            foreach (IScenario scenario in scenarios) {
                header.Add(scenario.getName());
            }

            header.Add(LocalizerBus.getL("ReportPotencialRisk"));
            List<IReportObject> header_row = createTableRow(header.ToArray());
            table.addRow(header_row);

            List<IRoom> rooms = _model.getObjectsCast<IRoom>();
            rooms.Sort((x, y) => x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));
            for (int i = 0; i < rooms.Count; i++) {
                IRoom room = rooms[i];
                List<String> row_data = new List<String>();
                row_data.Add(room.getName());

                // Cells are appended in the same scenario order as the header, which keeps each
                // risk value under its scenario's column.
                foreach (IScenario scenario in scenarios) {
                    List<IScenarioRoom> sc_rooms = new List<IScenarioRoom>();
                    scenario.getAllChildsCast<IScenarioRoom>(sc_rooms);
                    // The scenario's room entries are searched for the one linked to this room by
                    // reference. When none matches, the cell is left empty so the columns stay
                    // aligned.
                    IScenarioRoom sc_room = sc_rooms.FirstOrDefault(
                        delegate (IScenarioRoom r) {
                            return r.LinkedRoom == room;
                        }
                    );
                    if (sc_room != null) {
                        row_data.Add(sc_room.getPnString());
                    }
                    else {
                        row_data.Add(String.Empty);
                    }

                }

                // The last column holds the room's own potential risk string, independent of any
                // single scenario.
                row_data.Add(room.getPString());

                List<IReportObject> row = createTableRow(row_data.ToArray());
                table.addRow(row);
            }

            return table;
        }

        /// <summary>
        /// Создаёт таблицу с данными об индивидуальном риске.
        /// </summary>
        /// <returns></returns>
        private IReportObject createIndividualRiskTable() {
            CReportTable table = new CReportTable();

            // Добавляем заголовок.
            String[] header = new String[] {
                LocalizerBus.getL("ReportWorker"),
                LocalizerBus.getL("RoomName"),
                LocalizerBus.getL("ReportPeopleExistsPossibility"),
                LocalizerBus.getL("ReportPotencialRisk"),
                LocalizerBus.getL("ReportWorkerIndividualRisk"),
            };
            List<IReportObject> header_row = createTableRow(header);
            table.addRow(header_row);

            // Groups and rooms are taken from the whole model, and both are sorted by Order and
            // then by name.
            List<IPeopleGroup> peopleGroups = _model.getObjectsCast<IPeopleGroup>();
            peopleGroups.Sort((x, y) => x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));
            List<IRoom> rooms = _model.getObjectsCast<IRoom>();
            rooms.Sort((x, y) => x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));

            foreach (IPeopleGroup peopleGroup in peopleGroups) {

                // The group row fills only the first and last columns: the group name and its
                // overall risk string from Rm.
                String[] row_data = new String[] {
                    peopleGroup.getName(),
                    String.Empty,
                    String.Empty,
                    String.Empty,
                    peopleGroup.getRmString(),
                };
                List<IReportObject> row = createTableRow(row_data);
                table.addRow(row);

                foreach (IRoom room in rooms) {
                    // Соответствующая настройка.
                    IPeopleDistribution room_dist = room.getChildCast<IPeopleDistribution>(
                        delegate (IPeopleDistribution pd) {
                            return pd.PeopleGroup == peopleGroup;
                        }
                    );
                    // Only rooms that have a distribution for this group get a row. Each such row
                    // shows the presence probability, the room's potential risk and the group's
                    // risk in that room.
                    if (room_dist != null) {
                        row_data = new String[] {
                            String.Empty,
                            room.getName(),
                            room_dist.get_qnmString(),
                            room.getPString(),
                            room_dist.getRimString(),
                        };
                        row = createTableRow(row_data);
                        table.addRow(row);
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Создаёт таблицу с данными об индивидуальном риске на основе итоговых групп работников.
        /// </summary>
        /// <returns></returns>
        private IReportObject createResultIndividualRiskTable() {
            CReportTable table = new CReportTable();

            // Добавляем заголовок.
            String[] header = new String[] {
                LocalizerBus.getL("ReportWorker"),
                LocalizerBus.getL("ReportTableScenarioRisk"),
            };
            List<IReportObject> header_row = createTableRow(header);
            table.addRow(header_row);

            // This table lists every people group in the same order as createIndividualRiskTable,
            // with just its name and risk string.
            List<IPeopleGroup> peopleGroups = _model.getObjectsCast<IPeopleGroup>();
            peopleGroups.Sort((x, y) => x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order));

            foreach (IPeopleGroup peopleGroup in peopleGroups) {

                String[] row_data = new String[] {
                    peopleGroup.getName(),
                    peopleGroup.getRmString(),
                };
                List<IReportObject> row = createTableRow(row_data);
                table.addRow(row);
            }

            return table;
        }

        /// <summary>
        /// Создаёт диаграммы сценария, с учётом выбранных в настройках опций вставки.
        /// </summary>
        /// <param name="scenario">Сценарий для создания диаграмм.</param>
        /// <param name="progressBarHelper">Индикатор выполнения.</param>
        /// <returns></returns>
        private List<CReportImage> createScenarioCharts(IScenario scenario, ProgressBarHelper progressBarHelper, Boolean inverseOrder = false) {
            // A null scenario yields an empty list instead of an exception, so callers can add the
            // result without checking.
            if (scenario == null)
                return new List<CReportImage>();

            String temp_path = Path.GetTempPath();

            List<IReportChart> charts = new List<IReportChart>();
            // All report-chart descendants of the scenario are collected first, and then they are
            // grouped by their direct parent.
            scenario.getAllChildsCast(charts);

            // The dictionary holds each parent's charts. The separate list keeps the set of
            // parents so it can be sorted with the tree comparer, which a dictionary cannot be.
            Dictionary<IObject, List<IReportChart>> charts_for_creation = new Dictionary<IObject, List<IReportChart>>();
            List<IObject> parents = new List<IObject>();
            foreach (IReportChart chart in charts) {
                IObject parent = chart.getParent();
                if (!charts_for_creation.ContainsKey(parent)) {
                    charts_for_creation.Add(parent, new List<IReportChart>());
                    parents.Add(parent);
                }
                charts_for_creation[parent].Add(chart);
            }
            // The same comparer, optionally reversed by inverseOrder, orders both the parents and
            // the charts inside each parent. The output therefore follows the tree order, grouped
            // by parent.
            IComparer<IObject> comparer = new DefaultTreeNodeObjectComparer(inverseOrder);
            parents.Sort(comparer);

            List<CReportImage> result = new List<CReportImage>();
            // The sub-progress bar has one step per parent group. createCharts opens its own
            // nested sub-bar from it for the individual charts.
            using (ProgressBarHelper pbh = progressBarHelper.CreateSubProgressBarHelper(parents.Count)) {
                var objects = new List<IObject>();
                foreach (IObject parent in parents) {
                    objects.Clear();
                    // The list is reused for each parent. This is safe because createCharts
                    // finishes rendering before the next Clear.
                    objects.AddRange(charts_for_creation[parent]);
                    objects.Sort(comparer);
                    List<CReportImage> images = createCharts(objects, pbh);
                    // After rendering, the evacuation flag of every image in the group is
                    // overwritten by whether its parent is an evacuation chart manager. This
                    // replaces the value that createCharts copied from each chart.
                    Boolean is_evac = parent is IReportChartManagerEvac;
                    images.ForEach(x => { x.IsEvac = is_evac; });
                    result.AddRange(images);
                }
            }

            return result;
        }

        /// <summary>
        /// Создаёт необходимые диаграммы.
        /// </summary>
        /// <param name="objects">Объекты исходных данных для построения диаграмм.</param>
        /// <param name="progressBarHelper">Индикатор выполнения.</param>
        /// <returns>Список диаграмм для объекта.</returns>
        private List<CReportImage> createCharts(List<IObject> objects, ProgressBarHelper progressBarHelper) {
            // Every chart is rendered at a fixed 960×720 pixels. Only the size it takes in the
            // document changes, and that size is set in centimetres below.
            int image_width = 960;
            int image_height = 720;
            // The configured default width, 14 cm unless set, applies to objects that are not
            // report charts.
            float chart_width_cm = (float)ConfigBus.getParameter<double>("ReportChartWidth_cm", 14);
            float chart_height_cm = (float)ConfigBus.getParameter<double>("ReportChartHeight_cm", 14);

            List<CReportImage> result = new List<CReportImage>();

            if (objects == null)
                return result;

            String temp_path = Path.GetTempPath();
            // One chart control and one view are reused for all objects. The control is disposed
            // when the method ends, after all images have been written.
            using (NChartControl chart_control = new NChartControl()) {
                chart_control.Width = image_width;
                chart_control.Height = image_height;
                // Both frame borders are set to zero so the exported PNG contains only the chart
                // area.
                NStandardFrameStyle frame = (chart_control.BackgroundStyle.FrameStyle as NStandardFrameStyle);
                frame.InnerBorderWidth = new NLength(0);
                frame.OuterBorderWidth = new NLength(0);
                // The view is initialized, linked to the control, given the model and then has its
                // settings applied. Assigning SelectedObject below relies on this setup being done
                // first.
                TemporaryChartView chart_view = new TemporaryChartView();
                chart_view.initialize();
                chart_view.linkWithControl(chart_control);
                chart_view.Model = _model;
                chart_view.applySettings();

                // The progress still remaining is split evenly across the objects. For example, a
                // maximum of 100 and a current value of 60 with 4 objects advances 10 per chart.
                // With no objects the step stays 0.
                double progress_step = 0;
                if (objects.Count != 0)
                    progress_step = (_progress_maximum - _progressValue) / objects.Count;

                using (ProgressBarHelper pbh = progressBarHelper.CreateSubProgressBarHelper(objects.Count)) {
                    for (int i = 0; i < objects.Count; i++) {
                        IObject obj = objects[i];
                        CReportImage report_chart = new CReportImage();
                        report_chart.ReportImageWidth_cm = chart_width_cm;
                        report_chart.Header = obj.getName();
                        IReportChart chart = obj as IReportChart;
                        // For report charts, both dimensions are first cleared to NaN and then
                        // exactly one is set, width or height depending on
                        // IsSelectedCurrentSizeWidth. The other is left as NaN.
                        if (chart != null) {
                            report_chart.IsEvac = chart.IsEvac;
                            report_chart.ReportImageWidth_cm = float.NaN;
                            report_chart.ReportImageHeight_cm = float.NaN;
                            if (chart.IsSelectedCurrentSizeWidth) {
                                report_chart.ReportImageWidth_cm = (float)chart.ReportChartWidth_cm;
                            }
                            else {
                                report_chart.ReportImageHeight_cm = (float)chart.ReportChartHeight_cm;
                            }
                        }
                        // The control size is set again before each render so every exported image
                        // has the same 960×720 pixel size.
                        chart_control.Width = image_width;
                        chart_control.Height = image_height;
                        chart_view.SelectedObject = obj;
                        chart_view.fullUpdateChart();
                        // Each image gets a random file name in the temp folder, so repeated runs
                        // and several charts in one run do not overwrite each other's files.
                        String filePath = temp_path + Path.GetRandomFileName() + ".png";
                        chart_control.ImageExporter.SaveToFile(filePath, new NSize(image_width, image_height), NResolution.ScreenResolution, new NPngImageFormat());
                        report_chart.ImageFilePath = filePath;
                        // The image marks its temp file for deletion through IsDeleteSourceFile.
                        report_chart.IsDeleteSourceFile = true;
                        result.Add(report_chart);
                        pbh.Step();
                        ThreadHelper.DoEvents();
                        _progressValue += progress_step;
                        updateProgress((int)_progressValue);
                    }
                    // After the loop, progress is set to the maximum so the bar ends full even if
                    // the steps did not add up exactly.
                    _progressValue = _progress_maximum;
                    updateProgress((int)_progressValue);
                }
            }

            return result;
        }

        /// <summary>
        /// A diagram is inserted only when the global "DiagrammSettings" option and its own option
        /// are both checked. If the global one is off, every diagram is disabled.
        /// </summary>
        private Boolean IsInsertDiagramm(String key) {
            return ConfigBus.GetReportSettingsChecked("DiagrammSettings") && ConfigBus.GetReportSettingsChecked(key);
        }

        /// <summary>
        /// Проверяет, можно ли вставлять диаграмму, если нет, удаляет ключ из документа.
        /// </summary>
        /// <param name="document">Документ</param>
        /// <param name="setting_key">Ключ настройки отчёта.</param>
        /// <param name="report_key">Ключ отчёта.</param>
        /// <returns></returns>
        private Boolean IsInsertDiagrammOrRemoveKey(IWordDocument document, String setting_key, String report_key) {
            // When the diagram is disabled, this check also removes the paragraph holding the
            // report key, so the placeholder does not stay in the output.
            Boolean result = IsInsertDiagramm(setting_key);
            if (!result)
                document.removeParagraph(report_key, 1);
            return result;
        }

        /// <summary>
        /// Создаёт диаграммы по данным расчётных точек.
        /// </summary>
        /// <param name="document">Документ.</param>
        /// <param name="scenario">Сценарий.</param>
        /// <param name="progressBarHelper">Индикатор выполнения.</param>
        private void InsertCalculationPointsCharts(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper) {
            String report_key1 = "<points_evacuation_table_chart_evacuation_time>";
            String report_key2 = "<points_evacuation_table_chart_total_people_count>";
            Boolean is_minutes = ConfigBus.getParameter<Boolean>("IsTimeInMinutes", false);

            // Because of the short-circuit, a key missing from the document is never checked or
            // removed. When neither chart is wanted, the method returns before collecting any
            // data.
            Boolean insert1 = document.KeyExist(report_key1) && IsInsertDiagrammOrRemoveKey(document, "IsInsertCalculationPointsChartEvacuationTime", report_key1);
            Boolean insert2 = document.KeyExist(report_key2) && IsInsertDiagrammOrRemoveKey(document, "IsInsertCalculationPointsChartPeoples", report_key2);
            if(!insert1 && !insert2)
                return;

            // Calculation points are ordered by Order only, and their names become the chart
            // labels.
            List<ICalculationPoint> calc_points = new List<ICalculationPoint>();
            scenario.getAllChildsCast(calc_points);
            calc_points.Sort((x, y) => x.Order.CompareTo(y.Order));

            List<DataValue> data_evac_time = new List<DataValue>();
            List<DataValue> data_total_people_count = new List<DataValue>();
            List<DataValue> data_general_individual_risk = new List<DataValue>();

            foreach (var cp in calc_points) {
                String label = cp.getName();

                if (insert1) {
                    // Evacuation time is converted when minutes are configured, by dividing by 60.
                    // For example, 90 becomes 1.5, and the value title switches to the minutes
                    // caption.
                    Double evac_time = cp.EvacuationTime;
                    if (is_minutes)
                        evac_time /= 60;
                    data_evac_time.Add(
                        new DataValue()
                        {
                            Value = evac_time,
                            Label = label
                        }
                    );
                }

                if (insert2) {
                    data_total_people_count.Add(
                        new DataValue()
                        {
                            Value = cp.TotalPeopleCount,
                            Label = label
                        }
                    );
                }
            }
            // Both charts are passed on even when only one is enabled. The data list for a
            // disabled chart was never filled and is passed empty. The time chart is a bar series
            // with two decimals, and the people count is a pie series with whole numbers.
            InsertCalculationPointsChart(document, new CDataChartHelper()
            {
                Data = data_evac_time,
                ReplaceKey = report_key1,
                SeriesType = SeriesType.Bar,
                ValueTitle = is_minutes ? LocalizerBus.getL("ReportTableTeMinutes") : LocalizerBus.getL("ReportTableTe"),
                ValueFormat = "0.00"
            });
            InsertCalculationPointsChart(document, new CDataChartHelper()
            {
                Data = data_total_people_count,
                ReplaceKey = report_key2,
                SeriesType = SeriesType.Pie,
                ValueFormat = "0"
            });
        }

    }

}
