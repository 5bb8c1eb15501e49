// Replaces the Windows.Win32.Graphics.Gdi types that Microsoft.Windows.CsWin32 generates beside its PInvoke class.
namespace Windows.Win32.Graphics.Gdi
{
    /// <summary>GDI object handle.</summary>
    public readonly struct HGDIOBJ
    {
        public readonly IntPtr Value;
        public HGDIOBJ(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HGDIOBJ value) => value.Value;
        public static explicit operator HGDIOBJ(IntPtr value) => new(value);
    }

    /// <summary>Bitmap handle.</summary>
    public readonly struct HBITMAP
    {
        public readonly IntPtr Value;
        public HBITMAP(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HBITMAP value) => value.Value;
        public static explicit operator HBITMAP(IntPtr value) => new(value);
        public static implicit operator HGDIOBJ(HBITMAP value) => new(value.Value);
    }

    /// <summary>Brush handle.</summary>
    public readonly struct HBRUSH
    {
        public readonly IntPtr Value;
        public HBRUSH(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HBRUSH value) => value.Value;
        public static explicit operator HBRUSH(IntPtr value) => new(value);
        public static implicit operator HGDIOBJ(HBRUSH value) => new(value.Value);
    }

    /// <summary>Region handle.</summary>
    public readonly struct HRGN
    {
        public readonly IntPtr Value;
        public HRGN(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HRGN value) => value.Value;
        public static explicit operator HRGN(IntPtr value) => new(value);
    }

    public enum SYS_COLOR_INDEX
    {
        COLOR_WINDOWTEXT = 8,
    }

    [Flags]
    public enum REDRAW_WINDOW_FLAGS : uint
    {
    }
}
