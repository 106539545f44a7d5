/*
 * Builds string grids for evacuation report tables from a scenario's object tree.
 * MakeTableHeaderPoints is the base builder. It collects people, points, behaviors and devices
 * under the scenario and writes one row per behavior, with per-point evacuation times and either
 * evacuation possibilities or non-evacuated counts depending on the calculation method. Header,
 * people-total and footer rows wrap those behavior rows. Most other Make* methods reshape that
 * grid: they relabel its corner, transpose it through TranspanentTable, insert a room row, or
 * regroup point columns under their rooms. Times are shown in seconds or minutes depending on the
 * IsTimeInMinutes configuration flag.
 */
using telrara.Info;
namespace rsk.Helpers {
    using telrara.Buses;
    using telrara.Executors;
    using telrara.Objects;
    using Info;
    using Objects;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The only state kept between calls is _fake_room; every Make* call re-collects the scenario's
    /// children, so results follow the current tree.
    /// </summary>
    public static class TableHelpers {
        /// <summary>
        /// Placeholder room for MakeTableHeaderBehaviorsGroupByRoom, created on first use and named
        /// "---" so that points without a linked room group under one key and one header label.
        /// </summary>
        private static IRoom _fake_room;

        /// <summary>
        /// Groups people by BehaviorIndex and keeps input order inside each group. An empty list
        /// gives an empty dictionary, and indexes with no people get no key, which callers check
        /// with ContainsKey before indexing.
        /// </summary>
        public static Dictionary<int, List<IPFPeople>> GetPeoplesSortedByBehavior(List<IPFPeople> peoples) {
            Dictionary<int, List<IPFPeople>> result = new Dictionary<int, List<IPFPeople>>();
            foreach (IPFPeople p in peoples) {
                if (!result.ContainsKey(p.BehaviorIndex)) {
                    result.Add(p.BehaviorIndex, new List<IPFPeople>());
                }
                result[p.BehaviorIndex].Add(p);
            }
            return result;
        }

        /// <summary>
        /// Returns the latest travel Time among the given people for the object a point is linked
        /// to. It returns NaN when the link doesn't resolve to a named region or door, or when no
        /// travel entry refers to that object.
        /// </summary>
        public static double GetEvacuationTime(List<IPFPeople> peoples, ICalculationPoint point, List<IPFDoor> doors = null, List<IPFRegion> regions = null) {
            double evacuation_time = double.NaN;
            IObject linked_door = point.LinkedDoor as IPFDoor;
            string linked_door_name = point.LinkedDoorName;
            string region_name = null;
            // A point not linked to a door takes its linked object as is; only an IPFRegion yields
            // a name, so other object kinds leave region_name null and the result NaN.
            if (!point.IsDoorLinked) {
                linked_door = point.LinkedDoor;
                IPFRegion r = linked_door as IPFRegion;
                if (r != null) {
                    region_name = r.PFName;
                }
            }
            else {
                if (linked_door != null) {
                    // Climbs to the outermost door in a chain of nested doors, so travel data is
                    // matched against that door; e.g. door D1 under door D2 under a region
                    // resolves to D2.
                    while (linked_door.getParent() is IPFDoor) {
                        linked_door = linked_door.getParent() as IPFDoor;
                    }
                    if (linked_door != null) {
                        IPFDoor d = linked_door as IPFDoor;
                        if (d != null) {
                            region_name = d.PFName;
                        }
                    }
                }
            }
            // region_name only acts as a gate here; matching is by object identity through the
            // static Object.Equals, which also accepts a null linked object.
            if (region_name != null) {
                foreach (IPFPeople p in peoples) {
                    foreach (CPeopleTravelData pt in p.PeopleTravel.PeopleTravelDatas) {
                        if (Object.Equals(pt.Object, linked_door)) {
                            // Keeps the maximum, so the result is when the last person of this
                            // group passed the object; e.g. entry times 40, 95 and 70 give 95.
                            if (double.IsNaN(evacuation_time) || evacuation_time < pt.Time) {
                                evacuation_time = pt.Time;
                            }
                        }
                    }
                }
            }
            return evacuation_time;
        }

