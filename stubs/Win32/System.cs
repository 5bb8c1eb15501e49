// 替代 Microsoft.Windows.CsWin32 在 PInvoke 类旁生成的 Windows.Win32 系统、安全、COM 和 WinINet 类型
namespace Windows.Win32.System.Memory
{
    /// <summary>
    /// These enums declare no members, unlike the generated ones, so any flag value must be cast
    /// from a number.
    /// </summary>
    [global::System.Flags]
    public enum FILE_MAP : uint
    {
    }

    [global::System.Flags]
    public enum PAGE_PROTECTION_FLAGS : uint
    {
    }

    /// <summary>文件映射视图的基址</summary>
    public unsafe struct MEMORY_MAPPED_VIEW_ADDRESS
    {
        public void* Value;
    }
}

namespace Windows.Win32.System.SystemInformation
{
    public enum FIRMWARE_TABLE_PROVIDER : uint
    {
    }
}

namespace Windows.Win32.System.Com
{
    /// <summary>绑定上下文（COM），只作传递</summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.Guid("0000000e-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBindCtx
    {
    }
}

namespace Windows.Win32.Security
{
    /// <summary>新对象的安全描述符和句柄继承</summary>
    public unsafe struct SECURITY_ATTRIBUTES
    {
        public uint nLength;
        public void* lpSecurityDescriptor;
        public global::Windows.Win32.Foundation.BOOL bInheritHandle;
    }
}

namespace Windows.Win32.Networking.WinInet
{
    [global::System.Flags]
    public enum INTERNET_CONNECTION : uint
    {
    }
}
