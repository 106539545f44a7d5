using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;

namespace rsk.Controls
{
    /// <summary>
    /// Asks for the path of an outside program: the message, the path and a browse button.
    /// OK confirms the path shown.
    /// </summary>
    public class RskPathDialog : Window
    {
        private readonly TextBlock _txtMessage = new TextBlock() { Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap };
        private readonly TextBox _txtFileName = new TextBox() { Margin = new Thickness(5) };

        public RskPathDialog()
        {
            Width = 600;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Button btnBrowse = new Button() { Content = "...", Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
            btnBrowse.Click += (sender, e) =>
            {
                OpenFileDialog dlg = new OpenFileDialog() { Filter = "*.exe|*.exe", FileName = _txtFileName.Text };
                if (dlg.ShowDialog(this) == true)
                    _txtFileName.Text = dlg.FileName;
            };
            Button btnOk = new Button() { Content = LocalizerBus.getL("OK"), IsDefault = true, Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };
            btnOk.Click += (sender, e) => DialogResult = true;
            Button btnCancel = new Button() { Content = LocalizerBus.getL("Cancel"), IsCancel = true, Margin = new Thickness(5), Padding = new Thickness(10, 2, 10, 2) };

            DockPanel path = new DockPanel();
            DockPanel.SetDock(btnBrowse, Dock.Right);
            path.Children.Add(btnBrowse);
            path.Children.Add(_txtFileName);
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnOk);
            buttons.Children.Add(btnCancel);
            StackPanel panel = new StackPanel();
            panel.Children.Add(_txtMessage);
            panel.Children.Add(path);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public string Message
        {
            get { return _txtMessage.Text; }
            set { _txtMessage.Text = value; }
        }

        public string FileName
        {
            get { return _txtFileName.Text; }
            set { _txtFileName.Text = value; }
        }
    }
}
