/*
 * Shows a window that either announces an available upgrade with its release notes (update mode)
 * or shows the installed version (check mode). When the window loads, it requests version info,
 * filling the title and the notes. In update mode it also swaps the image and sets up the buttons,
 * where a necessary upgrade hides Cancel. OK closes this window and opens an UpgradeDownload
 * dialog, owned by the login view or the main window depending on showPositon. Callers must set
 * showPositon between construction and Loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.Main {
    /// <summary>
    /// UpgradeInfo.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeInfo : Window {
        /// <param name="update">true 更新，false检查</param>
        public UpgradeInfo(bool update, bool _isNecessary = false) {
            InitializeComponent();
            this.Loaded += UpgradeInfo_Loaded;
            isUpdate = update;
            isNecessary = _isNecessary;
            // A necessary upgrade window is kept off the taskbar.
            if (_isNecessary) ShowInTaskbar = false;
        }
        /// <summary>
        /// Value 1 sends the version request without the authorization header and parents the
        /// download dialog on the login view; any other value uses the main window.
        /// </summary>
        public int showPositon = 0;
        bool isUpdate = false;
        bool isNecessary = false;
        UpgradeVersionInfoModel info;
        private async void UpgradeInfo_Loaded(object sender, RoutedEventArgs e) {
            sv.Visibility = Visibility.Visible;
            txtLogin.Visibility = Visibility.Collapsed;
            var result = await Http.GetAsync<ApiResult<UpgradeVersionInfoModel>>(ApiUri.GetUpgradeVerison, showPositon == 1 ? null : V.AuthorizationHeader);
            // Stored in the field too, because btnOk_Click reads newVersion from it later.
            var info = this.info = result.As();
            xTitle.Content = "LPCloud " + (isUpdate ? info?.newVersion : $"v{Application.ResourceAssembly.GetName().Version}");
            // "&&" in the notes marks a line break, and tabs and "&emsp;" each become three
            // spaces. For example, "A&&B" shows as two lines.
            xContent.Text = info == null ? "" : info.newVersionInfo.Replace("&&", "\n").Replace("\t", "   ").Replace("&emsp;", "   ");
            // In check mode the image and buttons keep their XAML settings.
            if (isUpdate) {
                img.Source = new BitmapImage(new Uri("../../Resource/Images/faxian_pic@2x.png", UriKind.Relative));
                if (isNecessary) {
                    btnCancel.Visibility = Visibility.Collapsed;
                    btnOk.Content = "立即升级";
                } else {
                    btnOk.Content = "去升级";
                    btnCancel.Visibility = Visibility.Visible;
                }
            }
        }
        private void Grid_MouseEnter(object sender, MouseEventArgs e) {
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e) {
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// The window closes first. A button whose text is "关闭" stops there; any other text opens
        /// the download dialog carrying the same showPositon and isNecessary. If Loaded has not
        /// finished, info is null and the dialog title has no version.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e) {
            this.Close();
            if (btnOk.Content.ToString() == "关闭")
                return;
            var upgradeDownLoad = new UpgradeDownload();
            upgradeDownLoad.showPositon = this.showPositon;
            upgradeDownLoad.isNecessary = isNecessary;
            VDialogPage.Show(
                upgradeDownLoad,
                "LPCloud更新到版本号" + info?.newVersion,
                showPositon == 1 ? (Window)VWindow.Get<Views.LoginView>() : V.MainWindow,
                isNecessary ? Visibility.Collapsed : Visibility.Visible
            );
        }
        /// <summary>
        /// Lets the borderless window be dragged by its grid.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.DragMove();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            this.Close();
        }
    }
}