        /// <summary>
        /// Returns rows of cells: a header row, a row of per-point people totals, one row per
        /// behavior sorted by name, and a footer row. A null object, a missing scenario or a
        /// missing calculation gives an empty list, which callers check through Count. Cell 0 of
        /// the header row holds the behavior caption that other methods overwrite.
        /// </summary>
        public static List<List<string>> MakeTableHeaderPoints(IObject currentObject) {
            List<List<string>> source_result = new List<List<string>>();
            // Per-point footer values gathered across behavior rows: a sum of non-evacuated counts
            // for BUILDINGS_F11, otherwise the smallest evacuation possibility seen.
            Dictionary<ICalculationPoint, double> nonevacuated_count = new Dictionary<ICalculationPoint, double>();
            if (currentObject == null) {
                return source_result;
            }
            IScenario current_scenario = currentObject.getObjectCast<IScenario>();
            if (current_scenario == null) {
                return source_result;
            }
            ICalculation current_calculation = current_scenario.getObjectCast<ICalculation>();
            if (current_calculation == null) {
                return source_result;
            }
            List<IPFPeople> peoples = new List<IPFPeople>();
            current_scenario.getAllChildsCast(peoples);
            List<IPFDoor> doors = new List<IPFDoor>();
            current_scenario.getAllChildsCast(doors);
            List<IPFRegion> regions = new List<IPFRegion>();
            current_scenario.getAllChildsCast(regions);
            List<ICalculationPoint> points = new List<ICalculationPoint>();
            current_scenario.getAllChildsCast(points);
            // Point order fixes the column order of every row, and behavior name order fixes the
            // row order; the regrouping methods rely on header cells staying aligned with data
            // cells.
            points.Sort((x, y) => x.Order.CompareTo(y.Order));
            List<IPFBehavior> behaviors = new List<IPFBehavior>();
            current_scenario.getAllChildsCast(behaviors);
            behaviors.Sort((x, y) => string.Compare(x.getName(), y.getName()));
            CalculationMethodic calc_type = current_calculation.getCalculationMethodic();
            Dictionary<int, List<IPFPeople>> behavior_peoples = GetPeoplesSortedByBehavior(peoples);
            List<string> headers = new List<string>();
            source_result.Add(headers);
            headers.Add(LocalizerBus.getL("ReportTableBehavior"));
            headers.Add("N");
            headers.Add("Tнэ");
            List<IFDSDevice> devices = new List<IFDSDevice>();
            current_scenario.getAllChildsCast(devices);
            // A point whose linked devices include a qualifying FDS quantity gets its name plus a
            // NewLine and a parenthesized time; other points get only the name. Later methods
            // split on that NewLine, or its '\r', to recover the name and the time separately.
            foreach (ICalculationPoint point in points) {
                if (!PointContainDeviceForCalc(point, devices)) {
                    headers.Add(point.getName());
                }
                else if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false)) {
                    headers.Add(point.getName() + Environment.NewLine + "(" + point.get08TblMinutesString() + ")");
                }
                else {
                    headers.Add(point.getName() + Environment.NewLine + "(" + point.get08TblString() + ")");
                }
            }
            // The last column holds a per-behavior total for BUILDINGS_F11 and a per-behavior
            // minimum possibility otherwise, so its caption differs.
            if (calc_type == CalculationMethodic.BUILDINGS_F11) {
                headers.Add("Nнеэв");
            }
            else {
                headers.Add(current_scenario.getProperty("EvacuationPossibility").DisplayName);
            }
            int headers_count = headers.Count;
            Dictionary<IPFBehavior, Dictionary<ICalculationPoint, int>> nonevac_behavior_values = new Dictionary<IPFBehavior, Dictionary<ICalculationPoint, int>>();

