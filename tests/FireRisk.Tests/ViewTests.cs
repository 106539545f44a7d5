/*
 * Exercises view logic that runs without the WPF runtime, creating objects through TestProgram's
 * query path on a scenario from RiskModelTests. The first test sorts CTreeItem lists with
 * rskTreeNodeObjectComparer and checks three orders. A door linked to Room00 comes before an
 * unlinked one. Surfaces sort by SurfacePosition, with the tied pair here ending in name order.
 * Scenarios come ahead of the point manager. The second test builds the incident view's nested row
 * and door records by reflection and checks each row's ConditionalProbability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using rsk.Objects;
using rsk.Views;
using telrara.Objects;
using telrara.Utils.Tree;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// What of the views runs without WPF: the object tree's order and the fire-door variant rows.
    /// </summary>
    public class ViewTests
    {
        /// <summary>
        /// Uses one string as both the object's name and the tree header, so assertions on Header
        /// also match the object names.
        /// </summary>
        private static CTreeItem Item(IObject obj, string name)
        {
            obj.setName(name);
            return new CTreeItem(name, obj);
        }

        [Fact]
        public void TreeSortsExitDoorsFirstSurfacesByPositionOrderedObjectsByOrder()
        {
            IScenario scenario = RiskModelTests.NewScenario();
            IObject door = TestProgram.Create("rskPFDoor");
            IObject exit = TestProgram.Create("rskPFDoor");
            // Only this door gets a linked room, and it is expected first even though its header,
            // B, sorts after A.
            exit.setPropertyValue("LinkedRoomName1", "Room00");
            List<CTreeItem> doors = new List<CTreeItem>() { Item(door, "A"), Item(exit, "B") };
            doors.Sort(new rskTreeNodeObjectComparer());
            Assert.Equal(new[] { "B", "A" }, doors.Select(i => i.Header));

            IFDSSurface high = (IFDSSurface)TestProgram.Create("rskFDSSurface");
            IFDSSurface low = (IFDSSurface)TestProgram.Create("rskFDSSurface");
            IFDSSurface lowToo = (IFDSSurface)TestProgram.Create("rskFDSSurface");
            high.SurfacePosition = 2;
            low.SurfacePosition = 1;
            lowToo.SurfacePosition = 1;
            // The items are added out of order, with high first and the tied pair as C before B,
            // so the expected B, C, A shows both the position order and the tie result.
            List<CTreeItem> surfaces = new List<CTreeItem>() { Item(high, "A"), Item(lowToo, "C"), Item(low, "B") };
            surfaces.Sort(new rskTreeNodeObjectComparer());
            Assert.Equal(new[] { "B", "C", "A" }, surfaces.Select(i => i.Header));

            // Scenarios are ordered objects: by Order before the unordered point manager.
            IScenario second = (IScenario)RiskModelTests.CreateChain(scenario.getParent(), "rskScenario")[0];
            // The headers are chosen so that plain header order would give A, Y, Z. The expected
            // Y, Z, A instead puts the scenario before the second one created under the same
            // parent, and the point manager last.
            List<CTreeItem> others = new List<CTreeItem>() { Item(scenario.getChild<IPointManager>(), "A"), Item(second, "Z"), Item(scenario, "Y") };
            others.Sort(new rskTreeNodeObjectComparer());
            Assert.Equal(new[] { "Y", "Z", "A" }, others.Select(i => i.Header));
        }

        [Fact]
        public void VariantRowProbabilityIsTheProductOfItsDoorStates()
        {
            RiskModelTests.NewScenario();
            rskFireDoorsCompositeScenario variant = (rskFireDoorsCompositeScenario)TestProgram.Create("rskFireDoorsCompositeScenario");
            variant.FireDoor = telrara.Buses.LocalizerBus.getL("2_Door");

            // The rows as the variants grid builds them: row t, door d at slot t * 2 + d.
            Type rowType = typeof(rskTreeNodeObjectComparer).Assembly.GetType("rsk.Views.CIncidentsModelView+CIncidentViewModel");
            Type doorType = typeof(rskTreeNodeObjectComparer).Assembly.GetType("rsk.Views.CIncidentsModelView+CDoorDataRecord");
            List<double> rows = new List<double>();
            for (int t = 0; t < 4; t++)
            {
                object row = Activator.CreateInstance(rowType);
                IList rowDoors = (IList)rowType.GetProperty("Doors").GetValue(row);
                for (int d = 0; d < 2; d++)
                {
                    object door = Activator.CreateInstance(doorType);
                    doorType.GetProperty("Variant").SetValue(door, variant);
                    // t * 2 + d numbers the doors 0 to 7 across the rows, so row 2 holds indices 4
                    // and 5.
                    doorType.GetProperty("Index").SetValue(door, t * 2 + d);
                    rowDoors.Add(door);
                }
                // Each row is read after both its doors are added. For example, 0.3 × 0.7 gives
                // 0.21, and the expected values 0.09 + 0.21 + 0.21 + 0.49 sum to 1. Rounding to 12
                // places removes floating-point tails before comparing.
                rows.Add((double)rowType.GetProperty("ConditionalProbability").GetValue(row));
            }
            // Each door is open (0.3) or closed (0.7); the four rows share the whole probability.
            Assert.Equal(new[] { 0.09, 0.21, 0.21, 0.49 }, rows.Select(p => Math.Round(p, 12)));
        }
    }
}
