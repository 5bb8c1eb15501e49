/*
 * Manages a cloud-phone file list: it loads stored file records and storage quota through VLogic,
 * lets the user pick local files to upload, and keeps FileInfoList in step as uploads progress,
 * finish or fail. Rows being uploaded sit both in FileInfoList and in the static
 * _fileItemViewModels list, which outlives the view model, so Loaded can put them back. Each
 * picked file is hashed with MD5 first. If the server already knows that hash, a record is created
 * without sending bytes; otherwise a task is queued on V.UploadMgr, and its callbacks create the
 * record and update the quota figures on the UI thread.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Win32;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.WindowViews;
using static ZalveLix.Foundation.VApkParser;

namespace ZalveLix.ViewModels.CloudPhone
{
    /// <summary>
    /// 文件列表
    /// </summary>
    public partial class FileViewModel : ViewModelBase
    {
        /// <summary>
        /// VM单例
        /// </summary>
        public static FileViewModel Self { get; private set; }

        /// <summary>
        /// 全部选中
        /// </summary>
        [ObservableProperty] private bool isAll = true;

        /// <summary>
        ///     删除按钮是否可用
        /// </summary>
        [ObservableProperty] private bool isEnabledDelete;

        /// <summary>
        /// 所有应用
        /// </summary>
        [ObservableProperty] private bool isApp;

        /// <summary>
        /// 图片
        /// </summary>
        [ObservableProperty] private bool isImage;

        /// <summary>
        /// 其他文件
        /// </summary>
        [ObservableProperty] private bool isFile;

        /// <summary>
        ///     全选按钮
        /// </summary>
        [ObservableProperty] private bool? isAllSelected = false;

        /// <summary>
        /// 是否为空
        /// </summary>
        [ObservableProperty] private bool isNone = true;

        /// <summary>
        /// Rows shown in the view. Uploading rows are inserted at index 0, so they stay in front,
        /// and finished records follow them; several methods find the first non-uploading row to
        /// insert at that boundary.
        /// </summary>
        [ObservableProperty] private ObservableCollection<FileItemViewModel> fileInfoList = [];

        /// <summary>
        /// Formatted total quota, set by LoadSpaceSize through V.GetFileSizeString.
        /// </summary>
        [ObservableProperty] private string spaceSize = "0G";

        [ObservableProperty] private string spaceUsedSize = "0G";

        /// <summary>
        /// Used share as a whole percent, truncated, for example 35% for 3.5 of 10 units.
        /// </summary>
        [ObservableProperty] private string spaceRatio = "0%";

        /// <summary>
        /// Raw used bytes, paired with SpaceEnd (total bytes) as the two ends of the usage bar.
        /// </summary>
        [ObservableProperty] private double spaceStart;

        [ObservableProperty] private double spaceEnd;

        /// <summary>
        /// Quota in bytes from LoadSpaceSize. It stays 0 until a load succeeds, so until then the
        /// quota check in OpenUploadView turns down any selection that has bytes.
        /// </summary>
        private long totalSize;

        /// <summary>
        /// Used bytes from the server, raised locally by each completed upload so the bar updates
        /// without a refetch.
        /// </summary>
        private long usedSize;

        /// <summary>
        /// Set while Refresh runs, so repeated calls during a refresh return at once.
        /// </summary>
        private bool isRefresh;

        /// <summary>
        /// Defaults to TencentCos; Loaded switches it to FileCenter when the storage config value
        /// is 0. It decides the dedup lookup, the upload task type and the record-creation path.
        /// </summary>
        private UploadServerType UploadServerType = UploadServerType.TencentCos;

        /// <summary>
        /// Pending uploads, shared by every instance because it is static. It holds at most 50
        /// entries through the check in OpenUploadView, and an entry is removed on completion,
        /// error, cancel or a dedup hit.
        /// </summary>
        private static readonly List<FileItemViewModel> _fileItemViewModels = new();

        public FileViewModel()
        {
            // Each new instance replaces Self, so OpenPushView's Self.FileInfoList refers to the
            // most recently constructed view model.
            Self = this;
        }

        /// <summary>
        /// Reads the storage config before any upload can start, then re-adds the pending uploads
        /// before LoadRecords(0). LoadRecords keeps uploading rows and only replaces finished ones,
        /// so the pending rows stay in front of the fetched records.
        /// </summary>
        public async void Loaded()
        {
            var res = await VLogic.GetStorageTypeConfigure();
            // A missing result or any value other than 0 leaves the server type at TencentCos.
            if (res?.As<int?>("storageTypeConfigure") == 0)
            {
                UploadServerType = UploadServerType.FileCenter;
            }

            // Gives this instance's list the rows of uploads started under an earlier instance.
            _fileItemViewModels.ForEach(FileInfoList.Add);
            await LoadRecords(0);
            await LoadSpaceSize();
        }

        /// <summary>
        /// Reloads the records for the last filter and the quota, then shows a success toast. An
        /// exception is logged rather than shown, and the finally block clears the guard so later
        /// refreshes are not blocked.
        /// </summary>
        public async void Refresh()
        {
            try
            {
                if (isRefresh) return;
                isRefresh = true;

                await LoadRecords(_fileType);
                await LoadSpaceSize();
                VToastBox.ShowSuccess("刷新成功");
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, nameof(Refresh));
            }
            finally
            {
                isRefresh = false;
            }
        }

        public void OpenUploadView()
        {
            // Lets the user pick several files, checks count and quota limits for the whole batch,
            // then starts the per-file work for each file, which runs until its first await before
            // the next file begins.
            var openFileDialog = new OpenFileDialog
            {
                Multiselect = true
            };
            openFileDialog.ShowDialog();
            // The dialog result is ignored; a cancelled dialog leaves FileNames empty, which ends
            // the method here.
            if (openFileDialog.FileNames.Length == 0) return;
            // The count includes uploads already pending, for example 45 pending plus 6 picked
            // gives 51, which turns down the whole selection.
            if (openFileDialog.FileNames.Length + _fileItemViewModels.Count > 50)
            {
                VToastViewModel.Show("同时上传文件数量不能超过50");
                return;
            }

            // The COS settings are required here whatever UploadServerType is.
            if (V.TencentCosInfo == null)
            {
                VToastViewModel.Show("上传失败");
                Serilog.Log.Error("未获取到Tencent cos info");
                return;
            }

            var files = openFileDialog.FileNames.Select(x => new FileInfo(x)).ToList();
            // Sums the picked bytes, the bytes of pending uploads and the used bytes. Example:
            // total 10 GB, used 8 GB, pending 1 GB and picked 1.5 GB gives 10.5 GB, so the batch
            // is rejected.
            if (files.Sum(x => x.Length)
                    + _fileItemViewModels.Sum(x => x.Info.fileSpace)
                    + usedSize > totalSize)
            {
                VToastViewModel.Show("上传文件大小不能超过总空间大小");
                return;
            }

            IsNone = false;
            // An async void lambda per file: ForEach moves on at the first await (the MD5 hash),
            // so files are hashed and uploaded concurrently and this method returns before any
            // finishes.
            files.ForEach(async void (fileInfo) =>
                          {
                              // Skips a name that is already uploading. Steps before the first
                              // await finish for one file before the next file's checks run, so
                              // duplicate names within the same pick are caught here too.
                              if (_fileItemViewModels.Any(e => e.Info.fileName == fileInfo.Name))
                              {
                                  VToastViewModel.Show(fileInfo.Name + "已经在上传");
                                  return;
                              }

                              // Skips a name already shown, which covers stored records of the
                              // current filter as well as rows added earlier in this pick.
                              if (FileInfoList.Any(x => x.Info.fileName == fileInfo.Name))
                              {
                                  VToastViewModel.Show(fileInfo.Name + "已存在");
                                  return;
                              }

                              var os = Environment.OSVersion;
                              var version = os.Version;
                              // Windows version 6.1 is treated as Windows 7, and APK parsing is
                              // skipped there, which leaves apk null.
                              var isWindows7 = (os.Platform == PlatformID.Win32NT) &&
                                               (version.Major == 6 && version.Minor == 1);
                              APKInfo apk = null;
                              apk = isWindows7 ? null : VApkParser.GetApkInfo(fileInfo.FullName);

                              var ext = fileInfo.Extension;
                              var name = fileInfo.Name;
                              // A file that parses as an APK without error but lacks the .apk
                              // extension is treated as an APK. For example "game.bin" gets ext
                              // ".apk" and the display name "game.bin.apk".
                              if (apk != null && string.IsNullOrWhiteSpace(apk.error) &&
                                  fileInfo.Extension.ToLower() != ".apk")
                              {
                                  ext = ".apk";
                                  name += ".apk";
                              }

                              // The storage key is built from the original file name, not from the
                              // possibly renamed display name.
                              var cos_key = V.TencentCosPath(fileInfo.Name);
                              FileItemViewModel itemViewModel;
                              // APK rows also carry the package name and version, falling back to
                              // the display name and "v0.0.0" when no parse result exists.
                              if (ext.ToLower() == ".apk")
                              {
                                  itemViewModel = new FileItemViewModel(
                                      new FileUploadInfoModel
                                      {
                                          suffix = ext,
                                          fileName = name,
                                          fileSpace = fileInfo.Length,
                                          fileSize = V.GetFileSizeString(fileInfo.Length),
                                          packageName = apk?.packageName ?? name,
                                          version = apk?.versionName ?? "v0.0.0"
                                      })
                                  {
                                      IsUploading = true,
                                      localPath = fileInfo.FullName
                                  };
                                  // With no parsed APK the icon is built from an empty byte array.
                                  itemViewModel.Icon = itemViewModel.GetIcon(apk?.iconData ?? []);
                                  // Inserted at the front, ahead of every finished record.
                                  FileInfoList.Insert(0, itemViewModel);
                              }
                              else
                              {
                                  FileInfoList.Insert(0,
                                                      itemViewModel = new FileItemViewModel(
                                                          new FileUploadInfoModel
                                                          {
                                                              suffix = ext,
                                                              fileName = name,
                                                              fileSpace = fileInfo.Length,
                                                              fileSize = V.GetFileSizeString(fileInfo.Length)
                                                          })
                                                      {
                                                          IsUploading = true,
                                                          localPath = fileInfo.FullName
                                                      });
                              }

                              // Registered as pending before the first await, so the count and
                              // quota checks and the duplicate-name check see it immediately.
                              _fileItemViewModels.Add(itemViewModel);

                              string md5;
                              using (var fs = fileInfo.OpenRead())
                              {
                                  // Hashes the whole file; the stream is closed by the using block
                                  // before any network call.
                                  md5 = await MD5Checker.GetMD5(fs);
                              }

                              // Dedup path: asks the FileCenter server whether it already holds
                              // content with this MD5.
                              if (UploadServerType == UploadServerType.FileCenter)
                              {
                                  var result = await VLogic.FileCenterGetFileByMd5(md5);
                                  // A non-empty fileKey means the server holds the content, so a
                                  // record is created from that result and no upload task is
                                  // queued.
                                  if (result != null && result.IsSuccess &&
                                      !string.IsNullOrWhiteSpace(result.As<string>("fileKey")))
                                  {
                                      var newModel =
                                          await OldUploadCompleted(result, name, ext, fileInfo.Length,
                                                                   fileInfo.FullName, md5);
                                      // A record counts as created only when the returned model
                                      // has a positive id.
                                      if (newModel is { id: > 0 })
                                      {
                                          //  "存在相同文件"
                                          if (FileInfoList.Any(x => x.Info.id == newModel.id))
                                          {
                                              VToastViewModel.Show(fileInfo.Name + "已存在");
                                              FileInfoList.Remove(itemViewModel);
                                              _fileItemViewModels.Remove(itemViewModel);
                                              return;
                                          }

                                          FileInfoList.Remove(itemViewModel);
                                          _fileItemViewModels.Remove(itemViewModel);
                                          // Counts the leading uploading rows to find the first
                                          // finished one. For example [uploading, uploading, done]
                                          // gives index 2, so the new record lands right after the
                                          // uploads.
                                          var index = 0;
                                          foreach (var x in FileInfoList)
                                          {
                                              if (x.IsUploading == false) break;
                                              index++;
                                          }

                                          FileInfoList.Insert(index, new FileItemViewModel(newModel));
                                      }
                                      else
                                      {
                                          FileInfoList.Remove(itemViewModel);
                                          _fileItemViewModels.Remove(itemViewModel);
                                          VToastViewModel.Show(fileInfo.Name + "上传失败");
                                      }

                                      // Ends this file's work whenever the server had the content,
                                      // whether the record was created or not.
                                      return;
                                  }
                              }
                              else
                              {
                                  // Dedup lookup for the TencentCos path. A hit returns an
                                  // existing file entry whose type and name are overwritten with
                                  // this pick's extension and display name before the record is
                                  // made.
                                  var result = await VLogic.FileGetByMd5(md5, 1);
                                  var data = result?.As();
                                  if (result != null && result.IsSuccess && data != null)
                                  {
                                      data.fileType = ext;
                                      data.fileName = name;
                                      var newModel = await NewUploadRecord(data);
                                      if (newModel is { id: > 0 })
                                      {
                                          //  "存在相同文件"
                                          if (FileInfoList.Any(x => x.Info.id == newModel.id))
                                          {
                                              VToastViewModel.Show(fileInfo.Name + "已存在");
                                              FileInfoList.Remove(itemViewModel);
                                              _fileItemViewModels.Remove(itemViewModel);
                                              return;
                                          }

                                          FileInfoList.Remove(itemViewModel);
                                          _fileItemViewModels.Remove(itemViewModel);
                                          var index = 0;
                                          foreach (var x in FileInfoList)
                                          {
                                              if (x.IsUploading == false) break;
                                              index++;
                                          }

                                          FileInfoList.Insert(index, new FileItemViewModel(newModel));
                                      }
                                      else
                                      {
                                          FileInfoList.Remove(itemViewModel);
                                          _fileItemViewModels.Remove(itemViewModel);
                                          VToastViewModel.Show(fileInfo.Name + "上传失败");
                                      }
                                      // As with FileCenter, a server hit never starts a transfer.
                                      return;
                                  }
                              }

                              // No server copy was found, so a real upload task is queued for the
                              // chosen server type.
                              if (UploadServerType == UploadServerType.FileCenter)
                              {
                                  // IsApk follows the original extension, so a renamed APK such as
                                  // "game.bin.apk" is sent with IsApk false.
                                  itemViewModel.UploadTask = V.UploadMgr.AddFileCenterUploadTask(fileInfo.FullName,
                                      ApiUri.FileCenterBreakpointUpload, new FileCenterUploadOptions
                                      {
                                          Md5 = md5,
                                          IsApk = fileInfo.Extension.ToLower() == ".apk",
                                          FileFrom = "client"
                                      });
                              }
                              else
                              {
                                  // The storage key is used both as the task key and as the object
                                  // path.
                                  itemViewModel.UploadTask = V.UploadMgr.AddTencentCosUploadTask(
                                      fileInfo.FullName, cos_key,
                                      new TencentCosUploadOptions
                                      {
                                          Bucket = V.TencentCosInfo.bucket,
                                          Region = V.TencentCosInfo.region,
                                          SecretId = V.TencentCosInfo.SecretId,
                                          SecretKey = V.TencentCosInfo.SecretKey,
                                          CosPath = cos_key
                                      });
                              }

                              // Progress arrives off the UI thread and is marshalled through the
                              // dispatcher. P2 formats 0.4567 as "45.67%".
                              itemViewModel.UploadTask.OnProgressChanged = (args) =>
                              {
                                  Application.Current.Dispatcher.Invoke(() =>
                                                                        {
                                                                            itemViewModel.ProgressSring =
                                                                                $"{args.Progress:P2}";
                                                                            itemViewModel.ProgressValue =
                                                                                args.Progress;
                                                                        });
                              };

                              // Removes the task and the pending entry first, then creates the
                              // record through the path that matches the server type. On success
                              // the placeholder row is swapped for a record row.
                              itemViewModel.UploadTask.OnCompleted = async (args) =>
                              {
                                  V.UploadMgr.RemoveTask(itemViewModel.UploadTask.Id);
                                  _fileItemViewModels.Remove(itemViewModel);
                                  if (UploadServerType == UploadServerType.FileCenter)
                                  {
                                      // FileCenter returns the stored file's keys in args.Result,
                                      // and OldUploadCompleted reads them from there.
                                      var model = await OldUploadCompleted(args.Result, name, ext, fileInfo.Length,
                                          fileInfo.FullName, md5);
                                      if (model is { id: > 0 })
                                      {
                                          itemViewModel.IsUploading = false;
                                          Application.Current.Dispatcher.Invoke(() =>
                                                                                {
                                                                                    VToastViewModel.Show(
                                                                                        args.FileName + "上传成功");
                                                                                    // Adds the uploaded size to the local usage rather
                                                                                    // than refetching. For example 3.5 GB used of 10 GB
                                                                                    // shows as 35%.
                                                                                    usedSize += args.FileSize;
                                                                                    SpaceUsedSize =
                                                                                        V.GetFileSizeString(
                                                                                            usedSize);
                                                                                    SpaceRatio = $"{(int)(((double)usedSize / (double)totalSize) * 100)}%";
                                                                                    SpaceStart = usedSize;
                                                                                    SpaceEnd = totalSize;
                                                                                    // Swaps the placeholder for the record row at the
                                                                                    // boundary after any uploads still running.
                                                                                    FileInfoList.Remove(itemViewModel);
                                                                                    var index = 0;
                                                                                    foreach (var x in FileInfoList)
                                                                                    {
                                                                                        if (x.IsUploading == false)
                                                                                            break;
                                                                                        index++;
                                                                                    }

                                                                                    FileInfoList.Insert(index,
                                                                                        new FileItemViewModel(model));
                                                                                });
                                      }
                                      else
                                      {
                                          Application.Current.Dispatcher.Invoke(() =>
                                                                                {
                                                                                    FileInfoList.Remove(
                                                                                        itemViewModel);
                                                                                    VToastViewModel.Show(
                                                                                        args.FileName + "上传失败");
                                                                                });
                                      }
                                  }
                                  else
                                  {
                                      // An APK with icon bytes and an icon path first uploads the
                                      // icon: it writes the bytes to a temp file named after the
                                      // icon and sends it under its own storage key. The key stays
                                      // empty when there is no icon.
                                      var key = "";
                                      if (apk?.iconData is { Length: > 0 } && !string.IsNullOrWhiteSpace(apk.iconPath))
                                      {
                                          try
                                          {
                                              var iconName = Path.GetFileName(apk.iconPath);
                                              // The last argument, 30 * 60, is 1800.
                                              var tencentCos = new VTencentCos(
                                                  V.TencentCosInfo.SecretId,
                                                  V.TencentCosInfo.SecretKey,
                                                  V.TencentCosInfo.region,
                                                  V.TencentCosInfo.bucket,
                                                  30 * 60);
                                              key = V.TencentCosPath(iconName);
                                              var iconTempPath = Path.Combine(Path.GetTempPath(), iconName);
                                              File.WriteAllBytes(iconTempPath, apk.iconData);
                                              await tencentCos.UploadFileAsync(iconTempPath, key);
                                          }
                                          catch (Exception ex)
                                          {
                                              // An icon failure is logged, and the key reset to
                                              // empty lets the record still be created without an
                                              // icon.
                                              key = "";
                                              Serilog.Log.Error(ex, "上传apk icon 失败");
                                          }
                                      }

                                      // Creates the record with the bucket, the file's storage key
                                      // and the icon key, plus the APK metadata when present.
                                      var model = await NewUploadRecord(V.TencentCosInfo.bucket, cos_key, key, apk,
                                                                        name,
                                                                        ext, fileInfo.Length, fileInfo.FullName, md5);
                                      if (model is { id: > 0 })
                                      {
                                          itemViewModel.IsUploading = false;
                                          Application.Current.Dispatcher.Invoke(() =>
                                                                                {
                                                                                    VToastViewModel.Show(null,
                                                                                        args.FileName + "上传成功");
                                                                                    usedSize += args.FileSize;
                                                                                    SpaceUsedSize =
                                                                                        V.GetFileSizeString(
                                                                                            usedSize);
                                                                                    SpaceRatio = $"{(int)(((double)usedSize / (double)totalSize) * 100)}%";
                                                                                    SpaceStart = usedSize;
                                                                                    SpaceEnd = totalSize;
                                                                                    FileInfoList.Remove(itemViewModel);

                                                                                    var index = 0;
                                                                                    foreach (var x in FileInfoList)
                                                                                    {
                                                                                        if (x.IsUploading == false)
                                                                                            break;
                                                                                        index++;
                                                                                    }

                                                                                    FileInfoList.Insert(index,
                                                                                        new FileItemViewModel(model));
                                                                                });
                                      }
                                      else
                                      {
                                          Application.Current.Dispatcher.Invoke(() =>
                                                                                {
                                                                                    VToastViewModel.Show(
                                                                                        args.FileName + "上传失败");
                                                                                });
                                      }
                                  }
                              };
                              // Logs the failure, drops the task and the pending entry, and
                              // removes the row on the UI thread.
                              itemViewModel.UploadTask.OnError = (args) =>
                              {
                                  Serilog.Log.Error("上传错误: " + args.ErrorMessage);
                                  if (args.Exception != null)
                                  {
                                      Serilog.Log.Error("异常详情: " + args.Exception.Message);
                                  }

                                  V.UploadMgr.RemoveTask(itemViewModel.UploadTask.Id);
                                  _fileItemViewModels.Remove(itemViewModel);
                                  Application.Current.Dispatcher.Invoke(() =>
                                  {
                                      FileInfoList.Remove(itemViewModel);
                                      // A TaskCanceledException or an ObjectDisposedException ends
                                      // the upload without a failure toast.
                                      if (args.Exception is TaskCanceledException ||
                                          args.Exception is ObjectDisposedException) return;
                                      VToastViewModel.Show(args.FileName + "上传失败");
                                  });
                              };
                          });
        }

        /// <summary>
        /// Creates a record after a TencentCos upload in two calls. FileUploadRecord registers the
        /// stored file, and its returned id becomes cosFileId; UploadFileRecords then creates the
        /// list record. It returns the record's "data" only when both succeed and null otherwise,
        /// which callers treat as failure.
        /// </summary>
        private async ValueTask<FileUploadInfoModel> NewUploadRecord(
            string bucketName, string fileKey, string fileChildKey, APKInfo apk, string fileName,
            string ext, long size, string fullName, string md5
        )
        {
            var upload = new CloudPhoneUploadFileModel
            {
                fileKey = fileKey,
                fileName = fileName,
                totalSize = size,
                fileSpace = size,
                md5 = md5,
                uploadStatus = 0,
                localPath = fullName,
                suffix = ext,
                packageName = apk?.packageName,
                version = apk?.versionName,
                fileChildKey = fileChildKey,
                storageType = UploadServerType == UploadServerType.TencentCos ? 1 : 0,
                bucketName = bucketName,
                fileSizeForBit = size,
                appLabel = apk?.appName,
                appPackageName = apk?.packageName,
                appVersion = apk?.versionName
            };

            var apiNew = await VLogic.FileUploadRecord(upload);
            if (apiNew?.IsSuccess != true)
            {
                return null;
            }

            // Links the list record to the file entry created by the first call.
            upload.cosFileId = apiNew.As<string>("id");

            var api = await VLogic.UploadFileRecords(upload);
            if (api == null)
            {
                return null;
            }

            return apiNew.IsSuccess && api.IsSuccess ? api.As<FileUploadInfoModel>("data") : null;
        }

        /// <summary>
        /// Creates a list record from a file entry the server already holds, found by the MD5
        /// lookup. Sizes, keys and APK metadata come from that entry, the local path is left empty,
        /// and the entry id becomes cosFileId.
        /// </summary>
        private async ValueTask<FileUploadInfoModel> NewUploadRecord(
            FileCosModel fileCos
        )
        {
            var api = await VLogic.UploadFileRecords(new CloudPhoneUploadFileModel
            {
                fileKey = fileCos.fileKey,
                fileName = fileCos.fileName,
                totalSize = fileCos.fileSizeForBit,
                fileSpace = fileCos.fileSizeForBit,
                md5 = fileCos.md5,
                uploadStatus = 0,
                localPath = "",
                suffix = fileCos.fileType,
                packageName = fileCos.appPackageName,
                version = fileCos.appVersion,
                fileIconId = fileCos.fileChildKey,
                cosFileId = $"{fileCos.id}",
                storageType = UploadServerType == UploadServerType.TencentCos ? 1 : 0
            });

            return api?.IsSuccess == true ? api.As<FileUploadInfoModel>("data") : null;
        }

        /// <summary>
        /// Creates a list record from a FileCenter response, used both for dedup hits and for
        /// finished uploads. The file key, icon key, package name and version name are read from
        /// the response; storageType is not set here.
        /// </summary>
        private static async ValueTask<FileUploadInfoModel> OldUploadCompleted(ApiResult result, string fileName,
            string ext, long size, string fullName, string md5)
        {
            var fileChildKey = result.As<string>("fileChildKey");
            var versionName = result.As<string>("versionName");
            var packageName = result.As<string>("packageName");
            var fileKey = result.As<string>("fileKey");
            var api = await VLogic.UploadFileRecords(new CloudPhoneUploadFileModel
            {
                fileKey = fileKey,
                fileName = fileName,
                totalSize = size,
                fileSpace = size,
                md5 = md5,
                uploadStatus = 0,
                localPath = fullName,
                suffix = ext,
                packageName = packageName,
                version = versionName,
                fileIconId = fileChildKey,
            });
            return api?.IsSuccess == true ? api.As<FileUploadInfoModel>("data") : null;
        }

        public void OpenDesc()
        {
            VDialogPageView.ShowDialog(new FileRulesDescView());
        }

        /// <summary>
        /// For an uploading row this acts as a cancel: the task, the pending entry and the row are
        /// removed, and IsNone is set once the list is empty. For a finished row it opens the push
        /// dialog for that single item.
        /// </summary>
        public void OpenPushView(FileItemViewModel vm)
        {
            if (vm.IsUploading)
            {
                // The task is removed only when the row has one; a row still being hashed has none
                // yet.
                if (vm.UploadTask?.Id != null)
                {
                    V.UploadMgr.RemoveTask(vm.UploadTask.Id);
                }

                _fileItemViewModels.Remove(vm);
                Application.Current.Dispatcher.Invoke(() =>
                                                      {
                                                          Self.FileInfoList.Remove(vm);
                                                          if (Self.FileInfoList.Count == 0)
                                                          {
                                                              IsNone = true;
                                                          }
                                                      });
                return;
            }

            VDialogPageView.ShowDialog(new FilePushView(new FilePushViewModel
            {
                FileUploadInfoModelList = [vm]
            }));
        }

        /// <summary>
        /// Loads quota and usage and fills the bar fields. On a failed or missing response the
        /// previous values stay.
        /// </summary>
        private async ValueTask LoadSpaceSize()
        {
            var api = await VLogic.GetFileSpaceSize();
            if (api != null && api.IsSuccess)
            {
                totalSize = api.As<long>("totalSize");
                usedSize = api.As<long>("usedAlreadySize");
                SpaceSize = V.GetFileSizeString(totalSize);
                SpaceUsedSize = V.GetFileSizeString(usedSize);
                // The ratio is truncated to a whole percent, for example 999 used of 1000 gives
                // 99%.
                SpaceRatio = $"{(int)(((double)usedSize / (double)totalSize) * 100)}%";
                SpaceStart = usedSize;
                SpaceEnd = totalSize;
            }
        }

        /// <summary>
        /// Last filter passed to LoadRecords; Refresh and ItemDelete reload with it.
        /// </summary>
        private int _fileType;

        /// <summary>
        /// Clears selection, replaces the finished rows with the first page of records for the
        /// filter, and keeps uploading rows in front. A null or empty result leaves only the
        /// uploads.
        /// </summary>
        public async ValueTask LoadRecords(int fileType)
        {
            IsEnabledDelete = false;
            IsAllSelected = false;
            _fileType = fileType;
            // Walks backwards so that RemoveAt does not shift the rows still to be checked.
            for (var index = FileInfoList.Count - 1; index >= 0; index--)
            {
                if (FileInfoList[index].IsUploading == false)
                {
                    FileInfoList.RemoveAt(index);
                }
            }

            // Fetches only page 1 with up to 100 records, so any records beyond that are not
            // listed.
            var result = await VLogic.GetPhoneFileRecords(fileType, 0, 1, 100);
            var records = result.As()?.list;
            if (records is { Count: > 0 })
            {
                IsNone = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    records.ForEach(x =>
                    {
                        FileInfoList.Add(new FileItemViewModel(x));
                    });
                });
            }
            else
            {
                // IsNone is true only when no uploading rows remain either.
                IsNone = FileInfoList.Count == 0;
            }
        }

        /// <summary>
        /// Same query as LoadRecords, but it returns the records without touching the list and
        /// gives an empty list instead of null.
        /// </summary>
        public async ValueTask<List<FileUploadInfoModel>> GetRecords(int fileType)
        {
            var result = await VLogic.GetPhoneFileRecords(fileType, 0, 1, 100);
            var records = result.As()?.list;
            records ??= new List<FileUploadInfoModel>();
            return records;
        }

        /// <summary>
        ///     全选
        /// </summary>
        public void AllItemSelected()
        {
            // A null (indeterminate) state counts as unchecked, and the value is applied to every
            // row, uploading rows included. The delete button ends up enabled when any row is
            // checked or when the list is empty, since All is true for an empty list.
            IsAllSelected ??= false;
            FileInfoList.ForEach(x => x.IsChecked = IsAllSelected.GetValueOrDefault());
            if (FileInfoList.All(x => x.IsChecked))
            {
                IsEnabledDelete = true;
                return;
            }

            if (FileInfoList.Any(x => x.IsChecked))
            {
                IsEnabledDelete = true;
                return;
            }

            IsEnabledDelete = false;
        }

        /// <summary>
        ///     单项选中
        /// </summary>
        public void ItemSelected(FileItemViewModel vm)
        {
            // Toggles the row, then sets the header box three ways: all checked gives true, some
            // checked gives null, none gives false. For example 2 of 3 checked gives null.
            vm.IsChecked = !vm.IsChecked;
            if (FileInfoList.All(x => x.IsChecked))
            {
                IsAllSelected = true;
                IsEnabledDelete = true;
                return;
            }

            if (FileInfoList.Any(x => x.IsChecked))
            {
                IsAllSelected = null;
                IsEnabledDelete = true;
                return;
            }

            IsAllSelected = false;
            IsEnabledDelete = false;
        }

        /// <summary>
        /// Asks for confirmation, then deletes only checked rows that are not uploading, by record
        /// id. The reload with the current filter clears the selection and the delete button.
        /// </summary>
        public async void ItemDelete()
        {
            if (!VDialogBox.Show(V.MainWindow, "确定删除所选上传记录？", "", MessageBoxButton.OKCancel,
                    new[] { "确定" }, null)) return;
            await VLogic.DeleteFileRecords(FileInfoList.Where(x => x.IsChecked && x.IsUploading == false).Select(
                x => x.Info.id).ToList(), 0);
            await LoadRecords(_fileType);
        }

        /// <summary>
        /// Cuts the name just after the first ".apk" in any case, 4 characters. For example
        /// "app.APK.1" gives "app.APK" with isApk true, and a name without ".apk" comes back
        /// unchanged with isApk false.
        /// </summary>
        public static string ApkFileName(string fileName, out bool isApk)
        {
            var n = fileName.IndexOf(".apk", StringComparison.OrdinalIgnoreCase);
            if (n >= 0)
            {
                isApk = true;
                return fileName[..(n + 4)];
            }

            isApk = false;
            return fileName;
        }

        /// <summary>
        /// Opens the push view in a non-device push mode with empty item and card lists.
        /// </summary>
        public void OpenUploadResult()
        {
            VDialogPageView.ShowDialog(new FilePushView(new FilePushViewModel
            {
                FileUploadInfoModelList = [],
                Title = " 进度",
                IsDevice = false,
                IsPush = true,
                UserCardIds = []
            }));
        }
    }
}
