/*
 * Opens a URL or file path through the Windows shell, so the default handler for its type runs;
 * every failure is logged and never thrown.
 */
using System.Diagnostics;

namespace ZalveLix.Foundation
{
    /// <summary>用系统外壳打开网址或文件</summary>
    public static class WindowsShell
    {
        public static void Start(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "WindowsShell Start {url}", url);
            }
        }
    }
}
