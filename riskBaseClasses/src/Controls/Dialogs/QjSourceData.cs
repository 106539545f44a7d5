namespace rsk.Controls.Dialogs
{
    using telrara.Buses;
    using telrara.Common;
    using telrara.Objects;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Controls;

    /// <summary>
    /// Класс описывает свойства одной таблицы с данными расчёта среднестатистической относительной частоты пожаров.
    /// </summary>
    public class QjSourceData
    {
        private string _name_key = string.Empty;

        public string Name
        {
            get
            {
                return LocalizerBus.getL(this._name_key);
            }
        }

        public string NameKey
        {
            set
            {
                this._name_key = value;
            }
        }

        /// <summary>
        /// Relative to the entry assembly folder: table types 2 and 4 append it to that folder by
        /// plain concatenation, so it should start with a path separator.
        /// </summary>
        public string DBPath { get; internal set; }

        public DataGrid DataGrid { get; set; }

        public int DBFireFrequencyTableNumber { get; set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Настраивает таблицу, когда выбран тип расчёта Qj в таблице значений, имеет формат [Помещения категории B]->[Площадь помещения до, в метрах квадратных]=[Величина пожарного риска, годы в минус пятой степени]
        /// </summary>
        private void FireRiskTable1Parser()
        {
            // Each key becomes one row and its value is shown scaled to units of 10^-5, e.g.
            // 0.000025 is shown as "2.5*10^-5". The unscaled value is read again from the file
            // when a row is picked.
            Dictionary<string, double> db = CSelectDBPropery.getDB(this.DBPath);
            Dictionary<string, string> nodes = new Dictionary<string, string>();
            foreach (KeyValuePair<string, double> item in db)
            {
                nodes.Add(
                    item.Key,
                    (item.Value * 100000).ToString("0.0") + "*10^-5");
            }
            // Rows are KeyValuePair<string, string>; QjSource casts selected items to exactly that
            // type for table type 1.
            this.DataGrid.ItemsSource = nodes;
            // Starts with no row selected; a selection is only restored from a saved key.
            this.DataGrid.SelectedIndex = -1;
        }

        /// <summary>
        /// Настраивает таблицу, когда выбран тип расчёта Qj по [Таблица А.5. Среднестатистическая относительная частота пожаров] Приложение А к "Методике определения расчётных величин пожарного риска в зданиях, сооружениях и строениях различных классов функциональной пожарной опасности", имеет формат [Класс функциональной пожарной опасности по СП 154.13130.2013]->[Величина A]-> [Величина B]->[Величина Qj] итд
        /// </summary>
        private void FireRiskTable2Parser()
        {
            string assemblyFolderFullPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string databaseAbsolutePath = assemblyFolderFullPath + DBPath;
            string lastPathDirectory = Path.GetDirectoryName(databaseAbsolutePath);
            string databaseName = Path.GetFileName(databaseAbsolutePath);

            // Any culture name containing "en" selects the EN subfolder, all others RU. If no file
            // exists in that subfolder, the file at DBPath itself is used.
            string cultureName = ConfigBus.getParameter<string>("CultureName", "ru-RU");
            string cultureFolder = "RU";
            if (cultureName.Contains("en"))
                cultureFolder = "EN";
            string databaseAbsolutePathLanguage = lastPathDirectory + "\\" + cultureFolder + "\\" + databaseName;
            if (File.Exists(databaseAbsolutePathLanguage))
                databaseAbsolutePath = databaseAbsolutePathLanguage;

            List<FireFrequencyRow> list = new List<FireFrequencyRow>();
            try
            {
                string[] lines = File.ReadAllLines(databaseAbsolutePath);
                string[] arr;
                foreach (var line in lines)
                {
                    // Lines starting with ';' are comments in the data file.
                    if (line.FirstOrDefault() == ';')
                        continue;
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    arr = line.Split('\t');
                    // Only lines with exactly four tab-separated fields become rows; the fourth
                    // field is not read. Other lines are skipped silently.
                    if (arr.Length == 4)
                    {
                        double A = 0, B = 0;
                        string name = arr[0];
                        string AStr = arr[1];
                        string BStr = arr[2];

                        // A value that fails to parse leaves the coefficient at 0, so the row
                        // still appears but yields Qj = 0.
                        CCommonFunctions.TryStrToDouble(AStr, out A);
                        CCommonFunctions.TryStrToDouble(BStr, out B);

                        FireFrequencyRow row = new FireFrequencyRow();
                        row.Name = name;
                        row.A = A;
                        row.B = B;

                        list.Add(row);
                    }
                }
            }
            catch (Exception)
            {
            }

            DataGrid.ItemsSource = list;
            DataGrid.SelectedIndex = -1;
        }

        /// <summary>
        /// Настраивает таблицу, когда выбран тип расчёта Qj по предоставленной программе таблице значений, имеет формат [Помещения категории B]->[Площадь помещения до, в метрах квадратных]=[Величина пожарного риска, годы в минус пятой степени].
        /// </summary>
        private void FireRiskTable3Parser()
        {
            // Rows stay KeyValuePair<string, double>, unlike type 1 which shows formatted strings.
            DataGrid.ItemsSource = CSelectDBPropery.getDB(this.DBPath);
            DataGrid.SelectedIndex = -1;
        }

        private void FireRiskTable4Parser()
        {
            // Type 4 uses the same tab-separated file format as type 2, so both produce
            // FireFrequencyRow items.
            FireRiskTable2Parser();
        }

        /// <summary>
        /// Numbers outside 1..4 leave the grid without a source.
        /// </summary>
        internal void init()
        {
            if (DBFireFrequencyTableNumber == 1)
                FireRiskTable1Parser();
            else if (DBFireFrequencyTableNumber == 2)
                FireRiskTable2Parser();
            else if (DBFireFrequencyTableNumber == 3)
                FireRiskTable3Parser();
            else if (DBFireFrequencyTableNumber == 4)
                FireRiskTable4Parser();
        }
    }
}
