/*
 * Keeps one shared in-memory queue of upload and download jobs, exposed through Current, and moves
 * each job through the states Waiting, Started and Processing, ending in Completed, Errored or
 * Stopping. Callers add jobs and call Start. Its background loop promotes Waiting jobs to Started,
 * up to a limit per direction, and StartUpload or StartDownload then launch every Started job of
 * their direction. Local uploads go out in 3 MiB chunks and large downloads arrive in DownloadSize
 * ranges, with progress stored on each job so a stopped job can resume at its next chunk. Save and
 * Load keep the queue per name as JSON in the app data folder, tagged with each job's runtime type
 * name.
 */
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ZalveLix.Foundation;

namespace ZalveLix.Common
{
    /// <summary>
    /// 文件服务器传输文件
    /// </summary>
    public partial class HttpFileTransfer
    {
        public HttpFileTransfer()
        {
            // This list is the single store for all jobs. Members that add or remove jobs lock on
            // the list itself, and the counting and scheduling methods read job states from it.
            TransferList = new List<HttpFileInfo>();
        }

        /// <summary>
        /// 上传文件数量
        /// </summary>
        private int ActionCount { get; set; } = 3;

        /// <summary>
        /// 单例
        /// </summary>
        public static HttpFileTransfer Current => SR<HttpFileTransfer>.Instance;

        /// <summary>
        /// 总数上传
        /// </summary>
        public int CountUpload => TransferList.Where(x => x.TransferType == HttpFileTransferType.Upload).Count();

        /// <summary>
        /// 总数下载
        /// </summary>
        public int CountDownload => TransferList.Where(x => x.TransferType == HttpFileTransferType.Download).Count();

        /// <summary>
        /// 任意状态数量
        /// </summary>
        public int Count(HttpFileTransferType t, HttpFileState state)
        {
            // Counts under the list lock. The scheduler calls this with Processing to learn how
            // many more jobs of one direction may start.
            lock (TransferList) return TransferList.Where(x => x.TransferType == t && x.State == state).Count();
        }

        /// <summary>
        /// 任意状态数量
        /// </summary>
        public int Count(HttpFileState state) => TransferList.Where(x => x.State == state).Count();

        /// <summary>
        /// 添加
        /// </summary>
        public void Add(HttpFileInfo file)
        {
            lock (TransferList) TransferList.Add(file);
        }

