/*
 * Creates and destroys the native child window that the embedded player draws into, for a control
 * that hosts a native window. The window class is registered on first use and shared by later
 * instances through the static atom. Each window is a visible child of the given parent, sized to
 * the control's current size.
 */
using System.Runtime.InteropServices;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace ZalveLix.Foundation
{
    public partial class VEmbedMediaControl
    {
        private const string WindowClassName = "VEmbedMediaControl";
        private static ushort windowClass;

        /// <summary>创建原生播放器绘制画面的子窗口</summary>
        private unsafe HWND CreateHandle(nint parent)
        {
            // Zero means the class is not registered yet, so registration happens once per
            // process.
            if (windowClass == 0)
            {
                fixed (char* className = WindowClassName)
                {
                    windowClass = PInvoke.RegisterClassEx(new WNDCLASSEXW
                    {
                        cbSize = (uint)Marshal.SizeOf<WNDCLASSEXW>(),
                        lpfnWndProc = WindowProcDelegate,
                        hbrBackground = PInvoke.GetSysColorBrush(Windows.Win32.Graphics.Gdi.SYS_COLOR_INDEX.COLOR_WINDOWTEXT),
                        lpszClassName = className,
                    });
                }
            }

            return PInvoke.CreateWindowEx(0, WindowClassName, string.Empty,
                WINDOW_STYLE.WS_CHILD | WINDOW_STYLE.WS_VISIBLE | WINDOW_STYLE.WS_CLIPCHILDREN | WINDOW_STYLE.WS_CLIPSIBLINGS,
                0, 0, (int)Math.Max(ActualWidth, 1), (int)Math.Max(ActualHeight, 1), (HWND)parent, null, null, null);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            PInvoke.DestroyWindow((HWND)hwnd.Handle);
        }
    }
}
