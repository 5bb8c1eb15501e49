/*
 * Pulls the motherboard serial number out of a raw SMBIOS table through unsafe pointers, and
 * writes integers as fixed-width hex text. The parser walks the structures one after another: each
 * has a formatted area whose size is its byte 1, followed by a string set ended by two zero bytes,
 * with strings numbered from 1.
 */
using Microsoft.Win32;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using NAudio.CoreAudioApi;
using NAudio.CoreAudioApi.Interfaces;
using System.Runtime.CompilerServices;

namespace ZalveLix.Foundation;
internal class VHardwareInfo
{
    // 将整数格式化为8位十六进制字符
    static unsafe void FormatHex(char* buffer, int value, int offset)
    {
        // Fills the eight chars right to left from the low nibble up, so the text reads most
        // significant digit first: 0x1A2B gives "00001A2B" and -1 gives "FFFFFFFF". The buffer
        // needs room for offset+8 chars.
        for (int i = 7; i >= 0; i--)
        {
            buffer[offset + i] = "0123456789ABCDEF"[value & 0xF];
            value >>= 4;
        }
    }

    // 优化的SMBIOS快速解析
    static unsafe string QuickParseSmbiosPointer(byte* data, int dataLength)
    {
        // SMBIOS结构从offset 0开始，type在offset 0，length在offset 1
        byte* ptr = data + 8; // 跳过SMBIOS头部
        byte* end = data + dataLength;

        while (ptr < end - 4)
        {
            byte type = *ptr;
            byte length = *(ptr + 1);

            // 找到Type 2 (Motherboard Information)结构
            if (type == 0x02 && length >= 8)
            {
                // Byte 7 of a Type 2 structure is a 1-based index into its string set, and 0 means
                // it has no serial string.
                byte serialNumberOffset = *(ptr + 7);
                if (serialNumberOffset > 0)
                {
                    // 字符串区域从结构长度后开始
                    byte* stringPtr = ptr + length;
                    int currentString = 1;

                    // 遍历字符串直到找到匹配的序列号字符串
                    while (stringPtr < end && currentString < serialNumberOffset)
                    {
                        // 跳到下一个字符串
                        while (stringPtr < end && *stringPtr != 0)
                            stringPtr++;
                        // Steps past the terminating zero, so index 3 means strings 1 and 2 are
                        // skipped.
                        stringPtr++;
                        currentString++;
                    }

                    if (currentString == serialNumberOffset && stringPtr < end)
                    {
                        // 找到字符串末尾
                        byte* strEnd = stringPtr;
                        while (strEnd < end && *strEnd != 0)
                            strEnd++;

                        int strLength = (int)(strEnd - stringPtr);
                        if (strLength > 0)
                        {
                            return new string((sbyte*)stringPtr, 0, strLength, Encoding.ASCII);
                        }
                    }
                }
            }

            // 跳过当前结构到下一个结构
            ptr += length;

            // 结构间用双null结束，跳过
            while (ptr < end - 1 && (*ptr != 0 || *(ptr + 1) != 0))
                ptr++;
            // Lands just after the double zero, on the next structure's type byte.
            ptr += 2;
        }

        // Returned when no Type 2 structure yields a non-empty serial string.
        return "N/A";
    }
}
