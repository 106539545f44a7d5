/*
 * VELBELIA chart that plots records for an FDS device, either linked directly to a source or
 * chosen through a calculation point by quantity and species. On load it gives position-based
 * default line settings to sources without a color and hides the normalize line for "HRR" charts.
 * Its IsNormalizeLineVisible setter accepts changes only for "HRR". Data requests query the
 * scenario by the device's FDSObjectId, with no converter step.
 */
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using telrara.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace rsk.Objects
{
    public class rskVELBELIAChart : CChartObject, IOFPChart
    {
        #region IObject
        public override void initialize()
        {
            base.initialize();
            var ObjectNameProperty = getProperty("Name");
            if (ObjectNameProperty != null)
            {
                // Uses the same -1 Name editor width as the evacuation chart.
                ObjectNameProperty.WidthEditField = -1;
            }
        }

        public override void afterLoad()
        {
            base.afterLoad();
            // Charts outside a scenario keep their sources and normalize-line flag as loaded.
            if (getObjectCast<IScenario>() == null) return;
            var chartSources = new List<IChartDataSource>();
            getAllChildsCast(chartSources);
            for (int i = 0; i < chartSources.Count; i++)
            {
                var chartSource = chartSources[i];
                if (chartSource != null)
                {
                    if (!chartSource.IsLineColorDefined())
                    {
                        // The index is the position in the collected list, counting sources that
                        // already have colors.
                        chartSource.DefineDefaultLineSettings(i);
                    }
                }
            }
            if (Quantity == "HRR")
            {
                // Loaded "HRR" charts start with the normalize line hidden, overwriting whatever
                // was stored.
                _IsNormalizeLineVisible = false;
            }
        }

        public override bool isCreatable()
        {
            return true;
        }

        public override string getDefaultName()
        {
            return LocalizerBus.getL("VELBELIAChart");
        }

        public override IObject castToParent(IObject obj)
        {
            if (obj == null)
                return null;
            return obj.getObject<IOFPChartManager>();
        }
        #endregion

        public override bool IsNormalizeLineVisible
        {
            get => _IsNormalizeLineVisible;
            set
            {
                // For any quantity other than "HRR", the assignment is dropped and the field keeps
                // its current value.
                if (Quantity == "HRR")
                {
                    _IsNormalizeLineVisible = value;
                }
            }
        }

        public override List<IDataRecord> getAllData(IChartDataSource source)
        {
            var dataRecords = new List<IDataRecord>();
            if (source == null)
            {
                return dataRecords;
            }
            var _scenario = this.getObjectCast<IScenario>();
            if (_scenario == null)
            {
                return dataRecords;
            }
            IFDSDevice linkedDevice = null;
            if (source.LinkedObject is ICalculationPoint)
            {
                var calcPoint = source.LinkedObject as ICalculationPoint;
                if (calcPoint == null)
                {
                    return dataRecords;
                }
                var devices = new List<IFDSDevice>();
                _scenario.getAllChildsCast(devices);
                var deviceNames = calcPoint.getLinkedFDSDeviceNames();
                // The first scenario device that passes both the name and the quantity test is
                // used; later matches are ignored.
                linkedDevice = devices.FirstOrDefault(device =>
                {
                    if (deviceNames.Contains(device.FDSObjectId))
                    //Или запрашиваемое количество равно и у приборов и у данных
                    //    или количество - плотность и запрашиваемое отличается от "плотности дыма", но строка специи
                    //           равна именно такой специи (как нагревание гидрохлорид)
                    {
                        // Any one of three conditions matches: the quantities are equal; a
                        // "DENSITY" device's upper-cased SpecId equals the requested quantity; or
                        // a "DENSITY" device has SpecId "OTHER" and "HYDROGEN CHLORIDE" is
                        // requested. For example, SpecId "carbon monoxide" matches "CARBON
                        // MONOXIDE".
                        if (device.Quantity == _quantity || device.Quantity == "DENSITY" && device.SpecId != null && device.SpecId.ToUpper() == _quantity
                            || device.Quantity == "DENSITY" && device.SpecId != null && device.SpecId.ToUpper() == "OTHER" && _quantity == "HYDROGEN CHLORIDE" //Добавлена из-за гидрохлорида
                            )
                        {
                            return true;
                        }
                    }
                    return false;
                });
            }
            else if (source.LinkedObject is IFDSDevice)
            {
                // A directly linked device is used as it is, with no quantity check.
                linkedDevice = source.LinkedObject as IFDSDevice;
            }
            // Any other linked object type leaves linkedDevice null and yields the empty list.
            if (linkedDevice == null)
            {
                return dataRecords;
            }
            var query = new CQuery((int)OQueryType.GetSourceInformation);
            query.setParameter("SectionId", _scenario.getId());
            // The source id here is FDSObjectId, whereas the report chart queries devices by
            // DataSourceId.
            query.setParameter("SourceId", linkedDevice.FDSObjectId);
            query.setParameter("LinkedObject", linkedDevice);
            MessageBus.sendQuery(query);
            dataRecords = query.getParameter<List<IDataRecord>>("DataRecords");
            return dataRecords;
        }
    }
}
