/*
 * Shows the PC's current Wi-Fi name and sends it to the server. On load, a VWifi is created and
 * its SSID is shown only if some page has already refreshed it during this run. Refresh checks
 * that Wi-Fi is available and connected, then reloads the SSID. Sync refreshes first when the box
 * is empty, then sends the Wi-Fi info and reports the result with a toast.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.Main {
    /// <summary>
    /// Wifi_tongbu.xaml 的交互逻辑
    /// </summary>
    public partial class Wifi_tongbu : Page {
        public Wifi_tongbu() {
            InitializeComponent();

            this.Loaded += Wifi_tongbu_Loaded;
        }
        private Window window;
        private VWifi wifi;
        private void Wifi_tongbu_Loaded(object sender, RoutedEventArgs e) {
            // The hosting window comes from the page's tag and owns every toast on this page.
            window = (Window)UI.GetTag(this);
            wifi = new VWifi();
            if (isSetSSID) {
                xtxtwifi.Text = wifi.SSID;
            }
        }
        /// <summary>
        /// Static, so one successful refresh makes later instances of the page prefill the SSID for
        /// the rest of the process.
        /// </summary>
        static bool isSetSSID = false;

        /// <summary>
        /// With an empty box a refresh is attempted first, but the sync continues whether that
        /// refresh succeeded or not.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e) {
            if (string.IsNullOrWhiteSpace(xtxtwifi.Text)) {
                Button_Click_1(sender, e);
            }
            var btn = (Button)sender;
            btn.IsEnabled = false;
            var result = await VLogic.SyncWifi(wifi);

            if (result?.IsSuccess == true) {
                VToastBox.Show(window, result.msg ?? "操作成功", 60, 170, 2000, VToastState.Success);
            }
            else
                VToastBox.Show(window, result?.msg ?? "操作失败", 60, 170, 2000, VToastState.Error);
            // The button stays disabled one second past the toast, so repeated clicks cannot send
            // requests back to back.
            await Task.Delay(1000);
            btn.IsEnabled = true;
        }

        /// <summary>
        /// Checks run in order: no Wi-Fi, then not connected, then unchanged SSID. Each shows a
        /// warning and returns without setting isSetSSID.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e) {
            if (!VWifi.IsWifiNetworkAvailable) {
                VToastBox.Show(window, "当前没有无线网络，请确认你的无线网络是否正常!", 60, 170, 2000, VToastState.Warning);
                return;
            }
            if (!VWifi.IsWifiNetworkConnected) {
                VToastBox.Show(window, "请确认你是否正常连接无线网络!", 60, 170, 2000, VToastState.Warning);
                return;
            }
            wifi.LoadWifi();
            if (xtxtwifi.Text == wifi.SSID) {
                VToastBox.Show(window, "WIFI信息无更新", 60, 170, 2000, VToastState.Warning);
                return;
            }
            xtxtwifi.Text = wifi.SSID;
            VToastBox.Show(window, "WIFI信息已更新", 60, 170, 2000, VToastState.Success);
            isSetSSID = true;
        }
    }
}
