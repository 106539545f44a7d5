/*
 * Creates a new scenario object. It registers the classes this tool may create, binds itself to
 * the btnAddScenario control, and attaches created objects under the first scenario manager in the
 * model. After creation it refreshes views, makes the first new object current and asks the bus to
 * run the new-scenario command.
 */
using System.Collections.Generic;
using System.Linq;

using telrara.Objects;
using telrara.Instruments;
using telrara.Buses;
using telrara.Executors;
using Microsoft.Win32;
using rsk.Objects;

namespace rsk.Instruments
{
    public class rskAddScenarioInstrument : CCreateObjectInstrument
    {
        public override void initialize()
        {
            base.initialize();
            // Thirty-five class names are registered with the base instrument: the scenario first,
            // then its managers, fields, charts and report parts. Supporting another scenario
            // component type means adding its class name to this list.
            addClassName("rskScenario");
            addClassName("rskImportObjectsManager");
            addClassName("rskImportFDSObjectManager");
            addClassName("rskFDSDeviceManager");
            addClassName("rskFDSSurfaceManager");
            addClassName("rskFDS3DSurfaceManager");
            addClassName("rskFDSGeometryManager");
            addClassName("rskFDSBoundingSurfacesManager");
            addClassName("rskPFObjectsManager");
            addClassName("rskPFDoorManager");
            addClassName("rskPFRoomManager");
            addClassName("rskPFFloorManager");
            addClassName("rskPFFloorScreenshotManager");
            addClassName("rskPFPeopleManager");
            addClassName("rskPFRegionManager");
            addClassName("rskPFNodeManager");
            addClassName("rskPFProfileManager");
            addClassName("rskPFBehaviorManager");
            addClassName("rskPFStairManager");
            addClassName("rskPFRampManager");
            addClassName("rskEvacuationStartTimeDetect");
            addClassName("rskFireLoading");
            addClassName("rskPointManager");
            addClassName("rskPossibilityField");
            addClassName("rskRiskField");
            addClassName("rskChartManager");            
            addClassName("rskVELBELIAChartManager");
            addClassName("rskEvacuationChartManager");
            addClassName("rskScenarioReport");
            addClassName("rskReportChartManager");
            addClassName("rskReportImageManager");
            addClassName("rskReportExternImageManager");
            addClassName("rskReportExternImagesEvac");
            addClassName("rskReportExternImagesVELBELIA");
            addClassName("rskScenarioRoomManager");

            addComponentName("btnAddScenario");

            setToolTip("AddScenario");
            setHotKeyToolTip("Ctrl+F");
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Maps a candidate parent to its IScenarioManager view. A null input yields null rather
        /// than an exception.
        /// </summary>
        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            return obj.getObject<IScenarioManager>();
        }

        /// <summary>
        /// When no explicit parent is given, the first IScenarioManager in the model is used, so
        /// with several managers a new scenario always goes under the first one found.
        /// </summary>
        protected override IObject findParent()
        {
            return _model.getFirstObject<IScenarioManager>();
        }

        protected override void AfterAllObjectsCreated(List<IObject> objects)
        {
            // Views refresh and the first created object becomes current only when at least one
            // object was created. A null or empty list skips both steps.
            if (objects != null && objects.Count > 0)
            {
                MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);
                setCurrentObject(objects.First());
            }

            // This is sent even when nothing was created, so the new-scenario command runs after
            // every creation attempt that reaches this hook.
            MessageBus.sendQuery((int)CommandType.ExecNewScenario);
        }
    }
}
