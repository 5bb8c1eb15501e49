/*
 * Window for uploading a cloud phone's files to the cloud disk. It owns a websocket client to the
 * phone's business channel. The caller sets the phone fields and awaits ConnectWebSocket. The
 * title is filled in on Loaded, and the client is disposed when the window closes.
 */
using System.Windows;
using System.Windows.Input;
using WatsonWebsocket;

namespace ZalveLix.Pages.CloudDisk
{
    /// <summary>
    /// 云手机上传到云盘：连上云手机业务通道后显示的窗口
    /// </summary>
    public partial class CloudPhoneUpload : Window
    {
        private WatsonWsClient ws;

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
                // A malformed url makes the Uri constructor throw; the catch below turns that into
                // false.
                ws = new WatsonWsClient(new Uri(url));
                await ws.StartAsync();
                // Waits briefly after StartAsync before reading Connected, and reports that state.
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
            // CloudPhoneName must be set before the window loads, or the title ends in an empty
            // name.
            tbTitle.Text = "上传云手机文件 - " + CloudPhoneName;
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
            // Null-safe, because the window can close without ConnectWebSocket ever having been
            // called.
            ws?.Dispose();
        }
    }
}
