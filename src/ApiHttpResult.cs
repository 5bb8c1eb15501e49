using ZalveLix;

/// <summary>
/// Each property returns a new ApiResult per read, so changing one never affects later reads.
/// </summary>
public static class HttpResult
{
    /// <summary>
    /// 默认值
    /// </summary>
    public static ApiResult Error => new ApiResult
    {
        msg = null,
        status = -999999
    };

    /// <summary>
    /// 请求网址不存在
    /// </summary>
    public static ApiResult NotFound => new ApiResult
    {
        msg = "未知错误",
        status = 404
    };

    /// <summary>
    /// 服务器出错
    /// </summary>
    public static ApiResult ServerError => new ApiResult
    {
        msg = "网络异常,请稍后重试!",
        status = 500
    };

    /// <summary>
    /// 网络异常
    /// </summary>
    public static ApiResult NetworkError => new ApiResult
    {
        msg = "网络异常",
        status = 40
    };

    /// <summary>
    /// 网络超时
    /// </summary>
    public static ApiResult NetworkTimeout => new ApiResult
    {
        msg = "网络繁忙\n请稍后重试",
        status = 50
    };

    /// <summary>
    /// 网络异常<无联网>
    /// </summary>
    public static ApiResult NotNetwork => new ApiResult
    {
        msg = "无网络连接,请检测你的网络是否正常!",
        status = 41
    };

    /// <summary>
    /// 设置结果<报错>
    /// </summary>
    public static ApiResult SetError(this ApiResult api, string error)
    {
        if (api != null)
        {
            api.msg_error = error;
        }

        // Null api is skipped; the caller always gets a fresh object with status -1, not api.
        return new ApiResult
        {
            status = -1,
            msg = error,
            msg_error = error
        };
    }

    public static ApiResult SetMsg(this ApiResult api, string msg)
    {
        if (api != null)
        {
            api.msg = msg;
        }

        // As in SetError, api gets only msg; the new result holds msg in both fields.
        return new ApiResult
        {
            status = -1,
            msg = msg,
            msg_error = msg
        };
    }
}
