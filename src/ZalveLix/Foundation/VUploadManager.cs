/*
 * Queues file uploads and runs them in the background along three paths: chunked HTTP POST with
 * Content-Range, a file-center multipart block protocol, and Tencent COS through VTencentCos. The
 * add methods validate the file, store a Queued UploadTask in _tasks and arm a 500 ms timer. Each
 * timer tick counts InProgress tasks, starts queued ones up to the concurrency limit, and stops
 * the timer once nothing is queued or running. Workers report through each task's
 * OnProgressChanged, OnCompleted and OnError callbacks and re-arm the timer when they finish.
 * Pause, cancel and resume act only through the task's Status and its CancellationTokenSource.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Diagnostics;
using ZalveLix.Models;
using COSXML;
using COSXML.Transfer;

namespace ZalveLix.Foundation;

/// <summary>
/// 文件上传管理器
/// </summary>
public class VUploadManager : IDisposable
{
    /// <summary>
    /// Every task keyed by a GUID string, kept until RemoveTask, CleanupCompletedTasks or Dispose;
    /// the timer rescans Values each tick, so Status is the only scheduling state.
    /// </summary>
    private readonly ConcurrentDictionary<string, UploadTask> _tasks = new();
    /// <summary>
    /// Tasks whose options share the same key reuse one VTencentCos; cleared on Dispose.
    /// </summary>
    private readonly ConcurrentDictionary<string, VTencentCos> _tencentCosClients = new();
    /// <summary>
    /// Shared by the standard and file-center paths; the timeout applies per request, which here
    /// means per chunk, and defaults to 30 minutes.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly int _maxConcurrentUploads;
    /// <summary>
    /// Serialises timer Change calls and the body of the timer callback; Monitor is reentrant, so
    /// the callback can call StopQueueProcessing while holding it.
    /// </summary>
    private readonly object _syncLock = new();
    private Timer _queueTimer;
    private bool _isDisposed;

    public VUploadManager(int maxConcurrentUploads = 4, TimeSpan? timeout = null)
    {
        // Not checked: with zero or less no queued task is ever started, and the timer keeps
        // ticking while any are queued.
        _maxConcurrentUploads = maxConcurrentUploads;
        _httpClient = new HttpClient 
        { 
            Timeout = timeout ?? TimeSpan.FromMinutes(30)
        };
        // Created disarmed; only StartQueueProcessing sets it running.
        _queueTimer = new Timer(ProcessQueueTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
    }

    /// <summary>
    /// 添加新的上传任务
    /// </summary>
    public UploadTask AddUploadTask(string filePath, string uploadUrl, Dictionary<string, string> headers = null)
    {
        // Headers are sent on every chunk request; null becomes an empty dictionary.
        return AddUploadTaskInternal(filePath, uploadUrl, UploadServerType.Standard, headers);
    }

    /// <summary>
    /// 添加新的文件中心上传任务
    /// </summary>
    public UploadTask AddFileCenterUploadTask(string filePath, string uploadUrl, FileCenterUploadOptions options)
    {
        // Starts from a new dictionary filled from V.AuthorizationHeader and adds the md5 value,
        // so the source's entries are left unchanged.
        var headers = new Dictionary<string, string>(V.AuthorizationHeader)
        {
            ["md5"] = options.Md5
        };
        var task = AddUploadTaskInternal(filePath, uploadUrl, UploadServerType.FileCenter, headers);
        // UploadFileCenterChunkAsync reads these options for the block form fields and the APK
        // flag.
        task.FileCenterOptions = options;
        return task;
    }
    /// <summary>
    /// 添加新的腾讯云COS上传任务
    /// </summary>
    public UploadTask AddTencentCosUploadTask(string filePath, string cosPath, TencentCosUploadOptions options)
    {
        // Mirrors AddUploadTaskInternal's checks, but TencentCosOptions is set inside the
        // initializer, so the task is complete before it becomes visible to the timer.
        ThrowIfDisposed();
        if (string.IsNullOrEmpty(filePath))
            throw new ArgumentNullException(nameof(filePath));
        if (string.IsNullOrEmpty(cosPath))
            throw new ArgumentNullException(nameof(cosPath));
        if (!File.Exists(filePath))
            throw new FileNotFoundException($"文件未找到: {filePath}");
        var taskId = Guid.NewGuid().ToString();
        var fileInfo = new FileInfo(filePath);
        // UploadUrl holds the COS object key here, not an HTTP URL; UploadTencentCosAsync passes
        // it straight to the COS client.
        var task = new UploadTask
        {
            Id = taskId,
            FilePath = filePath,
            FileName = Path.GetFileName(filePath),
            FileSize = fileInfo.Length,
            UploadUrl = cosPath,
            Status = UploadStatus.Queued,
            Headers = new Dictionary<string, string>(),
            CreatedAt = DateTime.UtcNow,
            UploadServerType = UploadServerType.TencentCos,
            TencentCosOptions = options
        };
        _tasks.TryAdd(taskId, task);
        // Arms the timer with due time 0, so the new task is looked at right away.
        StartQueueProcessing();
        return task;
    }

    /// <summary>
    /// 添加新的上传任务的内部实现
    /// </summary>
    private UploadTask AddUploadTaskInternal(string filePath, string uploadUrl, UploadServerType uploadServerType, Dictionary<string, string> headers = null)
    {
        ThrowIfDisposed();

        if (string.IsNullOrEmpty(filePath))
            throw new ArgumentNullException(nameof(filePath));
        if (string.IsNullOrEmpty(uploadUrl))
            throw new ArgumentNullException(nameof(uploadUrl));
        if (!File.Exists(filePath))
            throw new FileNotFoundException($"文件未找到: {filePath}");

        var taskId = Guid.NewGuid().ToString();
        var fileInfo = new FileInfo(filePath);

        var task = new UploadTask
        {
            Id = taskId,
            FilePath = filePath,
            FileName = Path.GetFileName(filePath),
            FileSize = fileInfo.Length,
            UploadUrl = uploadUrl,
            Status = UploadStatus.Queued,
            Headers = headers ?? new Dictionary<string, string>(),
            CreatedAt = DateTime.UtcNow,
            UploadServerType = uploadServerType
        };

        _tasks.TryAdd(taskId, task);
        StartQueueProcessing();

        return task;
    }

    /// <summary>
    /// 开始处理队列
    /// </summary>
    private void StartQueueProcessing()
    {
        lock (_syncLock)
        {
            // Due time 0 fires at once; calling this while the timer is already running just
            // restarts its schedule.
            _queueTimer.Change(0, 500); // 每500ms检查一次队列
        }
    }

    /// <summary>
    /// 停止处理队列
    /// </summary>
    private void StopQueueProcessing()
    {
        lock (_syncLock)
        {
            _queueTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }
    }

    /// <summary>
    /// 队列处理定时器回调
    /// </summary>
    private void ProcessQueueTimerCallback(object state)
    {
        // Ticks already scheduled when Dispose runs exit here without touching disposed state.
        if (_isDisposed) return;

        // TryEnter instead of lock: if a previous tick still holds the lock, this tick is skipped
        // rather than piling up behind it, and the next tick retries.
        if (Monitor.TryEnter(_syncLock))
        {
            try
            {
                // Slots are counted by status, so a paused or failed task frees its slot
                // immediately, even while its worker is still unwinding.
                var currentUploads = _tasks.Values.Count(t => t.Status == UploadStatus.InProgress);

                if (currentUploads < _maxConcurrentUploads)
                {
                    // With a limit of 4 and 1 running, there are 3 slots, and up to 3 queued tasks
                    // start, taken in dictionary enumeration order, which is not guaranteed to
                    // follow creation order.
                    var slotsAvailable = _maxConcurrentUploads - currentUploads;
                    var pendingTasks = _tasks.Values
                        .Where(t => t.Status == UploadStatus.Queued)
                        .Take(slotsAvailable)
                        .ToList();

                    foreach (var task in pendingTasks)
                    {
                        // Flipped inside the lock before the worker starts, so a later tick cannot
                        // pick the same task twice.
                        task.Status = UploadStatus.InProgress;
                        // Fire-and-forget: each worker handles its own exceptions and re-arms the
                        // timer in its finally.
                        _ = Task.Run(() => ProcessUploadTaskAsync(task));
                    }
                }

                // 如果所有任务都完成了，停止定时器
                if (!_tasks.Values.Any(t => t.Status == UploadStatus.InProgress || t.Status == UploadStatus.Queued))
                {
                    // Add, resume and the end of each worker all start the timer again.
                    StopQueueProcessing();
                }
            }
            finally
            {
                Monitor.Exit(_syncLock);
            }
        }
    }

    /// <summary>
    /// 处理单个上传任务
    /// </summary>
    private async Task ProcessUploadTaskAsync(UploadTask task)
    {
        // Captured once, because ResumeUpload swaps in a new token source; the catch below checks
        // the source this run began with.
        var cts = task.CancellationTokenSource;
        try
        {
            switch (task.UploadServerType)
            {
                case UploadServerType.FileCenter:
                    await UploadFileCenterChunkAsync(task);
                    break;
                case UploadServerType.Standard:
                    await UploadFileInChunksAsync(task);
                    break;
                case UploadServerType.TencentCos:
                    await UploadTencentCosAsync(task);
                    break;
                default:
                    throw new NotSupportedException($"Unsupported upload type: {task.UploadServerType}");
            }
        }
        catch (Exception ex)
        {
            // Pause and cancel surface as exceptions from the token or from ReportCosProgress.
            // They return here without changing Status, so Paused stays resumable and no error
            // event fires.
            if (task.Status == UploadStatus.Paused || cts.IsCancellationRequested) return;
            task.Status = UploadStatus.Failed;
            task.ErrorMessage = ex.Message;
            task.OnError?.Invoke(new UploadErrorEventArgs
            {
                TaskId = task.Id,
                FileName = task.FileName,
                ErrorMessage = ex.Message,
                Exception = ex,
                UploadedBytes = task.UploadedBytes,
                TotalBytes = task.FileSize,
            });
        }
        finally
        {
            // Runs on success, failure and cancel alike, so a freed slot is filled and the stop
            // check runs again.
            StartQueueProcessing();
        }
    }

    /// <summary>
    /// 处理文件中心分块上传 - 支持暂定和进度更新
    /// </summary>
    private async Task UploadFileCenterChunkAsync(UploadTask task)
    {
        var cts = task.CancellationTokenSource;
        if (task.FileCenterOptions == null)
            throw new InvalidOperationException("Missing FileCenter options");

        // The block count is 6 MiB blocks rounded up: 13 MiB gives 2 full blocks plus a remainder,
        // so 3; 12 MiB gives exactly 2. An empty file gives 0, so the loop never runs and no
        // completion or error callback is raised. fileKey "" and uploadId "0" are what block 1
        // sends.
        var fileParams = new FileCenterModel
        {
            fileKey = "",
            uploadId = "0",
            totalSize = task.FileSize,
            totalBlock = task.FileSize % (6 * 1024 * 1024) == 0 ?
                (int)(task.FileSize / (6 * 1024 * 1024)) :
                (int)(task.FileSize / (6 * 1024 * 1024) + 1),
            currentBlock = 1,
            fileFrom = task.FileCenterOptions.FileFrom,
            md5 = task.FileCenterOptions.Md5,
        };

        using var fileStream = new FileStream(task.FilePath, FileMode.Open, FileAccess.Read);
        // One buffer is reused for every block; the MemoryStream below wraps it rather than
        // copying.
        var buffer = new byte[6 * 1024 * 1024];
        long bytesRead = 0;
        var startTime = DateTime.UtcNow;


        // Each run rebuilds fileParams from block 1, so a resumed task re-sends the whole file.
        // The loop itself only exits on cancel; success and failure return from inside.
        while (fileParams.currentBlock <= fileParams.totalBlock && task.Status != UploadStatus.Cancelled)
        {
            if (task.CancellationTokenSource.Token.IsCancellationRequested)
                break;

            // 读取当前块数据
            int currentChunkSize = (fileParams.currentBlock == fileParams.totalBlock)
               ? (int)(task.FileSize - bytesRead)
               : 6 * 1024 * 1024;

            var chunkStopwatch = Stopwatch.StartNew();

            // The block size is 6 MiB except for the last block, which takes FileSize minus
            // bytesRead. bytesRead sums the actual read counts, so a 13 MiB file sends 1 MiB as
            // block 3.
            int currentBytesRead = await fileStream.ReadAsync(buffer.AsMemory(0, currentChunkSize),
                task.CancellationTokenSource.Token);
            bytesRead += currentBytesRead;

            using var httpContent = new MultipartFormDataContent();

            // 添加文件参数
            foreach (var prop in typeof(FileCenterModel).GetProperties())
            {
                // Each public property of FileCenterModel becomes a form field named after the
                // property. Because fileParams is mutated after each block, fileKey, uploadId and
                // currentBlock change per request; a null value is sent as "".
                var value = prop.GetValue(fileParams)?.ToString() ?? "";
                httpContent.Add(new StringContent(value), prop.Name);
            }

            // 添加文件内容
            using var fileContent = new StreamContent(new MemoryStream(buffer, 0, currentBytesRead));
            httpContent.Add(fileContent, "file", task.FileName);

            if (task.FileCenterOptions.IsApk)
                httpContent.Add(new StringContent("apkAnalysis"), "type");

            try
            {

                using var request = new HttpRequestMessage(HttpMethod.Post, task.UploadUrl)
                {
                    Content = httpContent
                };

                // Headers go on the request, not the content. TryAddWithoutValidation lets custom
                // names such as md5 through without format checks.
                foreach (var header in task.Headers)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                var response = await _httpClient.SendAsync(request, task.CancellationTokenSource.Token);
                // A non-2xx status throws into the catch below, which marks the task Failed.
                response.EnsureSuccessStatusCode();

                var responseContent = JsonExtends.Json<ApiResult>(await response.Content.ReadAsStringAsync(task.CancellationTokenSource.Token));
                chunkStopwatch.Stop();

                // Only success == true counts; anything else, including a body that parses to
                // null, throws with the server's msg.
                if (responseContent?.success == true)
                {
                    // For a non-final block the server returns the fileKey and uploadId that must
                    // go with the next block. The final block's response becomes the completion
                    // Result instead of raising a progress event.
                    if (fileParams.currentBlock < fileParams.totalBlock)
                    {
                        // 更新下一块的参数
                        fileParams.fileKey = responseContent.As<string>("fileKey") ?? "";
                        fileParams.uploadId = responseContent.As<string>("uploadId") ?? "0";

                        fileParams.currentBlock++;

                        // 更新进度
                        task.UploadedBytes = bytesRead;
                        task.Progress = (double)bytesRead / task.FileSize;
                        // Speed is bytes over send time: 6 MiB in 2 s is about 3 MiB/s. The
                        // stopwatch stopped right after the response was read.
                        task.CurrentSpeed = currentBytesRead / (chunkStopwatch.ElapsedMilliseconds / 1000.0);

                        task.OnProgressChanged?.Invoke(new UploadProgressEventArgs
                        {
                            BytesUploaded = task.UploadedBytes,
                            TotalBytes = task.FileSize,
                            Progress = task.Progress,
                            UploadSpeed = task.CurrentSpeed
                        });

                        // 速度限制
                        if (task.SpeedLimit > 0)
                        {
                            // The throttle makes each block take at least bytes/limit seconds:
                            // 6,291,456 bytes at 1,048,576 B/s needs 6 s, so a block sent in 2 s
                            // is followed by a 4 s delay.
                            var expectedTime = (double)currentBytesRead / task.SpeedLimit;
                            var actualElapsed = chunkStopwatch.Elapsed.TotalSeconds;
                            if (actualElapsed < expectedTime)
                            {
                                await Task.Delay(
                                    TimeSpan.FromSeconds(expectedTime - actualElapsed),
                                    task.CancellationTokenSource.Token
                                );
                            }
                        }
                    }
                    else
                    {
                        task.Status = UploadStatus.Completed;
                        task.CompletedAt = DateTime.UtcNow;
                        task.OnCompleted?.Invoke(new UploadCompletedEventArgs
                        {
                            TaskId = task.Id,
                            FileName = task.FileName,
                            FileSize = task.FileSize,
                            Duration = task.CompletedAt.Value - startTime,
                            CompletedAt = task.CompletedAt.Value,
                            AverageSpeed = task.FileSize / (task.CompletedAt.Value - startTime).TotalSeconds,
                            Result = responseContent
                        });
                        return;
                    }
                }
                else
                {
                    // 处理API返回的错误
                    throw new Exception("Upload failed: " + (responseContent?.msg ?? "Unknown error"));
                }
            }
            catch (Exception ex)
            {
                // This catch handles send and parse failures itself and returns, so only a
                // ReadAsync failure, which sits outside this try, reaches ProcessUploadTaskAsync's
                // catch.
                if (task.Status == UploadStatus.Paused || cts.IsCancellationRequested) return;
                task.Status = UploadStatus.Failed;
                task.ErrorMessage = ex.Message;
                task.OnError?.Invoke(new UploadErrorEventArgs
                {
                    TaskId = task.Id,
                    FileName = task.FileName,
                    ErrorMessage = ex.Message,
                    Exception = ex,
                    UploadedBytes = bytesRead,
                    TotalBytes = task.FileSize
                });
                return;
            }
        }
    }


    /// <summary>
    /// 处理原分块上传方法，修改上传进度处理
    /// </summary>
    private async Task UploadFileInChunksAsync(UploadTask task)
    {
        var cts = task.CancellationTokenSource;
        var chunkStopwatch = new Stopwatch();
        var lastProgressUpdate = DateTime.UtcNow;
        var startTime = DateTime.UtcNow;
        using var fileStream = new FileStream(task.FilePath, FileMode.Open, FileAccess.Read);
        // Each read of up to 1 MiB becomes one POST; the stream and offset start at 0 on every
        // run, so resume restarts from the first byte.
        var buffer = new byte[1024 * 1024]; // 1MB buffer
        long totalBytesRead = 0;

        while (totalBytesRead < task.FileSize && task.Status != UploadStatus.Cancelled)
        {
            if (task.CancellationTokenSource.Token.IsCancellationRequested)
                break;

            var bytesRead = await fileStream.ReadAsync(buffer.AsMemory(), 
                task.CancellationTokenSource.Token);
            // If the file ends before FileSize bytes, the loop stops early and falls through to
            // the completion check.
            if (bytesRead == 0)
                break;
            // Restarted after the read, so the measured time covers only the HTTP send and
            // response.
            chunkStopwatch.Restart();

            try
            {
                using (var content = new ByteArrayContent(buffer, 0, bytesRead))
                using (var request = new HttpRequestMessage(HttpMethod.Post, task.UploadUrl)
                    {
                        Content = content
                    })
                {
                    // The range end is inclusive: for FileSize 3,000,000 the first chunk is "bytes
                    // 0-1048575/3000000" and the third is "bytes 2097152-2999999/3000000". Short
                    // reads just give smaller ranges.
                    content.Headers.Add("Content-Range", $"bytes {totalBytesRead}-{totalBytesRead + bytesRead - 1}/{task.FileSize}");

                    foreach (var header in task.Headers)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }

                    var response = await _httpClient.SendAsync(request, task.CancellationTokenSource.Token);
                    response.EnsureSuccessStatusCode();

                    // 更新上传进度
                    totalBytesRead += bytesRead;
                    // Advanced only after a successful response, so a failed chunk's bytes are
                    // never counted.
                    task.UploadedBytes = totalBytesRead;
                    task.Progress = (double)totalBytesRead / task.FileSize;
                    chunkStopwatch.Stop();
                    task.CurrentSpeed = bytesRead / chunkStopwatch.Elapsed.TotalSeconds;

                    // 限制进度更新频率为每100ms更新一次
                    if ((DateTime.UtcNow - lastProgressUpdate).TotalMilliseconds >= 100)
                    {
                        // Progress events fire at most every 100 ms, so the last chunk's event may
                        // be skipped; OnCompleted follows it.
                        task.OnProgressChanged?.Invoke(new UploadProgressEventArgs
                        {
                            BytesUploaded = task.UploadedBytes,
                            TotalBytes = task.FileSize,
                            Progress = task.Progress,
                            UploadSpeed = task.CurrentSpeed
                        });
                        lastProgressUpdate = DateTime.UtcNow;
                    }

                    // 限速控制
                    if (task.SpeedLimit > 0)
                    {
                        // Same throttle as the file-center path: a 1 MiB chunk at 524,288 B/s must
                        // take at least 2 s.
                        var expectedTime = (double)bytesRead / task.SpeedLimit;
                        var actualElapsed = chunkStopwatch.Elapsed.TotalSeconds;
                        if (actualElapsed < expectedTime)
                        {
                            await Task.Delay(
                                TimeSpan.FromSeconds(expectedTime - actualElapsed),
                                task.CancellationTokenSource.Token
                            );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (task.Status == UploadStatus.Paused || cts.IsCancellationRequested) return;
                task.Status = UploadStatus.Failed;
                task.ErrorMessage = ex.Message;
                task.OnError?.Invoke(new UploadErrorEventArgs
                {
                    TaskId = task.Id,
                    FileName = task.FileName,
                    ErrorMessage = ex.Message,
                    Exception = ex,
                    UploadedBytes = totalBytesRead,
                    TotalBytes = task.FileSize
                });
                return;
            }
        }

        // The loop also exits on a cancelled token or Cancelled status; this check keeps those
        // exits silent instead of reporting completion.
        if (task.Status != UploadStatus.Cancelled && task.Status != UploadStatus.Failed && task.Status != UploadStatus.Paused && !cts.IsCancellationRequested)
        {
            task.Status = UploadStatus.Completed;
            task.CompletedAt = DateTime.UtcNow;
            task.OnCompleted?.Invoke(new UploadCompletedEventArgs
            {
                TaskId = task.Id,
                FileName = task.FileName,
                FileSize = task.FileSize,
                Duration = task.CompletedAt.Value - startTime,
                CompletedAt = task.CompletedAt.Value,
                AverageSpeed = task.FileSize / (task.CompletedAt.Value - startTime).TotalSeconds
            });
        }
    }


    /// <summary>
    /// COS上传实现，腾讯云自带并发
    /// </summary>
    private async Task UploadTencentCosAsync(UploadTask task)
    {
        var cts = task.CancellationTokenSource;
        if (task.TencentCosOptions == null)
            throw new InvalidOperationException("Missing COS options");
        var startTime = DateTime.UtcNow;
        var opt = task.TencentCosOptions;
        var cosPath = task.UploadUrl;
        // Tasks that match on SecretId, Region and Bucket reuse the first VTencentCos built for
        // that key, whatever their other options.
        var cosKey = $"{opt.SecretId}_{opt.Region}_{opt.Bucket}";
        var cos = _tencentCosClients.GetOrAdd(cosKey, _ => new VTencentCos(opt));
        try
        {
            // These live in this method and reach ReportCosProgress by ref through the lambda, so
            // speed and throttle state carry across all callbacks of one upload.
            var lastProgressUpdate = DateTime.UtcNow;
            long lastBytes = 0;
            DateTime lastTime = DateTime.UtcNow;
            // No token is passed here; the only cancellation check on this path is
            // ReportCosProgress, which throws from inside the callback.
            var result = await cos.UploadFileAsync(task.FilePath, cosPath,
                (completed, total) =>
                {
                    ReportCosProgress(task, completed, total, ref lastProgressUpdate, ref lastBytes, ref lastTime);
                });

            // 更新任务状态和结果
            task.Status = UploadStatus.Completed;
            task.CompletedAt = DateTime.UtcNow;

            // The COS result is serialized with Json() and parsed into a JsonElement inside a
            // synthesized success ApiResult, so handlers read it the same way as file-center
            // results.
            task.OnCompleted?.Invoke(new UploadCompletedEventArgs
            {
                TaskId = task.Id,
                FileName = task.FileName,
                FileSize = task.FileSize,
                Duration = task.CompletedAt.Value - startTime,
                CompletedAt = task.CompletedAt.Value,
                AverageSpeed = task.FileSize / (task.CompletedAt.Value - startTime).TotalSeconds,
                Result = new ApiResult
                {
                    status = 0,
                    success = true,
                    msg = "上传成功",
                    data = JsonExtends.Json<System.Text.Json.JsonElement>(result.Json())
                }
            });
        }
        catch (Exception ex)
        {
            if (task.Status == UploadStatus.Paused || cts.IsCancellationRequested) return;
            task.Status = UploadStatus.Failed;
            task.ErrorMessage = ex.Message;

            task.OnError?.Invoke(new UploadErrorEventArgs
            {
                TaskId = task.Id,
                FileName = task.FileName,
                ErrorMessage = ex.Message,
                Exception = ex,
                UploadedBytes = task.UploadedBytes,
                TotalBytes = task.FileSize
            });
        }
    }

    /// <summary>
    /// 移除上传任务
    /// </summary>
    public bool RemoveTask(string taskId)
    {
        ThrowIfDisposed();

        if (_tasks.TryGetValue(taskId, out var task))
        {
            // Only a running task needs its token cancelled; a queued one stops being picked once
            // it is gone from the dictionary.
            if (task.Status == UploadStatus.InProgress)
            {
                task.CancellationTokenSource?.Cancel();
            }

            if (_tasks.TryRemove(taskId, out _))
            {
                // The token source is disposed only if this call was the one that removed the
                // entry.
                task.CancellationTokenSource?.Dispose();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 暂停上传任务
    /// </summary>
    public bool PauseUpload(string taskId)
    {
        ThrowIfDisposed();

        // Only InProgress tasks can be paused. Status is set before Cancel so the worker's catch
        // sees Paused and returns without raising OnError.
        if (_tasks.TryGetValue(taskId, out var task) && task.Status == UploadStatus.InProgress)
        {
            task.Status = UploadStatus.Paused;
            task.CancellationTokenSource?.Cancel();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 继续上传任务
    /// </summary>
    public bool ResumeUpload(string taskId)
    {
        ThrowIfDisposed();

        if (_tasks.TryGetValue(taskId, out var task))
        {
            // Paused and Failed go back to Queued with a new token source, since a cancelled one
            // cannot be reset; Cancelled and Completed tasks are not resumable.
            if (task.Status == UploadStatus.Paused ||
                task.Status == UploadStatus.Failed)
            {
                task.Status = UploadStatus.Queued;
                task.CancellationTokenSource = new CancellationTokenSource();
                StartQueueProcessing();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 取消上传任务
    /// </summary>
    public bool CancelUpload(string taskId)
    {
        ThrowIfDisposed();

        if (_tasks.TryGetValue(taskId, out var task))
        {
            // Works in any state, even Completed, and the task ends up Cancelled;
            // CleanupCompletedTasks later removes it.
            task.CancellationTokenSource?.Cancel();
            task.Status = UploadStatus.Cancelled;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 设置上传任务的速度限制（字节/秒）
    /// </summary>
    public void SetSpeedLimit(string taskId, long bytesPerSecond)
    {
        ThrowIfDisposed();

        if (_tasks.TryGetValue(taskId, out var task))
        {
            // The standard and file-center loops read this once per chunk, so a change applies
            // from the next chunk; 0 or less means no limit. ReportCosProgress does not read it.
            task.SpeedLimit = bytesPerSecond;
        }
    }

    /// <summary>
    /// 获取所有上传任务
    /// </summary>
    public IEnumerable<UploadTask> GetAllTasks()
    {
        ThrowIfDisposed();
        // ConcurrentDictionary.Values is a point-in-time collection, but the UploadTask objects in
        // it are live and keep changing.
        return _tasks.Values;
    }

    /// <summary>
    /// 获取指定的上传任务
    /// </summary>
    public UploadTask GetTask(string taskId)
    {
        ThrowIfDisposed();
        return _tasks.TryGetValue(taskId, out var task) ? task : null;
    }

    /// <summary>
    /// 清理已完成的任务
    /// </summary>
    public void CleanupCompletedTasks()
    {
        ThrowIfDisposed();

        // Ids are collected first and each is then removed through RemoveTask, which also disposes
        // its token source.
        var completedTaskIds = _tasks.Values
            .Where(t => t.Status == UploadStatus.Completed ||
                       t.Status == UploadStatus.Failed ||
                       t.Status == UploadStatus.Cancelled)
            .Select(t => t.Id)
            .ToList();

        foreach (var taskId in completedTaskIds)
        {
            RemoveTask(taskId);
        }
    }




    private void ThrowIfDisposed()
    {
        if (_isDisposed)
            throw new ObjectDisposedException(nameof(VUploadManager));
    }

    public void Dispose()
    {
        if (_isDisposed) return;
        // Set first, so later timer ticks return early and every public method throws
        // ObjectDisposedException.
        _isDisposed = true;

        _queueTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        _queueTimer?.Dispose();
        // Cancels every task's token so running workers stop at their next token check, then
        // disposes the token source.
        foreach (var task in _tasks.Values)
        {
            task.CancellationTokenSource?.Cancel();
            task.CancellationTokenSource?.Dispose();
        }
        _tasks.Clear();
        _tencentCosClients.Clear();
        _httpClient.Dispose();
    }

    /// <summary>
    /// Runs inside the COS progress callback and uses the caller's ref state; Progress is completed
    /// over total, for example 25,000,000 of 100,000,000 gives 0.25.
    /// </summary>
    internal static void ReportCosProgress(UploadTask task, long completed, long total, ref DateTime lastProgressUpdate, ref long lastBytes, ref DateTime lastTime)
    {
        task.UploadedBytes = completed;
        task.Progress = (double)completed / total;


        // 计算速度
        var currentTime = DateTime.UtcNow;
        var timeSpan = (currentTime - lastTime).TotalSeconds;
        // Speed is measured over windows of at least 0.5 s: 2,000,000 more bytes over 0.8 s gives
        // 2,500,000 B/s. Between windows CurrentSpeed keeps its last value, and the first window
        // starts at the beginning of the upload.
        if (timeSpan >= 0.5) // 每0.5秒更新一次速度
        {
            var bytesDiff = completed - lastBytes;
            task.CurrentSpeed = bytesDiff / timeSpan;
            lastBytes = completed;
            lastTime = currentTime;
        }

        // 限制进度更新频率
        if ((DateTime.UtcNow - lastProgressUpdate).TotalMilliseconds >= 100)  // 每100ms更新一次
        {
            // Progress events fire at most every 100 ms, using this callback's completed and
            // total.
            task.OnProgressChanged?.Invoke(new UploadProgressEventArgs
            {
                BytesUploaded = completed,
                TotalBytes = total,
                Progress = (double)completed / total,
                UploadSpeed = task.CurrentSpeed
            });
            lastProgressUpdate = DateTime.UtcNow;
        }

        // Throws from inside the progress callback once the token is cancelled by pause, cancel,
        // remove or dispose.
        if (task.CancellationTokenSource.Token.IsCancellationRequested)
        {
            throw new OperationCanceledException("上传已取消");
        }
    }
}
