/*
 * Builds chart series and axis settings for the simulation objects shown in a chart view:
 * fire-model devices, people-flow doors, regions and rooms, fire-loading scenarios, chart objects
 * and groups of these. getDataForObject dispatches through getDataForObjectInternal to one builder
 * per object kind, and groups are handled by recursing into their children. The builders fetch
 * time records over MessageBus, turn them into points, and may normalise them, add threshold or
 * time lines, or insert a marked point. When the IsTimeInMinutes setting is on, getDataForObject
 * rescales every X value and const-line length from seconds to minutes after the builders run.
 * getSettingsForObject adjusts the axis titles and time-axis range for the same object kinds.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Media;
using System.ComponentModel.Design;

using telrara.Buses;
using telrara.Data;
using telrara.Views;
using telrara.Executors;
using rsk.Objects;

#endregion

namespace rsk.Views
{
  /// <summary>
  /// Subclasses get every series builder here and only supply what CChartView still leaves
  /// abstract.
  /// </summary>
  public abstract class rskChartViewBase : telrara.Views.CChartView
  {
    /// <summary>
    /// Fills result in place and appends to whatever it already holds. Builders work in seconds,
    /// and only the minutes conversion below touches their output afterwards.
    /// </summary>
    protected override void getDataForObject(telrara.Objects.IObject obj, System.Collections.Generic.List<Chart.ISeriesData> result)
    {
      if (result == null)
        return;

      getDataForObjectInternal(obj, result);

      // The conversion runs on every series in result, including any that were already in the list
      // before this call.
      if (telrara.Buses.ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
      {
        foreach (var series in result)
        {
          if (series.Points != null)
          {
            foreach (var point in series.Points)
            {
              // Example: X = 90 s becomes 1.5, and a marked point labelled by insertMarkedPoint is
              // relabelled "1.5" followed by the localized minutes unit. Points with an empty
              // label format keep it empty.
              point.X = point.X / 60;
              if (point.IsMarked && !String.IsNullOrEmpty(point.LabelFormat))
                point.LabelFormat = String.Format("{0:0.#} {1}", point.X, LocalizerBus.getL("MeasureUnitMinutes"));
            }
          }
          if (series.ConstLines != null)
          {
            foreach (var line in series.ConstLines)
            {
              // Const lines keep their value; only their length along the time axis is rescaled.
              // Lines placed on "OX" must therefore already be given in minutes by the builder.
              line.Length /= 60;
            }
          }
        }
      }
    }

    /// <summary>
    /// Tests the object against each kind in a fixed order and uses the first branch that matches.
    /// A fire-loading object is handled only when FireLoadingEnabled is set; otherwise it falls
    /// through to the later checks.
    /// </summary>
    void getDataForObjectInternal(telrara.Objects.IObject obj, System.Collections.Generic.List<Chart.ISeriesData> result)
    {
      if (obj is IFDSDevice)
      {
        IFDSDevice device = obj as IFDSDevice;
        getDataForFDSDevice(device, result);
      }
      else if (obj is IFireLoading && (obj as IFireLoading).FireLoadingEnabled)
      {
        IFireLoading cao = obj as IFireLoading;
        // Both the scenario and its IOFPChartManager child must exist, or nothing is added for the
        // fire load.
        IScenario scenario = obj.getObjectCast<IScenario>();
        if (scenario != null)
        {
          telrara.Objects.IObject chartManagerObject = scenario.getChildCast<IOFPChartManager>();

          if (chartManagerObject != null)
          {
            List<Chart.ISeriesData> hrrSeries = new List<Chart.ISeriesData>();
            // Если задана горючая нагрузка, сначала берём ОФП (HRR)
            if (!double.IsNaN(cao.Qn) && cao.Qn > 0)
            {
              // Only the first child chart whose ChartId is "HRR" is used.
              IOFPChart hrrChart = chartManagerObject.getChildsCast<IOFPChart>().Find(x => x.ChartId == "HRR");
              if (hrrChart != null)
              {
                // This nested call goes through the public entry point and so already applies the
                // minutes conversion. The multiplier sm below turns those X values back into
                // seconds, and the outer call later converts them once more.
                getDataForObject(hrrChart, hrrSeries);
              }
            }

            List<double> xValues = new List<double>();

            foreach (Chart.ISeriesData series in hrrSeries)
            {
              // Only the first HRR series that has points is rescaled and restyled. The loop
              // breaks after it, but every HRR series is still added to result.
              if (series.Points.Count > 0)
              {
                double sm = 1;
                if (telrara.Buses.ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
                  sm = 60;

                if (cao.IsLinear)
                {
                  xValues.Add(0);
                  // Linear mode needs only the two ends of the time range. The right end is the
                  // later of the last HRR time and tmax, so for linear loads no extension step is
                  // needed below.
                  xValues.Add(Math.Max(series.Points.Last().X * sm, cao.tmax));

                  foreach (Chart.ISeriesDataPoint point in series.Points)
                  {
                    point.X *= sm;
                    // Dividing by Qn, which was checked above to be positive, turns the heat
                    // release curve into the plotted burn rate.
                    point.Y /= cao.Qn;
                  }
                }
                else
                {
                  foreach (Chart.ISeriesDataPoint point in series.Points)
                  {
                    xValues.Add(point.X * sm);
                    point.X *= sm;
                    point.Y /= cao.Qn;
                  }
                }

                series.Quantity = "FireLoading";
                series.SeriesId = "Расчёт";
                series.AxisTitle = "Массовая скорость выгорания, кг/с";
                series.LineColor = Colors.Red;
                series.LineWidth = 3;

                break;
              }
            }
            result.AddRange(hrrSeries);

            // When there is no HRR curve, a grid is built from tmax alone. Example with tmax =
            // 1000: a non-linear load gets step 2, giving 0, 2, …, 998 and then 1000. A linear
            // load gets 0 and then 1000.
            if (xValues.Count == 0 && !double.IsNaN(cao.tmax))
            {
              double h = (cao.IsLinear) ? cao.tmax : (cao.tmax / 500);
              double currentX = 0;
              while (currentX < cao.tmax)
              {
                xValues.Add(currentX);
                currentX += h;
              }
              xValues.Add(cao.tmax);
            }

            // Extends the grid to tmax when the HRR curve ends earlier, so the computed curve
            // covers the whole range.
            if (xValues.Count > 0 &&
                !double.IsNaN(cao.tmax) &&
                (xValues.Last() < cao.tmax))
            {
              double h = (cao.IsLinear) ? cao.tmax : (cao.tmax / 500);
              // The step becomes the first positive gap in the grid. If there is only one value,
              // the default step is kept. If no gap is positive, h ends up as the last gap, which
              // is zero or less, and the check below replaces it.
              for (int i = 1; i < xValues.Count; i++)
              {
                h = xValues[i] - xValues[i - 1];
                if (h > 0)
                  break;
              }

              // Example: HRR times 0, 10, …, 300 with tmax = 330 give h = 10. The loop adds 310
              // and 320 but stops before 330, because 320 + 10 is not below tmax. tmax itself is
              // then added.
              if (h < 0.01)
                h = 0.5;

              double currentX = xValues.Last();
              while (currentX + h < cao.tmax)
              {
                currentX += h;
                xValues.Add(currentX);
              }
              xValues.Add(cao.tmax);
            }

            // The computed curve uses the same X grid as the HRR series so the two can be compared
            // point by point. It is inserted at index 0 so it comes before the HRR series added
            // above.
            Chart.ISeriesData fire = cao.getSeriesData(xValues);
            fire.Quantity = "FireLoading";
            fire.SeriesId = "Расчёт по методике";
            fire.AxisTitle = "Массовая скорость выгорания, кг/с";
            fire.LineColor = Colors.Blue;
            fire.LineWidth = 3;
            result.Insert(0, fire);
          }
        }
      }
      else if (obj is IPFDoor)
      {
        IPFDoor device = obj as IPFDoor;
        getDataForPFDoor(device, result);
      }
      else if (obj is IPFRegion)
      {
        IPFRegion device = obj as IPFRegion;
        getDataForPFRegion(device, result);
      }
      else if (obj is IPFRoom)
      {
        IPFRoom device = obj as IPFRoom;
        getDataForPFRoom(device, result);
      }
      else if (obj is IChart)
      {
        IChart chart = obj as IChart;
        getDataForChartObject(chart, result);
      }
      else if (obj is telrara.Objects.CGroupObject)
      {
        // Children are sorted before recursion, so their series are appended in sorted order.
        telrara.Objects.IObject[] childs = (obj as telrara.Objects.CGroupObject).getObjects();
        Array.Sort<telrara.Objects.IObject>(childs, (a, b) =>
          {
            // Only pairs of fire-model devices are ordered. Two VISIBILITY devices go by ascending
            // MaxParameterValue; any other pair of devices goes by descending BlockTime. All other
            // pairs compare as equal.
            IFDSDevice dev_a = a as IFDSDevice;
            IFDSDevice dev_b = b as IFDSDevice;
            if (dev_a != null && dev_b != null)
            {
              if ((dev_a.Quantity == "VISIBILITY") && (dev_b.Quantity == "VISIBILITY"))
                return dev_a.MaxParameterValue.CompareTo(dev_b.MaxParameterValue);
              else
                return dev_b.BlockTime.CompareTo(dev_a.BlockTime);
            }
            else
              return 0;
          });

        for (int i = 0; i < childs.Length; i++)
        {
          telrara.Objects.IObject child = childs[i];
          // Recursing into getDataForObjectInternal rather than getDataForObject keeps the minutes
          // conversion to a single pass, done by the outer call.
          getDataForObjectInternal(child, result);
        }

        //Чтобы не было пересечений осей. 
        //Нужно убирать масштабную линию с графика, если на графике находятся два типа данных.
        bool isOneQuantity = true;
        string quantity = null;
        // The check covers the whole result list, including series that were in it before this
        // group was processed.
        if (result.Count > 0)
          quantity = result[0].Quantity;

        for (int i = 1; i < result.Count; i++)
        {
          if (quantity != result[i].Quantity)
          {
            isOneQuantity = false;
            break;
          }
        }

        if (!isOneQuantity)
        {
          // With mixed quantities, threshold lines are removed from every series, including time
          // lines placed on "OX".
          result.ForEach(x => x.ConstLines?.Clear());
        }
      }
    }

    void getDataForFDSDevice(IFDSDevice device, List<Chart.ISeriesData> data)
    {
      if (device == null)
        return;

      string name = device.FDSObjectId;
      // A device outside any scenario contributes nothing, because the scenario id is needed for
      // the query.
      IScenario scenario = device.getObjectCast<IScenario>();
      if (scenario == null)
        return;

      if (data == null)
        return;


      // The query is filled with the scenario id, the device's FDS object id and the device, then
      // sent synchronously. The records are read back from its "DataRecords" parameter.
      CQuery query = new CQuery(4133);
      query.setParameter("SectionId", scenario.getId());
      query.setParameter("SourceId", name);
      query.setParameter("LinkedObject", device);

      MessageBus.sendQuery(query);
      List<IDataRecord> records = query.getParameter<List<IDataRecord>>("DataRecords");
      List<Chart.ISeriesDataPoint> points = convertToDataPoints(records);
      double maxX = 0;
      // maxX is the time of the last record. It sets how far the threshold line reaches; with no
      // records it stays 0.
      if (records.Count > 0)
        maxX = records.Last().RelativeTime;


      double blockTime = device.BlockTime;
      Chart.ISeriesData series = new Chart.CSeriesData();

      // When normalised, Y is divided by MaxParameterValue, so the threshold sits at 1 and is
      // drawn with the flag true. Otherwise the line is drawn at MaxParameterValue in the device's
      // own units.
      if (IsNeedNormalize())
      {
        series.Quantity = "NORMALIZED VELBELIA";
        normalizeValues(points, device.MaxParameterValue);

        Chart.IConstLine line = new Chart.CConstLine(series.Quantity, System.Drawing.Color.Red, 1);
        line.Length = maxX;
        line.Text = LocalizerBus.getL("MaxParameterValue");
        series.addConstLine(line, true);

        if (!double.IsNaN(blockTime))
        {
          // The marked point sits on the threshold line at the device's blocking time. A NaN
          // blocking time means no point is added.
          insertMarkedPoint(points, blockTime, 1);
        }
      }
      else
      {
        series.Quantity = device.getNormalizedQuantity();
        Chart.IConstLine line = new Chart.CConstLine(series.Quantity, System.Drawing.Color.Red, device.MaxParameterValue);
        line.Length = maxX;
        line.Text = LocalizerBus.getL("MaxParameterValue");
        series.addConstLine(line, false);

        if (!double.IsNaN(blockTime))
        {
          insertMarkedPoint(points, blockTime, device.MaxParameterValue);
        }
      }
      series.SeriesId = name;
      series.Points = points;

      // A user axis name overrides the default title, except on normalised series, whose title
      // then comes from the localized default for the quantity.
      if (!String.IsNullOrEmpty(device.UserAxisYName) && series.Quantity != "NORMALIZED VELBELIA")
        series.AxisTitle = device.UserAxisYName;
      if (String.IsNullOrEmpty(series.AxisTitle))
        series.AxisTitle = LocalizerBus.getL(CChartObject.getAxisTitle(series.Quantity));

      System.Windows.Media.Color color;
      int lineWidth, lineType;
      int count = 0;
      // Every series already in data is recoloured by its index from the configured palette. The
      // new series then takes the next palette entry. If data was empty, the new series keeps the
      // defaults of CSeriesData.
      for (; count < data.Count; count++)
      {
        Chart.ISeriesData s = data[count];
        ConfigBus.GetChartLineColor(count, out color, out lineWidth, out lineType);
        s.LineColor = color;
        s.LineWidth = ConfigBus.LineWidthIndex2Width(lineWidth);
        s.LineType = lineType;
      }
      if (count > 0)
      {
        ConfigBus.GetChartLineColor(count, out color, out lineWidth, out lineType);
        series.LineColor = color;
        series.LineWidth = ConfigBus.LineWidthIndex2Width(lineWidth);
        series.LineType = lineType;
      }

      data.Add(series);
    }

    List<IDataRecord> ConvertDataRecord(IPFDoor door, List<IDataRecord> records)
    {
      List<IDataRecord> data = records;

      // The relative flow speed is chosen by comparing the door's chart name with a localized
      // text. The other converters are looked up by the raw keys in GetChartIDByChartName.
      if (door.ChartName == telrara.Buses.LocalizerBus.getL("RelativeFlowSpeedDoors"))
      {
        data = RelativeFlowSpeedConverter_convert(door.Width, records);
      }
      else
      {
        var converter = getDataConverter(door);
        if (converter != null)
          data = converter.convert(null, records);
      }

      return data;
    }

    /// <summary>
    /// Returns String.Empty for any name that is not a key in the table, and callers treat that as
    /// "no converter".
    /// </summary>
    public string GetChartIDByChartName(string ChartName)
    {
      string ChartID = String.Empty;

      Dictionary<string, string> reflection = new Dictionary<string, string>
          {
            { "PeopleCountDoorsAccumulation", "AccumulateDataConverter" },
            { "PeopleCountDoorsDec", "DecDataConverter" },
            { "FlowSpeedDoors", "FlowSpeedConverter" }
          };

      if (reflection.ContainsKey(ChartName))
      {
        ChartID = reflection[ChartName];
      }

      return ChartID;
    }

    public rsk.Objects.Charts.IChartDataConverter getDataConverter(IPFDoor door)
    {
      string dataConverterId = GetChartIDByChartName(door.ChartName);
      if (!String.IsNullOrEmpty(dataConverterId))
      {
        return getDataConverter(dataConverterId);
      }
      return null;
    }

    /// <summary>
    /// Создание внутреннего контроллера по идентификатору
    /// </summary>
    /// <param name="dataConverterId"> Идентификатор контроллера </param>
    /// <returns></returns>
    public rsk.Objects.Charts.IChartDataConverter getDataConverter(string dataConverterId)
    {
      // Sends a query carrying "ConverterId" and returns the "Converter" parameter it comes back
      // with, or null if none is set.
      CQuery query = new CQuery(4132, "ConverterId", dataConverterId);
      MessageBus.sendQuery(query);
      return query.getParameter<rsk.Objects.Charts.IChartDataConverter>("Converter", null);
    }

    /// <summary>
    /// Builds new records and leaves sourceData unchanged. Each value is Value divided by the time
    /// since the first record, then divided by width. Example: first record at t = 5, and a record
    /// at t = 15 with Value 20 and width 2, gives 20 / 10 / 2 = 1. The first record, and every
    /// record when width is zero, gets 0.
    /// </summary>
    public List<IDataRecord> RelativeFlowSpeedConverter_convert(double width, List<IDataRecord> sourceData)
    {
      List<IDataRecord> data = new List<IDataRecord>();
      double t0 = double.NaN;
      for (int i = 0; i < sourceData.Count; i++)
      {
        IDataRecord source = sourceData[i];
        IDataRecord record = new CDataRecord();
        record.SourceID = source.SourceID;
        record.ParameterName = source.ParameterName;
        record.RelativeTime = source.RelativeTime;
        if (double.IsNaN(t0))
        {
          t0 = source.RelativeTime;
        }
        double t = source.RelativeTime - t0;
        double value = 0;
        if (Math.Abs(t) > double.Epsilon)
        {
          value = source.Value / t;
        }
        if (Math.Abs(width) > double.Epsilon)
        {
          value /= width;
        }
        else
        {
          value = 0;
        }

        record.Value = value;
        data.Add(record);
      }

      return data;
    }

    /// <summary>
    /// The door is queried by its PFName; a blank name adds nothing.
    /// </summary>
    void getDataForPFDoor(IPFDoor door, List<Chart.ISeriesData> data)
    {
      if (door == null)
        return;

      string name = door.PFName;

      if (string.IsNullOrWhiteSpace(name))
        return;

      if (data == null)
        return;

      IScenario scenario = door.getObjectCast<IScenario>();
      if (scenario == null)
        return;


      CQuery query = new CQuery(4133);
      query.setParameter("SectionId", scenario.getId());
      query.setParameter("SourceId", name);
      query.setParameter("LinkedObject", door);

      MessageBus.sendQuery(query);
      List<IDataRecord> records = query.getParameter<List<IDataRecord>>("DataRecords");

      // Records are converted before turning into points, so the plotted Y is the converted value,
      // while the quantity stays "PEOPLE COUNT".
      records = ConvertDataRecord(door, records);

      List<Chart.ISeriesDataPoint> points = convertToDataPoints(records);

      Chart.ISeriesData series = new Chart.CSeriesData();
      series.Quantity = "PEOPLE COUNT";
      series.SeriesId = name;
      series.Points = points;
      series.AxisTitle = LocalizerBus.getL(CChartObject.getAxisTitle(series.Quantity));


      System.Windows.Media.Color color;
      int lineWidth, lineType;
      int count = 0;
      // Uses the same palette recolouring as getDataForFDSDevice.
      for (; count < data.Count; count++)
      {
        Chart.ISeriesData s = data[count];
        ConfigBus.GetChartLineColor(count, out color, out lineWidth, out lineType);
        s.LineColor = color;
        s.LineWidth = ConfigBus.LineWidthIndex2Width(lineWidth);
        s.LineType = lineType;
      }
      if (count > 0)
      {
        ConfigBus.GetChartLineColor(count, out color, out lineWidth, out lineType);
        series.LineColor = color;
        series.LineWidth = ConfigBus.LineWidthIndex2Width(lineWidth);
        series.LineType = lineType;
      }

      data.Add(series);
    }

    void getDataForPFRegion(IPFRegion region, List<Chart.ISeriesData> data)
    {
      if (region == null)
        return;

      string name = region.PFName;

      if (string.IsNullOrWhiteSpace(name))
        return;

      if (data == null)
        return;

      IScenario scenario = region.getObjectCast<IScenario>();
      if (scenario == null)
        return;


      CQuery query = new CQuery(4133);
      query.setParameter("SectionId", scenario.getId());
      query.setParameter("SourceId", name);
      query.setParameter("LinkedObject", region);

      MessageBus.sendQuery(query);
      List<IDataRecord> records = query.getParameter<List<IDataRecord>>("DataRecords");
      // One query returns both parameters. They are split by ParameterName into a Velocity series,
      // added first, and a Density series, both linked to the region. Records with any other name
      // are dropped.
      List<IDataRecord> foundDensityDataRecords = records.Where(record => record.ParameterName == "Density").ToList();
      List<Chart.ISeriesDataPoint> density_points = convertToDataPoints(foundDensityDataRecords);

      List<IDataRecord> foundVelocityDataRecords = records.Where(record => record.ParameterName == "Velocity").ToList();
      List<Chart.ISeriesDataPoint> velocity_points = convertToDataPoints(foundVelocityDataRecords);

      Chart.ISeriesData series = new Chart.CSeriesData();

      series.Quantity = "Velocity";
      series.SeriesId = name + " " + LocalizerBus.getL(series.Quantity);
      series.Points = velocity_points;
      series.AxisTitle = LocalizerBus.getL(CChartObject.getAxisTitle(series.Quantity));
      series.LinkedObject = region;

      data.Add(series);


      series = new Chart.CSeriesData();

      series.Quantity = "Density";
      series.SeriesId = name + " " + LocalizerBus.getL(series.Quantity);
      series.Points = density_points;
      series.AxisTitle = LocalizerBus.getL(CChartObject.getAxisTitle(series.Quantity));
      series.LinkedObject = region;

      data.Add(series);
    }

    void getDataForChartObject(IChart chart, List<Chart.ISeriesData> data)
    {
      if (chart == null)
        return;

      if (data == null)
        return;

      IEvacuationStartTimeDetect etc = chart as IEvacuationStartTimeDetect;

      if (etc != null)
      {
        // Detector charts read all their data at once by passing a null source.
        List<IDataRecord> records = chart.getAllData(null);
        var sensorType = (etc.getProperty("DetectorType")).ToString();

        // The detector type is matched against a localized text, so the property holds the display
        // string.
        if (sensorType == telrara.Buses.LocalizerBus.getL("LinearSmokeDetector"))
        {
          IFDSDevice device = etc.FDSDevice;

          if (device == null)
            return;

          string name = device.DataSourceId;

          if (string.IsNullOrWhiteSpace(name))
            return;

          List<Chart.ISeriesDataPoint> points = convertToDataPoints(records);

          Chart.ISeriesData series = new Chart.CSeriesData();

          series.Quantity = name;
          series.SeriesId = "Извещатель";
          series.Points = points;
          series.AxisTitle = "%";

          // Turns the threshold value into a percentage as 100·(1 − 10^(−v/10)). Example: v = 10
          // gives 90, and v = 20 gives 99.
          double threshold = 100D * (1D - Math.Pow(10D, -etc.GetThresholdValue() / 10D));
          if (!double.IsNaN(threshold))
          {
            Chart.IConstLine line = new Chart.CConstLine(series.Quantity, System.Drawing.Color.Red, threshold);
            double maxX = 0;
            if (records.Count > 0)
              maxX = records.Last().RelativeTime;
            line.Length = maxX;
            line.Text = LocalizerBus.getL("MaxParameterValue");
            series.addConstLine(line, false);
          }

          data.Add(series);
        }
        else
        {
          // Detectors of any other type plot the same records as an "AREA_HRR" series, with no
          // threshold line.
          string name = "AREA_HRR";

          List<Chart.ISeriesDataPoint> points = convertToDataPoints(records);

          Chart.ISeriesData series = new Chart.CSeriesData();

          series.Quantity = name;
          series.SeriesId = "Площадь";
          series.Points = points;
          series.AxisTitle = LocalizerBus.getL(CChartObject.getAxisTitle(series.Quantity));

          data.Add(series);
        }
      }
      else
      {
        //Время до вычисленного значения параметра
        List<IChartDataSource> sources = chart.getDataSources();
        // Blocking times are collected for all sources first, in source order. The first entry is
        // then used below to pick out the first source of the chart.
        List<KeyValuePair<IChartDataSource, double>?> blockTimeValue = new List<KeyValuePair<IChartDataSource, double>?>();

        for (int i = 0; i < sources.Count; i++)
        {
          IChartDataSource source = sources[i];
          double blockTime = getBlockTimeForSource(source);
          blockTimeValue.Add(new KeyValuePair<IChartDataSource, double>(source, blockTime));
        }


        for (int n = 0; n < sources.Count; n++)
        {
          IChartDataSource source = sources[n];

          if (source == null || source.LinkedObject == null)
            continue;

          bool isFilterPoints = false;
          // A hidden source is skipped unless it is the first source of the chart. In that case it
          // still adds a series with no points but with its threshold and time lines.
          if (!source.IsVisible)
          {
            var firstOrDefault = blockTimeValue.FirstOrDefault();

            if ((firstOrDefault == null) || (firstOrDefault.Value.Key != source))
            {
              continue;
            }
            isFilterPoints = true;
          }

          List<IDataRecord> records = chart.getAllData(source);

          // Door converters apply only to sources whose points are shown, and are looked up by the
          // source's chart name.
          if (!isFilterPoints && source.LinkedObject is IPFDoor)
          {
            string dataConverterId = GetChartIDByChartName(source.ChartName);
            if (!String.IsNullOrEmpty(dataConverterId))
            {
              rsk.Objects.Charts.IChartDataConverter converter = getDataConverter(dataConverterId);
              if (converter != null)
                records = converter.convert(null, records);
            }
          }


          List<Chart.ISeriesDataPoint> points = new List<Chart.ISeriesDataPoint>();

          if (!isFilterPoints)
          {
            points = convertToDataPoints(records);
          }

          double maxX = 0;
          if (records.Count > 0)
            maxX = records.Last().RelativeTime;

          // Finds the first stored entry for this source. When the linked object has no blocking
          // time, this is NaN and no point is marked.
          double blockTime = blockTimeValue.Find(x => x.Value.Key == source).Value.Value;

          string name = source.LinkedObject.getName();

          Chart.ISeriesData series = new Chart.CSeriesData();
          series.Quantity = source.Quantity;


          if (source.ChartSourceType == (int)ChartSourceType.Parameter)
          {
            // Threshold lines and the marked point are added only when the chart's
            // IsNormalizeLineVisible flag is set. The time line further down does not depend on
            // it.
            if (chart.IsNormalizeLineVisible)
            {
              // The threshold comes from the linked device or, for a calculation point, from the
              // first linked device matching the source quantity. It is 0 when there is none, and
              // then normalising leaves the values unchanged.
              double maxValue = getMaxValueForSource(source);

              if (IsNeedNormalize())
              {
                normalizeValues(points, maxValue);
                series.Quantity = "NORMALIZED VELBELIA";

                Chart.IConstLine line = new Chart.CConstLine(series.Quantity, System.Drawing.Color.Red, 1);
                line.Length = maxX;
                line.Text = LocalizerBus.getL("MaxParameterValue");
                series.addConstLine(line, true);

                if (!double.IsNaN(blockTime))
                {
                  insertMarkedPoint(points, blockTime, 1);
                }
              }
              else
              {

                // Without normalisation, only the chart's first source gets a threshold line. All
                // sources still get their marked point.
                if (blockTimeValue.FirstOrDefault().Value.Key == source)
                {
                  Chart.IConstLine line = null;

                  if (series.Quantity == "VISIBILITY")
                    line = new Chart.CConstLine(series.Quantity, System.Drawing.Color.Red, maxValue);
                  else
                    line = new Chart.CConstLine(series.Quantity, System.Drawing.Color.Red, maxValue);

                  line.Text = LocalizerBus.getL("MaxParameterValue");
                  line.Length = maxX;
                  series.addConstLine(line, false);
                }

                if (!double.IsNaN(blockTime))
                {
                  insertMarkedPoint(points, blockTime, maxValue);
                }
              }
            }

            //Отметка точки на графике для ЭВТ
            ICalculationPoint cp = source.LinkedObject as ICalculationPoint;

            if (cp != null && !double.IsNaN(cp.EvacuationTime))
            {
              // "OX" places the line on the time axis. The later minutes conversion does not move
              // const lines, so the evacuation time is given in minutes here when minutes are on.
              Chart.IConstLine line = new Chart.CConstLine("OX", System.Drawing.Color.Red,
                telrara.Buses.ConfigBus.getParameter<bool>("IsTimeInMinutes", false) ? cp.EvacuationTime / 60 : cp.EvacuationTime);
              line.Text = cp.getName() + ", " + LocalizerBus.getL("Te");
              series.addConstLine(line, false);
            }
          }
          else if (source.ChartSourceType == (int)ChartSourceType.CalcPoint)
          {
            ICalculationPoint cp = source.LinkedObject as ICalculationPoint;
            if (cp != null && !double.IsNaN(cp.BlockTime))
            {
              // The calculation point's blocking time is drawn as a vertical line. Like the
              // evacuation time line, it is given in minutes when minutes are on.
              Chart.IConstLine line = new Chart.CConstLine("OX", System.Drawing.Color.Red,
                telrara.Buses.ConfigBus.getParameter<bool>("IsTimeInMinutes", false) ? cp.BlockTime / 60 : cp.BlockTime);
              line.Text = cp.getName() + ", " + LocalizerBus.getL("Tbl");
              series.addConstLine(line, false);
            }
          }

          if (source.LinkedObject is rsk.Objects.IPFRegion)
            points = points.Where(point => point.Quantity == source.Quantity).ToList();

          series.SeriesId = name;
          series.Points = points;

          IReportChart reportChart = chart as IReportChart;
          // A report chart's Y axis name overrides the title, except for normalised series.
          if (reportChart != null && !String.IsNullOrEmpty(reportChart.AxisYName) && series.Quantity != "NORMALIZED VELBELIA")
            series.AxisTitle = reportChart.AxisYName;
          if (String.IsNullOrEmpty(series.AxisTitle))
            series.AxisTitle = LocalizerBus.getL(CChartObject.getAxisTitle(series.Quantity));

          // Chart sources carry their own style, so the palette used by the device and door
          // builders is not applied here.
          series.LineColor = source.LineColor;
          series.LineType = source.LineType;
          series.LineWidth = source.LineWidth;

          series.LinkedObject = source;

          data.Add(series);
        }
      }
    }


    /// <summary>
    /// Builds one "PEOPLE COUNT" series for the room from the query records, with no conversion and
    /// no recolouring.
    /// </summary>
    void getDataForPFRoom(IPFRoom room, List<Chart.ISeriesData> data)
    {
      if (room == null)
        return;

      string name = room.PFName;

      if (string.IsNullOrWhiteSpace(name))
        return;

      if (data == null)
        return;

      IScenario scenario = room.getObjectCast<IScenario>();
      if (scenario == null)
        return;


      CQuery query = new CQuery(4133);
      query.setParameter("SectionId", scenario.getId());
      query.setParameter("SourceId", name);
      query.setParameter("LinkedObject", room);

      MessageBus.sendQuery(query);
      List<IDataRecord> records = query.getParameter<List<IDataRecord>>("DataRecords");

      List<Chart.ISeriesDataPoint> points = convertToDataPoints(records);

      Chart.ISeriesData series = new Chart.CSeriesData();
      series.Quantity = "PEOPLE COUNT";
      series.SeriesId = name;
      series.Points = points;
      series.AxisTitle = LocalizerBus.getL(CChartObject.getAxisTitle(series.Quantity));

      data.Add(series);
    }



    protected override Chart.IChartSettings getSettingsForObject(telrara.Objects.IObject obj)
    {
      string axis_ox_title = LocalizerBus.getL("TimeAxisTitle");

      // The time-axis title follows the same minutes setting that getDataForObject uses to rescale
      // the data.
      if (telrara.Buses.ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
        axis_ox_title = LocalizerBus.getL("TimeMinutesAxisTitle");

      Chart.IChartSettings settings;
      IChart chart = obj as IChart;
      if (chart != null)
      {
        // A chart object's own settings object is returned and changed in place, so the title set
        // below is stored on the chart.
        settings = chart.ChartSettings;
      }
      else
        settings = base.getSettingsForObject(obj);

      if (settings != null)
      {
        settings.OXAxisSettings.Title = axis_ox_title;
      }

      IEvacuationStartTimeDetect etc = obj as IEvacuationStartTimeDetect;
      if (etc != null)
      {
        // The axis limit is taken from the design time for the scenario's ClassFPO when available.
        // Otherwise, when the value returned is NaN, the VELBELIA calculation time is used.
        IScenario scenario = obj.getObjectCast<IScenario>();
        double maxOx = double.NaN;
        if (scenario != null)
        {
          double value;
          if (etc.GetTneForClassFPO(scenario.ClassFPO, out value))
            maxOx = value;
          // The design time from ClassFPO is used when it exists. Otherwise the VELBELIA calculation
          // time is used.
          if (double.IsNaN(value))
            maxOx = scenario.VELBELIACalculationTime;
        }

        // The limit is applied only while the axis is auto-scaled. Turning auto-scale off at the
        // same time keeps a user's manual range untouched on later calls.
        if (settings.OXAxisSettings.IsAutoScale && !double.IsNaN(maxOx))
        {
          settings.OXAxisSettings.MaxValue = maxOx;
          settings.OXAxisSettings.IsAutoScale = false;
        }
      }
      else if (obj is IChart)
      {
      }
      else if (obj is IPFDoor)
      {
        settings.OYAxisSettings.Title = LocalizerBus.getL("PeopleCountDoorsAxisTitle");
      }
      else if (obj is IPFRoom)
      {
        settings.OYAxisSettings.Title = LocalizerBus.getL("PeopleCountRoomsAxisTitle");
      }
      else if (obj is IFDSDevice)
      {
        IFDSDevice fdsDevice = obj as IFDSDevice;
        string quantity = string.Empty;
        if (fdsDevice != null)
        {
          // Devices that take part in the calculation get a fixed axis title key chosen by
          // quantity. DENSITY devices are told apart by SpecId, compared without case. Other
          // devices use their user Y-axis name as the lookup key.
          if (rsk.Helpers.TableHelpers.DeviceForCalc(fdsDevice))
          {
            if (fdsDevice.Quantity == "TEMPERATURE") quantity = "TemperatureAxisTitle";
            else if (fdsDevice.Quantity == "RADIATIVE HEAT FLUX GAS") quantity = "RadiativeHeateFluxGasAxisTitle";
            else if (fdsDevice.Quantity == "VISIBILITY") quantity = "VisibilityAxisTitle";
            else if (fdsDevice.Quantity == "DENSITY" && fdsDevice.SpecId != null && fdsDevice.SpecId.ToUpper() == "OXYGEN") quantity = "OxygenAxisTitle";
            else if (fdsDevice.Quantity == "DENSITY" && fdsDevice.SpecId != null && fdsDevice.SpecId.ToUpper() == "CARBON DIOXIDE") quantity = "CarbonDioxideAxisTitle";
            else if (fdsDevice.Quantity == "DENSITY" && fdsDevice.SpecId != null && fdsDevice.SpecId.ToUpper() == "CARBON MONOXIDE") quantity = "CarbonMonoxideAxisTitle";
            else if (fdsDevice.Quantity == "DENSITY" && fdsDevice.SpecId != null && (fdsDevice.SpecId.ToUpper() == "HYDROGEN CHLORIDE" || fdsDevice.SpecId.ToUpper() == "OTHER")) quantity = "HydrogenChlorideAxisTitle";
          }
          else
          {
            quantity = fdsDevice.UserAxisYName;
          }
        }
        settings.OYAxisSettings.Title = LocalizerBus.getL(quantity);
      }

      return settings;
    }

    /// <summary>
    /// Normalisation applies when several devices or VELBELIA charts share a group, when a report chart
    /// asks for it, when a chart has a source of type 1, or when the object is a single device. The
    /// group and device cases read the IsNormalizedRPPvalues setting, which defaults to true.
    /// </summary>
    private bool IsNeedNormalize()
    {
      bool result = false;

      // The object being drawn is the selected one or, if none is selected, the current object,
      // not the object passed to the builders.
      telrara.Objects.IObject obj = _selectedObject;
      if (obj == null)
        obj = getCurrentObject();

      if (obj is telrara.Objects.CGroupObject)
      {
        // Example: a group with one fire-model device and one VELBELIA chart counts 2, so the
        // IsNormalizedRPPvalues setting applies. A single device in a group counts 1 and is not
        // normalised.
        int count = (obj as telrara.Objects.CGroupObject).getObjects().Count(x => (x is IFDSDevice) || (x is IOFPChart));
        if (count >= 2)
        {
          result = telrara.Buses.ParameterBus.getParameter<bool>("IsNormalizedRPPvalues", true);
        }
      }
      else if (obj is IChart)
      {
        IReportChart chart = obj as IReportChart;

        if (chart != null)
        {
          result = chart.IsNeedNormalize;
        }
        else
        {
          List<IChartDataSource> sources = new List<IChartDataSource>();
          obj.getAllChildsCast<IChartDataSource>(sources);
          for (int i = 0; i < sources.Count; i++)
          {
            // The first source of type 1 settles the answer; other sources are not checked.
            if (sources[i].ChartSourceType == 1)
            {
              result = telrara.Buses.ParameterBus.getParameter<bool>("IsNormalizedRPPvalues", true);
              break;
            }
          }
        }

      }
      else if (obj is IFDSDevice)
      {
        result = telrara.Buses.ParameterBus.getParameter<bool>("IsNormalizedRPPvalues", true);
      }

      return result;
    }

    private void normalizeValues(List<Chart.ISeriesDataPoint> points, double maxValue)
    {
      // A zero or negative maximum leaves the points unchanged. Otherwise, for example, a maximum
      // of 0.5 doubles every Y.
      if (maxValue < double.Epsilon)
        return;

      for (int i = 0; i < points.Count; i++)
      {
        points[i].Y /= maxValue;
      }
    }

    private double getMaxValueForSource(IChartDataSource source)
    {
      // A null source gives 0, which normalizeValues treats as "do not scale".
      if (source == null)
        return 0;

      telrara.Objects.IObject obj = source.LinkedObject;

      if (obj == null)
        return 0;

      if (obj is IFDSDevice)
      {
        return (obj as IFDSDevice).MaxParameterValue;
      }
      else if (obj is ICalculationPoint)
      {
        IFDSDevice[] devices = (obj as ICalculationPoint).getLinkedFDSDevices(source.Quantity);
        if (devices.Length > 0)
          return devices[0].MaxParameterValue;
      }
      return 0;
    }

    private double getBlockTimeForSource(IChartDataSource source)
    {
      // A null source gives 0, but a source with no linked object, or one whose linked object has
      // no device, gives NaN. Only NaN suppresses the marked point in the callers.
      if (source == null)
        return 0;

      telrara.Objects.IObject obj = source.LinkedObject;

      if (obj == null)
        return double.NaN;

      if (obj is IFDSDevice)
      {
        return (obj as IFDSDevice).BlockTime;
      }
      else if (obj is ICalculationPoint)
      {
        IFDSDevice[] devices = (obj as ICalculationPoint).getLinkedFDSDevices(source.Quantity);
        if (devices.Length > 0)
          return devices[0].BlockTime;
      }
      return double.NaN;
    }

    /// <summary>
    /// Вставляет в список отмеченную точку с заданным значением по X
    /// </summary>
    /// <param name="points"></param>
    /// <param name="xValue"></param>
    /// <param name="yValue"></param>
    private void insertMarkedPoint(List<Chart.ISeriesDataPoint> points, double xValue, double yValue)
    {
      // The marked point is added only when the chart has horizontal const lines enabled.
      if (!_chart.IsEnableHorizontalConstLines)
        return;

      int insertIndex = -1;

      double diff = xValue;
      // Searches for the point nearest xValue, starting at index 1, and stops as soon as the
      // distance grows, which relies on X being ascending. Lists with fewer than two points get no
      // marked point.
      for (int i = 1; i < points.Count; i++)
      {
        double tdiff = Math.Abs(points[i].X - xValue);
        if ((insertIndex == -1) || (tdiff < diff))
        {
          diff = tdiff;
          insertIndex = i;
        }
        else
        {
          if (tdiff > diff)
            break;
        }
      }

      Chart.ISeriesDataPoint point = new Chart.CSeriesDataPoint(xValue, yValue);
      point.IsMarked = true;
      // The label holds the time in seconds. In minutes mode, getDataForObject replaces it after
      // dividing X by 60.
      if(telrara.Buses.ConfigBus.getParameter<bool>("IsTimeInMinutes", false))
        point.LabelFormat = String.Format("{0:0.##} с", xValue);
      else
        point.LabelFormat = String.Format("{0:0.} с", xValue);

      if (insertIndex >= 0)
      {
        // Example: points at X = 0, 10, 20 and xValue 14. The nearest is index 1 (distance 4).
        // Since 14 > 10, the index becomes 2 and the point goes between 10 and 20.
        if ((points.Count > insertIndex) &&
            (xValue > points[insertIndex].X))
        {
          insertIndex++;
        }
        points.Insert(insertIndex, point);
      }
    }

    protected override void sortSeries(List<Chart.ISeriesData> series)
    {
      if (series == null)
        return;

      // Series are ordered by ChartDataSeriesComparer; a null list is left alone.
      series.Sort(new rsk.Objects.Charts.ChartDataSeriesComparer());
    }
  }
}
