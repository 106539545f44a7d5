/*
 * Computes block times for devices and calculation points, and answers lookups of maximum values;
 * execute dispatches five registered operation codes. initialize loads two lookup tables from text
 * files beside the entry assembly, and IsIndustrial picks which table a lookup uses. For block
 * times, each device sends a relative-time query over the message bus with its MaxParameterValue
 * as the threshold. GetApproxTime then refines the returned time by interpolating over the
 * returned records, and the result is written back to the device. Calculation points then take the
 * earliest block time of their linked devices, so the device pass comes first.
 */
using telrara.Info;
using System;
using System.Collections.Generic;
using System.Linq;

using telrara.Objects;
using telrara.Buses;
using telrara.Data;
using telrara.Executors;
using System.Windows.Controls;
using System.Reflection;
using System.IO;
using telrara.Data.Filters;
using telrara.Helpers.DB;
using telrara.Controls;
using rsk.Objects;

namespace rsk.Executors
{
    /// <summary>
    /// Команды и запросы для определения времени срабатывания
    /// </summary>
    public class rskBlockTimeExecutor : CExecutor
    {
        /// <summary>
        /// MaxValue lookup table for VELBELIA
        /// </summary>
        private Dictionary<string, double> _velbeliaMaxValueTable = null;

        /// <summary>
        /// MaxValue lookup table for VELBELIA Industrial
        /// </summary>
        private Dictionary<string, double> _velbeliaMaxValueTableIndustrial = null;

        /// <summary>
        /// Initialize executor
        /// </summary>
        public override void initialize()
        {
            // The lookup tables stay null until this runs, so every max-value or names request
            // depends on initialize having been called first.
            base.initialize();

            //Fill velbeliaMaxValue lookup table
            initVELBELIAMaxValueTable();

            //Add operation codes
            addOperationCode(rsk.Executors.Info.ExecutorCodeInfo.getMaxVELBELIAValue);
            // Each code registered here has a matching case in execute.
            addOperationCode(rsk.Executors.Info.ExecutorCodeInfo.getVELBELIAMaxNames);
            addOperationCode(rsk.Executors.Info.ExecutorCodeInfo.updateBlockTimeValues);
            addOperationCode(rsk.Executors.Info.ExecutorCodeInfo.UpdateBlockTimeDeviceValues);
            addOperationCode(rsk.Executors.Info.ExecutorCodeInfo.SetBlockTimeByVisiblePointToDevice);
        }

        /// <summary>
        /// checking to create current manager of commands
        /// </summary>
        /// <returns></returns>
        public override bool isCreatable()
        {
            // This executor is creatable in every context.
            return true;
        }

        /// <summary>
        /// Execute operation
        /// </summary>
        /// <param name="query"></param>
        public override void execute(IQuery query)
        {
            // A null query is ignored and sets no result parameters.
            if (query == null)
                return;

            // There is no default case, so an operation code without a case here leaves the query
            // untouched.
            switch (query.OperationCode)
            {
                //Get MaxValue lookup table for VELBELIA
                case rsk.Executors.Info.ExecutorCodeInfo.getMaxVELBELIAValue:
                    getVELBELIAMaxValue(query);
                    break;
                case rsk.Executors.Info.ExecutorCodeInfo.getVELBELIAMaxNames:
                    getVELBELIAMaxNames(query);
                    break;
                case rsk.Executors.Info.ExecutorCodeInfo.updateBlockTimeValues:
                    updateBlockTimeValues(query);
                    break;
                case rsk.Executors.Info.ExecutorCodeInfo.SetBlockTimeByVisiblePointToDevice:
                    SetBlockTimeByVisiblePointToDevice(query);
                    break;
                case rsk.Executors.Info.ExecutorCodeInfo.UpdateBlockTimeDeviceValues:
                    updateBlockTimeDeviceValues(query);
                    break;
            }
        }

