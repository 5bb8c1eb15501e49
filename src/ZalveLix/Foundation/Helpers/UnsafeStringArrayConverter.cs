/*
 * Builds a native array of pointers to zero-terminated UTF-8 strings for passing a string list to
 * native code. ConvertToSBytePtrArrayUnsafe pins each encoded byte array and stores its address.
 * FreeSBytePtrArrayUnsafe must later get the same array and handles, to unpin the strings and free
 * the array.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ZalveLix.Foundation.Helpers;

/// <summary>字符串列表转为原生 \0 结尾 UTF-8 字符串数组（const char**）</summary>
public static unsafe class UnsafeStringArrayConverter
{
    public static sbyte** ConvertToSBytePtrArrayUnsafe(List<string> strings, out GCHandle[] handles)
    {
        handles = new GCHandle[strings.Count];
        // Allocating at least one slot keeps the allocation non-zero when the list is empty.
        var array = (sbyte**)NativeMemory.Alloc((nuint)Math.Max(strings.Count, 1), (nuint)sizeof(sbyte*));
        for (int i = 0; i < strings.Count; i++)
        {
            // A null entry becomes an empty string. The appended \0 terminates each string, and
            // pinning keeps its address valid until the handle is freed.
            handles[i] = GCHandle.Alloc(Encoding.UTF8.GetBytes((strings[i] ?? string.Empty) + "\0"), GCHandleType.Pinned);
            array[i] = (sbyte*)handles[i].AddrOfPinnedObject();
        }
        return array;
    }

    public static void FreeSBytePtrArrayUnsafe(sbyte** array, GCHandle[] handles)
    {
        foreach (var handle in handles)
        {
            if (handle.IsAllocated)
            {
                handle.Free();
            }
        }
        NativeMemory.Free(array);
    }
}
