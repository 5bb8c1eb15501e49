// 替代 Microsoft.Windows.CsWin32 在 PInvoke 类旁生成的 Windows.Win32.UI 类型（窗口与消息、输入法、热键）
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;
using Windows.Win32.Graphics.Gdi;

namespace Windows.Win32.UI.WindowsAndMessaging
{
    /// <summary>窗口过程</summary>
    [UnmanagedFunctionPointer(CallingConvention.Winapi)]
    public delegate LRESULT WNDPROC(HWND param0, uint param1, WPARAM param2, LPARAM param3);

    /// <summary>菜单句柄</summary>
    public readonly struct HMENU
    {
        /// <summary>
        /// Unlike the handle structs that CsWin32 generates, this one has no Null member and no
        /// equality operators; in this file only HIMC defines them.
        /// </summary>
        public readonly IntPtr Value;
        public HMENU(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HMENU value) => value.Value;
        public static explicit operator HMENU(IntPtr value) => new(value);
    }

    /// <summary>图标句柄</summary>
    public readonly struct HICON
    {
        public readonly IntPtr Value;
        public HICON(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HICON value) => value.Value;
        public static explicit operator HICON(IntPtr value) => new(value);
    }

    /// <summary>光标句柄</summary>
    public readonly struct HCURSOR
    {
        public readonly IntPtr Value;
        public HCURSOR(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HCURSOR value) => value.Value;
        public static explicit operator HCURSOR(IntPtr value) => new(value);
    }

    [Flags]
    public enum WINDOW_STYLE : uint
    {
        WS_VISIBLE = 0x10000000,
        WS_CHILD = 0x40000000,
        WS_CLIPSIBLINGS = 0x04000000,
        WS_CLIPCHILDREN = 0x02000000,
    }

    /// <summary>
    /// This enum has no members, unlike the generated enum, which names the WS_EX_ flags. The other
    /// empty enums in this file also lack all their generated values, so any value must be cast
    /// from a number.
    /// </summary>
    [Flags]
    public enum WINDOW_EX_STYLE : uint
    {
    }

    [Flags]
    public enum SET_WINDOW_POS_FLAGS : uint
    {
    }

    public enum SHOW_WINDOW_CMD
    {
        SW_HIDE = 0,
        SW_SHOW = 5,
    }

    public enum WINDOW_LONG_PTR_INDEX
    {
        GWL_STYLE = -16,
    }

    [Flags]
    public enum LAYERED_WINDOW_ATTRIBUTES_FLAGS : uint
    {
    }

    /// <summary>窗口的显示状态和位置</summary>
    public struct WINDOWPLACEMENT
    {
        public uint length;
        public uint flags;
        public SHOW_WINDOW_CMD showCmd;
        public global::System.Drawing.Point ptMinPosition;
        public global::System.Drawing.Point ptMaxPosition;
        public RECT rcNormalPosition;
    }

    /// <summary>RegisterClassEx 注册的窗口类</summary>
    public unsafe struct WNDCLASSEXW
    {
        public uint cbSize;
        public uint style;
        public WNDPROC lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public HINSTANCE hInstance;
        public HICON hIcon;
        public HCURSOR hCursor;
        public HBRUSH hbrBackground;
        public PCWSTR lpszMenuName;
        public PCWSTR lpszClassName;
        public HICON hIconSm;
    }
}

namespace Windows.Win32.UI.Input.Ime
{
    /// <summary>输入上下文句柄</summary>
    public readonly struct HIMC : IEquatable<HIMC>
    {
        public readonly IntPtr Value;
        public HIMC(IntPtr value) => Value = value;
        public static HIMC Null => default;
        public static implicit operator IntPtr(HIMC value) => value.Value;
        public static explicit operator HIMC(IntPtr value) => new(value);
        public static bool operator ==(HIMC left, HIMC right) => left.Value == right.Value;
        public static bool operator !=(HIMC left, HIMC right) => !(left == right);
        public bool Equals(HIMC other) => Value == other.Value;
        public override bool Equals(object obj) => obj is HIMC other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
    }

    /// <summary>输入法组合窗口的位置</summary>
    public struct COMPOSITIONFORM
    {
        public uint dwStyle;
        public global::System.Drawing.Point ptCurrentPos;
        public RECT rcArea;
    }

    [Flags]
    public enum IME_CONVERSION_MODE : uint
    {
    }

    [Flags]
    public enum IME_SENTENCE_MODE : uint
    {
    }

    public enum NOTIFY_IME_ACTION : uint
    {
    }

    public enum NOTIFY_IME_INDEX : uint
    {
    }
}

namespace Windows.Win32.UI.Input.KeyboardAndMouse
{
    [Flags]
    public enum HOT_KEY_MODIFIERS : uint
    {
        MOD_CONTROL = 0x0002,
    }
}

namespace Windows.Win32.UI.Shell.Common
{
    /// <summary>项标识符列表（Shell 命名空间路径），只经指针使用</summary>
    public struct ITEMIDLIST
    {
        public ushort cb;
        public byte abID;
    }
}