        #region Properties
        /// <summary>
        /// This is recomputed on each access, so a change of calculation methodic affects the next
        /// lookup without reloading the tables. It is false with no model, with no calculation
        /// object, or with any methodic other than Industrial.
        /// </summary>
        private bool IsIndustrial
        {
            get
            {
                if (_model == null) return false;

                var calculation = _model.getFirstObject<ICalculation>() as ICalculation;

                if (calculation != null)
                    return calculation.getCalculationMethodic() ==
                           rsk.Info.CalculationMethodic.Industrial;

                return false;
            }
        }

        #endregion //Properties

        #region Private

        /// <summary>
        /// Возвращает максимальное значение
        /// </summary>
        /// <param name="query"></param>
        private void getVELBELIAMaxValue(IQuery query)
        {
            // Missing parameters default to empty strings. The "Value" result is NaN when neither
            // lookup key is found in the table.
            string quantity = query.getParameter<string>("Quantity", string.Empty);
            string specID = query.getParameter<string>("specID", string.Empty);
            double value = getVELBELIAMaxValue(quantity, specID);
            query.setParameter("Value", value);
        }

        /// <summary>
        /// Возвращает имена максимальных значений
        /// </summary>
        /// <param name="query"></param>
        private void getVELBELIAMaxNames(IQuery query)
        {
            // The names are the keys of the table for the current methodic, in the dictionary's
            // enumeration order.
            getVELBELIAMaxNames(query, IsIndustrial ? _velbeliaMaxValueTableIndustrial : _velbeliaMaxValueTable);
        }

        private double getVELBELIAMaxValue(string quantity, string specID)
        {
            return getVELBELIAMaxValue(quantity, specID, IsIndustrial ? _velbeliaMaxValueTableIndustrial : _velbeliaMaxValueTable);
        }

        private void getVELBELIAMaxNames(IQuery query, Dictionary<string, double> velbeliaMaxValueTable)
        {
            // The keys are copied into a new list, so the caller receives a list separate from the
            // table.
            List<string> names = new List<string>(velbeliaMaxValueTable.Keys);
            query.setParameter("Names", names);
        }

        /// <summary>
        /// A lookup tries two keys in turn. The first is the upper-cased specID, or the upper-cased
        /// quantity for the three listed quantities. The second is the quantity with "DENSITY"
        /// removed and trimmed. For example, quantity "SOOT DENSITY" with an unknown specID falls
        /// back to key "SOOT". That second key is not upper-cased, and Replace is case-sensitive,
        /// so "soot density" stays as typed.
        /// </summary>
        private double getVELBELIAMaxValue(string quantity, string specID, Dictionary<string, double> velbeliaMaxValueTable)
        {
            //Initialize value
            string key = specID.ToUpper();

            if (quantity.Equals("RADIATIVE HEAT FLUX GAS", StringComparison.InvariantCultureIgnoreCase) ||
                quantity.Equals("TEMPERATURE", StringComparison.InvariantCultureIgnoreCase) ||
                quantity.Equals("VISIBILITY", StringComparison.InvariantCultureIgnoreCase))
            {
                // For these three quantities, the quantity itself is the key, whatever specID was
                // supplied.
                key = quantity.ToUpper();
            }

            // NaN is the result when neither key is present.
            double value = double.NaN;
            //Get value from velbeliaMaxValueTable
            if (velbeliaMaxValueTable.ContainsKey(key))
            {
                value = velbeliaMaxValueTable[key];
            }
            else
            {
                //Cut and check
                key = quantity.Replace("DENSITY", "").Trim();
                if (velbeliaMaxValueTable.ContainsKey(key))
                {
                    value = velbeliaMaxValueTable[key];
                }
            }

            return value;
        }

