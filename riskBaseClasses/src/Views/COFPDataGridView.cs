/*
 * Fills a read-only grid with sensor readings for the current object, which must cast both to a
 * scenario and to a calculation point. Message 4099 triggers a full refresh. The refresh rebuilds
 * the four columns, gathers the scenario's devices, and keeps those whose FDS object id appears
 * among the point's linked device names. Seven fixed rows, one per tracked quantity, come first;
 * each is filled from the first matching device, or from null when none matches. Devices left
 * unmatched follow as extra rows labelled by quantity and species.
 */
using telrara.Buses;
using telrara.Views;
using rsk.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace rsk.Views
{
    public abstract class COFPDataGridView : CDataGridView
    {
        public override void initialize()
        {
            base.initialize();
            // Every 4099 message rebuilds the whole table, whatever its argument.
            MessageBus.subscribeToMessage(4099, onUpdateTableView);
        }

        private void onUpdateTableView(object args)
        {
            fullUpdateTable();
        }

        protected override void fullUpdateTable()
        {
            base.fullUpdateTable();

            if (_dataGrid == null)
            {
                return;
            }
            // Re-posted asynchronously to the grid's dispatcher when called off the UI thread; the
            // steps below then run on the UI thread.
            if (!_dataGrid.Dispatcher.CheckAccess())
            {
                _dataGrid.Dispatcher.BeginInvoke(new Action(fullUpdateTable));
                return;
            }

            initializeColumns();

            // Cleared before the checks below, so any early return leaves an empty grid rather
            // than the previous object's rows.
            _dataGrid.ItemsSource = null;

            telrara.Objects.IObject cobj = getCurrentObject();
            if (cobj == null)
            {
                return;
            }

            // Both casts must succeed on the same current object; if either fails, the grid stays
            // empty.
            IScenario scenario = cobj.getObjectCast<IScenario>();
            if (scenario == null)
            {
                return;
            }

            ICalculationPoint calcPoint = cobj.getObjectCast<ICalculationPoint>();
            if (calcPoint == null)
            {
                return;
            }

            //Взять датчики
            List<IFDSDevice> devices = new List<IFDSDevice>();
            scenario.getAllChildsCast(devices);

            //Получить привязанные датчики к точкак
            string[] calcPoint_FDSSensorIds = calcPoint.getLinkedFDSDeviceNames();

            //Разделить
            List<IFDSDevice> devs_main = new List<IFDSDevice>();

            // When this flag is false, no device is selected. convertToRowsData still yields the
            // seven fixed rows, each filled from null.
            if (calcPoint.IsGetValuesMethodCalc)
            {
                for (int i = 0; i < devices.Count; i++)
                {
                    // A device matches only when its FDS object id equals one of the linked names
                    // exactly.
                    if (calcPoint_FDSSensorIds.Contains(devices[i].FDSObjectId))
                    {
                        devs_main.Add(devices[i]);
                    }
                }
            }

            _dataGrid.ItemsSource = convertToRowsData(devs_main);

        }

        protected override void initializeColumns()
        {
            base.initializeColumns();

            // Columns are defined by hand and cleared first, because this runs on every refresh
            // and would otherwise stack duplicates.
            _dataGrid.AutoGenerateColumns = false;
            _dataGrid.Columns.Clear();

            //Параметр
            DataGridTextColumn c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("FactorName");
            c.Binding = new Binding("FactorName");
            c.MinWidth = 100;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            //Датчик
            c = new DataGridTextColumn();
            c.Header = LocalizerBus.getL("FDSSensor");
            c.Binding = new Binding("Name");
            c.MinWidth = 100;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            //Время tблок
            c = new DataGridTextColumn();
            c.Header = FDSDeviceDataRow.TblStringMeasure;
            c.Binding = new Binding("TblString");
            // Custom numeric formats apply when the bound value is numeric. With IsTimeInMinutes
            // true, "0.##" shows up to two decimals, so 12.345 becomes "12.35". Otherwise "0."
            // rounds to a whole number, giving "12".
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                c.Binding.StringFormat = "0.##";
            }
            else
            {
                c.Binding.StringFormat = "0.";
            }
            c.MinWidth = 100;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);

            //Время в многосм
            c = new DataGridTextColumn();
            c.Header = FDSDeviceDataRow.TblMultiStringMeasure;
            c.Binding = new Binding("TblMultiString");
            // Same format rule as the previous column, with the setting read again.
            if (ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
            {
                c.Binding.StringFormat = "0.##";
            }
            else
            {
                c.Binding.StringFormat = "0.";
            }
            c.MinWidth = 100;
            c.IsReadOnly = true;
            _dataGrid.Columns.Add(c);
        }

        private List<FDSDeviceDataRow> convertToRowsData(List<IFDSDevice> devices)
        {
            List<FDSDeviceDataRow> rows = new List<FDSDeviceDataRow>();
            // Working copy. Each matched device is removed from it, so whatever remains afterwards
            // becomes the trailing rows.
            List<IFDSDevice> tDs = new List<IFDSDevice>(devices);

            //температура(с) - должен быть только один
            FDSDeviceDataRow r = new FDSDeviceDataRow(LocalizerBus.getL("Temperature"));
            // Quantity names are compared exactly and only the first match is taken. With two
            // TEMPERATURE devices, the second lands among the trailing rows. The order of the
            // fixed rows does not depend on the order of the devices.
            IFDSDevice d = devices.FirstOrDefault(dev => dev.Quantity == "TEMPERATURE");
            r.updateProperties(d);
            rows.Add(r);
            // When no device matched, d is null and the row is still added, filled from null.
            tDs.Remove(d);

            //потоки теплового излучения из-за наличия зоны(кВт/м2) 
            r = new FDSDeviceDataRow(LocalizerBus.getL("RadiativeHeateFluxGas"));
            d = devices.FirstOrDefault(dev => dev.Quantity == "RADIATIVE HEAT FLUX GAS");
            r.updateProperties(d);
            rows.Add(r);
            tDs.Remove(d);

            //видимость(м)
            r = new FDSDeviceDataRow(LocalizerBus.getL("Visibility"));
            d = devices.FirstOrDefault(dev => dev.Quantity == "VISIBILITY");
            r.updateProperties(d);
            rows.Add(r);
            tDs.Remove(d);

            //концентр O2(Объемная доля)
            r = new FDSDeviceDataRow(LocalizerBus.getL("O2Concentration"));
            // SpecId is upper-cased first, so "Oxygen" and "OXYGEN" both match. Devices with a
            // null SpecId fail the null test before ToUpper is reached.
            d = devices.FirstOrDefault(dev => dev.Quantity == "DENSITY" && ((dev.SpecId != null) && (dev.SpecId.ToUpper() == "OXYGEN")));
            r.updateProperties(d);
            rows.Add(r);
            tDs.Remove(d);

            //концентр CO2(Объемная доля)
            r = new FDSDeviceDataRow(LocalizerBus.getL("CO2Concentration"));
            d = devices.FirstOrDefault(dev => dev.Quantity == "DENSITY" && ((dev.SpecId != null) && (dev.SpecId.ToUpper() == "CARBON DIOXIDE")));
            r.updateProperties(d);
            rows.Add(r);
            tDs.Remove(d);

            //концентр CO(кг/м3)
            r = new FDSDeviceDataRow(LocalizerBus.getL("COConcentration"));
            d = devices.FirstOrDefault(dev => dev.Quantity == "DENSITY" && ((dev.SpecId != null) && (dev.SpecId.ToUpper() == "CARBON MONOXIDE")));
            r.updateProperties(d);
            rows.Add(r);
            tDs.Remove(d);

            //концентр Хлороводорода(кг/м3)
            r = new FDSDeviceDataRow(LocalizerBus.getL("HCLConcentration"));
            // This row accepts either species name and takes whichever matching device comes first
            // in the list.
            d = devices.FirstOrDefault(dev => dev.Quantity == "DENSITY" && ((dev.SpecId != null) && ((dev.SpecId.ToUpper() == "HYDROGEN CHLORIDE") || (dev.SpecId.ToUpper() == "OTHER"))));
            r.updateProperties(d);
            rows.Add(r);
            tDs.Remove(d);

            //Теперь для тех датчиков, что мы не нашли
            foreach (IFDSDevice dev in tDs)
            {
                FDSDeviceDataRow row = new FDSDeviceDataRow(dev);
                // Leftover rows are labelled with the raw quantity and species. For example, a
                // DENSITY device with SpecId NITROGEN gives "DENSITY NITROGEN", and a null SpecId
                // leaves a trailing space.
                row.FactorName = dev.Quantity + " " + dev.SpecId;
                rows.Add(row);
            }

            return rows;
        }

    }
}
