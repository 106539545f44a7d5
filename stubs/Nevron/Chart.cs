// Stand-in for the Nevron chart library (commercial, not served): the chart document, charts,
// series, axes and legends keep what the program sets on them; nothing is drawn, and an exported
// image is a blank PNG of the asked size.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.GraphicsGL;

namespace Nevron.Chart
{
    /// <summary>
    /// Chart objects only keep what is set on them, in plain properties, lists and dictionaries
    /// that the program reads back. A new document holds one cartesian chart and one legend, and a
    /// new chart holds its two primary axes. The exporter builds its PNG bytes by hand, one chunk
    /// at a time.
    /// </summary>
    public enum StandardAxis { PrimaryY = 0, PrimaryX = 1, SecondaryY = 2, SecondaryX = 3 }
    public enum SeriesType { Line, Bar, Pie }
    public enum ChartElement { Nothing, DataPoint }
    public enum PointShape { Cylinder }
    public enum PanelDockMode { None, Left }
    public enum AxisOrientation { Vertical }
    public enum AxisDockZone { FrontLeft }
    public enum LegendExpandMode { }
    public enum PredefinedLegendStyle { }
    public enum RenderSurface { Bitmap, Window }

    public interface INChartControl
    {
    }

    public interface INControl
    {
    }

    public class NChartLoadAssemblyType { }
    public class NGaugeCollection { }
    public class NLabelCollection { }
    public class NNumericDisplayCollection { }
    public class NWatermarkCollection { }
    public class NStateIndicatorCollection { }
    public class NDataBindingManager { }
    public class NInteractivityStyle { }
    public class NLabel { }
    public class NPanelCollection { }

    public class NDockPanel
    {
        public NPanelCollection ChildPanels { get; } = new NPanelCollection();
    }

    public class NAutoJitterService
    {
        public void StopJitter() { }
    }

    public class NDocumentServiceManager
    {
        public NAutoJitterService AutoJitterService { get; } = new NAutoJitterService();
    }

    public class NSettings
    {
        public RenderSurface RenderSurface { get; set; } = RenderSurface.Bitmap;
        public NGLGraphicsSettings GetGLSettings() { return new NGLGraphicsSettings(); }
        public void OnSettingsChanged() { }
    }

    [Serializable]
    public class NChartDocumentState
    {
        public NChartDocumentState() { }
        /// <summary>
        /// The state passed in is ignored, so this copy carries nothing over from it.
        /// </summary>
        public NChartDocumentState(NChartDocumentState state) { }
    }

    public class NChartRenderingContext : IDisposable
    {
        public NChartRenderingContext(NRenderSurface renderSurface) { RenderSurface = renderSurface; }
        public NRenderSurface RenderSurface { get; private set; }
        public void Dispose() { if (RenderSurface != null) RenderSurface.Dispose(); }
    }

    public class NChartElement : NNode
    {
        public NDocument Document { get; protected set; }
    }

    /// <summary>
    /// A chart document: one cartesian chart and one legend to begin with.
    /// </summary>
    public class NDocument : NChartElement
    {
        public NDocument()
        {
            Document = this;
            Charts.Add(new NCartesianChart());
            Legends.Add(new NLegend());
        }

        public NBackgroundStyle BackgroundStyle { get; set; } = new NBackgroundStyle();
        public NChartCollection Charts { get; } = new NChartCollection();
        public NLegendCollection Legends { get; } = new NLegendCollection();
        public NDataBindingManager DataBindingManager { get; } = new NDataBindingManager();
        public NGaugeCollection Gauges { get; } = new NGaugeCollection();
        public NInteractivityStyle InteractivityStyle { get; set; } = new NInteractivityStyle();
        public NLabelCollection Labels { get; } = new NLabelCollection();
        public NNumericDisplayCollection NumericDisplays { get; } = new NNumericDisplayCollection();
        public NDockPanel RootPanel { get; } = new NDockPanel();
        public NDocumentServiceManager ServiceManager { get; } = new NDocumentServiceManager();
        public NSettings Settings { get; set; } = new NSettings();
        public NStateIndicatorCollection StateIndicators { get; } = new NStateIndicatorCollection();
        public NWatermarkCollection Watermarks { get; } = new NWatermarkCollection();
        public NChartDocumentState State { get; set; } = new NChartDocumentState();

        /// <summary>Whether the overlay has anything to draw.</summary>
        public bool lI1II1II1I { get { return false; } }

