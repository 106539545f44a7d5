/*
 * Builds a row of checkboxes that switch individual chart data sources on and off for the chart,
 * or group of charts, under the cursor. Each cursor change clears the linked StackPanel and
 * rebuilds it: a separator, a first column holding Select all, then columns of up to five source
 * boxes. Clicking a source box sets that source's IsVisible and updates Select all; clicking
 * Select all sets every box and source. Both handlers then send UPDATE_COMPONENT_CONTROLS so the
 * charts redraw.
 */
using telrara.Buses;
using telrara.Objects;
using telrara.Views;
using rsk.Objects;
using rsk.Objects.Charts;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace rsk.Views
{
    public abstract class CTopChartSettingsView : CCursorView
    {
        protected StackPanel _panel;

        private CheckBox _selectAllCheckBox;

        /// <summary>
        /// Any control that is not a StackPanel is ignored, which leaves _panel null and makes
        /// recreateControls do nothing.
        /// </summary>
        public override void linkWithControl(object control)
        {
            if (control is StackPanel)
            {
                this._panel = control as StackPanel;
                this._panel.Orientation = Orientation.Horizontal;
                this._panel.HorizontalAlignment = HorizontalAlignment.Left;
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
                return;
            if (!_panel.Dispatcher.CheckAccess())
            {
                _panel.Dispatcher.BeginInvoke(new Action(recreateControls));
                return;
            }
            // The panel is cleared before the type check, so selecting anything other than a chart
            // or a group leaves it empty.
            _panel.Children.Clear();
            IObject obj = this.getCurrentObject();
            if (!(obj is IChart) && !(obj is CGroupObject))
                return;
            List<IChartDataSource> sources = new List<IChartDataSource>();
            getDataSources(obj, sources);
            sources.Sort(new ChartDataSourcesComparer());

            _selectAllCheckBox = null;
            // Column 0 holds only Select all; sources fill the columns from column 1, five per
            // column. For example, 12 sources give 12/5+2 = 4 columns, with sources 0–4, 5–9 and
            // 10–11 in columns 1–3. With 10 sources, the last of the four columns stays empty.
            int columnsCount = sources.Count / 5 + 2;
            StackPanel[] columns = new StackPanel[columnsCount];
            for (int i = 0; i < columnsCount; i++)
            {
                StackPanel s = new StackPanel();
                s.Margin = new Thickness(10, 0, 0, 0);
                s.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                columns[i] = s;
                _panel.Children.Add(s);
            }
            if (sources.Count > 0)
            {
                this._selectAllCheckBox = new CheckBox();
                _selectAllCheckBox.Content = LocalizerBus.getL("SelectAll");
                _selectAllCheckBox.Margin = new Thickness(2, 2, 2, 10);
                var delimiter = new Border();
                delimiter.BorderThickness = new Thickness(1, 0, 0, 0);
                delimiter.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
                delimiter.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                // The separator goes in front of all the columns; both click handlers skip it
                // because it is not a StackPanel.
                _panel.Children.Insert(0, delimiter);
                columns[0].Children.Add(_selectAllCheckBox);
            }

            bool checkedAll = true;
            for (int i = 0; i < sources.Count; i++)
            {
                var source = sources[i];
                var columnNumber = i / 5 + 1;
                StackPanel column = columns[columnNumber];
                addCheckBox(column, source);
                if (source.IsVisible == false)
                    checkedAll = false;
            }
            if (_selectAllCheckBox != null)
            {
                _selectAllCheckBox.IsChecked = checkedAll;
                // Select all starts checked only when no source is hidden; setting IsChecked does
                // not raise Click, so no update is sent during the build.
                _selectAllCheckBox.Click += selectAllCheckBox_Click;
            }
        }
        private void getDataSources(IObject obj, List<IChartDataSource> sources)
        {
            if (obj == null)
                return;
            // A chart adds its own sources, while a group adds those of its members that are
            // charts, so a group nested inside a group is not searched.
            if (obj is IChart)
            {
                List<IChartDataSource> chartSources = (obj as IChart).getDataSources();
                sources.AddRange(chartSources);
                return;
            }
            if (obj is CGroupObject)
            {
                foreach (var o in (obj as CGroupObject).getObjects())
                {
                    if (o is IChart)
                        getDataSources(o, sources);
                }
            }
        }
        private void selectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            foreach (UIElement u in this._panel.Children)
            {
                StackPanel s = u as StackPanel;
                if (s != null)
                {
                    // Setting IsChecked in code does not raise Click, so checkBox_Click does not
                    // run for each box and each source's IsVisible is set here directly. The
                    // Select all box is given its own value again and, having no Tag, is skipped.
                    foreach (CheckBox c in s.Children)
                    {
                        c.IsChecked = checkBox.IsChecked;
                        IChartDataSource source = c.Tag as IChartDataSource;
                        if (source != null)
                            source.IsVisible = c.IsChecked.Value;
                    }
                }
            }
            MessageBus.sendMessage(MessageNames.UPDATE_COMPONENT_CONTROLS);
        }

        /// <summary>
        /// Добавляет новый флажок в панель
        /// </summary>
        private CheckBox addCheckBox(StackPanel panel, IChartDataSource source)
        {
            if (source == null)
                return null;
            if (panel == null)
                return null;
            // A source without a linked object gets no box but still takes a place in the
            // five-per-column count, so a column can show fewer than five.
            IObject cil = source.LinkedObject;
            if (cil == null)
                return null;

            string name = cil.getName() + ", " + LocalizerBus.getL(source.Quantity);

            //чтобы в Content можно было вывести текст с подчеркиванием (чтобы не вылазили расшифровки содержания зонда)
            if (!String.IsNullOrWhiteSpace(name))
                name = name.Replace("_", "__");

            CheckBox chBox = new CheckBox();
            chBox.Content = name;
            chBox.Tag = source;
            chBox.IsChecked = source.IsVisible;
            chBox.Click += this.checkBox_Click;
            chBox.Margin = new Thickness(2, 2, 2, 2);
            panel.Children.Add(chBox);
            return chBox;
        }

        //при щелчке на чекбокс
        private void checkBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox == null)
                return;
            IChartDataSource source = checkBox.Tag as IChartDataSource;
            if (source == null)
                return;

            bool checkedAll = true; //отмечены ли все чекбоксы
            // The box has already toggled when Click fires, so this scan sees its new state. A box
            // whose IsChecked is null counts as checked, and break leaves only the inner loop,
            // with checkedAll staying false.
            foreach (UIElement u in this._panel.Children)
            {
                StackPanel s = u as StackPanel;
                if (s != null)
                {
                    foreach (CheckBox c in s.Children)
                    {
                        if (c != this._selectAllCheckBox)
                            if (c.IsChecked == false)
                            {
                                checkedAll = false;
                                break;
                            }
                    }
                }
            }
            if (this._selectAllCheckBox != null)
                this._selectAllCheckBox.IsChecked = checkedAll;

            source.IsVisible = checkBox.IsChecked.Value;
            MessageBus.sendMessage(MessageNames.UPDATE_COMPONENT_CONTROLS, source);    //обновить видимые графики
        }
    }
}
