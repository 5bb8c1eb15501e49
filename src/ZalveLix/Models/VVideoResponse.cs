namespace ZalveLix.Models
{
    /// <summary>A message of the phone's business websocket: its type and its data.</summary>
    public class VVideoResponse<T>
    {
        public string type { get; set; }

        public T data { get; set; }
    }
}
