/*
 * Edits a single unit-of-measurement value in the property grid, committing typed text on Enter
 * after GetAsSeconds reduces it to one number. When the linked property is a
 * CConvertibleUnitOfMeasurementProperty with a normal maximum set, assigning it also binds the
 * text box's foreground to DoubleValue through CDoubleValueColoredConverter, so a value above that
 * maximum is painted in the converter's warning colour. Because the editor raises no change
 * notifications, the Value setter refreshes that binding by hand after every write.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using telrara.Controls.PropertyEditors;

namespace rsk.Controls
{
    /// <summary>
    /// Логика взаимодействия для CConvertibleUnitOfMeasurementPropertyEditor.xaml
    /// </summary>
    public partial class CConvertibleUnitOfMeasurementPropertyEditor : UserControl, IPropertyEditor
    {
        private telrara.Objects.IProperty _linkedProperty;
        public telrara.Objects.IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            set
            {
                _linkedProperty = value;
                // The colour binding is attached only for this property type and only when
                // NormalMaxValueSeconds is not NaN; otherwise the text box keeps its default
                // foreground.
                var p = _linkedProperty as Objects.CConvertibleUnitOfMeasurementProperty;
                if (p != null)
                {
                    if (!Double.IsNaN(p.NormalMaxValueSeconds))
                    {
                        // Only the maximum is set, so colouring depends on NormalMaxValueSeconds
                        // alone; e.g. with a maximum of 60, a value of 90 is drawn in MoreColor
                        // and 60 stays NormalColor.
                        var c = new CDoubleValueColoredConverter()
                        {
                            NormalMaxValue = p.NormalMaxValueSeconds
                        };
                        // The binding has no Source, so DoubleValue is resolved against the
                        // DataContext set in the constructor, which is the editor itself.
                        var b = new System.Windows.Data.Binding()
                        {
                            Path = new PropertyPath("DoubleValue"),
                            Converter = c
                        };
                        textBox.SetBinding(Control.ForegroundProperty, b);
                    }
                }
            }
        }
        public string PropertyName
        {
            get
            {
                return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName;
            }
        }
        public ToolTip PropertyToolTip
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return null;
                }
                var sToolTip = _linkedProperty.ToolTip;
                if (string.IsNullOrWhiteSpace(sToolTip))
                {
                    return null;
                }
                return new ToolTip()
                {
                    Content = sToolTip
                };
            }
        }
        public double DoubleValue
        {
            get
            {
                // Parses the displayed text back into a number for the colour converter, so it
                // reflects the formatted string rather than the property's raw value.
                return GetAsSeconds(Value);
            }
        }
        public string Value
        {
            get
            {
                return _linkedProperty == null ? string.Empty : _linkedProperty.ToFormattedString();
            }
            set
            {
                if (_linkedProperty != null)
                {
                    _linkedProperty.setValue(GetAsSeconds(value));
                    _linkedProperty.onValueChangedByUser();
                    // The editor does not implement INotifyPropertyChanged, so nothing tells the
                    // binding that DoubleValue changed; UpdateTarget makes it re-read the value so
                    // the colour follows the write. be is null when no colour binding was
                    // attached.
                    var be = System.Windows.Data.BindingOperations.GetBindingExpression(textBox, Control.ForegroundProperty);
                    if (be != null)
                    {
                        be.UpdateTarget();
                    }
                }
            }
        }
        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty != null)
                {
                    return !_linkedProperty.IsReadOnly;
                }
                return false;
            }
        }
        public double WidthEditField
        {
            get
            {
                if (_linkedProperty != null)
                {
                    return _linkedProperty.WidthEditField;
                }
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
                return 0.0;
            }
        }
        public CConvertibleUnitOfMeasurementPropertyEditor()
        {
            InitializeComponent();
            this.DataContext = this;
        }
        public void BeforeAddPropertyEditor()
        {
        }
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            var tb = sender as TextBox;
            if (tb != null)
            {
                this.Value = tb.Text;
            }
        }
        /// <summary>
        /// Blank text gives 0; otherwise the longest parsable prefix of at least one character is
        /// used, e.g. "2.5 h" fails whole, and "2.5 " trimmed to "2.5" gives 2.5, which then passes
        /// through AutoToSeconds.
        /// </summary>
        double GetAsSeconds(string str)
        {
            double value = 0.0;
            if (string.IsNullOrWhiteSpace(str))
            {
                value = 0;
            }
            else if (!telrara.Common.CCommonFunctions.TryStrToDouble(str, out value))
            {
                for (int i = str.Length - 1; i > 0; i--)
                {
                    if (telrara.Common.CCommonFunctions.TryStrToDouble(str.Substring(0, i).Trim(), out value))
                    {
                        break;
                    }
                }
            }
            value = rsk.Objects.Properties.ConvertibleUnits.CTimeUnitOfMeasurement.AutoToSeconds(value);
            return value;
        }
    }
}
