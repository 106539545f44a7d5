using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Nevron.GraphicsCore;
using Nevron.GraphicsGL;
using Nevron.Interop.Win32;

namespace Nevron.Chart.Wpf
{
	///-------------------------------------------------------------------------------
	/// <summary>
	/// This class is an extension of the <see cref="Nevron.Chart.Wpf.NWpfGLRenderSurface"/>
	/// and represents a native WPF OpenGL window render surface.
	/// </summary>
	///-------------------------------------------------------------------------------
	internal class NWpfGLWindowRenderSurface : NWpfGLRenderSurface
	{
		#region Constructors

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// 
		/// <param name="settings">The global chart settings.</param>
		/// <param name="size">Surface size.</param>
		/// <param name="resolution">The surface resolution.</param>
		///-------------------------------------------------------------------------------
		public NWpfGLWindowRenderSurface(NGLGraphicsSettings settings, NSize size, NResolution resolution)
			: 
			base(settings, size, resolution)
		{
			// The 2D device is attached before the context exists; it takes its length converter
			// from the owning device so both share one DPI setup.
			m_GLDevice.m_2DDevice = new NOpenGL2DDevice(this);
			m_GLDevice.m_2DDevice.LengthConverter = ((INLengthConverterProvider)m_Device).LengthConverter;

			// init the default pixel format descriptor
			InitPixelFormatDescriptor(36);

            // create opengl window and context
			NativeGLCreate();
			// The window must exist first, since the context is created on its device context and
			// needs a pixel format set on it.
			CreateGLContext();

			// decide, which device to use - fixed pipeline or shaders
			decimal version = NOpenGLDevice.GetGLVersion();
			// Init runs after a context is current, so GL version and shader support can be
			// queried from the driver.
			NOpenGL.Init();
			// Shaders are used only from version 2.0 up and when the shader switch is on;
			// otherwise the fixed-pipeline device is chosen.
			if (
				version >= 2.0m && 
				NOpenGL.UseGLShaders)
			{
				m_Device.GLDevice = new NOpenGL3xDevice(this, version);
			}
			else
			{
				m_Device.GLDevice = new NOpenGL2xDevice(this, version);
			}

			// Blending is enabled once here, with the chosen device already in place.
			m_GLDevice.EnableBlend();
		}

		#endregion

