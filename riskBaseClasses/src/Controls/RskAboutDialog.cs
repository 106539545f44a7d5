using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace rsk.Controls
{
    /// <summary>
    /// The program's name and version.
    /// </summary>
    public class RskAboutDialog : Window
    {
        public RskAboutDialog()
        {
            Title = LocalizerBus.getL("About");
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            Button btnOk = new Button() { Content = LocalizerBus.getL("OK"), IsDefault = true, IsCancel = true, MinWidth = 75, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right };
            btnOk.Click += (sender, e) => Close();
            StackPanel panel = new StackPanel() { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock() { Text = ParameterBus.getParameter<string>("ProgramName", string.Empty), FontWeight = FontWeights.Bold, FontSize = 16 });
            panel.Children.Add(new TextBlock() { Text = LocalizerBus.getL("Version") + " " + ParameterBus.getParameter<string>("ProgramVersionString", string.Empty) });
            panel.Children.Add(btnOk);
            Content = panel;
        }
    }
}