        /// <summary>
        /// 添加多项
        /// </summary>
        public void AddRange(IEnumerable<HttpFileInfo> file)
        {
            lock (TransferList) TransferList.AddRange(file);
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Clear()
        {
            // Returns quietly when the list is absent, since lock would throw on a null reference.
            if (TransferList == null) return;
            lock (TransferList) TransferList.Clear();
        }


        /// <summary>
        /// 清空图片/文本上传
        /// </summary>
        public void ClearUpload()
        {
            if (TransferList == null) return;
            var items = TransferList.Where(x => x.TransferType == HttpFileTransferType.Upload);
            if (items == null) return;

            // Takes a snapshot of the matching uploads with ToList first, so removing them from
            // TransferList does not disturb the enumeration that found them.
            var list = items.ToList();
            lock (TransferList)
            for (int i = list.Count() - 1; i >= 0; i--)
            {
                TransferList.Remove(list[i]);
            }
        }

        /// <summary>
        /// 清空图片/文本下载
        /// </summary>
        public void ClearDownload()
        {
            if (TransferList == null) return;
            var items = TransferList.Where(x => x.TransferType == HttpFileTransferType.Download);
            if (items == null) return;

            // Takes the same snapshot for downloads before removing them under the lock.
            var list = items.ToList();
            lock (TransferList)
            for (int i = list.Count() - 1; i >= 0; i--)
            {
                TransferList.Remove(list[i]);
            }
        }

        /// <summary>
        /// 清空图片/文本
        /// </summary>
        public void Clear(HttpFileInfo info)
        {
            // Removes the first entry equal to info; nothing happens if it is not in the list.
            lock (TransferList) TransferList.Remove(info);
        }

        /// <summary>
        /// 任意状态
        /// </summary>
        public bool IsState(HttpFileTransferType t, HttpFileState? state = null)
        {
            // With a state given, this is true when any job of type t is in exactly that state,
            // e.g. IsState(Upload, Waiting).
            if (state != null) return TransferList.Where(x => x.TransferType == t && x.State == state).Count() > 0;

            // Without a state, this is true when any job of type t is still active, meaning in any
            // state other than Completed and Errored, so Waiting and Stopping jobs both count.
            return TransferList.Where(x => x.TransferType == t && x.State != HttpFileState.Completed && x.State != HttpFileState.Errored).Count() > 0;
        }

        /// <summary>
        /// 任意状态
        /// </summary>
        public bool IsState(HttpFileState? state = null)
        {
            // Runs the same two tests as the overload above, but across both directions and under
            // the list lock. Start's loop relies on IsState(Waiting) to decide whether to keep
            // running.
            lock (TransferList)
            {
                if (state != null) return TransferList.Where(x => x.State == state).Count() > 0;

                return TransferList.Where(x => x.State != HttpFileState.Completed && x.State != HttpFileState.Errored).Count() > 0;
            }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long Size(HttpFileTransferType t)
        {
            // Sums Size over every job of the direction regardless of state, so finished and
            // failed jobs are included.
            return TransferList.Where(x => x.TransferType == t).Sum(x => x.Size);
        }

        /// <summary>
        /// Upload 上传图片/文本 是否有正在进行的任务
        /// </summary>
        public bool IsUpload(HttpFileState? state = null)
        {
            return IsState(HttpFileTransferType.Upload, state);
        }

        /// <summary>
        /// 是否有下载图片/文本的任务
        /// </summary>
        public bool IsDownload( HttpFileState? state = null)
        {
            return IsState(HttpFileTransferType.Download, state);
        }

        /// <summary>
        /// 获取
        /// </summary>
        public IEnumerable<HttpFileInfo>? ToList(HttpFileTransferType? t = null)
        {
            // With no type given, this returns the live list itself, so callers see later
            // additions and removals.
            if (t == null) return TransferList;
            return TransferList.Where(x => x.TransferType == t);
        }

        /// <summary>
        /// 获取
        /// </summary>
        public HttpFileInfo? Get(string name)
        {
            // Returns the first job whose Name matches, or null. With duplicate names only the
            // earliest added is found.
            return TransferList.FirstOrDefault(x => x.Name == name);
        }



        /// <summary>
        /// 保存本地
        /// </summary>
        public void Save(string name)
        {
            try
            {
                // An empty queue or a blank name deletes the stored file instead of writing one,
                // so a later Load of that name starts empty.
                if (TransferList == null || TransferList.Count == 0 || string.IsNullOrWhiteSpace(name))
                {
                    File.Delete(V.AppDataDir + "/TransferList_" + name + ".json");
                    return;
                }

                // Flags every Processing job as Stopping before the snapshot is taken. The
                // transfer loops check this flag before each chunk and return Stopping.
                StopAll();

                if (!File.Exists(V.AppDataDir + "/TransferList_" + name + ".json"))
                {
                    File.Create(V.AppDataDir + "/TransferList_" + name + ".json").Close();
                }
                // Each entry records the job's runtime type full name next to its JSON, so Load
                // can rebuild the subclass rather than the base HttpFileInfo.
                var list = new List<HttpFileInfoData>();
                foreach (var item in TransferList)
                {
                    if (item.GetType().Name == "LocalFileInfo")
                    {
                        var typename = item.GetType().FullName;
                        var obj = Convert.ChangeType(item, Type.GetType(typename));
                        var data = Newtonsoft.Json.JsonConvert.SerializeObject(obj);
                        list.Add(new HttpFileInfoData() { Name = typename, Data = data });
                    }
                    else
                    {
                        list.Add(new HttpFileInfoData() { Name = item.GetType().FullName, Data = Newtonsoft.Json.JsonConvert.SerializeObject(item) });
                    }
                }
                // Writes the whole list in one call, replacing earlier contents of the file.
                File.WriteAllText(V.AppDataDir + "/TransferList_" + name + ".json", list.Json());
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the caller is not told the save failed.
                Log.Error(ex, "HttpFile Save");               
            }
        }

        /// <summary>
        /// 加载本地文件上传下载记录
        /// </summary>
        public void Load(string name)
        {
            try
            {
                // Empties the queue first, so Load replaces rather than merges, even when no saved
                // file exists.
                lock (TransferList) TransferList.Clear();
                if (!File.Exists(V.AppDataDir + "/TransferList_" + name +  ".json")) return;
                using (var fs = File.OpenRead(V.AppDataDir + "/TransferList_" + name + ".json"))
                {
                    File.ReadAllText(V.AppDataDir + "/TransferList_" + name + ".json").Json<List<HttpFileInfoData>>()?.ForEach(x =>
                    {
                        // Resolves the type from the stored full name and deserialises Data into
                        // that type.
                        var info = JsonExtends.Json(Type.GetType(x.Name), x.Data);
                        // Restores local uploads only while their source file still exists on
                        // disk, calling Restfile on them before they are queued again. Entries
                        // whose file is gone are dropped.
                        if (info is LocalFileInfo li)
                        {
                            if (File.Exists(li.UriPath.LocalPath))
                            {
                                li.Restfile();
                                lock (TransferList) TransferList.Add(info as HttpFileInfo);
                            }
                            return;
                        }
                        lock (TransferList) TransferList.Add(info as HttpFileInfo);
                    });
                    // Restarts the scheduler once all entries are back, so restored Waiting jobs
                    // carry on.
                    Start();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ZalveLix");
            }
        }



        /// <summary>
        /// Streams the job's FileStream as the body of a PUT to a path built from the user name,
        /// DirName and Name. It returns 0 when the reply is empty or parses as a successful
        /// ApiResult, and -1 otherwise or for a null job.
        /// </summary>
        private async Task<int> UploadDiskIM(HttpFileInfo info)
        {
            if (info == null) return -1;

            using var httpContent = new StreamContent(info.FileStream);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var str = await Http.PutAsync($"{ApiUri.ImUploadFile}/{V.User.username}" + info.DirName + "/" + info.Name, httpContent, new Dictionary<string, string> { {  "Authorization",V.CloundAuthorizationHeader["Authorization"] }, { "Im-Upload-File", "true" } });
            var s = str.Json<ApiResult>();

            return (str == "" || (s != null && s.IsSuccess == true)) ? 0 : -1;
        }
        /// <summary>
        /// 如果文件存在，则重命名
        /// </summary>
        private string FileRename(string filename)
        {
            // Returns the name unchanged when nothing exists at that path.
            if (!File.Exists(filename))
            {
                return filename;
            }

            string name = filename;
            int index = name.LastIndexOf('.');
            // Puts the counter before the extension only when the last dot comes after the last
            // path separator. Otherwise it is appended at the end, e.g. "C:\dl.v2\readme" becomes
            // "C:\dl.v2\readme({0})".
            if (index <= name.LastIndexOfAny(new[] { '\\', '/' })) index = name.Length;
            name = name.Insert(index, "({0})");
            int value = 0;
            string ret = string.Format(name, value);

            // Tries "report(0).pdf", "report(1).pdf" and so on, and returns the first path that
            // does not exist.
            while (File.Exists(ret))
            {
                ret = string.Format(name, value);
                value++;
            }
            return ret;
        }
        /// <summary>
        /// 所有任务
        /// </summary>
        private List<HttpFileInfo> TransferList { get; set; }

        /// <summary>
        /// 正在执行
        /// </summary>
        private bool IsStarting { get; set; }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop(string idOrName)
        {
            // Only a job that is currently Processing can be stopped; Waiting and Started jobs are
            // left unchanged. The chunk loops read the flag and return Stopping before their next
            // chunk.
            var item = TransferList.FirstOrDefault(x => (x.Name == idOrName || x.Id == idOrName) && x.State == HttpFileState.Processing);
            if (item != null)
            {
                item.State = HttpFileState.Stopping;
            }
        }


        public void StopAll()
        {
            // Sets the same flag on every Processing job. The method does not wait for the loops
            // to notice it.
            foreach (var item in TransferList.Where(x =>  x.State == HttpFileState.Processing))
            {
                item.State = HttpFileState.Stopping;
            }
        }

        /// <summary>
        /// Resumes a job found by Name or Id, and only when that job is Stopping.
        /// </summary>
        public void Restart(string idOrName, Action<HttpFileInfo?> onAction)
        {
            var item = TransferList.FirstOrDefault(x => (x.Name == idOrName || x.Id == idOrName) && x.State == HttpFileState.Stopping);
            if (item != null)
            {
                // While the scheduler loop is already running, the job is set to Waiting so that
                // loop picks it up. Start is still called again.
                if (IsStarting)
                {
                    item.State = HttpFileState.Waiting;
                    Start(onAction);
                    return;
                }
                int c = Count(item.TransferType, HttpFileState.Processing);
                // At the limit for its direction the job is also queued as Waiting, e.g. with
                // ActionCount 3 and three uploads Processing.
                if (c == ActionCount)
                {
                    item.State = HttpFileState.Waiting;
                    Start(onAction);
                    return;
                }

                // Below the limit the job starts straight away. Above the limit nothing is done
                // and the job stays Stopping.
                if (c < ActionCount)
                {
                    Start(item, onAction);

                }
            }
        }

        /// <summary>
        /// 开始上传
        /// </summary>
        public async void Start(Action<HttpFileInfo?>? onAction = null)
        {
            // Runs the scheduling loop on a thread-pool thread. Because the method is async void,
            // the caller returns at once and cannot await it.
            await Task.Run(() =>
            {
                // IsStarting tells Restart that a loop is already polling, so a resumed job only
                // needs to be set to Waiting.
                IsStarting = true;
                // Keeps cycling while any job of either direction is Waiting, with a three-second
                // pause between passes.
                while (IsState(HttpFileState.Waiting))
                {
                    int u = Count(HttpFileTransferType.Upload, HttpFileState.Processing);
                    int d = Count(HttpFileTransferType.Download, HttpFileState.Processing);
                    // Fills the free slots per direction up to ActionCount, which is 3 by default.
                    // With one upload Processing, c is 2, so at most two Waiting uploads are
                    // started.
                    if (u < ActionCount)
                    {
                        var c = ActionCount - u;
                        Start(c, HttpFileTransferType.Upload, onAction);
                    }
                    if (d < ActionCount)
                    {
                        var c = ActionCount - d;
                        Start(c, HttpFileTransferType.Download, onAction);
                    }

                    Thread.Sleep(3000);
                }
                IsStarting = false;
                return;
            });
        }



        /// <summary>
        /// 递归完成当前任务
        /// </summary>
        public void Start(int count, HttpFileTransferType t, Action<HttpFileInfo?>? onAction)
        {
            // Marks up to count Waiting jobs of direction t as Started under the lock. Take keeps
            // the order in which jobs were added.
            var items = TransferList.Where(x => x.State == HttpFileState.Waiting && x.TransferType == t);
            if (items == null) return;
            lock (TransferList)
            foreach (var item in items.Take(count))
            {
                item.State = HttpFileState.Started;
            }


            // Runs both pickers even though only one direction was promoted; each acts only on
            // Started jobs of its own direction. The per-job workers are async void, so WaitAll
            // returns once every job has been launched, not when the jobs finish.
            Task.WaitAll(Task.Factory.StartNew(() =>
            {
                StartUpload( onAction);
                return;
            }), Task.Factory.StartNew(() =>
             {
                 StartDownload( onAction);
                 return;
             }));
        }

        public void Start(HttpFileInfo t, Action<HttpFileInfo?> onAction)
        {
            // Bypasses the Waiting queue and the ActionCount check. StartUpload or StartDownload
            // then launches every Started job of that direction, including any promoted elsewhere.
            t.State = HttpFileState.Started;
            if (t.TransferType == HttpFileTransferType.Upload)
            {
                StartUpload(onAction);
            }
            else
            {
                StartDownload(onAction);
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        private void StartUpload(Action<HttpFileInfo?>? onAction)
        {
            List<HttpFileInfo> items;
            // Takes the snapshot under the lock so jobs can be launched without holding it.
            lock (TransferList) items = TransferList.Where(x => x.TransferType == HttpFileTransferType.Upload && x.State == HttpFileState.Started).ToList();
            if (items == null || items.Count() == 0) return;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // Hands WebSocket jobs to their socket. All other jobs go through the chunked HTTP
                // upload, which casts them to LocalFileInfo.
                if (item is WebSocketFileInfo w)
                {
                    WSUploadAsync(w);
                    continue;
                }
                LocalUploadAsync(item);                
            }

            async void LocalUploadAsync(HttpFileInfo item)
            {
                try
                {
                    // Sets Processing before the first await, so the scheduler counts this job as
                    // busy as soon as it is launched. The final state comes from LocalUpload.
                    item.State = HttpFileState.Processing;
                    item.State = await LocalUpload(item);
                }
                catch (Exception ex)
                {
                    item.State = HttpFileState.Errored;
                    Log.Error(ex, "LocalUploadAsync");
                }

                // Called once at the end, whatever the outcome, after the state is final.
                onAction?.Invoke(item);
            }

            async Task<HttpFileState> LocalUpload(HttpFileInfo info)
            {
                if (info == null) return HttpFileState.Errored;

                // Requires a LocalFileInfo. Any other non-WebSocket upload throws here, and the
                // caller marks it Errored.
                var item = (LocalFileInfo)info;
                Stream fs = info.FileStream;
                //重新设置文件流的起点位置.
                fs.Seek(0, SeekOrigin.Begin);

                // Rounds the chunk count up: a 7,000,000-byte file gives two full chunks of
                // 3,145,728 bytes plus one of 708,544 bytes, so count is 3.
                int ssize = 3145728; //3M
                long count = fs.Length / ssize;
                if ((fs.Length % ssize) > 0)
                {
                    count++;
                }
                FileUplaodInfo fp;
                // On resume, the stored progress names the last chunk handled, so numbering
                // continues at the next one. The stream skips the bytes counted in uploadSize,
                // measured from the start of the file.
                if (item.CurrentUplaodInfo != null)
                {
                    fp = item.CurrentUplaodInfo;
                    fp.flowChunkNumber += 1;
                    fs.Seek(fp.uploadSize, SeekOrigin.Current);
                }
                else
                {
                    fp = item.CurrentUplaodInfo = new FileUplaodInfo();
                    fp.flowChunkNumber = 1;
                    fp.flowChunkSize = ssize;
                    fp.flowCurrentChunkSize = ssize;
                    fp.flowFilename = info.Name;
                    // Builds the identifier from the total length and the name with dots removed,
                    // e.g. 7000000-reportpdf for report.pdf. The relative path is normalised to
                    // forward slashes below.
                    fp.flowIdentifier = $"{fs.Length}-{info.Name.Replace(".","")}";
                    fp.flowRelativePath = Path.Combine(info.DirName, info.Name);                
                    fp.flowTotalChunks = (int)count;
                    fp.flowTotalSize = fs.Length;
                    fp.flowRelativePath = fp.flowRelativePath.Replace("\\","/");
                    
                }
                onAction?.Invoke(item);
                for (int i = fp.flowChunkNumber; i <= count; i++)
                {
                    try
                    {
                        // Checks the flag before each chunk, so Stop takes effect between chunks.
                        // fp still holds the number of the last chunk handled.
                        if (info.State == HttpFileState.Stopping)
                        {
                            onAction?.Invoke(info);
                            return HttpFileState.Stopping;
                        }
                        fp.flowChunkNumber = i;
                        int tempSize = ssize;
                        // Only the final chunk may be shorter, 708,544 bytes in the example above.
                        if (i == count)
                        {
                            if ((fs.Length % ssize != 0))
                            {
                                tempSize = (int)(fs.Length % ssize);
                            }
                        }

                        var buffer = new byte[tempSize];
                        var len = fs.Read(buffer, 0, tempSize);
                        // uploadSize grows by the bytes actually read, and that total is where a
                        // resumed upload seeks to.
                        fp.uploadSize += len;
                        fp.flowCurrentChunkSize = tempSize;
                        // Sends each chunk to the upload endpoint first as a GET carrying fp's
                        // fields as query arguments. Any non-empty reply ends the job as Errored.
                        var str = await Http.GetAsync(ApiUri.CloundUploadFile + "?" + V.ToUrlArgs<FileUplaodInfo>(fp, true), V.CloundAuthorizationHeader);
                        if (str != "") return HttpFileState.Errored;

                        using Stream stream = new MemoryStream(buffer);
                        var form = new MultipartFormDataContent();

                        // Sends the same fields again as form fields in a POST, with the chunk
                        // bytes as the "file" part. Again only an empty reply counts as success.
                        V.ForEachGetMethod<FileUplaodInfo>(fp, (name, value) => { form.Add(new StringContent(value.ToString()), name); });
                        form.Add(new StreamContent(stream), "file", info.Name);
                        var str1 = await Http.PostFormAsync(ApiUri.CloundUploadFile ?? "", form, V.CloundAuthorizationHeader);
                        if (str1 != "") return HttpFileState.Errored;
                        // Stores progress on the job only after both requests succeed.
                        item.CurrentUplaodInfo = fp;

                    }
                    catch (Exception ex)
                    {
                        // Any exception ends the upload as Errored, and the progress stays on the
                        // job for a later restart.
                        Log.Error(ex, "ZalveLix");
                        return HttpFileState.Errored;
                    }
                }
                return HttpFileState.Completed;
            }

            // Sends the job's Arg over its socket and raises onAction before and after sending.
            // The job stays Processing here, since no completion is tracked.
            void WSUploadAsync(WebSocketFileInfo item)
            {
                try
                {
                    item.State = HttpFileState.Processing;
                    onAction?.Invoke(item);
                    item.WS.Send(item.Arg);
                }
                catch (Exception ex)
                {
                    item.State = HttpFileState.Errored;
                    Log.Error(ex, "ZalveLix");
                }

                onAction?.Invoke(item);
            }
        }

        internal static async ValueTask<HttpFileState> DownloadWholeFile(DownloadFileInfo item)
        {
            try
            {
                // Fetches the whole resource in one GET and writes it into NewName.
                using (Stream? stream = await Http.DownloadAsStreamAsync(item.UriPath.OriginalString, HttpMethod.Get, null, V.CloundAuthorizationHeader))
                {
                    if (stream == null) return HttpFileState.Errored;
                    using FileStream fs = new FileStream(item.NewName, FileMode.OpenOrCreate);
                    if (stream != null)
                    {
                        if (stream.CanRead)
                        {
                            await stream.CopyToAsync(fs);
                        }
                    }
                }
                // Judges success only by the target file existing after the copy.
                if (File.Exists(item.NewName))
                {
                    return HttpFileState.Completed;
                }
                return HttpFileState.Errored;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ZalveLix");
                return HttpFileState.Errored;
            }
        }
        /// <summary>
        /// On-disk record for Save and Load: Name holds the job's runtime type full name, which
        /// Load passes to Type.GetType, and Data holds the job's JSON.
        /// </summary>
        public class HttpFileInfoData
        {
            public string Name { get; set; }
            /// <summary>
            /// 上传下载记录序列化字符串
            /// </summary>
            public string Data { get; set; }
        }
        /// <summary>
        /// 递归完成当前任务
        /// </summary>
        private void StartDownload(Action<HttpFileInfo?>? onAction)
        {
            List<HttpFileInfo> items;
            // Takes the snapshot under the lock so jobs can be launched without holding it.
            lock (TransferList) items = TransferList.Where(x => x.TransferType == HttpFileTransferType.Download && x.State == HttpFileState.Started).ToList();
            if (items == null || items.Count() == 0) return;
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                DownloadFile(item);
            }

            async void DownloadFile(HttpFileInfo item)
            {
                try
                {
                    DownloadFileInfo dfile = ((DownloadFileInfo)item);
                    // FileRename picks a free path next to Path, but an existing NewName is kept,
                    // so a resumed download keeps writing into the file it started.
                    var filename = FileRename(item.Path);
                    if (string.IsNullOrWhiteSpace(dfile.NewName)) dfile.NewName = filename;
                    item.State = HttpFileState.Processing;


                    // Probes the URL with a range request for bytes 0 to 1 to learn the size. A
                    // null result marks the job Errored.
                    var value = await Http.DownloadStreamRangeAsync(item.UriPath.AbsoluteUri, 0, 1, V.CloundAuthorizationHeader);
                    if (value == null) {
                        
                        item.State = HttpFileState.Errored;
                    }
                    else
                    {
                        // When the probe reports no length, or a length of zero, the file is
                        // fetched in one request.
                        if (value.HasValue && (value.Value.Item2 == null || value.Value.Item2.Length == 0))
                        {
                            //小文件
                            item.State = await DownloadWholeFile(dfile);
                        }
                        else
                        {
                            // Files smaller than one DownloadSize range are also fetched whole.
                            if (value.HasValue && value.Value.Item2.Length < dfile.DownloadSize)
                            {
                                item.State = await DownloadWholeFile(dfile);
                            }
                            else
                            {
                                // A positive CurrentCount means earlier ranges are already on
                                // disk. It holds the last range written, so it is increased to
                                // request the next one.
                                if (dfile.CurrentCount > 0)
                                {
                                    dfile.CurrentCount += 1;
                                    item.State = await Download(dfile);
                                }
                                else
                                {
                                    //获取文件大小
                                    var size = value.Value.Item2.Length!.Value;                              

                                    onAction?.Invoke(item);
                                    // On a first chunked run, records the probed size in Lenght
                                    // and starts at range 1 from offset 0.
                                    dfile.CurrentCount = 1;
                                    dfile.Lenght = size;
                                    dfile.Form = 0;
                                    item.State = await Download(dfile);
                                }
                                
                            }
                        }                    
                    }
                    
                }
                catch (Exception ex)
                {
                    item.State = HttpFileState.Errored;
                    Log.Error(ex, "ZalveLix");
                }

                // Raised once more after the state is final.
                onAction?.Invoke(item);
            }

            async ValueTask<HttpFileState> Download(DownloadFileInfo item)
            {
                try
                {
                    long ssize = item.DownloadSize;//下载大小
                    long form = item.Form; //开始位置
                    // Rounds the range count up as in LocalUpload. With DownloadSize 3,145,728 and
                    // Lenght 7,000,000 there are 3 ranges, and the last is 708,544 bytes.
                    long count = item.Lenght / ssize;//文件大小
                    if ((item.Lenght % ssize) > 0)
                    {
                        count++;
                    }
                    // OpenOrCreate keeps bytes written by an earlier run, and the seek to the end
                    // makes new ranges append after them.
                    using (FileStream fs = new FileStream(item.NewName, System.IO.FileMode.OpenOrCreate))
                    {
                        fs.Seek(fs.Length, SeekOrigin.Current);
                        onAction?.Invoke(item);
                        for (int i = item.CurrentCount; i <= count; i++)
                        {
                            // Honours Stop between ranges. Form and CurrentCount already record
                            // what has been written.
                            if (item.State == HttpFileState.Stopping)
                            {
                                onAction?.Invoke(item);
                                return HttpFileState.Stopping;
                            }

                            long size = ssize; //3M
                            if (i == count)
                            {
                                if ((item.Lenght % ssize != 0))
                                {
                                    size = item.Lenght % ssize;
                                }
                            }

                            // Each range starts at form and is size bytes long, so ranges follow
                            // on from each other, e.g. 0 to 3,145,728 and then 3,145,728 to
                            // 6,291,456.
                            long to = size + form;//终止位置
                            item.To = to;
                            var value = await Http.DownloadStreamRangeAsync(item.UriPath.OriginalString, form, to, V.CloundAuthorizationHeader);
                            if (value == null) return HttpFileState.Errored;
                            byte[] buffer1 = new byte[size];
                            int len = 0, n;
                            while (len < size && (n = value.Value.Item1.Read(buffer1, len, (int)size - len)) > 0) len += n;
                            // Reads until exactly size bytes arrive. A stream that ends early
                            // fails the job before the partial range is written.
                            if (len < size) return HttpFileState.Errored;
                            fs.Write(buffer1, 0, (int)size);
                            // Updates CurrentCount and Form only after the range is written, and
                            // these are the values a later resume starts from.
                            item.CurrentCount = i;
                            form = to;
                            item.Form = form;
                        }

                        // Final check, as in DownloadWholeFile: the job succeeds only if the
                        // target file exists.
                        if (File.Exists(item.NewName))
                        {
                            return HttpFileState.Completed;
                        }
                        return HttpFileState.Errored;
                    }

                }
                catch (Exception ex)
                {
                    Log.Error(ex, "ZalveLix");
                    return HttpFileState.Errored;
                }
            }
        }

    }
}
