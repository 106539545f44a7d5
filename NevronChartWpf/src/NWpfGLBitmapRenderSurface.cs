/*
 * Renders the chart with OpenGL into an off-screen 24-bit DIB section and hands the result to WPF
 * as an image. Construction builds a memory DC, selects the DIB into it, sets a pixel format and
 * creates a rendering context. It also attaches a GDI 2D device to a Graphics over the same DC, so
 * 2D and GL drawing land in one bitmap. Resize releases the context, DC and bitmap, and the next
 * Paint finds the context handle empty and rebuilds them at the new size. Paint then renders,
 * copies the bitmap out and draws it stretched to the control's size.
 */
using System;

using Nevron.GraphicsGL;
using Nevron.Chart;
using Nevron.Chart.Windows;
using Nevron.GraphicsCore;
using System.Windows.Media;
using System.Windows;
using Nevron.Interop.Win32;
using System.Runtime.InteropServices;

namespace Nevron.Chart.Wpf
{
	internal class NWpfGLBitmapRenderSurface : NWpfGLRenderSurface
	{
		#region Constructors

		public NWpfGLBitmapRenderSurface(l1IlllI1II settings,
			NSize size, 
			NResolution resolution)
			:
			base(settings, size, resolution)
		{
			// The GDI 2D device shares the GL device's length converter, so 2D and 3D output use
			// the same units.
			m_GLDevice.m_2DDevice = new N2DDeviceGDI(null, resolution);
			m_GLDevice.m_2DDevice.m_RenderSurface = this;
			m_GLDevice.m_2DDevice.LengthConverter = ((INLengthConverterProvider)m_Device).LengthConverter;
			
			// The context is created and made current before the following calls, so they run with
			// it current.
			CreateGLContext();
			Activate();

			m_GLDevice.l1IllIIIl1 = new l1Ill1I1II(this, 1.1m);
			m_GLDevice.l1IlIlII11();
		}

		#endregion

		#region Properties

		internal override bool Is2D
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region GLRenderSurface Methods

		public override void Activate()
		{
			// Makes the context current on m_hDC only when l1Ill1lIlI.l1IlII1llI returns a
			// different handle, which avoids a redundant switch.
			if (m_hRC != l1Ill1lIlI.l1IlII1llI())
				l1Ill1lIlI.l1IlII1l11(m_hDC, m_hRC);
		}
		public override void Deactivate()
		{
			l1Ill1lIlI.l1IlII1l11(m_hDC, System.IntPtr.Zero);
		}
		public override void BeforePaint()
		{
			((INLengthConverterProvider)m_Device).LengthConverter.Init(m_Resolution.DpiX, m_Resolution.DpiY);

			// Runs after the length converter has been set to this surface's DPI, so the scene
			// begins with current units.
			base.BeforePaint();
		}
		public override void AfterPaint()
		{
			// Ends the scene and waits for rendering to complete, so the DIB holds the finished
			// frame before Paint copies it.
			m_GLDevice.l1IllIIIl1.EndScene();
			m_GLDevice.l1IllIIIl1.WaitForRenderingToComplete();

			m_GLDevice.l1IlI1l1l1();
		}
		#endregion

