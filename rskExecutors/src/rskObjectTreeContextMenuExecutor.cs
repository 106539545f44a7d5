/*
 * Fills the object-tree context menu with entries chosen by which interfaces the object under the
 * model cursor implements. execute passes the one registered operation code to
 * createObjectTreeContextMenu. That method clears the ContextMenu taken from the query's "Menu"
 * parameter and refills it through small add* helpers, nearly all of which go through addMenuItem.
 * Most click handlers just send EXECUTE_INSTRUMENT_FUNCTION with an instrument name over
 * MessageBus. The default-value handlers instead copy a manager's settings onto its descendants
 * directly. Handlers that need a target read _model.Cursor.Object when clicked, not when the menu
 * was built.
 */
using Nevron.Presentation;
using rsk.Info;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Info;
using telrara.Objects;
using telrara.Utils;
using Utils = telrara.Utils.Utils;

namespace rsk.Executors
{
    /// <summary>
    /// Keeps no state of its own; every method works from the inherited _model cursor and the menu
    /// passed in the query.
    /// </summary>
    public class rskObjectTreeContextMenuExecutor : CExecutor
    {
        public override void initialize()
        {
            base.initialize();
            // The only operation code this executor registers, and the only case execute acts on;
            // any other code falls through the switch untouched.
            addOperationCode(CodeOperationsRSK.MenuObjectTreeView_ContextMenu);
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override void execute(IQuery query)
        {
            // A null query is ignored, so the menu it would have carried is left as it was.
            if (query == null)
                return;
            switch (query.OperationCode)
            {
                case CodeOperationsRSK.MenuObjectTreeView_ContextMenu:
                    {
                        createObjectTreeContextMenu(query);
                        break;
                    }
            }
        }

        /// <summary>
        /// The checks below are separate ifs, not else-ifs, so an object implementing several
        /// interfaces collects items from every matching block. Menu order follows the order of the
        /// checks, and the generic image item and Delete always come last.
        /// </summary>
        private void createObjectTreeContextMenu(IQuery query)
        {
            var menu = query.getParameter("Menu", (ContextMenu)null);
            // With no "Menu" parameter nothing is built and nothing is cleared.
            if (menu == null)
                return;
            // Clearing happens before the cursor check, so with no selected object the menu ends
            // up empty instead of showing the previous object's items.
            menu.Items.Clear();
            var obj = _model.Cursor.Object;
            if (obj == null)
                return;

            if (obj is IScenario)
                addScenarioItems(menu);
            if (obj is IScenarioManager)
                addScenarioManagerItems(menu);

            if (obj is ICompositeScenarioManager)
			{
                // Unlike most entries, this handler is an inline lambda that sends the instrument
                // name itself rather than going through a named on* method.
                addMenuItem(menu, "AddVariant", (_1, _2) => MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddVariantInstrument"),
                    "pack://application:,,,/FireRisk;component/Images/AddVariant.png");
			}

            // Any of these six manager kinds gets the single "add all charts" entry; the manager's
            // own type does not change the instrument that is sent.
            if(obj is IChartManager || obj is IOFPChartManager || obj is IEvacuationChartManager || obj is IFDSDeviceManager || obj is IPFDoorManager || obj is IPFRegionManager)
                addAllChartsItems(menu);

            // Charts that also implement IEvacuationStartTimeDetect skip the chart and report
            // entries here and instead get the start-time calculation item further down.
            if (obj is IChart && !(obj is IEvacuationStartTimeDetect))
            {
                addDeviceItems(menu);
                addChartItems(menu);
            }

            // A point manager gets both AddPoint and SetDefaultValues; a single point gets
            // AddPoint and DublicatePoint through addPointItems below.
            if (obj is IPointManager)
            {
                addPointManagerItems(menu);
                addSetPointManagerDefaultValuesItems(menu);
            }

            if (obj is ICalculationPoint)
                addPointItems(menu);

            // Rooms and room managers both get AddRoom, but only the manager also gets
            // SetDefaultValues, since that handler needs an IRoomManager.
            if (obj is IRoom || obj is IRoomManager)
                addRoomItems(menu);
            if (obj is IRoomManager)
                addSetRoomDefaultValuesItems(menu);

            if (obj is IPeopleGroup || obj is IPeopleGroupManager)
                addPeopleGroupItems(menu);

            // Group selections only get Rename or chart entries when all members share one known
            // type; addRenameObjects decides which.
            if (obj is CGroupObject)
                addRenameObjects(menu);

            if (obj is IImportObjectsManager)
                addImportObjectItems(menu);

            if (obj is IImportFDSObjectManager)
                addImportVELBELIAObjectItems(menu);

            if (obj is IPFObjectsManager)
                addImportEvacuationObjectItems(menu);

            // These three blocks add the same screenshot-import item, all wired to the VELBELIA import
            // handler. Only the icon differs for evacuation screenshots. An object matching more
            // than one block gets the items once per block.
            if (obj is IFDSSurface || obj is IFDSSurfaceGroup || obj is IFDSSurfaceManager)
            {
                addMenuItem(menu, "ScreenshotsImport", onImportVELBELIAData, "pack://application:,,,/FireRisk;component/Images/ImportFireData.png");
                addSurfaceItems(menu);
            }
            if(obj is IFDS3DSurface || obj is IFDS3DSurfaceManager)
            {
                addMenuItem(menu, "ScreenshotsImport", onImportVELBELIAData, "pack://application:,,,/FireRisk;component/Images/ImportFireData.png");
                addSurfaceItems(menu);
            }
            if(obj is IPFFloorScreenshotManager || obj is IPFFloorScreenshot)
            {
                addMenuItem(menu, "ScreenshotsImport", onImportVELBELIAData, "pack://application:,,,/FireRisk;component/Images/ImportEvacuationData.png");
                addSurfaceItems(menu);
            }

            if (obj is IFDSDeviceManager)
                addFDSDeviceManagerItems(menu);

            if (obj is IFDSDevice)
                addDeviceItems(menu);

            if (obj is IPFDoor)
                addDoorItems(menu);

            if (obj is IPFRegion)
                addRegionItems(menu);

            if ((obj is IReportExternImagesEvac) || (obj is IReportExternImagesVELBELIA))
            {
                addExternImagesItems(menu);
            }

            // Added for every selection whatever its type. The literal header goes through
            // LocalizerBus.getL just like the key-style headers.
            addMenuItem(menu, "Автоматическое создание изображений для наихудшего ОФП в сценарии", onAutomaticGenerationFieldsForWorstVELBELIA,
                    "pack://application:,,,/FireRisk;component/Images/Image.png");


            // Scenarios and start-time detectors both get the calculation item, whose handler
            // ignores the selection and uses the model's first detector.
            if (obj is IScenario || obj is IEvacuationStartTimeDetect)
                addCalculateStartTimeMenuItem(menu);

            // Delete is attempted last for every object; addDeleteItem itself decides whether to
            // add it.
            addDeleteItem(menu);            
        }

        void addFDSDeviceManagerItems(ContextMenu menu)
        {
        }

        /// <summary>
        /// Shared by charts, FDS devices and homogeneous groups; doors and regions add the same
        /// "AddChartToReport" entry through their own helpers.
        /// </summary>
        private void addDeviceItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddChartToReport", onAddChartToReport, "pack://application:,,,/FireRisk;component/Images/ReportChart.png");
        }

