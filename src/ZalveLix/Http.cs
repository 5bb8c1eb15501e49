/*
 * Wraps Flurl requests in static helpers that all lead into ResponseAsync. ResponseAsync adds
 * headers and an optional byte Range, sends the request, and turns network exceptions into a
 * logged null. Text helpers read the body as a string whatever the status code. Typed helpers then
 * parse that string with the shared JsonExtends options. Download helpers hand back streams only
 * for 2xx responses. A 401 leaves every helper as LogoutException because it is thrown outside the
 * catch.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Flurl.Http;
using Flurl.Http.Content;
using Serilog;

namespace ZalveLix
{
    /// <summary>经 Flurl 调用服务器：正文为文本或类型、流和字节范围；网络失败时返回 null</summary>
    public static class Http
    {
        public static Task<string> GetAsync(string url, Dictionary<string, string> headers = null) => SendAsync(HttpMethod.Get, url, null, headers);

        /// <summary>
        /// A null body from a failed request becomes default(T), because Json&lt;T&gt; returns
        /// default for a blank string.
        /// </summary>
        public static async Task<T> GetAsync<T>(string url, Dictionary<string, string> headers = null) => (await GetAsync(url, headers)).Json<T>();

        public static Task<string> PostAsync(string url, string body = null, Dictionary<string, string> headers = null) => SendAsync(HttpMethod.Post, url, Json(body), headers);

        public static async Task<T> PostAsync<T>(string url, string body = null, Dictionary<string, string> headers = null) => (await PostAsync(url, body, headers)).Json<T>();

        public static Task<string> PutAsync(string url, string body, Dictionary<string, string> headers = null) => SendAsync(HttpMethod.Put, url, Json(body), headers);

        public static Task<string> PutAsync(string url, HttpContent content, Dictionary<string, string> headers = null) => SendAsync(HttpMethod.Put, url, content, headers);

        public static Task<string> DeleteAsync(string url, string body, Dictionary<string, string> headers = null) => SendAsync(HttpMethod.Delete, url, Json(body), headers);

        public static Task<string> PostFormAsync(string url, HttpContent form, Dictionary<string, string> headers = null) => SendAsync(HttpMethod.Post, url, form, headers);

        /// <summary>下载到临时文件，返回从头读的文件流（关闭时删除）</summary>
        public static async Task<FileStream> DownloadAsStreamAsync(string url, HttpMethod method = null, string body = null, Dictionary<string, string> headers = null)
        {
            // The response is disposed when the method returns, so the body has to be copied to
            // disk before that.
            using var response = await ResponseAsync(method ?? HttpMethod.Get, url, Json(body), headers, null, null);
            if (response is not { ResponseMessage.IsSuccessStatusCode: true }) return null;
            // DeleteOnClose removes the temp file when the caller disposes the returned stream;
            // FileShare.Read lets others read the file meanwhile.
            var file = new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.Read, 4096, FileOptions.DeleteOnClose);
            await using (var stream = await response.GetStreamAsync())
                await stream.CopyToAsync(file);
            // Rewinds so the caller starts at the first downloaded byte and not at the end where
            // the copy stopped.
            file.Position = 0;
            return file;
        }

        /// <summary>bytes from..to 的 Content-Range（其 Length 为总大小）</summary>
        public static async Task<ContentRangeHeaderValue> GetRangeAsync(string url, long from, long to, Dictionary<string, string> headers = null)
        {
            // The status is not checked; a reply with no Content-Range header, such as a plain
            // 200, also gives null.
            using var response = (await ResponseAsync(HttpMethod.Get, url, null, headers, from, to))?.ResponseMessage;
            return response?.Content.Headers.ContentRange;
        }

        public static async Task<(Stream, ContentRangeHeaderValue)?> DownloadStreamRangeAsync(string url, long from, long to, Dictionary<string, string> headers = null)
        {
            // The response is not disposed here because the returned stream reads from it, so
            // closing that stream is the caller's job.
            var response = await ResponseAsync(HttpMethod.Get, url, null, headers, from, to);
            if (response is not { ResponseMessage.IsSuccessStatusCode: true }) return null;
            return (await response.GetStreamAsync(), response.ResponseMessage.Content.Headers.ContentRange);
        }

        /// <summary>
        /// A null body means no content at all, which lets GET-style calls share the same helpers.
        /// </summary>
        static HttpContent Json(string body) => body == null ? null : new CapturedStringContent(body, "application/json; charset=UTF-8");

        static async Task<string> SendAsync(HttpMethod method, string url, HttpContent content, Dictionary<string, string> headers)
        {
            var response = await ResponseAsync(method, url, content, headers, null, null);
            // Non-2xx bodies come back as text too, because AllowAnyHttpStatus stops Flurl from
            // throwing on them.
            return response == null ? null : await response.GetStringAsync();
        }

        static async Task<IFlurlResponse> ResponseAsync(HttpMethod method, string url, HttpContent content, Dictionary<string, string> headers, long? from, long? to)
        {
            IFlurlResponse response;
            try
            {
                var request = new FlurlRequest(url).AllowAnyHttpStatus();
                foreach (var (name, value) in headers ?? [])
                    request.WithHeader(name, value);
                // Produces bytes=from-to with both ends inclusive: from 0 to 1023 asks for the
                // first 1024 bytes, and a null to leaves the end open, as in bytes=5-.
                if (from != null)
                    request.WithHeader("Range", $"bytes={from}-{to}");
                // ResponseHeadersRead returns as soon as headers arrive, so bodies can be streamed
                // instead of buffered in memory.
                response = await request.SendAsync(method, content, HttpCompletionOption.ResponseHeadersRead);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Http {0} {1}", method, url);
                return null;
            }
            if (response.StatusCode == 401) throw new LogoutException();
            return response;
        }
    }
}
