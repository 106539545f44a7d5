/*
 * Keeps FDS device critical values (MaxParameterValue) and detector control-zone radii consistent
 * with the selected calculation method, asking the user in modal WPF dialogs which values to
 * overwrite. OverrideMaxParameterValue serves queries for its opcode: it decides which devices use
 * their SETPOINT, refreshes defaults, inverse flags and visibility limits, then copies SETPOINT
 * into MaxParameterValue. onCalculationMethodChanged compares each device's current value with its
 * default, applies the user's choices and runs the calculation for all scenarios.
 * OnProjectOpenFinished clears per-calculation one-shot flags and calls the radius-zone and
 * method-change handlers. All handlers read and write the model reached through the inherited
 * _model or ParameterBus.
 */
using telrara;
using telrara.Buses;
using telrara.Controls;
using telrara.Executors;
using telrara.Helpers;
using telrara.Model;
using telrara.Objects;
using Parser;
using rsk.Controls;
using rsk.Data;
using rsk.Info;
using rsk.Objects;
using telrara.Info;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace rsk.Executors
{
    /// <summary>
    /// Registered for its opcode and bus messages in initialize; all work runs through MessageBus
    /// queries, ConfigBus settings and modal windows.
    /// </summary>
    public class rskOverrideMaxParameterValueExecutor : telrara.Executors.CExecutor
    {
        /// <summary>
        /// When true, only devices whose Quantity is in the name list returned by
        /// GetNamesOverrideMaxParameterValue can be offered in the dialog; nothing in this class
        /// assigns it, so it stays true.
        /// </summary>
        private bool IsOnlyStandart = true;

        /// <summary>
        /// Maps upper-case FDS quantity names to property names by exact match; any other input,
        /// for example "DENSITY" or a lower-case "temperature", is returned unchanged.
        /// </summary>
        private string ConvertFDSName(string name)
        {
            string res = name;
            #region Наименования свойств ИУ

            switch (name)
            {
                case "TEMPERATURE":
                    res = "Temperature";
                    break;
                case "VISIBILITY":
                    res = "Visibility";
                    break;
                case "OXYGEN":
                    res = "O2Concentration";
                    break;
                case "CARBON DIOXIDE":
                    res = "CO2Concentration";
                    break;
                case "CARBON MONOXIDE":
                    res = "COConcentration";
                    break;
                case "HYDROGEN CHLORIDE":
                    res = "HCLConcentration";
                    break;
                case "VELOCITY":
                    res = "Velocity";
                    break;
            }
            #endregion
            return res;
        }

        /// <summary>
        /// base.initialize runs first, then the executor claims OverrideMaxParameterValue and
        /// subscribes to project-open-finished and CalculationMethodChanged, so both handlers below
        /// are driven by bus traffic, not direct calls.
        /// </summary>
        public override void initialize()
        {
            base.initialize();
            addOperationCode(Opcode.OverrideMaxParameterValue);
            MessageBus.subscribeToMessage((int)MessageCode.PROJECT_OPEN_FINISHED, OnProjectOpenFinished);
            MessageBus.subscribeToMessage(Opcode.CalculationMethodChanged, onCalculationMethodChanged);
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// A null query, or one with any other operation code, is ignored without error.
        /// </summary>
        public override void execute(telrara.Executors.IQuery query)
        {
            if (query == null) return;
            if (query.OperationCode == Opcode.OverrideMaxParameterValue)
            {
                OverrideMaxParameterValue(query);
            }
        }

        /// <summary>
        /// Needs the FDSDevicesWithSETPOINT list in the query and a Names list from the bus; if
        /// either is missing it returns before touching any device. An optional Scenario parameter
        /// narrows the default-value and visibility steps to that scenario.
        /// </summary>
        public void OverrideMaxParameterValue(telrara.Executors.IQuery query)
        {
            if (query == null || !query.isParameterExists("FDSDevicesWithSETPOINT")) return;

            var request = new CQuery(Opcode.GetNamesOverrideMaxParameterValue);
            MessageBus.sendQuery(request);
            if (!request.isParameterExists("Names")) return;

            var names = request.getParameter<List<string>>("Names");
            var devices = query.getParameter<List<IFDSDevice>>("FDSDevicesWithSETPOINT");

            // Candidates for the dialog; the non-standard branch builds a new list, and the
            // standard branch's FindAll also returns a new list, so the Remove calls below never
            // change the devices list itself.
            var override_devices = IsOnlyStandart ? devices.FindAll(d => names.Contains(d.Quantity)) : new List<IFDSDevice>(devices);

            // USE_SETPOINT is reset for every device first. A flagged device that is not a
            // candidate switches to its SETPOINT without asking; an unflagged one leaves the
            // candidates. Example: flagged TEMPERATURE in Names stays a candidate with
            // USE_SETPOINT false; flagged quantity absent from Names gets true; unflagged device
            // gets false and is dropped.
            foreach (var d in devices)
            {
                d.USE_SETPOINT = false;
                if (d.IsOverrideMaxParameterValue)
                {
                    // Если свойство было принудительно заменено ранее,
                    // то переключаемся на него
                    if (!override_devices.Contains(d))
                    {
                        d.USE_SETPOINT = true;
                    }
                }
                else
                {
                    // если критическое значение не переопределено,
                    // то его не нужно переопределять
                    override_devices.Remove(d);
                }

            }

            // Without a Scenario parameter the steps below cover every FDS device and calculation
            // point in the whole model, not just those in the query's list.
            IScenario scenario = null;
            if (query.isParameterExists("Scenario"))
            {
                scenario = query.getParameter<IScenario>("Scenario");
            }

            // Both lists are filled either from the scenario's children or from the model, and are
            // used by every later step up to the dialog.
            List<IFDSDevice> fds_devices = new List<IFDSDevice>();
            List<ICalculationPoint> calculation_points = new List<ICalculationPoint>();
            if (scenario != null)
            {
                scenario.getAllChildsCast(fds_devices);
                scenario.getAllChildsCast(calculation_points);
            }
            else
            {
                fds_devices = _model.getObjectsCast<IFDSDevice>();
                calculation_points = _model.getObjectsCast<ICalculationPoint>();
            }

            // Visibility and layer-height devices with an empty SpecId get IsInverse set; this
            // pass only ever sets the flag to true and never clears it.
            string[] visibility = new string[] { "VISIBILITY", "LAYER HEIGHT" };
            foreach (var device in fds_devices)
            {
                if (Array.FindIndex(visibility, x => x == device.Quantity && string.IsNullOrEmpty(device.SpecId)) != -1)
                {
                    device.IsInverse = true;
                }
            }

            // Only DENSITY devices with SpecId OXYGEN qualify; the array lookup repeats the
            // equality test, so adding names to the array alone widens nothing.
            string[] densitySaw = new string[] { "OXYGEN" };
            foreach (var device in fds_devices)
            {
                if (device.Quantity == "DENSITY" &&
                    device.SpecId == "OXYGEN" &&
                    Array.FindIndex(densitySaw, x => x == device.SpecId) != -1)
                {
                    device.IsInverse = true;
                }
            }

            // One query object is reused, its Quantity and specID overwritten for each flagged
            // device, and the returned Value becomes the device's MaxParameterValue.
            var q = new CQuery(Opcode.GetFdsDeviceDefaultValue);
            foreach (var device in fds_devices)
            {
                if (device.IsOverrideMaxParameterValue)
                {
                    q.setParameter("Quantity", device.Quantity);
                    q.setParameter("specID", device.SpecId);
                    MessageBus.sendQuery(q);
                    device.MaxParameterValue = q.getParameter<double>("Value");
                }
            }

            // Config entries matched on both Quantity and SPEC_ID override the default just set;
            // the first match with IsUseMaxParameterValue wins and also replaces IsInverse. This
            // must run after the default step or the defaults would overwrite it.
            List<FDSDeviceData> customDevices = ConfigBus.getParameter<List<FDSDeviceData>>("YAxisForNonStandardDevices", DefaultYAxisForNonStandardDevices.Values);
            foreach (var device in fds_devices)
            {
                if (!device.IsOverrideMaxParameterValue) continue;
                foreach (var customDevice in customDevices.FindAll(x => x.Quantity == device.Quantity && x.SPEC_ID == device.SpecId))
                {
                    if (customDevice != null && customDevice.IsUseMaxParameterValue)
                    {
                        device.MaxParameterValue = customDevice.MaxParameterValue;
                        device.IsInverse = customDevice.IsInverse;
                        break;
                    }
                }
            }

            // Enabled unless the config says otherwise; each calculation point's linked VISIBILITY
            // devices take its MaxVisibilityDistance, whether or not they are flagged, overriding
            // both the default and the config values.
            if (ConfigBus.getParameter<bool>("IsUseRoomSizeFromPFAsMaxValueVisibility", true))
            {
                foreach (var cp in calculation_points)
                {
                    var fds_devices_ = new List<IFDSDevice>();
                    // Linked names are matched against FDSObjectId among all children of the
                    // point's IScenario, not the scenario from the query; names with no matching
                    // device are skipped.
                    cp.getObjectCast<IScenario>().getAllChildsCast(fds_devices_);
                    var linkedFDSDeviceNames = cp.getLinkedFDSDeviceNames();
                    for (int i = 0; i < linkedFDSDeviceNames.Length; i++)
                    {
                        var deviceName = linkedFDSDeviceNames[i];
                        var device = fds_devices_.Find(d => d.FDSObjectId == deviceName);
                        if (device != null)
                        {
                            if (device.Quantity == "VISIBILITY")
                                device.MaxParameterValue = cp.MaxVisibilityDistance;
                        }
                    }
                }
            }

            // Each row shows the value computed above next to SETPOINT as the proposed value, with
            // the checkbox initially off, so a device switches only when the user ticks it.
            if (override_devices.Count > 0)
            {
                var override_devices_data = new List<OverrideFDSDeviceData>();
                foreach (var device in override_devices)
                {
                    var description = device.getName();
                    OverrideFDSDeviceData data = new OverrideFDSDeviceData
                    {
                        ScenarioName = device.getObjectCast<IScenario>().getName(),
                        FDSDevice = device,
                        Quantity = device.Quantity,
                        Description = description,
                        MaxParameterValue = device.MaxParameterValue,
                        OverrideMaxParameterValue = device.SETPOINT,
                        IsOverrideMaxParameterValue = false
                    };
                    override_devices_data.Add(data);
                }
                var override_max_parameter_value_control = new OverrideMaxParameterUserControl();
                var window = new Window
                {
                    Title = "Переопределить свойство 'Критическое значение'",
                    Content = override_max_parameter_value_control
                };

                window.ResizeMode = ResizeMode.NoResize;
                window.SizeToContent = SizeToContent.Height;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.Width = 800;
                window.Height = 600;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Owner comes from ParameterBus "MainWindow" and may be null; CenterOwner then has
                // no window to center on.
                window.Owner = ParameterBus.getParameter<Window>("MainWindow", null);

                var view = new ListCollectionView(override_devices_data);
                // Rows are grouped by scenario name in the list view.
                view.GroupDescriptions.Add(new PropertyGroupDescription("ScenarioName"));
                override_max_parameter_value_control.OverrideDevices = view;
                // The window is sent for localization before it is shown.
                MessageBus.sendQuery(new CQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", window));
                // ShowDialog blocks until closed; on anything but true the candidates keep
                // USE_SETPOINT false from the reset loop.
                var result = window.ShowDialog();
                if (result == true)
                {
                    foreach (var d in override_devices_data)
                    {
                        d.FDSDevice.USE_SETPOINT = d.IsOverrideMaxParameterValue;
                    }
                }
            }

            // Runs last so SETPOINT wins over every value assigned above. Example: default 60,
            // SETPOINT 70, USE_SETPOINT true gives MaxParameterValue 70.
            foreach (var device in devices)
            {
                if (device.USE_SETPOINT) device.MaxParameterValue = device.SETPOINT;
            }

            // Refreshes the property view for the object under the model cursor so it shows the
            // changed values.
            MessageBus.sendMessage((int)MessageCode.UPDATE_PROPERTY_VIEW, _model.Cursor.Object);
        }

        /// <summary>
        /// Calculations are visited in name order. Each Methodics calculation's one-shot flag is
        /// cleared and recorded, each radius flag is cleared and triggers the radius handler once
        /// per flagged calculation, and the method-change handler runs at most once afterwards even
        /// if several calculations were flagged.
        /// </summary>
        private void OnProjectOpenFinished(object arg)
        {
            var calcs = _model.getObjectsCast<ICalculation>();
            if (calcs == null) return;

            var IsMethodicsCalc = false;
            calcs.Sort((x, y) => { return x.getName().CompareTo(y.getName()); });
            foreach (var calc in calcs)
            {
                if (calc.getCalculationMethodic() == CalculationMethodic.Methodics)
                {
                    if (calc.IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished)
                    {
                        calc.IsShowWindowOverrideMaxParameterValueOnProjectOpenFinished = false;
                        IsMethodicsCalc = true;
                    }
                }
            }

            foreach (var calc in calcs)
            {
                if (calc.IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished)
                {
                    calc.IsShowWindowOverrideRadiusControlZoneOnProjectOpenFinished = false;
                    onRadiusControlZoneChanged(arg);
                }
            }

            if (IsMethodicsCalc) onCalculationMethodChanged(arg);
        }

        /// <summary>
        /// When called off the main thread it re-enters itself on the main thread and waits, so the
        /// dialogs and model changes below always run on the UI thread.
        /// </summary>
        private void onCalculationMethodChanged(object arg)
        {
            if (!ThreadHelper.IsMainThread())
            {
                ThreadHelper.RunInMainThreadWait(() => { onCalculationMethodChanged(arg); });
                return;
            }

            var calcs = _model.getObjectsCast<ICalculation>();
            if (calcs == null) return;

            // Rows appear with calculations in name order and scenarios by Order, ties broken by
            // name.
            calcs.Sort((x, y) => { return x.getName().CompareTo(y.getName()); });
            var override_devices_data_fdsdevices = new List<OverrideFDSDeviceData>();
            var override_devices_data_visibility = new List<OverrideFDSDeviceData>();
            foreach (var calc in calcs)
            {
                var scenario_manager = calc.getChildsCast<IScenarioManager>().FirstOrDefault();
                if (scenario_manager != null)
                {
                    var scenarios = scenario_manager.getChildsCast<IScenario>();
                    scenarios.Sort((x, y) => { return x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order); });
                    var fds_devices = new List<IFDSDevice>();
                    foreach (var scenario in scenarios)
                    {
                        fds_devices.Clear();
                        scenario.getAllChildsCast(fds_devices);
                        // Unlike OverrideMaxParameterValue, every device is queried here, flagged
                        // or not, with one query reused per scenario.
                        var q = new CQuery(Opcode.GetFdsDeviceDefaultValue);
                        foreach (var device in fds_devices)
                        {
                            q.setParameter("Quantity", device.Quantity);
                            q.setParameter("specID", device.SpecId);
                            MessageBus.sendQuery(q);
                            var default_overide_value = q.getParameter<double>("Value");
                            var current_overide_value = device.MaxParameterValue;
                            var desc = device.getName();
                            var prop = device.Quantity;
                            // VISIBILITY devices are always listed, pre-ticked, in their own list.
                            // Other devices are listed, unticked, only when current and default
                            // differ by more than 1e-12; for example current 70 and default 60
                            // give a row, 60 and 60 do not.
                            if (prop == "VISIBILITY")
                            {
                                OverrideFDSDeviceData data = new OverrideFDSDeviceData
                                {
                                    ScenarioName = scenario.getName(),
                                    FDSDevice = device,
                                    Quantity = prop,
                                    Description = desc,
                                    MaxParameterValue = current_overide_value,
                                    OverrideMaxParameterValue = default_overide_value,
                                    IsOverrideMaxParameterValue = true
                                };
                                override_devices_data_visibility.Add(data);
                            }
                            else if (Math.Abs(current_overide_value - default_overide_value) > 1e-12)
                            {
                                // DENSITY rows get the SpecId appended to the label, e.g. "DENSITY
                                // OXYGEN", so different species can be told apart.
                                if (prop == "DENSITY")
                                    prop += " " + device.SpecId;
                                OverrideFDSDeviceData data = new OverrideFDSDeviceData
                                {
                                    ScenarioName = scenario.getName(),
                                    FDSDevice = device,
                                    Quantity = prop,
                                    Description = desc,
                                    MaxParameterValue = current_overide_value,
                                    OverrideMaxParameterValue = default_overide_value,
                                    IsOverrideMaxParameterValue = false
                                };
                                override_devices_data_fdsdevices.Add(data);
                            }
                        }
                    }
                }
            }

            var is_override_params_dialog_result = false;
            // With no rows in either list the dialog is skipped and the result flag stays false,
            // but the calculation below still runs.
            if (override_devices_data_visibility.Count + override_devices_data_fdsdevices.Count > 0)
            {
                //заменяем шаблон 4 колонки на шаблон 5 колонок (решение DT2545005)
                var override_max_parameter_value_control_5columns = new OverrideMaxParameterUserControl_5Columns
                {
                    OldValueColumnName = "Используемое значение",
                    NewValueColumnName = "Значение выбранной методики",
                    DoOverrideValueColumnName = "Перезаписать значение"
                };
                var override_max_parameter_value_control_4columns = new OverrideMaxParameterUserControl_4Columns
                {
                    OldValueColumnName = "Используемое значение",
                    NewValueColumnName = "Значение выбранной методики",
                    DoOverrideValueColumnName = "Авто"
                };

                //заменяем шаблон 4 колонки на шаблон 5 колонок (решение DT2545005)
                var override_max_parameter_value_dialog = new OverrideMaxParameterValueDialog();
                // The five-column control is added only when non-visibility rows exist; the
                // visibility section is a red notice label followed by the four-column control.
                if (override_devices_data_fdsdevices.Count > 0)
                    override_max_parameter_value_dialog.AddUIElement(override_max_parameter_value_control_5columns);
                if (override_devices_data_visibility.Count > 0)
                {
                    override_max_parameter_value_dialog.AddUIElement(new Label { Content = "Для дальности видимости критическое значение будет установлено согласно алгоритму методики", Foreground = Brushes.Red });
                    override_max_parameter_value_dialog.AddUIElement(override_max_parameter_value_control_4columns);
                }

                var window = new Window
                {
                    Title = "Переопределить свойство 'Критическое значение'",
                    Content = override_max_parameter_value_dialog
                };

                window.ResizeMode = ResizeMode.NoResize;
                window.SizeToContent = SizeToContent.Height;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.Width = 800;
                // The window sizes to content in height but stays between 225 and 900 pixels (900
                // / 4 and 900).
                window.Height = 900;
                window.MaxHeight = window.Height;
                window.MinHeight = window.Height / 4;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = ParameterBus.getParameter<Window>("MainWindow", null);
                window.DataContext = override_max_parameter_value_dialog;

                // This view is built and bound even when the list is empty and its control was
                // never added to the dialog.
                var view = new ListCollectionView(override_devices_data_fdsdevices);
                view.GroupDescriptions.Add(new PropertyGroupDescription("ScenarioName"));
                
                //заменяем шаблон 4 колонки на шаблон 5 колонок (решение DT2545005)
                override_max_parameter_value_control_5columns.OverrideDevices = view;

                if (override_devices_data_visibility.Count > 0)
                {
                    view = new ListCollectionView(override_devices_data_visibility);
                    view.GroupDescriptions.Add(new PropertyGroupDescription("ScenarioName"));
                    override_max_parameter_value_control_4columns.OverrideDevices = view;
                    // The visibility control gets its own grouped view, and its
                    // VisibilityOverrideMaxParameterValue property is set to Collapsed.
                    override_max_parameter_value_control_4columns.VisibilityOverrideMaxParameterValue = Visibility.Collapsed;
                }

                MessageBus.sendQuery(new CQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", window));
                var result = window.ShowDialog();
                // The result is kept so the calculation step knows whether to pass the visibility
                // rows on.
                is_override_params_dialog_result = (result == true);
                if (result == true)
                {
                    // Only ticked rows have MaxParameterValue replaced by the default value;
                    // unticked rows keep their current value.
                    foreach (var d in override_devices_data_fdsdevices)
                    {
                        if (d.IsOverrideMaxParameterValue)
                            d.FDSDevice.MaxParameterValue = d.OverrideMaxParameterValue;
                    }
                    foreach (var d in override_devices_data_visibility)
                    {
                        if (d.IsOverrideMaxParameterValue) d.FDSDevice.MaxParameterValue = d.OverrideMaxParameterValue;
                    }
                }

            }

            // The calculation is sent whether or not a dialog appeared or was accepted; the
            // visibility rows and NeedUpdateMaxVisibilityDistanceFromFDSDevice flag go with it
            // only after the user pressed OK.
            var progressDialog = new ProgressDialog();
            try
            {
                using (var progressBarHelper = new ProgressBarHelper(1, 0.0, 100, progressDialog))
                {
                    progressDialog.setMessage("Выполняется расчёт");
                    // The action resets progress, shows the dialog, calls DoEvents, sends
                    // RskCalculateForAllScenario with the progress helper and flags, then closes
                    // the dialog.
                    progressDialog.SetAction(() =>
                    {
                        progressDialog.setProgress(0);
                        progressDialog.Show();
                        ThreadHelper.DoEvents();
                        var q = new CQuery(Opcode.RskCalculateForAllScenario, "ProgressBarHelper", progressBarHelper);
                        q.setParameter("IsOpenCvSharpExternDLLOneShow", true);
                        q.setParameter("IsDebugPeopleControl", true);
                        if (is_override_params_dialog_result)
                        {
                            q.setParameter("NeedUpdateMaxVisibilityDistanceFromFDSDevice", true);
                            q.setParameter("OverrideFDSDeviceData", override_devices_data_visibility);
                        }
                        MessageBus.sendQuery(q);
                        progressDialog.Close();
                    });
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                progressDialog.Close();
                MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
            }
        }

        /// <summary>
        /// Re-enters itself on the main thread like onCalculationMethodChanged, and reads
        /// calculations from the ParameterBus "Model" rather than _model.
        /// </summary>
        private void onRadiusControlZoneChanged(object arg)
        {
            if (!ThreadHelper.IsMainThread())
            {
                ThreadHelper.RunInMainThreadWait(() => { onRadiusControlZoneChanged(arg); });
                return;
            }

            var calcs = ParameterBus.getParameter<CModel>("Model").getObjectsCast<ICalculation>();

            if (calcs == null) return;

            calcs.Sort((x, y) => { return x.getName().CompareTo(y.getName()); });
            var override_devices_data = new List<OverrideRadiusControlZoneData>();

            foreach (var calc in calcs)
            {
                var scenario_manager = calc.getChildsCast<IScenarioManager>().FirstOrDefault();
                if (scenario_manager != null)
                {
                    var scenarios = scenario_manager.getChildsCast<IScenario>();
                    scenarios.Sort((x, y) => { return x.Order == y.Order ? x.getName().CompareTo(y.getName()) : x.Order.CompareTo(y.Order); });
                    // Only detectors whose BuildingIsEquippedAPS_SOUE is true are examined, in the
                    // same calculation and scenario order as the method-change handler.
                    var detectors_autofire = new List<IEvacuationStartTimeDetect>();
                    foreach (var scenario in scenarios)
                    {
                        detectors_autofire.Clear();
                        scenario.getAllChildsCast(detectors_autofire);

                        foreach (var detector_autofire in detectors_autofire)
                        {

                            if (detector_autofire.BuildingIsEquippedAPS_SOUE)
                            {
                                var detectorType = detector_autofire.DetectorType;
                                var current_overide_prop = detector_autofire.GetRadiusControlZoneProperty() as CDoubleProperty;
                                if (current_overide_prop != null)
                                {
                                    // Both values must be CDoubleProperty; a detector whose radius
                                    // property has any other type or is missing is skipped.
                                    if (detector_autofire.getProperty("RadiusControlZone") is CDoubleProperty default_overide_prop)
                                    {
                                        if (default_overide_prop != null)
                                        {
                                            var default_overide_value = default_overide_prop.getValue();
                                            var current_overide_value = current_overide_prop.getValue();

                                            // A difference above 1e-12 records the detector with
                                            // the RadiusControlZone property value as
                                            // RadiusControlZone and the previous value as the
                                            // override, pre-ticked.
                                            if (Math.Abs(default_overide_value - current_overide_value) > 1e-12)
                                            {
                                                OverrideRadiusControlZoneData data = new OverrideRadiusControlZoneData
                                                {
                                                    EvacuationStartTimeDetect = detector_autofire,
                                                    ScenarioName = scenario.getName(),
                                                    DetectorTypeName = detectorType,
                                                    RadiusControlZone = default_overide_value,
                                                    OverrideRadiusControlZone = current_overide_value,
                                                    IsOverrideRadiusControlZone = true
                                                };
                                                override_devices_data.Add(data);

                                                // The current property is set to the
                                                // RadiusControlZone value at once, before any
                                                // dialog, so it stays changed even if the user
                                                // cancels.
                                                current_overide_prop.setValue(default_overide_value);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            // The dialog appears only when at least one detector was changed; rows are grouped by
            // scenario name.
            if (override_devices_data.Count > 0)
            {
                var override_max_parameter_value_control = new OverrideRadiusControlZoneControl();
                var window = new Window
                {
                    Title = "В соответствии с СП 484.1311500 радиус зоны контроля изменен",
                    Content = override_max_parameter_value_control
                };

                window.ResizeMode = ResizeMode.NoResize;
                window.SizeToContent = SizeToContent.Height;
                window.WindowStyle = WindowStyle.SingleBorderWindow;
                window.Width = 800;
                window.Height = 900;
                window.MaxHeight = window.Height;
                window.MinHeight = window.Height / 4;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = ParameterBus.getParameter<Window>("MainWindow", null);
                window.DataContext = override_max_parameter_value_control;

                var view = new ListCollectionView(override_devices_data);
                view.GroupDescriptions.Add(new PropertyGroupDescription("ScenarioName"));
                override_max_parameter_value_control.OverrideRadiusControlZones = view;
                MessageBus.sendQuery(new CQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", window));
                var result = window.ShowDialog();
                // On OK, each ticked row assigns the previous value, kept in
                // OverrideRadiusControlZone, to the detector's RadiusControlZone.
                if (result == true)
                {
                    foreach (var d in override_devices_data)
                    {
                        if (d.IsOverrideRadiusControlZone)
                        {
                            d.EvacuationStartTimeDetect.RadiusControlZone = d.OverrideRadiusControlZone;
                        }
                    }
                }
            }
        }
    }
}
