namespace ZalveLix.Models
{
    /// <summary>Request body of the change-device call (ApiUri.ChangePhone): the phone id and three optional device fields.</summary>
    public record dn<T1, T2, T3, T4>(T1 id, T2 brand, T3 model, T4 imei);
}
