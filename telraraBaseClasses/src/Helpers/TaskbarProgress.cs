/*
 * Drives the progress shown on a window's taskbar button through one shell COM object, created on
 * first use and shared by every window. SetValue switches the button to normal progress and then
 * sets the value, while Reset clears it. Both return without effect for a zero handle or on
 * systems other than Windows.
 */
using System;
using System.Runtime.InteropServices;

namespace telrara.Helpers
{
    /// <summary>
    /// Shows a progress value on the window's taskbar button through the shell's ITaskbarList3.
    /// A window without a handle, or a system without the shell's taskbar, is left as it is.
    /// </summary>
    public static class TaskbarProgress
    {
        /// <summary>
        /// With InterfaceIsIUnknown, calls go by slot position, so these members must keep the
        /// shell's order. None may be removed or reordered ahead of the last one used.
        /// </summary>
        [ComImport, Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ITaskbarList3
        {
            void HrInit();
            void AddTab(IntPtr hwnd);
            void DeleteTab(IntPtr hwnd);
            void ActivateTab(IntPtr hwnd);
            void SetActiveAlt(IntPtr hwnd);
            void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fullscreen);
            void SetProgressValue(IntPtr hwnd, ulong completed, ulong total);
            void SetProgressState(IntPtr hwnd, int state);
        }

        [ComImport, Guid("56fdf344-fd6d-11d0-958a-006097c9a090"), ClassInterface(ClassInterfaceType.None)]
        private class TaskbarInstance
        {
        }

        private const int TBPF_NOPROGRESS = 0;
        private const int TBPF_NORMAL = 2;

        private static ITaskbarList3 _taskbar;

        private static ITaskbarList3 getTaskbar(IntPtr hwnd)
        {
            // A zero handle or a non-Windows system gives null, and callers then return without
            // doing anything.
            if (hwnd == IntPtr.Zero || !OperatingSystem.IsWindows()) return null;
            if (_taskbar == null)
            {
                _taskbar = (ITaskbarList3)new TaskbarInstance();
            }
            return _taskbar;
        }

        public static void SetValue(IntPtr hwnd, double value, double max)
        {
            ITaskbarList3 taskbar = getTaskbar(hwnd);
            if (taskbar == null) return;
            taskbar.SetProgressState(hwnd, TBPF_NORMAL);
            // A negative value is clamped to 0, and the casts drop fractions: value 2.7 with max
            // 10 shows 2 of 10.
            taskbar.SetProgressValue(hwnd, (ulong)Math.Max(0, value), (ulong)max);
        }

        public static void Reset(IntPtr hwnd)
        {
            ITaskbarList3 taskbar = getTaskbar(hwnd);
            if (taskbar == null) return;
            taskbar.SetProgressState(hwnd, TBPF_NOPROGRESS);
        }
    }
}
