namespace ZalveLix.Foundation
{
    /// <summary>Short names for writing to the program's log (Serilog).</summary>
    public static class Logger
    {
        public static void Info(string message) => Serilog.Log.Information(message);
    }
}
