/*
 * A window that hosts a DBDialog and centers on the "MainWindow" stored in ParameterBus. Once
 * loaded, it fills the dialog from the database at DBFilePath, so DBFilePath must be set before
 * the window is shown. getDBDialog exposes the inner control, whose Result holds the chosen pair.
 */
using telrara.Info;
using System.Windows;
using System.Windows.Controls;
using telrara.Buses;
using telrara.Objects;

namespace telrara.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for DBDialogWindow.xaml
    /// </summary>
    public partial class DBDialogWindow : Window
    {
        public DBDialogWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            this.Owner = ParameterBus.getParameter<Window>("MainWindow", null);
            this.DataContext = this;
        }

        public string DBFilePath { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            dlgDB.OwnerWindow = this;
            dlgDB.DB = CSelectDBPropery.getDB(this.DBFilePath);
            dlgDB.refresh();

            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // This closes with true without copying a row into the inner dialog's Result.
            this.DialogResult = true;
            this.Close();
        }
        public DBDialog getDBDialog()
        {
            return dlgDB;
        }

        public string Description { set { lblDescription.Text = value; } }
    }
}
