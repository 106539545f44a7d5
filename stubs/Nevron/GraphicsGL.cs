// Stand-in for the Nevron chart library (commercial, not served): the OpenGL layer that the WPF
// host's GL surfaces name. There is no OpenGL here: contexts are zero and nothing is drawn.
using System;
using Nevron.GraphicsCore;

namespace Nevron.GraphicsGL
{
    /// <summary>
    /// Device constructors here drop their surface, version and settings, and every query returns
    /// false, zero or IntPtr.Zero.
    /// </summary>
    public class l1IlllI1II
    {
    }

    public class NGLGraphicsSettings : l1IlllI1II
    {
    }

    public interface l111lll1l
    {
    }

    public class NGLWindowRenderSurface : NRenderSurface
    {
        public NGLWindowRenderSurface(NSize size, NResolution resolution) : base(size, resolution) { }
        public IntPtr WindowHandle { get { return IntPtr.Zero; } }
    }

    public static class NOpenGL
    {
        public static bool UseGL { get { return false; } }
        public static bool UseGLShaders { get { return false; } }
        public static void Init() { }
    }

    public static class NOpenGLState
    {
        public static IntPtr GetCurrentContext() { return IntPtr.Zero; }
        public static void MakeCurrent(IntPtr hdc, IntPtr context) { }
        public static IntPtr Create(IntPtr hdc) { return IntPtr.Zero; }
        public static void Delete(IntPtr context) { }
    }

    public class NOpenGLDevice
    {
        public bool EnableDepthWrite { get; set; }
        public void Flush() { }
        public void WaitForRenderingToComplete() { }
        public void BeginScene() { }
        public void EndScene() { }
        public static decimal GetGLVersion() { return 0m; }
    }

    public class NOpenGL2xDevice : NOpenGLDevice
    {
        public NOpenGL2xDevice(NRenderSurface surface, decimal version) { }
    }

    public class NOpenGL3xDevice : NOpenGLDevice
    {
        public NOpenGL3xDevice(NRenderSurface surface, decimal version) { }
    }

    public class l1Ill1I1II : NOpenGLDevice
    {
        public l1Ill1I1II(NRenderSurface surface, decimal version) { }
    }

    public class NOpenGL2DDevice : N2DDevice
    {
        public NOpenGL2DDevice(NRenderSurface surface) { m_RenderSurface = surface; }
        public static void ReadBytes(NSize size, IntPtr buffer) { }
    }

    public static class NOpenGLFramebuffer
    {
        public static void CreateFramebuffers(NSize size, out uint frameBuffer, out uint colorBuffer, out uint depthBuffer)
        {
            // All three ids come back 0, which in OpenGL names no renderbuffer and, for the
            // framebuffer, the default one.
            frameBuffer = 0;
            colorBuffer = 0;
            depthBuffer = 0;
        }
        public static void DeleteFramebuffers(uint depthBuffer, uint colorBuffer, uint frameBuffer) { }
    }

    /// <summary>
    /// The GL device of a GL render surface, with its 2D device.
    /// </summary>
    public class l1Illl1Ill : NDevice, INLengthConverterProvider
    {
        public l1Illl1Ill(NRenderSurface surface, l1IlllI1II settings) { }
        public N2DDevice m_2DDevice;
        public NOpenGLDevice l1IllIIIl1 { get { return GLDevice; } set { GLDevice = value; } }
        public NLengthConverter LengthConverter { get; } = new NLengthConverter();
        public void l1IlI1l1ll() { }
        public void l1IlIlII1I(NSize size) { }
        public void l1IlIlII11() { }
        public void l1IlI1l1l1() { }
        public void EnableBlend() { }
        public void RestoreState() { }
    }

    public static class l1Ill1lIlI
    {
        public static IntPtr l1IlII1llI() { return IntPtr.Zero; }
        public static void l1IlII1l11(IntPtr hdc, IntPtr context) { }
        public static IntPtr l1IlIIlIII(IntPtr hdc) { return IntPtr.Zero; }
        public static void l1IlII1ll1(IntPtr context) { }
    }

    public static class l1IlllII1l
    {
        public static void glClear(int mask) { }
        public static void glClearColor(float r, float g, float b, float a) { }
        public static void glAccum(int op, float value) { }
    }
}
