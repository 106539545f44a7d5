/*
 * A user control that shows the numeric value of an ILimitedProperty as a 0 to 100 percent
 * position on a slider. The Value getter maps the property's value from its range into a percent,
 * and the setter maps a percent back into the range. No change notifications are raised.
 */
namespace telrara.Controls
{
    using telrara.Controls.PropertyEditors;
    using telrara.Objects;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SliderPropertyEditor.xaml
    /// </summary>
    public partial class SliderPropertyEditor : UserControl, IPropertyEditor
    {
        private IProperty _linkedProperty = null;

        public SliderPropertyEditor()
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

        /// <summary>
        /// Percent of the property's range. It is 0 when the property does not implement
        /// ILimitedProperty.
        /// </summary>
        public int Value
        {
            get
            {
                var valProp = _linkedProperty as ILimitedProperty;
                if (valProp == null)
                    return 0;
                // This is an unboxing cast, so getValueAsObject must return a boxed double; any
                // other boxed type throws InvalidCastException.
                var x = (double)valProp.getValueAsObject();
                var min = valProp.MinValue;
                var max = valProp.MaxValue;
                // A zero or inverted range (max below min) gives 0 instead of dividing by zero or
                // by a negative number.
                if (max - min < double.Epsilon)
                    return 0;
                else return (int)((x - min) / (max - min) * 100);
            }

            set
            {
                var valProp = _linkedProperty as ILimitedProperty;
                if (valProp == null)
                    return;
                var min = valProp.MinValue;
                var max = valProp.MaxValue;
                // The inverse mapping, with no clamping. With min 10, max 30 and percent 25: 10 +
                // 0.25 × 20 = 15.
                var x = min + ((value / 100.0) * (max - min));
                valProp.setValue(x);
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
                // 0 when unlinked, unlike WidthEditField, which falls back to -1.
                return _linkedProperty == null ? 0 : _linkedProperty.MinWidthEditField;
            }
        }

    }
}