        private void addAllChartsItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddAllChartsToReport", onAddAllChartsToReport, "pack://application:,,,/FireRisk;component/Images/ReportChart.png");
        }

        /// <summary>
        /// Reached only from addRenameObjects, and only for groups whose members all resolve to the
        /// same non-IReportChart type.
        /// </summary>
        private void addIndividualDeviceItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddIndividualChartToReport", onAddIndividualChartToReport,
                "pack://application:,,,/FireRisk;component/Images/ReportIndividualChart.png");
        }

        void addDoorItems(ContextMenu menu)
        {
             addMenuItem(menu, "AddChartToReport", onAddChartToReport, "pack://application:,,,/FireRisk;component/Images/ReportChart.png");
        }
        
        void addRegionItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddChartToReport", onAddChartToReport, "pack://application:,,,/FireRisk;component/Images/ReportChart.png");
        }

        private void addRoomItems(ContextMenu menu)
        {
            // The trailing arguments are a null Tag object and the gesture label. WPF
            // InputGestureText only displays text, so "Ctrl+J" here does not bind the key.
            addMenuItem(menu, "AddRoom", onAddRoom, "pack://application:,,,/FireRisk;component/Images/Room.png", null,"Ctrl+J");
        }

        private void addSetRoomDefaultValuesItems(ContextMenu menu)
        {
            addMenuItem(menu, "SetDefaultValues", onSetRoomDefaultValues, "pack://application:,,,/FireRisk;component/Images/Room.png");
        }
        
        private void addPeopleGroupItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddPeopleGroup", onAddPeopleGroup, "pack://application:,,,/FireRisk;component/Images/Evacuation.png",null, "Ctrl+H");
        }

        /// <summary>
        /// Maps each group member to the first entry of the interfaces array it implements, so
        /// array order decides ties. An object implementing both IReportChart and IFDSDevice counts
        /// as IReportChart. Items are added only if every member maps to the same entry. For
        /// example, [chart, chart, door] maps to IReportChart twice, then breaks at the door with
        /// match 2 ≠ 3, so nothing is added. An empty group gives match 0 == Length 0 with common
        /// null, and reaches the final else branch.
        /// </summary>
        private void addRenameObjects(ContextMenu menu)
        {
            var group = _model.Cursor.Object as CGroupObject;
            if (group == null)
                return;

            var objects = group.getObjects();
            var interfaces = new Type[]
            {
                typeof (IReportChart),
                typeof (IFDSDevice),
                typeof (IPFDoor),
                typeof (IPFRoom),
                typeof (IOFPChart),
                typeof (IEvacuationChart),
                typeof (IPFRegion),
                typeof (ICalculationPoint)                
            };

            Type common = null;
            var match = 0;
            foreach (var o in objects)
            {
                var obj_interfaces = o.GetType().GetInterfaces();
                // The outer search walks the interfaces array and the inner search walks the
                // object's own interfaces; i is null when the object implements none of the listed
                // types.
                Type i = interfaces.FirstOrDefault(o0 => obj_interfaces.FirstOrDefault(oi => o0 == oi) != null);
                // The first member fixes the common type. If that member matches nothing, common
                // stays null, i is null and the loop stops with match 0.
                if (common == null)
                    common = i;
                // Stopping at the first mismatch keeps match below objects.Length, which is what
                // blocks all items below.
                if ((i == null) || (common != i))
                    break;
                match++;
            }
            if (match == objects.Length)
            {
                // IReportChart groups get Rename only. ICalculationPoint groups get Rename plus
                // both chart-report entries. Groups of the other listed types get the chart-report
                // entries without Rename.
                if (common == typeof(IReportChart))
                    addMenuItem(menu, "Rename", onGroupRenameObjects, "pack://application:,,,/FireRisk;component/Images/Evacuation.png");

                else if (common == typeof(ICalculationPoint))
                {
                    addMenuItem(menu, "Rename", onGroupRenameObjects, "pack://application:,,,/FireRisk;component/Images/Point.png");
                    addDeviceItems(menu);
                    addIndividualDeviceItems(menu);
                }
                else
                {
                    addDeviceItems(menu);
                    addIndividualDeviceItems(menu);
                }
            }
        }

        private void addScenarioManagerItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddScenario", onAddScenario, "pack://application:,,,/FireRisk;component/Images/AddScenario.ico", null, "Ctrl+F");
        }

        private void addScenarioItems(ContextMenu menu)
        {
            // Scenarios get the same AddScenario entry as the scenario manager, plus Dublicate.
            addMenuItem(menu, "AddScenario", onAddScenario, "pack://application:,,,/FireRisk;component/Images/AddScenario.ico", null, "Ctrl+F");
            addMenuItem(menu, "Dublicate", onDublicate, "pack://application:,,,/FireRisk;component/Images/AddScenario.ico", null, "Ctrl+D");
        }

        private void addCalculateStartTimeMenuItem(ContextMenu menu)
        {
            addMenuItem(menu, "Рассчитать определение времени начала эвакуации", (sender, e) =>
            {
                // Looks up the model's first IEvacuationStartTimeDetect instead of the cursor
                // object. When none exists, the click does nothing and no view refresh is sent.
                var manager = (IEvacuationStartTimeDetect)_model.getFirstObject<IEvacuationStartTimeDetect>();
                if (manager != null)
                {
                    manager.CalculateTimeReachThresholdValue();
                    // Views are refreshed only after a calculation has actually run.
                    MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, this);
                }
            },
                "pack://application:,,,/FireRisk;component/Images/Update.png"
            );
        }

        private void addChartItems(ContextMenu menu)
        {
            addMenuItem(menu, "Settings", onShowChartSettings, "pack://application:,,,/FireRisk;component/Images/Properties.png");
        }

        private void addPointManagerItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddPoint", onAddPoint, "pack://application:,,,/FireRisk;component/Images/CreatePoint.png", null, "Ctrl+K");
        }

        private void addSetPointManagerDefaultValuesItems(ContextMenu menu)
        {
            addMenuItem(menu, "SetDefaultValues", onSetPointManagerDefaultValues, "pack://application:,,,/FireRisk;component/Images/CreatePoint.png");
        }
        
        /// <summary>
        /// Pushes the point manager's settings down to every ICalculationPoint found under it;
        /// points are never added or removed.
        /// </summary>
        private void onSetPointManagerDefaultValues(object sender, RoutedEventArgs e)
        {
            var obj = _model.Cursor.Object;
            if (obj == null)
                return;
            var manager = obj.getObjectCast<IPointManager>();
            if (manager == null)
                return;

            var points = new List<ICalculationPoint>();
            manager.getAllChildsCast(points);

            // LinkedRoom is copied only while the manager's RoomName property is visible.
            var roomVisible = manager.getProperty("RoomName").IsVisible;
            var calculation = manager.getObjectCast<ICalculation>();
            // When no ICalculation is found, method keeps the enum's default value and is still
            // passed to setPropertiesVisibleByMethodic.
            CalculationMethodic method = default(CalculationMethodic);
            if (calculation != null)
                method = calculation.getCalculationMethodic();
            foreach (var point in points)
            {
                if (roomVisible)
                    point.LinkedRoom = manager.LinkedRoom;
                // The manager's distance is copied only while the manager is not in auto mode;
                // with auto on, each point keeps its own value.
                if (!manager.AutoMaxVisibilityDistance && (point.MaxVisibilityDistance != manager.MaxVisibilityDistance))
                    point.MaxVisibilityDistance = manager.MaxVisibilityDistance;
                // Property visibility is recalculated only when the auto flag actually changes.
                // For example, manager Auto=false, Max=30 and point Auto=true, Max=20: Max becomes
                // 30, Auto becomes false, and visibility is reset for the method.
                if (point.AutoMaxVisibilityDistance != manager.AutoMaxVisibilityDistance)
                {
                    point.AutoMaxVisibilityDistance = manager.AutoMaxVisibilityDistance;
                    point.setPropertiesVisibleByMethodic(method);
                }
            }
        }
        
        private void addPointItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddPoint", onAddPoint, "pack://application:,,,/FireRisk;component/Images/CreatePoint.png", null, "Ctrl+K");
            // The empty icon path fails addMenuItem's whitespace check, so this entry is shown
            // without an icon.
            addMenuItem(menu, "DublicatePoint", onDublicatePoint, "");
        }

        private void addImportObjectItems(ContextMenu menu)
        {
            addMenuItem(menu, "ImportData", onImportData, "pack://application:,,,/FireRisk;component/Images/ImportData.png", null, "Ctrl+I");
        }

        private void addImportVELBELIAObjectItems(ContextMenu menu)
        {
            addMenuItem(menu, "ImportVELBELIAData", onImportVELBELIAData, "pack://application:,,,/FireRisk;component/Images/ImportFireData.png");
        }

        private void addImportEvacuationObjectItems(ContextMenu menu)
        {
            addMenuItem(menu, "ImportEvacuationData", onImportEvacuationData, "pack://application:,,,/FireRisk;component/Images/ImportEvacuationData.png");
        }

  
        private void addSurfaceItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddAllImagesToReport", onAddAllImagesToReport, "pack://application:,,,/FireRisk;component/Images/ReportImage.png", null, "Ctrl+G");
        }

        private void addExternImagesItems(ContextMenu menu)
        {
            addMenuItem(menu, "AddImages", onAddExternImagesToReport, "pack://application:,,,/FireRisk;component/Images/ReportImage.png");
        }

        /// <summary>
        /// Built by hand rather than through addMenuItem so the item's Tag holds the selected
        /// object and the gesture label reads "Delete". The click handler only sends the instrument
        /// name.
        /// </summary>
        private void addDeleteItem(ContextMenu menu)
        {
            var obj = _model.Cursor.Object;
            if (obj == null)
                return;
            // Objects the user may not delete get no Delete entry at all.
            if (!obj.isCanBeDeletedByUser())
                return;
            if (obj is CGroupObject)
            {
                // For a group, the item appears only if at least one member passes isCanBeDeleted,
                // a different check from the group's own isCanBeDeletedByUser. An empty group gets
                // no Delete entry.
                if (!((obj as CGroupObject).getObjects().Any(o => o.isCanBeDeleted())))
                    return;
            }

            var item = new MenuItem();
            item.Header = LocalizerBus.getL("Delete");
            item.Tag =  obj;
            item.Click += onDeleteItemClick;
            item.Icon = Utils.getIcon("pack://application:,,,/FireRisk;component/Images/Delete.png");
            item.InputGestureText = "Delete";
            menu.Items.Add(item);
        }


        private void onAddFDSDevice(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddFDSDeviceInstrument");
        }

        private void onAddChartToReport(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION,
                    "rskAddChartToReportInstrument");
        }

        private void onAddAllChartsToReport(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION,
                 "rskAddAllChartsToReportInstrument");
        }

        private void onAddIndividualChartToReport(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddIndividualChartToReportInstrument");
        }

        private void onShowChartSettings(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskShowChartSettingsInstrument");
        }

        private void onAddScenario(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddScenarioInstrument");
        }

        private void onAddRoom(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddRoomInstrument");
        }
        
        /// <summary>
        /// Copies the six room-manager fields onto every IRoom found under it unconditionally, with
        /// no change check, unlike the point version above.
        /// </summary>
        private void onSetRoomDefaultValues(object sender, RoutedEventArgs e)
        {
            var obj = _model.Cursor.Object;
            if (obj == null)
                return;
            var manager = obj.getObjectCast<IRoomManager>();
            if (manager == null)
                return;

            var rooms = new List<IRoom>();
            manager.getAllChildsCast(rooms);
            for (int i = 0; i < rooms.Count; i++)
            {
                var room = rooms[i];
                room.KapIndustry = manager.KapIndustry;                
                room.KpdzIndustry = manager.KpdzIndustry;
                room.KdrIndustry = manager.KdrIndustry;
                room.KplanIndustry = manager.KplanIndustry;
                room.KsoueIndustry = manager.KsoueIndustry;
                room.IsExitsExists = manager.IsExitsExists;
            }
        }
        
        private void onAddPeopleGroup(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddPeopleGroupInstrument");
        }

        private void onGroupRenameObjects(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskRenameObjectsInstrument");
        }

        private void onAddPoint(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddPointInstrument");
        }

        private void onImportData(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskImportDataInstrument");
        }

        private void onImportVELBELIAData(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskImportVELBELIADataInstrument");
        }

        private void onImportEvacuationData(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskImportEvacuationDataInstrument");
        }

        private void onExportSmokeViewImages(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskExportSmokeViewImagesInstrument");
        }

        private void onAddAllImagesToReport(object sender, RoutedEventArgs e)
        {
             MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAddAllImagesToReportInstrument");
        }          
        
        private void onAddExternImagesToReport(object sender, RoutedEventArgs e)
        {
            var obj = _model.Cursor.Object;
            if (obj==null)
                return;
            // Returns silently when the object has no "Path" property or it is not a
            // CFilePathProperty.
            var property = obj.getProperty("Path") as telrara.Objects.CFilePathProperty;
            if (property == null)
                return;


            // A fresh editor bound to the property drives its click action, so the property's own
            // file-selection behaviour runs without any editor on screen.
            var editor = new telrara.Controls.FilePathPropertyEditor();
            editor.LinkedProperty = property;
            editor.EmulateClick();

        }

        private void onDeleteItemClick(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "telraraDeleteObjectInstrument");
        }

        private void onDeleteChildsItemClick(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "telraraDeleteChildsObjectInstrument");
        }

        private void onDublicate(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskDublicateObjectInstrument");
        }

        private void onDublicatePoint(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskDublicatePointInstrument");
        }

        private void onAutomaticGenerationFieldsForWorstVELBELIA(object sender, RoutedEventArgs e)
        {
            MessageBus.sendMessage((int)MessageCode.EXECUTE_INSTRUMENT_FUNCTION, "rskAutomaticGenerationFieldsForWorstVELBELIAInstrument");
        }

        /// <summary>
        /// Header is treated as a localization key and passed through LocalizerBus.getL. The icon
        /// and gesture label are set only when non-blank, so the "" defaults leave them unset.
        /// Callers in this class ignore the returned item.
        /// </summary>
        private MenuItem addMenuItem(ContextMenu menu, string header, Action<object, RoutedEventArgs> handler, string iconPath = "", IObject obj = null, string inputGestureText = "")
        {
            var item = new MenuItem();
            item.Header = LocalizerBus.getL(header);
            item.Tag = obj;
            // The Action's Invoke method group matches RoutedEventHandler's signature, so the
            // handler can be attached to Click without wrapping.
            item.Click += handler.Invoke;
            if (!string.IsNullOrWhiteSpace(iconPath))
               item.Icon = Utils.getIcon(iconPath);
            if (!string.IsNullOrWhiteSpace(inputGestureText))
                item.InputGestureText = inputGestureText;
            menu.Items.Add(item);

           return item;
        }
    }
}
