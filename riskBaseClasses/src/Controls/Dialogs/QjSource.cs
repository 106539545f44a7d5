/*
 * Keeps one fire-frequency table entry per table number and tracks which one is current through
 * DBFireFrequencyTableNumberCurrent; DataCurrent resolves that entry, and every other method acts
 * on it. Update shows only the current entry's grid. The selection-sync, Qj-recalculation and
 * selection-reading methods branch on the same numbers 1 to 4, and each number expects its own
 * item type in the grid's ItemsSource: string-to-string pairs for 1, FireFrequencyRow lists for 2
 * and 4, and string-to-double pairs for 3. The current number must be set before these methods
 * return anything other than null, 0 or false.
 */
namespace rsk.Controls.Dialogs
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Класс описывает свойства набора таблиц с данными расчёта среднестатистической относительной частоты пожаров.
    /// </summary>
    class QjSource : ObservableCollection<QjSourceData>
    {
        /// <summary>
        /// The -1 default matches no entry unless one carries -1, so DataCurrent returns null and
        /// the calculation methods return their zero or false defaults.
        /// </summary>
        public int DBFireFrequencyTableNumberCurrent { get; set; } = -1;

        /// <summary>
        /// Linear scan that returns the first entry whose number equals the current one, so with
        /// duplicate numbers the earliest entry wins; returns null when none matches.
        /// </summary>
        public QjSourceData DataCurrent
        {
            get
            {
                foreach (QjSourceData item in this)
                {
                    if (item.DBFireFrequencyTableNumber == this.DBFireFrequencyTableNumberCurrent)
                        return item;
                }
                return null;
            }
        }

        public void Update()
        {
            foreach (QjSourceData item in this)
            {
                // Hidden, unlike Collapsed, keeps each hidden grid's layout space reserved, so
                // switching tables does not resize the surrounding layout.
                item.DataGrid.Visibility = item.DBFireFrequencyTableNumber == DBFireFrequencyTableNumberCurrent
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Re-selects and scrolls to the current grid's row whose key equals DBQjKey. The selection
        /// is cleared before the ItemsSource and key checks, so a missing source or an empty key
        /// leaves nothing selected. Matching here is exact and case-sensitive, while
        /// CalculateDBQjValue ignores case.
        /// </summary>
        public void UpdateItemInSelectItemInDataGridtaGrid(string DBQjKey)
        {
            var dataGrid = this.DataCurrent;
            if (dataGrid == null)
                return;
            if (dataGrid.DataGrid == null)
                return;
            dataGrid.DataGrid.SelectedIndex = -1;
            if (dataGrid.DataGrid.ItemsSource == null)
                return;
            if (string.IsNullOrEmpty(DBQjKey))
                return;

            // Each branch casts every element to the type its table uses, so the ItemsSource must
            // hold exactly that type; only the first match is selected.
            if (dataGrid.DBFireFrequencyTableNumber == 1)
            {
                foreach (KeyValuePair<string, string> item in dataGrid.DataGrid.ItemsSource)
                {
                    if (item.Key == DBQjKey)
                    {
                        dataGrid.DataGrid.SelectedItem = item;
                        dataGrid.DataGrid.ScrollIntoView(item);
                        break;
                    }
                }
            }
            else if (dataGrid.DBFireFrequencyTableNumber == 2)
            {
                // Tables 2 and 4 hold FireFrequencyRow items and match on Name instead of a
                // dictionary key.
                foreach (FireFrequencyRow item in dataGrid.DataGrid.ItemsSource)
                {
                    if (item.Name == DBQjKey)
                    {
                        dataGrid.DataGrid.SelectedItem = item;
                        dataGrid.DataGrid.ScrollIntoView(item);
                        break;
                    }
                }
            }
            else if (dataGrid.DBFireFrequencyTableNumber == 3)
            {
                foreach (KeyValuePair<string, double> item in dataGrid.DataGrid.ItemsSource)
                {
                    if (item.Key == DBQjKey)
                    {
                        dataGrid.DataGrid.SelectedItem = item;
                        dataGrid.DataGrid.ScrollIntoView(item);
                        break;
                    }
                }
            }
            else if (dataGrid.DBFireFrequencyTableNumber == 4)
            {
                foreach (FireFrequencyRow item in dataGrid.DataGrid.ItemsSource)
                {
                    if (item.Name == DBQjKey)
                    {
                        dataGrid.DataGrid.SelectedItem = item;
                        dataGrid.DataGrid.ScrollIntoView(item);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes Qj from a saved key and area without using the grid selection. Table 1 gives
        /// square times DBQjValue, e.g. 120 * 0.00002 = 0.0024. Tables 2 and 4 look up the row and
        /// give A * square^B rounded to 6 places, e.g. A = 0.0003, B = 0.5, square = 100 gives
        /// 0.0003 * 10 = 0.003. Table 3 returns the stored value and ignores the area. DBQjValue is
        /// used only by table 1, and the result is 0 when nothing matches.
        /// </summary>
        internal double CalculateDBQjValue(double square, string DBQjKey, double DBQjValue)
        {
            double Qj = 0;
            var dataGrid = this.DataCurrent;
            if (dataGrid == null)
                return Qj;
            if (dataGrid.DataGrid == null)
                return Qj;

            // Branching on the current number matches branching on the entry's own number, because
            // DataCurrent chose the entry by that number.
            if (this.DBFireFrequencyTableNumberCurrent == 1)//Расчет пожаров провоцируемых неисправностями электрооборудования при проведениии расчетов по ФЗ №123 
            {
                Qj = square * DBQjValue;
            }
            else if (this.DBFireFrequencyTableNumberCurrent == 2)//Зачёт ФЛАГа для помещений категорий B и Г по Приложение А к "Методике определения расчётных величин пожарного риска в зданиях, сооружениях и строениях различных классов функциональной пожарной опасности"
            {
                // The as cast yields null unless ItemsSource is a List<FireFrequencyRow>, which
                // leaves Qj at 0.
                List<FireFrequencyRow> sources = dataGrid.DataGrid.ItemsSource as List<FireFrequencyRow>;
                if (sources != null)
                {
                    FireFrequencyRow row = sources.FirstOrDefault(r => r.Name.Equals(DBQjKey, StringComparison.InvariantCultureIgnoreCase));
                    if (row != null)
                    {
                        Qj = Math.Round(row.A * Math.Pow(square, row.B), 6);
                    }
                }
            }
            else if (this.DBFireFrequencyTableNumberCurrent == 3)//Зачёт ФЛАГа для помещений категории B по кастомной, типовой таблице А.
            {
                if (dataGrid.DataGrid.ItemsSource != null)
                {
                    foreach (KeyValuePair<string, double> item in dataGrid.DataGrid.ItemsSource)
                    {
                        // Keys are compared case-insensitively, and null keys are skipped before
                        // comparing.
                        if (item.Key != null && item.Key.Equals(DBQjKey, StringComparison.InvariantCultureIgnoreCase))
                        {
                            Qj = item.Value;
                            break;
                        }
                    }
                }
            }
            else if (this.DBFireFrequencyTableNumberCurrent == 4)//Расчет самовозгорания и подожения и палов для помещений категории А
            {
                List<FireFrequencyRow> sources = dataGrid.DataGrid.ItemsSource as List<FireFrequencyRow>;
                if (sources != null)
                {
                    FireFrequencyRow row = sources.FirstOrDefault(r => r.Name.Equals(DBQjKey, StringComparison.InvariantCultureIgnoreCase));
                    if (row != null)
                    {
                        Qj = Math.Round(row.A * Math.Pow(square, row.B), 6);
                    }
                }
            }
            return Qj;
        }

        /// <summary>
        /// Compares sender by reference against each entry and returns the number of the entry that
        /// is that same object, or -1 if none is.
        /// </summary>
        internal int FindTableNumber(object sender)
        {
            foreach (QjSourceData item in this)
            {
                if (sender == item)
                    return item.DBFireFrequencyTableNumber;
            }
            return -1;
        }

        /// <summary>
        /// Reads the current grid's selected row and fills the key, base value and Qj, returning
        /// true only when all three were set; on any early exit the outputs keep their empty or
        /// zero defaults.
        /// </summary>
        internal bool GetValuesQj(double Square, out string DBQjKey, out double DBQjValue, out double Qj)
        {
            bool res = false;
            DBQjKey = string.Empty;
            DBQjValue = 0;
            Qj = 0;

            var dataCurrent = this.DataCurrent;
            if (dataCurrent == null)
                return res;
            var dataGrid = dataCurrent.DataGrid;
            if (dataGrid == null)
                return res;

            var selected = dataGrid.SelectedItem;
            if (selected == null)
                return res;

            if (dataCurrent.DBFireFrequencyTableNumber == 1)//Расчет пожаров провоцируемых неисправностями электрооборудования при проведениии расчетов по ФЗ №123 (Формат ключей бд категория_подкатегория - > площадь от - > qv)
            {
                // The direct cast requires a string-to-string pair. The grid shows formatted text,
                // so the numeric value is read again from the database file at DBPath, and the key
                // must exist there.
                var selectedItem = (KeyValuePair<string, string>)selected;
                Dictionary<string, double> sourcesRaw = telrara.Objects.CSelectDBPropery.getDB(dataCurrent.DBPath);
                if (sourcesRaw.ContainsKey(selectedItem.Key))
                {
                    double DBQjSelectedValue = sourcesRaw[selectedItem.Key];
                    DBQjKey = selectedItem.Key;
                    DBQjValue = DBQjSelectedValue;
                    Qj = Square * DBQjSelectedValue;
                    res = true;
                }
            }
            else if (dataCurrent.DBFireFrequencyTableNumber == 2)//Расчет Qj по Приложение А к "Методике определения расчётных величин пожарного риска в зданиях, сооружениях и строениях различных классов функциональной пожарной опасности".
            {
                // A selection of another type gives null here and the method returns false.
                FireFrequencyRow row = selected as FireFrequencyRow;
                if (row != null)
                {
                    List<FireFrequencyRow> sources = dataGrid.ItemsSource as List<FireFrequencyRow>;
                    if (sources != null)
                    {
                        // Looks the row up again by name, ignoring case, in the current list; if
                        // names repeat, the first one wins.
                        FireFrequencyRow sourcesRaw = sources.FirstOrDefault(r => r.Name.Equals(row.Name, StringComparison.InvariantCultureIgnoreCase));
                        if (sourcesRaw != null)
                        {
                            // DBQjValue receives coefficient A alone, not the computed Qj, so
                            // CalculateDBQjValue must rebuild Qj from the row by key for these
                            // tables.
                            double DBQjSelectedValue = sourcesRaw.A;
                            DBQjKey = sourcesRaw.Name;
                            DBQjValue = DBQjSelectedValue;
                            Qj = Math.Round(sourcesRaw.A * Math.Pow(Square, sourcesRaw.B), 6);
                            res = true;
                        }
                    }
                }
            }
            else if (dataCurrent.DBFireFrequencyTableNumber == 3)//Расчет Qj по кастомной Таблица А.5. Среднестатистическая относительная частота пожаров" Приложение А к "Методике определения расчётных величин пожарного риска в зданиях, сооружениях и строениях различных классов функциональной пожарной опасности".
            {
                // The direct cast requires the selection to be a string-to-double pair.
                KeyValuePair<string, double> item = (KeyValuePair<string, double>)selected;
                double DBQjSelectedValue = item.Value;
                DBQjKey = item.Key;
                DBQjValue = DBQjSelectedValue;
                // For table 3, Qj equals the stored value and the area plays no part.
                Qj = DBQjValue;

                res = true;
            }
            else if (dataCurrent.DBFireFrequencyTableNumber == 4)//Расчет Qj по Приложение А к "Методике определения расчётных величин пожарного риска в зданиях, сооружениях и строениях различных классов функциональной пожарной опасности".
            {
                FireFrequencyRow row = selected as FireFrequencyRow;
                if (row != null)
                {
                    List<FireFrequencyRow> sources = dataGrid.ItemsSource as List<FireFrequencyRow>;
                    if (sources != null)
                    {
                        // Table 4 reads the same row format as table 2, so the lookup and the A *
                        // Square^B formula are the same.
                        FireFrequencyRow sourcesRaw = sources.FirstOrDefault(r => r.Name.Equals(row.Name, StringComparison.InvariantCultureIgnoreCase));
                        if (sourcesRaw != null)
                        {
                            double DBQjSelectedValue = sourcesRaw.A;
                            DBQjKey = sourcesRaw.Name;
                            DBQjValue = DBQjSelectedValue;
                            Qj = Math.Round(sourcesRaw.A * Math.Pow(Square, sourcesRaw.B), 6);
                            res = true;
                        }
                    }
                }
            }
            return res;
        }
    }
}
