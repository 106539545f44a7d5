/*
 * A modal window for editing a list of numeric values, each held in a RecordListValuesEditor whose
 * setter passes the value through DoubleExtensions.TruncateUp with two digits. The window binds to
 * itself, takes the main window from ParameterBus as its owner, and reports acceptance through
 * DialogResult.
 */
using telrara.Buses;
using telrara.Utils;
using System;
using System.Collections.ObjectModel;
using System.Windows;


namespace rsk.Controls
{
    public class RecordListValuesEditor
    {
        private double _Value;
        public double Value
        {
            get { return this._Value; }
            // The stored value is whatever TruncateUp returns for 2 digits, so reading it back may
            // not give the exact number assigned.
            set { this._Value = DoubleExtensions.TruncateUp(value,2); }
        }
        public RecordListValuesEditor()
        {
       
        }
    

    }
    /// <summary>
    /// Interaction logic for RskListValuesEditorDialog.xaml
    /// </summary>
    public partial class RskListValuesEditorDialog : Window, System.ComponentModel.INotifyPropertyChanged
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

        private ObservableCollection<RecordListValuesEditor> _Values;

        public RskListValuesEditorDialog()
        {
            InitializeComponent();
            DataContext = this;

            Owner = ParameterBus.getParameter<Window>("MainWindow", null) ;
        }

        public ObservableCollection<RecordListValuesEditor> Values
        {
            get { return _Values; }
            // Bindings are notified only when a different collection instance is assigned. Edits
            // inside the collection are reported by ObservableCollection itself.
            set { this.SetProperty(ref this._Values, value); }
        }

        public string HeaderName
        {
            get;
            // Raises no change notification, so a value set after the bindings read it is not
            // shown.
            set;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // When the dialog was opened with ShowDialog, setting DialogResult also closes the
            // window.
            DialogResult = true;
        }
    }
}
