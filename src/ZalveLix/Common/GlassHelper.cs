/*
 * Extends a window's DWM frame into its client area by the given margins, which gives a borderless
 * window the system shadow or glass. EnsureHandle creates the native window if it does not exist
 * yet, so this can run before the window is shown.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ZalveLix.Common
{
    /// <summary>把无边框窗口的 DWM 边框（阴影/玻璃）延伸到客户区</summary>
    public static class GlassHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int Left;
            public int Right;
            public int Top;
            public int Bottom;
        }

        [DllImport("dwmapi.dll")]
        private static extern int DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

        public static bool ExtendGlassFrame(Window window, Thickness margin)
        {
            try
            {
                var hwnd = new WindowInteropHelper(window).EnsureHandle();
                var margins = new MARGINS { Left = (int)margin.Left, Right = (int)margin.Right, Top = (int)margin.Top, Bottom = (int)margin.Bottom };
                // Success means the call returned an HRESULT of 0. Fractional margins are
                // truncated, so 0.5 becomes 0, and systems without dwmapi.dll return false.
                return DwmExtendFrameIntoClientArea(hwnd, ref margins) == 0;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }
    }
}
