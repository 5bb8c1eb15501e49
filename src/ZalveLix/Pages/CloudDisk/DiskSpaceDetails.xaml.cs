/*
 * Shows cloud disk capacity and offers a route to buying more space. On load it fetches the
 * capacity details once. It fills the total, remaining and percent-used fields, or shows a warning
 * if the fetch returns null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudDisk
{
    /// <summary>
    /// 云盘存储空间详情
    /// </summary>
    public partial class DiskSpaceDetails : UserControl
    {
        public int DiskSpacefilter { get; set; }

        public DiskSpaceDetails()
        {
            InitializeComponent();
        }

        private async void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var capacity = await VLogic.GetCapacityDetails();
            if (capacity == null)
            {
                VToastBox.ShowWarning("获取云盘空间失败");
                return;
            }
            tbTotal.Text = capacity.inTotal;
            tbSurplus.Text = capacity.surplus;
            // The value is formatted to a string before parsing, so a non-numeric value or null
            // becomes 0. For example, 37.5 sets the bar to 37.5 and the text to "37.5%".
            double.TryParse($"{capacity.relative}", out var relative);
            pbUsed.Value = relative;
            tbRelative.Text = relative + "%";
        }

        private void BuyDisk_Click(object sender, RoutedEventArgs e)
        {
            // Navigates to BuyDisk with a two-Run path. "云盘" links to a new DiskMain; "云盘扩容" has
            // no target page.
            UINav.Navigate(new BuyDisk { DiskFilter = 0 }, new List<Run> { UINav.RunText("云盘", new DiskMain()), UINav.RunText("云盘扩容", null) });
        }
    }
}
