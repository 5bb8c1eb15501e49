// 替代 Microsoft.Windows.CsWin32 在 PInvoke 类旁生成的 Windows.Win32.Graphics.Gdi 类型
namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>GDI 对象句柄</summary>
    public readonly struct HGDIOBJ
    {
        public readonly IntPtr Value;
        public HGDIOBJ(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HGDIOBJ value) => value.Value;
        public static explicit operator HGDIOBJ(IntPtr value) => new(value);
    }

    /// <summary>位图句柄</summary>
    public readonly struct HBITMAP
    {
        public readonly IntPtr Value;
        public HBITMAP(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HBITMAP value) => value.Value;
        public static explicit operator HBITMAP(IntPtr value) => new(value);
        public static implicit operator HGDIOBJ(HBITMAP value) => new(value.Value);
    }

    /// <summary>画刷句柄</summary>
    public readonly struct HBRUSH
    {
        public readonly IntPtr Value;
        public HBRUSH(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HBRUSH value) => value.Value;
        public static explicit operator HBRUSH(IntPtr value) => new(value);
        public static implicit operator HGDIOBJ(HBRUSH value) => new(value.Value);
    }

    /// <summary>区域句柄</summary>
    public readonly struct HRGN
    {
        public readonly IntPtr Value;
        public HRGN(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HRGN value) => value.Value;
        public static explicit operator HRGN(IntPtr value) => new(value);
    }

    /// <summary>
    /// Only COLOR_WINDOWTEXT is declared here, whereas CsWin32 names every system color index.
    /// </summary>
    public enum SYS_COLOR_INDEX
    {
        COLOR_WINDOWTEXT = 8,
    }

    /// <summary>
    /// No members are declared here, unlike the generated RDW_ flags.
    /// </summary>
    [Flags]
    public enum REDRAW_WINDOW_FLAGS : uint
    {
    }
}
