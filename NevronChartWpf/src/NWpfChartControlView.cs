using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;

using Nevron.Chart;
using Nevron.Chart.View;
using Nevron.Chart.Windows;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.GraphicsGL;
using Nevron.Interop.Win32;
using SDM = System.Diagnostics;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using ToolTip = System.Windows.Controls.ToolTip;

namespace Nevron.Chart.Wpf
{
	///-------------------------------------------------------------------------------
	/// <summary>
	/// This class is a view class that used to visualize Nevron Chart for WPF objects.
	/// </summary>
	/// 
	/// <remarks>
	/// An instance of this class must be provided to each Nevron Chart for WPF instance, via the instance's <see cref="NChartControl.View">View</see>
	/// property.
	/// </remarks>
	///-------------------------------------------------------------------------------
	public class NWpfChartControlView : NView, INServiceProvider, INReferenceProvider
	{
		#region Constructors/Destructor
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// 
		/// <param name="outerControl">The WPF chart control, whose view this instance will be.</param>
		///-------------------------------------------------------------------------------
		public NWpfChartControlView(NChartControl outerControl)
			:
			base(outerControl.m_Document, outerControl.PixelSize, NResolution.ScreenResolution)
		{
			// The outer control is set before the controller and services are wired, as they
			// resolve references through this view.
			m_OuterControl = outerControl;
			m_Controller = new NController();

            ((NNode)m_Controller).UpdateReferences(this);

			m_ServiceManager = new NServiceManager();
			m_ServiceManager.AddService(new NMouseService());
			m_ServiceManager.AddService(new NTimerService());
			m_ServiceManager.AddService(new NHitTestCacheService());
			m_ServiceManager.UpdateReferences(this);

			// The control is asked to redraw so the view is painted once it exists.
			m_OuterControl.InvalidateVisual();

			outerControl.MouseEnter += OnMouseEnter;
			m_OuterControl.MouseDown += OnMouseDown;
			m_OuterControl.MouseWheel += OnMouseWheel;
			m_OuterControl.MouseMove += OnMouseMove;
			m_OuterControl.MouseUp += OnMouseUp;
            m_OuterControl.MouseLeave += OnMouseLeave;

			m_OuterControl.KeyDown += OnKeyDown;
			m_OuterControl.KeyUp += OnKeyUp;
		}

		#endregion

