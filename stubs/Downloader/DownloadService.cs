// 替代 NuGet 包 "Downloader"（bezzad）：基于 HttpClient 的 DownloadService，并行下载分段
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Downloader
{
    /// <summary>
    /// Only these three options exist here. The Downloader package's configuration also covers
    /// retries, timeouts and speed limits, and this stub has none of them.
    /// </summary>
    public class DownloadConfiguration
    {
        public int ChunkCount { get; set; } = 1;
        public bool ParallelDownload { get; set; }
        public int BufferBlockSize { get; set; } = 8 * 1024;
    }

    /// <summary>
    /// This stub carries only the received and total byte counts. The package's event args also
    /// give the progress percentage and the download speed.
    /// </summary>
    public class DownloadProgressChangedEventArgs : EventArgs
    {
        public DownloadProgressChangedEventArgs(long receivedBytesSize, long totalBytesToReceive)
        {
            ReceivedBytesSize = receivedBytesSize;
            TotalBytesToReceive = totalBytesToReceive;
        }

        public long ReceivedBytesSize { get; }
        public long TotalBytesToReceive { get; }
    }

    public class DownloadService
    {
        private static readonly HttpClient client = new();
        private readonly DownloadConfiguration config;
        private long received;

        public DownloadService(DownloadConfiguration config)
        {
            this.config = config ?? new DownloadConfiguration();
        }

        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<AsyncCompletedEventArgs> DownloadFileCompleted;

        public async Task DownloadFileTaskAsync(string address, string fileName, CancellationToken cancellationToken = default)
        {
            Exception error = null;
            var cancelled = false;
            received = 0;
            try
            {
                long total;
                bool ranges;
                using (var head = new HttpRequestMessage(HttpMethod.Head, address))
                using (var response = await client.SendAsync(head, cancellationToken))
                {
                    response.EnsureSuccessStatusCode();
                    total = response.Content.Headers.ContentLength ?? -1;
                    ranges = response.Headers.AcceptRanges.Contains("bytes");
                }

                var chunks = total > 0 && ranges ? Math.Max(1, config.ChunkCount) : 1;
                using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    if (total > 0)
                        file.SetLength(total);
                }

                var size = chunks == 1 ? total : (total + chunks - 1) / chunks;
                var tasks = new List<Task>();
                for (int i = 0; i < chunks; i++)
                {
                    long from = i * size;
                    long to = chunks == 1 ? -1 : Math.Min(total, from + size) - 1;
                    var task = DownloadChunkAsync(address, fileName, from, to, total, cancellationToken);
                    if (config.ParallelDownload)
                        tasks.Add(task);
                    else
                        await task;
                }
                await Task.WhenAll(tasks);
            }
            catch (OperationCanceledException)
            {
                cancelled = true;
            }
            catch (Exception ex)
            {
                error = ex;
            }
            DownloadFileCompleted?.Invoke(this, new AsyncCompletedEventArgs(error, cancelled, null));
        }

        private async Task DownloadChunkAsync(string address, string fileName, long from, long to, long total, CancellationToken cancellationToken)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, address);
            if (to >= 0)
                request.Headers.Range = new RangeHeaderValue(from, to);
            using var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();
            using var source = await response.Content.ReadAsStreamAsync(cancellationToken);
            using var file = new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            file.Seek(from, SeekOrigin.Begin);
            var buffer = new byte[Math.Max(1024, config.BufferBlockSize)];
            int read;
            while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
            {
                await file.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
                var now = Interlocked.Add(ref received, read);
                DownloadProgressChanged?.Invoke(this, new DownloadProgressChangedEventArgs(now, total > 0 ? total : now));
            }
        }
    }
}
