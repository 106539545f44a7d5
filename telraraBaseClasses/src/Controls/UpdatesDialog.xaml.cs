/*
 * A window that asks the user what to do about an available update. Each of the three buttons
 * records a choice and closes the window, and the caller reads the choice with getDialogResult
 * after the window closes. On load, the window asks the message bus to localize it.
 */
using telrara.Info;
namespace telrara.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using telrara.Buses;

    public partial class UpdatesDialog : Window
    {
        public enum UpdatesDialogResult
        {
            DOWNLOAD_AND_INSTALL = 0,
            REPEAT_LATER = 1,
            SKIP_VERSION = 2,
        }

        /// <summary>
        /// The default is REPEAT_LATER, so closing the window any other way reports "later".
        /// </summary>
        private UpdatesDialogResult _dialogResult = UpdatesDialogResult.REPEAT_LATER;

        public UpdatesDialog()
        {
            InitializeComponent();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // The owner window is fetched from the parameter bus under "MainWindow"; centering on
            // the owner uses it.
            this.Owner = ParameterBus.getParameter<Window>("MainWindow");
            this.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Localization is requested on Loaded, once the window's content exists.
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);
        }

        public void setVersion(String version)
        {
            // Builds the label from the localized word "Version", a colon and a space, then the
            // given version text.
            this.lblVersion.Content = LocalizerBus.getL("Version") + ": " + version;
        }

        public UpdatesDialogResult getDialogResult()
        {
            return _dialogResult;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            // The choice is stored before Close, so it is already set when the caller reads it
            // after the window closes.
            _dialogResult = UpdatesDialogResult.DOWNLOAD_AND_INSTALL;
            Close();
        }

        private void btnLater_Click(object sender, RoutedEventArgs e)
        {
            // Gives the same result as closing the window without pressing a button.
            _dialogResult = UpdatesDialogResult.REPEAT_LATER;
            Close();
        }

        private void btnSkip_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = UpdatesDialogResult.SKIP_VERSION;
            Close();
        }
    }
}
