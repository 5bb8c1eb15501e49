/*
 * Cloud-disk and file-center calls. Cloud-disk requests carry the separate cloud authorization
 * header, while phone file records and file-center uploads carry the main one. A file is uploaded
 * either as one multipart form or in chunks. Each chunk's reply supplies the fileKey and uploadId
 * for the next, so chunks are sent in order, starting from the stream's current position.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using ZalveLix.Models;

namespace ZalveLix.Business
{
    public static partial class VLogic
    {
        /// <summary>
        /// 6 MiB per chunk. A 13 MiB file splits into chunks of 6, 6 and 1 MiB.
        /// </summary>
        const int ChunkSize = 6 * 1024 * 1024;

        static Dictionary<string, string> CloudAuth => V.CloundAuthorizationHeader;

        static async Task<ApiResult> CloudPost(string url, object body) => await Http.PostAsync<ApiResult>(url, body.Json(), CloudAuth);

        /// <summary>
        /// No reply gives an empty list rather than null, while SearchCloundFile can return null.
        /// </summary>
        public static async Task<List<CloundDiskFileModel>> GetCloundFileList(string location, int mediatypes) =>
            (await Http.GetAsync<ApiResult<List<CloundDiskFileModel>>>(Query(ApiUri.GetCloundList, ("location", location), ("mediatypes", mediatypes)), CloudAuth))?.As() ?? [];

        public static async Task<List<CloundDiskFileModel>> SearchCloundFile(string name) =>
            (await Http.GetAsync<ApiResult<List<CloundDiskFileModel>>>(Query(ApiUri.SearchCloundFile, ("name", name)), CloudAuth))?.As();

        public static Task<ApiResult> CreateCloundDirectory(string location, string name) => CloudPost(ApiUri.CloundDirectory, new { location, name });

        public static Task<ApiResult> DeleteCloundFile(string location) => CloudPost(ApiUri.DeleteCloundFile, new { location });

        public static Task<ApiResult> RenameCloundFile(string location, string newName) => CloudPost(ApiUri.ModifyCloundFile, new { location, newName });

        /// <summary>
        /// False both for an unsuccessful reply and for no reply at all.
        /// </summary>
        public static async Task<bool> MoveCloundFile(string location, string destination) => (await CloudPost(ApiUri.MoveCloundFile, new { location, destination }))?.IsSuccess == true;

        /// <summary>
        /// The reply is discarded; callers only learn that the request finished.
        /// </summary>
        public static Task CreateDiskRecord(int fileid) => CloudPost(ApiUri.AddDiskRecord, new { fileid });

        public static Task<ApiResult<DataEx<CloundDiskFileModel>>> GetDiskActivityList(int page, int limit, string tag) =>
            Http.GetAsync<ApiResult<DataEx<CloundDiskFileModel>>>(Query(ApiUri.DiskActivity, ("page", page), ("limit", limit), ("tag", tag)), CloudAuth);

        /// <summary>下载云盘文件到 savePath，没有收到内容时返回 false</summary>
        public static async Task<bool> DownLoadClondFile(string location, string savePath)
        {
            // location is appended directly after the user name, so it must carry its own leading
            // separator; for example, /docs/a.txt gives .../{user}/docs/a.txt.
            await using var stream = await Http.DownloadAsStreamAsync($"{ApiUri.DownCloundFile}/{V.User?.username}{location}", HttpMethod.Get, null, CloudAuth);
            if (stream == null) return false;
            // The file is created, or an existing one truncated, only after a stream arrives, so a
            // null stream leaves savePath untouched.
            await using var fs = File.Create(savePath);
            await stream.CopyToAsync(fs);
            return true;
        }

        public static async Task<CapacityModel> GetCapacityDetails() => (await Get<CapacityModel>(ApiUri.CPhoneDiskDetails))?.As();

        public static async Task<CapacityModel> GetCapacityVolum() => (await Get<CapacityModel>(ApiUri.CPhoneDiskVolum))?.As();

        public static Task<ApiResult<DataEx<FileUploadInfoModel>>> GetPhoneFileRecords(int fileType, int uploadStatus, int pageNum, int pageSize) =>
            Get<DataEx<FileUploadInfoModel>>(Query(ApiUri.GetPhoneFileRecords, ("fileType", fileType), ("uploadStatus", uploadStatus), ("pageNum", pageNum), ("pageSize", pageSize)));

        public static Task<ApiResult> DeleteFileRecords(List<long> ids, int type) => Post(ApiUri.DeleteFileRecords, new { ids, type });

        public static Task<ApiResult> CardPushFile(List<long> userFileIds, List<long> userCardIds) => Post(ApiUri.CardPushFileBatch, new { userFileIds, userCardIds });

        public static Task<ApiResult<DataEx<FileUploadInfoModel>>> GetFilePushRecord(List<long> userFileIds, int pageNum, int pageSize) =>
            Get<DataEx<FileUploadInfoModel>>(Query(ApiUri.GetFilePushRecord, ("userFileIds", string.Join(",", userFileIds)), ("pageNum", pageNum), ("pageSize", pageSize)));

        public static Task<ApiResult> GetStorageTypeConfigure() => Get(ApiUri.GetStorageTypeConfigure);

        public static Task<ApiResult> GetFileSpaceSize() => Get(ApiUri.GetFileSpaceSize);

        public static Task<ApiResult> UploadFileRecords(CloudPhoneUploadFileModel model) => Post(ApiUri.UploadFileRecords, model);

        public static Task<ApiResult<FileCosModel>> FileGetByMd5(string md5, int type) => Get<FileCosModel>(Query(ApiUri.FileGetByMd5, ("md5", md5), ("type", type)));

        public static Task<ApiResult> FileUploadRecord(CloudPhoneUploadFileModel model) => Post(ApiUri.FileUploadRecord, model);

        public static Task<ApiResult> FileCenterGetFileByMd5(string md5) => Get(Query(ApiUri.FileCenterGetFileByMd5, ("md5", md5)));

        public static async Task<ApiResult> FileCenterUpload(FileStream stream)
        {
            // The form part's file name is the stream's file path without its directory.
            using var form = new MultipartFormDataContent { { new StreamContent(stream), "file", Path.GetFileName(stream.Name) } };
            return (await Http.PostFormAsync(ApiUri.FileCenterUpload, form, Auth)).Json<ApiResult>();
        }

        /// <summary>按 6 MB 分片上传，每片带上服务器对上一片返回的 fileKey/uploadId；progress 返回 true 时停止</summary>
        public static async Task<ApiResult> FileCenterBreakpointUpload(Stream stream, string md5, string fileName, bool isApk, string fileKey, string uploadId,
            Func<Stopwatch, long, int, int, bool> progress, CancellationToken token)
        {
            // Ceiling division with a minimum of one chunk. For example, 13 MiB gives (13+6-1)/6 =
            // 3, and an empty stream still sends one empty chunk.
            var count = (int)Math.Max(1, (stream.Length + ChunkSize - 1) / ChunkSize);
            // One buffer is reused for every chunk. Each form is posted and awaited before the
            // next read overwrites it.
            var buffer = new byte[ChunkSize];
            var sw = Stopwatch.StartNew();
            long sent = 0;
            ApiResult result = null;
            for (var i = 1; i <= count; i++)
            {
                token.ThrowIfCancellationRequested();
                // Reads a full chunk, or fewer bytes only at the end of the stream. With
                // throwOnEndOfStream false, the short last chunk does not throw.
                var read = await stream.ReadAtLeastAsync(buffer, ChunkSize, false, token);
                // Chunks are numbered from 1, and each one carries the total, as in chunk 3 of
                // chunks 3. Null md5, fileName, fileKey and uploadId are sent as empty text.
                using var form = new MultipartFormDataContent
                {
                    { new ByteArrayContent(buffer, 0, read), "file", fileName },
                    { new StringContent(md5 ?? ""), "md5" },
                    { new StringContent(fileName ?? ""), "fileName" },
                    { new StringContent(i.ToString()), "chunk" },
                    { new StringContent(count.ToString()), "chunks" },
                    { new StringContent(isApk ? "1" : "0"), "isApk" },
                    { new StringContent(fileKey ?? ""), "fileKey" },
                    { new StringContent(uploadId ?? ""), "uploadId" }
                };
                result = (await Http.PostFormAsync(ApiUri.FileCenterBreakpointUpload, form, Auth)).Json<ApiResult>();
                // Stops at the first chunk whose reply is null or lacks success, and returns that
                // reply. When the server sends no success flag, success falls back to status 0.
                if (result?.success != true) return result;
                // A reply without a fileKey or uploadId keeps the previous value, so a key
                // received once is carried through the later chunks.
                fileKey = result.As<string>("fileKey") ?? fileKey;
                uploadId = result.As<string>("uploadId") ?? uploadId;
                sent += read;
                // progress receives the running stopwatch, bytes sent so far, the chunk number and
                // the total. If it returns true, the upload stops after this chunk and the method
                // returns null.
                if (progress?.Invoke(sw, sent, i, count) == true) return null;
            }
            // After all chunks succeed, this is the last chunk's reply.
            return result;
        }
    }
}
