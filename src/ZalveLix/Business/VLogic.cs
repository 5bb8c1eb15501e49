/*
 * Shared helpers for every VLogic part. Query builds query strings, and Get, Post, Put and Delete
 * send JSON with the main authorization header and parse ApiResult replies. Server time is read
 * here, with local time as the fallback.
 */
using System.Text.Json;

namespace ZalveLix.Business
{
    /// <summary>各功能调用云手机服务器的接口，每个端点一个</summary>
    public static partial class VLogic
    {
        static Dictionary<string, string> Auth => V.AuthorizationHeader;

        /// <summary>
        /// Joins with &amp; when the URL already has a query, skips null values and escapes each
        /// value. For example, Query("/a?x=1", ("n", "a b"), ("m", null)) gives /a?x=1&amp;n=a%20b.
        /// </summary>
        static string Query(string url, params (string name, object value)[] args) =>
            url + (url.Contains('?') ? "&" : "?") + string.Join("&", args.Where(a => a.value != null).Select(a => $"{a.name}={Uri.EscapeDataString(a.value.ToString())}"));

        static Task<ApiResult> Get(string url) => Http.GetAsync<ApiResult>(url, Auth);

        static Task<ApiResult<T>> Get<T>(string url) => Http.GetAsync<ApiResult<T>>(url, Auth);

        /// <summary>
        /// A null body is sent as null rather than as serialized JSON.
        /// </summary>
        static Task<ApiResult> Post(string url, object body = null) => Http.PostAsync<ApiResult>(url, body?.Json(), Auth);

        static Task<ApiResult<T>> Post<T>(string url, object body = null) => Http.PostAsync<ApiResult<T>>(url, body?.Json(), Auth);

        /// <summary>
        /// Put and Delete parse the raw response text into ApiResult themselves.
        /// </summary>
        static async Task<ApiResult> Put(string url, object body) => (await Http.PutAsync(url, body.Json(), Auth)).Json<ApiResult>();

        static async Task<ApiResult> Delete(string url, object body) => (await Http.DeleteAsync(url, body.Json(), Auth)).Json<ApiResult>();

        public static string FileCenterDirectUrl(string fileId) => Query(ApiUri.FileCenterDirectDownload, ("fileId", fileId));

        /// <summary>
        /// Returns the same string as FileCenterDirectUrl.
        /// </summary>
        public static string FileCenterDirectUri(string fileId) => FileCenterDirectUrl(fileId);

        public static Task<DateTime> GetServerSystemTime() => SystemTime(ApiUri.GetServerSystemTime);

        public static Task<DateTime> GetServerSystemTime2() => SystemTime(ApiUri.GetSystemTime);

        /// <summary>服务器时间（日期文本或 1970 年起的毫秒数），无应答时用本地时间</summary>
        static async Task<DateTime> SystemTime(string url)
        {
            var api = await Get(url);
            if (api?.IsSuccess != true) return DateTime.Now;
            // A numeric data value is read as Unix milliseconds and converted to local time.
            if (api.data.ValueKind == JsonValueKind.Number)
                return DateTimeOffset.FromUnixTimeMilliseconds(api.data.GetInt64()).LocalDateTime;
            // Otherwise data is parsed as date text; text that cannot be parsed falls back to
            // local time.
            return DateTime.TryParse(api.As<string>("data"), out var time) ? time : DateTime.Now;
        }
    }
}
