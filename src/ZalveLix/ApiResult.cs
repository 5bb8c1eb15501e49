/*
 * Wraps each server reply: status 0 means success, msg carries text, and the untyped JSON data
 * field is read either whole or by a path inside it. ApiResult<T> adds a typed read of the whole
 * data, and IApiResultEx applies the same path reads to list items, whether they are JsonElement
 * or any other object.
 */
using System.Text.Json;

namespace ZalveLix
{
    /// <summary>服务器应答：status（0 为成功）、msg 和按路径读取的 data</summary>
    public class ApiResult
    {
        public int status { get; set; }

        public string msg { get; set; }

        public string msg_error { get; set; }

        public string code { get; set; }

        /// <summary>
        /// Stays null until a reply or caller sets success. The success getter then falls back to
        /// IsSuccess, so a reply with only status 0 still reads as successful.
        /// </summary>
        bool? successFlag;

        /// <summary>文件中心的 success 标志，其他服务器只发 status</summary>
        public bool success { get => successFlag ?? IsSuccess; set => successFlag = value; }

        public string type { get; set; }

        public JsonElement data { get; set; }

        public bool IsSuccess => status == 0;

        /// <summary>"data" 即数据本身，其他路径在 data 内读取</summary>
        public T As<T>(string path) => path == "data" ? data.Json<T>() : data.As<T>(path);

        /// <summary>
        /// True when msg contains any of the given words. A null msg gives false without testing
        /// any word.
        /// </summary>
        public bool State(params string[] words) => msg != null && words.Any(msg.Contains);
    }

    public interface IApiResult<T>
    {
        int status { get; }

        string msg { get; }

        bool IsSuccess { get; }

        T As();
    }

    public class ApiResult<T> : ApiResult, IApiResult<T>
    {
        public T As() => data.Json<T>();
    }

    /// <summary>从无类型列表的项（JsonElement）中按路径读取值</summary>
    public static class IApiResultEx
    {
        /// <summary>
        /// A null object yields default(T). Any other object that is not a JsonElement is first
        /// serialized with JsonExtends.Options, so the same path syntax works on it.
        /// </summary>
        public static T As<T>(object obj, string path) => obj switch
        {
            null => default,
            JsonElement e => e.As<T>(path),
            _ => JsonSerializer.SerializeToElement(obj, obj.GetType(), JsonExtends.Options).As<T>(path)
        };
    }
}
