using System.Text.Json;

namespace ZalveLix
{
    /// <summary>The server's answer: status (0 is success), msg and the data, read by path.</summary>
    public class ApiResult
    {
        public int status { get; set; }

        public string msg { get; set; }

        public string msg_error { get; set; }

        public string code { get; set; }

        bool? successFlag;

        /// <summary>The "success" flag of the file center; other servers only send status.</summary>
        public bool success { get => successFlag ?? IsSuccess; set => successFlag = value; }

        public string type { get; set; }

        public JsonElement data { get; set; }

        public bool IsSuccess => status == 0;

        /// <summary>"data" is the data itself; any other path is read inside the data.</summary>
        public T As<T>(string path) => path == "data" ? data.Json<T>() : data.As<T>(path);

        public bool State(params string[] words) => msg != null && words.Any(msg.Contains);
    }

    public interface IApiResult<T>
    {
        int status { get; }

        string msg { get; }

        bool IsSuccess { get; }

        T As();
    }

    /// <summary>An answer whose data is a T.</summary>
    public class ApiResult<T> : ApiResult, IApiResult<T>
    {
        public T As() => data.Json<T>();
    }

    /// <summary>Reads a value by path from an item of an untyped list (a JsonElement).</summary>
    public static class IApiResultEx
    {
        public static T As<T>(object obj, string path) => obj switch
        {
            null => default,
            JsonElement e => e.As<T>(path),
            _ => JsonSerializer.SerializeToElement(obj, obj.GetType(), JsonExtends.Options).As<T>(path)
        };
    }
}