        /// <summary>
        /// Обновление времени срабатывания
        /// </summary>
        /// <param name="query"></param>
        private void updateBlockTimeValues(IQuery query)
        {
            // Both parameters are optional. With a scenario, only that scenario is updated.
            // Without one, every scenario in the model is updated in turn.
            IScenario scenario = query.getParameter<IScenario>(rsk.Executors.Info.ParameterType.Scenario, null);
            ProgressBarHelper progressBarHelper = query.getParameter<ProgressBarHelper>(rsk.Executors.Info.ParameterType.ProgressBarHelper, null);
            if (progressBarHelper == null)
                progressBarHelper = new ProgressBarHelper();
            if (scenario != null)
            {
                updateBlockTimeValues(scenario, progressBarHelper);

            }
            else
            {
                var scenarios = _model.getObjectsCast<IScenario>();
                for (int i = 0; i < scenarios.Count; i++)
                {
                    var scen = scenarios[i];
                    updateBlockTimeValues(scen, null);
                }
            }
        }

        private void updateBlockTimeValues(IScenario scenario, ProgressBarHelper progressBarHelper)
        {
            if (scenario == null)
                return;
            //Request data
            IDataFilter dataFilter = null;
            // Filtering is on unless configured off, with a default window of 20. The one filter
            // instance is attached to every query in this update.
            if (ConfigBus.getParameter("IsDataFiltrationEnabled", true))
            {
                dataFilter = new MovingAverageFilter();
                ((MovingAverageFilter)dataFilter).WindowSize = ConfigBus.getParameter("FiltrationWindowWidth", 20);
            }
            // This ends as the largest non-NaN device CalculationTime, or NaN when there are no
            // devices or all values are NaN, because comparisons with NaN are false.
            double calculationTime = double.NaN;

            var devices = new List<IFDSDevice>();
            // Devices and points are gathered from the whole scenario subtree, not just direct
            // children.
            scenario.getAllChildsCast(devices);
            List<ICalculationPoint> calculationPoints = new List<ICalculationPoint>();
            scenario.getAllChildsCast(calculationPoints);

            for (int i = 0; i < devices.Count; i++)
            {
                IFDSDevice device = devices[i];
                // BlockTime and CalculationTime are written while change notification is off, and
                // it is switched back on after both are set.
                device.IsChangeNotificationEnabled = false;

                double value = device.MaxParameterValue;
                // Inverse devices use the LOWER query code, and other devices use GREATER. Either
                // way, MaxParameterValue is sent as the threshold value.
                CQuery query = new CQuery(device.IsInverse
                    ? (int)QueryCode.GET_RELATIVE_TIME_VALUE_LOWER
                    : (int)QueryCode.GET_RELATIVE_TIME_VALUE_GREATER);
                query.setParameter(rsk.Executors.Info.ParameterType.SectionId, scenario.getId());
                query.setParameter(rsk.Executors.Info.ParameterType.SourceId, device.FDSObjectId);
                query.setParameter(rsk.Executors.Info.ParameterType.Value, value);
                if (dataFilter != null)
                    query.setParameter(rsk.Executors.Info.ParameterType.DataFilter, dataFilter);
                MessageBus.sendQuery(query);
                // Both results fall back to defaults if the handler does not set them: NaN for the
                // time and null for the records.
                double blockTime = query.getParameter<double>(rsk.Executors.Info.ParameterType.RelativeTime, double.NaN);
                var records = query.getParameter<List<IDataRecord>>(rsk.Executors.Info.ParameterType.Records, null);

                // The interpolated time replaces the raw one. This includes NaN when no
                // interpolation is possible, and NaN input stays NaN.
                blockTime = GetApproxTime(records, blockTime, device.MaxParameterValue);


                device.BlockTime = blockTime;
                device.CalculationTime = query.getParameter<double>(rsk.Executors.Info.ParameterType.MaxCalculationTime, double.NaN);

                device.IsChangeNotificationEnabled = true;
              

                // The running maximum skips devices whose CalculationTime is NaN.
                if ((double.IsNaN(calculationTime) || calculationTime < device.CalculationTime))
                    calculationTime = device.CalculationTime;
            }

            scenario.VELBELIACalculationTime = calculationTime;

            // Points read the BlockTime values that the device loop above has just written, so the
            // two loops must keep this order.
            for (int i = 0; i < calculationPoints.Count; i++)
            {
                ICalculationPoint point = calculationPoints[i];
                // Points without IsGetValuesMethodCalc are skipped and keep their existing values.
                if (point.IsGetValuesMethodCalc)
                {
                    point.IsChangeNotificationEnabled = false;
                    double blockTime = double.NaN;
                    double calculationTime1 = double.NaN;
                    string[] pointDevices = point.getLinkedFDSDeviceNames();
                    for (int j = 0; j < pointDevices.Length; j++)
                    {
                        string deviceName = pointDevices[j];
                        // Linked names are matched against FDSObjectId, taking the first device
                        // found. Names with no matching device are ignored.
                        var device = devices.FirstOrDefault(d => d.FDSObjectId == deviceName);
                        if (device != null)
                        {
                            var deviceBlockTime = device.BlockTime;
                            // Visibility devices are queried again here using the LOWER code,
                            // whatever their IsInverse. When AutoMaxVisibilityDistance is off, the
                            // point's distance first overwrites the device's MaxParameterValue.
                            // This change persists, so a device linked to several points keeps the
                            // last point's distance.
                            if (device.Quantity == "VISIBILITY")
                            {
                                if (!point.AutoMaxVisibilityDistance)
                                    device.MaxParameterValue = point.MaxVisibilityDistance;

                                CQuery query = new CQuery((int)QueryCode.GET_RELATIVE_TIME_VALUE_LOWER);
                                query.setParameter(rsk.Executors.Info.ParameterType.SectionId, scenario.getId());
                                query.setParameter(rsk.Executors.Info.ParameterType.SourceId, device.FDSObjectId);
                                query.setParameter(rsk.Executors.Info.ParameterType.Value, device.MaxParameterValue);
                                if (dataFilter != null)
                                    query.setParameter(rsk.Executors.Info.ParameterType.DataFilter, dataFilter);
                                MessageBus.sendQuery(query);
                                deviceBlockTime = query.getParameter<double>(rsk.Executors.Info.ParameterType.RelativeTime, double.NaN);
                                var records = query.getParameter<List<IDataRecord>>(rsk.Executors.Info.ParameterType.Records, null);


                                deviceBlockTime = GetApproxTime(records, deviceBlockTime, device.MaxParameterValue);


                                device.IsChangeNotificationEnabled = false;
                                device.BlockTime = deviceBlockTime;
                                device.IsChangeNotificationEnabled = true;
                                device.CalculationTime = query.getParameter<double>(rsk.Executors.Info.ParameterType.MaxCalculationTime, double.NaN);
                            }

                            // The point's calculation time comes from the first linked device, in
                            // link order, whose CalculationTime is not NaN.
                            if (double.IsNaN(calculationTime1) && !double.IsNaN(device.CalculationTime))
                                calculationTime1 = device.CalculationTime;

                            if (!double.IsNaN(deviceBlockTime))
                            {
                                // The point's block time is the minimum non-NaN device block time.
                                // For example, 12.5, NaN and 9.0 give 9.0, and the result is NaN
                                // when every device is NaN.
                                if (double.IsNaN(blockTime) || deviceBlockTime < blockTime)
                                    blockTime = deviceBlockTime;
                            }
                        }
                    }
                    point.BlockTime = blockTime;
                    point.CalculationTime = calculationTime1;

                    point.IsChangeNotificationEnabled = true;
                }
            }
        }