		#region Overrides
		protected override void CreateGLContext()
		{
			// The DC is created and given its DIB before its pixel format is set, and the context
			// handle is created from that DC last.
			InitPixelFormatDescriptor(PixelFormatFlags);
			CreateMemoryDC();
			CreateOutputBitmap();

			SetupPixelFormat(m_hDC);

			m_hRC = l1Ill1lIlI.l1IlIIlIII(m_hDC);
		}
		internal override void Resize(NSize size)
		{
			// Only a real change in size invalidates anything. On a change the content is marked
			// stale, a repaint is forced, and l111ll1lll(false) releases all GL and GDI resources
			// so the next Paint rebuilds them.
			if (m_Size.Width != size.Width || m_Size.Height != size.Height)
			{
				m_ContentValid = false;
				m_RepaintBitmap = true;
				m_Size = size;

				l111ll1lll(false);
			}
		}
		/// <summary>
		/// Releases resources in dependency order. The context is made current so the base release
		/// runs against it, and then it is made no longer current and deleted. The DC gets its
		/// original bitmap back before it is deleted, and the bitmap handles and the Graphics are
		/// freed last. Handles are zeroed so that Paint and any repeated call see them as absent.
		/// </summary>
		protected override void l111ll1lll(bool disposing)
		{
			// Make the context current
			if (m_hRC != System.IntPtr.Zero)
				Activate();

			// Call base implementation
			base.l111ll1lll(disposing);

			// Delete DC
			if (m_hRC != System.IntPtr.Zero)
			{
				// Clear the current context
				if (m_hRC == l1Ill1lIlI.l1IlII1llI())
					l1Ill1lIlI.l1IlII1l11(m_hDC, IntPtr.Zero);
				
				// Delete the rendering context
				l1Ill1lIlI.l1IlII1ll1(m_hRC);
				m_hRC = System.IntPtr.Zero;

				// Finalize graphics
				NGdi32.SelectObject(m_hDC, m_hOldBitmap);
				NGdi32.DeleteDC(m_hDC);
				m_hDC = System.IntPtr.Zero;
			}

			// Delete both bitmaps
			if (m_hBitmapOutput != System.IntPtr.Zero)
			{
				bool result = (NGdi32.DeleteObject(m_hBitmapOutput) != System.IntPtr.Zero);
				m_hBitmapOutput = System.IntPtr.Zero;

				result = (NGdi32.DeleteObject(m_hOldBitmap) != System.IntPtr.Zero);
				m_hOldBitmap = System.IntPtr.Zero;

				// The Graphics is freed together with the output bitmap because CreateOutputBitmap
				// creates them together.
				m_Graphics.Dispose();
				m_Graphics = null;
			}
		}
		internal override void Paint(System.Windows.Media.DrawingContext context, 
			NWpfChartControlView view)
		{
			// A zero width or height also skips the final DrawImage, so nothing is drawn at all.
			if (m_Size.Width == 0 || m_Size.Height == 0)
				return;

			if (m_RepaintBitmap)
			{
				m_RepaintBitmap = false;

				// A zero context means everything was released, so the full chain is rebuilt at
				// the current m_Size; if only the output bitmap is missing, just that is
				// recreated.
				if (m_hRC == System.IntPtr.Zero)
				{
					InitPixelFormatDescriptor(PixelFormatFlags);
					CreateGLContext();
				}
				else if (m_hBitmapOutput == System.IntPtr.Zero)
					CreateOutputBitmap();

				Activate();
				BeforePaint();
				// The document content is painted first, and then the document's and the
				// controller's lIIll1lIII passes run on the same context before the scene ends.
				view.m_OuterControl.m_Document.Paint(view.Context, false, true);
				view.m_OuterControl.m_Document.lIIll1lIII(view.Context);
				view.m_Controller.lIIll1lIII(view.Context);

				AfterPaint();

                // FromHbitmap makes a managed copy that CopyBitmapRect reads; the using block
                // frees that copy, not m_hBitmapOutput.
                using (System.Drawing.Bitmap bm = System.Drawing.Image.FromHbitmap(m_hBitmapOutput))
                    CopyBitmapRect(bm);
			}

			// Runs on every render, so when no repaint was needed the previous frame is drawn
			// again. The pixel-sized image is stretched into the element's device-independent
			// size, for example 602 pixels into 401 units at 1.5 scale.
			context.DrawImage(GetWritableBitmap(), new Rect(0, 0, view.m_OuterControl.ActualWidth, view.m_OuterControl.ActualHeight));
		}
		internal override bool l1IlIlII1l
		{
			get{return true;}
		}
		#endregion

		#region Implementation

		internal void CreateMemoryDC()
		{
			// Create a compatible memory DC
			IntPtr hDCScreen = NUser32.GetDC(IntPtr.Zero);

			m_hDC = NGdi32.CreateCompatibleDC(hDCScreen);

			NUser32.ReleaseDC(IntPtr.Zero, hDCScreen);
		}
		internal bool CreateOutputBitmap()
		{
			NGdi32.BITMAPINFO bmi;
			bmi = new NGdi32.BITMAPINFO();

			int structSize = Marshal.SizeOf(typeof(NGdi32.BITMAPINFOHEADER));
			bmi.bmiHeader.biSize = structSize;
			bmi.bmiHeader.biWidth = m_Size.Width;
			// A positive biHeight gives a bottom-up DIB, and biCompression 0 means uncompressed
			// RGB. The 24 bits per pixel match the 24 colour bits requested in the pixel format.
			bmi.bmiHeader.biHeight = m_Size.Height;
			bmi.bmiHeader.biPlanes = 1;
			bmi.bmiHeader.biBitCount = 24;
			bmi.bmiHeader.biCompression = 0;
			bmi.bmiHeader.biSizeImage = 0;
			bmi.bmiHeader.biXPelsPerMeter = 0;
			bmi.bmiHeader.biYPelsPerMeter = 0;
			bmi.bmiHeader.biClrUsed = 0;
			bmi.bmiHeader.biClrImportant = 0;

			m_hBitmapOutput = NGdi32.CreateDIBSection(m_hDC, 
				ref bmi, 
				DIB_RGB_COLORS, 
				ref m_pvBits,
				IntPtr.Zero,
				0);

			// The previously selected bitmap is kept so it can be selected back before the DC is
			// deleted.
			m_hOldBitmap = NGdi32.SelectObject(m_hDC, m_hBitmapOutput);

			// A Graphics over the same DC lets the 2D device draw into the DIB that the GL context
			// renders to.
			m_Graphics = System.Drawing.Graphics.FromHdc(m_hDC);
			m_GLDevice.m_2DDevice.Attach(m_Graphics);

			return true;
		}
		#endregion

		#region Fields

		protected IntPtr m_hBitmapOutput;			// Output bitmap handle
		private IntPtr m_hOldBitmap;				// Default Window Bitmap
		internal IntPtr m_hDC;						// Memory Device Context handle
		internal System.Drawing.Graphics m_Graphics;
		internal IntPtr m_pvBits;						// Bitmap bits
		private const int PixelFormatFlags = 120;
		private const int InvalidLayer = -1;
		private const uint DIB_RGB_COLORS = 0;

		#endregion	
	}
}
