// Replaces the Windows.Win32 system, security, COM and WinINet types that Microsoft.Windows.CsWin32 generates beside its PInvoke class.
namespace Windows.Win32.System.Memory
{
    [global::System.Flags]
    public enum FILE_MAP : uint
    {
    }

    [global::System.Flags]
    public enum PAGE_PROTECTION_FLAGS : uint
    {
    }

    /// <summary>Base address of a mapped view of a file.</summary>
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
    /// <summary>Bind context (COM), only passed through.</summary>
    [global::System.Runtime.InteropServices.ComImport]
    [global::System.Runtime.InteropServices.Guid("0000000e-0000-0000-C000-000000000046")]
    [global::System.Runtime.InteropServices.InterfaceType(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBindCtx
    {
    }
}

namespace Windows.Win32.Security
{
    /// <summary>Security descriptor and handle inheritance of a new object.</summary>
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
