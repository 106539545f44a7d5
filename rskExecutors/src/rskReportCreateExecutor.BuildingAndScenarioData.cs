/*
 * Builds the per-scenario parts of a Word report: building-plan images from the scenario's
 * evacuation geometry, an optional DXF export, and the scenario and fire-door-variant text and
 * tables. addScenarioData is the entry point for a scenario. It first gives addBuildingGeometry a
 * progress share sized by CalcCoeff_addBuildingGeometry, then fills program info, the fire model
 * and the section for the calculation method. addBuildingGeometry shares one PathFinderImages
 * object across several drawing passes. Each pass changes that object's draw flags, calculation
 * points and group list before drawing, and some passes restore them afterwards. Placeholders such
 * as "<node_id_name_table>" in the document are replaced with tables or text, or the table is
 * removed.
 */
namespace rsk.Executors
{
    using telrara.Buses;
    using telrara.Common;
    using telrara.Controls;
    using telrara.Executors;
    using telrara.Helpers;
    using telrara.Objects;
    using telrara.Objects.Properties;
    using telrara.Report;
    using telrara.Utils;
    using AutoCad;
    using PathFinderToDXF;
    using rsk.Data;
    using rsk.Helpers;
    using rsk.Info;
    using rsk.Objects;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    public partial class rskReportCreateExecutor : CExecutor
    {
#region AutoCAD
        /// <summary>
        /// Runs up to three image passes (plan with sizes, evacuation paths, people on floors) and
        /// one DXF export, each gated by its report setting. All passes share one PathFinderImages
        /// instance and one list of per-floor edges, so flags set for one pass must be reset or
        /// overwritten before the next.
        /// </summary>
        private void addBuildingGeometry(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            // When none of the four CAD settings is checked, nothing is drawn and no table
            // placeholders are touched.
            if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPlanSize") ||
                ConfigBus.GetReportSettingsDeepChecked("CadSettingCreateDXF") ||
                ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesPathEvacuation") ||
                ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesOnFloor"))
            {
                // The DXF name joins the report's folder and base name with the scenario's PF file
                // base name and the scenario name. For example, report "out\report.docx",
                // PfFileName "house.pth" and scenario "S1" give "out\report_houseS1.dxf".
                string filename_dxf = Path.GetDirectoryName(document.OutputFileName) + @"\" +
                    Path.GetFileNameWithoutExtension(document.OutputFileName) + "_" +
                    Path.GetFileNameWithoutExtension(scenario.PfFileName) + scenario.getName() + ".dxf";

                // These configuration flags are read once and then steer several of the passes
                // below.
                bool is_colored_mobile_groups = telrara.Buses.ConfigBus.getParameter<bool>("IsColoredMobileGroups", false);
                bool is_rename_node_id = telrara.Buses.ConfigBus.getParameter<bool>("IsRenameObjectsToNumeric", false);
                bool is_people_mark = telrara.Buses.ConfigBus.getParameter<bool>("IsMarkPeopleCountOnCADPlan", false);
                bool is_exit_mark = telrara.Buses.ConfigBus.getParameter<bool>("IsMarkExitNameOnCADPlan", false);
                bool is_stair_and_ramp_door_mark = telrara.Buses.ConfigBus.getParameter<bool>("IsMarkDoorOnStairAndRamp", false);

                //люди
                Dictionary<string, string> people_text_json_info = this.GetJsonInfoPeople(scenario);

                // One progress step is counted for each enabled pass, so the sub-bar below has as
                // many steps as the passes that call Step. The DXF export is counted but does not
                // call Step.
                int progress_step_count = 0;
                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPlanSize"))
                    progress_step_count++;
                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesPathEvacuation"))
                    progress_step_count++;
                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesOnFloor"))
                    progress_step_count++;
                // The DXF step is counted only when this file name is not yet in _dxf_name_filter,
                // which matches the check in CalcCoeff_addBuildingGeometry.
                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingCreateDXF") && !_dxf_name_filter.Contains(filename_dxf))
                    progress_step_count++;

                // Two steps: one for loading the images and per-floor edges, and the second is
                // left to the CAD sub-bar nested inside.
                using (ProgressBarHelper sub_save = progressBarHelper.CreateSubProgressBarHelper(2))
                {
                    PathFinderImages images = scenario.GetPathFinderImages(sub_save);
                    images.IsLockRotation = telrara.Buses.ConfigBus.getParameter<bool>("IsLockRotation", false);
                    // The floor list is built once here and reused by every pass and by the DXF
                    // export.
                    List<KeyValuePair<CPFFloor, CPFSectionEdges>> floors = images.GetEdgesByFloor(sub_save);

                    sub_save.Step();

                    ThreadHelper.DoEvents();

                    // progress_step_count may be 0 when only the DXF setting is on.
                    using (ProgressBarHelper sub_cad = sub_save.CreateSubProgressBarHelper(progress_step_count))
                    {
                        if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPlanSize"))
                        {
                            bool is_draw_size_line = ConfigBus.getParameter<bool>("CadSettingSizeLine", false);

                            // When a flag is on, an empty string takes the place of that layer
                            // name, so the layer is kept and no real layer is named for deletion.
                            // The evacuation paths layer is always removed from this plan.
                            string[] layers_name_todelete = {
                                "EvacuationPaths",
                                (is_stair_and_ramp_door_mark ? "" : "RenameRooms"),
                                (is_draw_size_line ? "" : "Dimension")
                            };

                            // The plan pass labels nodes by id. This is switched back to false
                            // after the pass, so the later passes show names again.
                            images.SectionNodes.IsIdInsteadName = is_rename_node_id;

                            Dictionary<string, string> replace_node_name =
                                new Dictionary<string, string>();

                            // Unless door marks on stairs and ramps are wanted, each door returned
                            // by GetDoorOnStairAndRamp is mapped to an empty label so its name is
                            // blanked on the plan. A duplicate name just keeps the empty value.
                            if (!is_stair_and_ramp_door_mark)
                            {
                                List<string> lst = GetDoorOnStairAndRamp(scenario, images);
                                foreach (string name in lst)
                                {
                                    if (!replace_node_name.ContainsKey(name))
                                        replace_node_name.Add(name, "");
                                    else
                                        replace_node_name[name] = "";
                                }
                            }

                            // Calculation points are cleared before every pass because the images
                            // object keeps them between passes. Here they are added back only when
                            // point names should show on the geometry.
                            images.CalculationPoints.Clear();
                            if (telrara.Buses.ConfigBus.getParameter<bool>("IsMarkPointNameOnCADGeometry", false))
                            {
                                List<ICalculationPoint> points = new List<ICalculationPoint>();
                                scenario.getAllChildsCast(points);
                                points.ForEach(x => images.AddCalculationPoint(x));
                            }

                            // Writes the plan images into the document under the "floor_image"
                            // key.
                            addGeometryFloor(document, scenario, images, floors, "floor_image", replace_node_name, layers_name_todelete, sub_cad);

                            // The id-to-name table is useful only when nodes were labeled by id.
                            // Otherwise its placeholder table is removed.
                            if (is_rename_node_id)
                            {
                                IReportObject table_peoples = this.createNodeIdNameTable(scenario);
                                table_peoples.ReplaceKey = "<node_id_name_table>";
                                document.add(table_peoples);
                            }
                            else
                                document.removeTable("<node_id_name_table>", true);

                            images.SectionNodes.IsIdInsteadName = false;

                            sub_cad.Step();

                            ThreadHelper.DoEvents();
                        }
                        // Evacuation-path pass: room names and dimensions are dropped, and labels
                        // come from people counts and optional exit, stair and safety-zone names.
                        if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesPathEvacuation"))
                        {
                            string[] delete_layers = {
                                "RoomNames",
                                "Dimension"
                            };

                            // This is a copy, so Clear below and the added names do not change
                            // people_text_json_info, which the people-on-floor pass and the DXF
                            // still use.
                            Dictionary<string, string> replace_node_name =
                                new Dictionary<string, string>(people_text_json_info);

                            // With people marks off, the people counts are discarded and only the
                            // names added below can appear.
                            if (!is_people_mark)
                                replace_node_name.Clear();

                            // Every later source adds a name only when the key is absent. So an
                            // existing entry, such as a people count, wins over an exit, stair or
                            // safety-zone name for the same node.
                            if (is_exit_mark)
                            {
                                List<IPFDoor> doors = new List<IPFDoor>();
                                scenario.getAllChildsCast(doors);
                                foreach (IPFDoor door in doors)
                                {
                                    string name = door.getName();
                                    if (door.IsExit && !replace_node_name.ContainsKey(name))
                                        replace_node_name.Add(name, name);
                                }
                            }
                            // Adds every object under the objects manager whose name contains the
                            // given word, compared without regard to case. When the scenario has
                            // no such manager, this step is skipped.
                            if (telrara.Buses.ConfigBus.getParameter<bool>("IsMarkIsNameContainExitOnCADPlan", false))
                            {
                                List<IObject> lst = new List<IObject>();
                                IPFObjectsManager instance = scenario.getChildCast<IPFObjectsManager>();
                                if (instance != null)
                                {
                                    // The filter runs on each child, so any object type whose name
                                    // matches is listed, not only doors.
                                    instance.getAllChilds(lst, (x) => x.getName().IndexOf("Выход", StringComparison.InvariantCultureIgnoreCase) != -1);

                                    foreach (IObject obj in lst)
                                    {
                                        string name = obj.getName();
                                        if (!replace_node_name.ContainsKey(name))
                                            replace_node_name.Add(name, name);
                                    }
                                }
                            }
                            // Stair names are taken only from the stair manager's children. When
                            // there is no manager, none are added.
                            if (telrara.Buses.ConfigBus.getParameter<bool>("IsMarkStairNameOnCADPlan", false))
                            {
                                List<IPFStair> lst = new List<IPFStair>();
                                IPFStairManager instance = scenario.getChildCast<IPFStairManager>();
                                if (instance != null)
                                {
                                    instance.getAllChildsCast(lst);
                                    foreach (IPFStair stair in lst)
                                    {
                                        string name = stair.getName();
                                        if (!replace_node_name.ContainsKey(name))
                                            replace_node_name.Add(name, name);
                                    }
                                }
                            }

                            // Calculation points are shown in this pass according to their own
                            // setting, independent of the plan pass.
                            images.CalculationPoints.Clear();
                            if (telrara.Buses.ConfigBus.getParameter<bool>("CadSettingCalculationPointShow", false))
                            {
                                List<ICalculationPoint> points = new List<ICalculationPoint>();
                                scenario.getAllChildsCast(points);
                                points.ForEach(x => images.AddCalculationPoint(x));
                            }

                            // A safety zone is given by node ids in each behavior. Each id is
                            // matched to a node by PFID, then the node to a room by PFName. A room
                            // is marked once, and only if its area is a number.
                            if (telrara.Buses.ConfigBus.getParameter<bool>("IsMarkSafetyZonesNameOnCADPlan", false))
                            {
                                List<IPFBehavior> behavoirs = new List<IPFBehavior>();
                                List<IPFNode> nodes = new List<IPFNode>();
                                List<IPFRoom> rooms = new List<IPFRoom>();
                                scenario.getAllChildsCast(behavoirs);
                                scenario.getAllChildsCast(nodes);
                                scenario.getAllChildsCast(rooms);

                                List<IPFRoom> safety_zomes_rooms = new List<IPFRoom>();

                                foreach (IPFBehavior behavior in behavoirs)
                                {
                                    foreach (int safe_id in behavior.SafetyZones)
                                    {
                                        // An id with no matching node, or a node with no room of
                                        // the same name, is skipped silently.
                                        IPFNode node = nodes.Find(x => x.PFID == safe_id);
                                        if (node != null)
                                        {
                                            IPFRoom room = rooms.Find(x => x.PFName == node.PFName);
                                            if (room != null && !safety_zomes_rooms.Contains(room) && !Double.IsNaN(room.Area))
                                                safety_zomes_rooms.Add(room);
                                        }
                                    }
                                }

                                foreach (IPFRoom room in safety_zomes_rooms)
                                {
                                    string name = room.getName();
                                    if (!replace_node_name.ContainsKey(name))
                                        replace_node_name.Add(name, name);
                                }
                            }

                            // The combustion-surface, fire-place and people flags are saved first
                            // and restored after this pass, so the following passes see the
                            // earlier values.
                            bool is_draw_combustion_surface = images.IsDrawCombustionSurface;
                            bool is_draw_fire_place = images.IsDrawPlaceOfFire;
                            images.IsDrawCombustionSurface = telrara.Buses.ConfigBus.getParameter<bool>("IsReportSettingOnCADPlanDrawCombustionSurface", true);
                            images.IsDrawPlaceOfFire = telrara.Buses.ConfigBus.getParameter<bool>("IsReportSettingOnCADPlanDrawPlaceOfFire", true);

                            bool is_draw_people = images.IsDrawPeople;
                            images.IsDrawPeople = telrara.Buses.ConfigBus.getParameter<bool>("IsReportSettingOnCADPlanPeoplePlacement", false);
                            images.MGNList.Clear();
                            // The six fixed mobility-group labels are translated through the
                            // scenario's profile map into Pathfinder profile names. Only labels
                            // found in the map are added.
                            if (images.IsDrawPeople && telrara.Buses.ConfigBus.getParameter<bool>("ReportSettingOnCADPlanPeoplePlacementMGNPeople", true))
                            {
                                var profile_match_mg = PFUtils.MobilityGroup_Match_MobilityGroupPF(scenario);

                                List<string> lst = new List<string>();
                                lst.Add("М2 немощные");
                                lst.Add("М2 слепые");
                                lst.Add("М3 две опоры");
                                lst.Add("М3 одна опора");
                                lst.Add("М4");
                                lst.Add("НМ носилки");

                                foreach (string mg in lst)
                                    if (profile_match_mg.ContainsKey(mg))
                                        images.MGNList.Add(profile_match_mg[mg]);

                                // If none of the labels matched a profile, the raw labels are
                                // used, so the list is never left empty once this branch runs.
                                if (images.MGNList.Count == 0)
                                    images.MGNList.AddRange(lst);
                            }

                            // Draws the evacuation images under "floor_image_evac" with the labels
                            // collected above.
                            addGeometryFloor(document, scenario, images, floors, "floor_image_evac", replace_node_name, delete_layers, sub_cad);

                            images.IsDrawCombustionSurface = is_draw_combustion_surface;
                            images.IsDrawPlaceOfFire = is_draw_fire_place;
                            images.IsDrawPeople = is_draw_people;

                            sub_cad.Step();

                            ThreadHelper.DoEvents();
                        }
                        // People-on-floor pass: room names, dimensions and evacuation paths are
                        // removed, and labels are the people counts from the JSON info as they
                        // are.
                        if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesOnFloor"))
                        {
                            string[] delete_layers = {
                                "RoomNames",
                                "Dimension",
                                "EvacuationPaths"
                            };
                            // The flag is true only when the scenario has more than one
                            // mobility-group record. It is stored in ParameterBus for later
                            // drawing or report code to read.
                            int record_count = this.GetMobileGroupRecordCount(scenario);
                            ParameterBus.setParameter("MarkMobileGroupRecord", record_count > 1);

                            // Calculation points are cleared and not added back, so this scheme
                            // shows none. IsDrawPeople is saved and restored around the drawing.
                            images.CalculationPoints.Clear();
                            bool is_draw_people = images.IsDrawPeople;
                            images.IsDrawPeople = telrara.Buses.ConfigBus.getParameter<bool>("IsReportSettingOnSchemePeoplePlacement", false);
                            images.MGNList.Clear();
                            if (images.IsDrawPeople && telrara.Buses.ConfigBus.getParameter<bool>("ReportSettingOnSchemePeoplePlacementMGNPeople", true))
                            {
                                var profile_match_mg = PFUtils.MobilityGroup_Match_MobilityGroupPF(scenario);

                                List<string> lst = new List<string>();
                                lst.Add("М2 немощные");
                                lst.Add("М2 слепые");
                                lst.Add("М3 две опоры");
                                lst.Add("М3 одна опора");
                                lst.Add("М4");
                                lst.Add("НМ носилки");

                                foreach (string mg in lst)
                                    if (profile_match_mg.ContainsKey(mg))
                                        images.MGNList.Add(profile_match_mg[mg]);

                                if (images.MGNList.Count == 0)
                                    images.MGNList.AddRange(lst);
                            }
                            // The draw-combustion and fire-place flags are not changed here, so
                            // this pass uses the values restored after the evacuation pass.
                            addGeometryFloor(document, scenario, images, floors, "floor_peoples_image", people_text_json_info, delete_layers, sub_cad);
                            images.IsDrawPeople = is_draw_people;

                            // The mobility-group color legend is added only when colored groups
                            // are on. Otherwise its placeholder table is removed.
                            if (is_colored_mobile_groups)
                            {
                                IReportObject table_peoples = this.createLegendMobilityGroupsTable(scenario);
                                table_peoples.ReplaceKey = "<legend_mobility_groups_table>";
                                document.add(table_peoples);
                            }
                            else
                                document.removeTable("<legend_mobility_groups_table>", false);

                            sub_cad.Step();

                            ThreadHelper.DoEvents();
                        }

                        // The DXF is written only when its setting is on and Add puts the name
                        // into _dxf_name_filter. A name already in the filter is not written
                        // again. Any exception while building or saving the DXF is caught and
                        // discarded, so the report goes on without the file.
                        try
                        {
                            if (ConfigBus.GetReportSettingsDeepChecked("CadSettingCreateDXF") &&
                                _dxf_name_filter.Add(filename_dxf))
                            {
                                bool is_draw_size_line = ConfigBus.getParameter<bool>("CadSettingSizeLine", false);

                                // With size lines wanted, null is passed, so no layer is named for
                                // deletion. Otherwise only the dimension layer is dropped.
                                string[] layers_name_todelete = null;
                                if (!is_draw_size_line)
                                    layers_name_todelete = new string[] { "Dimension" };

                                images.CalculationPoints.Clear();
                                // An empty floor name and the Double.MinValue..Double.MaxValue
                                // bounds are passed together with the people labels and the
                                // scenario's evacuation paths, before the images are saved as one
                                // DXF.
                                images.SetCurrentFloor(floors, String.Empty,
                                    people_text_json_info, scenario.EvacuationPaths,
                                    Double.MinValue, Double.MaxValue, layers_name_todelete, sub_cad);

                                images.SaveAsDXF(filename_dxf);
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the section-node names of doors that open onto a stair or ramp. For each door,
        /// both linked room names are looked up by id. If either node's type is "stair" or "ramp",
        /// the door's own node name, found by its PFName, is added. Names that are not found (id
        /// -1) are skipped.
        /// </summary>
        private List<string> GetDoorOnStairAndRamp(IScenario scenario, PathFinderImages pathFinderImages)
        {
            List<string> replace_list = new List<string>();
            List<IPFDoor> doors = new List<IPFDoor>();
            scenario.getAllChildsCast(doors);
            foreach (IPFDoor door in doors)
            {
                List<string> lst = new List<string>() { door.LinkedRoomName1, door.LinkedRoomName2 };
                foreach (string name in lst)
                {
                    // The check compares the room name with the collected door names. So a door
                    // whose linked rooms are both stairs can be added twice.
                    if (!replace_list.Contains(name))
                    {
                        int id = pathFinderImages.SectionNodes.GetIDByName(name);
                        if (id != -1)
                        {
                            string type = pathFinderImages.GetTypeByID(id);
                            if (type == "stair" || type == "ramp")
                                replace_list.Add(pathFinderImages.SectionNodes.GetNameByID(pathFinderImages.SectionNodes.GetIDByName(door.PFName)));
                        }
                    }
                }
            }
            return replace_list;
        }

        /// <summary>
        /// Builds a two-column name/color table from the "ProfileColors" map returned by query 4151
        /// for this scenario. Each color integer becomes a color cell through FromRGB. An empty or
        /// missing map gives just the header row.
        /// </summary>
        private IReportObject createLegendMobilityGroupsTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();

            CQuery query = new CQuery(4151, "Scenario", scenario);
            MessageBus.sendQuery(query);
            // If the query does not supply the parameter, an empty dictionary is used, so the loop
            // below runs zero times.
            Dictionary<string, int> mgs = query.getParameter<Dictionary<string, int>>("ProfileColors", new Dictionary<string, int>());

            string[] header_names = { telrara.Buses.LocalizerBus.getL("Name"), telrara.Buses.LocalizerBus.getL("Color") };
            List<IReportObject> row = this.createTableRow(header_names);
            table.addRow(row);

            foreach (KeyValuePair<string, int> mg in mgs)
            {
                row = this.createColorTableRow(mg.Key, mg.Value.FromRGB());
                table.addRow(row);
            }

            return table;
        }

        /// <summary>
        /// Lists every node of the scenario by one-based id and name, sorted by PFID. When door
        /// marks on stairs and ramps are off, rows whose id string appears in the list from
        /// GetDoorOnStairAndRamp are left out.
        /// </summary>
        private IReportObject createNodeIdNameTable(IScenario scenario)
        {
            CReportTable table = new CReportTable();

            List<IPFNode> nodes = new List<IPFNode>();
            scenario.getAllChildsCast(nodes);
            // The sort is by PFID, so the table order does not depend on the order of the
            // scenario's children.
            nodes.Sort((a, b) => { return a.PFID.CompareTo(b.PFID); });

            string[] header_names = { telrara.Buses.LocalizerBus.getL("ID"), telrara.Buses.LocalizerBus.getL("Name") };

            List<string> doors = new List<string>();

            bool is_stair_and_ramp_door_mark = telrara.Buses.ConfigBus.getParameter<bool>("IsMarkDoorOnStairAndRamp", false);
            if (!is_stair_and_ramp_door_mark)
            {
                // A fresh images object is fetched with no progress helper, only to resolve node
                // ids and types for the door lookup.
                PathFinderImages pathFinderImages = scenario.GetPathFinderImages(null);
                doors = this.GetDoorOnStairAndRamp(scenario, pathFinderImages);
            }

            List<IReportObject> row = this.createTableRow(header_names.ToArray());
            table.addRow(row);

            foreach (IPFNode node in nodes)
            {
                // Ids are shown one-based: a node with PFID 0 is listed as "1". That string is
                // also the value checked against the door list.
                string str_id = (node.PFID + 1).ToString();
                if (!doors.Contains(str_id))
                {
                    List<string> pars = new List<string>();
                    pars.Add(str_id);
                    pars.Add(node.PFName);

                    row = this.createTableRow(pars.ToArray());
                    table.addRow(row);
                }
            }

            return table;
        }

        /// <summary>
        /// Gives the part of one progress step that the geometry work should take. It adds 0.25 for
        /// each of the three image passes and 0.05 for a DXF that is not yet written. For example,
        /// plan size plus a new DXF gives 0.30, and all four give 0.80. When no CAD setting is on,
        /// the result is 0.
        /// </summary>
        private double CalcCoeff_addBuildingGeometry(IWordDocument document, IScenario scenario)
        {
            double result = 0;
            if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPlanSize") ||
                ConfigBus.GetReportSettingsDeepChecked("CadSettingCreateDXF") ||
                ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesPathEvacuation") ||
                ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesOnFloor"))
            {
                string filename_dxf = Path.GetDirectoryName(document.OutputFileName) + @"\" +
                    Path.GetFileNameWithoutExtension(document.OutputFileName) + "_" +
                    Path.GetFileNameWithoutExtension(scenario.PfFileName) + scenario.getName() + ".dxf";

                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPlanSize"))
                    result += 0.25;
                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesPathEvacuation"))
                    result += 0.25;
                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingPeoplesOnFloor"))
                    result += 0.25;
                if (ConfigBus.GetReportSettingsDeepChecked("CadSettingCreateDXF") && !_dxf_name_filter.Contains(filename_dxf))
                    result += 0.05;
            }
            return result;
        }
#endregion

#region Report
        /// <summary>
        /// Fills in one scenario. Without an ICalculation object it returns before anything is
        /// added, including the geometry. The method-specific section is chosen by the calculation
        /// method. Any other method value skips that section, but the shared tables after it are
        /// still inserted.
        /// </summary>
        private void addScenarioData(IWordDocument document, IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            var calculation = scenario.getObjectCast<ICalculation>();
            if (calculation == null)
                return;
            rsk.Info.CalculationMethodic methodic = calculation.getCalculationMethodic();

            // The coefficient is computed before addBuildingGeometry runs, because that call adds
            // the DXF name to _dxf_name_filter and would change the DXF part of the result.
            double coeff = CalcCoeff_addBuildingGeometry(document, scenario);
            //AutoCAD
            using (ProgressBarHelper sub_report = progressBarHelper.CreateSubProgressBarHelper(1, progressBarHelper.Current + progressBarHelper.GetStep() * coeff))
            {
                this.addBuildingGeometry(document, scenario, sub_report);
            }

            // The two-step sub-bar is stepped once after the method section. The external images
            // and tables that follow run in its remaining span.
            using (ProgressBarHelper sub_report = progressBarHelper.CreateSubProgressBarHelper(2))
            {
                this.InsertProgramsInfo(document, scenario);
                this.InsertFireModel(document, scenario);

                if (methodic == rsk.Info.CalculationMethodic.CommonBuildings)
                    this.addScenarioData_CommonBuildings(document, scenario, sub_report);
                else if (methodic == rsk.Info.CalculationMethodic.IndustrialProcessing)
                    this.addScenarioData_IndustrialBuildings(document, scenario, sub_report);
                else if (methodic == rsk.Info.CalculationMethodic.F11)
                    this.addScenarioData_BuildingsF11(document, scenario, sub_report);

                sub_report.Step();

                ThreadHelper.DoEvents();

                // These inserts run for every method, after the method-specific section.
                this.addScenarioExternalImages(document, scenario, sub_report);
                this.insertFDSMeshData(scenario, document);
                this.insertVentRateFlowTable(scenario, document);
                this.insert_summary_table_people_placement_floor(scenario, document);
                this.insert_safety_zones(scenario, document);
            }
        }

        /// <summary>
        /// Writes a fire-door variant: its name, door count, and risk scaled by 1e6, followed by a
        /// table with one row per open/closed combination of the doors. Each row shows each door's
        /// state and probability, their product, and the risk and name of the matching scenario.
        /// </summary>
        private void addVariantData(IWordDocument document, IFireDoorsCompositeScenario variant, ProgressBarHelper progressBarHelper)
        {
            using (progressBarHelper.CreateSubProgressBarHelper(1))
            {
                string replace_key_variant_name = "<variant_name>";
                string replace_key_variant_fire_doors_count = "<variant_fire_doors_count>";
                string replace_key_variant_koeff_scenario_table = "<variant_koeff_scenario_table>";
                string replace_key_variant_risk_value = "<variant_risk_value>";
                
                // When the probabilities are not the defaults, a note paragraph is cloned at the
                // door-count placeholder. This has to happen before that placeholder text is
                // replaced below, because the insert finds its place by the key.
                if (!variant.IsProbabilitiesDefalut)
                {
                    document.insertEmptyCloneParagraphToAndReplaceText(replace_key_variant_fire_doors_count,
                        "Вероятности нахождения дверей в открытом/закрытом положении заданы " +
                        "пользователем и не соответствуют значениям п. 48 методики.", 0);
                }
                document.replaceText(replace_key_variant_name, variant.getName());
                document.replaceText(replace_key_variant_fire_doors_count, variant.FireDoorCount.ToString());
                // Q is shown per million. Small values keep up to five decimals: Q = 2e-9 gives
                // 0.002, printed "0.002". Others keep two: Q = 3.456e-6 gives 3.456, printed
                // "3.46".
                if (variant.Q / 0.000001 < 0.01)
                    document.replaceText(replace_key_variant_risk_value, (variant.Q / 0.000001).ToString("0.#####"));
                else
                    document.replaceText(replace_key_variant_risk_value, (variant.Q / 0.000001).ToString("0.##"));

                CReportTable table = new CReportTable();

                List<string> row_contents = new List<string>();
                row_contents.Add("№");

                // The door count is narrowed to a byte, and the header gets a state column and a
                // probability column for each door.
                byte count = (byte)variant.FireDoorCount;

                for (byte i = 0; i < count; i++)
                {
                    row_contents.Add(string.Format("{0} {1}", telrara.Buses.LocalizerBus.getL("Door"), i + 1)); row_contents.Add(string.Format("P{0}", i + 1));
                }

                row_contents.Add(telrara.Buses.LocalizerBus.getL("ConditionalProbability"));
                row_contents.Add(telrara.Buses.LocalizerBus.getL("R для сценария"));
                row_contents.Add(telrara.Buses.LocalizerBus.getL("Scenario"));

                table.addRow(this.createTableRow(row_contents.ToArray()));

                // A row for each combination of door states: 2^count rows, so 3 doors give 8 rows.
                int row_count = (int)telrara.Utils.IntExtensions.Power(2, count);
                uint open_mask = 0;
                // open_mask goes up by one per row, so row i is drawn with mask value i, and
                // FireDoorVariantHelper.IsDoorOpen decides each door's state from it.
                for (byte i = 0; i < row_count; i++)
                {
                    row_contents.Clear();
                    double prob = 1.0;

                    // Row i is paired with the i-th scenario in the variant. When there are fewer
                    // scenarios than rows, the missing ones show "---" and an empty name.
                    IScenario scenario = i < variant.Scenarios.Count() ? variant.Scenarios.ElementAt(i) : null;

                    row_contents.Add(string.Format("{0}", i + 1));

                    for (byte j = 0; j < count; j++)
                    {
                        // Probabilities are read as a flat list, count values per row. With 3
                        // doors, row 2 uses indexes 6, 7 and 8.
                        double door_probablity = variant.GetProbability(i * count + j);

                        row_contents.Add(rsk.Helpers.FireDoorVariantHelper.IsDoorOpen(open_mask, j) ? telrara.Buses.LocalizerBus.getL("IsOpened") : telrara.Buses.LocalizerBus.getL("IsClosed"));
                        row_contents.Add(door_probablity.ToString("0.##"));
                        prob *= door_probablity;
                    }

                    row_contents.Add(prob.ToString("0.##"));
                    row_contents.Add(scenario == null ? "---" : scenario.getIndividualRiskString());
                    row_contents.Add(scenario == null ? "" : scenario.getName());

                    table.addRow(this.createTableRow(row_contents.ToArray()));
                    // prob is the product of the shown door probabilities of the row, printed with
                    // at most two decimals.
                    open_mask++;
                }

                table.ReplaceKey = replace_key_variant_koeff_scenario_table;
                document.add(table);
            }
        }

        /// <summary>
        /// Replaces "&lt;calc_program_info&gt;" with one "DisplayName: value" line for each of
        /// three scenario properties. If the ProgramName parameter is not empty, it is added as a
        /// last line.
        /// </summary>
        private void InsertProgramsInfo(IWordDocument document, IScenario scenario)
        {
            string key = "<calc_program_info>";
            telrara.Objects.IProperty[] props = new telrara.Objects.IProperty[]
            {
                scenario.getProperty("PFVersion"),
                scenario.getProperty("VELBELIACalculationProgram"),
                scenario.getProperty("PyrosimVersion"),
            };
            string result_text = String.Empty;
            // Each line ends with Environment.NewLine, so the text ends with a line break.
            foreach (telrara.Objects.IProperty prop in props)
                result_text += prop.DisplayName + ": " + prop.ToFormattedString() + Environment.NewLine;

            string client_mail = telrara.Buses.ParameterBus.getParameter<string>("ProgramName", String.Empty);
            if (!String.IsNullOrEmpty(client_mail))
                result_text += client_mail + Environment.NewLine;

            document.replaceText(key, result_text);
        }

        /// <summary>
        /// Replaces "&lt;fire_model&gt;" with the contents of a template DOCX chosen from the
        /// scenario's calculation program name. If no template file is found, the placeholder is
        /// cleared.
        /// </summary>
        private void InsertFireModel(IWordDocument document, IScenario scenario)
        {
            string key = "<fire_model>";
            string docx_name = string.Empty;
            // The name is upper-cased and checked for FDS, then CFAST, then INTMODEL. The first
            // match wins, so a name containing both FDS and CFAST picks the FDS template.
            string velbelia_calculation_program = scenario.VELBELIACalculationProgram.ToUpper();
            if (velbelia_calculation_program.Contains("FDS"))
                docx_name = "полевая_модель.docx";
            else if (velbelia_calculation_program.Contains("CFAST"))
                docx_name = "двухзонная_модель.docx";
            else if (velbelia_calculation_program.Contains("INTMODEL"))
                docx_name = "интегральная_модель.docx";

            // With no match, docx_name is empty and the path is only the FireModel folder.
            // File.Exists is false for a folder, so the placeholder is replaced with empty text.
            string docx_path = Path.Combine(CCommonFunctions.getFullFileNameFromCommonApp("Templates"), "FireModel", docx_name);

            if (File.Exists(docx_path))
                document.replaceDOCXFileContent(key, docx_path);
            else
                document.replaceText(key, string.Empty);
        }

        /// <summary>
        /// Pairs each Pathfinder mobility profile with a group from query 4152. It returns a
        /// two-column table sorted by Pathfinder profile name.
        /// </summary>
        private IReportObject CreateTable_MobilityGroupPF_Match_MobilityGroup(IScenario scenario)
        {
            CQuery query = new CQuery(4152);
            MessageBus.sendQuery(query);
            List<MobilityGroupRecord> records_fr = query.getParameter<List<MobilityGroupRecord>>("GroupRecords", new List<MobilityGroupRecord>());

            List<MobilityGroupRecord> records_pathfinder = new List<MobilityGroupRecord>();
            GetAdditionalMobileGroupRecords(scenario, records_pathfinder);

            // A record matches when both diameter and maximum velocity differ by less than 0.0001.
            // Among several matches, the first one in the query's list is used.
            double maxDiff = 0.0001;
            SortedDictionary<string, string> Profile_Match_PF = new SortedDictionary<string, string>();
            foreach (MobilityGroupRecord record_pf in records_pathfinder)
            {
                List<MobilityGroupRecord> same_records = records_fr.FindAll(mg => Math.Abs(mg.Diameter - record_pf.Diameter) < maxDiff && Math.Abs(mg.MaxVelocity - record_pf.MaxVelocity) < maxDiff);
                string group;
                // A profile with no match is given the fixed default group label.
                if (same_records.Count == 0)
                    group = "М0-3 (летн)";
                else
                    group = same_records[0].GroupName;
                // SortedDictionary.Add throws if two Pathfinder records have the same group name.
                Profile_Match_PF.Add(record_pf.GroupName, group);
            }

            // таблица маппинга pathfinder to firerisk
            CReportTable result = new CReportTable();
            // The header cells are passed through the localizer. The data cells are profile and
            // group names as they are.
            List<string> header_names =
                new List<string>() { telrara.Buses.LocalizerBus.getL("Профиль Pathfinder"), telrara.Buses.LocalizerBus.getL("Профиль FireRisk") };
            result.addRow(this.createTableRow(header_names.ToArray()));
            foreach (KeyValuePair<string, string> group in Profile_Match_PF)
                result.addRow(this.createTableRow(new string[] {
                    group.Key, // pathfinder
                    group.Value, // firerisk
                }));
            return result;
        }
#endregion
    }
}
