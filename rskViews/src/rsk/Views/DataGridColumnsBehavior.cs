/*
 * An attached property, BindableColumns, lets a DataGrid take its columns from an
 * ObservableCollection<DataGridColumn>, for example one bound from a view model. Each new
 * collection value replaces all of the grid's columns with its items, sized Auto. A
 * CollectionChanged handler then mirrors later adds, removes, moves, replaces and resets onto
 * dataGrid.Columns. The grid's column order has to keep matching the collection, because Move and
 * Replace act by index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace rsk.Views
{
    // <summary>
    // Разное
    // </summary>                                    
    public class DataGridColumnsBehavior : DependencyObject
    {
        #region Свойства
        /// <summary>
        /// Привязываемые колонки таблицы
        /// </summary>
        public ObservableCollection<DataGridColumn> BindableColumns
        {
            get { return (ObservableCollection<DataGridColumn>)GetValue(BindableColumnsProperty); }
            set { SetValue(BindableColumnsProperty, value); }
        }

        #endregion

        #region привязка
        /// <summary>
        /// Обработка изменения привязанной коллекции колонок
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private static void BindableColumnsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The owner is expected to be a DataGrid; for any other element the cast yields null.
            DataGrid dataGrid = source as DataGrid;

            ObservableCollection<DataGridColumn> newCollection = e.NewValue as ObservableCollection<DataGridColumn>;

            // Existing columns are dropped even when the new value is null, so clearing the
            // binding empties the grid.
            dataGrid.Columns.Clear();
            
            if (newCollection == null)
                return;

            foreach (DataGridColumn column in newCollection)
            {
                // Only columns present at assignment get Auto width; columns added through later
                // collection changes keep their own width.
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                dataGrid.Columns.Add(column);
            }

            // The handler captures dataGrid, so each later change to this collection is applied to
            // this grid.
            newCollection.CollectionChanged += (sender, e2) =>
            {
                NotifyCollectionChangedEventArgs ea = e2;

                if (ea.Action == NotifyCollectionChangedAction.Reset)
                {
                    dataGrid.Columns.Clear();
                    // ObservableCollection.Clear raises Reset with NewItems null, so in that case
                    // the grid is simply emptied.
                    if (ea.NewItems != null)
                    {
                        foreach (DataGridColumn column in ea.NewItems)
                        {
                            dataGrid.Columns.Add(column);
                        }
                    }
                }
                else if (ea.Action == NotifyCollectionChangedAction.Add)
                {
                    if (ea.NewItems != null)
                    {
                        foreach (DataGridColumn column in ea.NewItems)
                        {
                            dataGrid.Columns.Add(column);
                        }
                    }
                }
                else if (ea.Action == NotifyCollectionChangedAction.Move)
                {
                    // Uses the collection's indices directly on the grid; for example, moving item
                    // 0 to 2 moves grid column 0 to position 2.
                    dataGrid.Columns.Move(ea.OldStartingIndex, ea.NewStartingIndex);
                }
                else if (ea.Action == NotifyCollectionChangedAction.Remove)
                {
                    if (ea.OldItems != null)
                    {
                        foreach (DataGridColumn column in ea.OldItems)
                        {
                            dataGrid.Columns.Remove(column);
                        }
                    }
                }
                else if (ea.Action == NotifyCollectionChangedAction.Replace)
                {
                    // Only the first new item is applied, which is all that ObservableCollection's
                    // indexer setter reports.
                    dataGrid.Columns[ea.NewStartingIndex] = ea.NewItems[0] as DataGridColumn;
                }
            };
        }

        public static readonly DependencyProperty BindableColumnsProperty = DependencyProperty.RegisterAttached("BindableColumns",
                                                                                typeof(ObservableCollection<DataGridColumn>),
                                                                                typeof(DataGridColumnsBehavior),
                                                                                new UIPropertyMetadata(null, BindableColumnsPropertyChanged));
        /// <summary>
        /// Static accessors through which XAML sets and reads the attached property.
        /// </summary>
        public static void SetBindableColumns(DependencyObject element, ObservableCollection<System.Windows.Controls.DataGridColumn> value)
        {
            element.SetValue(BindableColumnsProperty, value);
        }
        public static ObservableCollection<System.Windows.Controls.DataGridColumn> GetBindableColumns(DependencyObject element)
        {
            return (ObservableCollection<DataGridColumn>)element.GetValue(BindableColumnsProperty);
        }
        #endregion
    }
}
