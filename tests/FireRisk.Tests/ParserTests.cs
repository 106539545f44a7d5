/*
 * Writes small FDS and Pathfinder files to a temp folder and checks what the readers make of them.
 * FDS input records become typed objects, and a slice file survives a write and read and yields a
 * value at a point. Pathfinder CSV and text results become rooms, doors, regions, occupants and a
 * summary, and each section of a geometry file parses into its own list. The exact values asserted
 * also fix which fields keep their quotes and how names are split.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using FDS.Interfaces;
using FDS.Objects;
using Parser.PF;
using Parser.PF.Objects;
using Parser.VELBELIA;
using Parser.VELBELIA.Objects;
using parser_fds.VELBELIA;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// The readers behind the FDS and Pathfinder imports, on small files written here.
    /// </summary>
    public class ParserTests
    {
        public ParserTests()
        {
            // The readers parse numbers with the current culture.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Writes UTF-8 with no byte order mark before the first header. All files share one temp
        /// folder, and a file of the same name is overwritten.
        /// </summary>
        private static string Write(string name, string text)
        {
            string dir = Path.Combine(Path.GetTempPath(), "FireRiskParser");
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, text, new UTF8Encoding(false));
            return file;
        }

        [Fact]
        public void FdsInputRecordsBecomeObjects()
        {
            // HEAD and TAIL give no object, leaving eight from MESH, REAC, SURF, MATL, OBST, VENT,
            // DEVC and SLCF. REAC runs over two lines, so the reader must join a continued record.
            string file = Write("model.fds",
                "&HEAD CHID='model' /\n" +
                "&MESH ID='M1', IJK=10,20,30, XB=0.0,1.0,0.0,2.0,0.0,3.0 /\n" +
                "&REAC ID='R', FUEL='PROPANE',\n      HEAT_OF_COMBUSTION=46000. /\n" +
                "&SURF ID='FIRE', HRRPUA=500.0, MATL_ID(1,1)='A' /\n" +
                "&MATL ID='A', DENSITY=1000., CONDUCTIVITY=0.2, SPECIFIC_HEAT=1.0 /\n" +
                "&OBST ID='O1', XB=0.1,0.2,0.3,0.4,0.5,0.6, SURF_ID='INERT' /\n" +
                "&VENT XB=0.0,1.0,0.0,1.0,0.0,0.0, SURF_ID='FIRE', SPREAD_RATE=0.01, XYZ=0.5,0.5,0.0 /\n" +
                "&DEVC ID='T1', QUANTITY='TEMPERATURE', XYZ=0.5,0.5,1.5 /\n" +
                "&SLCF PBY=1.5, QUANTITY='TEMPERATURE' /\n" +
                "&TAIL /\n");
            List<IFDSObject> objects = new CParserVELBELIA().parse(file);
            Assert.Equal(8, objects.Count);

            CFDSMesh mesh = objects.OfType<CFDSMesh>().Single();
            // IJK gives the cell counts, and XB gives the min and max of each axis in turn.
            Assert.Equal(new double[] { 10, 20, 30, 0, 1, 0, 2, 0, 3 }, new double[] { mesh.I, mesh.J, mesh.K, mesh.XMin, mesh.XMax, mesh.YMin, mesh.YMax, mesh.ZMin, mesh.ZMax });
            Assert.Equal(46000, objects.OfType<CFDSReac>().Single().HEAT_OF_COMBUSTION);
            CFDSSurf surf = objects.OfType<CFDSSurf>().Single();
            Assert.Equal(500, surf.HRRPUA);
            // MATL_ID keeps its quotes, as does the device quantity below, while the vent's
            // SURF_ID comes back without them.
            Assert.Equal("'A'", surf.MATL_ID);
            CFDSMatl matl = objects.OfType<CFDSMatl>().Single();
            Assert.Equal(1000, matl.DENSITY);
            Assert.Equal(0.2, matl.CONDUCTIVITY);
            CFDSObst obst = objects.OfType<CFDSObst>().Single();
            Assert.Equal(0.6, obst.ZMax);
            CFDSVent vent = objects.OfType<CFDSVent>().Single();
            Assert.Equal("FIRE", vent.SURF_ID);
            Assert.Equal(0.01, vent.SPREAD_RATE);
            Assert.Contains(objects.OfType<CFDSDevice>().Single().Properties, p => p.Key == FDS.CFDSKeywords.KEY_QUANTITY && p.Value == "'TEMPERATURE'");
            // The PBY slice becomes a surface numbered 1, the first slice.
            Assert.Equal(1, objects.OfType<CFDSSurface>().Single().SLCFIndex);
        }

        [Fact]
        public void SliceFileRoundTripAndValueAtAPoint()
        {
            CSlice slice = new CSlice() { Quantity = "TEMPERATURE", ShortName = "temp", Units = "C", I1 = 0, I2 = 2, J1 = 2, J2 = 2, K1 = 0, K2 = 1 };
            slice.setSize(3, 2);
            slice.addFrame(0f);
            slice.addFrame(1f);
            // Element 4 of the six in the frame at 1 s gets 55; the frame at 0 s is left as added.
            slice.getElements()[1f][4].Value = 55f;
            // The file name is expected to give mesh 1 and slice 2 on reading.
            string file = Path.Combine(Path.GetTempPath(), "FireRiskParser", "model_0001_02.sf");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            CSliceFileParser parser = new CSliceFileParser();
            parser.writeFile(file, slice);

            CSlice read = parser.readFile(file);
            Assert.Equal("TEMPERATURE", read.Quantity);
            Assert.Equal("PBY", read.getAxisName());
            Assert.Equal(1, read.MeshIndex);
            Assert.Equal(2, read.SliceIndex);
            Assert.Equal(2, read.getElements().Count);
            Dictionary<float, float> values = new Dictionary<float, float>();
            // Fills values keyed by frame time. The point given is expected to fall on element 4,
            // so time 1 maps to 55.
            read.getValues(1.5, 0, 1.5, values);
            Assert.Equal(55f, values[1f]);

            CSlice smv = new CSlice();
            // The number after SLCF is taken as the mesh index.
            CSliceFileParser.parseSMVFileSliceLine("SLCF     3 # STRUCTURED &     0    10     5     5     0    10", smv, 0);
            Assert.Equal(3, smv.MeshIndex);
        }

        [Fact]
        public void PathfinderResultFiles()
        {
            CParserPF parser = new CParserPF();
            // The first three columns are time and totals, and each further column becomes a room.
            // PersonCount[1] is the row at 1 s, where Room00 holds 3.
            List<CPFRoom> rooms = parser.parse_rooms(Write("pf_rooms.csv", "Time (s),Remaining (Total),Exited (Total),Room00,Room01\n0.0,10,0,5,5\n1.0,8,2,3,5\n"), null);
            Assert.Equal(new[] { "Room00", "Room01" }, rooms.Select(r => r.Name));
            Assert.Equal(3, rooms[0].PersonCount[1].Value);

            // Data start after two header rows and three empty ones. The second header row names
            // the door as floor->door, and the floor part is kept.
            List<CPFDoor> doors = parser.parse_doors(Write("pf_doors.csv",
                "TeciVersion 2,,,Time Step Usage,Width,Total Boundary,Time Step Usage[+X],Queued Occupants\n" +
                ",,,Floor 0->Door00,Floor 0->Door00,Floor 0->Door00,Floor 0->Door00,Floor 0->Door00\n,,,,,,,\n,,,,,,,\n,,,,,,,\n" +
                "0.0,,,1,0.9,2,1,0\n1.0,,,2,0.9,3,2,1\n"), null);
            CPFDoor door = Assert.Single(doors);
            Assert.Equal("Floor 0", door.Floor);

            // Region columns repeat the region name, and the second row names the quantity. At
            // time 0 the region reports density 0.5 and velocity 1.2.
            List<CPFRegion> regions = parser.parse_regions(Write("pf_measurement-regions.csv", "Time (s),Region00,Region00\n,density,velocity\n0.0,0.5,1.2\n"), null);
            double density = 0, velocity = 0;
            Assert.Single(regions).getData(0.0, ref density, ref velocity);
            Assert.Equal(0.5, density);
            Assert.Equal(1.2, velocity);

            CPFPeople people = Assert.Single(parser.parse_occupants(Write("pf_occupants.csv",
                "id,name,exit time(s),active time(s),jam time total(s),jam time max continuous(s)\n0,Occ0,35.5,30.0,4.0,2.0\n"), null));
            Assert.Equal(35.5, people.ExitTime);

            // ToList collects the returned sequence. The spaces around the arrow in the location
            // are expected to be dropped.
            List<CPFOccupantPosition> positions = parser.parse_alloccupants_positions_Coroutine(Write("pf_occupants_detailed.csv",
                "t,id,name,active,x,y,z,v,distance,location,terrain type\n0.0,0,Occ0,1,1.0,2.0,0.0,1.2,0.0,Floor 0 -> Room00,level\n0.5,0,Occ0,1,1.5,2.0,0.0,1.2,0.5,Floor 0 -> Room00,level\n")).ToList();
            Assert.Equal(2, positions.Count);
            Assert.Equal("Floor 0->Room00", positions[1].Location);
            Assert.Equal(1.5f, positions[1].X);

            CPFOccupantParams param = Assert.Single(parser.parse_occupant_params_file(Write("pf_occupant_params.csv",
                "id,name,profile,behavior,maxVel (m/s),shape,occupantRadius (m),geometryRadius (m),height (m),room,x (m),y (m),z (m)\n0,Occ0,Default,Goto,1.19,Disc,0.23,0.23,1.8,Room00,1.0,2.0,0.0\n"), null));
            Assert.Equal("Goto", param.Behavior);
            Assert.Equal(1.19, param.MaxVelMS);

            // The fields run name, first in, last out, a dash, total use and average flow; the
            // dash maps to none of the five checked properties.
            CSummaryResult summary = Assert.Single(parser.parse_summary_file(Write("pf_summary.txt",
                "Пропускная способность дверей\nDoor00\t1.0\t20.0\t-\t10\t0.5\n\n"), null));
            Assert.Equal(new object[] { "Door00", 1.0, 20.0, 10, 0.5 }, new object[] { summary.Name, summary.FirstIn, summary.LastOut, summary.TotalUse, summary.FlowAvg });
        }

        [Fact]
        public void PathfinderGeometrySections()
        {
            // Each bracketed header opens a section whose entries are keyed by index; the json
            // section holds the density regions.
            string file = Write("pf_geometry.txt",
                "[version]\n13\n" +
                "[floors]\n0: \"Floor 0\" 0.0\n" +
                "[nodes]\n0: Room00 0 0 0 \"Floor 0->Room00\"\n" +
                "[verts]\n0: 0.0 0.0 0.0\n1: 1.0 0.0 0.0\n" +
                "[edges]\n0: door 1 0 1\n1: wall 0 0 1\n" +
                "[doors]\n0: 1 0.9 0 -1\n" +
                "[stairs]\n0: 5 0.18 0.28\n" +
                "[curves]\n0: {\"val\":\"1.19 m/s\",\"type\":\"constant\"}\n" +
                "[behaviors]\n0: {\"name\":\"Goto\",\"script\":\"wait 5;goto room 0,1;report_refuge_reached\"}\n" +
                "[profiles]\n0: {\"OccProfile.NAME\":\"Default\",\"OccProfile.MAXVEL\":0,\"OccProfile.SHAPE\":0,\"OccProfile.COLOR\":[0.5,0.25,1.0,1.0]}\n" +
                "[occshapes]\n0: type=polygon 4 0 0 0 1 0 0 1 1 0 0 1 0, diameter=0.5\n" +
                "[occupants]\n1: {\"name\":\"Occ0\",\"profile\":0,\"behavior\":0}\n" +
                "[json]\n{\"density-regions\":{\"name\":\"R0\",\"min\":\"(0,0,0)\",\"max\":\"(1,2,3)\"}}\n");
            CParserPF parser = new CParserPF();
            Assert.Equal("Floor 0", Assert.Single(parser.parse_common_floors(file)).Name);
            Assert.Equal("Room00", Assert.Single(parser.parse_common_nodes(file)).Name);
            Assert.Equal(1.0, parser.parse_common_vertexes(file)[1].X);
            // Of the two edge lines, only one is expected back.
            CPFEdge edge = Assert.Single(parser.parse_common_edges(file));
            Assert.Equal(1, edge.Vertex2Index);
            Assert.Equal(0.9, Assert.Single(parser.parse_common_doornodes(file)).Width);
            Assert.Equal(0.28, Assert.Single(parser.parse_common_stairs(file)).TreadRun);
            // The curve value is read from "1.19 m/s" without its unit.
            Assert.Equal(1.19, parser.parse_common_curves(file)[0].Value);
            CPFBehavior behavior = parser.parse_common_behavior(file)[0];
            // The script "wait 5;goto room 0,1;..." gives wait index 5 and safety zones 0 and 1.
            Assert.Equal(5, behavior.WaitTimeIndex);
            Assert.Equal(new[] { 0, 1 }, behavior.SafetyZones);
            Assert.Equal("Default", parser.parse_common_profiles_2019_3_1210_or_Newer(file)[0].Name);
            // The area is that of a disc of diameter 0.5, π·0.25² ≈ 0.196, not that of the
            // unit-square polygon.
            Assert.Equal(System.Math.PI * 0.25 * 0.25, parser.parse_common_occshapes_2019_3_1210_or_Newer(file)[0].getSquare(), 6);
            // The occupant keyed 1 in the file is expected with Index 0.
            Assert.Equal(0, Assert.Single(parser.parse_common_occupants_json(file)).Index);
            CPFRegion region = Assert.Single(parser.parse_common_regions(file));
            // The max corner comes from the "(1,2,3)" string of the region.
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { region.MaxX, region.MaxY, region.MaxZ });
        }
    }
}
