/*
 * Uploads a batch of local files to the file center and shows each file's progress as a
 * FileItemViewModel. Loaded turns every non-empty file into an item with status 3 (waiting) and
 * starts a background loop. Every three seconds the loop brings the number of status-4 (uploading)
 * items back up to three, checking storage space first. Each upload hashes the file, skips the
 * transfer when the server already knows that MD5, then saves a file record and ends at status 0
 * on success or 1 on failure. Close cancels the shared token, which stops the loop and any chunked
 * transfer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Models;
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class FileUploadViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set through init before Loaded runs; zero-length files are skipped.
        /// </summary>
        public List<FileInfo> Files { get; init; } = new List<FileInfo>();

        [ObservableProperty]
        private bool isNone;

        [ObservableProperty]
        private bool isEnabledBtn1;

        [ObservableProperty]
        private bool isEnabledBtn2 = true;
        /// <summary>
        /// Shared by the polling loop and every chunk upload, so one Cancel from Close stops both.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Raised after each item's file record is saved, whether or not saving the record
        /// succeeded.
        /// </summary>
        public System.Action OnItemUploadOk { get; init; }

        [ObservableProperty]
        private double width = 600;

        [ObservableProperty]
        private double height = 544;

        [ObservableProperty]
        private ObservableCollection<FileItemViewModel> fileInfoList = new();

        /// <summary>
        /// Holds whichever instance was constructed last.
        /// </summary>
        public static FileUploadViewModel Self { get; private set; }

        public FileUploadViewModel()
        {
            Self = this;
            cancellationTokenSource = new CancellationTokenSource();
        }

        public void Close()
        {
            cancellationTokenSource.Cancel();
            cancellationTokenSource.Dispose();
            VDialogPageView.Get(View)?.Close();
        }

        /// <summary>
        /// Cuts the name just after its first ".apk", ignoring case. For example, "game.APK.part"
        /// becomes "game.APK" and "x.apkg" becomes "x.apk"; names without ".apk" are returned
        /// unchanged.
        /// </summary>
        private string GetApkFileName(string fileName)
        {
            int index = fileName.IndexOf(".apk", StringComparison.OrdinalIgnoreCase);
            if (index >= 0)
                return fileName.Substring(0, index + 4);

            return fileName;
        }

        public void Loaded()
        {
            foreach (FileInfo file in this.Files)
            {
                if (file.Length > 0)
                {
                    string name = GetApkFileName(file.Name);

                    FileItemViewModel item = new FileItemViewModel(new FileUploadInfoModel()
                    {
                        suffix = Path.GetExtension(name),
                        fileName = name,
                        fileSpace = file.Length,
                        fileSize = V.GetFileSizeString(file.Length),
                    });
                    // 文件初始为等待上传
                    item.uploadStatus = 3;
                    // A fixed target path, copied into the file record after upload.
                    item.localPath = "/sdcard/download";
                    item.FileInfo = file;
                    this.FileInfoList.Add(item);
                }
            }
            StartUpload();
        }

        private async void StartUpload()
        {
            // Both buttons are disabled before uploading starts.
            IsEnabledBtn1 = false;
            IsEnabledBtn2 = false;
            await Task.Run(() =>
            {
                try
                {
                    // Only waiting items keep the loop alive. Items refused for space move to
                    // status 1, so the loop can end while uploads are still running.
                    while (this.FileInfoList.Count(x => x.uploadStatus == 3) > 0)
                    {
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();
                        var uploadIngCount = this.FileInfoList.Count(x => x.uploadStatus == 4);
                        // Keeps at most three uploads running at once. For example, with one item
                        // uploading, two more are started.
                        if (uploadIngCount < 3)
                        {
                            StartUpload(3 - uploadIngCount);
                        }
                        // StartUpload(count) is async void and is not awaited, so this pause is
                        // the only gap between rounds.
                        Thread.Sleep(3000);
                    }
                }
                catch (Exception ex)
                {
                    // Cancellation from Close arrives here as an OperationCanceledException, ends
                    // the loop, and is logged.
                    Serilog.Log.Error(ex, "ZalveLix");
                }
            });
        }

        private async void StartUpload(int count)
        {
            // A snapshot of the waiting items taken before the space query.
            List<FileItemViewModel> waitingItems = this.FileInfoList.Where(x => x.uploadStatus == 3).ToList();
            if (waitingItems == null || waitingItems.Count == 0)
                return;

            var space = await GetSpaceSize();
            // Bytes of items already uploading are added to the server's used figure, so the check
            // leaves room for them.
            var actualSize = this.FileInfoList.Where(x => x.uploadStatus == 4).Sum(x => x.Info.fileSpace);
            var t = Task.Factory.StartNew(() =>
            {
                foreach (var item in waitingItems.Take(count))
                {
                    // Example: Total 100, Used 60, in-flight 30 and an item of 20 gives 110 > 100,
                    // so the item fails. If the space query failed, Total and Used are 0 and every
                    // item is refused.
                    if (space.Used + actualSize + item.Info.fileSpace > space.Total)
                    {
                        item.uploadStatus = 1;
                        item.FileStatus = "文件中心存储已满，请删除其他文件";
                        continue;
                    }
                    item.uploadStatus = 4;
                    item.FileStatus = "正在上传 0%";
                    // Status 4 is set before this unawaited async void call, so the loop's next
                    // count already includes the item.
                    UploadAsync(item);
                }
            });
            // Waits only for the loop that starts the uploads, not for the uploads themselves.
            Task.WaitAll(t);
        }

        private async void UploadAsync(FileItemViewModel fileItem)
        {
            try
            {
                using var stream = fileItem.FileInfo.OpenRead();
                string md5 = "";
                md5 = await MD5Checker.GetMD5(stream);

                ApiResult apiResult = await VLogic.FileCenterGetFileByMd5(md5);
                // The chunked upload runs only when the server returns no fileKey for this MD5.
                if (apiResult == null || !apiResult.IsSuccess || string.IsNullOrWhiteSpace(apiResult.As<string>("fileKey")))
                {
                    apiResult = await VLogic.FileCenterBreakpointUpload(stream, md5, fileItem.Info.fileName, fileItem.IsApk, null, null, (Stopwatch dt, long bytes, int i, int count) =>
                    {
                        // Throwing here on cancellation aborts the transfer; the catch below then
                        // marks the item as failed.
                        cancellationTokenSource.Token.ThrowIfCancellationRequested();

                        // Progress is chunks done over total chunks. For example, i = 3 of count =
                        // 12 shows 25%.
                        fileItem.FileStatus = "正在上传 " + V.Round(((double)i / count) * 100, "0") + "%";
                        return false;
                    }, cancellationTokenSource.Token);
                }

                if (apiResult != null && apiResult.success)
                {
                    string fileIconId = apiResult.As<string>("fileChildKey");
                    string version = apiResult.As<string>("versionName");
                    string packageName = apiResult.As<string>("packageName");
                    string fileKey = apiResult.As<string>("fileKey");
                    // A response with code "-1" counts as a failure even though success is set.
                    if (apiResult.code != "-1")
                    {
                        CloudPhoneUploadFileModel model = new CloudPhoneUploadFileModel()
                        {
                            fileKey = fileKey,
                            fileName = fileItem.Info.fileName,
                            totalSize = fileItem.Info.fileSpace,
                            fileSpace = fileItem.Info.fileSpace,
                            md5 = apiResult.As<string>("md5"),
                            uploadStatus = 0,
                            localPath = fileItem.localPath,
                            suffix = fileItem.Info.suffix,
                            packageName = packageName,
                            version = version,
                            fileIconId = fileIconId,
                        };
                        fileItem.Info.fileKey = model.fileKey;
                        apiResult = await VLogic.UploadFileRecords(model);
                        fileItem.FileStatus = apiResult?.IsSuccess == true ? "上传成功" : "上传失败";
                        // Status 0 means success and 1 means failure, matching the text set just
                        // above.
                        fileItem.uploadStatus = !(apiResult?.IsSuccess ?? false) ? 1 : 0;
                        OnItemUploadOk?.Invoke();
                    }
                    else
                    {
                        fileItem.FileStatus = "上传失败";
                        fileItem.uploadStatus = 1;
                    }
                }
                else
                {
                    // A failed upload still saves a record, with uploadStatus 1 and no fileKey.
                    apiResult = await VLogic.UploadFileRecords(new CloudPhoneUploadFileModel()
                    {
                        fileName = fileItem.Info.fileName,
                        fileSpace = fileItem.FileInfo.Length,
                        md5 = fileItem.Info.md5,
                        suffix = fileItem.Info.suffix,
                        localPath = fileItem.localPath,
                        uploadStatus = 1,
                    });
                    fileItem.FileStatus = "上传失败";
                    fileItem.uploadStatus = 1;
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "ZalveLix");
                // Only this exception path sets analysisStatus to -1.
                fileItem.analysisStatus = -1;
                fileItem.uploadStatus = 1;
                fileItem.FileStatus = "上传失败";
            }
        }

        private async ValueTask<(long Total, long Used)> GetSpaceSize()
        {
            ApiResult apiResult = await VLogic.GetFileSpaceSize();
            if (apiResult != null && apiResult.IsSuccess)
            {
                long totalSize = apiResult.As<long>("totalSize");
                long usedAlreadySize = apiResult.As<long>("usedAlreadySize");
                return (totalSize, usedAlreadySize);
            }
            // A failed query returns zero total, which makes the space check in StartUpload(count)
            // refuse every non-empty item.
            return (0, 0);
        }
    }
}
