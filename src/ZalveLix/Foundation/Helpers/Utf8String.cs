/*
 * Converts between .NET strings and zero-terminated UTF-8 in native memory. Utf8Buffer, made
 * through ToUtf8, copies a string into CoTaskMem that lives until Dispose, so it belongs in a
 * using block.
 */
using System.Runtime.InteropServices;

namespace ZalveLix.Foundation.Helpers;

/// <summary>读取原生代码传来的 \0 结尾 UTF-8 字符串</summary>
public static unsafe class Utf8String
{
    public static string ToString(byte* value)
    {
        // A null pointer gives null, not an empty string.
        return value == null ? null : Marshal.PtrToStringUTF8((nint)value);
    }
}

/// <summary>字符串在非托管内存中的 \0 结尾 UTF-8 副本，Dispose 时释放</summary>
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
