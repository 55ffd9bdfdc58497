using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Sage.LANRENO.AccountingUI
{
    /// <summary>
    /// Native window calls for WPF windows.
    /// </summary>
    public static class NativeMethods
    {
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Removes the minimize box from the window's title bar. The window must have its native
        /// handle already (call it from Loaded or later); before that nothing changes.
        /// </summary>
        public static void HideMinimizeButton(Window window)
        {
            if (window == null)
            {
                throw new ArgumentNullException(nameof(window));
            }
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            if (hwnd == IntPtr.Zero)
            {
                return;
            }
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_MINIMIZEBOX);
        }
    }
}
