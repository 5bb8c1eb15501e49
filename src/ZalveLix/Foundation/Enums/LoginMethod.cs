/*
 * Ways a user can sign in, including as a visitor.
 */
namespace ZalveLix.Foundation.Enums
{
    /// <summary>登录方式</summary>
    public enum LoginMethod
    {
        Account,
        Phone,
        WeChart,
        QQ,
        Visitor
    }
}
