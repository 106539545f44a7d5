/*
 * A user control that shows the value of an ILimitedProperty both as a slider percent and as
 * editable text. Value and ValueText each raise a change for the other, so the slider and the text
 * stay in step. Text committed with Return goes through ValueText: it is trimmed, parsed, clamped
 * to 0 to 100, or replaced by the current percent when it does not parse. The percent is then
 * mapped back into the property's range.
 */
namespace telrara.Controls
{
    using telrara.Controls.PropertyEditors;
    using telrara.Objects;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SliderPropertyEditorWithText.xaml
    /// </summary>
    public partial class SliderPropertyEditorWithText : UserControl, IPropertyEditor, INotifyPropertyChanged
    {
        private IProperty _linkedProperty = null;

        /// <summary>
        /// Raised for Value and for ValueText, so that both views refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public SliderPropertyEditorWithText()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        public IProperty LinkedProperty
        {
            get
            {
                return _linkedProperty;
            }

            set
            {
                _linkedProperty = value;
            }
        }

        public string PropertyName
        {
            get
            {
                return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName;
            }
        }

        #region IPropertyEditor Members


        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null)
                    return null;
                string tipText = _linkedProperty.ToolTip;
                return string.IsNullOrWhiteSpace(tipText) ? null : new ToolTip()
                {
                    Content = tipText
                };
            }
        }
        #endregion

        public string ValueText
        {
            get
            {
                // The integer percent, written without a % sign.
                return Value.ToString();
            }

            set
            {
                // Only leading and trailing % signs and spaces are removed. " 40% " becomes "40",
                // but "4 0" still fails to parse.
                var str = value.Trim('%', ' ');
                // int.MinValue marks "no usable number", and the current percent is kept in that
                // case. Text that parses to exactly -2147483648 is therefore treated as unparsable
                // too.
                var val = int.MinValue;
                if (!int.TryParse(str, out val)) val = int.MinValue;
                if (val == int.MinValue) val = Value;
                else if (val < 0) val = 0;
                else if (val > 100) val = 100;

                Value = val;

                // The Value setter has already raised ValueText. Raising Value here refreshes the
                // slider, and this happens even when nothing is linked.
                OnPropertyChanged("Value");
            }
        }
        public int Value
        {
            get
            {
                var valProp = _linkedProperty as ILimitedProperty;
                if (valProp == null)
                    return 0;
                // Maps the property's range to 0..100 percent, rounding. With min 10, max 30 and
                // value 15: (15-10)/(30-10)*100 = 25.
                var x = (double)valProp.getValueAsObject();
                var min = valProp.MinValue;
                var max = valProp.MaxValue;
                // A zero or inverted range gives 0 instead of dividing by zero.
                if (max - min < double.Epsilon)
                    return 0;
                else return (int)Math.Round((x - min) / (max - min) * 100);
            }

            set
            {
                var valProp = _linkedProperty as ILimitedProperty;
                if (valProp == null)
                    return;
                var min = valProp.MinValue;
                var max = valProp.MaxValue;
                // The inverse mapping, with no clamping. With min 10, max 30 and percent 25, the
                // value set is 15.
                var x = min + ((value / 100.0) * (max - min));
                valProp.setValue(x);
                // Raised only when a property is linked, because of the early return above.
                OnPropertyChanged("ValueText");
            }
        }

        public bool IsPropertyEnabled
        {
            get
            {
                return _linkedProperty == null ? false : !_linkedProperty.IsReadOnly;
            }
        }

        public double WidthEditField
        {
            get
            {
                return _linkedProperty == null ? -1 : _linkedProperty.WidthEditField;
            }
        }

        public double MinWidthEditField
        {
            get
            {
                return _linkedProperty == null ? 0 : _linkedProperty.MinWidthEditField;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits the typed text.
            if (e.Key == Key.Return)
            {
                TextBox el = sender as TextBox;
                if (el != null)
                    this.ValueText = el.Text;
            }
        }
    }
}
