using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using rsk.Objects;
using telrara.Data;
using telrara.Objects;
using telrara.Project;
using Xunit;

namespace FireRisk.Tests
{
    /// <summary>
    /// The risk model's objects, made by query 1 from their class names as the program makes them.
    /// </summary>
    public class RiskModelTests
    {
        /// <summary>
        /// Creates the classes one after the other, each under the parent its castToParent finds
        /// from the one before, as the create instruments do.
        /// </summary>
        public static List<IObject> CreateChain(IObject current, params string[] classNames)
        {
            List<IObject> created = new List<IObject>();
            foreach (string className in classNames)
            {
                IObject obj = TestProgram.Create(className);
                Assert.True(obj != null, className);
                IObject parent = obj.castToParent(current);
                obj.setParent(parent);
                created.Add(obj);
                current = obj;
            }
            return created;
        }

        /// <summary>
        /// A new project's calculation (common buildings) with one scenario, built as the new
        /// project and the add-scenario instrument build them.
        /// </summary>
        public static IScenario NewScenario()
        {
            TestProgram.Send(3);
            TestProgram.Send(10);
            List<IObject> root = CreateChain(null, "rskCalculation", "rskScenarioManager", "rskRoomManager", "rskPeopleGroupManager");
            return (IScenario)CreateChain(root[1], "rskScenario", "rskImportObjectsManager", "rskPFObjectsManager", "rskPFPeopleManager", "rskEvacuationStartTimeDetect", "rskPointManager")[0];
        }

        [Fact]
        public void NewProjectHoldsTheStartsDefaultObjects()
        {
            IObject old = TestProgram.Create("CGroupObject");
            telrara.Buses.ParameterBus.setParameter("IsModelChanged", true);
            // The last step (query 27) moves the cursor through the main window's Dispatcher.
            TestProgram.SendUpToWpf(2);
            telrara.Model.IModel model = TestProgram.Model;
            Assert.DoesNotContain(old, model.getAllObjects());
            Assert.False(telrara.Buses.ParameterBus.getParameter<bool>("IsModelChanged"));

            IObject calculation = model.getFirstObject<ICalculation>();
            IObject scenarioManager = model.getFirstObject<IScenarioManager>();
            IObject variants = model.getFirstObject<ICompositeScenarioManager>();
            IObject reportManager = model.getFirstObject<IReportManager>();
            Assert.Equal(new IObject[] { null, calculation, scenarioManager, calculation, calculation, null, null, reportManager },
                new[] { calculation, scenarioManager, variants, model.getFirstObject<IRoomManager>(), model.getFirstObject<IPeopleGroupManager>(),
                    model.getFirstObject<IProjectSettings>(), reportManager, model.getFirstObject<IReport>() }.Select(o => o.getParent()));

            // Add variant, with the scenario manager current.
            rsk.Instruments.rskAddVariantInstrument addVariant = new rsk.Instruments.rskAddVariantInstrument() { Model = model };
            addVariant.initialize();
            model.Cursor.Object = scenarioManager;
            addVariant.select();
            Assert.Same(variants, model.getFirstObject<IFireDoorsCompositeScenario>().getParent());
        }

        [Fact]
        public void EveryModelClassIsCreatedByName()
        {
            TestProgram.Start();
            Type[] types;
            try
            {
                types = typeof(rskScenario).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                // Types holding WPF geometry (PresentationCore) do not load here.
                types = e.Types.Where(t => t != null).ToArray();
            }
            foreach (Type type in types.Where(t => typeof(IObject).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType))
            {
                IObject obj;
                try
                {
                    obj = TestProgram.Create(type.Name);
                }
                catch (System.IO.FileNotFoundException e) when (e.FileName.StartsWith("Presentation"))
                {
                    // Its initialize goes through the main window's Dispatcher (WPF).
                    continue;
                }
                Assert.True(obj != null && obj.GetType() == type, type.Name);
            }
        }

        [Fact]
        public void ScenarioChainHangsUnderItsManagers()
        {
            IScenario scenario = NewScenario();
            ICalculation calculation = TestProgram.Model.getFirstObject<ICalculation>() as ICalculation;
            Assert.Same(calculation, scenario.getObjectCast<ICalculation>());
            Assert.NotNull(scenario.getChildCast<IPointManager>());
            Assert.NotNull(scenario.getChild<IPFObjectsManager>().getChildCast<IPFPeopleManager>());
            Assert.Same(scenario, scenario.getChildCast<IEvacuationStartTimeDetect>().getObjectCast<IScenario>());
        }

