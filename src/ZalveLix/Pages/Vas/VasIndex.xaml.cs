/*
 * Lists value-added services for the user's cloud phones. On load it fetches the phone list page
 * by page, keeps only phones that are not expired and have authPhone "0", formats each one's
 * remaining time and adds them to the phone picker. Scrolling the picker loads the next page,
 * guarded by isLoading and the page count. Choosing a phone queries its services and shows, fills
 * or hides the service cards. Each card's button reads the phone and service from the card's
 * DataContext to open the purchase page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Documents;
using ZalveLix.Common;
using ZalveLix.Models;

namespace ZalveLix.Pages.Vas
{
    /// <summary>
    /// VasIndex.xaml 的交互逻辑
    /// </summary>
    public partial class VasIndex : UserControl
    {
        public VasIndex()
        {
            InitializeComponent();
            Loaded += VasIndex_Loaded;
        }

        /// <summary>
        /// Total page count, computed from the first successful response; while it is 0, scrolling
        /// loads nothing.
        /// </summary>
        int pages;
        int total;
        int pageSize = 100;
        int pageCurrent = 1;
        bool isLoading;
        private void VasIndex_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {               
            xNone.Visibility = System.Windows.Visibility.Visible;
            xcmbChoosePhone.Checked += XcmbChoosePhone_Checked;
            xcmbChoosePhone.ScrollChanged += CmbChoosePhone_ScrollChanged;
            LoadAsync(1);
        }

        private async void XcmbChoosePhone_Checked(object sender, VasComboBoxItem e)
        {
            #region 选择云机已有增值服务

            ApiResult addedServices = 
                await Http.GetAsync<ApiResult>(ApiUri.QryAddedServiceCount + $"?userCardId={e.PhoneObj.id}", V.AuthorizationHeader);
            if (addedServices.IsSuccess)
            {
                List<Border> usedServices = new List<Border>();
                List<AddedValueServiceModel> addValue = addedServices.As<List<AddedValueServiceModel>>("data");
                if (addValue == null)
                    addValue = new List<AddedValueServiceModel>();

                foreach (var item in addValue)
                {

                    // Service cards inside spAddedServices are named by service code; a service
                    // with no matching card is ignored.
                    if (spAddedServices.FindName(item.code) is Border bd)
                    {
                        if (bd.Visibility == System.Windows.Visibility.Collapsed)
                        {
                            bd.Visibility = System.Windows.Visibility.Visible;
                        }

                        usedServices.Add(bd);
                        // For chargeType "1" the day count is shown, otherwise the use count; the
                        // unit characters are then stripped so int.Parse sees only the number.
                        string count = item.chargeType == "1" ? item.dayCount : item.count;
                        int n = int.Parse(count.Replace("剩", "").Replace("余", "").Replace("次", "").Replace("天", ""));

                        string colorStr;
                        // For chargeType "1", 2 days left shows red and 5 shows grey; for
                        // chargeType "2", only 0 or fewer uses shows red.
                        if (n < 3 && item.chargeType == "1" || n <= 0 && item.chargeType == "2")
                            colorStr = "#F04646";//红
                        else
                            colorStr = "#7E8495";//灰

                        // The card binds to count and strColor, and Button_Click reads obj and
                        // phone back from this object.
                        bd.DataContext = new
                        {
                            count,
                            strColor = colorStr,
                            obj = item,
                            phone = e.PhoneObj
                        };
                    }
                }

                // Cards left out of this response are hidden, so the cards of the previously
                // selected phone do not stay on screen.
                foreach (Border bd in this.spAddedServices.Children)
                {
                    if (!usedServices.Contains(bd))
                    {
                        bd.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
            #endregion
        }
        private async void LoadAsync(int page)
        {
            isLoading = true;
            ApiResult<DataEx<CloudPhoneModel>> result =
                await Business.VLogic.GetCloudPhoneList(page, pageSize, "", "", "", "");
            isLoading = false;

            xWhite.Visibility = System.Windows.Visibility.Collapsed;

            // On failure or an empty page it returns early, so xNone stays in whatever state it
            // had.
            if (result == null || !result.IsSuccess)
                return;
            List<CloudPhoneModel> l = result.As().diskInfo;

            if (l == null || l.Count == 0)
                return;


            total = result.As().total;
            // For example, total 250 with pageSize 100 gives 3 pages, and total 200 gives 2.
            pages = total % pageSize != 0 ? total / pageSize + 1 : total / pageSize;

            /*云机已过期、授权云机 不可选*/
            l = l.Where(x => x.overdue == false && x.authPhone == "0").ToList();
            
            if (l.Count == 0)
                return;

            xNone.Visibility = System.Windows.Visibility.Collapsed;
            List<VasComboBoxItem> items = new List<VasComboBoxItem>();

            foreach (var item in l)
            {
                string userTime = "";

                TimeSpan ts = TimeSpan.Zero;

                if (item.residueTime > 0)
                {
                    ts = TimeSpan.FromSeconds(item.residueTime);
                }
                else if (item.validTime > 0)
                {
                    // If parsing fails, endTime stays DateTime.MinValue and the check below leaves
                    // ts at zero.
                    DateTime.TryParse(item.exceptTime, out DateTime endTime);
                    if (endTime != DateTime.MinValue)
                    {
                        ts = endTime - V.ServerTime;
                    }
                }

                // Picks the finest detail by size: 4 days 5 hours shows days and hours, and 1 day
                // 5 hours 30 minutes also adds minutes; under a day it shows hours and minutes,
                // under an hour only minutes.
                if (ts != TimeSpan.Zero)
                {               
                    if (ts.Days >= 3)
                    {
                        userTime = $"（{ts.Days}天{ts.Hours}小时）";
                    }
                    else if (ts.Days > 0)
                    {
                        userTime += $"（{ts.Days}天{ts.Hours}小时{ts.Minutes}分钟）";
                    }
                    else if (ts.Hours > 0)
                    {
                        userTime = $"（{ts.Hours}小时{ts.Minutes}分钟）";
                    }
                    else
                    {
                        userTime = $"（{Math.Abs(ts.Minutes)}分钟）";
                    }
                }

                items.Add(new VasComboBoxItem()
                {              
                    PhoneObj = item,
                    DiskName = item.diskName,
                    TimeString = userTime,
                    VipType = item.buyVipType switch
                    {
                        "STAR" => "唔即",
                        "SVIP" => "星曜",
                        "STARPRO" => "PRO",
                        "STARRYSKY" => "星空",
                        _ => "星动",
                    },
                });
            }

            xcmbChoosePhone.Add(items);

            // Selects the first phone only when nothing is selected yet, so later pages do not
            // change the user's choice.
            if (xcmbChoosePhone.Selected == -1)
                xcmbChoosePhone.Selected = 0;
        }


        /// <summary>
        /// 列表滚动加载下一页
        /// </summary>
        private void CmbChoosePhone_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            // Returns while a load is running or once the last known page has been loaded.
            if (isLoading || pageCurrent >= pages) return;
            var item = sender as System.Windows.FrameworkElement;
            item.IsEnabled = false;
            LoadAsync(++pageCurrent);
            item.IsEnabled = true;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // dynamic is used because the DataContext is the anonymous object built in
            // XcmbChoosePhone_Checked.
            dynamic dc = (sender as Button).DataContext;
            CloudPhoneModel cpm = (CloudPhoneModel)dc.phone;
            AddedValueServiceModel ad = (AddedValueServiceModel)dc.obj;
            // The breadcrumb's first entry holds a new VasIndex to go back to; the second, the
            // current page, gets no target.
            UINav.Navigate(new Buy(ad, cpm),
                new List<Run>
                {
                    UINav.RunText("增值服务", new VasIndex()),
                    UINav.RunText("购买增值服务", null)
                });
        }

        /// <summary>
        /// 超值特惠 跳转到购买页
        /// </summary>
        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            V.MainWindow.VM.ToBuy();
        }

        private void Button_VasUseRecords_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            UINav.Navigate(new VasRecords(),
                new List<Run>
                {
                    UINav.RunText("增值服务", new VasIndex()),
                    UINav.RunText("增值服务使用记录", null)
                });
        }
    }
}