        /// <summary>
        /// Copies the point's visibility distance onto the first linked visibility device only. The
        /// point's notifications are switched off during the copy and switched back on afterwards.
        /// </summary>
        private void SetBlockTimeByVisiblePointToDevice(IQuery query)
        {
            ICalculationPoint point = query.getParameter<ICalculationPoint>("CalculationPoint", null);
            if (point == null) return;
            if (point.IsGetValuesMethodCalc)
            {
                point.IsChangeNotificationEnabled = false;
                List<IFDSDevice> devices = new List<IFDSDevice>();
                // The search covers all devices under the point's scenario, and link order decides
                // which visibility device is found first.
                point.getObjectCast<IScenario>().getAllChildsCast(devices);
                string[] pointDevices = point.getLinkedFDSDeviceNames();
                for (int j = 0; j < pointDevices.Length; j++)
                {
                    string deviceName = pointDevices[j];
                    var device = devices.FirstOrDefault(d => d.Quantity == "VISIBILITY" && d.FDSObjectId == deviceName);
                    if (device != null)
                    {
                        device.MaxParameterValue = point.MaxVisibilityDistance;

                        // Only MaxParameterValue changes here. BlockTime is not recomputed until
                        // one of the update operations runs.
                        break;
                    }
                }
                point.IsChangeNotificationEnabled = true;
            }
        }

