/*
 * The window side of the static state: the main window and its content frame, dictionaries of
 * opened stream windows and their view models keyed by phone id, placement helpers, pack resource
 * lookups and the maintenance check. Both placement helpers fall back to centering on the screen
 * work area when the owner is null, hidden or minimized.
 */
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalveLix.Models;
using ZalveLix.ViewModels;
using ZalveLix.ViewModels.Main;
using ZalveLix.Views;

namespace ZalveLix
{
    /// <summary>V 的窗口部分：主窗口、已打开的流窗口、窗口定位和资源</summary>
    public static partial class V
    {
        public static MainView MainWindow { get; set; }

        /// <summary>
        /// Null while no main window is set.
        /// </summary>
        public static Frame MainFrame => MainWindow?.xMainFrame;

        /// <summary>已打开的流窗口，按手机ID</summary>
        public static ConcurrentDictionary<long, VMediaChannelView> OpenedWindows => Opened.Windows;

        /// <summary>已打开流窗口的视图模型，按手机ID</summary>
        public static ConcurrentDictionary<long, VMediaChannelViewModel> OpenedVM => Opened.ViewModels;

        /// <summary>流窗口单独存放，使 V 在没有 WPF 处也能加载</summary>
        static class Opened
        {
            public static readonly ConcurrentDictionary<long, VMediaChannelView> Windows = new();

            public static readonly ConcurrentDictionary<long, VMediaChannelViewModel> ViewModels = new();
        }

        public static bool IsWindowOpenedZero { get; set; } = true;

        /// <summary>窗口居中于所有者（没有所有者时居中于屏幕）</summary>
        public static void CenterOwner(Window owner, Window window)
        {
            if (owner == null || !owner.IsVisible || owner.WindowState == WindowState.Minimized)
            {
                // Centered in the work area, which leaves out the taskbar. Before layout
                // ActualWidth is 0, so an unmeasured window lands with its top-left corner at the
                // center.
                window.Left = (SystemParameters.WorkArea.Width - window.ActualWidth) / 2;
                window.Top = (SystemParameters.WorkArea.Height - window.ActualHeight) / 2;
                return;
            }
            // A maximized owner is treated as sitting at 0,0. Example: an owner at (100,50) sized
            // 800×600 and a 400×300 window give Left 300 and Top 200.
            var (left, top) = owner.WindowState == WindowState.Maximized ? (0d, 0d) : (owner.Left, owner.Top);
            window.Left = left + (owner.ActualWidth - window.ActualWidth) / 2;
            window.Top = top + (owner.ActualHeight - window.ActualHeight) / 2;
        }

        /// <summary>提示框置于所有者上部，水平居中</summary>
        public static void CenterOwner2(Window owner, Window toast)
        {
            CenterOwner(owner, toast);
            // The horizontal position comes from CenterOwner; only Top moves, to a quarter of the
            // owner's height. For example, owner Top 50 and height 600 give 200, whatever the
            // toast's height.
            if (owner != null && owner.IsVisible && owner.WindowState != WindowState.Minimized)
                toast.Top = (owner.WindowState == WindowState.Maximized ? 0 : owner.Top) + owner.ActualHeight / 4;
        }

        /// <summary>
        /// Absolute pack URI into the application's own resources. The path must start with a
        /// slash, like the paths GetImageSource returns.
        /// </summary>
        public static Uri GetResource(string path) => new Uri("pack://application:,,," + path, UriKind.Absolute);

        public static ImageSource GetResourceImage(string path) => new BitmapImage(GetResource(path));

        /// <summary>按后缀取文件图标</summary>
        public static string GetImageSource(string suffix)
        {
            // Leading dots are stripped and case is ignored, so ".PNG" maps to the image icon.
            // Unknown or empty suffixes get the generic file icon.
            return suffix.TrimStart('.').ToLower() switch
            {
                "apk" or "xapk" => "/Resource/Images/apk_icon.png",
                "jpg" or "jpeg" or "png" or "gif" or "bmp" or "webp" => "/Resource/Images/image_icon.png",
                "mp4" or "avi" or "mkv" or "mov" or "flv" => "/Resource/Images/video_icon.png",
                _ => "/Resource/Images/file_icon.png"
            };
        }

        /// <summary>查询维护状态；维护中显示维护公告（公告会关闭程序）</summary>
        public static async void Maintenance(bool fromMainWindow)
        {
            // A failed request, an unparsable body or missing data all return without a dialog.
            var model = (await Http.GetAsync(ApiUri.Maintenance))?.Json<ApiResult>()?.As<MaintenanceModel>("data");
            if (model?.maintenance != true) return;
            // The owner passed is the first open LoginView, or null when none is open.
            MaintenanceViewModel.ShowDialog(VWindow.Get<LoginView>(), model);
        }
    }
}
