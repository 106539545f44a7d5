/*
 * Property-grid editor that shows a number calculated from a multi-select property and opens a
 * dialog for editing the property's underlying dictionary. Setting DataContext to the control
 * itself lets the XAML bind to PropertyName, Value, IsPropertyEnabled, WidthEditField and
 * PropertyToolTip. The browse button copies the title, value and tooltip into the dialog and shows
 * it modally. When the dialog closes, the control raises PropertyChanged for Value, and the
 * binding then recomputes the number through getCalcValue. The text-box handlers parse the typed
 * text and assign Value only when parsing succeeds.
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
	/// Interaction logic for FireDocsKfKoefficientPropertyEditor.xaml
	/// </summary>
	public partial class FireDocsKfKoefficientPropertyEditor : UserControl, IPropertyEditor, INotifyPropertyChanged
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

		public FireDocsKfKoefficientPropertyEditor()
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
			// The `as` cast makes the browse button do nothing when the linked property is missing
			// or has another type.
			CComboBoxMultiProperty cbm = _linkedProperty as CComboBoxMultiProperty;

			if (cbm == null)
				return;

			rsk.Views.Controls.Dialogs.FireDocsKfKoefficientPropertyDialog dlg = new rsk.Views.Controls.Dialogs.FireDocsKfKoefficientPropertyDialog();
			// The dialog title is the localized form of the property's display name, and the
			// tooltip text becomes the dialog's description.
			dlg.Title = telrara.Buses.LocalizerBus.getL(cbm.DisplayName);
			dlg.Value = cbm.getValue();
			dlg.DescriptionLabel = cbm.ToolTip;

			// When the property holds no value, an empty Dictionary<string, object> is stored
			// first and then read back, so the dialog receives whatever getValue returns after
			// that reset rather than null.
			if (dlg.Value == null)
			{
				cbm.setValue(new Dictionary<string, object>());
				dlg.Value = cbm.getValue();
			}

			// ShowDialog blocks until the dialog closes. The result is not checked, so the Value
			// notification below is raised whether or not the user confirms.
			dlg.ShowDialog();
			OnPropertyChanged("Value");
		}

		private void txtValue_KeyDown(object sender, KeyEventArgs e)
		{
			// Only the Return key is handled. Every other key passes through unchanged.
			if (e.Key != Key.Return)
				return;

			TextBox box = sender as TextBox;

			if (box != null)
			{
				double f = 0;
				// Value is assigned only when the text parses to a double. Unparsable text leaves
				// Value as it was.
				if (telrara.Common.CCommonFunctions.TryStrToDouble(box.Text, out f))
					this.Value = f;
			}
		}

		private void txtValue_LostFocus(object sender, RoutedEventArgs e)
		{
			double f = 0;
			// The parsed number is assigned only when it differs from the current Value. For
			// example, if Value is 2.5 and the box holds 2.5, nothing is assigned.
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
				// This getter returns 0 when no CComboBoxMultiProperty is linked or when the
				// property has no getCalcValue delegate. Otherwise it returns the delegate's
				// result.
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
				if (_linkedProperty == null)
					return -1;
				else
					return _linkedProperty.WidthEditField;
			}
		}

		//--------------------------------------------------------------------------
		public ToolTip PropertyToolTip
		{
			get
			{
				if (_linkedProperty == null)
					return null;

				string text = _linkedProperty.ToolTip;
				// Null, empty or whitespace-only tooltip text yields no ToolTip. Otherwise a new
				// ToolTip object is created on each read.
				if (String.IsNullOrWhiteSpace(text))
					return null;

				return new ToolTip() { Content = text };
			}
		}
	}
}
