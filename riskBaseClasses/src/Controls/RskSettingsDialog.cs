using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using rsk.Helpers;
using telrara.Buses;

namespace rsk.Controls
{
    /// <summary>
    /// The program's settings: the ConfigBus settings the code reads, each with the default its
    /// readers use, and on the report tab the report parts (ConfigBus.GetReportSettings) to put
    /// in the report. The values are written back on OK; the report parts are edited in place.
    /// </summary>
    public class RskSettingsDialog : Window
    {
        private static readonly object[] _generalSettings =
        {
            "CultureName", "ru-RU",
            "IsTimeInMinutes", false,
            "SmokeViewPath", ConfigBus.SmokeViewPathDefaultPath,
            "PathfinderResultsEXE_Path", PFUtils.DefaultPathfinderResultsEXE_Path,
            "IsImportSlicesAutomatically", false,
            "IsUseBELRORAEngineAtImportTime", true,
            "IsCheckFDSLatin", false,
            "IsSaveSlicesInProject", false,
            "ClearFolderSmokeView_ini_smv_ssf__slice_info", true,
            "DefaultTimeStepCount", 2,
            "PathfinderScreenshotWidth", 640,
            "PathfinderScreenshotHeight", 480,
            "IsDataFiltrationEnabled", true,
            "FiltrationWindowWidth", 20,
            "IsUseRoomSizeFromPFAsMaxValueVisibility", true,
            "MaximumRoomTemperature", 35.0,
            "IsPeopleVisibleInTree", false,
            "IsSetNamePointByDevice", false,
            "IsRenameObjectsToNumeric", false,
            "IsChartLegendDocking", true,
            "IBProbability", 0.226,
            "IBHoursInDay", 8.0,
            "IBDaysInYear", 247.0,
        };

        private static readonly object[] _reportSettings =
        {
            "ReportChartWidth_cm", 14.0,
            "ReportChartHeight_cm", 14.0,
            "ReportChartImageWidth", 600,
            "ReportChartImageHeight", 400,
            "ReportImageWidth_cm", 16.0,
            "IsSkipZeroPeopeleCount", false,
            "IsColoredMobileGroups", false,
            "IsLockRotation", false,
            "CadSettingFontSizeM", 0.3,
            "CadSettingSizeLine", false,
            "CadSettingCalculationPointShow", false,
            "IsMarkPointNameOnCADGeometry", false,
            "IsMarkExitNameOnCADPlan", false,
            "IsMarkIsNameContainExitOnCADPlan", false,
            "IsMarkPeopleCountOnCADPlan", false,
            "IsMarkSafetyZonesNameOnCADPlan", false,
            "IsMarkStairNameOnCADPlan", false,
            "IsMarkDoorOnStairAndRamp", false,
            "IsReportSettingOnCADPlanDrawCombustionSurface", true,
            "IsReportSettingOnCADPlanDrawPlaceOfFire", true,
            "IsReportSettingOnCADPlanPeoplePlacement", false,
            "ReportSettingOnCADPlanPeoplePlacementMGNPeople", true,
            "IsReportSettingOnSchemePeoplePlacement", false,
            "ReportSettingOnSchemePeoplePlacementMGNPeople", true,
        };

        private readonly TabControl _tabs = new TabControl();
        private readonly TabItem _reportTab;
        private readonly List<Action> _applyActions = new List<Action>();

        public RskSettingsDialog()
        {
            Title = LocalizerBus.getL("Settings");
            Width = 650;
            Height = 650;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            // The report parts as a tree of check boxes; hidden parts stay out of sight.
            Style itemStyle = new Style(typeof(TreeViewItem));
            itemStyle.Setters.Add(new Setter(VisibilityProperty, new Binding("IsVisible") { Converter = new BooleanToVisibilityConverter() }));
            FrameworkElementFactory check = new FrameworkElementFactory(typeof(CheckBox));
            check.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsInsertToReport"));
            check.SetBinding(ContentProperty, new Binding("UIName"));
            HierarchicalDataTemplate template = new HierarchicalDataTemplate() { ItemsSource = new Binding("ReportSettings"), VisualTree = check, ItemContainerStyle = itemStyle };
            TreeView reportParts = new TreeView() { ItemsSource = ConfigBus.GetReportSettings(), ItemTemplate = template, ItemContainerStyle = itemStyle, MinHeight = 200 };

            _tabs.Items.Add(new TabItem() { Header = LocalizerBus.getL("General"), Content = createRows(_generalSettings, null) });
            _reportTab = new TabItem() { Header = LocalizerBus.getL("Report"), Content = createRows(_reportSettings, reportParts) };
            _tabs.Items.Add(_reportTab);

            Button btnOk = new Button() { Content = LocalizerBus.getL("OK"), IsDefault = true, MinWidth = 75, Margin = new Thickness(5) };
            btnOk.Click += (sender, e) =>
            {
                _applyActions.ForEach(apply => apply());
                DialogResult = true;
            };
            Button btnCancel = new Button() { Content = LocalizerBus.getL("Cancel"), IsCancel = true, MinWidth = 75, Margin = new Thickness(5) };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnCancel);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(_tabs);
            Content = panel;
        }

        public void SelectReportTab()
        {
            _tabs.SelectedItem = _reportTab;
        }

        /// <summary>
        /// A check box for each yes/no setting and a text box for the others; a text that does not
        /// read as the setting's type leaves the setting as it was.
        /// </summary>
        private UIElement createRows(object[] settings, UIElement last)
        {
            StackPanel rows = new StackPanel() { Margin = new Thickness(5) };
            for (int i = 0; i < settings.Length; i += 2)
            {
                string name = (string)settings[i];
                object value = ConfigBus.getParameter(name, settings[i + 1]);
                if (value is bool)
                {
                    CheckBox box = new CheckBox() { Content = LocalizerBus.getL(name), IsChecked = (bool)value, Margin = new Thickness(2) };
                    _applyActions.Add(() => ConfigBus.setParameter(name, box.IsChecked == true));
                    rows.Children.Add(box);
                    continue;
                }
                TextBox text = new TextBox() { Text = Convert.ToString(value, CultureInfo.InvariantCulture), Width = 250 };
                Type type = settings[i + 1].GetType();
                _applyActions.Add(() =>
                {
                    try
                    {
                        ConfigBus.setParameter(name, Convert.ChangeType(text.Text, type, CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                    }
                });
                DockPanel row = new DockPanel() { Margin = new Thickness(2) };
                DockPanel.SetDock(text, Dock.Right);
                row.Children.Add(text);
                row.Children.Add(new TextBlock() { Text = LocalizerBus.getL(name), VerticalAlignment = VerticalAlignment.Center });
                rows.Children.Add(row);
            }
            if (last != null)
                rows.Children.Add(last);
            return new ScrollViewer() { Content = rows, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
    }
}
