namespace ZalveLix
{
    /// <summary>The server no longer accepts the session (HTTP 401): the user must log in again.</summary>
    public class LogoutException(string message = "登录已失效，请重新登录") : Exception(message);

    /// <summary>The account is frozen.</summary>
    public class FreezeAccountException(string message) : Exception(message);

    /// <summary>The account has been cancelled.</summary>
    public class AccountCancellationException(string message) : Exception(message);
}
