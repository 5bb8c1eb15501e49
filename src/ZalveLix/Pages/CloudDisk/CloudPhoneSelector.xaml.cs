/*
 * A window that loads the user's cloud phones on open, shows those with a positive validTime, and
 * otherwise shows an empty-state panel. Double-clicking a phone gets its token and address, opens
 * a WebSocket through a new upload window, and on success closes this selector and shows that
 * window modally. Each failure along the way ends in a warning toast.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Business;
using ZalveLix.Models;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk
{
    /// <summary>
    /// CloudPhoneSelector.xaml 的交互逻辑
    /// </summary>
    public partial class CloudPhoneSelector : Window
    {
        public CloudPhoneSelector()
        {
            InitializeComponent();
            this.Loaded += CloudPhoneSelector_Loaded;
        }

        private async void CloudPhoneSelector_Loaded(object sender, RoutedEventArgs e)
        {
            // A null result falls through to the fallback message, and the method still continues,
            // so a failed call ends in the empty-state panel.
            var mob = (await Http.GetAsync(ApiUri.CPhoneListGet, V.AuthorizationHeader)).Json<ApiResult<DataEx<CloudPhoneModel>>>();
            if (!(mob?.IsSuccess ?? false))
            {
                VToastBox.Show(mob?.msg ?? "操作失败");
            }

            var phones = mob?.As()?.diskInfo;
            if (phones != null && phones.Count > 0)
            {
                bdlist.Visibility = Visibility.Visible;
                gwushouji.Visibility = Visibility.Hidden;

                // Walking backward lets RemoveAt skip nothing: with validTimes [0, 5], i=1 keeps
                // the second item and i=0 removes the first.
                for (int i = phones.Count - 1; i >= 0; i--)
                {
                    if (phones[i].validTime <= 0)
                    {
                        phones.RemoveAt(i);
                    }
                }

                xList.ItemsSource = phones;
            }
            else
            {
                bdlist.Visibility = Visibility.Hidden;
                gwushouji.Visibility = Visibility.Visible;
            }

            // Checked again because filtering may empty the list after the first branch already
            // made it visible, for example when every validTime is 0.
            if (phones == null || phones.Count == 0)
            {
                bdlist.Visibility = Visibility.Hidden;
                gwushouji.Visibility = Visibility.Visible;
            }

            xList.SelectedIndex = 0;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is held, which these mouse-down
            // handlers ensure.
            this.DragMove();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void xList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private async void Grid_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Single clicks are ignored; only ClickCount 2 acts on the item bound to the clicked
            // Grid.
            Grid selectitem = (Grid)sender;
            var phone = (CloudPhoneModel)selectitem.DataContext;
            if (e.ClickCount == 2)
            {
                if (phone != null)
                {
                    var pwin = new CloudPhoneUpload();
                    // Only when this returns true does the code build the WebSocket address from
                    // the phone's internetHttp, localIp and cardToken.
                    var gotToken = await VLogic.GetCloudPhoneTokenAndIp(phone);
                    if (!gotToken)
                    {
                        VToastBox.ShowWarning("网络繁忙，请稍后再试");
                        return;
                    }

                    var pwsconnected = await pwin.ConnectWebSocket($"ws://{phone.internetHttp}/businessChannel?cardIp={phone.localIp}&token={phone.cardToken}&type=business");
                    if (pwsconnected)
                    {
                        // The selector closes before ShowDialog, so the upload window is owned by
                        // the main window rather than by this one.
                        this.Close();
                        pwin.CloudPhoneSN = phone.sn;
                        pwin.userCardId = phone.id.ToString();
                        pwin.CloudPhoneName = phone.diskName;
                        pwin.Owner = V.MainWindow;

                        pwin.ShowDialog();
                    }
                    else
                    {
                        VToastBox.ShowWarning("网络繁忙，请稍后再试");
                    }
                }
                else
                {
                    VToastBox.ShowWarning("网络繁忙，请稍后再试");
                }


            }

        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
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
}
