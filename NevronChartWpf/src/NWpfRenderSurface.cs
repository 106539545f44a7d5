using System.Windows.Media;
using System.Windows.Media.Imaging;
using Nevron.GraphicsCore;

namespace Nevron.Chart.Wpf
{
	///-------------------------------------------------------------------------------
	/// <summary>
	/// This is an abstract base class for all Nevron WPF render surfaces.
	/// </summary>
	/// <see cref="Nevron.Chart.Wpf.NWpfChartControlView"/>
	///-------------------------------------------------------------------------------
 	internal abstract class NWpfRenderSurface : NRenderSurface
	{
		#region Constructors

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// 
		/// <param name="size">Surface size.</param>
		/// <param name="resolution">The surface resolution.</param>
		///-------------------------------------------------------------------------------
		public NWpfRenderSurface(NSize size, NResolution resolution)
			: 
			base(size, resolution)
		{
			// A new surface starts dirty so the first paint fills its bitmap.
			m_RepaintBitmap = true;
		}

		#endregion

		#region Properties

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Returns a boolean, indicating whether this surface is attached to a window.
		/// </summary>
		///-------------------------------------------------------------------------------
		internal virtual bool IsWindow
		{
			get
			{
				return false;
			}
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Returns a boolean, indicating whether this surface is constructed for a 2D device.
		/// </summary>
		///-------------------------------------------------------------------------------
		internal virtual bool Is2D
		{
			get
			{
				return true;
			}
		}

		#endregion

		#region Methods

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Releases the resources associated with the <see cref="Nevron.Chart.Wpf.NWpfRenderSurface"/> instance.
		/// </summary>
		/// 
		/// <param name="disposing">True to release the managed resources.</param> 
		///-------------------------------------------------------------------------------
		protected virtual void Release(bool disposing)
		{
			// Dropping the bitmap makes the next GetWritableBitmap create one at the current size.
			m_WritableBitmap = null;
		}

		///-------------------------------------------------------------------------------
		/// <summary>
		/// Paints the specified system paint event arguments.
		/// </summary>
		/// 
		/// <param name="drawingContext">The WPF drawing arg.</param>
		/// <param name="view">The chart control view.</param>
		///-------------------------------------------------------------------------------
		internal abstract void Paint(DrawingContext drawingContext, NWpfChartControlView view);

		#endregion

		#region Public

		///-------------------------------------------------------------------------------
		/// <summary>
		/// This method invalidates cached render surface data.
		/// </summary>
		/// 
		/// <param name="content">Use true to invalidate cached bitmap content.</param> 
		/// <param name="overlay">Use true to invalidate the overlay.</param>
		///-------------------------------------------------------------------------------
		internal void Invalidate(bool content, bool overlay)
		{
			// Only the content argument is used; the overlay argument has no effect here.
			if (content)
			{
				m_ContentValid = false;
				m_RepaintBitmap = true;
			}
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Resizes the surface.
		/// </summary>
		/// 
		/// <param name="size">New surface size.</param> 
		///-------------------------------------------------------------------------------
		internal override void Resize(NSize size)
		{
			// Equal sizes do nothing, so layout passes that keep the size do not discard the
			// bitmap.
			if (m_Size.Width != size.Width || m_Size.Height != size.Height)
			{
				m_ContentValid = false;
                m_RepaintBitmap = true;

				m_Size = size;

				// Release with false drops only the cached bitmap so it is recreated at the new
				// size; GL objects stay alive.
				Release(false);
			}
		}
		public override void Invalidate()
		{
			m_ContentValid = false;
			m_RepaintBitmap = true;
		}
		/// <summary>
		/// Only the bitmap is redrawn; cached content stays valid.
		/// </summary>
		public override void InvalidateOverlay()
		{
            m_RepaintBitmap = true;
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Returns the writeable WPF bitmap associated with this surface.
		/// </summary>
		/// 
		/// <returns>
		/// Returns the writeable WPF bitmap associated with this surface.
		/// </returns>
		///-------------------------------------------------------------------------------
		internal virtual WriteableBitmap GetWritableBitmap()
		{
            // The bitmap is created lazily and cached until Release clears it.
            if (m_WritableBitmap == null)
            {
                m_WritableBitmap = CreateWritableBitmap();
            }

			return m_WritableBitmap;
		}
		///-------------------------------------------------------------------------------
		/// <summary>
		/// Creates the writeable WPF bitmap with the correct size.
		/// </summary>
		/// 
		/// <returns></returns>
		///-------------------------------------------------------------------------------
		internal virtual WriteableBitmap CreateWritableBitmap()
		{
			float resX = NResolution.ScreenResolution.DpiX;

			// Pbgra32 matches the 32-bit ARGB layout CopyBitmapRect reads from the GDI+ bitmap.
			PixelFormat format = PixelFormats.Pbgra32;
				
			return new WriteableBitmap(m_Size.Width, m_Size.Height, resX, resX, format, null);
		}
		protected void CopyBitmapRect(System.Drawing.Bitmap bitmap)
		{
			// The source bitmap must be at least m_Size in both dimensions, or LockBits throws.
			var bmpData = bitmap.LockBits(
				new System.Drawing.Rectangle(0, 0, m_Size.Width, m_Size.Height), 
				System.Drawing.Imaging.ImageLockMode.ReadOnly, 
				System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			WriteableBitmap m_WriteableImage = GetWritableBitmap();
			m_WriteableImage.Lock();
			// The finally block unlocks both bitmaps even if WritePixels throws, so neither stays
			// locked.
			try
			{
				// The buffer size is the stride times the rows, e.g. stride 1600 by 300 rows gives
				// 480000 bytes for a 400x300 image.
				m_WriteableImage.WritePixels(new System.Windows.Int32Rect(0, 0, m_Size.Width, m_Size.Height), 
					bmpData.Scan0, bmpData.Stride * bmpData.Height, bmpData.Stride, 0, 0);
			}
			finally
			{
				bitmap.UnlockBits(bmpData);
				m_WriteableImage.Unlock();
			}
		}
		///<inheritdoc/>
		public override void Dispose()
		{
			Release(true);
		}

		#endregion

		#region Fields

		protected bool m_ContentValid;
		protected bool m_RepaintBitmap;
		protected WriteableBitmap m_WritableBitmap;

		#endregion
	}
}
