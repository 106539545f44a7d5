/*
 * Builds the main window with its controller and localization, and starts a background update
 * check when a list URL is configured; closing asks about unsaved model changes and saves the
 * settings unless closing is cancelled.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using telrara.Buses;
using telrara.Controllers;
using telrara.Executors;
using telrara.Info;

namespace FireRisk
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            new CMainController(this);
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);

            string updatesListUrl = ConfigBus.getParameter<string>("UpdatesListUrl", string.Empty);
            if (!string.IsNullOrWhiteSpace(updatesListUrl))
            {
                CQuery checkUpdates = new CQuery((int)QueryCode.CHECK_UPDATES, "url", updatesListUrl);
                checkUpdates.setParameter("UpdatesUrl", ConfigBus.getParameter<string>("UpdatesUrl", string.Empty));
                // The query runs on a thread-pool task, so the constructor does not wait for the
                // check.
                Task.Run(() => MessageBus.sendQuery(checkUpdates));
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            CQuery checkSaved = new CQuery((int)QueryCode.CHECK_MODEL_CHANGES_SAVED);
            MessageBus.sendQuery(checkSaved);
            // If IsOperationCancelled is not set, the default false lets the window close.
            e.Cancel = checkSaved.getParameter<bool>("IsOperationCancelled", false);
            if (!e.Cancel)
                ConfigBus.saveConfig(Program.ConfigFileName);
            base.OnClosing(e);
        }
    }
}
