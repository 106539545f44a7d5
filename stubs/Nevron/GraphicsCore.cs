// Stand-in for the Nevron chart library (commercial, not served): geometry, styles and render
// surfaces that the program uses. Nothing is drawn.
using System;
using System.Drawing;

namespace Nevron.GraphicsCore
{
    /// <summary>
    /// Geometry, style and device types only hold what is set on them, and render surfaces keep
    /// their size, resolution and device in fields that derived surfaces can reach.
    /// </summary>
    public struct NSize
    {
        public NSize(int width, int height) { Width = width; Height = height; }
        public int Width;
        public int Height;
        public static readonly NSize Empty = new NSize(0, 0);
    }

    public class NResolution
    {
        public NResolution(float dpiX, float dpiY) { DpiX = dpiX; DpiY = dpiY; }
        public float DpiX { get; private set; }
        public float DpiY { get; private set; }
        public static readonly NResolution ScreenResolution = new NResolution(96f, 96f);
    }

    public struct NPointF
    {
        public NPointF(float x, float y) { X = x; Y = y; }
        public float X;
        public float Y;
    }

    public struct NPoint
    {
        public NPoint(int x, int y) { X = x; Y = y; }
        public int X;
        public int Y;
    }

    public struct NRectangleF
    {
        public float X, Y, Width, Height;
    }

    public struct NArgbColorValueF
    {
        public float R, G, B, A;
    }

    public enum NGraphicsUnit { Pixel }

    public enum NRelativeUnit { ParentPercentage }

    public struct NLength
    {
        public NLength(float value) { Value = value; }
        /// <summary>
        /// The unit is dropped, so 50 pixels and 50 parent percent both hold only 50.
        /// </summary>
        public NLength(float value, NGraphicsUnit unit) { Value = value; }
        public NLength(float value, NRelativeUnit unit) { Value = value; }
        public float Value;
    }

    public class NPointL
    {
        public NPointL(NLength x, NLength y) { X = x; Y = y; }
        public NLength X { get; set; }
        public NLength Y { get; set; }
    }

    public class NSizeL
    {
        public NSizeL(NLength width, NLength height) { Width = width; Height = height; }
        public NLength Width { get; set; }
        public NLength Height { get; set; }
    }

    public class NMarginsL
    {
        public NMarginsL(float margin) : this(new NLength(margin), new NLength(margin), new NLength(margin), new NLength(margin)) { }
        public NMarginsL(NLength left, NLength top, NLength right, NLength bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public NLength Left { get; set; }
        public NLength Top { get; set; }
        public NLength Right { get; set; }
        public NLength Bottom { get; set; }
    }

    public class NFillStyle
    {
    }

    public class NColorFillStyle : NFillStyle
    {
        public NColorFillStyle(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class NTextStyle
    {
        public NTextStyle(Font font) { Font = font; }
        public Font Font { get; set; }
    }

    public enum LinePattern { }

    public class NStrokeStyle
    {
        public Color Color { get; set; }
        public NLength Width { get; set; }
        public LinePattern Pattern { get; set; }
    }

    public class NFrameStyle
    {
    }

    public class NStandardFrameStyle : NFrameStyle
    {
        public NLength InnerBorderWidth { get; set; }
        public NLength OuterBorderWidth { get; set; }
    }

    public class NBackgroundStyle
    {
        public NFrameStyle FrameStyle { get; set; } = new NStandardFrameStyle();
    }

    public class NImageFormat
    {
    }

    public class NPngImageFormat : NImageFormat
    {
    }

    public class NLengthConverter
    {
        /// <summary>
        /// The dpi values are ignored.
        /// </summary>
        public void Init(float dpiX, float dpiY) { }
    }

    public interface INLengthConverterProvider
    {
        NLengthConverter LengthConverter { get; }
    }

    /// <summary>
    /// A drawing device of a render surface; GLDevice is its OpenGL device, when it has one.
    /// </summary>
    public class NDevice : IDisposable
    {
        public Nevron.GraphicsGL.NOpenGLDevice GLDevice { get; set; }
        public virtual void Dispose() { }
    }

    public class N2DDevice : NDevice, INLengthConverterProvider
    {
        public NRenderSurface m_RenderSurface;
        public NLengthConverter LengthConverter { get; set; } = new NLengthConverter();
        public Graphics Graphics { get; private set; }
        public void Attach(Graphics graphics) { Graphics = graphics; }
    }

    public class N2DDeviceGDI : N2DDevice
    {
        /// <summary>
        /// The resolution is ignored; only the Graphics is kept.
        /// </summary>
        public N2DDeviceGDI(Graphics graphics, NResolution resolution) { Attach(graphics); }
        public void Clear() { }
    }

    public abstract class NRenderSurface : IDisposable
    {
        public NRenderSurface(NSize size, NResolution resolution) { m_Size = size; m_Resolution = resolution; }
        internal protected NSize m_Size;
        internal protected NResolution m_Resolution;
        internal protected NDevice m_Device;
        internal protected IntPtr m_GLContext;
        internal virtual void Resize(NSize size) { m_Size = size; }
        internal virtual bool l1IlIlII1l { get { return false; } }
        public virtual void Invalidate() { }
        public virtual void InvalidateOverlay() { }
        public virtual void Activate() { }
        public virtual void Deactivate() { }
        public virtual void Dispose() { l111ll1lll(true); }
        protected virtual void l111ll1lll(bool disposing) { }
    }
}
