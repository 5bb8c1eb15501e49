namespace ZalveLix
{
    /// <summary>编译常量：与 API 服务器分开的文件服务器（为空时由 API 服务器提供文件）</summary>
    public static class VConst
    {
        public static readonly string FileServer = "";
    }
}