        [Fact]
        public void CommonBuildingsPointAndScenarioRisk()
        {
            IScenario scenario = NewScenario();
            IObject people = TestProgram.Create("rskPFPeople", scenario.getChild<IPFObjectsManager>().getChildCast<IPFPeopleManager>());
            ICalculationPoint point = (ICalculationPoint)CreateChain(scenario.getChild<IPointManager>(), "rskCalculationPoint")[0];
            point.BlockTime = 300;
            Func<double, double, double, double> pe = (start, evacuation, waiting) =>
            {
                point.StartEvacuationTime = start;
                point.EvacuationTime = evacuation;
                point.WaitingTime = waiting;
                point.updateEvacuationPossibility();
                return point.EvacuationPossibility;
            };
            // Against 0.8 of the 300 s block time: no evacuation time; start and movement within
            // it; movement alone reaching it; a crowd of over 6 minutes; between, the formula.
            Assert.True(double.IsNaN(pe(120, double.NaN, 0)));
            Assert.Equal(0.999, pe(120, 240, 0));
            Assert.Equal(0, pe(120, 360, 0));
            Assert.Equal(0, pe(120, 300, 361));
            Assert.Equal(0.999 * (0.8 * 300 - 180) / 120, pe(120, 300, 0), 12);

            scenario.EvacuationPossibility = point.EvacuationPossibility;
            scenario.calculateRiskValue();
            Assert.Equal(0.04 * 0.5 * (1 - point.EvacuationPossibility), scenario.IndividualRisk, 12);

            // Fire automatics (0.9), and alarm and smoke protection, each with the building's
            // fire-alarm 0.8: Kpz = 1 - (1 - 0.64)(1 - 0.64).
            scenario.Kap = new Dictionary<string, object>() { { "AUPT", true } };
            scenario.Kobn = new Dictionary<string, object>() { { "APS", true } };
            scenario.Ksoue = new Dictionary<string, object>() { { "SOUE", true } };
            scenario.Kpdz = new Dictionary<string, object>() { { "PDZ", true } };
            scenario.calculateRiskValue();
            Assert.Equal(0.04 * 0.1 * 0.5 * (1 - point.EvacuationPossibility) * 0.36 * 0.36, scenario.IndividualRisk, 15);
        }

        [Fact]
        public void EvacuationTimeAtThePointsDoor()
        {
            IScenario scenario = NewScenario();
            IObject pf = scenario.getChild<IPFObjectsManager>();
            IPFDoor door = (IPFDoor)TestProgram.Create("rskPFDoor", pf);
            door.PFName = "Floor 0->Door00";
            door.Width = 2;
            List<IPFPeople> peoples = new List<IPFPeople>();
            foreach (double time in new[] { 30.0, 45 })
            {
                IPFPeople people = (IPFPeople)TestProgram.Create("rskPFPeople", pf.getChildCast<IPFPeopleManager>());
                people.PeopleTravel.Add(time, door);
                people.BehaviorIndex = 0;
                peoples.Add(people);
            }
            ICalculationPoint point = (ICalculationPoint)CreateChain(scenario.getChild<IPointManager>(), "rskCalculationPoint")[0];
            Assert.True(double.IsNaN(rsk.Helpers.TableHelpers.GetEvacuationTime(peoples, point, null, null)));
            point.LinkedDoor = door;
            Assert.Equal(45, rsk.Helpers.TableHelpers.GetEvacuationTime(peoples, point, null, null));


            // The table by behaviour: its start time, then per point "evacuation time (Pe)", then
            // the lowest Pe; 120 + 45 s fits in 0.8 of the 300 s block time.
            IPFBehavior behavior = (IPFBehavior)CreateChain(pf, "rskPFBehaviorManager", "rskPFBehavior")[1];
            behavior.BehaviorIndex = 0;
            behavior.StartEvacuationTime = 120;
            point.BlockTime = 300;
            List<List<string>> table = rsk.Helpers.TableHelpers.MakeTableHeaderPoints(scenario);
            Assert.Equal(new[] { "120", "45 (0.999)", "0.999" }, table[2].Skip(2));

        }