        public void Refresh() { }
        public void Paint(NChartRenderingContext context, bool overlay, bool content) { }
        public void DrawTemporary(NChartRenderingContext context) { }
        public void lIIll1lIII(NChartRenderingContext context) { }
        public void lII1lll1I1() { }
        public NHitTestResult lII1lll11l(NChartRenderingContext context, NPointF point) { return new NHitTestResult(); }
        public NHitTestResult[] lII1lll11l(NChartRenderingContext context, bool containOrIntersect, NRectangleF rect) { return new NHitTestResult[0]; }
        public INService GetServiceOfType(Type serviceType) { return null; }
    }

    public class NHitTestResult
    {
        public ChartElement ChartElement { get; set; } = ChartElement.Nothing;
        public int DataPointIndex { get; set; } = -1;
        public NNode Object { get; set; }
    }

    public class NChartCollection : Collection<NChart> { }

    public class NLegendCollection : Collection<NLegend> { }

    public class NChart : NNode
    {
        private readonly Dictionary<StandardAxis, NAxis> _standardAxes = new Dictionary<StandardAxis, NAxis>();

        public NChart() : this(new NAxisCollection()) { }

        protected NChart(NAxisCollection axes)
        {
            Axes = axes;
            // Only the two primary axes are made here. Axis(StandardAxis.SecondaryY) or
            // Axis(StandardAxis.SecondaryX) therefore throws KeyNotFoundException, while the
            // library's cartesian chart also has secondary axes.
            foreach (StandardAxis id in new[] { StandardAxis.PrimaryY, StandardAxis.PrimaryX })
            {
                NAxis axis = new NAxis((int)id, false);
                axis.ScaleConfigurator = id == StandardAxis.PrimaryX ? new NOrdinalScaleConfigurator() : new NStandardScaleConfigurator();
                _standardAxes.Add(id, axis);
                Axes.Add(axis);
            }
        }

        public NAxis Axis(StandardAxis axis) { return _standardAxes[axis]; }
        public NAxisCollection Axes { get; private set; }
        public NSeriesCollection Series { get; } = new NSeriesCollection();
        public NSizeL Size { get; set; }
        public NMarginsL Margins { get; set; }
        public bool Enable3D { get; set; }
    }

    public class NCartesianChart : NChart
    {
        public NCartesianChart() : base(new NCartesianAxisCollection()) { }
        public Collection<NRangeSelection> RangeSelections { get; } = new Collection<NRangeSelection>();
    }

    public class NPieChart : NChart
    {
    }

    public class NRangeSelection
    {
        public double MinHorizontalPageSize { get; set; }
        public double MinVerticalPageSize { get; set; }
        public bool ZoomOutResetsAxis { get; set; }
        public int HorizontalAxisId { get; set; }
        public int VerticalAxisId { get; set; }
        public void ZoomOut() { }
    }

    public class NSeriesCollection : Collection<NSeries>
    {
        public NSeries Add(SeriesType type)
        {
            NSeries series = type == SeriesType.Bar ? new NBarSeries() : type == SeriesType.Pie ? (NSeries)new NPieSeries() : new NLineSeries();
            Add(series);
            return series;
        }
    }

    /// <summary>A list of numbers of a series: its values or its X values.</summary>
    public class NDataSeriesDouble
    {
        private readonly List<double> _values = new List<double>();
        public NNumericValueFormatter ValueFormatter { get; set; }
        public int Count { get { return _values.Count; } }
        public void Add(double value) { _values.Add(value); }
        public void Clear() { _values.Clear(); }
        public double GetDoubleValue(int index) { return _values[index]; }
    }

    /// <summary>Styles set for single data points, by point index.</summary>
    public class NIndexedStyles
    {
        private readonly Dictionary<int, object> _styles = new Dictionary<int, object>();
        public int Count { get { return _styles.Count; } }
        public object this[int index]
        {
            get { object style; return _styles.TryGetValue(index, out style) ? style : null; }
            set { _styles[index] = value; }
        }
        public void Add(int index, object style) { _styles[index] = style; }
        public void Remove(int index) { _styles.Remove(index); }
    }

    public class NSeries : NNode
    {
        private readonly List<NDataPoint> _dataPoints = new List<NDataPoint>();
        public string Name { get; set; }
        public object Tag { get; set; }
        public NStrokeStyle BorderStyle { get; } = new NStrokeStyle();
        public NDataSeriesDouble Values { get; } = new NDataSeriesDouble();
        public NDataLabelStyle DataLabelStyle { get; set; } = new NDataLabelStyle();
        public NIndexedStyles DataLabelStyles { get; } = new NIndexedStyles();
        public NIndexedStyles MarkerStyles { get; } = new NIndexedStyles();
        public int AxisId { get; private set; } = (int)StandardAxis.PrimaryY;

