using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using rsk.Objects;
using telrara.Buses;
using telrara.Objects;

namespace rsk.Controls
{
    /// <summary>
    /// The chart line styles (ConfigBus chart line settings, "colour width type" each, taken by
    /// the chart lines in order): one row per line of the current chart, or per setting when the
    /// object has no chart. OK writes the rows back; Default restores the default styles.
    /// </summary>
    public class RskChartSettingsDialog : Window
    {
        private readonly StackPanel _rows = new StackPanel() { Margin = new Thickness(5) };
        private readonly List<TextBox> _lines = new List<TextBox>();

        public RskChartSettingsDialog()
        {
            Title = LocalizerBus.getL("ChartSettings");
            Width = 450;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            Button btnOk = new Button() { Content = LocalizerBus.getL("OK"), IsDefault = true, MinWidth = 75, Margin = new Thickness(5) };
            btnOk.Click += (sender, e) =>
            {
                List<string> settings = ConfigBus.GetChartLineSettings();
                for (int i = 0; i < _lines.Count; i++)
                    settings[i % settings.Count] = _lines[i].Text;
                ConfigBus.SetChartLineSettings(settings);
                DialogResult = true;
            };
            Button btnDefault = new Button() { Content = LocalizerBus.getL("Default"), MinWidth = 75, Margin = new Thickness(5) };
            btnDefault.Click += (sender, e) =>
            {
                ConfigBus.SetToDefaultChartLineSettings();
                DialogResult = true;
            };
            Button btnCancel = new Button() { Content = LocalizerBus.getL("Cancel"), IsCancel = true, MinWidth = 75, Margin = new Thickness(5) };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnDefault);
            buttons.Children.Add(btnCancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(new ScrollViewer() { Content = _rows, MaxHeight = 500, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            panel.Children.Add(buttons);
            Content = panel;
        }

        public void updateLinesList(IObject obj)
        {
            _rows.Children.Clear();
            _lines.Clear();
            List<string> settings = ConfigBus.GetChartLineSettings();
            List<string> names = new List<string>();
            IChart chart = obj as IChart;
            if (chart != null)
                chart.getDataSources().ForEach(source => names.Add(source.getName()));
            else
                settings.ForEach(setting => names.Add((names.Count + 1).ToString()));
            for (int i = 0; i < names.Count && settings.Count > 0; i++)
            {
                TextBox line = new TextBox() { Text = settings[i % settings.Count], Width = 200 };
                DockPanel row = new DockPanel() { Margin = new Thickness(2) };
                DockPanel.SetDock(line, Dock.Right);
                row.Children.Add(line);
                row.Children.Add(new TextBlock() { Text = names[i], VerticalAlignment = VerticalAlignment.Center });
                _rows.Children.Add(row);
                _lines.Add(line);
            }
        }
    }
}