            // Counts non-evacuated people per behavior and point for BUILDINGS_F11 only; a
            // behavior whose index has no people contributes nothing here.
            if (calc_type == CalculationMethodic.BUILDINGS_F11 && behavior_peoples.Count > 0) {
                List<IPFPeople> nonevacuated_peoples = new List<IPFPeople>();
                foreach (IPFBehavior behavior in behaviors) {
                    List<IPFPeople> behavior_peoples_list = new List<IPFPeople>();
                    if (behavior_peoples.ContainsKey(behavior.BehaviorIndex)) {
                        behavior_peoples_list = behavior_peoples[behavior.BehaviorIndex];
                    }
                    foreach (IPFPeople people in behavior_peoples_list) {
                        // A person counts only if JamTimeMobilityGroup is not above 360 (NaN
                        // passes this test), IsNonEvacuated is set, and the person wasn't counted
                        // before. The shared nonevacuated_peoples list stops a person from being
                        // counted twice, even under another behavior.
                        if (!(people.JamTimeMobilityGroup > 360) &&
                            people.IsNonEvacuated &&
                            !nonevacuated_peoples.Contains(people)) {
                            nonevacuated_peoples.Add(people);
                            // Sorting first makes the scan below visit entries in PeopleTravel's
                            // sort order, so the first qualifying entry in that order decides the
                            // point.
                            people.PeopleTravel.Sort();
                            foreach (CPeopleTravelData pt in people.PeopleTravel.PeopleTravelDatas) {
                                bool find_point = false;
                                string door_name = pt.Name;
                                foreach (ICalculationPoint point in points) {
                                    double time = pt.Time;
                                    // The threshold is 80% of the point's BlockTime, or of
                                    // CalculationTime when BlockTime is NaN. E.g. with BlockTime
                                    // NaN and CalculationTime 300 the threshold is 240, so an
                                    // entry at 250 s through the linked door counts and one at 230
                                    // s does not.
                                    double max_time = 0.8 * (double.IsNaN(point.BlockTime) ? point.CalculationTime : point.BlockTime);
                                    bool time_selector = time > max_time;
                                    if (time_selector && point.LinkedDoorName == door_name) {
                                        if (!nonevac_behavior_values.ContainsKey(behavior)) {
                                            nonevac_behavior_values.Add(behavior, new Dictionary<ICalculationPoint, int>());
                                        }
                                        if (!nonevac_behavior_values[behavior].ContainsKey(point)) {
                                            nonevac_behavior_values[behavior].Add(point, 0);
                                        }
                                        // Each person adds at most one to one point: the inner
                                        // break stops at the first matching point, and find_point
                                        // stops the scan of further travel entries.
                                        ++nonevac_behavior_values[behavior][point];

                                        find_point = true;
                                        break;
                                    }
                                }
                                if (find_point) { break; }
                            }
                        }
                    }
                }
            }
            // Second row: per-point TotalPeopleCount, with blanks under the start-time and last
            // columns so its width matches the header.
            headers = new List<string>();
            source_result.Add(headers);
            headers.Add("N");
            headers.Add(string.Empty);
            headers.Add(string.Empty);
            foreach (ICalculationPoint point in points) {
                headers.Add(point.TotalPeopleCount.ToString());
            }
            headers.Add(string.Empty);

