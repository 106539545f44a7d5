/*
 * Shows a grouped list of OverrideRadiusControlZoneData rows, each with its own check box, plus a
 * select-all/none check box in each group header, and expects to sit directly in a Window. Ticking
 * a group's header box sets IsOverrideRadiusControlZone on every row of that group; changing a
 * row's box recomputes the header as true, false or indeterminate. Both handlers find their group
 * by walking up the visual tree from the clicked element to its GroupItem, whose DataContext is
 * the CollectionViewGroup. The button confirms the dialog by setting DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using telrara.Utils;
using System.Windows;
using System.Windows.Controls;

namespace rsk.Controls
{
    /// <summary>
    /// Interaction logic for OverrideRadiusControlZoneControl.xaml
    /// </summary>
    public partial class OverrideRadiusControlZoneControl : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /* Members for NotifyPropertyChanged method */
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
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

        /// <summary>
        /// Set by the caller before display; only items of type OverrideRadiusControlZoneData take
        /// part in the group handlers, as OfType drops any others.
        /// </summary>
        public System.Windows.Data.ListCollectionView OverrideRadiusControlZones { get; set; }

        /// <summary>
        /// Default header texts for the four columns; they are plain auto-properties that can be
        /// replaced, but they raise no change notification.
        /// </summary>
        public string DetectorTypeColumnName { get; set; } = "Тип извещателя";
        public string OldValueColumnName { get; set; } = "Старое значение";
        public string NewValueColumnName { get; set; } = "Новое значение";
        public string DoOverrideValueColumnName { get; set; } = "Применить";

        public OverrideRadiusControlZoneControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// Reads the group's name and its OverrideRadiusControlZoneData rows from the
        /// CollectionViewGroup in the GroupItem's DataContext. The outputs stay an empty string and
        /// null when the GroupItem is null or holds no such group. The returned flag is false on
        /// every path, and both handlers rely on the out values.
        /// </summary>
        private bool FindGroupNameAndItems(GroupItem groupItem, out string groupName, out IEnumerable<OverrideRadiusControlZoneData> items)
        {
            bool bRes = false;

            groupName = string.Empty;
            items = null;
            if (groupItem != null)
            {
                var collectionViewGroup = groupItem.DataContext as System.Windows.Data.CollectionViewGroup;
                if (collectionViewGroup != null)
                {
                    groupName = collectionViewGroup.Name.ToString();
                    items = collectionViewGroup.Items.OfType<OverrideRadiusControlZoneData>();
                }
            }

            return bRes;
        }

        /// <summary>
        /// Works out the header state: true when no row is unchecked, false when no row is checked,
        /// null (indeterminate) for a mix; e.g. rows true, false, true give null. An empty group
        /// gives false and a null sequence gives null. If both flags survive, false wins because it
        /// is assigned last.
        /// </summary>
        private bool? DetectCheckedSelectAllNone(IEnumerable<OverrideRadiusControlZoneData> items)
        {
            //Выяснить мы заполнили все или нет
            bool? eCheckedState = null;
            if (items != null)
            {
                if (items.Count() > 0)
                {
                    bool bIsCheckedSelectAll = true;
                    bool bIsCheckedSelectNone = true;
                    foreach (var one in items)
                    {
                        if (bIsCheckedSelectAll)
                        {
                            if (one.IsOverrideRadiusControlZone == false)
                            {
                                bIsCheckedSelectAll = false;
                            }
                        }

                        if (bIsCheckedSelectNone)
                        {
                            if (one.IsOverrideRadiusControlZone == true)
                            {
                                bIsCheckedSelectNone = false;
                            }
                        }
                    }

                    if (bIsCheckedSelectAll) eCheckedState = true;
                    if (bIsCheckedSelectNone) eCheckedState = false;
                }
                else
                {
                    eCheckedState = false;
                }
            }

            return eCheckedState;
        }

        private void CheckBox_IsCheckedSelectAllNone(object sender, RoutedEventArgs e)
        {
            string strGroupName = string.Empty;
            IEnumerable<OverrideRadiusControlZoneData> items = null;
            var cb = sender as CheckBox;
            // An indeterminate header box counts as unchecked, so a click that leaves it in that
            // state clears every row in the group.
            bool isChecked = cb.IsChecked.GetValueOrDefault(false);
            FindGroupNameAndItems(telrara.Utils.UIHelper.FindVisualParent<GroupItem>(cb), out strGroupName, out items);
            if (items != null)
            {
                foreach (var one in items)
                {
                    if (one != null)
                    {
                        one.IsOverrideRadiusControlZone = isChecked;
                    }
                }
            }
            // Marks the routed event handled so it stops travelling further up the tree.
            e.Handled = true;
        }

        private void CellCheckBox_IsUseMaxParameterValueChanged(object sender, RoutedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            string strGroupName = string.Empty;
            IEnumerable<OverrideRadiusControlZoneData> items = null;

            GroupItem groupItem = telrara.Utils.UIHelper.FindVisualParent<GroupItem>(fe);

            FindGroupNameAndItems(groupItem, out strGroupName, out items);
            // Every row of the group is re-read after each cell change instead of keeping counts,
            // so the header matches the rows as they are now.
            bool? eCheckedState = DetectCheckedSelectAllNone(items);

            //Переключить в соответствующее положение CheckBox SelectAllNone
            var cb = telrara.Utils.UIHelper.FindChild<CheckBox>(groupItem, "cbGroup");
            // The header box is looked up by the name cbGroup inside the same GroupItem; when it
            // is not found, the header is left unchanged.
            if (cb != null)
            {
                cb.IsChecked = eCheckedState;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The direct cast needs the control's Parent to be a Window, and in WPF setting
            // DialogResult needs that window to have been opened with ShowDialog.
            var parent = (Window)this.Parent;
            parent.DialogResult = true;
            parent.Close();
        }
    }
}
