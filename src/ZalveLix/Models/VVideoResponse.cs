/*
 * Generic envelope for the phone business websocket. The type string tells the reader which T to
 * use for data.
 */
namespace ZalveLix.Models
{
    /// <summary>手机业务 websocket 的消息：类型和数据</summary>
    public class VVideoResponse<T>
    {
        public string type { get; set; }

        public T data { get; set; }
    }
}
