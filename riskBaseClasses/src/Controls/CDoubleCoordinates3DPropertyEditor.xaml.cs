/*
 * Edits a 3D coordinate property whose value is a List<double> holding X, Y and Z at indexes 0, 1
 * and 2, through three text boxes that each commit on Enter. GetXYZ fetches the property's list on
 * every access, so no copy of the coordinates is kept here. Each Value setter parses its text with
 * TryStrToDouble, writes into that list and then raises onValueChangedByUser. Getters show an
 * empty string while no property is linked or its value is not a List<double>.
 */
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using telrara.Objects;
using telrara.Common;
using System.ComponentModel;
using telrara.Buses;
using telrara.Controls.PropertyEditors;
using rsk.Controls;

namespace rsk.Controls
{
    public partial class CDoubleCoordinates3DPropertyEditor : UserControl, IPropertyEditor, System.ComponentModel.INotifyPropertyChanged
    {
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

        /// <summary>
        /// The pattern match returns the value only when it is a List&lt;double&gt;; any other
        /// type, or no linked property, gives null, and callers then show empty text and skip the
        /// write.
        /// </summary>
        private List<double> GetXYZ()
        {
            if (_linkedProperty != null)
            {
                if (_linkedProperty.getValueAsObject() is List<double> c)
                {
                    return c;
                }
            }
            return null;
        }

        public string ValueX   // property
        {
            get
            {
                var xyz = GetXYZ();
                if (xyz != null)
                {
                    // double.ToString uses the current culture. Reading indexes 0 to 2 needs at
                    // least three elements in the list; a shorter list makes the indexer throw
                    // ArgumentOutOfRangeException.
                    return xyz[0].ToString();
                }
                return string.Empty;
            }

            set
            {
                var xyz = GetXYZ();
                // The element is written in place in the list from getValueAsObject, not through
                // setValue; text that does not parse leaves the coordinate as it was.
                if (xyz != null && CCommonFunctions.TryStrToDouble(value, out var v))
                {
                    xyz[0] = v;
                }
                // Raised after the parse attempt whether or not the text was accepted, so
                // listeners are notified even for input that was not applied.
                _linkedProperty.onValueChangedByUser();
            }
        }

        public string ValueY   // property
        {
            get
            {
                var xyz = GetXYZ();
                if (xyz != null)
                {
                    return xyz[1].ToString();
                }
                return string.Empty;
            }

            set
            {
                var xyz = GetXYZ();
                // Same flow as ValueX, on index 1.
                if (xyz != null && CCommonFunctions.TryStrToDouble(value, out var v))
                {
                    xyz[1] = v;
                }
                _linkedProperty.onValueChangedByUser();
            }
        }

        public string ValueZ   // property
        {
            get
            {
                var xyz = GetXYZ();
                if (xyz != null)
                {
                    return xyz[2].ToString();
                }
                return string.Empty;
            }

            set
            {
                var xyz = GetXYZ();
                // Same flow as ValueX, on index 2.
                if (xyz != null && CCommonFunctions.TryStrToDouble(value, out var v))
                {
                    xyz[2] = v;
                }
                _linkedProperty.onValueChangedByUser();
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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when object.Equals reports no change; otherwise stores
        /// the value and raises PropertyChanged under the caller's member name.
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
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public CDoubleCoordinates3DPropertyEditor()
        {
            InitializeComponent();
            // Makes the editor its own data context, so element bindings resolve against ValueX,
            // ValueY, ValueZ and the other members here.
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {
        }

        private void TextBoxX_KeyDown(object sender, KeyEventArgs e)
        {
            // Each box commits only on Return and only its own coordinate; the other two elements
            // of the list are not touched.
            if (e.Key != Key.Return)
            {
                return;
            }
            var tb = sender as TextBox;
            if (tb != null)
            {
                this.ValueX = tb.Text;
            }
        }
        private void TextBoxY_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            var tb = sender as TextBox;
            if (tb != null)
            {
                this.ValueY = tb.Text;
            }
        }
        private void TextBoxZ_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return)
            {
                return;
            }
            var tb = sender as TextBox;
            if (tb != null)
            {
                this.ValueZ = tb.Text;
            }
        }

    }
}
