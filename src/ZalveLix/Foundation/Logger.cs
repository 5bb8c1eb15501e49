/*
 * Writes an information-level message to the global Serilog logger.
 */
namespace ZalveLix.Foundation
{
    /// <summary>写程序日志（Serilog）</summary>
    public static class Logger
    {
        public static void Info(string message) => Serilog.Log.Information(message);
    }
}
