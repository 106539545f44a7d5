/*
 * Builds the evacuation report tables from a scenario's simulation results: exit times per floor,
 * the people who waited longest in jams, the door pairs with the highest jam times, summaries per
 * profile and per behavior, and room timings per floor. Each method collects the scenario children
 * it needs and picks its header labels from the "IsTimeInMinutes" config parameter. It then adds
 * rows made by createTableRow to a new CReportTable and returns that table. Time values are
 * formatted with SecondsToSelectedTimeUnitString. Building the jam-path table also removes from
 * scenario.DoorDistances any entry whose doors cannot be resolved in the model.
 */
using Nevron.Chart;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Nevron.Presentation;

using telrara.Executors;
using telrara.Report;
using telrara.Buses;
using telrara.Objects;
using rsk.Objects;

using System.Windows.Documents;

namespace rsk.Executors
{
    public partial class rskReportCreateExecutor : CExecutor
    {
        /// <summary>
        /// Builds a table with one block per floor: a floor header row, then one row per exit on
        /// that floor with its people count, evacuation time and largest jam time. Floors with no
        /// exits are left out.
        /// </summary>
        private IReportObject createTimeMoveToExistsTable(IScenario scenario)
        {
            List<TimeMoveToExistsTable> tables = new List<TimeMoveToExistsTable>();
            CReportTable table = new CReportTable();

            List<IPFPeople> peoples = new List<IPFPeople>();
            List<IPFFloor> floors = new List<IPFFloor>();

            List<IPFDoor> exits = new List<IPFDoor>();

            scenario.getAllChildsCast<IPFPeople>(peoples);
            scenario.getAllChildsCast<IPFFloor>(floors);

            {
                // Only doors whose PFName matches some person's ExitName are gathered, so a door
                // that no one leaves through never shows up in the table.
                HashSet<string> exitNames = new HashSet<string>();
                for (int i = 0; i < peoples.Count; i++)
                    exitNames.Add(peoples[i].ExitName);
                scenario.getAllChildsCast<IPFDoor>(exits, 
                    (x) => exitNames.Contains(x.PFName));
            }

            // Keys join floor name and exit name, such as "F1" and "Exit2" giving "F1->Exit2". The
            // same exit name on different floors therefore gives different keys.
            Dictionary<string, TimeMoveToExistTableData> namesTimeTableData = new Dictionary<string, TimeMoveToExistTableData>();
            // One table is made per floor, in the order the scenario returns floors. Sorting the
            // floors later does not change this order.
            foreach (IPFFloor floor in floors)
            {
                TimeMoveToExistsTable tab = new TimeMoveToExistsTable()
                {
                    FloorName = floor.FloorName
                };
                tables.Add(tab);
            }

            foreach (IPFDoor exit in exits)
            {
                // Exits are attached by floor name to the first matching table. An exit whose
                // FloorName matches no floor is dropped and is not counted in the uniqueness check
                // below.
                TimeMoveToExistsTable ftable = tables.Find((x) => x.FloorName == exit.FloorName);

                if (ftable != null)
                {
                    TimeMoveToExistTableData data = new TimeMoveToExistTableData()
                    {
                        ExitName = exit.getName(),
                        EvacuationTime = exit.EvacuationTime,
                        StartEvacuationTime = exit.StartEvacuationTime
                    };
                    ftable.Exits.Add(data);

                    string name = exit.FloorName + "->" + exit.getName();
                    // Two exits with the same name on the same floor would share a key, so
                    // building the report stops with a model validation exception.
                    if (namesTimeTableData.ContainsKey(name))
                    {
                        throw new rsk.Exceptions.rskModelValidationException("Имя выхода " + name + " не уникальное! Имена выходов не должны повторяться");
                    }
                    namesTimeTableData.Add(name, data);
                }
            }

            // Sorting by FloorIndex in ascending order makes the counting loop below credit each
            // person to the lowest-index floor that has an exit with that person's ExitName.
            floors.Sort((a, b) => a.FloorIndex == b.FloorIndex ? 0 : (a.FloorIndex > b.FloorIndex ? 1 : -1));
            foreach (IPFPeople man in peoples)
            {
                foreach (IPFFloor floor in floors)
                {
                    string name = floor.FloorName + "->" + man.ExitName;
                    if (namesTimeTableData.ContainsKey(name))
                    {
                        // The break makes each person count once. A person whose ExitName matches
                        // no key on any floor is not counted anywhere.
                        namesTimeTableData[name].PeopleCount++;
                        break;
                    }
                }
            }


            string[] tableHeaders;
            // Only the time-column labels differ between the two header sets; the cell values are
            // converted by SecondsToSelectedTimeUnitString.
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                tableHeaders = new string[] { LocalizerBus.getL("Floor"), LocalizerBus.getL("ReportTableExitName"),
                                                LocalizerBus.getL("PeopleCountDoors"), LocalizerBus.getL("ReportTableTeMinutes"),
                                                LocalizerBus.getL("ReportTableJamTimeExitMinutes")};
            }
            else
            {
                tableHeaders = new string[] { LocalizerBus.getL("Floor"), LocalizerBus.getL("ReportTableExitName"),
                                                LocalizerBus.getL("PeopleCountDoors"), LocalizerBus.getL("ReportTableTe"),
                                                LocalizerBus.getL("ReportTableJamTimeExit")};
            }
            List<IReportObject> tableRow = createTableRow(tableHeaders.ToArray());
            table.addRow(tableRow);
            foreach (TimeMoveToExistsTable timeMoveToExistsTable in tables)
            {
                if (timeMoveToExistsTable.Exits.Count == 0) continue;
                // Floor header row: the floor name followed by four blank cells, so it fills all
                // five columns.
                List<string> rowData = new List<string>() { timeMoveToExistsTable.FloorName, " ", " ", " ", " "};
                tableRow = createTableRow(rowData.ToArray());
                table.addRow(tableRow);

                foreach (TimeMoveToExistTableData exit in timeMoveToExistsTable.Exits)
                {
                    rowData = new List<string>() { " ", exit.ExitName, exit.PeopleCount.ToString() };
                    rowData.Add(SecondsToSelectedTimeUnitString(exit.EvacuationTime));

                    // People are matched by exit name only, without checking their floor.
                    var exitpeople = peoples.Where((x) => x.ExitName == exit.ExitName);

                    // If no person matches this exit name, the row for this exit is not added at
                    // all, including its count and evacuation time.
                    if (exitpeople.Count() > 0)
                    {
                        // The jam column shows the largest JamTimeMobilityGroup among the matched
                        // people, not a sum or an average.
                        double jamtime = (from x in exitpeople select x.JamTimeMobilityGroup).Max();
                        rowData.Add(SecondsToSelectedTimeUnitString(jamtime));
                        tableRow = createTableRow(rowData.ToArray());
                        table.addRow(tableRow);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// Lists people ordered from the longest continuous jam time down, with their room,
        /// profile, total jam time and exit.
        /// </summary>
        private IReportObject createPeopleJamTimeTable(IScenario scenario)
        {
            CReportTable reportTable = new CReportTable();

            string[] tableHeaders;
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                tableHeaders = new string[] { LocalizerBus.getL("ReportTablePeopleID"),
                                                LocalizerBus.getL("Room"),
                                                LocalizerBus.getL("ReportTableProfile"),
                                                LocalizerBus.getL("ReportTableJamTimeMaxContinuousMinutes"),
                                                LocalizerBus.getL("ReportTableJamTimeTotalMinutes"),
                                                LocalizerBus.getL("Exit")};
            }
            else
            {
                tableHeaders = new string[] { LocalizerBus.getL("ReportTablePeopleID"),
                                                LocalizerBus.getL("Room"),
                                                LocalizerBus.getL("ReportTableProfile"),
                                                LocalizerBus.getL("ReportTableJamTimeMaxContinuous"),
                                                LocalizerBus.getL("ReportTableJamTimeTotal"),
                                                LocalizerBus.getL("Exit")};
            }

            List<IReportObject> tableRow = createTableRow(tableHeaders);
            reportTable.addRow(tableRow);

            List<IPFPeople> peoples = new List<IPFPeople>();
            scenario.getAllChildsCast<IPFPeople>(peoples);

            // Both queries are deferred, so Count() and the later foreach each sort the people
            // again from the list.
            IOrderedEnumerable<IPFPeople> sortedPeoples = (from x in peoples orderby x.JamTimeMobilityGroup descending select x);
            // Selection rule: show every person whose JamTimeMobilityGroup is above 360. If fewer
            // than 10 qualify, show the top 10 instead. For example, 3 qualifying people gives the
            // top 10 (those 3 come first), 25 give all 25, and a scenario with only 6 people shows
            // all 6.
            IEnumerable<IPFPeople> selectedPeoples = from x in sortedPeoples where (x.JamTimeMobilityGroup > 360) select x;
            if (selectedPeoples.Count() < 10)
                selectedPeoples = sortedPeoples.Take(10);

            foreach (IPFPeople man in selectedPeoples)
            {
                // The variable totlaljamtime holds JamTimeTotalMobilityGroup, the total jam time,
                // while jamtime holds the longest continuous jam time.
                string jamtime = SecondsToSelectedTimeUnitString(man.JamTimeMobilityGroup);
                string totlaljamtime = SecondsToSelectedTimeUnitString(man.JamTimeTotalMobilityGroup);
                string[] rowData = new string[] { man.getName(), man.RoomName, man.ProfileName, jamtime, totlaljamtime, man.ExitName };

                tableRow = createTableRow(rowData);
                reportTable.addRow(tableRow);
            }



            return reportTable;
        }
        /// <summary>
        /// Lists up to 10 distinct door pairs with the highest jam times, each with the floor and
        /// the person behind that time. Before doing so, it drops door distances that refer to
        /// objects the model no longer resolves.
        /// </summary>
        private IReportObject createMaxJamTimePathsTableTable(IScenario scenario)
        {
            CReportTable reportTable = new CReportTable();

            List<string> rowtitle = new List<string>();

            // Floors here are the direct children of the scenario's floor manager, while the other
            // tables use getAllChildsCast over the whole scenario.
            List<IPFFloor> floors = scenario.getChildCast<IPFFloorManager>().getChildsCast<IPFFloor>();

            string JamTime = LocalizerBus.getL("ReportTableJamTimeExit");
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
                JamTime = LocalizerBus.getL("ReportTableJamTimeExitMinutes");

            rowtitle.AddRange(new string[] { LocalizerBus.getL("ReportTableDoor1"), LocalizerBus.getL("ReportTableDoor2"), JamTime, LocalizerBus.getL("Floor"), LocalizerBus.getL("ReportTablePeopleID") });

            reportTable.addRow(createTableRow(rowtitle.ToArray()));

            List<TDoorDistance> errorDD = new List<TDoorDistance>();
            List<Tuple<IPFObject, IPFDoor, double, double, int>> dds = new List<Tuple<IPFObject, IPFDoor, double, double, int>>();
            foreach (TDoorDistance d in scenario.DoorDistances)
            {
                // Each lookup tries the cached path first and falls back to getObjectById only
                // when it returns null. The explicit cast to IPFDoor throws if Door2ID resolves to
                // an object that is not a door.
                IPFObject ext = (IPFObject)_model.getObjectByIdCached(d.Door1ID);
                if (ext == null)
                    ext = (IPFObject)_model.getObjectById(d.Door1ID);

                IPFDoor dst = (IPFDoor)_model.getObjectByIdCached(d.Door2ID);
                if (dst == null)
                    dst = (IPFDoor)_model.getObjectById(d.Door2ID);

                if ((ext != null) && (dst != null))
                    dds.Add(new Tuple<IPFObject, IPFDoor, double, double, int>(ext, dst, d.Distance, d.Sigma, d.Count));
                else
                {
                    // Unresolved entries are gathered first and removed after the loop, so
                    // DoorDistances is not changed while it is being enumerated.
                    errorDD.Add(d);
                }
            };
            foreach (TDoorDistance d in errorDD)
            {
                scenario.DoorDistances.Remove(d);
            }

            // Each door path gives pairs of a jam time and a person, plus an object whose
            // FloorIndex locates the floor. Paths whose object is not an IPFObject, or whose index
            // matches no floor, add nothing.
            List<DoorPath> doorPathes = GetDoorPaths(scenario);
            List<Tuple<double, IPFFloor, DoorPath, IPFPeople>> paths = new List<Tuple<double, IPFFloor, DoorPath, IPFPeople>>();
            foreach (DoorPath _dp in doorPathes)
            {
                IObject io;
                List<KeyValuePair<double, IPFPeople>> mtp = _dp.GetPeopleMaxJamTime2(out io);
                IPFObject o = io as IPFObject;

                if (o != null)
                {
                    IPFFloor floor = floors.Find((x) => x.FloorIndex == o.FloorIndex);
                    if (floor != null)
                    {
                        foreach (KeyValuePair<double, IPFPeople> _p in mtp)
                        {
                            paths.Add(new Tuple<double, IPFFloor, DoorPath, IPFPeople>(_p.Key, floor, _dp, _p.Value));
                        }
                    }
                }

            }

            // Sorting in descending order puts the highest jam time first, so the first row kept
            // for each door pair carries that pair's maximum.
            paths.Sort((a, b) => b.Item1.CompareTo(a.Item1));
            // pathCounts limits the number of distinct door pairs. It is checked only when a new
            // pair appears, so the loop ends when an 11th distinct pair is reached.
            int pathCounts = 10;
            bool personInfo = false;

            List<string> Rows = new List<string>();
            foreach (Tuple<double, IPFFloor, DoorPath, IPFPeople> _p in paths)
            {
                // Door pairs are deduplicated by the key "door1name_door2name". For example, if
                // the sorted entries are A_B at 90, A_B at 70 and C_D at 60, the rows are A_B with
                // 90 and C_D with 60.
                string row = _p.Item3.GetDoor1Name() + "_" + _p.Item3.GetDoor2Name();
                if (!Rows.Contains(row))
                {
                    if (pathCounts == 0)
                        break;
                    pathCounts--;
                    Rows.Add(row);
                    List<string> rowdata = new List<string>();
                    if (personInfo)
                    {
                        rowdata.AddRange(new string[] { _p.Item3.GetDoor1NameAdditionalInfo(_p.Item4),
                                                    _p.Item3.GetDoor2NameAdditionalInfo(_p.Item4),
                                                    _p.Item3.GetPeopleNameAdditionalInfo( _p.Item4, _p.Item1),
                                                    _p.Item2.getName(),
                                                    _p.Item4.getName()});
                    }
                    else
                    {
                        rowdata.AddRange(new string[] { _p.Item3.GetDoor1Name(),
                                                        _p.Item3.GetDoor2Name(),
                                                        SecondsToSelectedTimeUnitString(_p.Item1),
                                                        _p.Item2.getName(),
                                                        _p.Item4.getName()});
                    }

                    reportTable.addRow( createTableRow(rowdata.ToArray()) );
                }

            }

            return reportTable;
        }

        /// <summary>
        /// Builds one row per profile with its people count, time range and distance range,
        /// followed by a total row over all profiles.
        /// </summary>
        private IReportObject createProfileResultsTable(IScenario scenario)
        {
            CReportTable reportTable = new CReportTable();

            string[] tableHeaders;
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                tableHeaders = new string[] { LocalizerBus.getL("ReportTableProfile"),
                                                LocalizerBus.getL("ReportTablePeopleCount"),
                                                LocalizerBus.getL("ReportTableMinTimeMinutes"),
                                                LocalizerBus.getL("ReportTableMaxTimeMinutes"),
                                                LocalizerBus.getL("ReportTableMinDistance"),
                                                LocalizerBus.getL("ReportTableMaxDistance")};
            }
            else
            {
                tableHeaders = new string[] { LocalizerBus.getL("ReportTableProfile"),
                                                LocalizerBus.getL("ReportTablePeopleCount"),
                                                LocalizerBus.getL("ReportTableMinTime"),
                                                LocalizerBus.getL("ReportTableMaxTime"),
                                                LocalizerBus.getL("ReportTableMinDistance"),
                                                LocalizerBus.getL("ReportTableMaxDistance")};
            }

            List<IReportObject> tableRow = createTableRow(tableHeaders);
            reportTable.addRow(tableRow);

            List<IPFProfile> profiles = new List<IPFProfile>();
            scenario.getAllChildsCast<IPFProfile>(profiles);

            int p_count = 0;
            // Minimums start as NaN so the first profile always sets them. Maximums start at 0, so
            // a negative maximum is shown as 0. For example, MinTime values of 12 and 8 with
            // MaxTime values of 40 and 55 give a total row with 8 and 55.
            double min_t = double.NaN, max_t = 0;
            double min_d = double.NaN, max_d = 0;
            foreach (IPFProfile _profile in profiles)
            {
                // Distances are written with plain ToString and are not converted by
                // SecondsToSelectedTimeUnitString.
                string[] rowData = new string[] { _profile.getName(),
                                                _profile.PeopleCount.ToString(),
                                                SecondsToSelectedTimeUnitString(_profile.MinTime),
                                                SecondsToSelectedTimeUnitString(_profile.MaxTime),
                                                _profile.MinDistance.ToString(),
                                                _profile.MaxDistance.ToString()};

                tableRow = createTableRow(rowData);
                reportTable.addRow(tableRow);
                // The total people count is the sum over profiles, so a person who belongs to more
                // than one profile would be counted more than once.
                p_count += _profile.PeopleCount;

                if ((double.IsNaN(min_t) || (min_t > _profile.MinTime)))
                    min_t = _profile.MinTime;
                if (max_t < _profile.MaxTime)
                    max_t = _profile.MaxTime;

                if ((double.IsNaN(min_d) || (min_d > _profile.MinDistance)))
                    min_d = _profile.MinDistance;
                if (max_d < _profile.MaxDistance)
                    max_d = _profile.MaxDistance;

            }
            // With no profiles the minimums stay NaN, so they are set to 0 and the total row reads
            // all zeros instead of "NaN".
            if (double.IsNaN(min_t))
                min_t = 0;
            if (double.IsNaN(min_d))
                min_d = 0;

            string[] lowherRow = new string[] { LocalizerBus.getL("AllProfiles"),
                                                p_count.ToString(),
                                                SecondsToSelectedTimeUnitString(min_t),
                                                SecondsToSelectedTimeUnitString(max_t),
                                                min_d.ToString(),
                                                max_d.ToString()};
            tableRow = createTableRow(lowherRow);
            reportTable.addRow(tableRow);

            return reportTable;
        }
        /// <summary>
        /// Follows the same steps as the profile table, grouped by behavior instead: one row per
        /// behavior, then an "AllBehaviors" total row.
        /// </summary>
        private IReportObject createBehaviorResultsTable(IScenario scenario)
        {
            CReportTable reportTable = new CReportTable();

            string[] tableHeaders;
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                tableHeaders = new string[] { LocalizerBus.getL("ReportTableBehavior"),
                                                LocalizerBus.getL("ReportTablePeopleCount"),
                                                LocalizerBus.getL("ReportTableMinTimeMinutes"),
                                                LocalizerBus.getL("ReportTableMaxTimeMinutes"),
                                                LocalizerBus.getL("ReportTableMinDistance"),
                                                LocalizerBus.getL("ReportTableMaxDistance")};
            }
            else
            {
                tableHeaders = new string[] { LocalizerBus.getL("ReportTableBehavior"),
                                                LocalizerBus.getL("ReportTablePeopleCount"),
                                                LocalizerBus.getL("ReportTableMinTime"),
                                                LocalizerBus.getL("ReportTableMaxTime"),
                                                LocalizerBus.getL("ReportTableMinDistance"),
                                                LocalizerBus.getL("ReportTableMaxDistance")};
            }

            List<IReportObject> tableRow = createTableRow(tableHeaders);
            reportTable.addRow(tableRow);

            List<IPFBehavior> behaviors = new List<IPFBehavior>();
            scenario.getAllChildsCast<IPFBehavior>(behaviors);

            int p_count = 0;
            // These follow the same sentinel rules as the profile table: NaN minimums are replaced
            // by the first behavior, and maximums start at 0.
            double min_t = double.NaN, max_t = 0;
            double min_d = double.NaN, max_d = 0;
            foreach (IPFBehavior _behavior in behaviors)
            {
                string[] rowData = new string[] { _behavior.getName(),
                                                _behavior.PeopleCount.ToString(),
                                                SecondsToSelectedTimeUnitString(_behavior.MinTime),
                                                SecondsToSelectedTimeUnitString(_behavior.MaxTime),
                                                _behavior.MinDistance.ToString(),
                                                _behavior.MaxDistance.ToString()};

                tableRow = createTableRow(rowData);
                reportTable.addRow(tableRow);
                // People counts are summed across behaviors for the total row.
                p_count += _behavior.PeopleCount;

                if ((double.IsNaN(min_t) || (min_t > _behavior.MinTime)))
                    min_t = _behavior.MinTime;
                if (max_t < _behavior.MaxTime)
                    max_t = _behavior.MaxTime;

                if ((double.IsNaN(min_d) || (min_d > _behavior.MinDistance)))
                    min_d = _behavior.MinDistance;
                if (max_d < _behavior.MaxDistance)
                    max_d = _behavior.MaxDistance;

            }
            // When there are no behaviors, the NaN minimums are reported as 0.
            if (double.IsNaN(min_t))
                min_t = 0;
            if (double.IsNaN(min_d))
                min_d = 0;

            string[] lowherRow = new string[] { LocalizerBus.getL("AllBehaviors"),
                                                p_count.ToString(),
                                                SecondsToSelectedTimeUnitString(min_t),
                                                SecondsToSelectedTimeUnitString(max_t),
                                                min_d.ToString(),
                                                max_d.ToString()};
            tableRow = createTableRow(lowherRow);
            reportTable.addRow(tableRow);

            return reportTable;
        }

