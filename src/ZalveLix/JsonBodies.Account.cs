// 账号和通知页面的匿名请求体，沿用反编译器给的类名
#pragma warning disable CS8981

/// <summary>{ sessionId }：微信/QQ 登录轮询</summary>
internal sealed class ab<T>(T sessionId)
{
    public T sessionId { get; } = sessionId;
}

/// <summary>{ ids }：要删除的通知消息</summary>
internal sealed class bn<T>(T ids)
{
    public T ids { get; } = ids;
}

/// <summary>{ password }：校验旧密码</summary>
internal sealed class cz<T>(T password)
{
    public T password { get; } = password;
}

/// <summary>{ oldPassword, newPassword }：修改密码</summary>
internal sealed class cw<T1, T2>(T1 oldPassword, T2 newPassword)
{
    public T1 oldPassword { get; } = oldPassword;
    public T2 newPassword { get; } = newPassword;
}

/// <summary>{ type, phone }：获取验证码</summary>
internal sealed class dc<T1, T2>(T1 type, T2 phone)
{
    public T1 type { get; } = type;
    public T2 phone { get; } = phone;
}

/// <summary>{ type, phone, code }：校验验证码</summary>
internal sealed class dd<T1, T2, T3>(T1 type, T2 phone, T3 code)
{
    public T1 type { get; } = type;
    public T2 phone { get; } = phone;
    public T3 code { get; } = code;
}

/// <summary>{ type, newEmail, code }：校验邮箱验证码</summary>
internal sealed class de<T1, T2, T3>(T1 type, T2 newEmail, T3 code)
{
    public T1 type { get; } = type;
    public T2 newEmail { get; } = newEmail;
    public T3 code { get; } = code;
}

/// <summary>{ account, type }：通知用户手机号或邮箱已更换</summary>
internal sealed class df<T1, T2>(T1 account, T2 type)
{
    public T1 account { get; } = account;
    public T2 type { get; } = type;
}

/// <summary>{ type, newPhone, code }：游客绑定手机号</summary>
internal sealed class dg<T1, T2, T3>(T1 type, T2 newPhone, T3 code)
{
    public T1 type { get; } = type;
    public T2 newPhone { get; } = newPhone;
    public T3 code { get; } = code;
}
