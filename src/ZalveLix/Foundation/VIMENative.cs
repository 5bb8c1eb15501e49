/*
 * Gets the calling thread's text services thread manager through msctf, and exposes the COM
 * methods needed to activate it and move document focus. TF_GetThreadMgr returns 0 on success; any
 * other result yields null.
 */
using System.Runtime.InteropServices;

namespace ZalveLix.Foundation
{
    /// <summary>当前线程的文本服务框架线程管理器（msctf），用于切换输入法焦点</summary>
    public static class VIMENative
    {
        [DllImport("msctf.dll")]
        private static extern int TF_GetThreadMgr(out ITfThreadMgr threadMgr);

        public static ITfThreadMgr GetTextFrameworkThreadManager() => TF_GetThreadMgr(out var threadMgr) == 0 ? threadMgr : null;

        /// <summary>
        /// COM calls go by vtable slot, so these methods must keep this order. PreserveSig hands
        /// back each HRESULT instead of throwing.
        /// </summary>
        [ComImport, Guid("aa80e801-2021-11d2-93e0-0060b067b86e"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ITfThreadMgr
        {
            [PreserveSig] int Activate(out uint clientId);
            [PreserveSig] int Deactivate();
            [PreserveSig] int CreateDocumentMgr(out IntPtr documentMgr);
            [PreserveSig] int EnumDocumentMgrs(out IntPtr enumDocumentMgrs);
            [PreserveSig] int GetFocus(out IntPtr documentMgr);
            [PreserveSig] int SetFocus(IntPtr documentMgr);
        }
    }
}
