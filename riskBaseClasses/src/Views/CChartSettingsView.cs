/*
 * Builds a panel of check boxes that switch chart data sources on and off for the object under the
 * cursor. Each cursor change clears the linked StackPanel. If the current object is a chart or a
 * group, it then adds a select-all box followed by one box per data source, each box tagged with
 * its source. Clicking a box writes IsVisible on the tagged source, keeps the select-all box in
 * step, and sends message 4097 on MessageBus. Nothing is drawn until linkWithControl has supplied
 * a StackPanel.
 */
using telrara.Buses;
using telrara.Objects;
using telrara.Views;
using rsk.Objects;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace rsk.Views
{
    public abstract class CChartSettingsView : CCursorView
    {
        /// <summary>
        /// Receives the generated check boxes; set only by linkWithControl and null until a
        /// StackPanel is linked.
        /// </summary>
        StackPanel _panel;
        /// <summary>
        /// Select-all box of the current set, or null when the current object has no data sources.
        /// </summary>
        CheckBox _selectAllCheckBox;

        public override void linkWithControl(object control)
        {
            // Controls of any other type are ignored and leave the panel unchanged.
            if (control is StackPanel)
            {
                _panel = control as StackPanel;
            }
        }

        public override void onCursorChanged()
        {
            base.onCursorChanged();
            recreateControls();
        }

        private void recreateControls()
        {
            if (_panel == null)
            {
                return;
            }
            // Cursor changes can arrive on another thread, and WPF elements may only be touched on
            // their own thread, so the rebuild is re-posted asynchronously to the panel's
            // dispatcher.
            if (!_panel.Dispatcher.CheckAccess())
            {
                _panel.Dispatcher.BeginInvoke(new System.Action(recreateControls));
                return;
            }
            // Cleared before the type check, so moving to an unsupported object leaves the panel
            // empty.
            _panel.Children.Clear();

            IObject obj = getCurrentObject();
            if (!(obj is IChart) && !(obj is CGroupObject))
            {
                return;
            }
            List<IChartDataSource> datasources = new List<IChartDataSource>();
            getDataSources(obj, datasources);

            // Reset so that a box from an earlier rebuild is not kept when the new object has no
            // sources.
            _selectAllCheckBox = null;

            if (datasources.Count > 0)
            {
                _selectAllCheckBox = new CheckBox();
                _selectAllCheckBox.Content = LocalizerBus.getL("SelectAll");
                _selectAllCheckBox.Margin = new Thickness(2, 2, 2, 10);
                _panel.Children.Add(_selectAllCheckBox);
            }

            // Starts true and turns false at the first hidden source. For example, three sources
            // with one hidden leave select-all unchecked. Sources that get no box still count
            // here.
            bool is_all_checked = true;
            for (int i = 0; i < datasources.Count; i++)
            {
                IChartDataSource ds = datasources[i];

                addCheckBox(ds);
                if (!ds.IsVisible)
                {
                    is_all_checked = false;
                }
            }

            if (_selectAllCheckBox != null)
            {
                _selectAllCheckBox.IsChecked = is_all_checked;
                // Attached after IsChecked is set; setting IsChecked in code does not raise Click.
                _selectAllCheckBox.Click += selectAllCheckBox_Click;
            }

        }

        /// <summary>
        /// Appends rather than replaces, so the caller's list collects sources across the recursive
        /// calls. A chart adds its own sources. A group adds those of its direct children that are
        /// charts; children of other kinds, nested groups included, are skipped.
        /// </summary>
        private void getDataSources(IObject obj, List<IChartDataSource> sources)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is IChart)
            {

                List<IChartDataSource> curr_sources = (obj as IChart).getDataSources();
                sources.AddRange(curr_sources);
                return;
            }

            if (obj is CGroupObject)
            {

                foreach (IObject child in (obj as CGroupObject).getObjects())
                {
                    if (child is IChart)
                    {
                        getDataSources(child, sources);
                    }

                }
            }

        }

        private void selectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;

            // Every child of the panel is a CheckBox, the select-all box included. Its Tag is
            // null, so only its IsChecked is reassigned.
            foreach (CheckBox cb in _panel.Children)
            {
                cb.IsChecked = checkbox.IsChecked;
                IChartDataSource ds = cb.Tag as IChartDataSource;
                if (ds != null)
                {
                    ds.IsVisible = cb.IsChecked.Value;
                }

            }

            // Sent once with no argument after all sources are updated, unlike the per-box
            // handler, which passes the changed source.
            MessageBus.sendMessage(4097);
        }

        private CheckBox addCheckBox(IChartDataSource source)
        {
            if (source == null)
            {
                return null;
            }
            if (_panel == null)
            {
                return null;
            }
            // A source without a linked object gets no box, so it cannot be toggled from this
            // panel.
            IObject calc_point = source.LinkedObject;
            if (calc_point == null)
            {
                return null;
            }
            string content = calc_point.getName() + ", " + LocalizerBus.getL(source.Quantity);
            if (!string.IsNullOrWhiteSpace(content))
            {
                // WPF reads a single underscore in content as an access-key marker and hides it.
                // Doubling it makes a name such as "T_1" display with its underscore.
                content = content.Replace("_", "__");
            }

            CheckBox c = new CheckBox();
            c.Content = content;
            c.Tag = source;
            c.IsChecked = source.IsVisible;

            c.Click += checkBox_Click;
            c.Margin = new Thickness(2, 2, 2, 2);

            _panel.Children.Add(c);
            return c;
        }

        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox == null)
            {
                return;
            }

            IChartDataSource ds = checkbox.Tag as IChartDataSource;
            if (ds == null)
            {
                return;
            }

            //Определяем, галочка на "Отобразить все"
            bool are_all_checked = true;
            // When Click fires, the clicked box already holds its new state, so the scan sees it;
            // the select-all box is left out.
            foreach (CheckBox cb in _panel.Children)
            {
                if (cb != _selectAllCheckBox)
                {
                    // Compared with false, so an indeterminate (null) box still counts as checked.
                    if (cb.IsChecked == false)
                    {
                        are_all_checked = false;
                        break;
                    }
                }
            }
            if (_selectAllCheckBox != null)
            {
                _selectAllCheckBox.IsChecked = are_all_checked;
            }

            //Собственно, меняем видимость источника
            ds.IsVisible = checkbox.IsChecked.Value;

            MessageBus.sendMessage(4097, ds);

        }

    }
}
