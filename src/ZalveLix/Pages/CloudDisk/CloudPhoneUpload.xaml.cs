using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using WatsonWebsocket;
using ZalveLix.Common;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk
{
    /// <summary>
    /// 浏览云手机文件，经业务通道让云手机把所选文件上传到云盘
    /// </summary>
    public partial class CloudPhoneUpload : Window
    {
        private const string RootPath = "/sdcard";

        private WatsonWsClient ws;
        private string currentPath = RootPath;

        public string CloudPhoneSN { get; set; }
        public string userCardId { get; set; }
        public string CloudPhoneName { get; set; }

        public CloudPhoneUpload()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 连接云手机业务通道
        /// </summary>
        public async Task<bool> ConnectWebSocket(string url)
        {
            try
            {
                ws = new WatsonWsClient(new Uri(url));
                ws.MessageReceived += (_, e) => Dispatcher.Invoke(() => MessageReceived(e));
                await ws.StartAsync();
                await Task.Delay(50);
                return ws.Connected;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "CloudPhoneUpload.ConnectWebSocket");
                return false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbTitle.Text = "上传云手机文件 - " + CloudPhoneName;
            LoadFiles(RootPath);
        }

        private async void LoadFiles(string path)
        {
            currentPath = path;
            tbPath.Text = path;
            await ws.SendAsync(new { taskId = TaskId(), type = "getFileList", args = new { path } }.ToJson(), WebSocketMessageType.Text);
        }

        private void MessageReceived(MessageReceivedEventArgs e)
        {
            if (e.MessageType != WebSocketMessageType.Text) return;
            var json = Encoding.UTF8.GetString(e.Data);
            switch (json.As<string>("type"))
            {
                case "getFileList":
                    var files = json.As<List<PhoneFile>>("data") ?? new();
                    xList.ItemsSource = files.OrderByDescending(x => x.isDir).ThenBy(x => x.name).ToList();
                    tbNone.Visibility = files.Count == 0 ? Visibility.Visible : Visibility.Hidden;
                    break;
                case "uploadToCloudDisk":
                    var info = HttpFileTransfer.Current.Get(json.As<string>("name"));
                    if (info is WebSocketFileInfo)
                    {
                        info.State = json.As<int>("status") == 0 ? HttpFileState.Completed : HttpFileState.Errored;
                        VWindow.GetCurrentUserControl<ChuanShuPage>()?.RdoChecked(VWindow.GetCurrentUserControl<ChuanShuPage>().rdoUpload);
                    }
                    break;
            }
        }

        private void xList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (xList.SelectedItem is PhoneFile { isDir: true } f)
            {
                LoadFiles(f.path);
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            if (currentPath == RootPath) return;
            LoadFiles(currentPath[..currentPath.LastIndexOf('/')]);
        }

        private void Location_Click(object sender, RoutedEventArgs e)
        {
            var selector = new FileLocationSelector { Owner = this };
            selector.ShowDialog();
            if (!string.IsNullOrWhiteSpace(selector.PathSelector))
            {
                tbDir.Text = selector.PathSelector;
            }
        }

        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            var files = xList.SelectedItems.OfType<PhoneFile>().Where(x => !x.isDir).ToList();
            if (files.Count == 0)
            {
                VToastBox.ShowWarning("请选择要上传的文件");
                return;
            }
            if (files.Count > 20)
            {
                VToastBox.ShowWarning("只支持同时上传20个文件");
                return;
            }
            foreach (var f in files)
            {
                HttpFileTransfer.Current.Add(new WebSocketFileInfo
                {
                    Name = f.name,
                    Path = f.path,
                    DirName = tbDir.Text,
                    Size = f.size,
                    TransferType = HttpFileTransferType.Upload,
                    WS = ws,
                    Arg = new
                    {
                        taskId = TaskId(),
                        type = "uploadToCloudDisk",
                        args = new { name = f.name, path = f.path, dirName = tbDir.Text, userName = V.User.username, sn = CloudPhoneSN, userCardId }
                    }.ToJson()
                });
            }
            Hide();
            ChuanShuPage chuanShuPage = new();
            UINav.Navigate(chuanShuPage, new List<Run>
            {
                UINav.RunText("云盘", new DiskMain()),
                UINav.RunText("传输列表"),
            });
            HttpFileTransfer.Current.Start(x => chuanShuPage.RdoChecked(chuanShuPage.rdoUpload));
        }

        private void Title_Move(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ws?.Dispose();
        }

        private static string TaskId() => $"{Random.Shared.Next(100000, 1000000)}";

        /// <summary>
        /// 云手机上的一个文件
        /// </summary>
        private class PhoneFile
        {
            public string name { get; set; }
            public string path { get; set; }
            public long size { get; set; }
            public bool isDir { get; set; }
            public string Icon => isDir ? "📁" : "📄";
            public string SizeText => isDir ? "" : V.GetFileSizeString(size);
        }
    }
}