        [Fact]
        public void IndustrialScenarioRoomFromItsPoints()
        {
            IScenario scenario = NewScenario();
            IObject calculation = scenario.getObjectCast<ICalculation>();
            calculation.setPropertyValue("CalculationMethod", telrara.Buses.LocalizerBus.getL("IndustrialBuildings"));
            IRoom room = (IRoom)TestProgram.Create("rskRoom", TestProgram.Model.getFirstObject<IRoomManager>());
            room.IsExitsExists = true;
            // The add-room instrument copies the manager's coefficients; no system is selected.
            room.KdrIndustry = 0.5;
            IScenarioRoom scenarioRoom = (IScenarioRoom)CreateChain(scenario, "rskScenarioRoomManager", "rskScenarioRoom")[1];
            scenarioRoom.LinkedRoom = room;
            TestProgram.Create("rskPFPeople", scenario.getChild<IPFObjectsManager>().getChildCast<IPFPeopleManager>());

            // Movement 140 s after a 60 s start against 0.8 x 240 s; the second point moves for
            // longer than that and gets 0.001.
            List<double> possibilities = new List<double>();
            foreach (double evacuationTime in new[] { 200.0, 300 })
            {
                ICalculationPoint point = (ICalculationPoint)CreateChain(scenario.getChild<IPointManager>(), "rskCalculationPoint")[0];
                point.LinkedRoom = room;
                point.BlockTime = 240;
                point.StartEvacuationTime = 60;
                point.EvacuationTime = evacuationTime;
                point.updateEvacuationPossibility();
                possibilities.Add(point.EvacuationPossibility);
            }
            Assert.Equal(0.999 * (192 - 140) / 60, possibilities[0], 12);
            Assert.Equal(0.001, possibilities[1], 6);

            // Enj from the lowest point Pe and the doors' 0.03; Lnj with D = 1 - (1 - 0.5)(1 - 0).
            scenarioRoom.updateCalculatedProperties();
            double enj = 1 - (1 - possibilities[1]) * (1 - 0.03);
            Assert.Equal(enj, scenarioRoom.EvacuationPossibility, 12);
            Assert.Equal((1 - enj) * (1 - 0.5), scenarioRoom.Lnj, 12);

            // Formulas 7 and 8 with no block time use the calculation time in its place: Z = (0.8 x
            // 100 - 60 - 20) / (0.1 x 60) = 0 for trained staff in the worst case, so Pe is one half.
            ((rskScenario)scenario).CalcEnj = (string)((CStringListProperty)scenario.getProperty("CalcEnj")).ItemsObject[1];
            ICalculationPoint noBlockTime = (ICalculationPoint)CreateChain(scenario.getChild<IPointManager>(), "rskCalculationPoint")[0];
            noBlockTime.BlockTime = double.NaN;
            noBlockTime.CalculationTime = 100;
            Assert.Equal(0.5, noBlockTime.CalculateEvacuationPossibility(20, 80), 2);
        }

        [Fact]
        public void FireDoorVariantRiskWeighsItsScenarios()
        {
            IScenario first = NewScenario();
            IObject scenarioManager = first.getParent();
            IScenario second = (IScenario)CreateChain(scenarioManager, "rskScenario")[0];
            first.EvacuationPossibility = 0.5;
            second.EvacuationPossibility = 0.9;
            rskFireDoorsCompositeScenario variant = (rskFireDoorsCompositeScenario)CreateChain(scenarioManager, "rskCompositeScenarioManager", "rskFireDoorsCompositeScenario")[1];
            variant.FireDoor = telrara.Buses.LocalizerBus.getL("1_Door");
            // The variants view gives one door two slots; an empty slot leaves Q unknown.
            variant.AddScenarioLinked(first);
            variant.AddScenarioLinked(null);
            variant.UpdateQ();
            Assert.True(double.IsNaN(variant.Q));

            // One door: open 0.3 of the time (first scenario), closed 0.7 (second).
            variant.SetScenario(1, second);
            Assert.Equal(0.3, variant.GetProbability(0));
            variant.UpdateQ();
            Assert.Equal(0.3 * 0.04 * 0.5 * 0.5 + 0.7 * 0.04 * 0.5 * 0.1, variant.Q, 12);
        }

        [Fact]
        public void EvacuationStartTimeByClassAndDetector()
        {
            IScenario scenario = NewScenario();
            rskEvacuationStartTimeDetect detect = (rskEvacuationStartTimeDetect)scenario.getChildCast<IEvacuationStartTimeDetect>();
            scenario.setPropertyValue("ClassFPO", "Ф1.1 " + rsk.Data.DataClassesFPO.Values["Ф1.1"]);
            Assert.Equal(360, detect.GetTneSeconds());
            scenario.setPropertyValue("ClassFPO", "Ф2.1 " + rsk.Data.DataClassesFPO.Values["Ф2.1"]);
            Assert.Equal(180, detect.GetTneSeconds());

            // With alarm and warning systems: detection, the detector's inertia, the warning
            // delay and 30 s of preliminary actions, capped by the class limit.
            detect.BuildingIsEquippedAPS_SOUE = true;
            detect.setPropertyValue("DetectorType", telrara.Buses.LocalizerBus.getL("FlameDetector"));
            detect.TimeReachThresholdValue = 30;
            Assert.Equal(30 + 20 + 0 + 30, detect.GetTneSeconds());
            detect.TimeReachThresholdValue = 150;
            Assert.Equal(180, detect.GetTneSeconds());

            // An aspiration detector of class B reads the class B threshold and inertia.
            detect.setPropertyValue("DetectorType", telrara.Buses.LocalizerBus.getL("SmokeAspirationDetector"));
            detect.setPropertyValue("SmokeAspirationDetectorClass", "B");
            Assert.Same(((CCompositeProperty)detect.getProperty("ThresholdValueB_SmokeAspirationDetector")).GetProperties()[0], detect.GetThresholdValueProperty());
            Assert.Same(detect.getProperty("DelayTimeInertiaOfFireDetectionSystemB_SmokeAspirationDetector"), detect.GetTinertProperty());
        }