		#region Properties

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Specifies whether this view uses the full drawing area of the hosting control. This
		/// means that the specified <see cref="NChartControl"/> could not store other controls
		/// and chart views as nested elementd, because they will not be visible.
		/// </summary>
		///-------------------------------------------------------------------------------
		internal bool UseFullDrawingArea
		{
			get
			{
				// Full-area drawing is reported only for a GL window surface; other surfaces paint
				// into the control's bitmap.
				return this.m_Context != null && this.m_Context.RenderSurface is NGLWindowRenderSurface;
			}
		}

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Gets the drawing window. If an OpenGL window render surface is used,
		/// this method will return its window handle.
		/// </summary>
		///-------------------------------------------------------------------------------
		internal IntPtr DrawingWindow
		{
			[SDM::DebuggerStepThrough]
			get
			{
				// Without a window surface there is no handle, so zero is returned.
				if (!UseFullDrawingArea)
					return IntPtr.Zero;
				return ((NGLWindowRenderSurface)m_Context.RenderSurface).WindowHandle;
			}
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Gets the WPF chart control, whose view this instance is.
		/// </summary>
		///-------------------------------------------------------------------------------
		public NChartControl OuterControl
		{
			get
			{
				return m_OuterControl;
			}
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Invalidates this view, so that it will be refreshed the next time the document is painted.
		/// </summary>
		///-------------------------------------------------------------------------------
		public override void Invalidate(bool internalUpdate)
		{
			if (m_OuterControl != null)
			{
				m_OuterControl.InvalidateVisual();
			}

			// The host control is invalidated first so WPF schedules a render after the base
			// clears its state.
			base.Invalidate(internalUpdate);
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Invalidates the area occupied by the overlay.
		/// </summary>
		///-------------------------------------------------------------------------------
		public override void InvalidateOverlay()
		{
			if (m_OuterControl != null)
			{
				m_OuterControl.InvalidateVisual();
			}

			base.InvalidateOverlay();
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Paints the chart document with the specified WPF drawing context.
		/// </summary>
		/// <param name="drawingContext">The WPF drawing context.</param>
		///-------------------------------------------------------------------------------
		public void Paint(System.Windows.Media.DrawingContext drawingContext)
		{
			NChartRenderingContext context = this.Context;
			if (context == null)
				return;

			((NWpfRenderSurface)context.RenderSurface).Paint(drawingContext, this);
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Disposes this control view, by nullifying the information and destroying the rendering context.
		/// </summary>
		///-------------------------------------------------------------------------------
		internal void DisposeContext()
		{
			if (m_Context != null)
			{
				m_Context.Dispose();
				// The field is cleared so a second dispose, or a paint with no context, is a
				// no-op.
				m_Context = null;
			}
		}
		public override void Dispose()
		{
			// Only the context is disposed here; the event handlers attached in the constructor
			// stay attached.
			GC.SuppressFinalize(this);

			DisposeContext();
		}

		#region INServiceProvider Members

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Gets a service with type <paramref name="serviceType"/>.
		/// </summary>
		/// <param name="serviceType">The type of the demanded service.</param>
		/// <returns>
		/// A service that implements the <see cref="Nevron.Dom.INService"/> interface.
		/// </returns>
		///-------------------------------------------------------------------------------
		public override INService GetServiceOfType(Type serviceType)
		{
			// View services take precedence; the document's service manager is asked only when the
			// view has none of that type.
			NService service = m_ServiceManager.GetServiceOfType(serviceType) as NService;
			if (service != null)
				return service;
			return m_Document.GetServiceOfType(serviceType);
		}

		#endregion

		///-------------------------------------------------------------------------------
		/// <summary>
		/// This method provides a reference of the given type to this controller view.
		/// </summary>
		/// 
		/// <param name="referenceType">The type of the reference.</param>
		/// 
		/// <returns>The controller of this view.</returns>
		///-------------------------------------------------------------------------------
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override object ProvideReference(Type referenceType)
		{
			if (referenceType == typeof(NController))
				return m_Controller;
			else
				return base.ProvideReference(referenceType);
		}
		#endregion

		#region Overrides

		///-------------------------------------------------------------------------------
		/// <summary>
		/// The OnSettingsChanged is called by the framework when an associated settings are changed.
		/// </summary>
		///-------------------------------------------------------------------------------
		public override void OnSettingsChanged()
		{
			Invalidate(true);
            // Any running jitter is stopped, since new settings may change how the chart is drawn.
            m_Document.ServiceManager.AutoJitterService.StopJitter();
		}

		#endregion

        #region Mouse Events

        internal void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Enter is passed through as WPF arguments, unlike the other mouse events, which are
			// converted.
			m_Controller.OnMouseEnter(sender, e);
		}
		internal void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			m_Controller.OnMouseLeave(m_OuterControl, CreateWFMouseEventArgs(e));
		}
		internal void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			m_Controller.OnMouseDown(m_OuterControl, CreateWFMouseEventArgs(e));
		}
		internal void OnMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			m_Controller.OnMouseWheel(m_OuterControl, CreateWFMouseEventArgs(e));
		}
		internal void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			m_Controller.OnMouseMove(m_OuterControl, CreateWFMouseEventArgs(e));
		}
		internal void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			m_Controller.OnMouseUp(m_OuterControl, CreateWFMouseEventArgs(e));
		}
		private MouseEventArgs CreateWFMouseEventArgs(System.Windows.Input.MouseEventArgs arg)
		{
			MouseButtons button = MouseButtons.None;
			var p = arg.GetPosition(m_OuterControl);
			int clickCount = 0;
			int delta = 0;

			// Only button events carry a button and click count; move and leave events report None
			// and zero.
			if (arg is MouseButtonEventArgs)
			{
				clickCount = ((MouseButtonEventArgs)arg).ClickCount;
				switch (((MouseButtonEventArgs)arg).ChangedButton)
				{
					case MouseButton.Left: button = MouseButtons.Left; break;
					case MouseButton.Middle: button = MouseButtons.Middle; break;
					case MouseButton.Right: button = MouseButtons.Right; break;
					case MouseButton.XButton1: button = MouseButtons.XButton1; break;
					// Any other button leaves the value as None.
					case MouseButton.XButton2: button = MouseButtons.XButton2; break;
				}
			}
			if (arg is System.Windows.Input.MouseWheelEventArgs)
			{
				// The wheel delta is passed as is, e.g. 120 per notch on a standard wheel.
				delta = ((System.Windows.Input.MouseWheelEventArgs)arg).Delta;
			}

			// Positions are converted from device-independent units to pixels, the units the
			// controller works in.
			return new MouseEventArgs(button, clickCount, m_OuterControl.Dip2Px(p.X), m_OuterControl.Dip2Px(p.Y), delta);
		}

