using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Helpers;
using telrara.Objects;
using telrara.Report;
using Chart;
using Nevron.Chart;
using Nevron.Chart.Wpf;
using Nevron.GraphicsCore;
using PathFinderToDXF;
using rsk.Data;
using rsk.Helpers;
using rsk.Info;
using rsk.Objects;
using rsk.Views;

namespace rsk.Executors
{
    /// <summary>
    /// The report's sections, tables, charts and images that the other pieces call. A table is a
    /// header row and a row per object; a missing value prints "---". A chart or image goes at its
    /// key "&lt;key&gt;" with its name as caption; when there is nothing to insert, the key's
    /// paragraph goes.
    /// </summary>
    public partial class rskReportCreateExecutor : telrara.Executors.CExecutor
    {
        #region Progress and file

        private void updateProgress(int value)
        {
            // Without a progress dialog, progress is ignored.
            if (_progressDialog != null)
                _progressDialog.setProgress(value);
        }

        private void hideProgressDialog()
        {
            if (_progressDialog != null)
                _progressDialog.Hide();
        }

        private void openReportFile(string fileName)
        {
            // The shell opens the report with the program associated with its file type.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(fileName) { UseShellExecute = true });
        }

        #endregion

        #region Rows

        private List<IReportObject> createTableRow(params string[] values)
        {
            // A null value becomes empty text, so every cell has content.
            return values.Select(value => (IReportObject)new CReportText() { Content = value ?? string.Empty }).ToList();
        }

        /// <summary>
        /// A name and a cell filled with its colour.
        /// </summary>
        private List<IReportObject> createColorTableRow(string name, Color color)
        {
            // A 40 × 20 px swatch is printed at 1 × 0.5 cm.
            Bitmap bitmap = new Bitmap(40, 20);
            using (Graphics graphics = Graphics.FromImage(bitmap))
                graphics.Clear(color);
            return new List<IReportObject>()
            {
                new CReportText() { Content = name },
                new CReportImage() { Content = bitmap, ReportImageWidth_cm = 1, ReportImageHeight_cm = 0.5f },
            };
        }

        private static string format(double value, string format = "0.##")
        {
            // NaN prints "---". Other values use "0.##" in the current culture, so 3.14159 prints
            // "3.14" and 2.0 prints "2".
            return double.IsNaN(value) ? "---" : value.ToString(format);
        }

        private static List<T> childs<T>(IScenario scenario) where T : class
        {
            List<T> result = new List<T>();
            scenario.getAllChildsCast(result);
            return result;
        }

        private static string timeHeader(string key)
        {
            // In minutes, the localization key gets "Minutes" appended; "ReportTableTe" becomes
            // "ReportTableTeMinutes".
            return LocalizerBus.getL(ConfigBus.getParameter<bool>("IsTimeInMinutes", false) ? key + "Minutes" : key);
        }

        #endregion

        #region Sections

        private void addConclusion(IWordDocument document)
        {
            // Without a calculation, no conclusion is written.
            ICalculation calculation = _model.getFirstObject<ICalculation>() as ICalculation;
            if (calculation == null)
                return;
            // Any method other than IndustrialBuildings takes the common buildings conclusion.
            if (calculation.getCalculationMethodic() == CalculationMethodic.IndustrialBuildings)
                addConclusionIndustrialBuildings(document);
            else
                addConclusionCommonBuildings(document);
        }

        /// <summary>
        /// The FDS input of each reported scenario, as text, at &lt;appendix&gt;.
        /// </summary>
        private void addAppendix(IWordDocument document)
        {
            if (document.IsSourceFDSInsert)
            {
                foreach (IScenario scenario in getAllScenariosForReport())
                {
                    // Each scenario gets its own key before "<appendix>". That key is filled with
                    // the FDS file and then its paragraph goes.
                    string key = "<appendix_" + scenario.getId() + ">";
                    document.insertTextPrev("<appendix>", key);
                    ReplaceKeyAndInsertFileChecking(document, scenario.FdsFileName, Path.GetFileName(scenario.FdsFileName), key);
                    document.removeParagraph(key, 0);
                }
            }
            // "<appendix>" goes whether or not any FDS input was inserted.
            document.removeParagraph("<appendix>", 0);
            document.replaceText("<appendix_name>", string.Empty);
        }

        private void addVersion(IWordDocument document)
        {
            document.AddVersionToProperties();
        }

        /// <summary>
        /// The calculation method and the FPO class at &lt;calculation_description&gt;.
        /// </summary>
        private void addCalculationDescription(IWordDocument document)
        {
            IObject calculation = _model.getFirstObject<ICalculation>();
            // Without a calculation, the key stays in the document.
            if (calculation != null)
                document.replaceText("<calculation_description>", calculation.getProperty("CalculationMethod").ToFormattedString());
        }

