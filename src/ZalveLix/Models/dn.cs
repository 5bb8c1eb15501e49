namespace ZalveLix.Models
{
    /// <summary>更换设备接口（ApiUri.ChangePhone）的请求体：手机ID和三个可选的设备字段</summary>
    public record dn<T1, T2, T3, T4>(T1 id, T2 brand, T3 model, T4 imei);
}
