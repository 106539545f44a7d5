/*
 * Lets the user set a file-path property in two ways: by typing a path and pressing Enter, or by
 * picking a file in an open-file dialog. The control sets itself as its own DataContext, so
 * bindings read its properties, and each of those reads from the linked property. Every write goes
 * through Value, which parses the text into the linked property and then raises its user-change
 * notification. When the linked property is a CFilePathProperty, its Filter and Multiselect
 * settings shape the dialog, and its IsContentVisible flag decides whether the text box shows. The
 * names chosen in the dialog are stored back on it.
 */
using telrara.Objects;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;


namespace telrara.Controls
{
    /// <summary>
    /// Logique d'interaction pour FilePathPropertyEditor.xaml
    /// </summary>
    public partial class FilePathPropertyEditor : UserControl, Controls.PropertyEditors.IPropertyEditor
    {
        /// <summary>
        /// Stays null until LinkedProperty is assigned; every getter below returns a fallback value
        /// while it is null.
        /// </summary>
        private IProperty _linkedProperty = null;

        public FilePathPropertyEditor()
        {
            InitializeComponent();
            // Bindings on this control resolve against its own members, such as Value and
            // IsPropertyEnabled.
            this.DataContext = this;
        }

        public void BeforeAddPropertyEditor()
        {

        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits the typed text; every other key leaves the property unchanged.
            if (e.Key != Key.Return) return;

            TextBox txt = sender as TextBox;
            if(txt != null)
            {
                Value = txt.Text;
            }
        }

        //Add EmulateClick method that emulates click
        public void EmulateClick()
        {
            // Passes null event args, which the click handler never reads.
            btnBrowse_Click(btnBrowse, null);
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            string initdir = string.Empty;
            // Strips the Windows long-path prefix \\?\ so that the directory lookup and the dialog
            // get an ordinary path.
            string curPath = this.txtPath.Text.Replace("\\\\?\\", "");
            bool curpathvalid = false;
            // Any exception from an unusable path is swallowed, and the dialog then opens with no
            // initial folder. For example, "C:\data\a.txt" gives initdir "C:\data", which is used
            // only if that folder exists.
            if(!string.IsNullOrWhiteSpace(curPath))
                try
                {
                    initdir = System.IO.Path.GetDirectoryName(curPath);
                    curpathvalid = System.IO.Directory.Exists(initdir);
                }
                catch (Exception ex)
                {
                }

            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // Turns off the dialog's name checks, so it does not reject names it considers
            // invalid.
            dlg.ValidateNames = false;
            if (curpathvalid)
            {
                dlg.InitialDirectory = initdir;
                dlg.FileName = curPath;
            }
            var prop_ = _linkedProperty as CFilePathProperty;
            
            if (prop_ != null)
            {
                dlg.Filter = prop_.Filter;
                dlg.Multiselect = prop_.Multiselect;
                // Clears any earlier selection before showing the dialog, so a cancelled or failed
                // dialog leaves FileNames null.
                prop_.FileNames = null;
            }

            // Show open file dialog box
            bool? result = false;
            try
            {
                // If ShowDialog throws, the message is shown, result stays false, and the method
                // returns without changing anything.
                result = dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            // Process open file dialog box results
            if (result != true) return;

            // With Multiselect on, the property keeps every selected name, while the text box and
            // Value get only FileName, the first selection.
            if (prop_ != null)
                prop_.FileNames = dlg.FileNames;
            txtPath.Text = dlg.FileName.Replace("\\\\?\\", "");
            // Assigning Value parses the path into the property and raises the user-change
            // notification.
            Value = txtPath.Text;
        }


        #region IPropertyEditor Membres

        public IProperty LinkedProperty
        {
            get { return _linkedProperty; }
            // Assigning the property is the only point where the text box visibility gets
            // recomputed.
            set { this._linkedProperty = value;
                OnAfterSetLinkedProperty();
            }
        }
        /// <summary>
        ///hides the path text box 
        ///when the linked file path property 
        ///has no visible content
        /// </summary>
        void OnAfterSetLinkedProperty()
        {
            // Any linked property that is not a CFilePathProperty, and a null link, keep the text
            // box visible.
            Visibility v = Visibility.Visible;
            CFilePathProperty prop = _linkedProperty as CFilePathProperty;
            if(prop != null)
            {
                if (!prop.IsContentVisible) v = Visibility.Collapsed;
            }
            txtPath.Visibility = v;
        }

        public string PropertyName
        {
            get
            {
                if (_linkedProperty == null) return string.Empty;

                return _linkedProperty.DisplayName;
            }
        }

        public string Value
        {
            get
            {
                if (_linkedProperty == null) return string.Empty;

                // Shows the property's ToString form, which is also the form the Value setter
                // parses back.
                return _linkedProperty.ToString();
            }
            set
            {
                string v = value;

                if (_linkedProperty != null)
                {
                    _linkedProperty.parse(v);
                    _linkedProperty.onValueChangedByUser();
                }
            }
        }

        public bool IsPropertyEnabled
        {
            get
            {
                if (_linkedProperty == null) return false;

                return !_linkedProperty.IsReadOnly;
            }
        }

        public double WidthEditField
        {
            get
            {
                // Returns -1 while no property is linked.
                if (_linkedProperty == null) return -1;

                return _linkedProperty.WidthEditField;
            }
        }

        #endregion IPropertyEditor Membres
    }
}
