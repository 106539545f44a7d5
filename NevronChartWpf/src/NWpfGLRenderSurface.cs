/*
 * Abstract base for OpenGL render surfaces. It owns the settings object, the pixel format
 * descriptor and the GL device, which also serves as the surface's m_Device, and it leaves context
 * creation and AfterPaint to subclasses. Subclasses fill the descriptor with
 * InitPixelFormatDescriptor and apply it with SetupPixelFormat, which overwrites it with the
 * format actually granted. The clearing and accumulation methods flush the device's pending work
 * before their direct GL calls, and BeforePaint begins the scene that a subclass's AfterPaint
 * ends.
 */
using System;

using System.Windows;
using Nevron.GraphicsGL;
using Nevron.Chart.Windows;
using Nevron.GraphicsCore;
using System.Runtime.InteropServices;
using Nevron.Interop.Win32;

namespace Nevron.Chart.Wpf
{
	internal abstract class NWpfGLRenderSurface : NWpfRenderSurface, l111lll1l
	{
		#region Construction

		public NWpfGLRenderSurface(l1IlllI1II settings,
			NSize size,
			NResolution resolution)
			:
			base(size, resolution)
		{
			m_hRC = IntPtr.Zero;
			m_PixelFormatDescriptor = new NGdi32.PIXELFORMATDESCRIPTOR();

			m_Settings = settings;
			// Assigning the GL device to m_Device lets base-class code use it as the surface's
			// device.
			m_GLDevice = new l1Illl1Ill(this, m_Settings);
			m_Device = m_GLDevice;
		}
		protected abstract void CreateGLContext();
		public abstract void AfterPaint();
		protected override void l111ll1lll(bool disposing)
		{
			// The device is disposed only when disposing is true, so a release made during a
			// resize keeps it.
			if (m_Device != null && disposing)
				m_Device.Dispose();

			base.l111ll1lll(disposing);
		}
		#endregion

		#region Methods

		protected void SetupPixelFormat(IntPtr hDC)
		{
			// ChoosePixelFormat returns the index of the closest matching format, or 0 when none
			// fits, which is raised as an exception.
			int iPixelFormat = NGdi32.ChoosePixelFormat(hDC, ref m_PixelFormatDescriptor);
			if (iPixelFormat == 0)
				throw new Exception("Failed to choose pixel format [GLRenderSurface::SetupPixelFormat]");
			
			// Refills the descriptor with the granted format's real values, so fields such as
			// cAccumBits show what the DC got rather than what was asked for.
			NGdi32.DescribePixelFormat(hDC, iPixelFormat, (uint)Marshal.SizeOf(m_PixelFormatDescriptor), ref m_PixelFormatDescriptor);
			
			if (NGdi32.SetPixelFormat(hDC, iPixelFormat, ref m_PixelFormatDescriptor) == false)
				throw new Exception("Failed to set pixel format [GLRenderSurface::SetupPixelFormat]");
		}
		protected void InitPixelFormatDescriptor(int flags)
		{
			// Initialize the pixel format descriptor.
			m_PixelFormatDescriptor.nVersion		= 1;
			// The flags come from the caller. The request is 24 colour bits and a 32-bit depth
			// buffer, with no stencil, accumulation or auxiliary buffers, and iPixelType 0 is
			// RGBA.
			m_PixelFormatDescriptor.dwFlags		    = flags;
			m_PixelFormatDescriptor.iPixelType		= 0;
			m_PixelFormatDescriptor.cColorBits		= 24;
			m_PixelFormatDescriptor.cRedBits		= 0;
			m_PixelFormatDescriptor.cRedShift		= 0;
			m_PixelFormatDescriptor.cGreenBits		= 0;
			m_PixelFormatDescriptor.cGreenShift		= 0;
			m_PixelFormatDescriptor.cBlueBits		= 0;
			m_PixelFormatDescriptor.cBlueShift		= 0;
			m_PixelFormatDescriptor.cAlphaBits		= 0;
			m_PixelFormatDescriptor.cAlphaShift		= 0;
			m_PixelFormatDescriptor.cAccumBits		= 0;
			m_PixelFormatDescriptor.cAccumRedBits	= 0;
			m_PixelFormatDescriptor.cAccumGreenBits = 0;
			m_PixelFormatDescriptor.cAccumBlueBits	= 0;
			m_PixelFormatDescriptor.cAccumAlphaBits = 0;
			m_PixelFormatDescriptor.cDepthBits		= 32;
			m_PixelFormatDescriptor.cStencilBits	= 0;
			m_PixelFormatDescriptor.cAuxBuffers		= 0;
			m_PixelFormatDescriptor.iLayerType		= 0;
			m_PixelFormatDescriptor.bReserved		= 0;
			m_PixelFormatDescriptor.dwLayerMask		= 0;
			m_PixelFormatDescriptor.dwVisibleMask	= 0;
			m_PixelFormatDescriptor.dwDamageMask	= 0;
		}
		#endregion