        /// <summary>
        /// The frequency of each reported fire situation: Qp of a scenario for common buildings, Qj
        /// for industrial ones.
        /// </summary>
        private void InsertFrequencyRealizationFireSituationsTable(IWordDocument document)
        {
            const string key = "<frequency_realization_fire_situations_table>";
            // Without the key in the document, no table is built.
            if (!document.KeyExist(key))
                return;
            CReportTable table = new CReportTable() { ReplaceKey = key };
            table.addRow(createTableRow(LocalizerBus.getL("Scenario"), LocalizerBus.getL("FireFrequency")));
            ICalculation calculation = _model.getFirstObject<ICalculation>() as ICalculation;
            bool isIndustrial = calculation != null && calculation.getCalculationMethodic() == CalculationMethodic.IndustrialBuildings;
            foreach (IScenario scenario in getAllScenariosForReport())
                table.addRow(createTableRow(scenario.getName(), (isIndustrial ? scenario.Qj : scenario.Qp.Value).ToString("0.######")));
            document.add(table);
        }

        /// <summary>
        /// A room of an industrial building: its name, potential risk and the groups of workers in it.
        /// </summary>
        private void addRoomData(IWordDocument document, IRoom room, ProgressBarHelper progressBarHelper)
        {
            document.replaceText("<room_name>", room.getName());
            document.replaceText("<room_potential_risk>", room.getPString());
            CReportTable table = new CReportTable() { ReplaceKey = "<room_people_distribution_table>" };
            table.addRow(createTableRow(LocalizerBus.getL("ReportWorker"), LocalizerBus.getL("ReportPeopleExistsPossibility"), LocalizerBus.getL("ReportWorkerIndividualRisk")));
            foreach (IPeopleDistribution distribution in room.getChildsCast<IPeopleDistribution>())
                table.addRow(createTableRow(((IObject)distribution.PeopleGroup)?.getName(), distribution.get_qnmString(), distribution.getRimString()));
            document.add(table);
        }

        /// <summary>
        /// An industrial scenario: its name, type, fire frequency and, per room, the possibility of
        /// evacuation and of the protection systems working, and the room's share of the risk.
        /// </summary>
        private void addScenarioData_IndustrialBuildings(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            document.replaceText("<scenario_name>", scenario.getName());
            document.replaceText("<scenario_type>", scenario.getProperty("ScenarioType").ToFormattedString());
            document.replaceText("<scenario_qj>", scenario.Qj.ToString("0.######"));
            CReportTable table = new CReportTable() { ReplaceKey = "<scenario_rooms_table>" };
            table.addRow(createTableRow(LocalizerBus.getL("Room"), "Pep", "Ped", "Enj", "Pd", "Lnj"));
            List<IScenarioRoom> rooms = childs<IScenarioRoom>(scenario);
            rooms.Sort((x, y) => x.Order.CompareTo(y.Order));
            foreach (IScenarioRoom room in rooms)
            {
                // Calculated properties are updated before the row reads their strings.
                room.updateCalculatedProperties();
                table.addRow(createTableRow(room.getName(), room.getEvacuationPossibilityPathString(), room.getEvacuationPossibilityDoorsString(),
                    room.getEvacuationPossibilityString(), room.getDevicesWorkPosiibilityString(), room.getLnjString()));
            }
            document.add(table);
            addCalculationPointsData(document, scenario);
        }

        /// <summary>
        /// A scenario by the F1.1 method: as for common buildings, with the share of people not
        /// evacuated in place of the possibility of evacuation.
        /// </summary>
        private void addScenarioData_BuildingsF11(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            document.replaceText("<scenario_name>", scenario.getName());
            document.replaceText("<evacuation_possibility>", scenario.getEvacuationPossibilityString());
            document.replaceText("<individual_risk_result>", scenario.getIndividualRiskStringShortFormat());
            addCalculationPointsData(document, scenario);
        }

        private void addCalculationPointsData(IWordDocument document, IScenario scenario)
        {
            CReportObject table = createCalculationPointsTable(scenario);
            table.ReplaceKey = "<points_evacuation_table>";
            document.add(table);
        }

        #endregion

        #region Scenario tables

