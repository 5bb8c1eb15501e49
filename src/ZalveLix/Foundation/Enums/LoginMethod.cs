namespace ZalveLix.Foundation.Enums
{
    /// <summary>How the user logged in.</summary>
    public enum LoginMethod
    {
        Account,
        Phone,
        WeChart,
        QQ,
        Visitor
    }
}
