/*
 * Hosts a chart document in a WPF element. The constructor creates the NDocument, the serializer
 * and the NWpfChartControlView, and most public properties pass straight through to the document.
 * Rendering goes through OnRender, which sizes the view to the element's pixel size and then lets
 * it paint into the drawing context, while each size change disposes the view's context. Mouse
 * positions arrive in device-independent units and are scaled by the screen DPI before hit
 * testing, so hit tests and painting share one pixel space.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Nevron.Chart.Windows;
using Nevron.GraphicsCore;
using Nevron.Serialization;
using Nevron.GraphicsGL;
using Nevron.Presentation;
using System.Windows.Threading;
using System.Windows.Input;
using Nevron.Interop.Win32;

namespace Nevron.Chart.Wpf
{
	[System.Drawing.ToolboxBitmap(typeof(NChartControl), "NChartControl.bmp")]
	public class NChartControl : FrameworkElement, INChartControl, INControl, IDisposable
	{
		#region Public Interfaces

		public NChartControl()
		{
			// The document is created first, so m_Document is already set when the serializer and
			// the view receive this control.
			m_Document = new NDocument();

			SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
			m_Serializer = new NChartControlSerializer(this);
			m_View = new NWpfChartControlView(this); 
			
		}

		~NChartControl()
		{
			m_View.Dispose();
		}

		internal NSize PixelSize
		{
			get
			{
				// Ratio of horizontal screen DPI to the 96 DPI baseline, also applied to the
				// height; at 144 DPI it is 1.5, so an ActualWidth of 401 gives Ceiling(601.5) =
				// 602 pixels.
				double dpi = NResolution.ScreenResolution.DpiX / 96.0;
				return new NSize((int)Math.Ceiling(ActualWidth * dpi),
					(int)Math.Ceiling(ActualHeight * dpi));
			}
		}

		public NWpfChartControlView View
		{
			get { return m_View; }
		}

		public Nevron.GraphicsCore.NPointF GetMousePosition(MouseEventArgs e)
		{
			// GetPosition yields device-independent units relative to this element; Dip2Px turns
			// them into the pixel coordinates the view works in.
			Point pt = e.GetPosition(this);
			return new Nevron.GraphicsCore.NPointF((float)Dip2Px(pt.X), (float)Dip2Px(pt.Y));
		}
		public void Refresh()
		{
			// Invoke runs the refresh on the element's dispatcher thread and blocks the caller
			// until it finishes, so this can be called from another thread.
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				m_Document.Refresh();
			}));
		}
		public void RefreshOverlay()
		{
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
			{
				m_Document.lII1lll1I1();
			}));
		}

		public Nevron.Chart.Windows.NController Controller
		{
            get { return m_View == null ? null : m_View.Controller; }
			set 
			{ 
				// A null controller is ignored, so the view keeps its current one.
				if (value == null)
					return;

                m_View.Controller = value; 
			}
		}
		public NHitTestResult HitTest(int x, int y)
		{
			// Coordinates here are pixels, not device-independent units; the overloads that read
			// WPF positions convert through Dip2Px before calling this one.
			return m_Document.lII1lll11l(m_View.Context, new NPointF(x, y));
		}
		public NHitTestResult HitTest(System.Drawing.Point pt)
		{
			return m_Document.lII1lll11l(m_View.Context, new NPointF(pt.X, pt.Y)); 
		}
		public NHitTestResult[] HitTest(NRectangleF rect, bool containOrIntersect)
		{
			return m_Document.lII1lll11l(m_View.Context, containOrIntersect, rect); 
		}
		public NHitTestResult HitTest()
		{
			// Reads the current mouse position without needing an event, then converts it to
			// pixels before testing.
			Point mousePos = System.Windows.Input.Mouse.GetPosition(this);
			return HitTest(Dip2Px(mousePos.X), Dip2Px(mousePos.Y));
		}
		public NHitTestResult HitTest(MouseButtonEventArgs args)
		{
			Point pt = args.GetPosition(this);
			return HitTest(Dip2Px(pt.X), Dip2Px(pt.Y));
		}
		#endregion

		#region FrameworkElement Overrides

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

            if (this.m_View == null)
                return;

            // Resizing before painting keeps the render surface matched to the current pixel size,
            // which changes with layout and DPI.
            this.m_View.Resize(PixelSize);

			m_View.Paint(drawingContext);
		}
		protected override Size MeasureOverride(Size constraint)
		{
			// Asks for at most 400 by 300 units; an unbounded constraint of Infinity by 250 gives
			// 400 by 250.
			return new Size(Math.Min(constraint.Width, 400), Math.Min(constraint.Height, 300));
		}
		#endregion
		
		#region Document Proxy

		public NBackgroundStyle BackgroundStyle
		{
			get{return m_Document.BackgroundStyle;}
			set{m_Document.BackgroundStyle = value;}
		}
		public NChartCollection Charts
		{
			get { return m_Document.Charts; }
		}
		public NDataBindingManager DataBindingManager
		{
			get{return m_Document.DataBindingManager;}
		}
		public NDocument Document
		{
			get{return ((NChartElement)m_Document).Document;}
		}
		public NGaugeCollection Gauges
		{
			get{return m_Document.Gauges;}
		}
		public NImageExporter ImageExporter
		{	
			// A new exporter is created on every read, sized from the declared Width and Height
			// truncated to whole numbers rather than from the rendered size.
			get{return new NImageExporter(m_Document, new NSize((int)Width, (int) Height));}
		}
		public NInteractivityStyle InteractivityStyle
		{
			get{return m_Document.InteractivityStyle;}
			set{m_Document.InteractivityStyle = value;}
		}
		public NLabelCollection Labels
		{
			get{return m_Document.Labels;}
		}
		public NLegendCollection Legends
		{
			get { return m_Document.Legends; }
		}
		public NNumericDisplayCollection NumericDisplays
		{
			get{return m_Document.NumericDisplays;}
		}
		public NPanelCollection Panels
		{
			// Returns the root panel's children, not the root panel itself.
			get { return m_Document.RootPanel.ChildPanels; }
		}
		public NDocumentServiceManager ServiceManager
		{
			get{return m_Document.ServiceManager;}
		}
		public NSettings Settings
		{
			get{return m_Document.Settings;}
			set{m_Document.Settings = value;}
		}
		public NStateIndicatorCollection StateIndicators
		{
			get{return m_Document.StateIndicators;}
		}
		public NWatermarkCollection Watermarks
		{
			get{return m_Document.Watermarks;}
		}
		public Nevron.Serialization.NControlSerializer Serializer
		{
			get { return m_Serializer; }
		}

		public void Dispose()
		{
			m_View.Dispose();
		}
		#endregion

		#region Implementation

		/// <summary>
		/// Uses the same DPI ratio as PixelSize but rounds instead of taking the ceiling; at 1.5,
		/// 10.3 becomes Round(15.45) = 15. Math.Round sends halves to the even neighbour, so 2.5
		/// gives 2.
		/// </summary>
		internal int Dip2Px(double dip)
		{
			double dpi = NResolution.ScreenResolution.DpiX / 96.0;
			return (int)Math.Round(dip * dpi);
		}
		private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
		{
			Dispose();
		}
		
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The view's context is disposed on every size change; OnRender then resizes the view
			// and repaints it.
			m_View.DisposeContext();
		}

		#endregion

		#region Fields

		internal NSystemLoadAssemblyType m_NSystemLoadAssemblyType;
		internal NPresentationLoadAssemblyType m_NPresentationLoadAssemblyType;
		internal GLGraphicsGLLoadAssemblyType m_GLGraphicsGLLoadAssemblyType;
		internal NChartLoadAssemblyType m_NChartLoadAssemblyType;

		internal NControlSerializer m_Serializer;

		internal NPrintManager m_PrintManager;

		/// <summary>
		/// Internal so the serializer and render surfaces reach it directly; LoadState replaces it
		/// with a fresh document.
		/// </summary>
		internal NDocument m_Document;
		internal NWpfChartControlView m_View;

		#endregion	
	}
}
