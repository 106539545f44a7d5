/*
 * Binds a cursor view to a WPF DataGrid. Once a grid is linked, subclasses build its columns and
 * refill its rows, and the visibility result from the base class is applied to the grid. Calls can
 * arrive on any thread, so visibility changes and row refills are posted to the grid's dispatcher
 * when needed. Helpers attach tooltips and a hover colour to columns.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using Microsoft.Win32;
using telrara.Buses;
using telrara.Info;
using telrara.Objects;
using telrara.Project;
using telrara.Executors;
using telrara.Controls;
using telrara.Controls.PropertyEditors;
using telrara.Model;

namespace telrara.Views
{
    public abstract class CDataGridView : CCursorView
    {
        protected DataGrid _dataGrid;

        /// <summary>
        /// Controls of other types are ignored; initializeColumns runs each time a grid is linked.
        /// </summary>
        public override void linkWithControl(object control)
        {
            if (control is DataGrid)
            {
                _dataGrid = control as DataGrid;
                initializeColumns();
            }
        }
        /////////////////////////////////////////
        public override void update()
        {
            // Unlike a cursor change, a full update refills the rows whether or not the grid is
            // visible.
            base.update();
            fullUpdateTable();
        }
        /////////////////////////////////////////
        public override void onCursorChanged()
        {
            base.onCursorChanged();
            // Rows are refilled only while the grid is visible. The visibility is read on the
            // grid's thread, after any queued dispatcher call, and only once a grid is linked.
            if (_dataGrid == null)
                return;
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_dataGrid.Visibility == Visibility.Visible)
                        fullUpdateTable();
                }));
                return;
            }
            if (_dataGrid.Visibility == Visibility.Visible)
            {
                fullUpdateTable();
            }
        }
        /////////////////////////////////////////
        protected override void setControlsVisible(bool isVisible)
        {
            base.setControlsVisible(isVisible);
            if (_dataGrid == null)
                return;

            // When called from another thread, the method re-posts itself with the same flag to
            // the grid's dispatcher and returns.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action<bool>(setControlsVisible), isVisible);
                return;
            }

            if (isVisible == true)
            {
                _dataGrid.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Hidden keeps the grid's layout space, unlike Collapsed.
                _dataGrid.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        /////////////////////////////////////////
        protected virtual void initializeColumns()
        {
        }
        /////////////////////////////////////////
        protected virtual void fullUpdateTable()
        {
        }
        ////////////////////////////////////////////
        protected void addColumnTooltip(DataGridColumn column, string toolTipText)
        {
            // Replaces any existing cell and header style of the column, so a hover trigger added
            // earlier by addColorOnMouseOver is lost; call this one first.
            Style cellStyle = new Style(typeof(DataGridCell));
            cellStyle.Setters.Add(new System.Windows.Setter(System.Windows.FrameworkElement.ToolTipProperty, toolTipText));
            column.CellStyle = cellStyle;

            Style headerStyle = new Style(typeof(System.Windows.Controls.Primitives.DataGridColumnHeader));
            headerStyle.Setters.Add(new System.Windows.Setter(ToolTipService.ToolTipProperty, toolTipText));
            column.HeaderStyle = headerStyle;
        }
        ////////////////////////////////////////////
        protected void addColorOnMouseOver(DataGridColumn column)
        {
            // Extends the column's current cell style, so a tooltip set by addColumnTooltip
            // survives. WPF seals a style once it is in use, so this must run before the grid
            // applies the style.
            Style cellStyle = column.CellStyle;
            if(cellStyle == null)
            {
                cellStyle = new Style(typeof(DataGridCell));
            }

            cellStyle.Triggers.Add(new System.Windows.Trigger
            {
                Property = DataGridCell.IsMouseOverProperty,
                Value = true,
                Setters = { new System.Windows.Setter{Property = System.Windows.Controls.Control.BackgroundProperty, Value = System.Windows.Media.Brushes.LightGreen} }
            });

            column.CellStyle = cellStyle;

        }
    }
}
