/*
 * Dialog that asks for a local folder, then queues the chosen cloud disk files as downloads.
 * Download_Click adds one DownloadFileInfo per file, closes the dialog, opens the transfer list on
 * its download tab and starts the engine. The engine's callback refreshes that tab. The folder
 * chosen last is remembered across dialogs.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using ZalveLix.Common;
using ZalveLix.Controls;

namespace ZalveLix.Pages.CloudDisk
{
    /// <summary>
    /// 选择下载目录，把云盘文件加入传输列表
    /// </summary>
    public partial class FileDownloadSelector : Window
    {
        /// <summary>
        /// Static, so the folder is kept for the life of the process but not saved to disk.
        /// </summary>
        private static string lastDir;

        public List<DoucmentItem> Files { get; } = new List<DoucmentItem>();

        public FileDownloadSelector()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbTitle.Text = $"下载{Files.Count}个文件";
            // Falls back to the Downloads folder under the user profile until a download has been
            // made.
            txtPath.Text = lastDir ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
        }

        private void Change_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFolderDialog { InitialDirectory = txtPath.Text };
            if (dialog.ShowDialog(this) == true)
            {
                txtPath.Text = dialog.FolderName;
            }
        }

        private void Download_Click(object sender, RoutedEventArgs e)
        {
            var dir = txtPath.Text;
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(dir);
            lastDir = dir;
            foreach (var item in Files)
            {
                // A missing or non-numeric content length gives 0. ChuanShuPage then shows 0% for
                // this file until it completes.
                long.TryParse(item.getcontentlength, out var size);
                HttpFileTransfer.Current.Add(new DownloadFileInfo
                {
                    Name = item.FileName,
                    Path = Path.Combine(dir, item.FileName),
                    DirName = item.location,
                    Href = item.href,
                    UriPath = new Uri(ApiUri.DownCloundFile + "/" + V.User.username + item.location),
                    Size = size
                });
            }
            Close();
            // Filter 2 makes the new page open on the download tab.
            ChuanShuPage chuanShuPage = new() { ChuanShufilter = 2 };
            UINav.Navigate(chuanShuPage, new List<Run>
            {
                UINav.RunText("云盘", new DiskMain()),
                UINav.RunText("传输列表"),
            });
            // Files are queued before Start. RdoChecked moves itself to the UI thread, so the
            // callback can come from any thread.
            HttpFileTransfer.Current.Start(x =>
            {
                chuanShuPage.RdoChecked(chuanShuPage.rdoDownload);
            });
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
