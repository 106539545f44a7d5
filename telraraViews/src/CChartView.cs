/*
 * Builds a chart view that rebuilds its chart from scratch whenever the view updates or the cursor
 * moves. The chart is created once, on the first control it is linked to. fullUpdateChart picks an
 * object, lets a subclass fill a list of series for it and optionally sort them, and then clears
 * the old series and axes. Series ids are then made unique, and each series is passed to the
 * chart. Subclasses supply the data, and may change the settings, ordering and post-processing
 * through the virtual hooks.
 */
namespace telrara.Views
{
    using telrara.Buses;
    using telrara.Data;
    using telrara.Objects;
    using Chart;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base for soldario: redraws the whole chart on every view update and cursor move, from the
    /// chosen object or, if none is chosen, the current one.
    /// </summary>
    public abstract class CChartView : CCursorView
    {
        protected CChart            _chart;

        private CChartSettings          _defaultChartSettings;
        protected IObject           _selectedObject;

        public override void initialize()
        {
            base.initialize();

            _defaultChartSettings = new CChartSettings();
            // Until getSettingsForObject is overridden, every object shares this one settings
            // instance.
            _defaultChartSettings.OXAxisSettings.Title = LocalizerBus.getL("TimeAxisTitle");
        }

        public override void linkWithControl(object control)
        {
            // Later calls with other controls keep the first chart.
            if(_chart == null)
            {
                _chart = new CChart(control);
            }
        }        

        public override void update()
        {
            base.update();            

            fullUpdateChart();
        }

        public override void onCursorChanged()
        {
            base.onCursorChanged();

            fullUpdateChart();
        }        

        public virtual void fullUpdateChart()
        {
            // Exits when no control is linked yet or the chart is hidden.
            if(_chart == null || _chart.IsVisible() == false)
            {
                return;
            }

            // The setting defaults to docked. The undocked layout also zeroes the margins and
            // turns the legend grid lines on.
            if (ConfigBus.getParameter<bool>("IsChartLegendDocking", true))
            {
                _chart.setLegendDataMode(4, 1);
                _chart.setLegendLocation(50, 100, 2);
                _chart.setLegendGridLineVisible(false);
            }
            else
            {
                _chart.setLegendDataMode(3, 1, 3, 4);
                _chart.setLegendLocation(100, 0, 256);
                _chart.setLegendGridLineVisible(true);
                _chart.setChartMargins(0, 0, 0, 0);
            }

            // An explicitly selected object takes priority over the current one.
            IObject currObj = _selectedObject;
            if (currObj == null)
            {
                currObj = getCurrentObject();
            }

            List<ISeriesData> seriesData = new List<ISeriesData>();
            getDataForObject(currObj, seriesData);
            sortSeries(seriesData);

            _chart.removeAllSeries();
            _chart.removeAllAxis();

            IChartSettings settings = getSettingsForObject(currObj);
            _chart.setChartSettings(settings);            

            HashSet<string> serieIds = new HashSet<string>();
            foreach (ISeriesData data in seriesData)
            {
                // Repeated ids get a counter suffix that skips taken names. For example, ids A, A,
                // A become A, A0, A1: the third tries A0, finds it taken, then takes A1.
                if(serieIds.Add(data.SeriesId) == false)
                {
                    int id = 0;
                    string lid = data.SeriesId + id.ToString();
                    while(serieIds.Add(lid) == false)
                    {
                        id++;
                        lid = data.SeriesId + id.ToString();
                    }

                    data.SeriesId = lid;
                }
            }

            foreach (ISeriesData data in seriesData)
            {
                _chart.setSeriesData(data);                
            }
                        
            _chart.updateControl();

            // Subclasses get the series with their final, deduplicated ids.
            setReverseData(seriesData);

            if (seriesData.Count == 0)
            {
                // Once hidden here, later calls return at the visibility check until the chart is
                // shown again, for example through setControlsVisible.
                _chart.setVisible(false);
                return;
            }    
        }

        protected virtual void sortSeries(List<ISeriesData> series)
        {            
        }

        protected virtual void setReverseData(List<ISeriesData> seriesData) { }

        protected virtual IChartSettings getSettingsForObject(IObject obj)
        {
            return _defaultChartSettings;
        }

        protected abstract void getDataForObject(IObject obj, List<ISeriesData> result);

        /// <summary>
        /// Keeps record order: relative time becomes X, value becomes Y, and the parameter name
        /// becomes the point's quantity.
        /// </summary>
        protected List<ISeriesDataPoint> convertToDataPoints(List<IDataRecord> records)
        {
            List<ISeriesDataPoint> result = new List<ISeriesDataPoint>(records.Count);
            for (int i = 0; i < records.Count; i++)
            {
                IDataRecord record = records[i];
                ISeriesDataPoint point = new CSeriesDataPoint(record.RelativeTime, record.Value);
                point.Quantity = record.ParameterName;

                result.Add(point);
            }
            return result;
        }

        public IObject SelectedObject
        {
            get { return _selectedObject; }
            set { _selectedObject = value; }
        }

        protected override void setControlsVisible(bool isVisible)
        {
            // This and the two width setters need linkWithControl to have created the chart first.
            _chart.setVisible(isVisible);
        }

        public void setLegendWidth(int width)
        {                        
            _chart.setLegendWidth(width);
        }

        public void setChartWidth(int width)
        {
            _chart.setChartWidth(width);
        }
    }
}
