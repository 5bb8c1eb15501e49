namespace ZalveLix
{
    /// <summary>Build constants: a file server apart from the API server (empty: the API server serves files).</summary>
    public static class VConst
    {
        public static readonly string FileServer = "";
    }
}
