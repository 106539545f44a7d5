/*
 * Edits a list-valued unit-of-measurement property in the property grid through IPropertyEditor.
 * The linked property is the only state, and every getter falls back to a neutral value while it
 * is null. Text typed into the box is committed on Enter, reduced to one number by GetAsSeconds
 * and written with setValue, followed by onValueChangedByUser. The browse button opens a list
 * dialog instead, refills the property's list from the edited rows, resets the tooltip and sends
 * UPDATE_PROPERTY_VIEW with the owning object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using telrara.Controls.PropertyEditors;
using telrara.Utils;

namespace rsk.Controls
{
    /// <summary>
    /// Логика взаимодействия для CConvertibleUnitOfMeasurementListPropertyEditor.xaml
    /// </summary>
    public partial class CConvertibleUnitOfMeasurementListPropertyEditor : UserControl, IPropertyEditor, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The editor's only state; assigned through LinkedProperty and read by every getter, the
        /// key handler and the browse dialog code.
        /// </summary>
        private telrara.Objects.IProperty _linkedProperty;
        public telrara.Objects.IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            set { _linkedProperty = value; }
        }
        public string PropertyName
        {
            get
            {
                return _linkedProperty == null ? string.Empty : _linkedProperty.DisplayName;
            }
        }

        /// <summary>
        /// A new ToolTip is built on each read, and only for non-blank text; null means no tooltip,
        /// which is also the result when no property is linked.
        /// </summary>
        public ToolTip PropertyToolTip
        {
            get
            {
                ToolTip tt = null;
                if (_linkedProperty != null)
                {
                    var sToolTip = _linkedProperty.ToolTip;
                    if (!string.IsNullOrWhiteSpace(sToolTip))
                    {
                        tt = new ToolTip();
                        tt.Content = sToolTip;
                    }
                }
                return tt;
            }
        }
        public string Value
        {
            get
            {
                // Shows the property's own formatted text, so the box displays whatever
                // ToFormattedString produces rather than the raw list.
                return _linkedProperty == null ? string.Empty : _linkedProperty.ToFormattedString();
            }

            set
            {
                // Nothing is written when unlinked; otherwise the text becomes one number through
                // GetAsSeconds, and onValueChangedByUser is raised only after setValue so
                // listeners see the new value.
                if (_linkedProperty != null)
                {
                    _linkedProperty.setValue(GetAsSeconds(value));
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
                // Fallback width when no property is linked; MinWidthEditField falls back to 0.0
                // in the same way.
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

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when object.Equals finds the value unchanged; otherwise
        /// stores it and raises PropertyChanged under the caller's member name, which
        /// CallerMemberName fills in.
        /// </summary>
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

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        public CConvertibleUnitOfMeasurementListPropertyEditor()
        {
            InitializeComponent();
            // Makes the editor its own data context, so element bindings resolve against members
            // such as Value and IsPropertyEnabled.
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits; any other key leaves the property untouched, so typed text is
            // not applied until Enter is pressed.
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
        /// Turns user text into a number. Blank text gives 0. Text that does not parse as a whole
        /// is cut from the right until a prefix parses, dropping a trailing suffix: "15 min" fails,
        /// then "15 mi" and "15 m" fail, and "15 " trimmed to "15" gives 15. The number passes
        /// through AutoToSeconds before it is returned.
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
                // The shortest prefix tried has one character; the empty prefix is never tried. If
                // no prefix parses, value holds whatever the last failed TryStrToDouble call wrote
                // to its out argument.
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

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var rke = new Controls.RskListValuesEditorDialog();
            // The dialog is filled and shown only when the linked property is a
            // CConvertibleUnitOfMeasurementListProperty; for any other property the click does
            // nothing.
            var p = this._linkedProperty as Objects.CConvertibleUnitOfMeasurementListProperty;
            if (p != null)
            {
                // Read once per click and used both for the column header and for converting the
                // edited rows back, so both follow the same setting.
                bool bIsTimeInMinutes = telrara.Buses.ConfigBus.getParameter<bool>("IsTimeInMinutes", false);
                // Each value from GetValueInMeasureUnit becomes one RecordListValuesEditor row, so
                // the user edits numbers in the unit that method returns.
                rke.Values = new System.Collections.ObjectModel.ObservableCollection<RecordListValuesEditor>(p.GetValueInMeasureUnit().ConvertAll(v => new RecordListValuesEditor() { Value = v }));
                rke.HeaderName = bIsTimeInMinutes ? telrara.Buses.LocalizerBus.getL("TimeMinutesAxisTitle") : telrara.Buses.LocalizerBus.getL("TimeAxisTitle");
                // ShowDialog returns bool?, so only an explicit true applies the edits; cancelling
                // or closing leaves the list as it was.
                if (rke.ShowDialog() == true)
                {
                    var list = p.getValue();
                    // The list returned by getValue is cleared and refilled from the dialog rows
                    // in their order; no setValue call follows.
                    list.Clear();
                    
                    foreach(var one in rke.Values)
                    {
                        // With IsTimeInMinutes on, each row is multiplied by 60, e.g. a row of 2
                        // is stored as 120; otherwise it is stored as entered.
                        if (bIsTimeInMinutes)
                        {
                            list.Add(one.Value * 60);
                        }
                        else
                        {
                            list.Add(one.Value);
                        }
                    }

                    // The tooltip is reset to the formatted list so hovering shows the new values,
                    // then UPDATE_PROPERTY_VIEW is sent carrying the owning object.
                    p.ToolTip = p.ToFormattedString();
                    telrara.Buses.MessageBus.sendMessage((int)telrara.Info.MessageCode.UPDATE_PROPERTY_VIEW, p.LinkedObject);
                }
            }
        }
    }
}
