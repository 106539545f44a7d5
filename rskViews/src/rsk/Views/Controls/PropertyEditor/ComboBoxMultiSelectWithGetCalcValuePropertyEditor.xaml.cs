/*
 * User control that edits a multi-select combo-box property whose display value is calculated.
 * Assigning LinkedProperty binds the inner combo box to the property's items and selection and
 * hands it the property's getCalcValue delegate. Selection changes made in the control are
 * reported back through the property's onValueChanged. The remaining getters supply the label,
 * enabled state and field width, and fall back to defaults while no property is linked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using telrara.Controls.PropertyEditors;
using telrara.Objects;


namespace rsk.Views.Controls.PropertyEditor
{
	/// <summary>
	/// Interaction logic for ComboBoxMultiSelectWithGetCalcValuePropertyEditor.xaml
	/// </summary>
	public partial class ComboBoxMultiSelectWithGetCalcValuePropertyEditor : UserControl, IPropertyEditor
	{
		private IProperty _linkedProperty = null;

		public ComboBoxMultiSelectWithGetCalcValuePropertyEditor()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		public void BeforeAddPropertyEditor()
		{
		}

		public IProperty LinkedProperty
		{
			get {
				return _linkedProperty;
			}
			set
			{
				_linkedProperty = value;
				// This is a direct cast, so any linked property that is not a
				// CComboBoxMultiProperty throws InvalidCastException here, before anything is
				// bound.
				CComboBoxMultiProperty lProperty = (CComboBoxMultiProperty)_linkedProperty;
				comboBox.getCalcValue = new MultiSelectComboBoxWithGetCalcValue.MultiSelectComboBoxWithGetCalcValue.GetCalcValue(lProperty.getCalcValue);
				comboBox.ItemsSource = lProperty.Items;
				comboBox.SelectedItems = lProperty.SelectedItems;

				comboBox.onSelectedChanged += onSelectedChanged;

				// Runs after the combo box is bound and subscribed, and passes the property's own
				// SelectedItems back into setValue.
				lProperty.setValue(lProperty.SelectedItems);
			}
		}

		private void onSelectedChanged()
		{
			// This handler is only attached inside the LinkedProperty setter, so _linkedProperty
			// has already been assigned whenever it runs.
			_linkedProperty.onValueChanged();
		}

		public String PropertyName
		{
			get
			{
				if (_linkedProperty == null)
					return String.Empty;
				else
					return _linkedProperty.DisplayName;
			}
		}

		public Boolean IsPropertyEnabled
		{
			get
			{
				if (_linkedProperty == null)
					return false;
				else
					return (_linkedProperty.IsReadOnly != true);
			}
		}

		public double WidthEditField
		{
			get
			{
				// The value -1 is returned while no property is linked; otherwise the width comes
				// from the property.
				if (_linkedProperty == null)
					return -1;
				else
					return _linkedProperty.WidthEditField;
			}
		}
	}
}