        /// <summary>
        /// This runs the same query, interpolation and write-back as the per-device loop, but for
        /// the single device given in the Device parameter. It builds its own filter, and the
        /// device's scenario id selects the section.
        /// </summary>
        private void updateBlockTimeDeviceValues(IQuery query)
        {
            if (query.isParameterExists(rsk.Executors.Info.ParameterType.Device))
            {
                IFDSDevice device = query.getParameter<IFDSDevice>(rsk.Executors.Info.ParameterType.Device);
                if (device != null)
                {
                    IScenario scenario = device.getObjectCast<IScenario>();
                    //Request data
                    IDataFilter dataFilter = null;
                    if (ConfigBus.getParameter("IsDataFiltrationEnabled", true))
                    {
                        dataFilter = new MovingAverageFilter();
                        ((MovingAverageFilter)dataFilter).WindowSize = ConfigBus.getParameter("FiltrationWindowWidth", 20);
                    }
                    device.IsChangeNotificationEnabled = false;

                    double value = device.MaxParameterValue;
                    CQuery queryLocal = new CQuery(device.IsInverse
                        ? (int)QueryCode.GET_RELATIVE_TIME_VALUE_LOWER
                        : (int)QueryCode.GET_RELATIVE_TIME_VALUE_GREATER);
                    queryLocal.setParameter(rsk.Executors.Info.ParameterType.SectionId, scenario.getId());
                    queryLocal.setParameter(rsk.Executors.Info.ParameterType.SourceId, device.FDSObjectId);
                    queryLocal.setParameter(rsk.Executors.Info.ParameterType.Value, value);
                    if (dataFilter != null)
                        queryLocal.setParameter(rsk.Executors.Info.ParameterType.DataFilter, dataFilter);
                    MessageBus.sendQuery(queryLocal);
                    double blockTime = queryLocal.getParameter<double>(rsk.Executors.Info.ParameterType.RelativeTime, double.NaN);
                    var records = queryLocal.getParameter<List<IDataRecord>>(rsk.Executors.Info.ParameterType.Records, null);

                    blockTime = GetApproxTime(records, blockTime, device.MaxParameterValue);


                    device.BlockTime = blockTime;
                    device.CalculationTime = queryLocal.getParameter<double>(rsk.Executors.Info.ParameterType.MaxCalculationTime, double.NaN);


                    device.IsChangeNotificationEnabled = true;
                }
            }
        }

