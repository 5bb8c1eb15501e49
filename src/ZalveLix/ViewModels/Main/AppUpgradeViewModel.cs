/*
 * Holds the version info shown in the upgrade prompt. Upgrade closes the prompt and opens the
 * download page in a dialog. The dialog is hosted on the login window if one is open, otherwise on
 * the main window. A necessary upgrade hides the dialog's close button.
 */
using System.Windows;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Pages.Main;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.Main
{
    public class AppUpgradeViewModel : ViewModelBase
    {
        public AppUpgradeViewModel(UpgradeVersionInfoModel versionInfoModel)
        {
            Info = versionInfoModel;
        }

        public UpgradeVersionInfoModel Info { get; }

        public System.Windows.Window View { get; set; }

        public void Close()
        {
            View?.Close();
        }

        public void Upgrade()
        {
            // The prompt window is closed before the download dialog is shown.
            Close();

            Window window = VWindow.Get<Views.LoginView>();
            window ??= V.MainWindow;

            UpgradeDownload upgradeDownload = new UpgradeDownload();
            // 1 marks a dialog hosted on the login window, 0 one hosted on the main window.
            upgradeDownload.showPositon = window is Views.LoginView ? 1 : 0;
            upgradeDownload.isNecessary = Info.necessary;

            var title = "LPCloud更新到版本号" + Info.newVersion;
            var closeButtonVisibility = Info.necessary ? Visibility.Collapsed : Visibility.Visible;
            VDialogPage.Show(upgradeDownload, title, window, closeButtonVisibility);
        }
    }
}
