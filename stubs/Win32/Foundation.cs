// Replaces the Windows.Win32.Foundation types that Microsoft.Windows.CsWin32 generates beside its PInvoke class.
namespace Windows.Win32.Foundation
{
    /// <summary>Window handle.</summary>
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

    /// <summary>Generic kernel object handle.</summary>
    public readonly struct HANDLE
    {
        public readonly IntPtr Value;
        public HANDLE(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HANDLE value) => value.Value;
        public static explicit operator HANDLE(IntPtr value) => new(value);
    }

    /// <summary>Module handle.</summary>
    public readonly struct HMODULE
    {
        public readonly IntPtr Value;
        public HMODULE(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HMODULE value) => value.Value;
        public static explicit operator HMODULE(IntPtr value) => new(value);
    }

    /// <summary>Instance handle.</summary>
    public readonly struct HINSTANCE
    {
        public readonly IntPtr Value;
        public HINSTANCE(IntPtr value) => Value = value;
        public static implicit operator IntPtr(HINSTANCE value) => value.Value;
        public static explicit operator HINSTANCE(IntPtr value) => new(value);
    }

    /// <summary>Win32 BOOL (a 32-bit int).</summary>
    public readonly struct BOOL
    {
        public readonly int Value;
        public BOOL(bool value) => Value = value ? 1 : 0;
        public static implicit operator bool(BOOL value) => value.Value != 0;
        public static implicit operator BOOL(bool value) => new(value);
    }

    /// <summary>Result of a window procedure.</summary>
    public readonly struct LRESULT
    {
        public readonly nint Value;
        public LRESULT(nint value) => Value = value;
        public static implicit operator nint(LRESULT value) => value.Value;
        public static explicit operator LRESULT(nint value) => new(value);
    }

    /// <summary>Message parameter (unsigned).</summary>
    public readonly struct WPARAM
    {
        public readonly nuint Value;
        public WPARAM(nuint value) => Value = value;
        public static implicit operator nuint(WPARAM value) => value.Value;
        public static implicit operator WPARAM(nuint value) => new(value);
    }

    /// <summary>Message parameter (signed).</summary>
    public readonly struct LPARAM
    {
        public readonly nint Value;
        public LPARAM(nint value) => Value = value;
        public static implicit operator nint(LPARAM value) => value.Value;
        public static implicit operator LPARAM(nint value) => new(value);
    }

    /// <summary>COM/Win32 result code.</summary>
    public readonly struct HRESULT
    {
        public readonly int Value;
        public HRESULT(int value) => Value = value;
        public bool Succeeded => Value >= 0;
        public static implicit operator int(HRESULT value) => value.Value;
    }

    /// <summary>Pointer to a constant zero-terminated UTF-16 string.</summary>
    public readonly unsafe struct PCWSTR
    {
        public readonly char* Value;
        public PCWSTR(char* value) => Value = value;
        public static implicit operator PCWSTR(char* value) => new(value);
    }

    /// <summary>RGB colour value (0x00BBGGRR).</summary>
    public readonly struct COLORREF
    {
        public readonly uint Value;
        public COLORREF(uint value) => Value = value;
    }

    /// <summary>Rectangle by its edges.</summary>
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