            foreach (IPFBehavior behavior in behaviors) {
                List<string> sr = new List<string>();
                source_result.Add(sr);
                sr.Add(behavior.getName());
                sr.Add(behavior.PeopleCount.ToString());
                // Start time is "---" when NaN, otherwise whole seconds, or minutes with up to two
                // decimals when IsTimeInMinutes is set; e.g. 150 s shows as 150 or 2.5.
                if (double.IsNaN(behavior.StartEvacuationTime)) {
                    sr.Add("---");
                }
                else if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false)) {
                    sr.Add((behavior.StartEvacuationTime / 60.0).ToString("0.##"));
                }
                else {
                    sr.Add(behavior.StartEvacuationTime.ToString("0."));
                }
                double start_time = behavior.StartEvacuationTime;
                // min_value starts as NaN so the first numeric value sets it. For BUILDINGS_F11 it
                // becomes the sum of the behavior's counts over all points; otherwise it is the
                // smallest possibility among them.
                double min_value = double.NaN;
                foreach (ICalculationPoint point in points) {
                    double evacuation_time = 0.0;
                    if (behavior_peoples.ContainsKey(behavior.BehaviorIndex)) {
                        // A behavior index without people gets a NaN time, which later prints as
                        // "---".
                        evacuation_time = GetEvacuationTime(behavior_peoples[behavior.BehaviorIndex], point, doors, regions);
                    }
                    else {
                        evacuation_time = double.NaN;
                    }
                    double value;
                    if (calc_type == CalculationMethodic.BUILDINGS_F11) {
                        // Pairs never recorded in the non-evacuated counts read as 0, so for
                        // BUILDINGS_F11 every point gets a numeric value and a footer entry even
                        // when nobody was counted.
                        if (nonevac_behavior_values.ContainsKey(behavior) && nonevac_behavior_values[behavior].ContainsKey(point)) {
                            value = nonevac_behavior_values[behavior][point];
                        }
                        else {
                            value = 0.0;
                        }
                        if (!double.IsNaN(value)) {
                            if (double.IsNaN(min_value)) {
                                min_value = value;
                            }
                            else {
                                min_value += value;
                            }
                            if (!nonevacuated_count.ContainsKey(point)) {
                                nonevacuated_count.Add(point, value);
                            }
                            else {
                                nonevacuated_count[point] = nonevacuated_count[point] + value;
                            }
                        }
                    }
                    else {
                        // CalculateEvacuationPossibility receives the behavior's start time and
                        // this group's latest time at the point; a NaN result is left out of both
                        // the row minimum and the footer minimum.
                        value = point.CalculateEvacuationPossibility(start_time, evacuation_time);
                        if (!double.IsNaN(value)) {
                            if (double.IsNaN(min_value)) {
                                min_value = value;
                            }
                            else if (min_value > value) {
                                min_value = value;
                            }
                            if (!nonevacuated_count.ContainsKey(point)) {
                                nonevacuated_count.Add(point, value);
                            }
                            else if (nonevacuated_count[point] > value) {
                                nonevacuated_count[point] = value;
                            }
                        }
                    }
                    string value_string = string.Empty;
                    // Only when both the value and the time are missing does the cell collapse to
                    // a single "---"; otherwise it reads "time (value)", with "---" in place of
                    // whichever part is NaN.
                    if (double.IsNaN(value) && double.IsNaN(evacuation_time)) {
                        sr.Add("---");
                        continue;
                    }

                    if (double.IsNaN(value)) {
                        value_string = "---";
                    }
                    else if (value > 0.999 && current_calculation.getCalculationMethodic() == CalculationMethodic.INDUSTRIAL_BUILDINGS && !current_scenario.IsFormula_6()) {
                        value_string = value.ToString("F99").Substring(0, 12);
                    }
                    else {
                        value_string = value.ToString("0.###");
                    }
                    string evac_time_string = string.Empty;
                    if (double.IsNaN(evacuation_time)) {
                        evac_time_string = "---";
                    }
                    else if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false)) {
                        evac_time_string = (evacuation_time / 60.0).ToString("0.##");
                    }
                    else {
                        evac_time_string = evacuation_time.ToString("0.");
                    }
                    sr.Add(evac_time_string + " (" + value_string + ")");
                }
                string min_string = string.Empty;
                // The last cell uses the same formatting rule as the point cells; for
                // BUILDINGS_F11 the sum of counts is whole, so "0.###" prints it without decimals.
                if (double.IsNaN(min_value)) {
                    min_string = "---";
                }
                else if (min_value > 0.999 && current_calculation.getCalculationMethodic() == CalculationMethodic.INDUSTRIAL_BUILDINGS && !current_scenario.IsFormula_6()) {
                    min_string = min_value.ToString("F99").Substring(0, 12);
                }
                else {
                    min_string = min_value.ToString("0.###");
                }
                sr.Add(min_string);
            }
            // Footer for BUILDINGS_F11: the summed counts per point, truncated to int, with "---"
            // only where no behavior row produced a value.
            if (calc_type == CalculationMethodic.BUILDINGS_F11) {
                List<string> evac_possibility = new List<string>();
                source_result.Add(evac_possibility);
                evac_possibility.Add(LocalizerBus.getL("NonEvacuatedPeopleCount"));
                evac_possibility.Add(string.Empty);
                evac_possibility.Add(string.Empty);
                foreach (ICalculationPoint point in points) {
                    if (nonevacuated_count.ContainsKey(point)) {
                        evac_possibility.Add(((int)nonevacuated_count[point]).ToString()); ;
                    }
                    else {
                        evac_possibility.Add("---");
                    }
                }
                evac_possibility.Add(string.Empty);
            }
            else {
                List<string> evac_possibility = new List<string>();
                source_result.Add(evac_possibility);
                evac_possibility.Add(current_scenario.getProperty("EvacuationPossibility").DisplayName);
                evac_possibility.Add(string.Empty);
                evac_possibility.Add(string.Empty);
                foreach (ICalculationPoint point in points) {
                    // The footer shows the smallest possibility per point with three decimals, or
                    // the 12-character form above 0.999. A point with no numeric value falls back
                    // to its own EvacuationPossibility unless IsGetValuesMethodCalc is set, in
                    // which case it shows "---".
                    if (nonevacuated_count.ContainsKey(point)) {
                        if (nonevacuated_count[point] > 0.999 && current_calculation.getCalculationMethodic() == CalculationMethodic.INDUSTRIAL_BUILDINGS && !current_scenario.IsFormula_6()) {
                            evac_possibility.Add(nonevacuated_count[point].ToString("F99").Substring(0, 12));
                        }
                        else {
                            evac_possibility.Add(nonevacuated_count[point].ToString("F03"));
                        }

                    }
                    else {
                        if (!point.IsGetValuesMethodCalc) {
                            evac_possibility.Add(point.EvacuationPossibility.ToString("0.###"));
                        }
                        else {
                            evac_possibility.Add("---");
                        }
                    }
                }
                evac_possibility.Add(string.Empty);
            }

            return source_result;
        }

        /// <summary>
        /// Only points with IsGetValuesMethodCalc set collect devices, matched by FDSObjectId
        /// against the point's linked device names. For any other point the list stays empty and
        /// the result is false, so its header gets no time suffix.
        /// </summary>
        private static bool PointContainDeviceForCalc(ICalculationPoint point, List<IFDSDevice> devices) {
            List<IFDSDevice> point_devices = new List<IFDSDevice>();
            string[] dev_names = point.getLinkedFDSDeviceNames();
            if (point.IsGetValuesMethodCalc) {
                for (int i = 0; i < devices.Count; ++i) {
                    if (dev_names.Contains(devices[i].FDSObjectId)) {
                        point_devices.Add(devices[i]);
                    }
                }
            }
            return DeviceForCalc(point_devices);
        }

        /// <summary>
        /// Wraps one device in a list so that a single device is judged by the same quantity rules
        /// as a point's device set.
        /// </summary>
        public static bool DeviceForCalc(IFDSDevice device) {
            List<IFDSDevice> devices = new List<IFDSDevice>() { device };
            return DeviceForCalc(devices);
        }

        /// <summary>
        /// True when any device matches one of the listed quantity and species pairs; the probe
        /// order changes only which device d holds, not the result. Quantity is compared exactly,
        /// while SpecId is upper-cased first, so "oxygen" and "Oxygen" both match. The last probe
        /// also accepts SpecId OTHER with any quantity.
        /// </summary>
        private static bool DeviceForCalc(List<IFDSDevice> devices) {
            IFDSDevice d = devices.FirstOrDefault(d0 => d0.Quantity == "TEMPERATURE");
            if (d == null) {
                d = devices.FirstOrDefault(d0 => d0.Quantity == "RADIATIVE HEAT FLUX GAS");
            }
            if (d == null) {
                d = devices.FirstOrDefault(d0 => d0.Quantity == "VISIBILITY");
            }
            if (d == null) {
                d = devices.FirstOrDefault(d0 => d0.Quantity == "DENSITY" && d0.SpecId != null && d0.SpecId.ToUpper() == "OXYGEN");
            }
            if (d == null) {
                d = devices.FirstOrDefault(d0 => d0.Quantity == "DENSITY" && d0.SpecId != null && d0.SpecId.ToUpper() == "CARBON DIOXIDE");
            }
            if (d == null) {
                d = devices.FirstOrDefault(d0 => d0.Quantity == "DENSITY" && d0.SpecId != null && d0.SpecId.ToUpper() == "CARBON MONOXIDE");
            }
            if (d == null) {
                d = devices.FirstOrDefault(d0 => (d0.Quantity == "DENSITY" && d0.SpecId != null && d0.SpecId.ToUpper() == "HYDROGEN CHLORIDE") || (d0.SpecId != null && d0.SpecId.ToUpper() == "OTHER"));
            }
            return d != null;
        }

        /// <summary>
        /// Relabels the corner cell from the behavior caption to the point caption, then
        /// transposes, so points become rows and behaviors become columns.
        /// </summary>
        public static List<List<string>> MakeTableHeaderBehaviors(IObject currentObject) {
            List<List<string>> source_result = MakeTableHeaderPoints(currentObject);
            if (source_result.Count > 0 && source_result[0].Count > 0) {
                source_result[0][0] = LocalizerBus.getL("Point");
            }
            return TranspanentTable(source_result);
        }


        /// <summary>
        /// Adds a row naming each point column's linked room and inserts it at index 1 of the
        /// points table, or appends it when the table has only a header. When the points table is
        /// empty, the result is a single empty row.
        /// </summary>
        public static List<List<string>> MakeTableHeaderPointsGroupByRoom(IObject currentObject) {
            List<List<string>> source_result = MakeTableHeaderPoints(currentObject);
            List<List<string>> result = new List<List<string>>();
            IScenario current_scenario = currentObject.getObjectCast<IScenario>();
            if (current_scenario == null) { return result; }
            List<ICalculationPoint> points = new List<ICalculationPoint>();
            current_scenario.getAllChildsCast(points);
            List<string> rooms_row = new List<string>();
            // Only the header row is scanned; the break at the end of the loop body stops after j
            // = 0.
            for (int j = 0; j < source_result.Count; ++j) {
                List<string> row = source_result[j];
                for (int i = 0; i < source_result[j].Count; ++i) {
                    ICalculationPoint p = null;
                    // With a \r\n NewLine, a header cell that carries a time suffix splits on '\r'
                    // into exactly two parts, and only those cells are looked up by name.
                    // Plain-name cells and the label columns get an empty room cell, and a point
                    // with no LinkedRoom gets "---".
                    string[] point_name = source_result[j][i].Split(new char[] { '\r' });
                    if (point_name.Length == 2) {
                        p = points.Find((x) => {
                            return point_name[0] == x.getName();
                        });
                    }
                    string rom_name = string.Empty;
                    if (p != null) {
                        if (p.LinkedRoom == null) {
                            rom_name = "---";
                        }
                        else {
                            rom_name = p.LinkedRoom.getName();
                        }
                    }
                    rooms_row.Add(rom_name);
                }
                break;
            }
            if (source_result.Count > 1) {
                source_result.Insert(1, rooms_row);
            }
            else {
                source_result.Add(rooms_row);
            }

            return source_result;
        }

        /// <summary>
        /// Builds a two-column table with each scenario room's name and its getLnjString text below
        /// a header row. Rooms sort by Order and then by name, and a room with a LinkedRoom shows
        /// that room's name. Without a scenario, only the header row is returned.
        /// </summary>
        public static List<List<string>> MakeTableNotOtherRoomPointsGroupByRoom(IObject currentObject) {
            List<List<string>> source_result = new List<List<string>>();
            List<string> lnj_result = new List<string>();
            source_result.Add(lnj_result);
            lnj_result.Add(LocalizerBus.getL("Room"));
            lnj_result.Add("Lnj");
            IScenario current_scenario = currentObject.getObjectCast<IScenario>();
            if (current_scenario == null) {
                return source_result;
            }
            List<IScenarioRoom> rooms = new List<IScenarioRoom>();
            current_scenario.getAllChildsCast(rooms);
            rooms.Sort((x, y) => {
                if (x.Order == y.Order) {
                    return x.getName().CompareTo(y.getName());
                }
                return x.Order.CompareTo(y.Order);
            });
            foreach (IScenarioRoom room in rooms) {
                lnj_result = new List<string>();
                lnj_result.Add(room.LinkedRoom == null ? room.getName() : room.LinkedRoom.getName());
                lnj_result.Add(room.getLnjString());
                source_result.Add(lnj_result);
            }
            return source_result;
        }

        /// <summary>
        /// Regroups the points table so that point columns sit under their linked rooms. It adds a
        /// row of point times, drops columns that are empty in every row, and finally swaps rows
        /// and columns. A missing scenario or calculation gives an empty list.
        /// </summary>
        public static List<List<string>> MakeTableHeaderBehaviorsGroupByRoom(IObject currentObject) {
            List<List<string>> source_result = MakeTableHeaderPoints(currentObject);
            List<List<string>> result = new List<List<string>>();
            IScenario current_scenario = currentObject.getObjectCast<IScenario>();
            if (current_scenario == null) {
                return result;
            }
            ICalculation current_calculation = current_scenario.getObjectCast<ICalculation>();
            if (current_calculation == null) {
                return result;
            }
            List<IRoom> rooms = new List<IRoom>();
            current_calculation.getAllChildsCast(rooms);
            // Rooms come from the calculation rather than the scenario; ties in Order fall back to
            // the name, so rooms with equal Order still come out in a fixed order.
            rooms.Sort((x, y) => {
                if (x.Order == y.Order) {
                    return x.getName().CompareTo(y.getName());
                }
                return x.Order.CompareTo(y.Order);
            });
            List<string> header = new List<string>();
            result.Add(header);
            header.Add(LocalizerBus.getL("Room"));
            header.Add(string.Empty);
            header.Add(string.Empty);
            if (source_result.Count > 0 && source_result[0].Count > 0) {
                source_result[0][0] = LocalizerBus.getL("Point");
            }
            // Every room gets an entry before points are assigned, so a room with no points still
            // gets a header column.
            Dictionary<IRoom, List<ICalculationPoint>> room2Points = new Dictionary<IRoom, List<ICalculationPoint>>();
            foreach (IRoom room in rooms) {
                room2Points.Add(room, new List<ICalculationPoint>());
            }
            List<ICalculationPoint> points = new List<ICalculationPoint>();
            current_scenario.getAllChildsCast(points);

            points.Sort((x, y) => x.Order.CompareTo(y.Order));

            // Built once and kept in the static field: a CREATE_OBJECT query for class rskRoom
            // returns it, it is named "---", and a DELETE_OBJECT query is sent for it at once with
            // the dialog and cursor change turned off. Reusing one instance keeps all room-less
            // points under a single dictionary key.
            if (_fake_room == null) {
                CQuery query = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskRoom");
                MessageBus.sendQuery(query);
                _fake_room = query.getParameter<IObject>("Object") as IRoom;
                _fake_room.setName("---");
                CQuery message = new CQuery((int)QueryCode.DELETE_OBJECT);
                message.setParameter("Object", _fake_room);
                message.setParameter("IsShowQueryDialog", false);
                message.setParameter("IsChangeCursorAfterDeleting", false);
                MessageBus.sendQuery(message);
            }

            // Points are added in Order sequence, so each room's list keeps point order; a
            // LinkedRoom not found among the calculation's rooms gets its own entry.
            foreach (ICalculationPoint p in points) {
                IRoom r = p.LinkedRoom;
                if (r == null) {
                    r = _fake_room;
                }
                if (!room2Points.ContainsKey(r)) {
                    room2Points.Add(r, new List<ICalculationPoint>());
                }
                room2Points[r].Add(p);
            }
            if (room2Points.Count > 0) {
                //заполняем заголовок
                int[] columns = new int[source_result[0].Count];
                for (int i = 0; i < columns.Length; ++i) { columns[i] = i; }
                // Each room takes one slot for its name, then one slot per point. E.g. room A with
                // p1 and p2 and room B with p3 give the header Room, empty, empty, A, empty,
                // empty, B, empty, plus a closing slot. That maps p1 to 4, p2 to 5 and p3 to 7,
                // while slots 3 and 6 hold only room names.
                int start = 3;
                foreach (KeyValuePair<IRoom, List<ICalculationPoint>> roomPair in room2Points) {
                    header.Add(roomPair.Key.getName());
                    start++;
                    for (int j = 0; j < roomPair.Value.Count; ++j) {
                        ICalculationPoint p = roomPair.Value[j];
                        header.Add(string.Empty);
                        for (int i = 3; i < source_result[0].Count; ++i) {
                            string[] splitted_name = source_result[0][i].Split(new char[] { '\r' });
                            // Header cells are compared by the part before '\r', so the time
                            // suffix doesn't prevent the name match.
                            if (splitted_name.Length != 0 && p.getName() == splitted_name[0]) {
                                columns[i] = start;
                                start++;
                            }
                        }
                    }
                }
                header.Add(string.Empty);

                //заполняем данные
                int count = header.Count;
                // The last source column, holding the behavior total or minimum, maps to the
                // closing slot.
                columns[columns.Length - 1] = count - 1;
                List<string> nums_row = null;
                // Only the first source row is read: nums_row gets the parenthesized times split
                // off the point headers, placed in their mapped slots. Unset slots stay null,
                // which the empty-column check treats as empty.
                for (int j = 0; j < source_result.Count; ++j) {
                    List<string> row = source_result[j];
                    nums_row = new List<string>(new string[count]);
                    if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false)) {
                        nums_row[0] = LocalizerBus.getL("ReportTable08TblShortMinutes");
                    }
                    else {
                        nums_row[0] = LocalizerBus.getL("ReportTable08TblShort");
                    }
                    for (int i = 1; i < row.Count; ++i) {
                        if (nums_row.Count > columns[i]) {
                            string[] pr = row[i].Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                            if (pr.Length > 1) {
                                nums_row[columns[i]] = pr[1].Trim(new char[] { '(', ')' });
                            }
                            else {
                                nums_row[columns[i]] = string.Empty;
                            }
                        }
                    }
                    break;
                }
                if (nums_row != null) {
                    // Each source row is copied cell by cell into a row of width count through
                    // columns, keeping only the text before '\r', so point headers lose their time
                    // suffix here; cells past the mapping's length are dropped.
                    for (int j = 0; j < source_result.Count; ++j) {
                        List<string> row = source_result[j];
                        header = new List<string>(new string[count]);
                        result.Add(header);
                        for (int i = 0; i < row.Count; ++i) {
                            if (columns.Length <= i) {
                                break;
                            }
                            if (nums_row.Count > columns[i]) {
                                string[] ss = row[i].Split(new char[] { '\r' });
                                if (ss.Length != 0) {
                                    header[columns[i]] = ss[0];
                                }
                                else {
                                    header[columns[i]] = row[i];
                                }
                            }
                        }
                    }
                    // result holds the room header, the point names and the people totals at
                    // positions 0 to 2, so the times row lands right after the totals row, or at
                    // the end of a shorter table.
                    if (result.Count > 3) {
                        result.Insert(3, nums_row);
                    }
                    else {
                        result.Add(nums_row);
                    }
                }

                //сдвигаем на место пустые ячейки
                List<List<string>> transporent = new List<List<string>>(new List<string>[result.Count]);
                for (int j = 0; j < transporent.Count; ++j) {
                    transporent[j] = new List<string>();
                }
                // A target column is dropped only when it is null or empty in every row; the first
                // non-empty cell, or a row of another width, stops the count early and keeps the
                // column.
                for (int i = 0; i < count; ++i) {
                    int empty_count = 0;
                    foreach (List<string> row in result) {
                        if (row.Count != count) { break; }
                        if (!string.IsNullOrEmpty(row[i])) { break; }
                        ++empty_count;
                    }
                    if (empty_count == result.Count) { continue; }
                    for (int j = 0; j < result.Count; ++j) {
                        transporent[j].Add(result[j][i]);
                    }
                }

                result = transporent;
            }

            //чтобы было также, как для табл 8
            List<List<string>> new_result = new List<List<string>>(new List<string>[result[0].Count]);
            // new_result has one row per column of result[0] and one cell per row of result, so
            // result[j][i] lands at new_result[i][j].
            for (int i = 0; i < new_result.Count; ++i) {
                new_result[i] = new List<string>(new string[result.Count]);
            }
            for (int j = 0; j < result.Count; ++j) {
                for (int i = 0; i < result[j].Count; ++i) {
                    new_result[i][j] = result[j][i];
                }
            }
            return new_result;
        }

        /// <summary>
        /// Each source column becomes a row. Its first two cells come from the header cell split at
        /// NewLine (the name, then the time without parentheses), followed by that column's cell
        /// from every later row. The column count comes from the first row, so an empty input gives
        /// an empty result.
        /// </summary>
        public static List<List<string>> TranspanentTable(List<List<string>> source_result) {
            List<List<string>> result = new List<List<string>>();
            int column_count = source_result.Count == 0 ? 0 : source_result[0].Count;
            for (int i = 0; i < column_count; ++i) {
                List<string> list = new List<string>(column_count + 1);
                bool is_first = true;
                foreach (List<string> list2 in source_result) {
                    if (is_first) {
                        // For a header cell without a time part, the second cell is the localized
                        // time caption in column 0 and empty elsewhere. E.g. "P1" + NewLine +
                        // "(120)" gives P1 and 120, while the corner cell gives its own caption
                        // and the time caption.
                        string[] splitAr = list2[i].Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                        for (int j = 0; j < 2; ++j) {
                            if (splitAr.Length > j) {
                                if (j == 0) {
                                    list.Add(splitAr[0]);
                                }
                                else if (j == 1) {
                                    list.Add(splitAr[1].Trim(new char[] { '(', ')' }));
                                }
                                else {
                                    list.Add(string.Empty);
                                }
                            }
                            else if (i == 0) {
                                if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false)) {
                                    list.Add(LocalizerBus.getL("ReportTable08TblShortMinutes"));
                                }
                                else {
                                    list.Add(LocalizerBus.getL("ReportTable08TblShort"));
                                }
                            }
                            else {
                                list.Add(string.Empty);
                            }
                        }
                        is_first = false;
                    }
                    else {
                        list.Add(list2[i]);
                    }
                }
                result.Add(list);
            }
            // Swaps cells 1 and 2 so each row reads name, people total, time; e.g. P1, 120, 45
            // becomes P1, 45, 120.
            for (int i = 0; i < result.Count; ++i) {
                if (result[i].Count >= 3) {
                    string s = result[i][1];
                    result[i][1] = result[i][2];
                    result[i][2] = s;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts seconds to minutes when IsTimeInMinutes is set and otherwise returns the input;
        /// e.g. 150 gives 2.5 in minute mode.
        /// </summary>
        public static double SecondsToSelectedTimeUnit(double time) {
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false)) {
                return time / 60;
            }
            return time;
        }

        /// <summary>
        /// NaN becomes "---". Seconds print as whole numbers with "0." and minutes with up to two
        /// decimals; e.g. 100 s gives 100, or 1.67 in minute mode.
        /// </summary>
        public static string SecondsToSelectedTimeUnitString(double time) {
            if (double.IsNaN(time)) {
                return "---";
            }
            string time_string = "0.";
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false)) {
                time_string = "0.##";
            }
            return SecondsToSelectedTimeUnit(time).ToString(time_string);
        }
    }
}
