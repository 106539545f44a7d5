/*
 * Drives framework jobs through TestProgram. Objects are created by class name and removed from
 * the model. Data records are stored, read, thresholded, copied and removed per section by
 * numbered queries. The project opener's private version check is called directly.
 */
using System.Collections.Generic;
using System.Reflection;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// The framework's jobs, through executors loaded from the module folder as the program loads them.
    /// </summary>
    public class FrameworkTests
    {
        /// <summary>
        /// Builds a record of parameter T; the tests vary only source, tag, time and value.
        /// </summary>
        private static CDataRecord Record(string source, string tag, double time, double value)
        {
            return new CDataRecord() { SourceID = source, Tag = tag, RelativeTime = time, Value = value, ParameterName = "T" };
        }

        [Fact]
        public void CreateObjectByClassName()
        {
            IObject group = TestProgram.Create("CGroupObject");
            Assert.NotNull(group);
            Assert.Contains(group, TestProgram.Model.getAllObjects());
            // An unknown class name yields null rather than an exception.
            Assert.Null(TestProgram.Create("NoSuchClass"));
        }

        [Fact]
        public void DeletingAnObjectRemovesItsChildren()
        {
            // Query 13's executor asks through a MessageBox (WPF), so its model step is run here.
            IObject parent = TestProgram.Create("CGroupObject");
            IObject child = TestProgram.Create("CGroupObject", parent);
            IObject other = TestProgram.Create("CGroupObject");
            // Removing the parent must take its child along but leave the unrelated object.
            TestProgram.Model.removeObject(parent);
            List<IObject> objects = TestProgram.Model.getAllObjects();
            Assert.DoesNotContain(parent, objects);
            Assert.DoesNotContain(child, objects);
            Assert.Contains(other, objects);
        }

        [Fact]
        public void DataRecordsAddReadThresholdRemoveAndCopy()
        {
            TestProgram.Send(10);
            List<IDataRecord> records = new List<IDataRecord>() { Record("D1", "FDS", 0, 20), Record("D1", "FDS", 10, 70), Record("D1", "FDS", 20, 50), Record("D2", "PF", 5, 1) };
            // Query 7 stores the four records under section S: three from source D1 tagged FDS,
            // one from D2 tagged PF.
            TestProgram.Send(7, "SectionId", "S", "DataRecords", records);

            List<IDataRecord> d1 = TestProgram.Send(8, "SectionId", "S", "SourceId", "D1").getParameter<List<IDataRecord>>("DataRecords");
            Assert.Equal(3, d1.Count);
            Assert.True(TestProgram.Send(9, "SectionId", "S", "SourceId", "D2").getParameter<bool>("IsExistRecords"));

            // D1 holds 20, 70 and 50 at 0, 10 and 20 s. The first value above 60 is 70 at 10 s,
            // and the last record time, 20, comes back as MaxCalculationTime.
            CQuery greater = TestProgram.Send(19, "SectionId", "S", "SourceId", "D1", "Value", 60.0);
            Assert.Equal(10.0, greater.getParameter<double>("RelativeTime"));
            Assert.Equal(20.0, greater.getParameter<double>("MaxCalculationTime"));
            // Query 20 with 30 is expected to give 0, the time of the first record, whose 20 lies
            // below 30.
            Assert.Equal(0.0, TestProgram.Send(20, "SectionId", "S", "SourceId", "D1", "Value", 30.0).getParameter<double>("RelativeTime"));
            // No D1 value reaches 100, so the time is NaN.
            Assert.True(double.IsNaN(TestProgram.Send(19, "SectionId", "S", "SourceId", "D1", "Value", 100.0).getParameter<double>("RelativeTime")));

            // Section S is copied to C before S loses its FDS records, so C keeps all three D1
            // records while S keeps only the PF one of D2.
            TestProgram.Send(26, "SourceSectionId", "S", "DestinationSectionId", "C");
            TestProgram.Send(28, "SectionId", "S", "Tag", "FDS");
            Assert.Empty(TestProgram.Send(8, "SectionId", "S", "SourceId", "D1").getParameter<List<IDataRecord>>("DataRecords"));
            Assert.Single(TestProgram.Send(8, "SectionId", "S", "SourceId", "D2").getParameter<List<IDataRecord>>("DataRecords"));
            Assert.Equal(3, TestProgram.Send(8, "SectionId", "C", "SourceId", "D1").getParameter<List<IDataRecord>>("DataRecords").Count);

            // With an empty tag, the FDS records of D1 in C are expected to go too.
            TestProgram.Send(28, "SectionId", "C", "Tag", "");
            Assert.False(TestProgram.Send(9, "SectionId", "C", "SourceId", "D1").getParameter<bool>("IsExistRecords"));
        }

        [Fact]
        public void OpenRefusesAManifestThatNeedsANewerProgram()
        {
            TestProgram.Start();
            MethodInfo check = typeof(telraraProjectRoutinsExecutor).GetMethod("checkProgramVersion", BindingFlags.NonPublic | BindingFlags.Instance);
            telraraProjectRoutinsExecutor executor = new telraraProjectRoutinsExecutor();
            // Reached by reflection since the method is private. A minimum of 1.51 or 2.0 is
            // refused and 1.50 accepted, which brackets the program's own version.
            Assert.False((bool)check.Invoke(executor, new object[] { new Dictionary<string, string>() { { "MinProgramVersion", "1.51" } } }));
            Assert.False((bool)check.Invoke(executor, new object[] { new Dictionary<string, string>() { { "MinProgramVersion", "2.0" } } }));
            Assert.True((bool)check.Invoke(executor, new object[] { new Dictionary<string, string>() { { "MinProgramVersion", "1.50" } } }));
        }
    }
}
