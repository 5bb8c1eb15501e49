// 替代 Microsoft.Windows.CsWin32 在 PInvoke 类旁生成的 Windows.Win32.Foundation 类型
namespace Windows.Win32.Foundation
{
    /// <summary>窗口句柄</summary>
    public readonly struct HWND : IEquatable<HWND>
    {
        public readonly IntPtr Value;
        public HWND(IntPtr value) => Value = value;
        public static HWND Null => default;
        public bool IsNull => Value == IntPtr.Zero;
        public static implicit operator IntPtr(HWND value) => value.Value;
        public static explicit operator HWND(IntPtr value) => new(value);
        public static bool operator ==(HWND left, HWND right) => left.Value == right.Value;
        public static bool operator !=(HWND left, HWND right) => !(left == right);
        public bool Equals(HWND other) => Value == other.Value;
        public override bool Equals(object obj) => obj is HWND other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
    }

    /// <summary>内核对象句柄</summary>
    public readonly struct HANDLE
    {
        public readonly IntPtr Value;
        public HANDLE(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HANDLE value) => value.Value;
        public static explicit operator HANDLE(IntPtr value) => new(value);
    }

    /// <summary>模块句柄</summary>
    public readonly struct HMODULE
    {
        public readonly IntPtr Value;
        public HMODULE(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HMODULE value) => value.Value;
        public static explicit operator HMODULE(IntPtr value) => new(value);
    }

    /// <summary>实例句柄</summary>
    public readonly struct HINSTANCE
    {
        public readonly IntPtr Value;
        public HINSTANCE(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HINSTANCE value) => value.Value;
        public static explicit operator HINSTANCE(IntPtr value) => new(value);
    }

    /// <summary>Win32 BOOL（32位整数）</summary>
    public readonly struct BOOL
    {
        public readonly int Value;
        /// <summary>
        /// Only a bool constructor exists here. The CsWin32 BOOL can also be built from an int, so
        /// any non-zero Win32 value can be kept as it is.
        /// </summary>
        public BOOL(bool value) => Value = value ? 1 : 0;
        public static implicit operator bool(BOOL value) => value.Value != 0;
        public static implicit operator BOOL(bool value) => new(value);
    }

    /// <summary>窗口过程返回值</summary>
    public readonly struct LRESULT
    {
        public readonly nint Value;
        public LRESULT(nint value) => Value = value;
        public static implicit operator nint(LRESULT value) => value.Value;
        public static explicit operator LRESULT(nint value) => new(value);
    }

    /// <summary>消息参数（无符号）</summary>
    public readonly struct WPARAM
    {
        public readonly nuint Value;
        public WPARAM(nuint value) => Value = value;
        public static implicit operator nuint(WPARAM value) => value.Value;
        public static implicit operator WPARAM(nuint value) => new(value);
    }

    /// <summary>消息参数（有符号）</summary>
    public readonly struct LPARAM
    {
        public readonly nint Value;
        public LPARAM(nint value) => Value = value;
        public static implicit operator nint(LPARAM value) => value.Value;
        public static implicit operator LPARAM(nint value) => new(value);
    }

    /// <summary>COM/Win32 结果码</summary>
    public readonly struct HRESULT
    {
        public readonly int Value;
        public HRESULT(int value) => Value = value;
        /// <summary>
        /// This stub gives only Succeeded. The CsWin32 HRESULT also offers Failed and
        /// ThrowOnFailure.
        /// </summary>
        public bool Succeeded => Value >= 0;
        public static implicit operator int(HRESULT value) => value.Value;
    }

    /// <summary>以零结尾的 UTF-16 常量字符串指针</summary>
    public readonly unsafe struct PCWSTR
    {
        public readonly char* Value;
        public PCWSTR(char* value) => Value = value;
        public static implicit operator PCWSTR(char* value) => new(value);
    }

    /// <summary>RGB 颜色值（0x00BBGGRR）</summary>
    public readonly struct COLORREF
    {
        public readonly uint Value;
        public COLORREF(uint value) => Value = value;
    }

    /// <summary>以四边表示的矩形</summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;

        public readonly int X => left;
        public readonly int Y => top;
        public readonly int Width => right - left;
        public readonly int Height => bottom - top;
    }
}