        public void AddDataPoint(NDataPoint dataPoint)
        {
            if (dataPoint != null) dataPoint.ParentNode = this;
            _dataPoints.Add(dataPoint);
            Values.Add(dataPoint == null ? double.NaN : dataPoint.Value);
        }
        public int GetDataPointCount() { return Values.Count; }
        /// <summary>
        /// Only one axis id is kept. A false display flag is ignored, and showing the series on a
        /// second axis replaces the first, where the library lets a series show on several axes.
        /// </summary>
        public void DisplayOnAxis(int axisId, bool display) { if (display) AxisId = axisId; }
    }

    public class NLineSeries : NSeries
    {
        public NDataSeriesDouble XValues { get; } = new NDataSeriesDouble();
        public bool UseXValues { get; set; }
    }

    public class NBarSeries : NSeries
    {
        public float WidthPercent { get; set; }
    }

    public class NPieSeries : NSeries
    {
    }

    public class NDataPoint : NNode
    {
        public NDataPoint(double value, string label) { Value = value; Label = label; }
        public NDataPoint(double value, string label, NFillStyle fillStyle) : this(value, label) { FillStyle = fillStyle; }
        public double Value { get; private set; }
        public string Label { get; private set; }
        public NFillStyle FillStyle { get; private set; }
    }

    public class NDataLabelStyle
    {
        public bool Visible { get; set; }
        public string Format { get; set; }
        public NLength ArrowLength { get; set; }
        public NTextStyle TextStyle { get; set; }
    }

    public class NMarkerStyle
    {
        public bool Visible { get; set; }
        public PointShape PointShape { get; set; }
        public NLength Width { get; set; }
        public NLength Height { get; set; }
        public NFillStyle FillStyle { get; set; }
    }

    public class NRange1DD
    {
        public NRange1DD(double begin, double end) { Begin = begin; End = end; }
        public double Begin { get; set; }
        public double End { get; set; }
    }

    public class NAxisView { }

    /// <summary>The axis shows its data's range.</summary>
    public class NContentAxisView : NAxisView { }

    /// <summary>The axis shows a fixed range.</summary>
    public class NRangeAxisView : NAxisView
    {
        public NRangeAxisView(NRange1DD range) { Range = range; }
        public NRange1DD Range { get; private set; }
    }

    public class NAxisConstLine
    {
        public double Value { get; set; }
        public NStrokeStyle StrokeStyle { get; } = new NStrokeStyle();
    }

    public class NAxisConstLineCollection : Collection<NAxisConstLine>
    {
        public new NAxisConstLine Add()
        {
            NAxisConstLine line = new NAxisConstLine();
            base.Add(line);
            return line;
        }
        public void RemoveAllChildren() { Clear(); }
    }

    public class NAxisAnchor { }

    public class NDockAxisAnchor : NAxisAnchor
    {
        /// <summary>
        /// The beforeOthers flag is dropped; only the zone is kept.
        /// </summary>
        public NDockAxisAnchor(AxisDockZone zone, bool beforeOthers) { Zone = zone; }
        public AxisDockZone Zone { get; private set; }
    }

    public class NTitle
    {
        public string Text { get; set; }
    }

    public class NCustomValueLabel
    {
        public NCustomValueLabel(int value, string text) { Value = value; Text = text; }
        public int Value { get; private set; }
        public string Text { get; private set; }
    }

    public class NScaleConfigurator
    {
        public Collection<NCustomValueLabel> CustomLabels { get; } = new Collection<NCustomValueLabel>();
    }

    public class NStandardScaleConfigurator : NScaleConfigurator
    {
        public NTitle Title { get; } = new NTitle();
    }

    public class NOrdinalScaleConfigurator : NStandardScaleConfigurator
    {
        public bool AutoLabels { get; set; } = true;
    }

    public class NAxis : NNode
    {
        private readonly bool _isCustom;

        public NAxis(int id, bool isCustom) { Id = id; _isCustom = isCustom; }

        public int Id { get; private set; }
        public bool Visible { get; set; } = true;
        public NAxisAnchor Anchor { get; set; }
        public NScaleConfigurator ScaleConfigurator { get; set; } = new NStandardScaleConfigurator();
        public NAxisView View { get; set; } = new NContentAxisView();
        public NRange1DD PageRange { get; } = new NRange1DD(0, 0);
        public NRange1DD ContentRange { get; } = new NRange1DD(0, 0);
        public NAxisConstLineCollection ConstLines { get; } = new NAxisConstLineCollection();
        public bool IsCustomAxis() { return _isCustom; }
    }

    public class NAxisCollection : Collection<NAxis> { }

    public class NCartesianAxisCollection : NAxisCollection
    {
        /// <summary>
        /// Orientation and zone are ignored. Ids are Count plus 100, so a cartesian chart's first
        /// custom axis, added after its two primary axes, gets 102.
        /// </summary>
        public NAxis AddCustomAxis(AxisOrientation orientation, AxisDockZone zone)
        {
            NAxis axis = new NAxis(Count + 100, true);
            Add(axis);
            return axis;
        }
    }

