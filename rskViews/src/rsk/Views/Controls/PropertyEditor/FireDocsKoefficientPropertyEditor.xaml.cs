/*
 * Property-grid editor for a multi-select property, identical in structure to the Kf variant but
 * opening FireDocsKoefficientPropertyDialog instead. The control binds to itself, so the XAML
 * reads the label, enabled state, width and calculated Value from its own properties. The browse
 * button edits the property's dictionary in a modal dialog and then raises PropertyChanged for
 * Value, so the displayed number is recalculated through getCalcValue. Typed text is parsed as a
 * double and assigned to Value on Return or when focus is lost.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using telrara.Controls.PropertyEditors;
using telrara.Objects;


namespace rsk.Views.Controls.PropertyEditor
{
	/// <summary>
	/// Interaction logic for FireDocsKoefficientPropertyEditor.xaml
	/// </summary>
	public partial class FireDocsKoefficientPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}
		private IProperty _linkedProperty = null;

		public FireDocsKoefficientPropertyEditor()
		{
			InitializeComponent();
			this.DataContext = this;
		}

		public void BeforeAddPropertyEditor()
		{

		}

		//--------------------------------------------------------------------------
		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			// If the linked property is not a CComboBoxMultiProperty, clicking browse has no
			// effect.
			CComboBoxMultiProperty cbm = _linkedProperty as CComboBoxMultiProperty;

			if (cbm == null)
				return;

			rsk.Views.Controls.Dialogs.FireDocsKoefficientPropertyDialog dlg = new rsk.Views.Controls.Dialogs.FireDocsKoefficientPropertyDialog();
			dlg.Title = telrara.Buses.LocalizerBus.getL(cbm.DisplayName);
			dlg.Value = cbm.getValue();
			dlg.DescriptionLabel = cbm.ToolTip;

			// A null value is replaced by an empty Dictionary<string, object> stored in the
			// property, so the dialog never opens with a null Value.
			if (dlg.Value == null)
			{
				cbm.setValue(new Dictionary<string, object>());
				dlg.Value = cbm.getValue();
			}

			// The notification is raised only after the modal dialog closes, so the binding
			// rereads Value once the edit is finished, whatever the dialog result.
			dlg.ShowDialog();
			OnPropertyChanged("Value");
		}

		private void txtValue_KeyDown(object sender, KeyEventArgs e)
		{
			// All keys except Return are ignored. The sender must be a TextBox for the text to be
			// parsed.
			if (e.Key != Key.Return)
				return;

			TextBox box = sender as TextBox;

			if (box != null)
			{
				double f = 0;
				if (telrara.Common.CCommonFunctions.TryStrToDouble(box.Text, out f))
					this.Value = f;
			}
		}

		private void txtValue_LostFocus(object sender, RoutedEventArgs e)
		{
			double f = 0;
			// Assignment happens only for parsable text that differs from the current calculated
			// Value.
			if (telrara.Common.CCommonFunctions.TryStrToDouble(txtValue.Text, out f))
				if (this.Value != f)
					this.Value = f;
		}

		public IProperty LinkedProperty
		{
			get { return _linkedProperty; }
			set
			{
				_linkedProperty = value;
			}
		}


		//--------------------------------------------------------------------------
		//Название свойства, отображаемый в левой колонке пропертиса----------------
		//--------------------------------------------------------------------------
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

		//--------------------------------------------------------------------------
		//Значение свойства  -------------------------------------------------------
		//--------------------------------------------------------------------------
		public double Value
		{
			get
			{
				// The getter yields 0 when there is no CComboBoxMultiProperty or no getCalcValue
				// delegate, and otherwise returns the delegate's result.
				CComboBoxMultiProperty lProperty = _linkedProperty as CComboBoxMultiProperty;
				if (lProperty == null)
					return 0;

				if (lProperty.getCalcValue == null)
					return 0;

				return lProperty.getCalcValue();
			}
			set
			{
			}
		}

		//--------------------------------------------------------------------------
		public Boolean IsPropertyEnabled
		{
			get
			{
				// The editor is disabled while unlinked, and also when the property reports
				// IsReadOnly as true.
				if (_linkedProperty == null)
					return false;
				else
					return (_linkedProperty.IsReadOnly != true);
			}
		}

		//--------------------------------------------------------------------------
		public double WidthEditField
		{
			get
			{
				// The value -1 is returned while no property is linked.
				if (_linkedProperty == null)
					return -1;
				else
					return _linkedProperty.WidthEditField;
			}
		}
	}
}
