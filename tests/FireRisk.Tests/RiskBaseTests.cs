/*
 * Tests cover the plan engine and several small helpers from the risk base library. The plan
 * engine reads a small Pathfinder-style text geometry written to a temp file, then returns edges
 * per floor, room areas, stair sizes, node types and a bounding box, and exports a floor to DXF.
 * The helper tests cover the fire-door variant bitmask, Pathfinder name stripping by version, the
 * chart data converters and the Smokeview settings line builders. The constructor sets the
 * invariant culture because the expected DXF and Smokeview text uses '.' as its decimal separator.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PathFinderToDXF;
using rsk.Helpers;
using rsk.Objects;
using rsk.Objects.Charts;
using rsk.SmokeView;
using telrara.Data;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// riskBaseClasses: the Pathfinder plan engine, the native risk formulas and the helpers the
    /// model and views rest on.
    /// </summary>
    public class RiskBaseTests
    {
        public RiskBaseTests()
        {
            // xUnit makes a new instance for every test, so this runs before each one. Without it,
            // "1.20" and "20.000000" could be written with a comma.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// One floor: room 0 (4 x 3 m) and room 1 (2 x 3 m) side by side, door 2 between them, and
        /// stair 3 (1.2 m wide, rising 3 m) with its doors 4 and 5.
        /// </summary>
        public static string WriteGeometry()
        {
            // The file name is fixed, so every call overwrites the same file.
            string file = Path.Combine(Path.GetTempPath(), "FireRiskPlan.txt");
            // From the asserts: Room00 spans vertices (0,0) to (4,3), which is 12 m². Room01 spans
            // (4,0) to (6,3), which is 6 m². The stair runs from vertices 8 and 9 at z = 0 to
            // vertices 10 and 11 at z = 3, and each end is 7.2 - 6 = 1.2 m wide.
            File.WriteAllText(file,
                "[version]\n13\n" +
                "[floors]\n0: \"Floor 0\" 0.0\n1: \"Floor 1\" 3.0\n" +
                "[nodes]\n0: Room00 0 0 0 \"Floor 0->Room00\"\n1: Room01 0 0 0 \"Floor 0->Room01\"\n2: Door00 0 0 0 \"Floor 0->Door00\"\n" +
                "3: Stair00 0 0 0 \"Floor 0->Stair00\"\n4: Door01 0 0 0 \"Floor 0->Door01\"\n5: Door02 0 0 0 \"Floor 1->Door02\"\n" +
                "[verts]\n0: 0 0 0\n1: 4 0 0\n2: 4 3 0\n3: 0 3 0\n4: 6 0 0\n5: 6 3 0\n6: 4 1 0\n7: 4 2 0\n" +
                "8: 6 4 0\n9: 7.2 4 0\n10: 7.2 8 3\n11: 6 8 3\n" +
                "[edges]\n0: wall 0 0 1\n1: wall 0 1 6\n2: door 2 6 7\n3: wall 0 7 2\n4: wall 0 2 3\n5: wall 0 3 0\n" +
                "6: wall 1 1 4\n7: wall 1 4 5\n8: wall 1 5 2\n9: door 4 8 9\n10: door 5 10 11\n11: wall 3 8 11\n" +
                "[stairs]\n0: 3 0.18 0.28\n" +
                "[navmesh]\n0: 0 room 0 1 2\n1: 0 room 0 2 3\n2: 1 room 1 4 5\n3: 1 room 1 5 2\n4: 3 stair 8 9 10\n5: 3 stair 8 10 11\n");
            return file;
        }

        [Fact]
        public void PlanEngineRoomsStairsEdgesAndDxf()
        {
            PathFinderImages images = new PathFinderImages();
            images.OpenPFFile(WriteGeometry(), null);

            // Edge 10, the door between vertices at z = 3, falls on Floor 1 at elevation 3.0. The
            // other 11 edges stay on Floor 0.
            List<KeyValuePair<CPFFloor, CPFSectionEdges>> floors = images.GetEdgesByFloor(null);
            Assert.Equal(new[] { "Floor 0", "Floor 1" }, floors.Select(f => f.Key.Name));
            Assert.Equal(11, floors[0].Value.Edges.Count);
            Assert.Single(floors[1].Value.Edges);

            Dictionary<string, double> areas = images.GetAllRoomsArea(floors).ToDictionary(a => a.Key, a => a.Value);
            Assert.Equal(12.0, areas["Floor 0->Room00"], 3);
            Assert.Equal(6.0, areas["Floor 0->Room01"], 3);

            IStairDataReport stair = Assert.Single(images.GetStairsWidthLength());
            Assert.Equal("Floor 0->Stair00", stair.Name);
            Assert.Equal("Floor 0", stair.FloorName);
            Assert.Equal(3.0, stair.Height, 6);
            // Both widths are 1.2: the bottom edge 8–9 and the top edge 10–11.
            Assert.Equal(new[] { 1.2, 1.2 }, stair.Widths.Select(w => System.Math.Round(w, 6)));

            // The ids are node numbers from [nodes], and their type comes from the edge or navmesh
            // kind.
            Assert.Equal("stair", images.GetTypeByID(3));
            Assert.Equal("door", images.GetTypeByID(2));
            Assert.Empty(images.FindRamps());
            double minX, minY, minZ, maxX, maxY, maxZ;
            Assert.True(images.GetBox(floors[0].Value, out minX, out minY, out minZ, out maxX, out maxY, out maxZ));
            // Floor 0's edges reach from (0,0) up to (7.2,8), because the stair wall 8–11 runs to
            // y = 8. The z bounds are not checked.
            Assert.Equal(new[] { 0.0, 0.0, 7.2, 8.0 }, new[] { minX, minY, maxX, maxY });

            // Room labels need a progress bar (WPF), so their layers are left out here.
            images.SetCurrentFloor(floors, "Floor 0", null, null, double.MinValue, 3.0, new[] { "RoomNames", "RenameRooms" }, null);
            string dxf = Path.Combine(Path.GetTempPath(), "FireRiskPlan.dxf");
            images.SaveAsDXF(dxf);
            string[] lines = File.ReadAllLines(dxf);
            // A DXF file ends with the EOF marker line.
            Assert.Equal("EOF", lines.Last());
            // The 11 edges of the floor and the stair's width.
            Assert.Equal(12, lines.Count(l => l == "LINE"));
            // The stair width is written as text with two decimals.
            Assert.Contains("1.20", lines);
        }

        [Fact]
        public void FireDoorVariantMask()
        {
            // With mask 0b10, bit 1 is set and door 1 reads closed, while doors 0 and 2, whose
            // bits are clear, read open.
            Assert.True(FireDoorVariantHelper.IsDoorOpen(0b10, 0));
            Assert.False(FireDoorVariantHelper.IsDoorOpen(0b10, 1));
            Assert.True(FireDoorVariantHelper.IsDoorOpen(0b10, 2));
        }

        [Fact]
        public void PathfinderNamesStripTheFloorFromVersion13()
        {
            // Version 13 strips a prefix only when it names a known floor; "Other" is kept.
            // Version 12 keeps every prefix.
            PFNameHelper helper = new PFNameHelper() { Version = 13 };
            helper.SetFloors(new List<string>() { "Floor 0" });
            Assert.Equal("Room00", helper.GetName("Floor 0->Room00"));
            Assert.Equal("Other->Room00", helper.GetName("Other->Room00"));
            helper.Version = 12;
            Assert.Equal("Floor 0->Room00", helper.GetName("Floor 0->Room00"));
            List<string> names = new List<string>();
            // GetNames splits the name at "->" into its parts, in order.
            PFNameHelper.GetNames("Floor 0->Stair00", names);
            Assert.Equal(new[] { "Floor 0", "Stair00" }, names);
        }

        [Fact]
        public void ChartDataConverters()
        {
            // The values 3, 2 and 5 are recorded at 0, 10 and 20 s.
            List<IDataRecord> records = new List<IDataRecord>()
            {
                new CDataRecord() { RelativeTime = 0, Value = 3 },
                new CDataRecord() { RelativeTime = 10, Value = 2 },
                new CDataRecord() { RelativeTime = 20, Value = 5 },
            };
            // The accumulated values are 3, 3+2 and 3+2+5. The decreasing values are the total of
            // 10 minus those sums: 7, 5 and 0.
            Assert.Equal(new[] { 3.0, 5, 10 }, new CAccumulateDataConverter().convert(null, records).Select(r => r.Value));
            Assert.Equal(new[] { 7.0, 5, 0 }, new CDecDataConverter().convert(null, records).Select(r => r.Value));
            // The expected flow speeds 0.2 and 0.25 equal 2/10 and 5/20, with 0 at time 0.
            Assert.Equal(new[] { 0.0, 0.2, 0.25 }, new CFlowSpeedConverter().convert(null, records).Select(r => r.Value));
            Assert.Empty(new CRelativeFlowSpeedConverter().convert(null, records));
        }

        [Fact]
        public void SmokeviewSettingsLines()
        {
            CSMVAxisSettings axis = new CSMVAxisSettings("Temperature");
            // The line after V_SLICE shows the two flags as 1 and 0, the values to six decimals,
            // then the "temp" name.
            axis.setScale(true, 20, false, 100);
            Assert.Equal(new[] { "V_SLICE", "1 20.000000 0 100.000000 temp : 0 1 1" }, axis.getLines());

            // The minimum critical value is NaN, so only the maximum of 60 is set; with these
            // settings no COLORBAR_FLIP line is written.
            CSMVObjectsSettings objects = new CSMVObjectsSettings() { IsIsolineVisible = true, IsolineThickness = 2, AxisMinValue = 20, AxisMaxValue = 100, MinCriticalValue = double.NaN, MaxCriticalValue = 60 };
            List<string> lines = objects.getLines();
            Assert.Contains(" 12 1 128 2", lines);
            Assert.DoesNotContain("COLORBAR_FLIP", lines);

            CSMVRulerSettings ruler = new CSMVRulerSettings();
            ruler.setBorder(0, 1, 2, 10, 11, 12);
            // The ruler's lines begin with the USERTICKS header.
            Assert.Equal("USERTICKS", ruler.getLines()[0]);
        }
    }
}
