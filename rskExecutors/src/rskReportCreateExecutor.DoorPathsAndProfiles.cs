/*
 * Builds pieces of an evacuation report. It renders pie charts to temporary PNG files and groups
 * people into legs between consecutive doors, measuring the longest jam inside each leg. Two
 * tables give, per calculation point and people profile, the latest time the point's linked door
 * was passed, one of them with evacuation possibility added. It also runs the report settings
 * dialog and converts seconds to the display unit. The "IsTimeInMinutes" setting is read again on
 * every conversion and header, so units and labels always agree; the dialog writes the chosen
 * template into _reportTemplateFileName.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;

using telrara.Executors;
using telrara.Buses;
using telrara.Helpers;
using telrara.Model;
using telrara.Objects;
using telrara.Report;
using telrara.Views;

using Parser;

using Chart;

using Nevron.Chart;
using Nevron.Chart.Wpf;
using Nevron.GraphicsCore;

using rsk.Info;
using rsk.Objects;
using rsk.Controls;
using rsk.Views;
using rsk.Helpers;

namespace rsk.Executors
{
    public partial class rskReportCreateExecutor : telrara.Executors.CExecutor
    {
        #region CDataChartHelper
        /// <summary>
        /// Holds one data series and its display settings, and turns them into a report image.
        /// Callers fill Data, plus ValueTitle, ValueFormat and ReplaceKey as needed, and then call
        /// CreateChart.
        /// </summary>
        private class CDataChartHelper
        {
            public List<Chart.DataValue> Data { get; set; }

            public Nevron.Chart.SeriesType SeriesType { get; set; }

            /// <summary>
            /// Initializes the pie view and links it to the control before giving it the model and
            /// data. ValueTitle and ValueFormat are set on the CSeriesDataValue wrapper built from
            /// Data, so they have to be assigned after that wrapper is created.
            /// </summary>
            private rskReportChartPieSeriesView CreateView(Nevron.Chart.Wpf.NChartControl chartControl, telrara.Model.IModel model)
            {
                var chartView = new rskReportChartPieSeriesView();

                chartView.initialize();
                chartView.linkWithControl(chartControl);
                chartView.Model = model;
                
                chartView.Data = new Chart.CSeriesDataValue(Data);
                chartView.Data.ValueTitle = ValueTitle;
                chartView.SeriesType = SeriesType;
                chartView.Data.ValueFormat = ValueFormat;

                return chartView;
            }

            /// <summary>
            /// Returns null when Data is empty, so callers must handle a missing image. The chart
            /// is drawn at a fixed 960x720 pixels, while its printed width comes from configuration
            /// in centimetres (default 14), so the picture is scaled in the document rather than
            /// re-rendered.
            /// </summary>
            public telrara.Report.CReportImage CreateChart(telrara.Model.IModel model)
            {
                if (Data.Count == 0)
                    return null;

                var width = 960;
                var height = 720;

                // The configured width is read as a double and narrowed to float for the report
                // image.
                var reportImageWidth = (float)telrara.Buses.ConfigBus.getParameter<double>("ReportChartWidth_cm", 14.0);
                telrara.Buses.ConfigBus.getParameter<double>("ReportChartHeight_cm", 14.0);

                var reportImage = new telrara.Report.CReportImage();
                reportImage.ReportImageWidth_cm = reportImageWidth;
                reportImage.ReplaceKey = ReplaceKey;

                // GetTempPath ends with a directory separator, so the random file name can be
                // appended directly to it.
                string tempPath = System.IO.Path.GetTempPath();

                using (var graphicsChart = new NChartControl())
                {
                    graphicsChart.Width  = width;
                    graphicsChart.Height = height;

                    // Both frame borders are set to zero so the exported picture has no frame
                    // around the chart.
                    var frame = graphicsChart.BackgroundStyle.FrameStyle as Nevron.GraphicsCore.NStandardFrameStyle;
                    frame.InnerBorderWidth = new NLength(0);
                    frame.OuterBorderWidth = new NLength(0);

                    // The full update must run before export; otherwise the control holds no
                    // series and the saved image would be blank.
                    CreateView(graphicsChart, model).fullUpdateChart();

                    // A random name keeps several charts from overwriting each other. The file is
                    // left on disk, and the report reads it through ImageFilePath.
                    string tempImageFilePath = tempPath + System.IO.Path.GetRandomFileName() + ".png";
                    graphicsChart.ImageExporter.SaveToFile(tempImageFilePath, 
                        new NSize(width, height), NResolution.ScreenResolution, 
                        new NPngImageFormat());
                    reportImage.ImageFilePath = tempImageFilePath;
                }

                return reportImage;
            }

            public string ValueTitle { get; set; } = String.Empty;

            public string ReplaceKey { get; set; } = String.Empty;

            /// <summary>
            /// Default number format for the series values, two decimals.
            /// </summary>
            public string ValueFormat { get; set; } = "0.00";

        }
        #endregion // CDataChartHelper

        #region DoorPath
        /// <summary>
        /// One leg of movement between two doors, identified by the door names, together with every
        /// person recorded as walking it. MakeRegions builds these legs, and the other methods read
        /// each person's travel records for the two doors.
        /// </summary>
        private class DoorPath
        {
            public override string ToString()
            {
                // Shows both door names followed by the number of people on the leg.
                return _door1_name + "; " +_door2_name + String.Format(". {0}чел", _peoples.Count);
            }

            private string _door1_name = String.Empty;
            private string _door2_name = String.Empty;
            private List<IPFPeople> _peoples = new List<IPFPeople>();

            /// <summary>
            /// Only the names are kept. For the first leg of a route, door1 is the blank record
            /// made in MakeRegions.
            /// </summary>
            public DoorPath(CPeopleTravelData door1, CPeopleTravelData door2)
            {
                _door1_name = door1.Name;
                _door2_name = door2.Name;
            }

            public void AddPeople(IPFPeople people)
            {
                _peoples.Add(people);
            }

            /// <summary>
            /// This ID is built from travel record names, while MakeRegions builds its lookup IDs
            /// from object names. An existing leg is found again only when the two agree.
            /// </summary>
            public string GetID()
            {
                return MakeID(_door1_name, _door2_name);
            }

            /// <summary>
            /// For each person, the leg window runs from their time at door1 to their time at
            /// door2; if no door1 record is found, it starts at their start evacuation time. The
            /// longest jam lying fully inside that window counts for that person. Returns the
            /// person with the largest value and sets time to it, or returns null with time NaN
            /// when the leg has no people. Example: door1 at 10 and door2 at 50, with jams (12,20),
            /// (30,45) and (40,60). The last jam ends after 50 and is skipped, so the result is 15.
            /// Each person must have a door2 record.
            /// </summary>
            public IPFPeople GetPeopleMaxJamTime(out double time)
            {
                IPFPeople result = null;
                var times = new List<KeyValuePair<double, IPFPeople>>();
                time = Double.NaN;

                foreach (var p in _peoples)
                {
                    // Starts at 0, so a person with no jam inside the window scores 0, not NaN.
                    double time2 = 0;

                    var trav1 = p.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door1_name);
                    var trav2 = p.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door2_name);

                    double time_door1 = trav1 == null ? p.StartEvacuationTime : trav1.Time;
                    double time_door2 = trav2.Time;

                    foreach (var j in p.JamsIntervals)
                    {
                        // Only jams wholly inside the window count; a jam that only partly
                        // overlaps it is ignored.
                        if (j.Key >= time_door1 && j.Value <= time_door2)
                        {
                            time2 = Math.Max(time2, j.Value - j.Key);
                        }
                    }

                    times.Add(new KeyValuePair<double, IPFPeople>(time2, p));
                }

                // Sorts in descending order so the longest jam comes first. List.Sort is unstable,
                // so which of two equal times wins is not fixed.
                times.Sort((a, b) => {
                    return b.Key.CompareTo(a.Key);
                });

                if (times.Count > 0)
                {
                    time = times[0].Key;
                    result = times[0].Value;
                }

                return result;
            }

            /// <summary>
            /// Uses the same per-person scoring as GetPeopleMaxJamTime but returns every person,
            /// longest jam first. obj is taken from the first person's door1 record, or from their
            /// door2 record when door1 is missing, and stays null for a leg with no people.
            /// </summary>
            public List<KeyValuePair<double,IPFPeople>> GetPeopleMaxJamTime2(out IObject obj)
            {
                var result = new List<KeyValuePair<double, IPFPeople>>();
                obj = null;
                foreach (var p in _peoples)
                {
                    var trav1 = p.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door1_name);
                    var trav2 = p.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door2_name);

                    if (obj == null)
                        obj = trav1 == null ? trav2.Object : trav1.Object;

                    double time2 = 0;

                    double time_door1 = trav1 == null ? p.StartEvacuationTime : trav1.Time;
                    double time_door2 = trav2.Time;

                    foreach (var j in p.JamsIntervals)
                    {
                        if (j.Key >= time_door1 && j.Value <= time_door2)
                        {
                            time2 = Math.Max(time2, j.Value - j.Key);
                        }
                    }

                    result.Add(new KeyValuePair<double, IPFPeople>(time2, p));
                }

                result.Sort((a, b) => {
                    return b.Key.CompareTo(a.Key);
                });

                return result;
            }

            public string GetDoor1Name()
            {
                return _door1_name;
            }

            public string GetDoor2Name()
            {
                return _door2_name;
            }

            /// <summary>
            /// Gives an empty string for a null record.
            /// </summary>
            public string GetDoorName(CPeopleTravelData travelData)
            {
                if (travelData != null)
                    return travelData.Name;

                return string.Empty;
            }

            /// <summary>
            /// Label text: the door name, a line break, then the time at door1, or the start
            /// evacuation time when there is no door1 record. The time uses default number
            /// formatting, not the selected time unit.
            /// </summary>
            public string GetDoor1NameAdditionalInfo(IPFPeople people)
            {
                var trav1 = people.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door1_name);
                double time = trav1 == null ? people.StartEvacuationTime : trav1.Time;

                return string.Format("{0}\n{1}",_door1_name, time);
            }

            /// <summary>
            /// Requires a door2 record for the person; the time is printed unconverted, as above.
            /// </summary>
            public string GetDoor2NameAdditionalInfo(IPFPeople people)
            {
                var trav1 = people.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door2_name);
                double time = trav1.Time;

                return string.Format("{0}\n{1}", _door2_name, time);
            }

            /// <summary>
            /// Finds the longest jam inside the leg, as the scoring methods do, but also keeps its
            /// start and end. The strict comparison keeps the first of two equal jams and never
            /// records a zero-length one. The text shows the name, then "end-begin=" when a jam was
            /// found, then the time passed in. Example in seconds mode: jam 30 to 45 with time 15
            /// gives "name\n45-30=15".
            /// </summary>
            public string GetPeopleNameAdditionalInfo(IPFPeople people, double time)
            {
                var trav1 = people.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door1_name);
                var trav2 = people.PeopleTravel.PeopleTravelDatas.Find(x => x.Name == _door2_name);

                double time2 = 0;

                double time_door1 = trav1 == null ? people.StartEvacuationTime : trav1.Time;
                double time_door2 = trav2.Time;

                double time2_begin = Double.NaN;
                double time2_end = Double.NaN;

                foreach (var j in people.JamsIntervals)
                {
                    if (j.Key >= time_door1 && j.Value <= time_door2)
                    {
                        var temp_time = j.Value - j.Key;
                        if (time2 < temp_time)
                        {
                            time2 = temp_time;
                            time2_begin = j.Key;
                            time2_end = j.Value;
                        }
                    }
                }

                string info = people.getName() + "\n";
                // Without a jam inside the window only the passed time is shown, with no interval.
                if (!Double.IsNaN(time2_begin))
                    info += SecondsToSelectedTimeUnitString(time2_end) + "-" + SecondsToSelectedTimeUnitString(time2_begin) + "=";

                info += SecondsToSelectedTimeUnitString(time);

                return info;
            }

            /// <summary>
            /// Splits each person's route into legs and merges identical legs across people. Only
            /// travel records for IPFDoor objects are used, ordered by time. Example: doors A at 5,
            /// B at 20 and C at 40 give a leg from the start to A, then A to B, then B to C. A
            /// person with no doors adds nothing. A person who walks the same pair twice is added
            /// to that leg twice.
            /// </summary>
            public static List<DoorPath> MakeRegions(List<IPFPeople> peoples)
            {
                var result = new List<DoorPath>();

                foreach (var p in peoples)
                {
                    var doors = new List<CPeopleTravelData>();

                    foreach (var pd in p.PeopleTravel.PeopleTravelDatas)
                    {
                        if (pd.Object is IPFDoor) doors.Add(pd);
                    }

                    if (doors.Count > 1)
                    {
                        // Looks for the first pair that is out of time order; already ordered
                        // lists skip the sort and keep their order for equal times.
                        bool need_sort = false;
                        var last_door = doors[0];
                        for (int j = 1; j < doors.Count; j++)
                        {
                            var d = doors[j];
                            if (last_door.Time > d.Time)
                            {
                                need_sort = true;
                                break;
                            }
                            last_door = d;
                        }

                        if (need_sort)
                        {
                            doors.Sort((a, b) => { return a.Time.CompareTo(b.Time); });
                        }

                    }

                    for (int i = 0; i < doors.Count; i++)
                    {
                        CPeopleTravelData door1 = null;

                        var door2 = doors[i];
                        if (i > 0)
                        {
                            door1 = doors[i - 1];
                        }
                        else
                        {
                            // A blank record with only People set stands for the starting
                            // position, so the first door also gets a leg.
                            door1 = new CPeopleTravelData();
                            door1.People = p;
                        }

                        // The first leg's ID uses the blank record's Name, because that record has
                        // no object.
                        string door_id = i == 0 ? MakeID(door1.Name, door2.Object) : MakeID(door1.Object, door2.Object);

                        // Linear search per leg, so the cost grows with the number of legs times
                        // the number of route steps.
                        var door_path = result.Find(x => x.GetID() == door_id);
                        if (door_path == null)
                        {
                            door_path = new DoorPath(door1, door2);
                            result.Add(door_path);
                        }

                        door_path.AddPeople(p);

                    }

                }

                return result;
            }

            /// <summary>
            /// Joins the two object names with an underscore; a null object contributes the literal
            /// "null".
            /// </summary>
            public static string MakeID(IObject obj1, IObject obj2)
            {
                string name1 = MakeID(obj1);
                string name2 = MakeID(obj2);

                return name1 + "_" + name2;
            }

            public static string MakeID(string obj1, IObject obj2)
            {
                string name1 = obj1;
                string name2 = MakeID(obj2);

                return name1 + "_" + name2;
            }

            public static string MakeID(string obj1, string obj2)
            {
                string name1 = obj1;
                string name2 = obj2;

                return name1 + "_" + name2;
            }

            /// <summary>
            /// Gives the literal "null" for a null object, so IDs are built even for records
            /// without an object.
            /// </summary>
            public static string MakeID(IObject obj)
            {
                if (obj != null)
                    return obj.getName();

                return "null";
            }
        }
        #endregion // DoorPath

        #region TimeMoveToExistTableData

        /// <summary>
        /// Row data for one exit: name, people count, and start and evacuation times.
        /// </summary>
        private class TimeMoveToExistTableData
        {
            public string ExitName { get; set; } = String.Empty;

            public int PeopleCount { get; set; }

            public double StartEvacuationTime { get; set; }

            public double EvacuationTime { get; set; }

        }
        #endregion TimeMoveToExistTableData

        #region TimeMoveToExistsTable

        /// <summary>
        /// Groups exit rows under one floor name.
        /// </summary>
        private class TimeMoveToExistsTable
        {
            public string FloorName { get; set; } = String.Empty;

            public List<TimeMoveToExistTableData> Exits { get; set; } = new List<TimeMoveToExistTableData>();
        }

        #endregion TimeMoveToExistsTable

        /// <summary>
        /// Builds a table with one row per calculation point, ordered by Order, and one column per
        /// people profile. Each cell holds the latest time any person of that profile passed the
        /// point's linked door. Example: two people of a profile pass at 30 and 45, so the cell
        /// shows 45. Points without a linked door, and profiles that never passed the door, show
        /// "---". Profiles are collected only at points that have a door.
        /// </summary>
        private telrara.Report.IReportObject createPointsEvacuationProfileTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();

            List<Objects.ICalculationPoint> list_points = new List<Objects.ICalculationPoint>();
            scenario.getAllChildsCast<Objects.ICalculationPoint>(list_points);
            List<Objects.IPFPeople> list_people = new List<Objects.IPFPeople>();
            scenario.getAllChildsCast<Objects.IPFPeople>(list_people);

            Dictionary<Objects.ICalculationPoint, Dictionary<string, double>> data = new Dictionary<Objects.ICalculationPoint, Dictionary<string, double>>();
            HashSet<string> unique_profiles = new HashSet<string>();

            // Points are sorted before the loop, and the dictionary is filled in that order, which
            // sets the row order.
            list_points.Sort((x, y) =>
            {
                return x.Order.CompareTo(y.Order);
            });

            foreach (var point in list_points)
            {
                if (!data.ContainsKey(point))
                {
                    data.Add(point, new Dictionary<string, double>());
                }
                var dict = data[point];

                var door = point.LinkedDoor;
                if (door != null)
                {
                    foreach (var people in list_people)
                    {
                        // The first person of a profile seeds the cell with NaN, so "no passage
                        // yet" stays distinguishable from any real time.
                        if (!dict.ContainsKey(people.ProfileName))
                        {
                            dict.Add(people.ProfileName, double.NaN);
                            unique_profiles.Add(people.ProfileName);
                        }

                        double time = dict[people.ProfileName];

                        foreach (var td in people.PeopleTravel.PeopleTravelDatas)
                        {
                            if (door == td.Object)
                            {
                                // NaN is checked first, so the first passage found is taken and
                                // later ones replace it only if they are later.
                                if (double.IsNaN(time) || time < td.Time)
                                {
                                    time = td.Time;
                                    dict[people.ProfileName] = td.Time;
                                }
                            }
                        }
                    }
                }

            }

            // The unit label follows the same setting the conversion uses.
            string measure = ConfigBus.getParameter("IsTimeInMinutes", false) ? LocalizerBus.getL("MeasureUnitMinutes") : LocalizerBus.getL("MeasureUnitSeconds");
            string measure2 = ", " + measure;

            var row_sample = new List<string>();

            row_sample.Add(LocalizerBus.getL("ReportTablePointName"));
            // The header and each data row walk the same unchanged set, so the columns line up.
            foreach(string prof in unique_profiles)
            {
                row_sample.Add(prof + measure2);
            }

            table.addRow(this.createTableRow(row_sample.ToArray()));
            foreach (var kv in data)
            {
                row_sample.Clear();
                var point = kv.Key;
                row_sample.Add(point.getName());
                foreach (var profile in unique_profiles)
                {
                    if(!kv.Value.ContainsKey(profile))
                    {
                        row_sample.Add("---");
                    }
                    else
                    {
                        double time = kv.Value[profile];
                        if(double.IsNaN(time))
                        {
                            row_sample.Add("---");
                        }
                        else
                        {
                            row_sample.Add(SecondsToSelectedTimeUnitString(time));
                        }
                    }
                }

                table.addRow(this.createTableRow(row_sample.ToArray()));
            }

            return table;
        }

        /// <summary>
        /// Builds a table with the same per-point, per-profile latest door times, without sorting
        /// the points. Added to that: a people count row per profile, each point's total people and
        /// its 08 table value, and the point's evacuation possibility. Possibility is computed per
        /// profile from all people of that profile and shown as the maximum over profiles. A
        /// closing row gives each profile's maximum possibility over all points.
        /// </summary>
        private telrara.Report.IReportObject createEvacuationPossibilityProfileTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();

            List<ICalculationPoint> list_points = new List<ICalculationPoint>();
            scenario.getAllChildsCast<ICalculationPoint>(list_points);
            List<IPFPeople> list_people = new List<IPFPeople>();
            scenario.getAllChildsCast<IPFPeople>(list_people);

            Dictionary<string, HashSet<IPFPeople>> people_by_profile = new Dictionary<string, HashSet<IPFPeople>>();

            Dictionary<ICalculationPoint, Dictionary<string, double>>  data = new Dictionary<ICalculationPoint, Dictionary<string, double>>();
            Dictionary<ICalculationPoint, Dictionary<string, double>> data_time = new Dictionary<ICalculationPoint, Dictionary<string, double>>();
            HashSet<string> unique_profiles = new HashSet<string>();

            foreach (var point in list_points)
            {
                if (!data_time.ContainsKey(point))
                {
                    data_time.Add(point, new Dictionary<string, double>());
                }
                var dict = data_time[point];

                var door = point.LinkedDoor;
                if (door != null)
                {
                    foreach (var people in list_people)
                    {
                        // People are grouped in a set, so each person counts once even though this
                        // runs again for every point with a door. No point with a door leaves the
                        // grouping empty.
                        if (!people_by_profile.ContainsKey(people.ProfileName))
                        {
                            people_by_profile.Add(people.ProfileName, new HashSet<IPFPeople>());
                        }
                        people_by_profile[people.ProfileName].Add(people);

                        if (!dict.ContainsKey(people.ProfileName))
                        {
                            dict.Add(people.ProfileName, double.NaN);
                            unique_profiles.Add(people.ProfileName);
                        }

                        double time = dict[people.ProfileName];

                        foreach (var td in people.PeopleTravel.PeopleTravelDatas)
                        {
                            if (door == td.Object)
                            {
                                if (double.IsNaN(time) || time < td.Time)
                                {
                                    time = td.Time;
                                    dict[people.ProfileName] = td.Time;
                                }
                            }
                        }
                    }
                }
            }

            string measure = ConfigBus.getParameter("IsTimeInMinutes", false) ? LocalizerBus.getL("MeasureUnitMinutes") : LocalizerBus.getL("MeasureUnitSeconds");
            string measure2 = ", " + measure;

            var row_sample = new List<string>();

            row_sample.Add(LocalizerBus.getL("Point"));
            row_sample.Add(LocalizerBus.getL("N"));
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                row_sample.Add(LocalizerBus.getL("ReportTable08TblShortMinutes"));
            }
            else
            {
                row_sample.Add(LocalizerBus.getL("ReportTable08TblShort"));
            }

            foreach (string prof in unique_profiles)
            {
                row_sample.Add(prof + measure2);
            }
            row_sample.Add(scenario.getProperty("EvacuationPossibility").DisplayName);

            table.addRow(this.createTableRow(row_sample.ToArray()));

            row_sample.Clear();

            // The counts row has the same three leading cells as the header, so profile counts
            // fall under their profile columns.
            row_sample.Add(LocalizerBus.getL("N"));
            row_sample.Add(string.Empty); // people count
            row_sample.Add(string.Empty);

            foreach (string prof in unique_profiles)
            {
                if (people_by_profile.ContainsKey(prof))
                {
                    row_sample.Add(people_by_profile[prof].Count.ToString());
                }
                else
                {
                    row_sample.Add(string.Empty);
                }
            }

            row_sample.Add(string.Empty);

            table.addRow(this.createTableRow(row_sample.ToArray()));

            foreach (var kv in data_time)
            {
                row_sample.Clear();
                var point = kv.Key;
                row_sample.Add(point.getName());
                row_sample.Add(point.TotalPeopleCount.ToString());

                if (ConfigBus.getParameter("IsTimeInMinutes", false))
                {
                    row_sample.Add(point.get08TblMinutesString());
                }
                else
                {
                    row_sample.Add(point.get08TblString());
                }

                foreach (var profile in unique_profiles)
                {
                    if (!kv.Value.ContainsKey(profile))
                    {
                        row_sample.Add("---");
                    }
                    else
                    {
                        double time = kv.Value[profile];

                        if (double.IsNaN(time))
                        {
                            row_sample.Add("---");
                        }
                        else
                        {
                            row_sample.Add(SecondsToSelectedTimeUnitString(time));
                        }

                        // Possibility is computed whenever the profile is in this point's cell
                        // dictionary, even when that cell's time is NaN. It uses all people of the
                        // profile, their earliest start evacuation time, and the evacuation time
                        // from TableHelpers.
                        if (people_by_profile.ContainsKey(profile))
                        {
                            double evac_time = TableHelpers.GetEvacuationTime(people_by_profile[profile].ToList(), point);

                            double start_time = people_by_profile[profile].Min(x => x.StartEvacuationTime);
                            double possibility = point.CalculateEvacuationPossibility(start_time, evac_time);

                            if (!data.ContainsKey(point))
                                data.Add(point, new Dictionary<string, double>());

                            // Each profile appears once per point here, since profiles come from a
                            // set, so Add never meets a duplicate key.
                            data[point].Add(profile, possibility);
                        }    
                    }
                }

                // The point's value is the largest possibility over its profiles, shown with up to
                // three decimals, or "---" when none was computed.
                double result = double.NaN;
                if (data.ContainsKey(point))
                {
                    foreach (var kv_possobilities in data[point])
                    {
                        if (double.IsNaN(result) || result < kv_possobilities.Value)
                        {
                            result = kv_possobilities.Value;
                        }
                    }
                }

                if (!double.IsNaN(result))
                {
                    row_sample.Add(result.ToString("0.###"));
                }
                else
                {
                    row_sample.Add("---");
                }
                {
                    table.addRow(this.createTableRow(row_sample.ToArray()));
                }
            }

            row_sample.Clear();

            row_sample.Add(scenario.getProperty("EvacuationPossibility").DisplayName);
            row_sample.Add(string.Empty);
            row_sample.Add(string.Empty);

            // For each profile, takes the largest possibility over all points; points that never
            // computed that profile are skipped.
            foreach (var profile in unique_profiles)
            {
                double result = double.NaN;
                foreach (var kv in data)
                {
                    if (kv.Value.ContainsKey(profile))
                    {
                        var val = kv.Value[profile];
                        if (double.IsNaN(result) || result < val)
                        {
                            result = val;
                        }
                    }
                }

                if (!double.IsNaN(result))
                {
                    row_sample.Add(result.ToString("0.###"));
                }
                else
                {
                    row_sample.Add("---");
                }
            }

            row_sample.Add(string.Empty);

            table.addRow(this.createTableRow(row_sample.ToArray()));

            return table;
        }

        /// <summary>
        /// When the file does not exist, the method returns quietly and the key is left in the
        /// document. Any exception from insertion is caught and reported in a message box with the
        /// display name, and is not thrown on.
        /// </summary>
        private void ReplaceKeyAndInsertFileChecking(telrara.Report.IWordDocument document, string filePath, string displayingFileName, string key)
        {
            try
            {
                if (!System.IO.File.Exists(filePath))
                {
                    return;
                }

                document.replaceTextAndInsertPlainFileContent(key, filePath, filePath);
            }
            catch (System.Exception)
            {
                System.Windows.MessageBox.Show(string.Format(LocalizerBus.getL("InsertFDSFileError"), displayingFileName));
            }

        }

        /// <summary>
        /// Without an ICalculation in the model it returns without setting "Result" on the query.
        /// Templates are filtered by the calculation methodic, and scenarios are ordered by Order
        /// and then by name. Composite fire door scenarios are left out for GOST_10888_2020. On
        /// confirmation, the chosen template goes into the field and into configuration under a key
        /// that includes the methodic, so each methodic keeps its own last choice.
        /// </summary>
        private void showReportSettingsDialog(telrara.Executors.IQuery query)
        {
            var calculation = _model.getFirstObject<ICalculation>() as ICalculation;
            if (calculation == null)
            {
                return;
            }

            this.checkUserReportTemplates();

            var methodic = calculation.getCalculationMethodic();

            var templates = GetTemplatesByMethodic(methodic);

            var reportSettingsDlg = new RskReportSettingsDialog();

            var scenarios = _model.getObjectsCast<IScenario>();
            scenarios.Sort((x, y) =>
            {
                if (x.Order == y.Order)
                    return x.getName().CompareTo(y.getName());

                return x.Order.CompareTo(y.Order);
            });

            var fire_compozite_scenaries = methodic == CalculationMethodic.GOST_10888_2020 ? new List<IFireDoorsCompositeScenario>() : _model.getObjectsCast<IFireDoorsCompositeScenario>();
            fire_compozite_scenaries.Sort((x, y) =>
            {
                if (x.Order == y.Order)
                    return x.getName().CompareTo(y.getName());

                return x.Order.CompareTo(y.Order);
            });

            reportSettingsDlg.addScenarios(scenarios, fire_compozite_scenaries);
            reportSettingsDlg.Templates = templates;
            reportSettingsDlg.UpdateLayout();
            ThreadHelper.DoEvents();
            reportSettingsDlg.SelectTemplate(GetLastUsedMethodic(methodic));

            if (reportSettingsDlg.ShowDialog() == true)
            {
                _reportTemplateFileName = reportSettingsDlg.GetTemplateName();
                ConfigBus.setParameter("LastUsedCalculationMethodic_" + methodic.ToString(), _reportTemplateFileName);

                query.setParameter("Result", true);
            }
            else
            {
                query.setParameter("Result", false);
            }
        }

        /// <summary>
        /// Divides by 60 in minutes mode; 150 seconds becomes 2.5.
        /// </summary>
        public static double SecondsToSelectedTimeUnit(double time)
        {
            bool in_minutes = ConfigBus.getParameter<bool>("IsTimeInMinutes", false);
            return in_minutes ? time / 60d : time;
        }

        /// <summary>
        /// NaN becomes "---". Seconds are rounded to a whole number, so 90.6 gives "91"; minutes
        /// keep up to two decimals, so 150 seconds gives "2.5".
        /// </summary>
        public static string SecondsToSelectedTimeUnitString(double time)
        {
            if (double.IsNaN(time))
                return "---";

            string format = "0.";

            bool in_minutes = ConfigBus.getParameter<bool>("IsTimeInMinutes", false);
            if (in_minutes)
                format = "0.##";

            return SecondsToSelectedTimeUnit(time).ToString(format);
        }

        /// <summary>
        /// A table is inserted only when the general table switch and its own setting are both
        /// checked.
        /// </summary>
        bool IsInsertTable(string key)
        {
            return ConfigBus.GetReportSettingsChecked("TableSettings") && ConfigBus.GetReportSettingsChecked(key);
        }

        /// <summary>
        /// When the table is not inserted, the paragraph with the report key is removed, so no
        /// placeholder stays in the document.
        /// </summary>
        bool IsInsertTableOrRemoveKey(telrara.Report.IWordDocument document, string setting_key, string report_key)
        {
            bool result = IsInsertTable(setting_key);

            if (!result)
            {
                document.removeParagraph(report_key, 1);
            }

            return result;
        }

        private HashSet<IScenario> _wrong_geomenry_scenario = new HashSet<IScenario>();

        /// <summary>
        /// Default template name, replaced by the template chosen in the settings dialog.
        /// </summary>
        private string _reportTemplateFileName = "rt.docx";
        private HashSet<string> _dxf_name_filter = new HashSet<string>();
        private List<string> _scenariosWithoutGroupByFloor = new List<string>();
    }
}
