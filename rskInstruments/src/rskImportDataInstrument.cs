/*
 * Runs a data import for the object selected in the tree and then refreshes the data that depends
 * on it. select first settles the import kind and stores it. The kind is either fixed by a
 * subclass or, for the unnamed base instance, read back from the "LastImportDataName" config
 * entry. select then broadcasts UPDATE_ALL_VIEWS, which the unnamed instance handles by swapping
 * its button icon. Next it dispatches on the selected object's type: surface nodes get
 * QT_IMPORT_SURFACE_DATA after a QT_SURFACE_IMPORT_AVAILABLE check, and floor screenshots get
 * QT_CURRENT_DATABASE_DEPENDENT. Scenario managers, calculations and scenarios get
 * QT_RECALC_SINGLE_SCENARIO, and only that path goes on to device display, optional surface import
 * and per-scenario element import under a progress bar.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using telrara;
using telrara.Instruments;
using telrara.Objects;
using telrara.Executors;
using telrara.Buses;

using rsk.Objects;
using telrara.Helpers;
using telrara.Controls;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Linq;

namespace rsk.Instruments
{
    /// <summary>
    /// Shared import command; subclasses set ImportDataName to "All", "VELBELIA" or "Evacuation", and
    /// the unnamed base instance instead follows the last used kind.
    /// </summary>
    public class rskImportDataInstrumentBase : CPushButtonInstrument
    {
        /// <summary>
        /// Empty marks the unnamed instance. Subclasses assign it before calling base initialize,
        /// so the subscription check in initialize already sees their value.
        /// </summary>
        protected string ImportDataName = "";

        public override void initialize()
        {
            base.initialize();

            setCheckCursor(true);
            addComponentName("mnuImportData");
            addComponentName("btnImportData");
            setToolTip("ImportData");
            setHotKeyToolTip("Ctrl+I");
            // Only the unnamed instance listens for view updates, because UpdateIcon leaves named
            // instances untouched.
            if (String.IsNullOrEmpty(ImportDataName))
            {
                MessageBus.subscribeToMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS, onUpdateAllViews);
            }
        }

        /// <summary>
        /// Runs on every UPDATE_ALL_VIEWS, including the one that select sends itself.
        /// </summary>
        private void onUpdateAllViews(object obj)
        {
            UpdateIcon();
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Rebuilds the button image from the current import kind. WPF objects may only be touched
        /// on the UI thread, so a call from another thread re-enters through a blocking main-thread
        /// dispatch and then returns.
        /// </summary>
        private void UpdateIcon()
        {
            if (!ThreadHelper.IsMainThread())
            {
                ThreadHelper.RunInMainThreadWait(() => UpdateIcon());
                return;
            }

            // Named instances keep the icon their button was given. Without a linked button there
            // is nothing to update.
            if ((_linkedButton == null) || (!string.IsNullOrEmpty(ImportDataName)))
                return;

            var curName = GetGoodImportDataName();
            // Relies on the button content being a StackPanel whose first child is the Image.
            var img = (_linkedButton.Content as StackPanel)?.Children[0] as Image;
            var bi = new BitmapImage();
            bi.BeginInit();
            // For example, a stored "Evacuation" selects ImportEvacuationData.png, while "All" or
            // any unrecognized value falls through to ImportData.png.
            switch (curName)
            {
                case "VELBELIA":
                    bi.UriSource = new Uri("pack://application:,,,/FireRisk;component/Images/ImportFireData.png");
                    break;

                case "Evacuation":
                    bi.UriSource = new Uri("pack://application:,,,/FireRisk;component/Images/ImportEvacuationData.png");
                    break;

                default:
                    bi.UriSource = new Uri("pack://application:,,,/FireRisk;component/Images/ImportData.png");
                    break;
            }

            bi.EndInit();
            img.Source = bi;
        }

        /// <summary>
        /// Named instances record their kind as the last used one, while the unnamed one reads it
        /// back; anything other than "VELBELIA" or "Evacuation" is normalized to "All".
        /// </summary>
        private string GetGoodImportDataName()
        {
            // Starts from the instance's own kind. For the unnamed instance this is empty until
            // the config read replaces it.
            string curName = ImportDataName;

            // Config failures are swallowed. The unnamed instance then keeps an empty name, which
            // the check below turns into "All".
            try
            {
                if (String.IsNullOrEmpty(ImportDataName))
                {
                    curName = ConfigBus.getParameter<string>("LastImportDataName", "All");
                }
                else
                {
                    ConfigBus.setParameter("LastImportDataName", ImportDataName);
                }
            }
            catch
            {;}

            // Example: a stored value "Other", or an empty one, yields "All", while "VELBELIA"
            // passes through unchanged.
            if ((curName != "VELBELIA") && (curName != "Evacuation"))
            {
                curName = "All";
            }

            return curName;
        }

        /// <summary>
        /// The kind is resolved and saved before anything else, so the broadcast below already
        /// reflects it. This happens even when nothing is selected and the method returns early.
        /// </summary>
        public override void select()
        {
            var curName = GetGoodImportDataName();
            // For the unnamed instance this writes back the normalized value, so an unrecognized
            // stored entry becomes "All".
            ConfigBus.setParameter("LastImportDataName", curName);

            // Lets the unnamed instance pick up the kind just used and redraw its icon.
            MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_ALL_VIEWS);

            base.select();

            //получим поверхность
            IObject currentObject = getCurrentObject();

            if (currentObject == null)
                return;

            // Only the recalculation branches set this. The surface and screenshot branches return
            // before the code that reads it.
            CQuery query = null;

            // Importing onto a single surface skips recalculation, device display and the
            // per-scenario element import.
            if (currentObject is IFDSSurface)
            {
                // загрузка данных на поверхность
                var surface = currentObject as IFDSSurface;
                var query1 = new CQuery(Query3Types.QT_SURFACE_IMPORT_AVAILABLE);
                MessageBus.sendQuery(query1);

                // The availability handler writes "Result"; when it is false, nothing is imported.
                if (!query1.getParameter<bool>("Result")) return;

                var query2 = new CQuery(Query2Types.QT_IMPORT_SURFACE_DATA);
                query2.setParameter("Surface", surface);
                MessageBus.sendQuery(query2);
                return;
            }
            else if (currentObject is IFDS3DSurface)
            {
                // загрузка данных на поверхность
                var surface = currentObject as IFDS3DSurface;
                var query1 = new CQuery(Query3Types.QT_SURFACE_IMPORT_AVAILABLE);
                MessageBus.sendQuery(query1);

                if (!query1.getParameter<bool>("Result")) return;

                var query2 = new CQuery(Query2Types.QT_IMPORT_SURFACE_DATA);
                query2.setParameter("Surface", surface);
                MessageBus.sendQuery(query2);
                return;
            }
            else if ((currentObject is IFDSSurfaceGroup && currentObject.getParent() is IFDSSurfaceManager) || currentObject is IFDSSurfaceManager)
            {
                // загрузка данных на все поверхности FDSSurface

                var query1 = new CQuery(Query3Types.QT_SURFACE_IMPORT_AVAILABLE);
                MessageBus.sendQuery(query1);

                if (!query1.getParameter<bool>("Result")) return;

                var surfaceList = new List<IFDSSurface>();
                // Gathers every IFDSSurface below the selection. Both group branches pass
                // "Surfaces" as a List<IFDSObject>, so the list is copied into that element type.
                currentObject.getAllChildsCast<IFDSSurface>(surfaceList);

                var query2 = new CQuery(Query2Types.QT_IMPORT_SURFACE_DATA);
                query2.setParameter("Surfaces", new List<IFDSObject>(surfaceList));
                MessageBus.sendQuery(query2);
                return;
            }
            else if ((currentObject is IFDSSurfaceGroup && currentObject.getParent() is IFDS3DSurfaceManager) || currentObject is IFDS3DSurfaceManager)
            {
                // загрузка данных на все поверхности FDS3DSurface

                var query1 = new CQuery(Query3Types.QT_SURFACE_IMPORT_AVAILABLE);
                MessageBus.sendQuery(query1);

                if (!query1.getParameter<bool>("Result")) return;

                List<IFDSObject> surfaces = new List<IFDSObject>();
                var dddSurfaceList = new List<IFDS3DSurface>();
                currentObject.getAllChildsCast<IFDS3DSurface>(dddSurfaceList);
                // Moves each 3D surface into the IFDSObject list one element at a time.
                dddSurfaceList.ForEach(obj => surfaces.Add(obj));

                var query2 = new CQuery(Query2Types.QT_IMPORT_SURFACE_DATA);
                query2.setParameter("Surfaces", surfaces);
                MessageBus.sendQuery(query2);
                return;
            }
            else if (currentObject is IPFFloorScreenshot)
            {
                // Screenshots need no availability check and are handed over as they are.
                var query2 = new CQuery(Query2Types.QT_CURRENT_DATABASE_DEPENDENT);
                query2.setParameter("Object", currentObject);
                MessageBus.sendQuery(query2);
                return;
            }
            else if (currentObject is IPFFloorScreenshotManager)
            {
                var query2 = new CQuery(Query2Types.QT_CURRENT_DATABASE_DEPENDENT);
                // For the manager node, the owning scenario is sent instead of the manager itself.
                query2.setParameter("Object", currentObject.getObject<IScenario>());
                MessageBus.sendQuery(query2);
                return;
            }
            else if (currentObject is IScenarioManager)
            {
                var scenManager = currentObject.getObjectCast<IScenarioManager>();

                if (scenManager == null)
                    return;

                // This recalculation carries only the import kind, with no "Scenario" parameter.
                query = new CQuery(Query2Types.QT_RECALC_SINGLE_SCENARIO);
                query.setParameter("ImportDataName", curName);
                MessageBus.sendQuery(query);
            }
            else if (currentObject is ICalculation)
            {
                var scenManagers = new List<IScenarioManager>();
                currentObject.getAllChildsCast<IScenarioManager>(scenManagers);

                // A calculation with no scenario manager beneath it ends the method without
                // importing anything.
                if (scenManagers.FirstOrDefault() == null)
                    return;

                // When automatic slice import is on, the availability query is sent ahead of
                // recalculation and its reply is not read. The reply that gates the surface import
                // is read further down.
                if (ConfigBus.getParameter<bool>("IsImportSlicesAutomatically", false))
                {
                    // обновления данных поверхностей производится после вычислений!
                    MessageBus.sendQuery(new CQuery(Query3Types.QT_SURFACE_IMPORT_AVAILABLE));
                }

                query = new CQuery(Query2Types.QT_RECALC_SINGLE_SCENARIO);
                query.setParameter("ImportDataName", curName);
                MessageBus.sendQuery(query);
            }
            else
            {
                // Any other node is accepted if getObjectCast resolves it to a scenario; otherwise
                // the method ends.
                var scenario = currentObject.getObjectCast<IScenario>();
                if (scenario == null)
                    return;

                if (ConfigBus.getParameter<bool>("IsImportSlicesAutomatically", false))
                {
                    // обновления данных поверхностей производится после вычислений!
                    MessageBus.sendQuery(new CQuery(Query3Types.QT_SURFACE_IMPORT_AVAILABLE));
                }

                query = new CQuery(Query2Types.QT_RECALC_SINGLE_SCENARIO);
                query.setParameter("Scenario", scenario);
                // Unlike the manager and calculation branches, this one names the scenario
                // explicitly.
                query.setParameter("ImportDataName", curName);
                MessageBus.sendQuery(query);
            }

            // The recalculation handler may attach "FDSDevicesWithSETPOINT" to the query. When it
            // does, those devices go on to QT_SHOW_HIDDEN_FDS_DEVICES, together with the scenario
            // if the query carried one.
            if (query != null && query.isParameterExists("FDSDevicesWithSETPOINT"))
            {
                var queryDEV = new CQuery(Query3Types.QT_SHOW_HIDDEN_FDS_DEVICES);
                if (query.isParameterExists("Scenario"))
                    queryDEV.setParameter("Scenario", query.getParameter<IScenario>("Scenario"));
                queryDEV.setParameter("FDSDevicesWithSETPOINT", query.getParameter<List<IFDSDevice>>("FDSDevicesWithSETPOINT"));
                MessageBus.sendQuery(queryDEV);
            }

            //обновляем данные на поверхностях
            //фильтруем FDSSurface

            List<IScenario> scenarios = new List<IScenario>();

            // Builds the scenario list for the follow-up steps: the selection's scenario if it has
            // one, otherwise every scenario under its calculation. If neither resolves, the list
            // stays empty and both loops below do nothing.
            var parent = currentObject.getObjectCast<IScenario>();
            if (parent == null)
                parent = currentObject.getObjectCast<IScenario>();
            if (parent != null)
                scenarios.Add(parent);
            else
            {
                var calculation = currentObject.getObjectCast<ICalculation>();

                if (calculation != null)
                    calculation.getAllChildsCast<IScenario>(scenarios);
            }

            // The setting is read again here, separately from the check made before recalculation.
            if (ConfigBus.getParameter<bool>("IsImportSlicesAutomatically", false))
            {
                var queryImport = new CQuery(Query3Types.QT_SURFACE_IMPORT_AVAILABLE);
                MessageBus.sendQuery(queryImport);

                // For each scenario, 2D surfaces that are IRiskField, IPossibilityField or
                // IPeopleDestinationField are left out, while every 3D surface is included. Each
                // scenario gets its own import query.
                if (queryImport.getParameter<bool>("Result"))
                {
                    foreach (var scenario in scenarios)
                    {
                        List<IFDSObject> surfaces = new List<IFDSObject>();
                        var surfaceList = new List<IFDSSurface>();
                        scenario.getAllChildsCast<IFDSSurface>(surfaceList);
                        var dddSurfaceList = new List<IFDS3DSurface>();
                        scenario.getAllChildsCast<IFDS3DSurface>(dddSurfaceList);
                        surfaceList.ForEach(obj => { if (!(obj is IRiskField || obj is IPossibilityField || obj is IPeopleDestinationField)) { surfaces.Add(obj); } });
                        dddSurfaceList.ForEach(obj => surfaces.Add(obj));
                        var query2 = new CQuery(Query2Types.QT_IMPORT_SURFACE_DATA);
                        query2.setParameter("Surfaces", surfaces);
                        MessageBus.sendQuery(query2);
                    }
                }
            }

            // The progress bar spans one step per scenario. A single query object is reused, with
            // only "Scenario" overwritten before each send, and the helper is disposed when the
            // loop ends.
            using (var progressBar = new ProgressBarHelper(scenarios.Count()))
            {
                var q = new CQuery(Query3Types.QT_IMPORT_PYROSIM_ELEMENTS, "ProgressBarHelper", progressBar);
                q.setParameter("IsOpenCvSharpExternDLLOneShow", true);
                q.setParameter("IsDebugPeopleControl", true);
                foreach (var scenario in scenarios)
                {
                    q.setParameter("Scenario", scenario);
                    MessageBus.sendQuery(q);
                    progressBar.Step();
                }
            }
        }

        /// <summary>
        /// Prefers the enclosing scenario manager over the calculation; an object under neither
        /// yields null.
        /// </summary>
        protected override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;

            IObject scenarioManager = obj.getObject<IScenarioManager>();
            IObject calculation = obj.getObject<ICalculation>();

            if (scenarioManager != null)
            {
                return scenarioManager;
            }
            if (calculation != null)
            {
                return calculation;
            }

            return null;
        }
    }

    /// <summary>
    /// Fixed "All" variant. ImportDataName is set before base initialize, so this variant never
    /// subscribes to view updates and its icon is left alone.
    /// </summary>
    public class rskImportDataInstrument : rskImportDataInstrumentBase
    {
        public override void initialize()
        {
            ImportDataName = "All";
            base.initialize();
            ResetcomponentNames();
            addComponentName("mnuImportData");
            addComponentName("bmnuImportData");
            setToolTip("ImportData");
            setHotKeyToolTip(string.Empty);
        }
    }

    /// <summary>
    /// Same as the import command, limited to VELBELIA data.
    /// </summary>
    public class rskImportVELBELIADataInstrument : rskImportDataInstrumentBase
    {
        /// <summary>
        /// Same setup as the "All" variant, but with the kind fixed to "VELBELIA" and its own menu
        /// names.
        /// </summary>
        public override void initialize()
        {
            ImportDataName = "VELBELIA";
            base.initialize();
            ResetcomponentNames();
            addComponentName("mnuImportVELBELIAData");
            addComponentName("bmnuImportVELBELIAData");
            setToolTip("ImportVELBELIAData");
            setHotKeyToolTip(string.Empty);
        }
    }

    /// <summary>
    /// Fixed "Evacuation" variant. Selecting it also records "Evacuation" as the kind the unnamed
    /// instance shows next.
    /// </summary>
    public class rskImportEvacuationDataInstrument : rskImportDataInstrumentBase
    {
        public override void initialize()
        {
            ImportDataName = "Evacuation";
            base.initialize();
            ResetcomponentNames();
            addComponentName("mnuImportEvacuationData");
            addComponentName("bmnuImportEvacuationData");
            setToolTip("ImportEvacuationData");
            setHotKeyToolTip(string.Empty);
        }
    }
}
