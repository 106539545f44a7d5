/*
 * A modal dialog that renames every member of a CGroupObject to one base name plus a two-digit
 * index. ShowRenameObjectsDialog opens it only for groups. On load, the text box is filled with
 * the first member's current name, and on Rename each member gets the typed name with a suffix.
 * With IsUseOldIndexes set, a member keeps the number that ends its old name. Otherwise members
 * are numbered from 1 in the order the group returns them.
 */
using telrara.Info;
using telrara.Buses;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


namespace rsk.Controls
{
    /// <summary>
    /// Interaction logic for RskRenameObjectsDialog.xaml
    /// </summary>
    public partial class RskRenameObjectsDialog : Window
    {
        public CGroupObject CurrentObject { get; private set; }

        /// <summary>
        /// True by default, so existing trailing numbers are reused unless a caller turns this off.
        /// </summary>
        public bool IsUseOldIndexes { get; set; } = true;

        public RskRenameObjectsDialog()
        {
            InitializeComponent();

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = ParameterBus.getParameter<Window>("MainWindow", null);

            this.DataContext = this;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Asks the message bus to localize this window's texts.
            MessageBus.sendQuery((int)QueryCode.LOCALIZE_WINDOW, "Window", this);

            CGroupObject group = CurrentObject;

            IObject[] objects = group.getObjects();

            // Only the first member's name is shown, because the loop stops after one pass. An
            // empty group leaves the text box as it is.
            for (int i = 0; i < objects.Length; i++)
            {
                IObject obj = objects[i];

                /*выводим текст со старым именем*/
                tbName.Text = obj.getName();

                break;
            }

        }
        private void Button_Rename_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            int index = 1;
            /*определить индекс*/
            if (true)
            {
                List<IObject> objects = new List<IObject>(CurrentObject.getObjects());
                objects.Sort(ObjectsSort);
            }

            foreach (IObject obj in CurrentObject.getObjects())
            {
                // Every member gets the same base text, and only the suffix differs between them.
                string strName = tbName.Text;

                //сохраняем порядковый индекс

                string strNameIndex = string.Empty;

                if (this.IsUseOldIndexes)
                {
                    string strOldName = obj.getName();

                    // The last space or underscore marks where a trailing number would start.
                    int startIdx = strOldName.LastIndexOfAny(new char[] { ' ', '_' });

                    /*если есть индекс*/
                    if (startIdx != -1 && int.TryParse(strOldName.Substring(startIdx + 1), out index))
                    {
                        // For example, Room_7 splits at the underscore and parses 7, giving _07,
                        // so the base name Hall becomes Hall_07. A name with no parsable trailing
                        // number, such as Room_A, gets no suffix.
                        strNameIndex = string.Format("_{0:00}", index++);
                    }
                }
                else
                {
                    // Sequential numbering starts from the initial 1, giving _01, _02 and so on.
                    // The 00 format only sets a minimum width, so 100 appears as _100.
                    strNameIndex = string.Format("_{0:00}", index++);
                }


                obj.setName(strName + strNameIndex);

            }

            Close();
        }


        /// <summary>
        /// Orders two IOrderedObject items by Order. Other pairs, or pairs with equal Order, are
        /// ordered by name.
        /// </summary>
        private int ObjectsSort(IObject x, IObject y)
        {
            
            if (x is IOrderedObject   )
            {
                var xorder = (IOrderedObject)x;
                if (y is IOrderedObject)
                {
                    var yorder = (IOrderedObject)y;


                    if (xorder.Order != yorder.Order)
                        return xorder.Order.CompareTo(yorder.Order);
                }


            }

            return x.getName().CompareTo(y.getName());

        }

        public static void ShowRenameObjectsDialog(IObject obj)
        {
            CGroupObject group = obj as CGroupObject;

            // Objects that are not groups are ignored, and no dialog opens.
            if (group != null)
            {
                RskRenameObjectsDialog  dialog = new RskRenameObjectsDialog();

                dialog.CurrentObject = group;

                dialog.ShowDialog();
            }
        }
    }
}
