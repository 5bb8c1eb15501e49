/*
 * Reads the SSID of the connected wireless network by running netsh, once at construction and
 * again on each LoadWifi call. The static checks query the machine's adapters anew on every
 * access.
 */
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;

namespace ZalveLix.Common
{
    /// <summary>
    /// 本机当前连接的无线网络
    /// </summary>
    public class VWifi
    {
        public VWifi()
        {
            LoadWifi();
        }

        public string SSID { get; private set; } = "";

        /// <summary>
        /// 有无线网卡
        /// </summary>
        public static bool IsWifiNetworkAvailable => NetworkInterface.GetAllNetworkInterfaces().Any(x => x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);

        /// <summary>
        /// 无线网卡已连接
        /// </summary>
        public static bool IsWifiNetworkConnected => NetworkInterface.GetAllNetworkInterfaces().Any(x => x.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && x.OperationalStatus == OperationalStatus.Up);

        /// <summary>
        /// 读取当前 SSID（netsh wlan show interfaces）
        /// </summary>
        public void LoadWifi()
        {
            try
            {
                using var p = Process.Start(new ProcessStartInfo("netsh", "wlan show interfaces")
                {
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                });
                // Reading the whole output before waiting avoids blocking on a full output pipe.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // The first trimmed line that starts with SSID and contains a colon wins. For
                // "SSID : Office" the text after the first colon, "Office", becomes SSID; no match
                // gives an empty string.
                var line = output.Split('\n').Select(x => x.Trim()).FirstOrDefault(x => x.StartsWith("SSID") && !x.StartsWith("SSID BSSID") && x.Contains(':'));
                SSID = line == null ? "" : line[(line.IndexOf(':') + 1)..].Trim();
            }
            catch (Exception ex)
            {
                // Any failure is logged and leaves SSID empty rather than throwing.
                Serilog.Log.Error(ex, "VWifi.LoadWifi");
                SSID = "";
            }
        }
    }
}