        private CReportObject createDoorsWidthTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("Floor"), LocalizerBus.getL("Door"), LocalizerBus.getL("Width")));
            List<IPFDoor> doors = childs<IPFDoor>(scenario);
            // Ordinal sort on floor name and door name joined into one string.
            doors.Sort((x, y) => string.Compare(x.FloorName + x.PFName, y.FloorName + y.PFName, StringComparison.Ordinal));
            foreach (IPFDoor door in doors)
                table.addRow(createTableRow(door.FloorName, door.PFName, format(door.Width)));
            return table;
        }

        private CReportObject createStairsWidthTable(IScenario scenario, List<IStairDataReport> stairList)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("Floor"), LocalizerBus.getL("Stair"), LocalizerBus.getL("Height"), LocalizerBus.getL("Width")));
            foreach (IStairDataReport stair in stairList)
                table.addRow(createTableRow(stair.FloorName, stair.Name, format(stair.Height), string.Join("; ", stair.Widths.Select(w => format(w)))));
            return table;
        }

        private CReportObject createPeopleInRoomsTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("Floor"), LocalizerBus.getL("Room"), LocalizerBus.getL("Area"), LocalizerBus.getL("PeopleCount")));
            Dictionary<string, int> people = childs<IPFPeople>(scenario).GroupBy(p => p.RoomName ?? string.Empty).ToDictionary(g => g.Key, g => g.Count());
            foreach (IPFRoom room in childs<IPFRoom>(scenario).OrderBy(r => r.FloorName).ThenBy(r => r.PFName))
            {
                int count;
                // A room with no people keeps count 0, because TryGetValue sets out to default.
                // People without a room and a room without a name meet under the empty name.
                people.TryGetValue(room.PFName ?? string.Empty, out count);
                table.addRow(createTableRow(room.FloorName, room.PFName, format(room.Area), count.ToString()));
            }
            return table;
        }

        private CReportObject createDoorDistancesTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("ReportTableDoor1"), LocalizerBus.getL("ReportTableDoor2"), LocalizerBus.getL("Distance"), "σ", LocalizerBus.getL("PeopleCount")));
            foreach (TDoorDistance distance in scenario.DoorDistances)
            {
                IObject door1 = _model.getObjectById(distance.Door1ID);
                IObject door2 = _model.getObjectById(distance.Door2ID);
                // A door missing from the model prints "---".
                table.addRow(createTableRow(door1 == null ? "---" : door1.getName(), door2 == null ? "---" : door2.getName(), format(distance.Distance), format(distance.Sigma), distance.Count.ToString()));
            }
            return table;
        }

        /// <summary>
        /// The people that leave by each exit.
        /// </summary>
        private CReportObject createExitPeopleTableGroupedExit(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("Exit"), LocalizerBus.getL("PeopleCount")));
            // People without an exit name are not counted.
            foreach (IGrouping<string, IPFPeople> exit in childs<IPFPeople>(scenario).Where(p => !string.IsNullOrEmpty(p.ExitName)).GroupBy(p => p.ExitName).OrderBy(g => g.Key))
                table.addRow(createTableRow(exit.Key, exit.Count().ToString()));
            return table;
        }

        private List<ICalculationPoint> getPoints(IScenario scenario)
        {
            List<ICalculationPoint> points = childs<ICalculationPoint>(scenario);
            // Points are ordered by Order, so every point table and chart lists them the same way.
            points.Sort((x, y) => x.Order.CompareTo(y.Order));
            return points;
        }

        private CReportObject createCalculationPointsTable(IScenario scenario)
        {
            bool inMinutes = ConfigBus.getParameter<bool>("IsTimeInMinutes", false);
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("ReportTablePointName"), LocalizerBus.getL("ReportTableDoor"), LocalizerBus.getL("PeopleCount"),
                timeHeader("ReportTableTne"), timeHeader("ReportTableTe"), LocalizerBus.getL("EvacuationPossibility")));
            foreach (ICalculationPoint point in getPoints(scenario))
            {
                table.addRow(createTableRow(point.getName(), point.LinkedDoorName, point.TotalPeopleCount.ToString(),
                    inMinutes ? point.getStartEvacuationMinutesString() : point.getStartEvacuationString(),
                    inMinutes ? point.getEvacuationTimeMinutesString() : point.getEvacuationTimeString(),
                    point.getEvacuationPossibiltyString()));
            }
            return table;
        }

        /// <summary>
        /// The passage of the doors: the first and the last person and how many passed.
        /// </summary>
        private CReportObject createDoorsTimeTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("Floor"), LocalizerBus.getL("Door"), timeHeader("ReportTableFirstPeopleTime"),
                timeHeader("ReportTableLastPeopleTime"), LocalizerBus.getL("ReportTableDoorTotalPeopleCount")));
            foreach (IPFDoor door in childs<IPFDoor>(scenario).OrderBy(d => d.FloorName).ThenBy(d => d.PFName))
            {
                table.addRow(createTableRow(door.FloorName, door.PFName, SecondsToSelectedTimeUnitString(door.FirstPeopleTime),
                    SecondsToSelectedTimeUnitString(door.LastPeopleTime), door.TotalPeopleCount.ToString()));
            }
            return table;
        }

        private CReportObject createFDSSensorsTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("FDSDevice"), LocalizerBus.getL("Quantity"), "X", "Y", "Z"));
            // HRR devices are not listed.
            foreach (IFDSDevice device in childs<IFDSDevice>(scenario).Where(d => d.Quantity != CRSKQuantityNames.HRR))
                table.addRow(createTableRow(device.getName(), (device.Quantity + " " + device.SpecId).Trim(), format(device.X), format(device.Y), format(device.Z)));
            return table;
        }

        /// <summary>
        /// Each quantity measured in the scenario with the critical value its devices use.
        /// </summary>
        private CReportObject createFDSCriticalValuesTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("Quantity"), LocalizerBus.getL("MaxParameterValue")));
            // Devices with no critical value (NaN) are left out.
            foreach (IGrouping<string, IFDSDevice> quantity in childs<IFDSDevice>(scenario).Where(d => !double.IsNaN(d.MaxParameterValue))
                .GroupBy(d => (d.Quantity + " " + d.SpecId).Trim()).OrderBy(g => g.Key))
                table.addRow(createTableRow(quantity.Key, format(quantity.First().MaxParameterValue, "0.######")));
            return table;
        }

        private CReportObject createBlockTimeTable(IScenario scenario)
        {
            bool inMinutes = ConfigBus.getParameter<bool>("IsTimeInMinutes", false);
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("ReportTablePointName"), LocalizerBus.getL("FDSDevice"), timeHeader("ReportTableTbl"), timeHeader("ReportTable08Tbl")));
            foreach (ICalculationPoint point in getPoints(scenario))
            {
                table.addRow(createTableRow(point.getName(), string.Join(", ", point.getLinkedFDSDeviceNames()),
                    inMinutes ? point.getTblMinutesString() : point.getTblString(), inMinutes ? point.get08TblMinutesString() : point.get08TblString()));
            }
            return table;
        }

        /// <summary>
        /// Times of data import 2: per point the times that its possibility of evacuation rests on.
        /// </summary>
        private CReportObject createEvacuationPossibilityTable(IScenario scenario)
        {
            bool inMinutes = ConfigBus.getParameter<bool>("IsTimeInMinutes", false);
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("ReportTablePointName"), timeHeader("ReportTable08Tbl"), timeHeader("ReportTableTne"),
                timeHeader("ReportTableTe"), LocalizerBus.getL("EvacuationPossibility")));
            foreach (ICalculationPoint point in getPoints(scenario))
            {
                table.addRow(createTableRow(point.getName(), inMinutes ? point.get08TblMinutesString() : point.get08TblString(),
                    inMinutes ? point.getStartEvacuationMinutesString() : point.getStartEvacuationString(),
                    inMinutes ? point.getEvacuationTimeMinutesString() : point.getEvacuationTimeString(), point.getEvacuationPossibiltyString()));
            }
            // The last row holds the scenario's overall possibility in the last column only.
            table.addRow(createTableRow(scenario.getProperty("EvacuationPossibility").DisplayName, string.Empty, string.Empty, string.Empty, scenario.getEvacuationPossibilityString()));
            return table;
        }

        /// <summary>
        /// Later data imports: the table of behaviours and points, with points in rows when the
        /// report settings ask for it.
        /// </summary>
        private CReportObject createEvacuationPossibilityTableV3(IScenario scenario)
        {
            List<List<string>> rows = TableHelpers.MakeTableHeaderPoints(scenario);
            // When the setting is checked, the table is transposed before padding.
            if (ConfigBus.GetReportSettingsChecked("PointsInRows"))
                rows = TableHelpers.TranspanentTable(rows);
            CReportTable table = new CReportTable();
            int width = rows.Count == 0 ? 0 : rows.Max(r => r.Count);
            foreach (List<string> row in rows)
                table.addRow(createTableRow(row.Concat(Enumerable.Repeat(string.Empty, width - row.Count)).ToArray()));
            return table;
        }

        /// <summary>
        /// A scenario's individual risk from its factors: Q = Qp (1 - Kap) Ppr (1 - Pe) (1 - Kpz).
        /// </summary>
        private CReportObject createIndividualRiskTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow("Qp", "Kap", "Ppr", "Pe", "Kpz", "Q"));
            table.addRow(createTableRow(scenario.Qp.Value.ToString("0.######"), scenario.getKap().ToString("0.###"), scenario.Ppr.ToString("0.###"),
                scenario.getEvacuationPossibilityString(), scenario.getKpz().ToString("0.###"), scenario.getIndividualRiskString()));
            return table;
        }

        private CReportObject createFireLoadingPropertiesTable(IFireLoading fireLoading)
        {
            CReportTable table = new CReportTable();
            table.addRow(createTableRow(LocalizerBus.getL("Property"), LocalizerBus.getL("Value")));
            // Hidden properties and Name are not listed.
            foreach (IProperty property in fireLoading.getProperties().Where(p => p.IsVisible && p.Name != "Name"))
                table.addRow(createTableRow(property.DisplayName, property.ToFormattedString()));
            return table;
        }

        /// <summary>
        /// The ventilation openings of the fire model with their area.
        /// </summary>
        private void insertVentRateFlowTable(IScenario scenario, IWordDocument document)
        {
            const string key = "<rate_vents_table>";
            List<IFDSVent> vents = childs<IFDSVent>(scenario);
            // The key is checked before IsInsertTableOrRemoveKey. When the settings turn the table
            // off, that call removes the key and nothing else is written. With no vents, the table
            // is removed instead.
            if (!document.KeyExist(key) || !IsInsertTableOrRemoveKey(document, key, key))
                return;
            if (vents.Count == 0)
            {
                document.removeTable(key, true);
                return;
            }
            CReportTable table = new CReportTable() { ReplaceKey = key };
            // Each vent's area is the sum of its three face areas, with a negative extent counted
            // as 0. A flat vent of 2 × 3 × 0 m gives 2·3 + 2·0 + 3·0 = 6 m².
            table.addRow(createTableRow(LocalizerBus.getL("Name"), "SURF_ID", LocalizerBus.getL("Area")));
            foreach (IFDSVent vent in vents)
            {
                double area = Math.Max(vent.XMax - vent.XMin, 0) * Math.Max(vent.YMax - vent.YMin, 0) + Math.Max(vent.XMax - vent.XMin, 0) * Math.Max(vent.ZMax - vent.ZMin, 0) + Math.Max(vent.YMax - vent.YMin, 0) * Math.Max(vent.ZMax - vent.ZMin, 0);
                table.addRow(createTableRow(vent.getName(), vent.SURF_ID, format(area)));
            }
            document.add(table);
        }

        /// <summary>
        /// The meshes of the fire model: cells and cell sizes.
        /// </summary>
        private void insertFDSMeshData(IScenario scenario, IWordDocument document)
        {
            const string key = "<fds_mesh_table>";
            if (!document.KeyExist(key))
                return;
            CReportTable table = new CReportTable() { ReplaceKey = key };
            table.addRow(createTableRow(LocalizerBus.getL("Name"), "I × J × K", "dx × dy × dz"));
            foreach (IFDSMesh mesh in childs<IFDSMesh>(scenario).OrderBy(m => m.MeshIndex))
                table.addRow(createTableRow(mesh.getName(), mesh.I + " × " + mesh.J + " × " + mesh.K,
                    format(mesh.getXElementSize(), "0.###") + " × " + format(mesh.getYElementSize(), "0.###") + " × " + format(mesh.getZElementSize(), "0.###")));
            document.add(table);
        }

        /// <summary>
        /// The people on each floor.
        /// </summary>
        private void insert_summary_table_people_placement_floor(IScenario scenario, IWordDocument document)
        {
            const string key = "<summary_table_people_placement_floor>";
            // When the settings turn the table off, the key is removed by
            // IsInsertTableOrRemoveKey.
            if (!document.KeyExist(key) || !IsInsertTableOrRemoveKey(document, key, key))
                return;
            CReportTable table = new CReportTable() { ReplaceKey = key };
            table.addRow(createTableRow(LocalizerBus.getL("Floor"), LocalizerBus.getL("PeopleCount")));
            foreach (IPFFloor floor in childs<IPFFloor>(scenario).OrderBy(f => f.Z))
                table.addRow(createTableRow(floor.getName(), childs<IPFPeople>(scenario).Count(p => p.Floor == floor).ToString()));
            document.add(table);
        }

        /// <summary>
        /// The rooms that the behaviours lead to as safety zones, with their area.
        /// </summary>
        private void insert_safety_zones(IScenario scenario, IWordDocument document)
        {
            const string key = "<safety_zones>";
            if (!document.KeyExist(key) || !IsInsertTableOrRemoveKey(document, key, key))
                return;
            List<IPFNode> nodes = childs<IPFNode>(scenario);
            List<IPFRoom> rooms = childs<IPFRoom>(scenario);
            // Safety zone IDs lead to nodes by PFID and then to rooms by name. Unknown IDs or
            // names are skipped, and Distinct keeps one row for a room reached twice.
            List<IPFRoom> zones = childs<IPFBehavior>(scenario).SelectMany(b => b.SafetyZones)
                .Select(id => nodes.Find(n => n.PFID == id)).Where(n => n != null)
                .Select(n => rooms.Find(r => r.PFName == n.PFName)).Where(r => r != null).Distinct().ToList();
            if (zones.Count == 0)
            {
                document.removeTable(key, true);
                return;
            }
            CReportTable table = new CReportTable() { ReplaceKey = key };
            table.addRow(createTableRow(LocalizerBus.getL("Floor"), LocalizerBus.getL("Room"), LocalizerBus.getL("Area")));
            foreach (IPFRoom room in zones)
                table.addRow(createTableRow(room.FloorName, room.PFName, format(room.Area)));
            document.add(table);
        }

        #endregion

        #region People and paths

        /// <summary>
        /// Adds a record for each Pathfinder profile of the scenario's people that no record
        /// matches by diameter and speed, named after the profile.
        /// </summary>
        private void GetAdditionalMobileGroupRecords(IScenario scenario, List<MobilityGroupRecord> records)
        {
            const double maxDiff = 0.0001;
            foreach (IPFPeople people in childs<IPFPeople>(scenario))
            {
                // This is the diameter of a circle of area Square, d = 2√(S/π). For example, S =
                // 0.125 m² gives about 0.399 m.
                double diameter = 2 * Math.Sqrt(people.Square / Math.PI);
                // A profile is skipped when a record has its name, or has both diameter and speed
                // within 0.0001 of it. Records added by this loop count too, so each profile name
                // is added at most once.
                if (records.Any(r => r.GroupName == people.ProfileName || (Math.Abs(r.Diameter - diameter) < maxDiff && Math.Abs(r.MaxVelocity - people.Velocity) < maxDiff)))
                    continue;
                records.Add(new MobilityGroupRecord() { GroupName = people.ProfileName, Diameter = diameter, Square = people.Square, MaxVelocity = people.Velocity, IsCreateFromProfile = true });
            }
        }

        /// <summary>
        /// The people by the mobility group their profile matches, in group name order.
        /// </summary>
        private List<KeyValuePair<string, List<IPFPeople>>> groupPeopleByPFMobileGroup(List<MobilityGroupRecord> records, IEnumerable<IPFPeople> peoples)
        {
            // Groups follow the group name of the record each person's profile matches, ordered by
            // that name.
            return peoples.GroupBy(p => p.getMobilityGroupRecord(records).GroupName).OrderBy(g => g.Key)
                .Select(g => new KeyValuePair<string, List<IPFPeople>>(g.Key, g.ToList())).ToList();
        }

        private List<DoorPath> GetDoorPaths(IScenario scenario)
        {
            return DoorPath.MakeRegions(childs<IPFPeople>(scenario));
        }

        /// <summary>
        /// The name of the floor of an object: the first floor with its floor index.
        /// </summary>
        private class FloorNameResolver
        {
            public Dictionary<int, List<IPFFloor>> floors_by_index = new Dictionary<int, List<IPFFloor>>();

            public string GetFloorName(IPFObject obj)
            {
                List<IPFFloor> floors;
                // Uses the first floor with the object's FloorIndex. When there is none, it falls
                // back to the object's own floor name, or empty.
                return floors_by_index.TryGetValue(obj.FloorIndex, out floors) && floors.Count > 0 ? floors[0].getName() : obj.FloorName ?? string.Empty;
            }
        }

        #endregion

        #region Charts and images

        /// <summary>
        /// Each image before the key's paragraph, then the key's paragraphs go: "&lt;key&gt;" and its
        /// caption "&lt;key_name&gt;"; with no image, the heading before them as well. progressShare is each
        /// image's share of the progress.
        /// </summary>
        private void InsertImagesToReport(IWordDocument document, List<CReportImage> images, double progressShare, string key)
        {
            string imageKey = "<" + key + ">";
            string nameKey = "<" + key + "_name>";
            for (int i = 0; i < images.Count; i++)
            {
                string imageAt = "<" + key + "_" + i + ">";
                // Each image gets its own key, inserted before "<key>", so the images keep list
                // order ahead of the key paragraph that is removed afterwards.
                document.insertTextPrev(imageKey, imageAt);
                images[i].ReplaceKey = imageAt;
                document.add(images[i]);
                // Each image is disposed as soon as the document has it, so the list can't be
                // reused after this call.
                images[i].Dispose();
                _progressValue += progressShare;
                updateProgress((int)_progressValue);
            }
            document.removeParagraph(nameKey, images.Count == 0 ? 2 : 1);
        }

        private void addGeometryFloor(IWordDocument document, IScenario scenario, PathFinderImages images, List<KeyValuePair<CPFFloor, CPFSectionEdges>> floors,
            string key, Dictionary<string, string> replaceNodeNames, string[] layersToDelete, ProgressBarHelper progressBarHelper)
        {
            List<IPFFloor> pfFloors = childs<IPFFloor>(scenario);
            pfFloors.Sort((a, b) => a.Z.CompareTo(b.Z));
            List<CReportImage> plans = new List<CReportImage>();
            // At least one step is asked for, even when no floor is reported.
            using (ProgressBarHelper pb = progressBarHelper.CreateSubProgressBarHelper(Math.Max(1, pfFloors.Count(f => f.IsAddToReport))))
            {
                for (int i = 0; i < pfFloors.Count; i++)
                {
                    if (!pfFloors[i].IsAddToReport)
                        continue;
                    // Each reported floor spans from its Z up to the next floor's Z. The lowest
                    // floor starts at double.MinValue and the highest ends at double.MaxValue, so
                    // nothing below the first or above the last floor is lost. This needs the sort
                    // by Z above.
                    double topZ = i + 1 < pfFloors.Count ? pfFloors[i + 1].Z : double.MaxValue;
                    images.SetCurrentFloor(floors, pfFloors[i].FloorName, replaceNodeNames, scenario.EvacuationPaths, i == 0 ? double.MinValue : pfFloors[i].Z, topZ, layersToDelete, pb);
                    images.GetBitmap();
                    string file = Path.GetTempPath() + Path.GetRandomFileName() + ".png";
                    images.SaveBitmap(file);
                    plans.Add(new CReportImage() { ImageFilePath = file, IsDeleteSourceFile = true, Header = pfFloors[i].getName(), ReportImageWidth_cm = (float)ConfigBus.getParameter<double>("ReportImageWidth_cm", 16.0) });
                    pb.Step();
                }
            }
            // Progress share is 0 here because floor progress already went through the sub
            // progress bar.
            InsertImagesToReport(document, plans, 0, key);
        }

        /// <summary>
        /// The slice images and Pathfinder screenshots of the scenario's report, at
        /// &lt;image&gt;.
        /// </summary>
        private void InsertImages_FDS_PF_ToReport(IWordDocument document, IScenario scenario, double progressLeft, double[] sub_pr_dists, ProgressBarHelper progressBarHelper)
        {
            List<CReportImage> images = new List<CReportImage>();
            if (document.IsImagesInsert)
            {
                float width = (float)ConfigBus.getParameter<double>("ReportImageWidth_cm", 16.0);
                IObject manager = scenario.getChildCast<IReportImageManager>();
                List<IReportImage> reportImages = new List<IReportImage>();
                if (manager != null)
                    manager.getAllChildsCast(reportImages, image => image is IReportSurfaceImage || image is IReportPathfinderScreenshot);
                foreach (IReportImage image in reportImages)
                    images.Add(new CReportImage() { ImageFilePath = image.SourcePath, Content = File.Exists(image.SourcePath) ? null : image.SourceImage, Header = image.getName(), ReportImageWidth_cm = width });
            }
            // An image is kept when its file exists or it carries content in memory; && binds
            // before ||.
            InsertImagesToReport(document, images.Where(i => i.ImageFilePath != null && File.Exists(i.ImageFilePath) || i.Content != null).ToList(),
                images.Count == 0 ? 0 : progressLeft * sub_pr_dists[3] / images.Count, "image");
        }

        /// <summary>
        /// The smoke slice image nearest to the time the detector's threshold is reached, at
        /// &lt;image_tpor_smoke&gt;.
        /// </summary>
        private void InsertImage_image_tpor_smoke(IWordDocument document, IScenario scenario)
        {
            const string key = "<image_tpor_smoke>";
            if (!document.KeyExist(key))
                return;
            IEvacuationStartTimeDetect detector = scenario.getChild<IEvacuationStartTimeDetect>() as IEvacuationStartTimeDetect;
            IReportSurfaceImage image = childs<IReportSurfaceImage>(scenario)
                .Where(i => i.LinkedObject is IFDSSurface && ((IFDSSurface)i.LinkedObject).Quantity.IndexOf("VISIBILITY", StringComparison.InvariantCultureIgnoreCase) >= 0)
                .OrderBy(i => detector == null ? 0 : Math.Abs(i.FrameTime - detector.TimeReachThresholdValue)).FirstOrDefault();
            if (image == null)
            {
                document.removeParagraph(key, 0);
                return;
            }
            document.add(new CReportImage() { ImageFilePath = image.SourcePath, Content = File.Exists(image.SourcePath) ? null : image.SourceImage, ReplaceKey = key,
                Header = image.getName(), ReportImageWidth_cm = (float)ConfigBus.getParameter<double>("ReportImageWidth_cm", 16.0) });
        }

        private CReportImage createEvacuationStartTimeDetectScreenshot(IEvacuationStartTimeDetect detector)
        {
            if (detector.SourceImage == null)
                return null;
            // The image is cloned so the report holds its own copy, separate from the detector's
            // image.
            return new CReportImage() { Content = (Image)detector.SourceImage.Clone(), ReportImageWidth_cm = (float)ConfigBus.getParameter<double>("ReportImageWidth_cm", 16.0) };
        }

        private CReportImage createEvacuationStartTimeDetectChart(IEvacuationStartTimeDetect detector)
        {
            return createObjectChart(detector);
        }

        private CReportImage createChartFireLoading(IFireLoading fireLoading)
        {
            return createObjectChart(fireLoading);
        }

        /// <summary>
        /// The object's chart, as the chart pane draws it, in a temporary PNG.
        /// </summary>
        private CReportImage createObjectChart(IObject obj)
        {
            const int width = 960, height = 720;
            using (NChartControl chartControl = new NChartControl())
            {
                chartControl.Width = width;
                chartControl.Height = height;
                TemporaryChartView chartView = new TemporaryChartView();
                chartView.initialize();
                chartView.linkWithControl(chartControl);
                chartView.Model = _model;
                chartView.applySettings();
                chartView.SelectedObject = obj;
                chartView.fullUpdateChart();
                string file = Path.GetTempPath() + Path.GetRandomFileName() + ".png";
                // The chart is exported at 960 × 720 px, screen resolution, to a temporary PNG
                // that outlives the control disposed below.
                chartControl.ImageExporter.SaveToFile(file, new NSize(width, height), NResolution.ScreenResolution, new NPngImageFormat());
                return new CReportImage() { ImageFilePath = file, Header = obj.getName(), ReportImageWidth_cm = (float)ConfigBus.getParameter<double>("ReportChartWidth_cm", 14.0) };
            }
        }

        /// <summary>
        /// The diagram at its key if the settings ask for it and it has data; else the key goes.
        /// </summary>
        private void insertDiagram(IWordDocument document, string settingKey, string reportKey, List<DataValue> data, SeriesType seriesType, string valueTitle, string valueFormat = "0.00")
        {
            if (!document.KeyExist(reportKey) || !IsInsertDiagrammOrRemoveKey(document, settingKey, reportKey))
                return;
            // When the helper makes no chart, the key's paragraph goes.
            InsertCalculationPointsChart(document, new CDataChartHelper() { Data = data, ReplaceKey = reportKey, SeriesType = seriesType, ValueTitle = valueTitle, ValueFormat = valueFormat });
        }

        private void InsertCalculationPointsChart(IWordDocument document, CDataChartHelper helper)
        {
            CReportImage image = helper.CreateChart(_model);
            if (image == null)
                document.removeParagraph(helper.ReplaceKey, 0);
            else
                document.add(image);
        }

        private static DataValue value(string label, double value)
        {
            return new DataValue() { Label = label, Value = value };
        }

        private static double time(double seconds)
        {
            // Converts seconds to the unit the settings select.
            return SecondsToSelectedTimeUnit(seconds);
        }

        private void InsertTimeMoveToExistsCharts(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            List<IPFDoor> exits = childs<IPFDoor>(scenario).Where(d => d.IsExit).ToList();
            List<IPFPeople> people = childs<IPFPeople>(scenario);
            insertDiagram(document, "IsInsertTimeMoveToExistsChartsPeopleCount", "<time_move_to_exists_chart_people_count>",
                exits.Select(e => value(e.PFName, people.Count(p => p.ExitName == e.PFName))).ToList(), SeriesType.Pie, LocalizerBus.getL("PeopleCount"), "0");
            insertDiagram(document, "IsInsertTimeMoveToExistsChartsEvacuationTime", "<time_move_to_exists_chart_evacuation_time>",
                exits.Select(e => value(e.PFName, time(e.EvacuationTime))).ToList(), SeriesType.Bar, timeHeader("ReportTableTe"));
            insertDiagram(document, "IsInsertTimeMoveToExistsChartsJamTime", "<time_move_to_exists_chart_jam_time>",
                exits.Select(e => value(e.PFName, time(e.JamTimeExit))).ToList(), SeriesType.Bar, timeHeader("ReportTableJamTimeExit"));
        }

        private void InsertTimeMoveAndDistanceByProfilesCharts(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            List<IPFProfile> profiles = childs<IPFProfile>(scenario);
            insertDiagram(document, "IsInsertTimeMoveAndDistanceByProfilesChartPeopleCount", "<profiles_results_chart_people_count>",
                profiles.Select(p => value(p.PFName, p.PeopleCount)).ToList(), SeriesType.Pie, LocalizerBus.getL("PeopleCount"), "0");
            insertDiagram(document, "IsInsertTimeMoveAndDistanceByProfilesChartMaxTime", "<profiles_results_chart_max_time>",
                profiles.Select(p => value(p.PFName, time(p.MaxTime))).ToList(), SeriesType.Bar, timeHeader("ReportTableTe"));
        }

        private void InsertTimeMoveAndDistanceByBehaviorsCharts(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            List<IPFBehavior> behaviors = childs<IPFBehavior>(scenario);
            insertDiagram(document, "IsInsertTimeMoveAndDistanceByBehaviorsChartPeopleCount", "<behaviors_results_chart_people_count>",
                behaviors.Select(b => value(b.PFName, b.PeopleCount)).ToList(), SeriesType.Pie, LocalizerBus.getL("PeopleCount"), "0");
            insertDiagram(document, "IsInsertTimeMoveAndDistanceByBehaviorsChartMaxTime", "<behaviors_results_chart_max_time>",
                behaviors.Select(b => value(b.PFName, time(b.MaxTime))).ToList(), SeriesType.Bar, timeHeader("ReportTableTe"));
        }

        private void InsertBlockTimeCharts(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            insertDiagram(document, "IsInsertBlockTimeChart", "<block_time_chart>",
                getPoints(scenario).Select(p => value(p.getName(), time(p.BlockTime))).ToList(), SeriesType.Bar, timeHeader("ReportTableTbl"));
        }

        /// <summary>
        /// By points, and by behaviours: the lowest possibility over the points of the people of
        /// each behaviour.
        /// </summary>
        private void InsertEvacuationPossibilityCharts(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            List<ICalculationPoint> points = getPoints(scenario);
            insertDiagram(document, "IsInsertEvacuationPossibilityChartByPoints", "<evacuation_possibility_chart_points>",
                points.Select(p => value(p.getName(), p.EvacuationPossibility)).ToList(), SeriesType.Bar, LocalizerBus.getL("EvacuationPossibility"), "0.###");
            List<IPFPeople> people = childs<IPFPeople>(scenario);
            List<IPFDoor> doors = childs<IPFDoor>(scenario);
            List<IPFRegion> regions = childs<IPFRegion>(scenario);
            insertDiagram(document, "IsInsertEvacuationPossibilityChartByBehaviors", "<evacuation_possibility_chart_behaviors>",
                childs<IPFBehavior>(scenario).Select(b =>
                {
                    // People belong to a behaviour by BehaviorIndex.
                    List<IPFPeople> behaviorPeople = people.Where(p => p.BehaviorIndex == b.BehaviorIndex).ToList();
                    // For each point, the possibility uses the behaviour's start time and the
                    // evacuation time of that behaviour's people. NaN results are dropped.
                    double[] possibilities = points.Select(p => p.CalculateEvacuationPossibility(b.StartEvacuationTime, TableHelpers.GetEvacuationTime(behaviorPeople, p, doors, regions)))
                        .Where(pe => !double.IsNaN(pe)).ToArray();
                    // With no point left, the value is NaN.
                    return value(b.PFName, possibilities.Length == 0 ? double.NaN : possibilities.Min());
                }).ToList(), SeriesType.Bar, LocalizerBus.getL("EvacuationPossibility"), "0.###");
        }

        #endregion
    }
}
