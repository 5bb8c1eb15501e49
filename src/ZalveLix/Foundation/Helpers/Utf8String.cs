using System.Runtime.InteropServices;

namespace ZalveLix.Foundation.Helpers;

/// <summary>Reads the zero-terminated UTF-8 strings that native code hands over.</summary>
public static unsafe class Utf8String
{
    public static string ToString(byte* value)
    {
        return value == null ? null : Marshal.PtrToStringUTF8((nint)value);
    }
}

/// <summary>A zero-terminated UTF-8 copy of a string in native memory, freed on Dispose.</summary>
public readonly unsafe struct Utf8Buffer : IDisposable
{
    public byte* Pointer { get; }

    public Utf8Buffer(string value)
    {
        Pointer = (byte*)Marshal.StringToCoTaskMemUTF8(value);
    }

    public void Dispose()
    {
        Marshal.FreeCoTaskMem((nint)Pointer);
    }
}

public static class Utf8StringExtension
{
    public static Utf8Buffer ToUtf8(this string value)
    {
        return new Utf8Buffer(value);
    }
}