        /// <summary>
        /// The method finds the record, from index 1 onward, whose RelativeTime is nearest the raw
        /// time; the first one wins ties. It then interpolates between that record and the previous
        /// one for the time at which the value equals yValue. For example, with records (0,0),
        /// (10,2), (12,4), a raw time of 11.6 and yValue 3, index 2 is nearest, giving 10 + 2 × 0.5
        /// = 11.
        /// </summary>
        private double GetApproxTime(List<IDataRecord> records, double blockTime, double yValue)
        {
            // A NaN time is returned before the records are read.
            if (double.IsNaN(blockTime)) return blockTime;
            double blockTimeExt = double.NaN;
            int x1Index = -1;
            double intersectionValue = double.NaN;
            double xValue = blockTime;
            for (int i = 1; i < records.Count; i++)
            {
                double diff = Math.Abs(records[i].RelativeTime - xValue);
                if (double.IsNaN(intersectionValue) || diff < intersectionValue)
                {
                    intersectionValue = diff;
                    x1Index = i;
                }
            }

            // This index is positive only when at least two records exist. Otherwise the result
            // stays NaN and the raw time is not returned.
            if (x1Index > 0)
            {
                double x1 = records[x1Index - 1].RelativeTime;
                double y1 = records[x1Index - 1].Value;
                double x2 = records[x1Index].RelativeTime;
                double y2 = records[x1Index].Value;
                // When the two values differ by at most 1e-24, no time is computed and NaN is
                // returned.
                if (Math.Abs(y2 - y1) > 1e-24)
                {
                    // This is the fraction of the way from y1 to y2 at which yValue lies. It is
                    // clamped to the range 0 to 1, so the time never leaves the interval from x1
                    // to x2.
                    double x = (yValue - y1) / (y2 - y1);
                    if (x < 0)
                    {
                        x = 0;
                        if ((yValue > y1 && yValue > y2) || (yValue < y1 && yValue < y2))
                            yValue = y1;
                    }
                    if (x > 1)
                    {
                        x = 1;
                        if ((yValue > y1 && yValue > y2) || (yValue < y1 && yValue < y2))
                            yValue = y2;
                    }
                    blockTimeExt = x1 + ((x2 - x1) * x);
                }
                else if ((yValue > y1 && yValue > y2) || (yValue < y1 && yValue < y2))
                    yValue = y2;
            }
            return blockTimeExt;
        }

        /// <summary>
        /// Normalisation applies to a group holding at least two devices or VELBELIA charts, to a
        /// non-report chart with an FDS data source, or to a single device. Report charts use their
        /// own flag.
        /// </summary>
        private bool IsNeedNormalize(IObject currentObject)
        {
            bool result = false;

            if (currentObject is CGroupObject)
            {
                // Only children that are devices or charts count, and fewer than two leaves the
                // result false.
                if ((currentObject as CGroupObject).getObjects().Count(obj => obj is IFDSDevice || obj is IOFPChart) >= 2)
                {
                    // The parameter defaults to true when it is not set.
                    result = ParameterBus.getParameter("IsNormalizedRPPvalues", true);
                }
            }
            else if (currentObject is IChart)
            {
                var chart = currentObject as IReportChart;
                if (chart != null)
                {
                    result = chart.IsNeedNormalize;
                }
                else
                {
                    List<IChartDataSource> sources = new List<IChartDataSource>();
                    currentObject.getAllChildsCast(sources);
                    // The loop stops at the first FDS source. With none, the result stays false.
                    for (int i = 0; i < sources.Count; i++)
                    {
                        if (sources[i].ChartSourceType == (int)ChartSourceType.FDS)
                        {
                            result = ParameterBus.getParameter("IsNormalizedRPPvalues", true);
                            break;
                        }
                    }
                }
            }
            else if (currentObject is IFDSDevice)
            {
                result = ParameterBus.getParameter("IsNormalizedRPPvalues", true);
            }

            return result;
        }

        #endregion //Private

        #region Private VELBELIA

        /// <summary>
        /// Both tables are read from a DB folder beside the entry assembly, so the files must ship
        /// there. Each call to initialize reloads both tables.
        /// </summary>
        private void initVELBELIAMaxValueTable()
        {
            string dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string path = dir + "/DB/BlockTime.txt";
            _velbeliaMaxValueTable = DBSimpleHelper.getDB3Col(path);

            path = dir + "/DB/BlockTimeIndustrial.txt";
            _velbeliaMaxValueTableIndustrial = DBSimpleHelper.getDB3Col(path);

        }

        #endregion //VELBELIA
    }
}