		#region Overrides

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Returns a boolean, indicating whether this surface is constructed for a 2D device.
		/// </summary>
		///-------------------------------------------------------------------------------
		internal override bool Is2D
		{
			get
			{
				return false;
			}
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Returns a boolean, indicating whether this surface uses the entire window.
		/// </summary>
		///-------------------------------------------------------------------------------
		internal override bool IsWindow
		{
			get
			{
				return true;
			}
		}

		#region Public

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Activates the surface.
		/// </summary>
		///-------------------------------------------------------------------------------
		public override void Activate()
		{
			// Making a context current is skipped when it already is, so repeated paints stay
			// cheap.
			if (NOpenGLState.GetCurrentContext() != m_GLContext) 
				NOpenGLState.MakeCurrent(m_hInnerWndDC, m_GLContext);
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// This method is automatically called before each surface paint.
		/// </summary>
		///-------------------------------------------------------------------------------
		public override void BeforePaint()
		{
			((INLengthConverterProvider)m_Device).LengthConverter.Init(m_Resolution.DpiX, m_Resolution.DpiY);

			// The DPI must be set on the converter before the base paint setup, which may measure
			// lengths.
			base.BeforePaint();
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// This method is automatically called after each surface paint.
		/// </summary>
		///-------------------------------------------------------------------------------
		public override void AfterPaint()
		{
			// The scene is ended before the swap so all queued drawing lands in the buffer that is
			// swapped.
			m_GLDevice.GLDevice.EndScene();
			
			NGdi32.SwapBuffers(m_hInnerWndDC);
			// State is restored after the swap so the next paint starts from the saved GL state.
			m_GLDevice.RestoreState();
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Creates the OpenGL context.
		/// </summary>
		///-------------------------------------------------------------------------------
		protected override void CreateGLContext()
		{
			// The device context comes from the hidden inner window; it is kept for the surface's
			// lifetime because the class uses CS_OWNDC.
			m_hInnerWndDC = NUser32.GetDC(m_hInnerWnd);
            // A pixel format can be set on a device context only once, and it must be set before
            // the context is created.
            SetupPixelFormat(m_hInnerWndDC);

			m_GLContext = NOpenGLState.Create(m_hInnerWndDC);

            // The new context is made current so that later GL calls in the constructor target it.
            Activate();
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Releases the unmanaged resources. If necessary, disposes the managed ones as well.
		/// </summary>
		///
		/// <param name="disposing">Set to true if managed resources must be released.</param>
		///-------------------------------------------------------------------------------
		protected override void Release(bool disposing)
		{
			// The context is made current first so the base release can delete GL objects in the
			// right context.
			if (m_GLContext != IntPtr.Zero)
			{
				Activate();
			}

			base.Release(disposing);

			if (disposing)
			{
				// remove the context
				if (m_GLContext != IntPtr.Zero)
				{
					// A context that is still current is detached before it is deleted.
					if (NOpenGLState.GetCurrentContext() == m_GLContext)
					{
						NOpenGLState.MakeCurrent(IntPtr.Zero, IntPtr.Zero);
					}

					NOpenGLState.Delete(m_GLContext);
					// The handle is cleared so a second release, or a later paint, sees that no
					// context exists.
					m_GLContext = IntPtr.Zero;
				}

				// destroy the window
				if (m_hInnerWnd != IntPtr.Zero)
				{
					IntPtr widowToDestroy = m_hInnerWnd;
					// The field is cleared before the window is destroyed, so nothing re-enters
					// with a stale handle.
					m_hInnerWnd = IntPtr.Zero;

					// The window may already be gone, for example when its owner was torn down
					// first.
					if (NUser32.IsWindow(widowToDestroy))
					{
						NUser32.DestroyWindow(widowToDestroy);
					}
				}
			}
		}

		#endregion

		#region Windows Forms

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Creates a writeable WPF bitmap with the correct size.
		/// </summary>
		/// <returns>
		/// Returns the created writeable WPF bitmap with the correct size.
		/// </returns>
		///-------------------------------------------------------------------------------
		internal override WriteableBitmap CreateWritableBitmap()
		{
			// The same screen DPI is used for both axes.
			float resX = NResolution.ScreenResolution.DpiX;

			// Rgb24 matches the layout ReadBytes writes into the back buffer, which differs from
			// the Pbgra32 used by the base class.
			return new WriteableBitmap(m_Size.Width, m_Size.Height, resX, resX, PixelFormats.Rgb24, null);
		}

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Paints the specified system paint event arguments.
		/// </summary>
		/// 
		/// <param name="context">The WPF drawing arg.</param>
		/// <param name="view">The chart control view.</param>
		///-------------------------------------------------------------------------------
		internal override void Paint(DrawingContext context, NWpfChartControlView view)
		{
			// A zero-sized surface has nothing to draw, and zero-sized framebuffers or bitmaps
			// cannot be created.
			if (m_Size.Width == 0 || m_Size.Height == 0)
				return;

			if (m_RepaintBitmap)
			{
				// The flag is cleared first so that only an invalidation or resize will trigger
				// the next off-screen render.
				m_RepaintBitmap = false;
				if (m_GLContext == IntPtr.Zero)
				{
					// The context can be missing after a release, so it is recreated on demand.
					CreateGLContext();
				}
				Activate();
				// Framebuffers are rebuilt only when the size changed; e.g. 400x300 to 400x320
				// recreates them, an equal size reuses them.
				if (m_FramebufferSize.Width != m_Size.Width || m_FramebufferSize.Height != m_Size.Height)
				{
					DeleteFramebuffers();
					CreateFramebuffers();
				}
                
				BeforePaint();
				// Order matters: the document is drawn first, then temporary document items, then
				// the controller's temporary items on top.
				view.m_OuterControl.m_Document.Paint(view.Context, false, true);
				view.m_OuterControl.m_Document.DrawTemporary(view.Context);
				view.m_Controller.DrawTemporary(view.Context);
				// AfterPaint swaps buffers before the pixels are read back into the bitmap.
				AfterPaint();

				WriteableBitmap m_WriteableImage = GetWritableBitmap();
				m_WriteableImage.Lock();
				NOpenGL2DDevice.ReadBytes(m_Size, m_WriteableImage.BackBuffer);
				m_WriteableImage.AddDirtyRect(new System.Windows.Int32Rect(0, 0, m_Size.Width, m_Size.Height));
				// The whole bitmap is marked dirty because ReadBytes fills every pixel.
				m_WriteableImage.Unlock();
			}

			// GL rows run bottom-up, so the image is flipped vertically and shifted down by the
			// control height to appear upright.
			TransformGroup transform_group = new TransformGroup();
			transform_group.Children.Add(new ScaleTransform(1.0, -1.0));
			transform_group.Children.Add(new TranslateTransform(0.0, view.m_OuterControl.ActualHeight));
			context.PushTransform(transform_group);
			// The bitmap is stretched to the control's size in device-independent units, while its
			// pixel size is m_Size.
			context.DrawImage(GetWritableBitmap(), new System.Windows.Rect(0.0, 0.0, view.m_OuterControl.ActualWidth, view.m_OuterControl.ActualHeight));
			context.Pop();
		}
		#endregion
		#endregion

		#region Implicit: Framebuffer

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Creates a framebuffer with a color and depth/stencil buffer.
		/// </summary>
		///-------------------------------------------------------------------------------
		private void CreateFramebuffers()
		{
            // Uses the current context, so Activate must have been called before this.
            NOpenGLFramebuffer.CreateFramebuffers(
				m_Size, 
				out m_FrameBufferObject, out m_ColorBuffer, out m_DepthBuffer);

			// The size is recorded so Paint can tell when the buffers no longer match.
			m_FramebufferSize = m_Size;
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Deletes framebuffer and associated renderbuffers.
		/// </summary>
		///-------------------------------------------------------------------------------
		private void DeleteFramebuffers()
		{
			// Zero means no framebuffer, so deleting twice or before creation does nothing.
			if (m_FrameBufferObject != 0)
			{
				NOpenGLFramebuffer.DeleteFramebuffers(m_DepthBuffer, m_ColorBuffer, m_FrameBufferObject);
				m_DepthBuffer = 0;
				m_ColorBuffer = 0;
				m_FrameBufferObject = 0;
			}
		}

		#endregion

		#region Implicit: Win32 Window Class Methods

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Creates the hidden OpenGL window.
		/// </summary>
		private void NativeGLCreate()
		{
			// create hidden window own window class
			IntPtr hInstance = MakeInstance();

			// The return value is ignored; a failed registration shows up as a failed window
			// creation below.
			RegisterInnerWindowClass(hInstance);

			// Style zero creates a window that is never shown; it exists only to own a device
			// context for GL.
			uint windowStyle = 0;
			m_hInnerWnd = NUser32.CreateWindowEx(
				0, m_GLWindowClass, "",
				windowStyle,
				0, 0, 0, 0,
				IntPtr.Zero,
				IntPtr.Zero,
				hInstance,
				IntPtr.Zero);

			int error = NKernel32.GetLastError();
			// The window handle is the only failure check; the caller treats the exception as a
			// reason to fall back to another surface.
			if (m_hInnerWnd == IntPtr.Zero)
				throw new Exception("Cannot create inner window.");
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Returns an instance handle.
		/// </summary>
		/// <returns>The instance handle.</returns>
		private IntPtr MakeInstance()
		{
            // A null module name gives the handle of the executable that started the process.
            return NKernel32.GetModuleHandle(IntPtr.Zero);
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Registers an inner window class.
		/// </summary>
		/// 
		/// <returns>True for success.</returns>
		/// <param name="hInstance">The instance.</param>
		private static int RegisterInnerWindowClass(IntPtr hInstance)
		{
			NUser32.WNDCLASS wc = new NUser32.WNDCLASS();

			// CS_OWNDC gives the window a private device context, so the DC and pixel format kept
			// in fields stay valid.
			wc.style = (uint)NUser32.ClassStyles.CS_VREDRAW | (uint)NUser32.ClassStyles.CS_HREDRAW | (uint)NUser32.ClassStyles.CS_DBLCLKS | (uint)NUser32.ClassStyles.CS_OWNDC;
			// The delegate is held in a static field so the garbage collector cannot free it while
			// native code still calls it.
			wc.WndProc = c_WindowProc;
			wc.cbClsExtra = 0;
			wc.cbWndExtra = 0;
			wc.hInstance = hInstance;
			wc.hIcon = IntPtr.Zero;
			wc.hbrBackground = IntPtr.Zero;
			wc.lpszMenuName = IntPtr.Zero;
			wc.lpszClassName = m_GLWindowClass;

			return NUser32.RegisterClass(ref wc);
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Handles window messages of the inner window.
		/// </summary>
		/// 
		/// <param name="hwnd">The window handle.</param>
		/// <param name="message">The message that was received.</param>
		/// <param name="wParam">Additional message-dependent information.</param>
		/// <param name="lParam">Additional message-dependent information.</param>
		/// <returns></returns>
		protected static int InnerWindowProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam)
		{
			// The hidden window needs no message handling of its own, so all messages get the
			// default behaviour.
			return NUser32.DefWindowProc(hwnd, message, wParam, lParam);
		}

		#endregion

		// Fields
		private static WindowProc c_WindowProc = InnerWindowProc;

		/// inner window device context
		protected IntPtr m_hInnerWndDC = IntPtr.Zero;

		/// inner window handle
		protected IntPtr m_hInnerWnd = IntPtr.Zero;

		/// <summary>
		/// GL object names; zero means none is allocated.
		/// </summary>
		private uint m_ColorBuffer = 0;
		private uint m_DepthBuffer = 0;
		private uint m_FrameBufferObject = 0;
		
        /// framebuffer size
		protected NSize m_FramebufferSize = NSize.Empty;

		/// <summary>
		/// All instances share this class name, and registration is attempted each time a surface
		/// is created.
		/// </summary>
		protected static string m_GLWindowClass     = "NGLWpfWindowClass";
	}
}
