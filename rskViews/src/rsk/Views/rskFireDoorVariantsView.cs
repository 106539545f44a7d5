/*
 * Shows the fire-door composite scenarios ("variants") as tabs, one per variant, plus a trailing
 * tab with an empty header that adds a new variant when chosen. Refreshes from `update` and
 * `onCursorChanged` run on the UI thread, rebuild every tab from the cursor object and sort the
 * tabs by `Order`. Each tab holds three rows: property editors, a grid of incidents bound through
 * `CIncidentsModelView`, and an inner tab control with one read-only table per linked scenario.
 * Changes to the "FireDoor" property, made through the bus or the editor's combo box, resize the
 * variant's scenario list to 2^FireDoorCount and rebuild that tab's grid and inner tabs.
 */
using Nevron.Chart;
using System.Data;
using rsk.Objects;
using rsk.Info;
using rsk.Views;
using telrara.Controls.PropertyEditors;
using telrara.Buses;
using telrara.Info;

using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System;

using telrara.Views;
using telrara.Executors;
using telrara.Objects;
using telrara.Utils;
using rsk.Helpers;
using System.Collections;
using rsk.Controls;

namespace rsk.Views
{
    internal class rskFireDoorVariantsView: CCursorView
    {
        /// <summary>
        /// Grid and inner tab control of the most recently built variant tab; `CreateTabItem`
        /// overwrites both on each call, so they are only a fallback when a tab's own controls
        /// cannot be found.
        /// </summary>
        private DataGrid _fireDoorGrid;
        private TabControl _tabControlScenarios;

        /// <summary>
        /// Q editor for each variant built by `CreateTabItem`, used to refresh the displayed Q
        /// after a recalculation; cleared together with the tabs, because `Dictionary.Add` throws
        /// on a variant added twice.
        /// </summary>
        private Dictionary<IFireDoorsCompositeScenario, RmPropertyEditor> propertyEditors = new Dictionary<IFireDoorsCompositeScenario, RmPropertyEditor>();
        /// <summary>
        /// Вкладки вариантов
        /// </summary>
        private TabControl _tabVariants;

        /// <summary>
        /// ViewModel варианта
        /// </summary>
        private VariantViewModel _variantViewModel;

        /// <summary>
        /// ViewModel варианта
        /// </summary>
        private VariantViewModel VariantaViewModel
        {
            get { return _variantViewModel; }
            set { _variantViewModel = value; }
        }

        public override void initialize()
        {
            base.initialize();
            addComponentName("tabVariants");
            addSetVisibleClassName("rskCompositeScenarioManager");
            addSetVisibleClassName("rskFireDoorsCompositeScenario");
            // The view model calls back into this view to delete or add variants.
            _variantViewModel = new VariantViewModel(DoDeleteVariant, DoAddVariant);
            // Reacts to edits of a "FireDoor" property anywhere, but only updates when the cursor
            // is itself a variant; it then uses the fields, which hold that single variant's
            // controls.
            MessageBus.subscribeToMessage((int)MessageCode.OBJECT_PROPERTY_CHANGED, o =>
            {
                var p = o as IProperty;
                if (p != null && p.Name == "FireDoor")
                {
                    var variant = _model.Cursor.Object as IFireDoorsCompositeScenario;
                    if (variant != null)
                    {
                        UpdateView(variant, _fireDoorGrid, _tabControlScenarios);
                    }
                }
            });
        }

        public override bool isCreatable()
        {
            return true;
        }

        /// <summary>
        /// Only a `TabControl` is linked; its items come from the view model, so tabs are managed
        /// by editing `VariantaViewModel.Tabs` rather than `Items`.
        /// </summary>
        public override void linkWithControl(object control)
        {
            if (control is TabControl)
            {
                _tabVariants = control as TabControl;
                _tabVariants.SelectionChanged += _tabVariants_SelectionChanged;
                _tabVariants.ItemsSource = VariantaViewModel.Tabs;
            }
        }

        public override void update()
        {
            base.update();
            fullUpdateTable();
        }

        public override void onCursorChanged()
        {
            base.onCursorChanged();
            fullUpdateTable();
        }

