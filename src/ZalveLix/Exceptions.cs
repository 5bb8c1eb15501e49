namespace ZalveLix
{
    /// <summary>服务器不再接受会话（HTTP 401），需重新登录</summary>
    public class LogoutException(string message = "登录已失效，请重新登录") : Exception(message);

    /// <summary>账号已冻结</summary>
    public class FreezeAccountException(string message) : Exception(message);

    /// <summary>账号已注销</summary>
    public class AccountCancellationException(string message) : Exception(message);
}
