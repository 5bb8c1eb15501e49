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
    /// <summary>The window part of the program's context: the main window, the open stream windows, placing and resources.</summary>
    public static partial class V
    {
        public static MainView MainWindow { get; set; }

        public static Frame MainFrame => MainWindow?.xMainFrame;

        /// <summary>The open stream windows, by phone id.</summary>
        public static ConcurrentDictionary<long, VMediaChannelView> OpenedWindows => Opened.Windows;

        /// <summary>The view models of the open stream windows, by phone id.</summary>
        public static ConcurrentDictionary<long, VMediaChannelViewModel> OpenedVM => Opened.ViewModels;

        /// <summary>Holds the stream windows apart, so that V itself loads where WPF does not.</summary>
        static class Opened
        {
            public static readonly ConcurrentDictionary<long, VMediaChannelView> Windows = new();

            public static readonly ConcurrentDictionary<long, VMediaChannelViewModel> ViewModels = new();
        }

        public static bool IsWindowOpenedZero { get; set; } = true;

        /// <summary>Centres a window on its owner (on the screen when there is none).</summary>
        public static void CenterOwner(Window owner, Window window)
        {
            if (owner == null || !owner.IsVisible || owner.WindowState == WindowState.Minimized)
            {
                window.Left = (SystemParameters.WorkArea.Width - window.ActualWidth) / 2;
                window.Top = (SystemParameters.WorkArea.Height - window.ActualHeight) / 2;
                return;
            }
            var (left, top) = owner.WindowState == WindowState.Maximized ? (0d, 0d) : (owner.Left, owner.Top);
            window.Left = left + (owner.ActualWidth - window.ActualWidth) / 2;
            window.Top = top + (owner.ActualHeight - window.ActualHeight) / 2;
        }

        /// <summary>Places a toast in the upper part of its owner, centred across.</summary>
        public static void CenterOwner2(Window owner, Window toast)
        {
            CenterOwner(owner, toast);
            if (owner != null && owner.IsVisible && owner.WindowState != WindowState.Minimized)
                toast.Top = (owner.WindowState == WindowState.Maximized ? 0 : owner.Top) + owner.ActualHeight / 4;
        }

        public static Uri GetResource(string path) => new Uri("pack://application:,,," + path, UriKind.Absolute);

        public static ImageSource GetResourceImage(string path) => new BitmapImage(GetResource(path));

        /// <summary>The icon of a file by its suffix.</summary>
        public static string GetImageSource(string suffix)
        {
            return suffix.TrimStart('.').ToLower() switch
            {
                "apk" or "xapk" => "/Resource/Images/apk_icon.png",
                "jpg" or "jpeg" or "png" or "gif" or "bmp" or "webp" => "/Resource/Images/image_icon.png",
                "mp4" or "avi" or "mkv" or "mov" or "flv" => "/Resource/Images/video_icon.png",
                _ => "/Resource/Images/file_icon.png"
            };
        }

        /// <summary>Asks the maintenance server; while the service is down shows the notice, which closes the program.</summary>
        public static async void Maintenance(bool fromMainWindow)
        {
            var model = (await Http.GetAsync(ApiUri.Maintenance))?.Json<ApiResult>()?.As<MaintenanceModel>("data");
            if (model?.maintenance != true) return;
            MaintenanceViewModel.ShowDialog(VWindow.Get<LoginView>(), model);
        }
    }
}