		#endregion

        #region KeyBoard Event Handlers

        internal void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Keys coming from child elements are ignored so only keys aimed at the chart control
			// reach the controller.
			if(e.OriginalSource != m_OuterControl)
				return;
			
			m_Controller.OnKeyDown(m_OuterControl, CreateWFKeyEventArgs(e));
		}

		internal void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.OriginalSource != m_OuterControl)
				return;

			m_Controller.OnKeyUp(m_OuterControl, CreateWFKeyEventArgs(e));
		}
        private System.Windows.Forms.KeyEventArgs CreateWFKeyEventArgs(System.Windows.Input.KeyEventArgs keyEventArgs)
        {
			var evt = new System.Windows.Forms.KeyEventArgs(
				(System.Windows.Forms.Keys)System.Windows.Input.KeyInterop.VirtualKeyFromKey(keyEventArgs.Key == System.Windows.Input.Key.System ?
				keyEventArgs.SystemKey : keyEventArgs.Key));

			return evt;
        }

        #endregion

        #region INChartControlView Members

        #region Properties

        internal override bool SupportsUserInput 
		{
			get
			{
				return true;
			}
		}
		internal override System.Windows.Forms.Cursor Cursor
		{
			set
			{
				// The WinForms cursor is mapped to the closest WPF cursor; cursors without a match
				// fall back to Arrow.
				if (value == System.Windows.Forms.Cursors.AppStarting)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.AppStarting;
				else if (value == System.Windows.Forms.Cursors.Arrow)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
				else if (value == System.Windows.Forms.Cursors.Cross)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Cross;
				else if (value == System.Windows.Forms.Cursors.Default)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
				else if (value == System.Windows.Forms.Cursors.Hand)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Hand;
				else if (value == System.Windows.Forms.Cursors.Help)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Help;
				else if (value == System.Windows.Forms.Cursors.HSplit)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollWE;
				else if (value == System.Windows.Forms.Cursors.IBeam)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.IBeam;
				else if (value == System.Windows.Forms.Cursors.No)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
				else if (value == System.Windows.Forms.Cursors.NoMove2D)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
				else if (value == System.Windows.Forms.Cursors.NoMoveHoriz)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
				else if (value == System.Windows.Forms.Cursors.NoMoveVert)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
				else if (value == System.Windows.Forms.Cursors.PanEast)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollE;
				else if (value == System.Windows.Forms.Cursors.PanNE)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollNE;
				else if (value == System.Windows.Forms.Cursors.PanNorth)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollN;
				else if (value == System.Windows.Forms.Cursors.PanNW)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollNW;
				else if (value == System.Windows.Forms.Cursors.PanSE)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollSE;
				else if (value == System.Windows.Forms.Cursors.PanSouth)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollS;
				else if (value == System.Windows.Forms.Cursors.PanSW)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollSW;
				else if (value == System.Windows.Forms.Cursors.PanWest)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.ScrollW;
				else if (value == System.Windows.Forms.Cursors.SizeAll)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.SizeAll;
				else if (value == System.Windows.Forms.Cursors.SizeNESW)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.SizeNESW;
				else if (value == System.Windows.Forms.Cursors.SizeNS)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.SizeNS;
				else if (value == System.Windows.Forms.Cursors.SizeNWSE)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.SizeNWSE;
				else if (value == System.Windows.Forms.Cursors.SizeWE)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.SizeWE;
				else if (value == System.Windows.Forms.Cursors.UpArrow)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.UpArrow;
				else if (value == System.Windows.Forms.Cursors.VSplit)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
				else if (value == System.Windows.Forms.Cursors.WaitCursor)
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Wait;
				else
					m_OuterControl.Cursor = System.Windows.Input.Cursors.Arrow;
			}
		}
		internal override bool CaptureMouse
		{
			get
			{
				return m_OuterControl.IsMouseCaptured;
			}
			set
			{
              // WPF capture is on the control itself, so releasing it affects any capture the
              // control holds.
              if(value)
			  {
					m_OuterControl.CaptureMouse();
			  }
              else
			  {
					m_OuterControl.ReleaseMouseCapture();
             }
			}
		}
		internal override NPoint ClientMousePosition
		{
			get
			{
				var p = System.Windows.Input.Mouse.GetPosition(m_OuterControl);
				// Reported in pixels to match the converted mouse event coordinates.
				return new NPoint(m_OuterControl.Dip2Px(p.X), m_OuterControl.Dip2Px(p.Y));
			}
		}

		#endregion

		#region Methods

		internal override void Focus()
		{
			m_OuterControl.Focus();
		}
		internal override void SetTooltip(NPointF mousePosition, string tooltip, NTooltipTool tool)
		{
			// A null or empty text closes the tooltip rather than showing an empty one.
			if (tooltip == null || tooltip.Length == 0)
			{
				ClearTooltip();
				return;
			}

			// A new text clears the old tooltip first so it does not linger with stale content.
			if (tooltip != m_Tooltip)
			{
				ClearTooltip();
				m_Tooltip = tooltip;
			}

			ToolTip toolTip = m_OuterControl.ToolTip as ToolTip;
			if(toolTip == null)
            {
				// The tooltip is created once and reused; Mouse placement keeps it by the pointer.
				toolTip = new ToolTip();
				m_OuterControl.ToolTip = toolTip;
				toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            }
			// Open is set only when the text changes, so repeated calls with the same text do not
			// reopen it.
			if(toolTip.Content != tooltip)
            {
				toolTip.Content = tooltip;
				toolTip.IsOpen = true;
            }	
		}
        internal override void ClearTooltip()
        {
			ToolTip toolTip = m_OuterControl.ToolTip as ToolTip;
			if (toolTip != null)
			{
				// The content is cleared so the next SetTooltip with any text sees a change and
				// reopens it.
				toolTip.Content = string.Empty;
				toolTip.IsOpen = false;
            }
        }
        #endregion

        #endregion

        #region Overrides

        #region Implicit
        protected override bool NeedRecreateContext
		{
			get
			{
				bool useGDI;
				bool useFullDrawingArea;

				CheckRenderMethod(out useGDI, out useFullDrawingArea);

				NWpfRenderSurface renderSurface = (NWpfRenderSurface)this.m_Context.RenderSurface;
				// A full-area request needs only a window surface; the 2D check is skipped.
				if (useFullDrawingArea)
					return !renderSurface.IsWindow;
				else
					return renderSurface.Is2D != useGDI || renderSurface.IsWindow != useFullDrawingArea;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override NRenderSurface CreateRenderSurface()
		{
			// A zero-sized view gets no surface, and callers must cope with null.
			if (m_Size.Width == 0 || m_Size.Height == 0)
				return null;

			bool useGDI, useFullDrawingArea;

			NRenderSurface renderSurface = null;

			CheckRenderMethod(out useGDI, out useFullDrawingArea);

			NGLGraphicsSettings settings = m_Document.Settings.GetGLSettings();

			if (useFullDrawingArea)
			{
				try
				{
                    renderSurface = new NWpfGLWindowRenderSurface(settings, m_Size, m_Resolution);
					// A surface built while GL turned out unusable is dropped in favour of a
					// bitmap surface.
					if (!NOpenGL.UseGL)
					{
						useFullDrawingArea = false;
					}
				}
				catch (Exception)
				{
					// Any failure in creating the GL window falls back to a bitmap surface rather
					// than failing the view.
					useFullDrawingArea = false;
				}
				finally
				{
					// The finally block frees the partly used GL surface whenever the fallback is
					// taken.
					if (!useFullDrawingArea && renderSurface != null)
					{
						renderSurface.Dispose();
						renderSurface = null;
					}
				}
			}

			// The bitmap path runs both as the normal choice and as the fallback from a failed
			// window surface.
			if (!useFullDrawingArea)
			{
				if (useGDI)
				{
					renderSurface = new NWpfGdiRenderSurface(m_Size, m_Resolution);
				}
				else
				{
					renderSurface = new NWpfGLBitmapRenderSurface(settings, m_Size, m_Resolution);
				}
			}

			return renderSurface;
		}
		public override void CreateContext()
		{
			base.CreateContext();

			// The new context's contents are invalidated so the first paint draws the document.
			Invalidate(false);
		}
		[System.Diagnostics.DebuggerStepThrough]
		private void CheckRenderMethod(out bool useGDI, out bool useFullDrawingArea)
		{
			bool use2D = this.Use2DDevice;

			NGLGraphicsSettings settings = m_Document.Settings.GetGLSettings();

			if (use2D)
			{
				if (m_Document.Settings.RenderSurface == RenderSurface.Bitmap)
				{
					useGDI = true;
					useFullDrawingArea = false;
				}
				else
				{
					// 2D with a window surface still asks for the full area; creation then tries
					// the GL window first.
					useGDI = true; // there is no 2D version of the GL renderer
					useFullDrawingArea = true;
				}
			}
			else
			{
				if (m_Document.Settings.RenderSurface == RenderSurface.Bitmap)
				{
					useGDI = false;
					useFullDrawingArea = false;
				}
				else
				{
					useGDI = false;
					useFullDrawingArea = true;
				}
			}
		}

		#endregion

		#region Public

		#region Field References/Serialization

		///-------------------------------------------------------------------------------
		/// <summary>
		/// This method updates any references in this instance with the help of the specified
		/// <see cref="INReferenceProvider">reference provider</see>.
		/// </summary>
		/// 
		/// <param name="provider">
		/// An instance that can provide references demanded by this instance.
		/// </param>
		///-------------------------------------------------------------------------------
		public override void UpdateFieldReferences(INReferenceProvider provider)
		{
			if (m_Controller != null)
			{
				((NNode)m_Controller).UpdateReferences(provider);
			}
			if (m_ServiceManager != null)
			{
				m_ServiceManager.UpdateReferences(provider);
			}
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// This method creates the non-serialized objects in this instance. Objects, which must
		/// not be serialized (for example Timers, Cursors etc.), are created in this method.
		/// </summary>
		///-------------------------------------------------------------------------------
		public override void CreateFieldNonSerializedObjects()
		{
			if (m_Controller != null)
			{
				((NNode)m_Controller).CreateNonSerializedObjects();
			}
			if (m_ServiceManager != null)
			{
				m_ServiceManager.CreateNonSerializedObjects();
			}
		}

		#endregion

		#region Controller management

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the controller of the chart control view.
		/// </summary>
		/// <remarks>
		/// If no controller is set to this instance the library will use a default controller. This 
		/// is an instance of type <see cref="Nevron.Chart.Windows.NController"/>. 
		/// Note that a controller must always be set before a view is used.
		/// </remarks>
		///-------------------------------------------------------------------------------
		public NController Controller
		{
			get
			{
				return m_Controller;
			}
			set
			{
				if (value == null)
				{
					throw new System.ArgumentNullException();
				}

				// The old controller's references to this view are cleared before it is replaced.
				if (m_Controller != null)
				{
					((NNode)m_Controller).UpdateReferences(null);
                }

				m_Controller = value;
                ((NNode)m_Controller).CreateNonSerializedObjects();
				((NNode)m_Controller).UpdateReferences(this);
			}
		}
		#endregion

		#region Tooltips
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Gets the service manager containing the control services. This is an instance
		/// of type <see cref="Nevron.Dom.NServiceManager"/>. Services that can be common are
		/// added to the document's service manager, while services that are associated with
		/// the control are added to the control's service manager.
		/// </summary>
		///-------------------------------------------------------------------------------
		public NServiceManager ServiceManager
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_ServiceManager;
			}
		}
		#endregion

		#endregion

		#endregion

		internal string m_Tooltip;
		internal NController m_Controller;
		internal NChartControl m_OuterControl;

		private NServiceManager m_ServiceManager;
	}
}
