/*
 * A dialog body that adds one button per distinct DialogResult. A click stores that value in
 * Result and sets the hosting Window's DialogResult to true, which ends a ShowDialog call. The
 * control's Parent must be a Window, or the cast in the click handler throws.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DialogResult = System.Windows.Forms.DialogResult;

namespace telrara.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for CCustomDialog.xaml
    /// </summary>
    public partial class CCustomDialog : UserControl
    {
        List<DialogResult> _buttons = new List<DialogResult>();
        public CCustomDialog()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public void addButton(DialogResult type)
        {
            if (!_buttons.Contains(type))
            {
                _buttons.Add(type);
                Button btn = new Button();
                btn.Tag = type;
                btn.Click += btn_Click;
                // The button text is "L_" plus the enum name, for example "L_OK". Repeated types
                // are skipped by the Contains check above.
                btn.Content = "L_" + type.ToString();
                btn.Width = 80;
                btn.Margin = new Thickness(4,0,0,0);

                buttonPanel.Children.Add(btn);
            }
        }

        void btn_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                Result = (DialogResult)btn.Tag;
                ((Window)Parent).DialogResult = true;
            }
        }

        public string Message { get; set; }
        public DialogResult Result { get; set; }
    }
}