        /// <summary>
        /// The passed flag is overwritten: the tabs are visible only when the cursor is a scenario
        /// manager or a single variant, whatever the caller asked for.
        /// </summary>
        protected override void setControlsVisible(bool isVisible)
        {
            base.setControlsVisible(isVisible);

            if (_tabVariants == null)
            {
                return;
            }

            // Calls from other threads are re-posted to the dispatcher with the same argument and
            // return at once, so the visibility change happens later.
            if (!_tabVariants.Dispatcher.CheckAccess())
            {
                _tabVariants.Dispatcher.BeginInvoke(new System.Action<bool>(setControlsVisible), isVisible);
                return;
            }

            isVisible = _model.Cursor.Object is ICompositeScenarioManager || _model.Cursor.Object is IFireDoorsCompositeScenario;
            if (isVisible)
            {
                _tabVariants.Visibility = Visibility.Visible;
            }
            else
            {
                _tabVariants.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rebuilds all variant tabs on the UI thread, but only when `setControlsVisible` leaves
        /// the control visible for the current cursor.
        /// </summary>
        protected virtual void fullUpdateTable()
        {
            if (_tabVariants == null)
            {
                return;
            }

            if (!_tabVariants.Dispatcher.CheckAccess())
            {
                _tabVariants.Dispatcher.BeginInvoke(new System.Action(fullUpdateTable));
                return;
            }

            setControlsVisible(true);

            // Если элемент не виден, выходим
            if (_tabVariants.Visibility != Visibility.Visible)
            {
                return;
            }

            UpdateVariants();
        }

        /// <summary>
        /// Выполняет удаление закладки
        /// </summary>
        /// <param name="parameter"></param>
        private void DoDeleteVariant(object parameter)
        {
            // A tab with an empty header is the "add" tab, so deleting it creates a variant
            // instead.
            VariantItem item = (VariantItem)parameter;
            if (string.IsNullOrEmpty(item.Header))
            {
                DoAddVariant(parameter);
            }
            else
            {
                // Removes the tab before deleting the object. The manager is read while the
                // variant still has its parent, because it is needed afterwards to renumber the
                // remaining variants.
                _variantViewModel.DeleteTab(parameter);

                IObject tmp = item.Variant;
                ICompositeScenarioManager manager = (ICompositeScenarioManager)tmp.getObject<ICompositeScenarioManager>();
                // Deletes without a confirmation dialog and without moving the cursor, so the view
                // keeps showing the same manager.
                CQuery cq = new CQuery((int)QueryCode.DELETE_OBJECT, "Object", tmp);
                cq.setParameter("IsShowQueryDialog", false);
                cq.setParameter("IsChangeCursorAfterDeleting", false);
                MessageBus.sendQuery(cq);

                ReorderingVariants(manager);
            }

            // Sent in both branches so that every view, this one included, rebuilds from the
            // changed model.
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
        }

        /// <summary>
        /// Выполняет добавление закладки варианта
        /// </summary>
        /// <param name="parameter">Добавляемая вкладка</param>
        private void DoAddVariant(object parameter)
        {
            // Добавляем новый вариант
            CQuery cq = new CQuery((int)QueryCode.CREATE_OBJECT, "ClassName", "rskFireDoorsCompositeScenario");
            // The created object is read back from the query's "Object" parameter, which the bus
            // handler fills in during `sendQuery`.
            MessageBus.sendQuery(cq);
            var itemToAdd = cq.getParameter<IFireDoorsCompositeScenario>("Object");
            // New variants always go under the first scenario manager in the model, not
            // necessarily the cursor object.
            ICompositeScenarioManager manager = (ICompositeScenarioManager)_model.getFirstObject<ICompositeScenarioManager>();
            itemToAdd.setParent(manager);
            // Renumbers before the tab is built so that the new variant already has its final
            // `Order`.
            ReorderingVariants(manager);

            CreateTabItem(itemToAdd);
            MessageBus.sendMessage((int)MessageCode.UPDATE_ALL_VIEWS, null);
        }

        /// <summary>
        /// Renumbers the manager's ordered children to 0..n-1, then resets tab headers from object
        /// names. Works for any object whose `getObject` finds a manager; nothing happens if none
        /// is found.
        /// </summary>
        private void ReorderingVariants(IObject obj)
        {
            ICompositeScenarioManager manager = (ICompositeScenarioManager)obj.getObject<ICompositeScenarioManager>();
            if (manager != null)
            {
                List<IOrderedObject> ordObjs = manager.getChildsCast<IOrderedObject>();
                int i = 0;
                // Children with a non-negative order keep their child-list sequence and come
                // first. Example: orders [3, -1, 5] give 3→0 and 5→1 here, and -1→2 in the second
                // pass.
                foreach (IOrderedObject ordObj in ordObjs)
                {
                    if (ordObj.Order >= 0)
                    {
                        ordObj.Order = i;
                        ++i;
                    }
                }
                // Children with a negative order (not yet placed) are appended after the placed
                // ones.
                foreach (IOrderedObject ordObj in ordObjs)
                {
                    if (ordObj.Order < 0)
                    {
                        ordObj.Order = i;
                        ++i;
                    }
                }

                List<IObject> ordObjs2 = manager.getChildsCast<IObject>();
                // Headers are refreshed because variant names may change with their order; tabs
                // whose variant is no longer a child keep their header.
                foreach (VariantItem item in _variantViewModel.Tabs)
                {
                    IObject f = ordObjs2.Find(x => x == item.Variant);
                    if (f != null)
                    {
                        item.Header = f.getName();
                    }
                }
            }
        }

        /// <summary>
        /// Метод обновляет отображение вкладок сценариев
        /// </summary>
        private void UpdateVariants()
        {
            // A single variant as cursor means one tab without a visible header, with no add tab
            // offered.
            var cursorIsFireDoor = _model.Cursor.Object is IFireDoorsCompositeScenario;

            // Удаляем все вкладки (т.к. они в ViewModel)
            _variantViewModel.Tabs.Clear();
            // Cleared together with the tabs so the `Add` calls in `CreateTabItem` cannot meet a
            // stale key.
            propertyEditors.Clear();

            // Заходим в композит менеджер варианта
            ICompositeScenarioManager parentManager = _model.Cursor.Object as ICompositeScenarioManager;
            List<IFireDoorsCompositeScenario> variantList = new List<IFireDoorsCompositeScenario>();
            // A manager shows all its variant children; a variant cursor shows only itself; any
            // other cursor gives an empty list and only the add tab.
            if (parentManager != null)
            {
                // Получаем все варианты
                variantList = parentManager.getChildsCast<IFireDoorsCompositeScenario>();
            }
            else
            {
                var variant = _model.Cursor.Object as IFireDoorsCompositeScenario;
                if (variant != null)
                {
                    variantList.Add(variant);
                }
            }
            variantList.Sort((a, b) => a.Order.CompareTo(b.Order));

            // While locked, `OnScenarioSelected` ignores callbacks raised as each tab's grid is
            // bound, so Q and the inner tabs are recalculated once per variant below, after all
            // tabs exist.
            OnScenarioSelected_locked = true;

            // Добавляем вкладку для каждого варианта
            foreach (IFireDoorsCompositeScenario item in variantList)
            {
                CreateTabItem(item);
            }

            OnScenarioSelected_locked = false;

            foreach (var variant in variantList)
            {                
                // Recomputes Q and rebuilds the inner scenario tabs for each variant, now that
                // `FindChild` can find the tab's content.
                OnScenarioSelected(variant);
            }

            // Добавляем вкладку для кнопки
            VariantItem v = _variantViewModel.AddTab(null);

            // Если вкладка единственная, снимаем выделение
            if (_tabVariants.Items.Count == 1)
            {
                _tabVariants.SelectedItem = null;
            }
            if (cursorIsFireDoor)
            {
                v.TabHeaderVisible = Visibility.Collapsed;
            }
        }

        private void CreateTabItem(IFireDoorsCompositeScenario fireDoorsCompositeScenario)
        {
            // True when the cursor is a single variant (not a manager); headers and the editor
            // panel are then hidden.
            var IsScenarioManagerSelected = _model.Cursor.Object is IFireDoorsCompositeScenario;

            VariantItem variantItem = _variantViewModel.AddTab(fireDoorsCompositeScenario.getName());  
            variantItem.Variant = fireDoorsCompositeScenario;
            if (IsScenarioManagerSelected)
            {
                variantItem.TabHeaderVisible = Visibility.Collapsed;
            }
            
            
            // Three auto-height rows: row 0 editors, row 1 incidents grid, row 2 scenario tabs.
            Grid gridContent = new Grid();
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            variantItem.Content = new UserControl { Content = gridContent };            

            Border border = new Border();
            Grid.SetRow(border, 0);
            gridContent.Children.Add(border);
            StackPanel panel = new StackPanel();
            border.Child = panel;



            // Вероятность открытия
            var openingPropertyEditor = new RmPropertyEditor
            {
                LinkedProperty = fireDoorsCompositeScenario.getProperty("Q"),
            };
            // Registered before `UpdateGridVariants` runs, because that method only wires the
            // selection callback for variants with an editor.
            propertyEditors.Add(fireDoorsCompositeScenario, openingPropertyEditor);
            panel.Children.Add(openingPropertyEditor);
            var prop = fireDoorsCompositeScenario.getProperty("FireDoor") as CStringListProperty;
            // Changing this list raises `SelectionChanged` from its combo box, which bubbles to
            // `_tabVariants` and is handled there.
            panel.Children.Add(new StringListPropertyEditor { LinkedProperty = prop });
            if (IsScenarioManagerSelected)
            {
                panel.Visibility = Visibility.Collapsed;
            }

            // The names "grid" and "tab" are how `OnScenarioSelected` and the selection handler
            // find this tab's controls again with `UIHelper.FindChild`.
            _fireDoorGrid = new DataGrid
            {
                Name = "grid",
                Margin = new Thickness(0, 15, 0, 0),
            };
            Grid.SetRow(_fireDoorGrid, 1);
            gridContent.Children.Add(_fireDoorGrid);            

            _tabControlScenarios = new TabControl
            {
                Name = "tab",
                Margin = new Thickness(0, 15, 0, 0),                
            };
            Grid.SetRow(_tabControlScenarios, 2);
            gridContent.Children.Add(_tabControlScenarios);

            
            UpdateGridVariants(fireDoorsCompositeScenario, _fireDoorGrid);
            UpdateTabVariantsScenarioManager(fireDoorsCompositeScenario, _tabControlScenarios);
        }

        /// <summary>
        /// Builds a tab like `CreateTabItem` but with a hidden header, no editor panel, and local
        /// controls that leave the shared fields unchanged; with no registered editor, its grid
        /// gets no selection callback.
        /// </summary>
        private void CreateTabItemForVariant(IFireDoorsCompositeScenario fireDoorsCompositeScenario)
        {
            VariantItem variantItem = _variantViewModel.AddTab(fireDoorsCompositeScenario.getName());
            variantItem.Variant = fireDoorsCompositeScenario;
            variantItem.TabHeaderVisible = Visibility.Collapsed;

            Grid gridContent = new Grid();
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            gridContent.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            variantItem.Content = new UserControl { Content = gridContent };

            DataGrid grid = new DataGrid
            {
                Name = "grid",
                Margin = new Thickness(0, 15, 0, 0),
            };
            Grid.SetRow(grid, 1);
            gridContent.Children.Add(grid);

            TabControl tab = new TabControl
            {
                Name = "tab",
                Margin = new Thickness(0, 15, 0, 0),
            };
            Grid.SetRow(tab, 2);
            gridContent.Children.Add(tab);

            UpdateGridVariants(fireDoorsCompositeScenario, grid);
            UpdateTabVariantsScenarioManager(fireDoorsCompositeScenario, tab);
        }

        /// <summary>
        /// Обработка выбранного варианта
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _tabVariants_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events from combo boxes inside a tab's content bubble up to this handler,
            // so the original source tells them apart from real tab switches.
            var editor = e.OriginalSource as ComboBox;
            if (editor != null)
            {
                var dataContext = editor.DataContext as StringListPropertyEditor;
                if (dataContext != null)
                {
                    var variant = dataContext.LinkedProperty.LinkedObject as IFireDoorsCompositeScenario;
                    if (variant != null)
                    {
                        var variantGrid = _fireDoorGrid;
                        var variantTabControl = _tabControlScenarios;
                        // Finds the controls that belong to the edited variant's own tab, falling
                        // back to the fields when the tab or its named children are not found.
                        foreach (var variantTab in _variantViewModel.Tabs)
                        {
                            if (variantTab.Variant == variant)
                            {
                                variantGrid = UIHelper.FindChild<DataGrid>(variantTab.Content, "grid") ?? variantGrid;
                                variantTabControl = UIHelper.FindChild<TabControl>(variantTab.Content, "tab") ?? variantTabControl;
                                break;
                            }
                        }
                        UpdateView(variant, variantGrid, variantTabControl);
                        // Marked handled so the combo box change does not reach outer selectors as
                        // a tab switch.
                        e.Handled = true;
                        return;
                    }
                }
            }
            else
            {
                // Перебираем выделенные закладки
                foreach (var added in e.AddedItems)
                {
                    VariantItem tab = added as VariantItem;
                    // Если выделена закладка для создания нового варианта
                    if (tab != null && String.IsNullOrEmpty(tab.Header))
                    {
                        // Если удаляем закладку
                        if (e.RemovedItems.Count > 0)
                        {
                            // When the user moved from an existing tab, that tab is selected again
                            // first, so the add tab does not stay selected.
                            foreach (var item in e.RemovedItems)
                            {
                                _tabVariants.SelectedItem = item;
                                _variantViewModel.AddVariantCommand.Execute(null);
                                break;
                            }
                        }
                        // Иначе создаём новую
                        else
                        {
                            _variantViewModel.AddVariantCommand.Execute(null);
                        }
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        private void UpdateView(IFireDoorsCompositeScenario variant, DataGrid grid, TabControl tab)
        {
            // Each combination of open and closed fire doors needs one scenario slot. Example:
            // FireDoorCount 3 gives 2^3 = 8 slots, and nothing changes when there are already 8.
            IEnumerable<IScenario> scenarios = variant.Scenarios;
            // The byte cast keeps only the low 8 bits of the count before it is used as the
            // exponent.
            byte num = (byte)variant.FireDoorCount;
            int maxScenarios = IntExtensions.Power(2, num);
            if (scenarios.Count() != maxScenarios)
            {
                variant.ClearScenariosLinked();
                // Re-adds entries from `scenarios` by index, padding with null past its count.
                // Example: 5 entries and 8 slots give 5 scenarios plus 3 nulls; 10 entries keep
                // only the first 8.
                for (int i = 0; i < maxScenarios; i++)
                {
                    IScenario s = scenarios.Count() > i ? scenarios.ElementAt(i) : null;
                    variant.AddScenarioLinked(s);
                }
                UpdateGridVariants(variant, grid);
                UpdateTabVariantsScenarioManager(variant, tab);
            }
        }

        private void UpdateGridVariants(IFireDoorsCompositeScenario variant, DataGrid grid)
        {
            // Fixed, non-editable layout: the column set comes from the model view, not from
            // auto-generation.
            grid.AutoGenerateColumns = false;
            grid.CanUserAddRows = false;
            grid.HeadersVisibility = DataGridHeadersVisibility.Column;
            grid.SelectionMode = DataGridSelectionMode.Single;
            grid.SelectionUnit = DataGridSelectionUnit.Cell;
            grid.CanUserSortColumns = false;
            grid.CanUserReorderColumns = false;
            grid.CanUserResizeColumns = false;

            // With no fire doors there are no combinations, so the grid is hidden and its previous
            // data is left untouched.
            grid.Visibility = variant.FireDoorCount > 0 ? Visibility.Visible : Visibility.Collapsed;

            if (variant.FireDoorCount > 0)
            {
                var incidents = new CIncidentsModelView();
                // Only tabs that have a Q editor get the callback that recomputes Q and the inner
                // tabs when a scenario is picked in the grid.
                if (propertyEditors.ContainsKey(variant))
                {
                    incidents.OnScenarioSelected = OnScenarioSelected;
                }
                // Offers every scenario in the model as a choice for the variant's rows.
                foreach (var p in _model.getObjectsCast<IScenario>())
                {
                    incidents.AddScenario(p);
                }
                incidents.SetVariant(variant);
                
                grid.ItemsSource = incidents.Variants;

                DataGridColumnsBehavior.SetBindableColumns(grid, incidents.ColumnCollection);
            }
        }

        /// <summary>
        /// Set by `UpdateVariants` while it builds tabs, to suppress recalculation from binding
        /// callbacks.
        /// </summary>
        private bool OnScenarioSelected_locked = false;

        private void OnScenarioSelected(IFireDoorsCompositeScenario variant)
        {
            if (OnScenarioSelected_locked)
            {
                return;
            }

            // Recomputes the variant's Q from its scenarios, then refreshes the matching editor,
            // if any, so the new value shows.
            variant.UpdateQ();
            if (propertyEditors.ContainsKey(variant))
            {
                propertyEditors[variant].Update();
            }
            // Rebuilds the inner tabs of the first tab showing this variant; stops quietly if that
            // tab has no "tab" child.
            foreach (var item in _variantViewModel.Tabs)
            {
                if (item.Variant == variant)
                {
                    var tab = UIHelper.FindChild<TabControl>(item.Content, "tab");
                    if (tab == null)
                    {
                        return;
                    }
                    UpdateTabVariantsScenarioManager(variant, tab);
                    return;
                }
            }
        }

        /// <summary>
        /// Возвращает таблицу (нулевая строка заголовоки)
        /// </summary>
        /// <param name="variant"></param>
        /// <returns></returns>
        private List<List<string>> MakeTableVariant(IScenario variant)
        {
            // An empty result means no header row, so the caller makes a table with no columns.
            List<List<string>> result = new List<List<string>>();

            if (variant == null)
            {
                return result;
            }

            ICalculation c = variant.getObjectCast<ICalculation>();
            if (c == null)
            {
                return result;
            }

            // SPH methodics group the table by room; the other methodics do not.
            // `IsPointsInColumns` decides whether points or behaviors form the columns.
            if (c.getCalculationMethodic() == CalculationMethodic.SPH)
            {
                if (variant.IsPointsInColumns)
                {
                    result = TableHelpers.MakeTableHeaderPointsGroupByRoom(variant);
                }
                else
                {
                    result = TableHelpers.MakeTableHeaderBehaviorsGroupByRoom(variant);
                }
            }
            else
            {
                if (variant.IsPointsInColumns)
                {
                    result = TableHelpers.MakeTableHeaderPoints(variant);
                }
                else
                {
                    result = TableHelpers.MakeTableHeaderBehaviors(variant);
                }
            }

            return result;
        }

        /// <summary>
        /// Метод обновляет вкладку с вариантами сценариев
        /// </summary>
        /// <param name="variant">Выбранный сценарий</param>
        /// <param name="tab">Вкладка с варинтами</param>
        private void UpdateTabVariantsScenarioManager(IFireDoorsCompositeScenario variant, TabControl tab)
        {
            // Получаем варианты для выбранного сценария
            List<IScenario> variants = new List<IScenario>(variant.Scenarios);

            // Очищаем вкладку
            tab.Items.Clear();

            // Если вариантов нет, выходим
            if (variants.Count <= 0)
            {
                return;
            }

            // Создаём вкладки для каждого варианта
            for (int i = 0; i < variants.Count; i++)
            {
                var item = variants[i];
                // Создаём элемент вкладки
                TabItem tabItem;
                // A null slot is a fire-door combination with no scenario chosen yet; it gets a
                // localized "Incident" header numbered from 1, e.g. "Incident 3" for index 2.
                if (item != null)
                {
                    tabItem = new TabItem
                    {
                        Header = item.getName(),
                    };
                }
                else
                {
                    tabItem = new TabItem
                    {
                        Header = string.Format("{0} {1}", LocalizerBus.getL("Incident"), i + 1),
                    };
                }

                // Формируем заголовок закладки
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
                // The header is drawn by a plain `TextBlock` bound to `Header`, so underscores in
                // scenario names show as typed.
                factory.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding
                {
                    Source = tabItem,
                    Path = new PropertyPath("Header"),
                });
                tabItem.HeaderTemplate = new DataTemplate
                {
                    VisualTree = factory,
                };

                // Добавляем вкладку с вариантом 
                tab.Items.Add(tabItem);

                Grid gridContent = new Grid();
                tabItem.Content = gridContent;

                // Создаём таблицу
                var dataGrid = new DataGrid();
                gridContent.Children.Add(dataGrid);

                // Устанавливаем параметры таблицы
                dataGrid.AutoGenerateColumns = false;
                dataGrid.CanUserAddRows = false;
                dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
                dataGrid.SelectionMode = DataGridSelectionMode.Single;
                dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
                dataGrid.CanUserSortColumns = false;
                dataGrid.CanUserReorderColumns = false;
                dataGrid.CanUserResizeColumns = false;

                // Row 0 of the source supplies the column names; every later row becomes a data
                // row.
                DataTable dataTable = new DataTable();

                List<List<string>> source = MakeTableVariant(variants[i]);

                for (int r = 0; r < source.Count; r++)
                {
                    if (r == 0)
                    {
                        foreach (string s in source[r])
                        {
                            dataTable.Columns.Add(s.Replace("_", "__").Replace(".", ",").Trim());
                        }
                        continue;
                    }
                    DataRow dataRow = dataTable.NewRow();
                    // A source row with more cells than there are header columns makes this
                    // assignment throw.
                    dataRow.ItemArray = source[r].ToArray();
                    dataTable.Rows.Add(dataRow);
                }

                dataGrid.ItemsSource = dataTable.DefaultView;

                // The view is read-only: no default sort and no add, delete or edit.
                dataTable.DefaultView.ApplyDefaultSort = false;
                dataTable.DefaultView.AllowDelete = false;
                dataTable.DefaultView.AllowNew = false;
                dataTable.DefaultView.AllowEdit = false;

                // Включаем автоматическое создание столбцов
                dataGrid.AutoGenerateColumns = true;
            }


        }

    }
}
