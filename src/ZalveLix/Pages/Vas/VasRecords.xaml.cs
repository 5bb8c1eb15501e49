/*
 * Lists value-added service usage records with paging, filtering by cloud phone, and multi-select
 * delete. Loaded binds RecordModels, hooks the list's ScrollViewer, subscribes to the phone filter
 * and starts LoadAsync, which fills the filter with an "all" entry followed by every eligible
 * phone. The filter's Checked handler resets paging and loads page 1. Scrolling to the bottom
 * appends further pages of 50 until the server's page count is reached. Per-item callbacks keep
 * the select-all box in sync, while the isAll and isIndeterminate flags stop handlers from
 * reacting to changes made by other handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Business;
using ZalveLix.WindowViews;
using System.Windows.Documents;

namespace ZalveLix.Pages.Vas
{
    /// <summary>
    /// VasRecords.xaml 的交互逻辑
    /// </summary>
    public partial class VasRecords : UserControl
    {
        /// <summary>
        /// 1-based page index: reset to 1 on every filter change and incremented by the scroll
        /// handler.
        /// </summary>
        private int pageNum = 1;
        /// <summary>
        /// Null means no phone filter, which is the value used for the "全部" entry.
        /// </summary>
        private long? userCardId = null;
        private ObservableCollection<VasRecordListItem> RecordModels = 
            new ObservableCollection<VasRecordListItem>();

        public VasRecords()
        {
            InitializeComponent();

            Loaded += VasRecords_Loaded;
        }

        private void VasRecords_Loaded(object sender, RoutedEventArgs e)
        {
            xlist.ItemsSource = RecordModels;
            
            var scroll = xlist.FindVisualChild<ScrollViewer>();
            // The null-forgiving operator assumes the list's template already contains a
            // ScrollViewer when Loaded fires.
            scroll!.ScrollChanged += VasRecords_ScrollChanged;

            xcmbChoosePhone.Checked += XcmbChoosePhone_Checked;

            // Not awaited, so Loaded returns before the phone list arrives.
            LoadAsync();
        }

        private async void VasRecords_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // pages is 0 until the first LoadListData, so pageNum 1 >= 0 blocks paging until a
            // page count has been received. After that, a page is loaded only at the bottom while
            // pageNum < pages.
            if (pageNum >= pages || !V.IsBootomScrollView(sender as ScrollViewer))
            {
                return;
            }

            // Disabling the control blocks input while the next page loads, so the user cannot
            // scroll into another request.
            IsEnabled = false;

            pageNum++;
            await LoadListData();

            IsEnabled = true;
        }

        // 绑定筛选
        private async void LoadAsync()
        {
            var res = await VLogic.GetCloudPhoneListAll();
            // Phones whose authPhone is "1" are excluded; any null along the chain yields no list
            // and leaves the filter untouched.
            var list = res?.As()?.diskInfo?.Where(x => x.authPhone != "1")?.ToList();

            if (list?.Count > 0)
            {
                // The first entry has a null PhoneObj, which the Checked handler turns into a null
                // userCardId, meaning all phones.
                var vscb = new List<VasComboBoxItem>
                {
                    new VasComboBoxItem
                    {
                        PhoneObj = null,
                        DiskName = "全部",
                        TimeString = null,
                        VipType = null
                    }
                };

                foreach (CloudPhoneModel carfItem in list)
                {
                    string timestr = "";

                    if (carfItem.overdue)
                    {
                        timestr = "已过期";
                    }
                    else
                    {
                        // An unparsable exceptTime leaves MinValue, so that phone gets no time
                        // text.
                        DateTime.TryParse(carfItem.exceptTime, out var exceptTime);
                        if (exceptTime != DateTime.MinValue)
                        {
                            var td = exceptTime - DateTime.Now;
                            // Examples: 3d5h10m left gives "（3天5小时）", 1d2h30m adds minutes,
                            // 0d4h15m gives hours and minutes, and anything under an hour shows
                            // minutes only. Math.Abs makes -20 minutes show as "（20分钟）".
                            if (td.Days >= 3)
                            {
                                timestr = $"（{td.Days}天{td.Hours}小时）";
                            }
                            else if (td.Days > 0)
                            {
                                timestr += $"（{td.Days}天{td.Hours}小时{td.Minutes}分钟）";
                            }
                            else if (td.Hours > 0)
                            {
                                timestr = $"（{td.Hours}小时{td.Minutes}分钟）";
                            }
                            else
                            {
                                timestr = $"（{Math.Abs(td.Minutes)}分钟）";
                            }
                        }
                    }

                    // buyVipType maps to a display label; any value other than the four listed
                    // falls back to "星动".
                    vscb.Add(new VasComboBoxItem
                    {
                        PhoneObj = carfItem,
                        DiskName = carfItem.diskName,
                        TimeString = timestr,
                        VipType = carfItem.buyVipType == "STAR" ? "唔即" : carfItem.buyVipType == "SVIP" ? "星曜" : carfItem.buyVipType == "STARPRO" ? "PRO" : carfItem.buyVipType == "STARRYSKY" ? "星空" : "星动"
                    });
                }

                xcmbChoosePhone.Items = vscb;  // 把绑定的手机塞进combox
                // Index 0 is the "全部" entry built above.
                xcmbChoosePhone.Selected = 0;
            }
        }

        /// <summary>
        /// 切换云设备下拉框
        /// </summary>
        private async void XcmbChoosePhone_Checked(object? sender, VasComboBoxItem e)
        {
            // The filter change starts a new listing: clear the id, clear the records, return to
            // page 1, and reset the selection controls.
            userCardId = null;

            if (e.PhoneObj != null)
            {
                userCardId = e.PhoneObj.id;
            }

            // The empty placeholder stays visible unless the first page brings at least one
            // record.
            xNone.Visibility = Visibility.Visible;
            RecordModels.Clear();

            pageNum = 1;

            xchkAll.IsChecked = false;
            btnDelete.IsEnabled = false;

            await LoadListData();

            if (RecordModels.Count > 0)
            {
                xNone.Visibility = Visibility.Hidden;
            }
        }

        private int pages;
        private async Task LoadListData()
        {
            // Requests 50 records per page; a null result returns without changing pages, so
            // paging state keeps its previous value.
            var res = (await VLogic.AppAddedServicePage(pageNum, 50, userCardId)).As();
            if (res == null)
            {
                return;
            }

            pages = res.pages;

            foreach (var item in res.list)
            {
                RecordModels.Add(
                    new VasRecordListItem(item)
                    {
                        IsCheckedAction = (isChecked) =>
                        {
                            // Skipped while xchkAll_Click sets every item, so the select-all box
                            // is not recalculated once per item.
                            if (isAll)
                            {
                                return;
                            }

                            // Recomputed from all loaded items: 5 of 5 checked gives true, 0 gives
                            // false, and 3 of 5 gives null, which is the indeterminate state.
                            int count = RecordModels.Count(m => m.model.IsChecked);
                            btnDelete.IsEnabled = count > 0;

                            if (count == RecordModels.Count)
                            {
                                xchkAll.IsChecked = true;
                            }
                            else if (count == 0)
                            {
                                xchkAll.IsChecked = false;
                            }
                            else
                            {
                                xchkAll.IsChecked = null;
                            }
                        }
                    });
            }
        }

        private bool isAll = false;
        private void xchkAll_Click(object sender, RoutedEventArgs e)
        {
            if (RecordModels.Count == 0)
            {
                return;
            }

            // isAll is raised only for the loop, so each item's IsCheckedAction returns early, and
            // it is lowered once the loop is done.
            isAll = true;
            RecordModels.ForEach(x =>
            {
                x.model.IsChecked = xchkAll.IsChecked!.Value;
            });

            btnDelete.IsEnabled = xchkAll.IsChecked!.Value;
            isAll = false;
        }

        private void xchkAll_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void xchkAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // When the box turns off while some items are still checked, it is switched back on,
            // unless xchkAll_Indeterminate caused the change; the flag is cleared either way.
            if (RecordModels.Count(m => m.model.IsChecked) > 0 && !isIndeterminate)
            {
                xchkAll.IsChecked = true;
            }

            isIndeterminate = false;
        }

        private bool isIndeterminate;
        private void xchkAll_Indeterminate(object sender, RoutedEventArgs e)
        {
            // With every loaded item checked (which includes an empty list, 0 == 0), indeterminate
            // is replaced by false, and isIndeterminate tells xchkAll_Unchecked to leave that
            // result alone.
            if (RecordModels.Count(m => m.model.IsChecked) == RecordModels.Count)
            {
                isIndeterminate = true;
                xchkAll.IsChecked = false;
            }
        }

        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation is shown before the empty-list check, so it appears even with no
            // records.
            if (!VDialogBox.Show("确定删除所选增值服务使用记录？", "系统消息", MessageBoxButton.OKCancel))
            {
                return;
            }

            if (RecordModels.Count == 0)
            {
                return;
            }

            // The ids of all checked records are sent in a single request.
            var res = await VLogic.AppDelAddedService(RecordModels.Where(m => m.model.IsChecked).Select(ls => ls.model.id).ToList());
            if (res.IsSuccess)
            {
                VToastBox.ShowSuccess(res.msg);

                // ToList takes a snapshot first, because removing items while enumerating the live
                // collection would throw.
                foreach (var item in RecordModels.Where(m => m.model.IsChecked).Select(ls => ls).ToList())
                {
                    RecordModels.Remove(item);
                }

                // After deletion nothing is left checked, so the delete button and the select-all
                // box are reset.
                btnDelete.IsEnabled = false;
                xchkAll.IsChecked = false;
            }
            else
            {
                VToastBox.ShowWarning(res.msg);
            }
        }
    }
}