        /// <summary>
        /// Builds a table of rooms grouped by floor name, with the time of the first and last
        /// person and the total people count for each room.
        /// </summary>
        private IReportObject createRoomsTimeTable(IScenario scenario)
        {
            FloorNameResolver floorResolver = new FloorNameResolver();

            CReportTable reportTable = new CReportTable();

            string[] tableHeaders;
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                tableHeaders = new string[] {   LocalizerBus.getL("Floor"),
                                                LocalizerBus.getL("Room"),
                                                LocalizerBus.getL("ReportTableFirstPeopleTimeMinutes"),
                                                LocalizerBus.getL("ReportTableLastPeopleTimeMinutes"),
                                                LocalizerBus.getL("ReportTableDoorTotalPeopleCount")};
            }
            else
            {
                tableHeaders = new string[] {   LocalizerBus.getL("Floor"),
                                                LocalizerBus.getL("Room"),
                                                LocalizerBus.getL("ReportTableFirstPeopleTime"),
                                                LocalizerBus.getL("ReportTableLastPeopleTime"),
                                                LocalizerBus.getL("ReportTableDoorTotalPeopleCount")};
            }

            List<IReportObject> tableRow = createTableRow(tableHeaders);
            reportTable.addRow(tableRow);

            List<IPFRoom> rooms = new List<IPFRoom>();
            scenario.getAllChildsCast<IPFRoom>(rooms);