		#region Render Surface Interface

		public void ClearZBuffer()
		{
			// Depth writes are enabled first because the GL depth write mask also limits a depth
			// glClear; the flush sends queued drawing before the clear.
			m_GLDevice.l1IllIIIl1.EnableDepthWrite = true;
			m_GLDevice.l1IllIIIl1.Flush();
			l1IlllII1l.glClear(GL_DEPTH_BUFFER_BIT);
		}
		public void ClearColorBuffer(NArgbColorValueF color)
		{
			m_GLDevice.l1IllIIIl1.Flush();
			l1IlllII1l.glClearColor(color.R, color.G, color.B, color.A);
			l1IlllII1l.glClear(GL_COLOR_BUFFER_BIT);
		}
		public bool HasAccumulationBuffer
		{
			// True only if the granted format reports accumulation bits, since the request itself
			// asks for none.
			get{return m_PixelFormatDescriptor.cAccumBits > 0;}
		}
		public void AccumulationBufferClear()
		{
			m_GLDevice.l1IllIIIl1.Flush();
			l1IlllII1l.glClear(GL_ACCUM_BUFFER_BIT);
		}
		public void AccumulationBufferAccumulate(int jitteringSteps)
		{
			m_GLDevice.l1IllIIIl1.Flush();
			// Each pass adds the colour buffer scaled by 1/jitteringSteps. With 4 steps each pass
			// adds 0.25, so four passes build their average, which AccumulationBufferReturn writes
			// back at factor 1.
			l1IlllII1l.glAccum(GL_ACCUM, 1.0f / jitteringSteps);
		}
		public void AccumulationBufferReturn()
		{
			m_GLDevice.l1IllIIIl1.Flush();
			l1IlllII1l.glAccum(GL_RETURN, 1.0f);
		}
		public virtual void Flush()
		{
			// Blocks until the device's queued rendering has completed.
			m_GLDevice.l1IllIIIl1.WaitForRenderingToComplete();
		}
		public virtual void BeforePaint()
		{
			// Starts each frame; the scene begun here is ended by the subclass's AfterPaint.
			m_GLDevice.l1IlI1l1ll();
			m_GLDevice.l1IlIlII1I(m_Size);
			m_GLDevice.l1IllIIIl1.BeginScene();
		}
		#endregion

		#region Fields
        protected l1IlllI1II m_Settings;
		internal l1Illl1Ill m_GLDevice;
		protected NGdi32.PIXELFORMATDESCRIPTOR m_PixelFormatDescriptor;
		internal IntPtr m_hRC;

		/// <summary>
		/// Standard OpenGL enum values for glClear masks and glAccum operations.
		/// </summary>
		private const int GL_DEPTH_BUFFER_BIT = 0x0100;
		private const int GL_ACCUM_BUFFER_BIT = 0x0200;
		private const int GL_COLOR_BUFFER_BIT = 0x4000;
		private const int GL_ACCUM = 0x0100;
		private const int GL_RETURN = 0x0102;
		#endregion
	}
}
