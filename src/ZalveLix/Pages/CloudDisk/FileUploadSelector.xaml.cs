/*
 * Offers upload sources for the cloud disk. The local source validates the chosen files, queues
 * them on the shared transfer manager and switches the UI to the transfer list. A selection is
 * limited to 20 files and 4 GiB in total, and the remaining cloud space is checked before anything
 * is queued. Choosing the cloud-phone source closes this window and opens a separate selector
 * owned by the main window.
 */
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk;

public partial class FileUploadSelector : Window
{
    /// <summary>
    /// Target folder for queued uploads. The fallback in btnLocal_Click applies only when this is
    /// set to null, not to the default empty string.
    /// </summary>
    public string LocationPath { get; set; } = "";
    public FileUploadSelector()
    {
        InitializeComponent();
        Loaded += FileUploadSelector_Loaded;
    }

    private void FileUploadSelector_Loaded(object sender, RoutedEventArgs e)
    {
        this.Height = 205;
    }

    private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        DragMove();
    }

    private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        this.Close();
    }

    private async void btnLocal_Click(object sender, RoutedEventArgs e)
    {
        OpenFileDialog dialog = new OpenFileDialog();
        dialog.Multiselect = true;
        if (dialog.ShowDialog() == true)
        {
            if (dialog.FileNames.Length > 20)
            {
                VToastBox.ShowWarning("只支持同时上传20个文件");
                return;
            }
            List<FileInfo> files = new List<FileInfo>();
            foreach (var item in dialog.FileNames)
            {
                files.Add(new FileInfo(item));
            }
            // 4,294,967,296 bytes is 4 GiB. The check uses greater-than, so exactly 4 GiB is
            // accepted.
            double max = 4_294967296;
            //文件总大小不能超过4G
            long totalSize = files.Sum(x => x.Length);
            if (totalSize > max)
            {
                VToastBox.ShowWarning("上传文件大小不能超过4G");
                return;
            }
            //验证空间大小
            if (await IsCloundSpaceShort(totalSize))
            {
                VToastBox.ShowWarning("云手机云盘空间不足");
                return;
            }
            files.ForEach(x =>
            {
                // Each file becomes its own upload entry with an empty Href.
                HttpFileInfo info = new LocalFileInfo(x, HttpFileTransferType.Upload);
                info.DirName = LocationPath ?? "/我的云盘";
                info.Href = "";
                HttpFileTransfer.Current.Add(info);
            });
            this.Close();
            ChuanShuPage chuanShuPage = new();
            UINav.Navigate(chuanShuPage, new List<System.Windows.Documents.Run>()
            {
                UINav.RunText("云盘", new DiskMain()),
                UINav.RunText("传输列表"),
            });
            // The completion callback switches to the page's dispatcher before selecting the
            // upload tab, because it touches WPF controls.
            HttpFileTransfer.Current.Start(x =>
            {
                chuanShuPage.Dispatcher.Invoke(() =>
                {
                    chuanShuPage.RdoChecked(chuanShuPage.rdoUpload);
                });
            });
            // Recording the daily upload task is best effort: any failure is swallowed, and the
            // uploads have already started by this point.
            try
            {
                _ = await Http.PostAsync(ApiUri.AddUserTaskDaily, "{\"taskType\": \"UPLOAD_CLOUD_DISK_TASK\"}", V.AuthorizationHeader);
            }
            catch { }
        }
    }

    /// <summary>
    /// A missing capacity result counts as enough space, so the upload goes ahead. Otherwise the
    /// total size is compared with surplusB.
    /// </summary>
    private async Task<bool> IsCloundSpaceShort(long size)
    {
        var capacity = await VLogic.GetCapacityVolum();
        if (capacity == null)
        {
            return false;
        }
        return size > capacity.surplusB;
    }

    private void btnCloudPhone_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
        new CloudPhoneSelector() { Owner = V.MainWindow }.ShowDialog();
    }

    private void btnThirdParty_Click(object sender, RoutedEventArgs e)
    {

    }

    private void Title_Move(object sender, MouseButtonEventArgs e)
    {
        this.DragMove();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        this.Close();
    }
}
