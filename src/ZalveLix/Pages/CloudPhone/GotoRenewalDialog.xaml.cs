/*
 * Backs a popup page shown in the mask layer under the key ADViewPopup; both buttons set isExit,
 * close that layer and record a stat event, and the first button also calls ToBuy.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// GotoRenewalDialog.xaml 的交互逻辑
    /// </summary>
    public partial class GotoRenewalDialog : Page
    {
        public CloudPhoneModel phoneObj;
        /// <summary>
        /// Set to true by both buttons and never reset here.
        /// </summary>
        public bool isExit;
        public GotoRenewalDialog()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.isExit = true;
            VMaskLayer.Close("ADViewPopup");
            // Set before ToBuy is called.
            BuyViewModel.ToPage = 1;
            V.MainWindow.VM.ToBuy();
            VLogic.SystemBuriedPointStat("激活码-断线-去购买");
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            this.isExit = true;
            VMaskLayer.Close("ADViewPopup");
            VLogic.SystemBuriedPointStat("激活码-断线-取消");
        }
    }
}
