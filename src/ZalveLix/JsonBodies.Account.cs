// The anonymous request bodies of the account and notice pages, under the names the decompiler gave them.
#pragma warning disable CS8981

/// <summary>{ sessionId }: WeChat/QQ login polling.</summary>
internal sealed class ab<T>(T sessionId)
{
    public T sessionId { get; } = sessionId;
}

/// <summary>{ ids }: notice messages to delete.</summary>
internal sealed class bn<T>(T ids)
{
    public T ids { get; } = ids;
}

/// <summary>{ password }: the old password to check.</summary>
internal sealed class cz<T>(T password)
{
    public T password { get; } = password;
}

/// <summary>{ oldPassword, newPassword }: password change.</summary>
internal sealed class cw<T1, T2>(T1 oldPassword, T2 newPassword)
{
    public T1 oldPassword { get; } = oldPassword;
    public T2 newPassword { get; } = newPassword;
}

/// <summary>{ type, phone }: verification code request.</summary>
internal sealed class dc<T1, T2>(T1 type, T2 phone)
{
    public T1 type { get; } = type;
    public T2 phone { get; } = phone;
}

/// <summary>{ type, phone, code }: verification code check.</summary>
internal sealed class dd<T1, T2, T3>(T1 type, T2 phone, T3 code)
{
    public T1 type { get; } = type;
    public T2 phone { get; } = phone;
    public T3 code { get; } = code;
}

/// <summary>{ type, newEmail, code }: email code check.</summary>
internal sealed class de<T1, T2, T3>(T1 type, T2 newEmail, T3 code)
{
    public T1 type { get; } = type;
    public T2 newEmail { get; } = newEmail;
    public T3 code { get; } = code;
}

/// <summary>{ account, type }: tells the user that the phone or email changed.</summary>
internal sealed class df<T1, T2>(T1 account, T2 type)
{
    public T1 account { get; } = account;
    public T2 type { get; } = type;
}

/// <summary>{ type, newPhone, code }: a visitor binds a phone.</summary>
internal sealed class dg<T1, T2, T3>(T1 type, T2 newPhone, T3 code)
{
    public T1 type { get; } = type;
    public T2 newPhone { get; } = newPhone;
    public T3 code { get; } = code;
}
