/*
 * Downloads the latest installer into the temp folder and runs it once the download finishes. On
 * load, the page takes its host window from its tag, fetches version info and sizes the progress
 * bar from a range request. It then downloads the file in eight parallel chunks while progress
 * events update the bar and percentage on the UI thread. On success it starts the installer and
 * exits the process; on cancel, error or exception it closes the host window and shows a failure
 * toast.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ZalveLix.Common;
using ZalveLix.Models;
using ZalveLix.WindowViews;
using Serilog;
using Downloader;

namespace ZalveLix.Pages.Main
{
    /// <summary>
    /// 升级下载
    /// </summary>
    public partial class UpgradeDownload : Page
    {
        public UpgradeDownload()
        {
            InitializeComponent();
            this.Loaded += UpgradeDownload_Loaded;
        }
        /// <summary>
        /// When true, the host window is hidden from the taskbar during the download.
        /// </summary>
        public bool isNecessary
        {
            get;set;
        }
        /// <summary>
        /// A value of 1 fetches version info without the authorization header.
        /// </summary>
        public int showPositon
        {
            get; set;
        }
        /// <summary>
        /// The host window is read from the page tag on load and closed on any download failure.
        /// </summary>
        private Window pwindow;
        // 安装包存放的名称
        private string file = "";
        private async void UpgradeDownload_Loaded(object sender, RoutedEventArgs e)
        {
            pwindow = this.GetTag() as Window;
            if (isNecessary)
            {
                pwindow.ShowInTaskbar = false;
            }
            pwindow.Topmost = true;

            // 文件临时的存放路径
            var savePath = System.IO.Path.GetTempPath();

            xpb.Minimum = 0;

            try
            {
                // 获取版本信息
                var versionInfoModel = (await Http.GetAsync<ApiResult<UpgradeVersionInfoModel>>(
                    ApiUri.GetUpgradeVerison, showPositon == 1 ? null : V.AuthorizationHeader)).As();
#pragma warning disable CS0618
                var downUrl = versionInfoModel.downUrl;
#pragma warning restore CS0618

                // 下载
                var range = await Http.GetRangeAsync(downUrl, 0, 1);

                // The Length of the range response becomes the bar's maximum, so bar values are
                // counted in bytes received.
                xpb.Maximum = range.Length.Value;
                xTitle.Content = "LPCloud更新到版本 " + versionInfoModel.newVersion;

                // The name is a new GUID in N format (32 hex digits, no hyphens) plus .exe, so
                // each attempt writes a separate file.
                file = System.IO.Path.Combine(savePath, Guid.NewGuid().ToString("N").Replace("-", "")) + ".exe";

                xpb.ValueChanged += Xpb_ValueChanged;

                var downloadOpt = new DownloadConfiguration()
                {
                    // 线程数量  
                    ChunkCount = 8,
                    ParallelDownload = true,
                    BufferBlockSize = 8 * 1024,
                };
                var downloader = new DownloadService(downloadOpt);

                downloader.DownloadProgressChanged += (sender, e) =>
                {
                    // Progress is applied on the page's dispatcher before controls are touched;
                    // for example, 512 of 2048 bytes gives (int)(0.25 * 100) = 25%.
                    Dispatcher.Invoke(() =>
                    {
                        xpb.Value = e.ReceivedBytesSize;
                        var value = (int)(e.ReceivedBytesSize / (double)e.TotalBytesToReceive * 100);
                        xNum.Content = $"{value}%";
                    });
                };
                downloader.DownloadFileCompleted += (sender, e) =>
                {
                    // A cancelled download and a failed one both close the host window and show
                    // the same toast.
                    if (e.Cancelled)
                    {
                        Log.Error("下载被用户手动停止了。");
                        Dispatcher.Invoke(() =>
                        {
                            pwindow.Close();
                            VToastBox.Show("系统更新失败，请稍后再试");
                        });
                        return;
                    }

                    if (e.Error != null)
                    {
                        Log.Error("下载出错: " + e.Error.Message);
                        Dispatcher.Invoke(() =>
                        {
                            pwindow.Close();
                            VToastBox.Show("系统更新失败，请稍后再试");
                        });
                        return;
                    }

                    Log.Information("下载成功！");
                    // 直接运行
                    Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
                    // The app exits with code 0 right after launching the installer.
                    Environment.Exit(0);
                };

                await downloader.DownloadFileTaskAsync(downUrl, file);
            }
            catch (Exception exception)
            {
                // Failures in the version request, the range request or the download start end the
                // same way as a failed download.
                pwindow.Close();
                VToastBox.Show("系统更新失败，请稍后再试");
                Log.Error(exception, nameof(UpgradeDownload_Loaded));
            }
        }

        private async void Xpb_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
           
        }
    }
}
