/*
 * A WPF user control that edits one linked IProperty and is its own data context, so its XAML
 * binds straight to the properties below. Values pass through the linked property: reads format it
 * as text or fetch its double, and writes parse or set it and then call onValueChangedByUser. Most
 * getters return a default when no property is linked. Bindings learn of changes through
 * SetProperty and RaisePropertyChanged, and through Update, which re-announces the two value
 * properties.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using telrara.Controls.PropertyEditors;
using telrara.Objects;
using telrara.Utils;
using System.ComponentModel;
using telrara.Buses;
using System.Runtime.CompilerServices;


namespace rsk.Controls
{
    /// <summary>
    /// Interaction logic for RmPropertyEditor.xaml
    /// </summary>
    public partial class RmPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs by Equals, and returns
        /// whether a change happened. The caller's member name becomes the property name.
        /// </summary>
        public virtual bool SetProperty<T>(ref T storage, T value,
                                   [CallerMemberName] String propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }
            storage = value;

            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged([CallerMemberName]  String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        public RmPropertyEditor()
        {
            InitializeComponent();

            // Binding to itself lets the XAML reach Value, PropertyName and the other properties
            // here without a separate view model.
            DataContext = this;
      
        }

        #region IPropertyEditor Members

        public void BeforeAddPropertyEditor()
        {
        }

        #endregion

     
        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            // Setting it raises no change notification. Bindings re-read Value and Q_DoubleValue
            // only when Update is called.
            set { _linkedProperty = value; }
        }

        IProperty _linkedProperty;

        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null)
                    return string.Empty;
                
                return _linkedProperty.DisplayName;
            
            }


        } 
        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null)
                    return null;

                string strText = _linkedProperty.ToolTip;

                if (string.IsNullOrWhiteSpace(strText))
                    return null;

                // A new ToolTip is built on every read. Returning null for blank text means no
                // tooltip is shown.
                return new ToolTip() { Content = strText };

            }
        }

        /// <summary>
        /// Call this after the linked value changes elsewhere so both bound value views re-read it.
        /// The name, tooltip, enabled state and widths are not re-announced.
        /// </summary>
        public void Update()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Q_DoubleValue"));
        }


        public string Value
        {
            get
            {
                if (_linkedProperty == null)
                    return string.Empty;

                return _linkedProperty.ToFormattedString();
            }
            set
            {
                 string strValue = value;

                 // The linked property parses the text itself and is then told the change came
                 // from the user. With no linked property, the assignment is dropped.
                 if (_linkedProperty != null)
                 {

                   
                        _linkedProperty.parse(strValue);
                        _linkedProperty.onValueChangedByUser();
                            
                 }


            }
        }

        public double Q_DoubleValue
        {
            get
            {

                // Only a boxed double is returned. Any other value type, such as an int, leads to
                // NotSupportedException.
                var objValue = _linkedProperty.getValueAsObject();

                if (objValue is double)
                    return (double)objValue;

                throw new NotSupportedException();
            }
            set
            {

                if (_linkedProperty != null)
                {

                        
                        // Sets the double directly, without parsing, and then reports it as a user
                        // edit, as the Value setter does.
                        _linkedProperty.setValue(value);
                        _linkedProperty.onValueChangedByUser();

                }


            }
        }

        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty != null)
                {

                    // Read-only properties show disabled, and an unlinked control is disabled as
                    // well.
                    return !_linkedProperty.IsReadOnly;
                }

                return false;

            }
        }


        public  double WidthEditField
        {
            get
            {
                if (_linkedProperty != null)
                {

                    return _linkedProperty.WidthEditField;
                }

                // Returns -1 when nothing is linked, whereas MinWidthEditField returns 0 in that
                // case.
                return -1;

            }

        }
        public double MinWidthEditField
        {
            get
            {
                if (_linkedProperty != null)
                {

                    return _linkedProperty.MinWidthEditField;
                }

                return 0;

            }

        }


        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits the edit. The text box's text goes through the Value setter, so
            // it is parsed and reported as a user change. Other keys leave the property untouched.
            if (e.Key == Key.Return)
            {
                TextBox tbx = sender as TextBox;

                if (tbx != null)
                {
                    this.Value = tbx.Text;
                }



            }
        }


    }
}
