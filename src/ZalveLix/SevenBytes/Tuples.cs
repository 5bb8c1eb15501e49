namespace ZalveLix.SevenBytes
{
    /// <summary>
    /// 两项的消息参数
    /// </summary>
    public record dj<T1, T2>(T1 Item1, T2 Item2);

    /// <summary>
    /// 三项的消息参数
    /// </summary>
    public record dk<T1, T2, T3>(T1 Item1, T2 Item2, T3 Item3);
}