            List<IPFFloor> floors = new List<IPFFloor>();
            scenario.getAllChildsCast<IPFFloor>(floors);

            // Floors are grouped by FloorIndex into lists, so duplicate indexes do not make
            // ToDictionary throw. FloorNameResolver then maps each room to a floor name through
            // this dictionary.
            floorResolver.floors_by_index = floors.GroupBy(x => x.FloorIndex).ToDictionary(x => x.Key, x => x.ToList());

            // When this flag is true, rooms with TotalPeopleCount of 0 or less are skipped. The
            // floor header row is still written even if every room on that floor is skipped.
            bool isSkipZeroPeopeleCount = ConfigBus.getParameter<bool>("IsSkipZeroPeopeleCount", false);

            // Floor groups are ordered by name with the default string comparison, not by
            // FloorIndex, so "10" comes before "2".
            foreach (IGrouping<string, IPFRoom> floor in rooms.GroupBy(x => floorResolver.GetFloorName(x)).OrderBy(x => x.Key))
            {
                string[] rowData = new string[] { floor.Key, "", "", "", "" };
                tableRow = createTableRow(rowData);
                reportTable.addRow(tableRow);

                // The rooms list is reused as a buffer for the current group. OrderBy has already
                // read all the groups before the first iteration, so clearing the list does not
                // change them.
                rooms.Clear();
                foreach (IPFRoom _room in floor)
                    rooms.Add(_room);

                for (int i = 0; i < rooms.Count; i++)
                {
                    IPFRoom room = rooms[i];

                    // A room appears when it had people or when the skip flag is off.
                    if ((room.TotalPeopleCount > 0) || (isSkipZeroPeopeleCount == false))
                    {
                        // The count is formatted with "0.#", so 12 becomes "12" and 12.46 becomes
                        // "12.5".
                        string[] rowData2 = new string[] { "",
                                                            room.getName(),
                                                            SecondsToSelectedTimeUnitString(room.FirstPeopleTime),
                                                            SecondsToSelectedTimeUnitString(room.LastPeopleTime),
                                                            room.TotalPeopleCount.ToString("0.#")};

                        tableRow = createTableRow(rowData2);
                        reportTable.addRow(tableRow);
                    }
                }
            }
            return reportTable;
        }


    }
}
