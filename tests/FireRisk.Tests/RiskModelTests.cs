using System;
using System.Collections.Generic;
using System.Linq;
using rsk.Objects;
using telrara.Objects;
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
            Assert.Same(calculation, ((IObject)scenario).getObjectCast<ICalculation>());
            Assert.NotNull(scenario.getChildCast<IPointManager>());
            Assert.NotNull(scenario.getChild<IPFObjectsManager>().getChildCast<IPFPeopleManager>());
            Assert.Same(scenario, ((IObject)scenario).getChildCast<IEvacuationStartTimeDetect>().getObjectCast<IScenario>());
        }

        [Fact]
        public void CommonBuildingsPointAndScenarioRisk()
        {
            IScenario scenario = NewScenario();
            IObject people = TestProgram.Create("rskPFPeople", scenario.getChild<IPFObjectsManager>().getChildCast<IPFPeopleManager>());
            ICalculationPoint point = (ICalculationPoint)CreateChain(scenario.getChild<IPointManager>(), "rskCalculationPoint")[0];
            point.BlockTime = 300;
            point.StartEvacuationTime = 120;
            point.EvacuationTime = 300;
            point.WaitingTime = 0;
            point.updateEvacuationPossibility();
            Assert.Equal(0.999 * (0.8 * 300 - 180) / 120, point.EvacuationPossibility, 12);

            scenario.EvacuationPossibility = point.EvacuationPossibility;
            scenario.calculateRiskValue();
            Assert.Equal(0.04 * 0.5 * (1 - point.EvacuationPossibility), scenario.IndividualRisk, 12);
        }
    }
}
