/*
 * Reads package metadata from an APK file through a native parser that returns a pointer to UTF-8
 * JSON and its length. The bytes are copied out, the native buffer is freed, and the JSON is
 * deserialized into APKInfo. The Base64 icon is decoded into iconData, and WebP icons are first
 * passed to V.ConvertWebPToPng. Failures never throw: each one comes back as an APKInfo with its
 * error text set.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Windows.Controls;

namespace ZalveLix.Foundation
{
    /// <summary>
    /// APK 解析封装类
    /// </summary>
    class VApkParser
    {
        /// <summary>
        /// 解析 APK 文件
        /// </summary>
        /// <param name="apkPath">APK 文件路径</param>
        /// <returns>APK 信息对象</returns>
        public static APKInfo GetApkInfo(string apkPath)
        {
            try
            {
                // 将路径转为 UTF8 字节数组
                byte[] pathBytes = Encoding.UTF8.GetBytes(apkPath);

                // 调用 DLL 返回指针
                IntPtr resultPtr = ParseAPK(pathBytes, pathBytes.Length, out int length);

                if (resultPtr == IntPtr.Zero)
                {
                    return new APKInfo { error = "DLL调用失败" };
                }

                // 读取返回内容
                byte[] jsonBytes = new byte[length];
                System.Runtime.InteropServices.Marshal.Copy(resultPtr, jsonBytes, 0, length);

                // 释放 C++ 分配的内存
                System.Runtime.InteropServices.Marshal.FreeHGlobal(resultPtr);

                // 转换为字符串并反序列化为对象
                string jsonString = Encoding.UTF8.GetString(jsonBytes);
                if (string.IsNullOrWhiteSpace(jsonString))
                {
                    return new APKInfo { error = "返回数据为空" };
                }

                APKInfo? apkInfo = JsonSerializer.Deserialize<APKInfo>(jsonString);

                // A result with no iconPath counts as empty even when its other fields are filled.
                if (apkInfo == null || string.IsNullOrWhiteSpace(apkInfo.iconPath))
                {
                    return new APKInfo { error = "返回数据为空" };
                }

                // The extension check ignores case: an iconPath ending in ".WEBP" is lowered to
                // ".webp" and goes through conversion.
                if (System.IO.Path.GetExtension(apkInfo.iconPath).ToLower() == ".webp")
                {
                    apkInfo.iconData = V.ConvertWebPToPng(Convert.FromBase64String(apkInfo.iconBase64));
                }
                else if (!string.IsNullOrWhiteSpace(apkInfo.iconBase64))
                {
                    apkInfo.iconData = Convert.FromBase64String(apkInfo.iconBase64);
                }

                return apkInfo ?? new APKInfo { error = "JSON反序列化失败" };
            }
            catch (Exception ex)
            {
                // This turns failures such as invalid JSON, invalid Base64, or a missing native
                // library into an error message.
                return new APKInfo { error = $"调用异常: {ex.Message}" };
            }
        }

        /// <summary>
        /// 应用信息类
        /// </summary>
        public class APKInfo
        {
            /// <summary>
            /// By default System.Text.Json matches these names to JSON keys case-sensitively, so
            /// they must equal the keys the parser emits.
            /// </summary>
            public string appName { get; set; } = "";
            public string versionName { get; set; } = "";
            public string versionCode { get; set; } = "";
            public string packageName { get; set; } = "";
            public string iconPath { get; set; } = "";
            public string iconBase64 { get; set; } = "";
            public string error { get; set; } = "";
            public byte[] iconData { get; set; } = Array.Empty<byte>();
        }

        [System.Runtime.InteropServices.DllImport("csapk.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ParseAPK")]
        private static extern IntPtr ParseAPK(byte[] apkPathBytes, int length, out int len);
    }
}