    public class NLegendData
    {
        public LegendExpandMode ExpandMode { get; set; }
        public int RowCount { get; set; }
        public int ColCount { get; set; }
    }

    public class NLegend : NNode
    {
        public NStrokeStyle VerticalBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle HorizontalBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterLeftBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterTopBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterRightBorderStyle { get; } = new NStrokeStyle();
        public NStrokeStyle OuterBottomBorderStyle { get; } = new NStrokeStyle();
        public NPointL Location { get; set; }
        public System.Drawing.ContentAlignment ContentAlignment { get; set; }
        public NLegendData Data { get; } = new NLegendData();
        public PanelDockMode DockMode { get; set; }
        public NSizeL Size { get; set; }
        public bool UseAutomaticSize { get; set; } = true;
        public PredefinedLegendStyle PredefinedStyle { get; private set; }
        public void SetPredefinedLegendStyle(PredefinedLegendStyle style) { PredefinedStyle = style; }
    }

    /// <summary>
    /// Exports the document as an image; nothing being drawn, the image is blank.
    /// </summary>
    public class NImageExporter
    {
        /// <summary>
        /// The document and size are ignored; SaveToFile takes its own size.
        /// </summary>
        public NImageExporter(NDocument document, NSize size) { }

        /// <summary>
        /// Resolution and format are ignored, so the file is always PNG. A width or height below 1
        /// is raised to 1, so a 0 by 50 size writes a 1 by 50 image.
        /// </summary>
        public void SaveToFile(string fileName, NSize size, NResolution resolution, NImageFormat format)
        {
            File.WriteAllBytes(fileName, BlankPng(Math.Max(1, size.Width), Math.Max(1, size.Height)));
        }

        private static byte[] BlankPng(int width, int height)
        {
            MemoryStream raw = new MemoryStream();
            byte[] row = new byte[1 + width * 4];
            for (int i = 1; i < row.Length; i++) row[i] = 0xFF;
            for (int y = 0; y < height; y++) raw.Write(row, 0, row.Length);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Fastest, true)) raw.WriteTo(zlib);

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            WriteInt(chunk, chunk.Length - 4, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
        }
    }
}

namespace Nevron.Chart.View
{
    using Nevron.Chart.Windows;

    /// <summary>
    /// A view of a chart document on a render surface, created on first use.
    /// </summary>
    public abstract class NView : INServiceProvider, INReferenceProvider, IDisposable
    {
        public NView(NDocument document, NSize size, NResolution resolution)
        {
            m_Document = document;
            m_Size = size;
            m_Resolution = resolution;
        }

        protected NDocument m_Document;
        protected NChartRenderingContext m_Context;
        protected NSize m_Size;
        protected NResolution m_Resolution;

        public NDocument Document { get { return m_Document; } set { m_Document = value; } }
        public bool Use2DDevice { get; set; } = true;

        public NChartRenderingContext Context
        {
            get
            {
                if (m_Context != null && NeedRecreateContext)
                {
                    m_Context.Dispose();
                    m_Context = null;
                }
                if (m_Context == null) CreateContext();
                return m_Context;
            }
        }

        public void Resize(NSize size)
        {
            m_Size = size;
            if (m_Context != null && m_Context.RenderSurface != null) m_Context.RenderSurface.Resize(size);
        }

        public virtual void CreateContext()
        {
            NRenderSurface surface = CreateRenderSurface();
            m_Context = surface == null ? null : new NChartRenderingContext(surface);
        }

        protected virtual bool NeedRecreateContext { get { return false; } }
        protected abstract NRenderSurface CreateRenderSurface();

        public virtual void Invalidate(bool internalUpdate) { }
        public virtual void InvalidateOverlay() { }
        public virtual void Dispose() { }
        public virtual INService GetServiceOfType(Type serviceType) { return null; }
        public virtual object ProvideReference(Type referenceType) { return null; }
        public virtual void OnSettingsChanged() { }
        public virtual void UpdateFieldReferences(INReferenceProvider provider) { }
        public virtual void CreateFieldNonSerializedObjects() { }

        internal virtual bool SupportsUserInput { get { return false; } }
        internal virtual System.Windows.Forms.Cursor Cursor { set { } }
        internal virtual bool CaptureMouse { get { return false; } set { } }
        internal virtual NPoint ClientMousePosition { get { return new NPoint(); } }
        internal virtual void Focus() { }
        internal virtual void SetTooltip(NPointF mousePosition, string tooltip, NTooltipTool tool) { }
        internal virtual void ClearTooltip() { }
    }
}
