// Stand-in for the Nevron chart library (commercial, not served): the Win32 declarations that the
// WPF host's GL surfaces call. No native call is made: handles are zero and calls report failure.
using System;

namespace Nevron.Interop.Win32
{
    /// <summary>
    /// Win32 wrappers whose bodies make no call. Each wrapper returns 0, false or IntPtr.Zero,
    /// which the real Win32 functions, such as GetDC, ChoosePixelFormat, RegisterClass and
    /// CreateWindowEx, return only on failure.
    /// </summary>
    public delegate int WindowProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam);

    public static class NGdi32
    {
        public struct PIXELFORMATDESCRIPTOR
        {
            public short nVersion;
            public int dwFlags;
            public byte iPixelType, cColorBits, cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift;
            public byte cAlphaBits, cAlphaShift, cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
            public byte cDepthBits, cStencilBits, cAuxBuffers, iLayerType, bReserved;
            public int dwLayerMask, dwVisibleMask, dwDamageMask;
        }

        public struct BITMAPINFOHEADER
        {
            public int biSize, biWidth, biHeight;
            public short biPlanes, biBitCount;
            public int biCompression, biSizeImage, biXPelsPerMeter, biYPelsPerMeter, biClrUsed, biClrImportant;
        }

        public struct BITMAPINFO
        {
            public BITMAPINFOHEADER bmiHeader;
        }

        public static int ChoosePixelFormat(IntPtr hdc, ref PIXELFORMATDESCRIPTOR pfd) { return 0; }
        public static int DescribePixelFormat(IntPtr hdc, int pixelFormat, uint bytes, ref PIXELFORMATDESCRIPTOR pfd) { return 0; }
        public static bool SetPixelFormat(IntPtr hdc, int pixelFormat, ref PIXELFORMATDESCRIPTOR pfd) { return false; }
        public static bool SwapBuffers(IntPtr hdc) { return false; }
        public static IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return IntPtr.Zero; }
        public static bool DeleteDC(IntPtr hdc) { return false; }
        public static IntPtr DeleteObject(IntPtr obj) { return IntPtr.Zero; }
        public static IntPtr CreateCompatibleDC(IntPtr hdc) { return IntPtr.Zero; }
        public static IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFO bmi, uint usage, ref IntPtr bits, IntPtr section, int offset) { return IntPtr.Zero; }
    }

    public static class NUser32
    {
        public enum ClassStyles : uint { CS_VREDRAW = 0x1, CS_HREDRAW = 0x2, CS_DBLCLKS = 0x8, CS_OWNDC = 0x20 }

        public struct WNDCLASS
        {
            public uint style;
            public WindowProc WndProc;
            public int cbClsExtra, cbWndExtra;
            public IntPtr hInstance, hIcon, hbrBackground, lpszMenuName;
            public string lpszClassName;
        }

        public static IntPtr GetDC(IntPtr hwnd) { return IntPtr.Zero; }
        public static int ReleaseDC(IntPtr hwnd, IntPtr hdc) { return 0; }
        public static IntPtr CreateWindowEx(int exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param) { return IntPtr.Zero; }
        public static bool IsWindow(IntPtr hwnd) { return false; }
        public static bool DestroyWindow(IntPtr hwnd) { return false; }
        public static int RegisterClass(ref WNDCLASS windowClass) { return 0; }
        public static int DefWindowProc(IntPtr hwnd, int message, IntPtr wParam, IntPtr lParam) { return 0; }
    }

    public static class NKernel32
    {
        /// <summary>
        /// Always returns 0, which Win32 reads as no error, so a caller that checks it after a
        /// failed call here gets no error code.
        /// </summary>
        public static int GetLastError() { return 0; }
        public static IntPtr GetModuleHandle(IntPtr name) { return IntPtr.Zero; }
    }
}