        /// <summary>
        /// Save, then open. The project executor's save (14, 16) and open (17) name MessageBox and
        /// the file dialogs, which the test host can't compile, so the package is written and read
        /// through the steps they call: the object and data serializers, the package manager, and
        /// queries 24, then 3, 10, 18, 22 and 25.
        /// </summary>
        [Fact]
        public void SavedProjectOpensWithLinksDataAndMigrations()
        {
            IScenario scenario = NewScenario();
            ICalculation calculation = scenario.getObjectCast<ICalculation>();
            // Older projects kept the FPO class, as a short code, on the calculation.
            calculation.ClassFPO = "Ф2.1";
            IObject door = TestProgram.Create("rskPFDoor", scenario.getChild<IPFObjectsManager>());
            door.setName("Door00");
            ICalculationPoint point = (ICalculationPoint)CreateChain(scenario.getChild<IPointManager>(), "rskCalculationPoint")[0];
            point.LinkedDoor = door;
            point.BlockTime = 300;
            // The FDS import sets a vent's fire point through its properties.
            IFDSVent vent = (IFDSVent)TestProgram.Create("rskFDSVent", scenario);
            vent.XYZ_X = 1.5;
            IDataRecord saved = new CDataRecord() { SourceID = "T1", Tag = "FDS", ParameterName = "C", RelativeTime = 1.5, Value = 42.25 };
            TestProgram.Send(7, "SectionId", scenario.getId(), "DataRecords", new List<IDataRecord>() { saved });

            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".rsk");
            ProjectPackageManager package = new ProjectPackageManager();
            using (MemoryStream objects = new MemoryStream())
            {
                new XmlObjectListSerializer().serialize(TestProgram.Model.getAllObjects(), objects, null);
                package.saveToNewPackage(file, "/objects.xml", objects);
            }
            using (MemoryStream data = new MemoryStream())
            {
                new CSVDataSerializer().serialize(TestProgram.Send(24).getParameter<Dictionary<string, List<IDataRecord>>>("Data"), data, null);
                package.saveToPackageReplaceExisting(file, "/data.csv", data);
            }

            TestProgram.Send(3);
            TestProgram.Send(10);
            List<int> progress = new List<int>();
            using (MemoryStream objects = new MemoryStream())
            {
                package.readDataFromPackage(file, "/objects.xml", objects);
                objects.Position = 0;
                new XmlObjectListSerializer().deserialize(objects, progress.Add);
            }
            TestProgram.Send(18);
            TestProgram.Send(22);
            Dictionary<string, List<IDataRecord>> loaded = new Dictionary<string, List<IDataRecord>>();
            using (MemoryStream data = new MemoryStream())
            {
                package.readDataFromPackage(file, "/data.csv", data);
                data.Position = 0;
                new CSVDataSerializer().deserialize(loaded, data, progress.Add);
            }
            TestProgram.Send(25, "Data", loaded);
            File.Delete(file);

            Assert.Equal(100, progress.Last());
            ICalculationPoint loadedPoint = (ICalculationPoint)TestProgram.Model.getAllObjects().Find(o => o.getId() == point.getId());
            Assert.NotSame(point, loadedPoint);
            Assert.Equal(300, loadedPoint.BlockTime);
            Assert.Equal(1.5, ((IFDSVent)TestProgram.Model.getAllObjects().Find(o => o.getId() == vent.getId())).XYZ_X);
            Assert.Same(TestProgram.Model.getAllObjects().Find(o => o.getId() == door.getId()), loadedPoint.LinkedDoor);
            IScenario loadedScenario = loadedPoint.getObjectCast<IScenario>();
            Assert.Equal(scenario.getId(), loadedScenario.getId());
            Assert.Equal("Ф2.1 " + rsk.Data.DataClassesFPO.Values["Ф2.1"], loadedScenario.ClassFPO);
            Assert.Equal(string.Empty, loadedScenario.getObjectCast<ICalculation>().ClassFPO);
            IDataRecord record = Assert.Single(TestProgram.Send(8, "SectionId", loadedScenario.getId(), "SourceId", "T1").getParameter<List<IDataRecord>>("DataRecords"));
            Assert.Equal(new object[] { "FDS", "C", 1.5, 42.25 }, new object[] { record.Tag, record.ParameterName, record.RelativeTime, record.Value });
        }
    }
}
