/*
 * Hosts a native child window in WPF: BuildWindowCore creates it under the given parent, and its
 * window procedure hands every message to the default handler.
 */
using System.Security.Principal;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace ZalveLix.Foundation
{
    public partial class VEmbedMediaControl : System.Windows.Interop.HwndHost
    {
        /// <summary>
        /// The static field keeps this delegate reachable so it is never collected.
        /// </summary>
        private static readonly WNDPROC WindowProcDelegate = new WNDPROC(WindowProc);

        protected override System.Runtime.InteropServices.HandleRef BuildWindowCore(System.Runtime.InteropServices.HandleRef hwndParent)
        {
            return new System.Runtime.InteropServices.HandleRef(this, (System.IntPtr)CreateHandle(hwndParent.Handle));
        }

        private static LRESULT WindowProc(HWND param0, uint param1, WPARAM param2, LPARAM param3)
        {
            return PInvoke.DefWindowProc(param0, param1, param2, param3);
        }
    }
}
