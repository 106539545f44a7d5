/*
 * Renders the chart through GDI+ into three 32-bit ARGB bitmaps of the surface size: content,
 * overlay and output. On a repaint, the content layer is redrawn only when m_ContentValid is
 * false. The overlay is cleared and redrawn when the document's lI1II1II1I flag is set. Both
 * layers are then composed into the output bitmap, which is copied to the WPF image drawn on every
 * render.
 */
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Media;

using Nevron.Chart.Windows;
using Nevron.GraphicsCore;
using Nevron.Serialization;
using System.Windows.Threading;

namespace Nevron.Chart.Wpf
{
	internal class NWpfGdiRenderSurface : NWpfRenderSurface
	{
		public NWpfGdiRenderSurface(NSize size, NResolution resolution)
			:
			base(size, resolution)
		{
			// The GDI device is bound to this surface; it draws into a layer only after Paint
			// attaches that layer's Graphics.
			m_Device = new N2DDeviceGDI(null, resolution);
			((N2DDeviceGDI)m_Device).m_RenderSurface = this;
		}

		protected override void l111ll1lll(bool disposing)
		{
			// The device is disposed only on a disposing call. The layer bitmaps and their
			// Graphics objects are released whenever they exist, checked through m_ContentGraphics
			// alone because all six are created together.
			if (disposing && m_Device != null)
			{
				m_Device.Dispose();
				m_Device = null;
			}
			
			if (m_ContentGraphics != null)
			{
				m_ContentGraphics.Dispose();
				m_ContentGraphics = null;

				m_ContentBitmap.Dispose();
				m_ContentBitmap = null;

				m_OverlayGraphics.Dispose();
				m_OverlayGraphics = null;

				m_OverlayBitmap.Dispose();
				m_OverlayBitmap = null;

				m_OutputGraphics.Dispose();
				m_OutputGraphics = null;

				m_OutputBitmap.Dispose();
				m_OutputBitmap = null;
			}

			base.l111ll1lll(disposing);
		}
		internal override void Paint(System.Windows.Media.DrawingContext context,
			NWpfChartControlView view)
		{
			if (m_Size.Width == 0 || m_Size.Height == 0)
				return;

			if (m_RepaintBitmap)
			{
				m_RepaintBitmap = false;

				
				// The layers are created together on first use after a release, at the size
				// current at that moment.
				if (m_ContentGraphics == null)
				{
					m_ContentBitmap = new System.Drawing.Bitmap((int)m_Size.Width, 
						(int)m_Size.Height, 
						System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					m_ContentGraphics = System.Drawing.Graphics.FromImage(m_ContentBitmap);

					m_OverlayBitmap = new System.Drawing.Bitmap((int)m_Size.Width,
						(int)m_Size.Height,
						System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					m_OverlayGraphics = System.Drawing.Graphics.FromImage(m_OverlayBitmap);

					m_OutputBitmap = new System.Drawing.Bitmap((int)m_Size.Width,
						(int)m_Size.Height,
						System.Drawing.Imaging.PixelFormat.Format32bppArgb);
					m_OutputGraphics = System.Drawing.Graphics.FromImage(m_OutputBitmap);
					m_OutputGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
				}

				N2DDeviceGDI gdiDevice = (N2DDeviceGDI)m_Device;

				// Content is repainted only when it has been invalidated, so overlay-only changes
				// reuse the last content bitmap.
				if (!m_ContentValid)
				{
					m_ContentValid = true;

					// Paint content
					gdiDevice.Attach(m_ContentGraphics);
					view.m_OuterControl.m_Document.Paint(view.Context, false, true);
				}

				// Paint overlay
				bool drawOverlay = false;
				// The overlay is cleared before each redraw so earlier overlay marks vanish; when
				// the flag is off, the overlay is skipped and left out of the composition.
				if (view.Document.lI1II1II1I)
				{
					gdiDevice.Attach(m_OverlayGraphics);
					gdiDevice.Clear();
					view.m_OuterControl.m_Document.lIIll1lIII(view.Context);
					view.m_Controller.lIIll1lIII(view.Context);
					drawOverlay = true;
				}

				// Compose both layers
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, 
					(int)m_Size.Width, (int)m_Size.Height);

				// Content is drawn first, with the overlay on top.
				m_OutputGraphics.DrawImage(m_ContentBitmap, rect);
				if (drawOverlay)
					m_OutputGraphics.DrawImage(m_OverlayBitmap, rect);

				// Display bitmap
				CopyBitmapRect(m_OutputBitmap);
			}

			// Drawn on every render, stretched from the pixel size to the element's size in
			// device-independent units.
			context.DrawImage(GetWritableBitmap(), new Rect(0, 0, view.m_OuterControl.ActualWidth, view.m_OuterControl.ActualHeight));
		}

		#region Fields

		protected System.Drawing.Graphics m_ContentGraphics;
		protected System.Drawing.Bitmap m_ContentBitmap;

		protected System.Drawing.Graphics m_OverlayGraphics;
		protected System.Drawing.Bitmap m_OverlayBitmap;

		protected System.Drawing.Bitmap m_OutputBitmap;
		protected System.Drawing.Graphics m_OutputGraphics;
		#endregion

	}
}
