/*
 * A user control that lists, per scenario, new FDS and PF file paths beside the scenario's current
 * file names, with a selection checkbox on each row. Callers build the rows with CreatePathData
 * from a dictionary mapping each scenario to (key, path) pairs, and can wrap them with
 * CreateCollectionView, which groups rows by ScenarioName. Each GridData row reads its old file
 * name from its scenario according to TypeProgramm. IsSelect raises change notification, so the
 * select-all buttons refresh the checkboxes. The confirm button closes the parent window with a
 * true dialog result, and ShowScenarioPath and SetOOverrideMessage_DataFiltration choose which
 * parts are visible.
 */
using telrara.Buses;
using telrara.Objects;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace rsk.Controls
{
    /// <summary>
    /// Interaction logic for RskCheckFDSPFFilenameDialog.xaml
    /// </summary>
    public partial class RskCheckFDSPFFilenameDialog : UserControl
    {

        public ListCollectionView OverrideDevices { get; set; } 
        public List<GridData> PathData { get; set; } = new List<GridData>();

        public RskCheckFDSPFFilenameDialog( ListCollectionView  collectionView = null )
        {
            InitializeComponent();

            // The XAML binds to PathData and OverrideDevices through this self data context.
            DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            // Confirming works only when this control is the direct content of a Window. Otherwise
            // the click does nothing.
            Window window = this.Parent as Window;
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }
        }

        public static ListCollectionView CreateCollectionView(List<GridData> gridData)  
        {
            var collectionView = new ListCollectionView(gridData);
            // Groups rows by the ScenarioName property path, so each scenario's rows appear under
            // one header.
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription("ScenarioName"));
            return collectionView;
        }

        public static List<GridData> CreatePathData(
            Dictionary<IScenario, List<KeyValuePair<string, string>>> scenarios_paths)
        {
            List<GridData> gridDatas = new List<GridData>();

            // Every (key, path) pair becomes one row. A scenario with two pairs therefore gives
            // two rows that share the same Scenario.
            foreach (KeyValuePair<IScenario, List<KeyValuePair<string, string>>> pair in scenarios_paths)
            {
                IScenario scenario = pair.Key;
                foreach (KeyValuePair<string, string> couple in pair.Value)
                {
                    GridData gridData = new GridData();
                    gridData.Scenario = scenario;

                    // A key that contains fds in any letter case marks an FDS row, and every other
                    // key gives PF. For example, the key FdsPath gives FDS and PfPath gives PF.
                    // The pair's value is the new path in both cases.
                    if (couple.Key.IndexOf("fds", StringComparison.InvariantCultureIgnoreCase) != -1)
                    {
                        gridData.NewFile = couple.Value;
                        gridData.TypeProgramm = "FDS";
                    }
                    else
                    {
                        gridData.NewFile = couple.Value;
                        gridData.TypeProgramm = "PF";
                    }

                    

                    gridDatas.Add(gridData);
                }

             
            }
            return gridDatas;
        }

        public void SetOOverrideMessage_DataFiltration(string override_message_DataFiltration)
        {  
            // Null or empty text hides the label. A non-empty message only sets the label's
            // content and leaves its visibility as it is.
            if (string.IsNullOrEmpty(override_message_DataFiltration))
            {
                this.override_message_DataFiltration.Visibility = Visibility.Hidden;
                return;
            }

            this.override_message_DataFiltration.Content = override_message_DataFiltration; 
        }



        /// <summary>
        /// Отображать ли таблицу сценариев
        /// </summary>
        public void ShowScenarioPath(bool show)
        {
            // Passing false turns the control into a plain message: the apply button and the
            // scenario grid are hidden, and cancel is relabelled with the localized OK text.
            // Passing true changes nothing.
            if (!show)
            {
                this.btnApply.Visibility = Visibility.Hidden;
                this.btnCancel.Content = LocalizerBus.getL("OK");
                this.grdScenarios.Visibility = Visibility.Hidden;
              
            }
        }

        private void SelectAll_Button_Click(object sender, RoutedEventArgs e)
        {
            SetSelectAll(true);
        }

        private void UnSelectAll_Button_Click(object sender, RoutedEventArgs e)
        {
            SetSelectAll(false);
        }

        private void SetSelectAll(bool is_select)
        {
            // Goes through the IsSelect setter, so each row raises PropertyChanged and its bound
            // checkbox updates.
            this.PathData.ForEach(o =>
            {
                o.IsSelect = is_select;
            });
        }
    }

    /// <summary>
    /// One row of the path grid: a scenario, a program type of FDS or PF, the new path and a
    /// selection flag. Only IsSelect raises change notification.
    /// </summary>
    public class GridData : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            if (object.Equals(storage, value))
            {
                return false;
            }
            storage = value;

            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName]  String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public IScenario Scenario { get; set; }

        public string ScenarioName
        {
            get
            {
                // Scenario must be set before this is read, because the grouping in
                // CreateCollectionView reads this value.
                return Scenario.getName();
            }
        }

        public string OldFile
        {
            get
            {
               // Any TypeProgramm other than exactly FDS, including null, reads the PF file name.
               if (TypeProgramm== "FDS") return Scenario.FdsFileName; else return Scenario.PfFileName;
            }
        }

        public string NewFile { get; set; }

        /// <summary>
        /// Rows start selected, so every path is included unless the user clears it.
        /// </summary>
        private bool _IsSelect = true;
        public bool IsSelect
        {
            get { return this._IsSelect; }
            set { this.SetProperty(ref this._IsSelect, value); }

        }

        public string TypeProgramm { get; set; }

    }
}
