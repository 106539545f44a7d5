/*
 * Hides a WPF window's minimize and maximize buttons. It reads the native window style with
 * GetWindowLong, clears both box bits and writes the style back with SetWindowLong. The window's
 * native handle must already exist, so the call belongs in SourceInitialized or later.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace BELRORA.Dialogs
{
    static class WindowExtensions
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x00010000; // maximize button
        private const int WS_MINIMIZEBOX = 0x00020000; // minimize button
        [DllImport("user32.dll")]
        extern private static int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll")]
        extern private static int SetWindowLong(IntPtr hwnd, int index, int value);
        internal static void HideMinimizeAndMaximizeButtons(this Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            var currentStyle = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, (currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
        }
    }
}
