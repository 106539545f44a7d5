/*
 * An editor for a time property, used through IPropertyEditor. It sets itself as its own
 * DataContext, so the XAML binds to PropertyName, PropertyToolTip, Value, IsPropertyEnabled and
 * WidthEditField. Each of these is computed from LinkedProperty when read and falls back to a
 * neutral value while no property is linked. The class raises no change notifications, so values
 * the bindings have already read are not refreshed when LinkedProperty changes later.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using telrara.Objects;
using telrara.Controls.PropertyEditors;
using rsk.Objects;

namespace telrara.Controls
{
    /// <summary>
    /// Interaction logic for BlockTimePropertyEditor.xaml
    /// </summary>
    public partial class BlockTimePropertyEditor : UserControl, IPropertyEditor
    {
        private IProperty _linkedProperty = null;

        public BlockTimePropertyEditor()
        {
            InitializeComponent();
            DataContext = this;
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

        /// <summary>
        /// Имя свойства
        /// </summary>
        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return "";
                }
                else
                {
                    return _linkedProperty.DisplayName;
                }
            }
        }

        /// <summary>
        /// Всплывающее сообшение для редактирования свойства
        /// </summary>
        public System.Windows.Controls.ToolTip PropertyToolTip
        {
            get
            {
                // A missing or blank tooltip yields null, so no empty tooltip appears.
                if (_linkedProperty == null)
                {
                    return null;
                }
                else
                {
                    string tooltip = _linkedProperty.ToolTip;
                    if (String.IsNullOrWhiteSpace(tooltip))
                    {
                        return null;
                    }
                    else
                    {
                        System.Windows.Controls.ToolTip result = new System.Windows.Controls.ToolTip();
                        result.Content = tooltip;
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// Значение свойства
        /// </summary>
        public string Value
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return "";
                }
                else
                {
                    // Properties of any other type show as an empty string.
                    CConvertibleUnitOfMeasurementProperty prop = _linkedProperty as CConvertibleUnitOfMeasurementProperty;
                    if (prop == null)
                    {
                        return "";
                    }
                    else
                    {
                        // A NaN value on a property with an owner is shown through the owner's
                        // CalculationTime: "---" if that is NaN too, otherwise ">" followed by its
                        // formatted text, for example ">600" when the calculation time formats as
                        // 600. With no owner, the NaN value falls through to the property's own
                        // formatting.
                        if (Double.IsNaN(prop.getValue()))
                        {
                            IObject owner = prop.LinkedObject;
                            if (owner != null)
                            {
                                CConvertibleUnitOfMeasurementProperty calcTime = owner.getProperty("CalculationTime") as CConvertibleUnitOfMeasurementProperty;
                                if (Double.IsNaN(calcTime.getValue()))
                                {
                                    return "---";
                                }
                                else
                                {
                                    // The F0 specifier does not apply to a string argument, so the
                                    // text appears exactly as ToFormattedString returns it.
                                    return String.Format(">{0:F0}", calcTime.ToFormattedString());
                                }
                            }
                        }
                        return prop.ToFormattedString();
                    }
                }
            }
            set
            {
            }

        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only the Enter key is handled; other keys reach the box as usual.
            if (e.Key != Key.Return) return;
            TextBox box = sender as TextBox;
            if (box != null)
            {
                Value = box.Text;
            }
        }

        /// <summary>
        /// Доступно ли редактирование данного свойства
        /// </summary>
        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty == null)
                {
                    return false;
                }
                else
                {
                    return !(_linkedProperty.IsReadOnly);
                }
            }
        }

        public double WidthEditField
        {
            get
            {
                if (_linkedProperty == null)
                {
                    // Returns -1 while no property is linked.
                    return -1;
                }
                else
                {
                    return _linkedProperty.WidthEditField;
                }

            }
        }
    }
}
