/*
 * Sorts the monitor's phone cards and carries out per-device and per-group actions: copying IDs,
 * reboot, factory reset, opening the stream window, renaming, changing the device, authorization,
 * APK install, and adding, removing and renaming groups. Most single-device actions first close
 * the single-device popup, then find the live card in phoneItemMap by phone id, and skip that
 * card's update when the map is null or lacks the id. Moving phones between groups takes two
 * steps: a PhoneOpenGroupList overload fills MovePhoneList and opens the group popup, and
 * MoveDeviceGroup later uses that list and clears it on success. Batch actions read
 * PhoneSelectedList after SelectTipsAndBatch lets them through.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.External;
using ZalveLix.Models;
using ZalveLix.Pages.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.Foundation.Extensions;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MultiWinMonitorViewModel : ViewModelBase
    {
        #region 排序

        /// <summary>
        /// For each group in PhoneGroupList whose UserCards is non-null and non-empty, builds a
        /// sorted copy using the key chosen by phoneItemOrder and assigns it back as a new
        /// collection. Groups with null or empty cards keep their current collection.
        /// </summary>
        private void SortGroupUserCards()
        {
            foreach (var group in PhoneGroupList)
            {
                if (group.UserCards != null && group.UserCards.Count > 0)
                {
                    List<PhoneItemViewModel> sortedUserCards;
                    // Every case calls OrderBy, which sorts ascending, so the Desc cases get a
                    // descending result only through the values of their ...OrderDesc keys. The
                    // default case copies the cards in their current order.
                    switch (phoneItemOrder)
                    {
                        case PhoneItemOrder.NameAsc:
                            sortedUserCards = group.UserCards.OrderBy(x => x.Phone.DiskNameOrderAsc).ToList();
                            break;
                        case PhoneItemOrder.NameDesc:
                            sortedUserCards = group.UserCards.OrderBy(x => x.Phone.DiskNameOrderDesc).ToList();
                            break;
                        case PhoneItemOrder.TimeAsc:
                            sortedUserCards = group.UserCards.OrderBy(x => x.Phone.ValidTimeOrderAsc).ToList();
                            break;
                        case PhoneItemOrder.TimeDesc:
                            sortedUserCards = group.UserCards.OrderBy(x => x.Phone.ValidTimeOrderDesc).ToList();
                            break;
                        case PhoneItemOrder.CreateTimeAsc:
                            sortedUserCards = group.UserCards.OrderBy(x => x.Phone.CreateTimeOrderAsc).ToList();
                            break;
                        case PhoneItemOrder.CreateTimeDesc:
                            sortedUserCards = group.UserCards.OrderBy(x => x.Phone.CreateTimeOrderDesc).ToList();
                            break;
                        default:
                            sortedUserCards = group.UserCards.ToList();
                            break;
                    }
                    // Assigns a new ObservableCollection to group.UserCards instead of reordering
                    // the existing collection in place.
                    group.UserCards = new ObservableCollection<PhoneItemViewModel>(sortedUserCards);;
                }
                
            }
        }

        /// <summary>
        /// Reorders the flat AllPhoneItemVMList by the current phoneItemOrder, sets
        /// cachedAllPhoneItemList to null, and then runs the phone-list sort, the per-group card
        /// sort and ShowItems in that order.
        /// </summary>
        private void RefreshOrder()
        {
            switch (phoneItemOrder)
            {
                case PhoneItemOrder.NameAsc:
                    AllPhoneItemVMList = AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.DiskNameOrderAsc).ToList();
                    break;
                case PhoneItemOrder.NameDesc:
                    AllPhoneItemVMList = AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.DiskNameOrderDesc).ToList();
                    break;
                case PhoneItemOrder.TimeAsc:
                    AllPhoneItemVMList = AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.ValidTimeOrderAsc).ToList();
                    break;
                case PhoneItemOrder.TimeDesc:
                    AllPhoneItemVMList = AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.ValidTimeOrderDesc).ToList();
                    break;
                case PhoneItemOrder.CreateTimeAsc:
                    AllPhoneItemVMList = AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.CreateTimeOrderAsc).ToList();
                    break;
                case PhoneItemOrder.CreateTimeDesc:
                    AllPhoneItemVMList = AllPhoneItemVMList.OrderBy(x => x.PhoneVM.Phone.CreateTimeOrderDesc).ToList();
                    break;
                // An unknown order leaves AllPhoneItemVMList unchanged, but the cache is still
                // cleared and the three later steps still run.
                default:
                    break;
            }

            cachedAllPhoneItemList = null;

            SortPhoneList();
            SortGroupUserCards();
            ShowItems();
        }

        #endregion

        #region 云机操作

        /// <summary>
        /// 打开单个设备菜单
        /// </summary>
        /// <param name="phone"></param>
        public void OpenSingleDevicePopup(CloudPhoneModel phone, MouseButtonEventArgs e)
        {
            // The popup is anchored to the element that raised the mouse event. The `as` cast
            // gives null when that source is not a FrameworkElement.
            SingleDeviceTargetPopup = e.Source as FrameworkElement;
            // PopupViewModel changes only when the map holds this phone id. Otherwise the previous
            // view model stays, although the popup still opens.
            if(phoneItemMap != null && phoneItemMap.TryGetValue(phone.id, out var itemInfo))
            {
                PopupViewModel = itemInfo.PhoneVM;
            }

            IsSingleDevicePopup = true;
            // Marks the routed mouse event as handled so it stops here.
            e.Handled = true;
        }

        /// <summary>
        /// Overload for a card view model. It does nothing in batch mode. Otherwise it marks the
        /// card selected and opens the popup 200 ms later. Unlike the other overload, it leaves
        /// e.Handled unchanged.
        /// </summary>
        public async void OpenSingleDevicePopup(PhoneItemViewModel vm, MouseButtonEventArgs e)
        {
            if (BatchModeChecked)
            {
                return;
            }

            SingleDeviceTargetPopup = e.Source as FrameworkElement;
            PopupViewModel = vm;
            vm.IsSelected = true;
            await Task.Delay(200);
            IsSingleDevicePopup = true;
        }

        /// <summary>
        /// 复制ID
        /// </summary>
        /// <param name="vm"></param>
        public void PhoneCopyID(PhoneItemViewModel vm)
        {
            IsSingleDevicePopup = false;
            // The ID is passed through string interpolation, so a null resourceId is copied as an
            // empty string.
            Clipboard.SetDataObject($"{vm.Phone.resourceId}");
            VToastBox.ShowSuccess("复制成功");
        }

        /// <summary>
        /// 重启
        /// </summary>
        /// <param name="vm"></param>
        public async void PhoneRestart(PhoneItemViewModel vm)
        {
            IsSingleDevicePopup = false;
            // Reboot is refused in three cases, checked in order: sync operation on,
            // businessStatus 11 (the migration toast), and resourceStatus 1 (the maintenance
            // toast).
            if (SyncOperateSelected)
            {
                VToastViewModel.Show("同步中，请关闭同步后在操作");
                return;
            }
            if (vm.Phone.businessStatus == 11)
            {
                VToastViewModel.Show("数据迁移中，请稍后再试");

                return;
            }
            if (vm.Phone.resourceStatus == 1)
            {
                // The maintenance end time is rendered as text, split on spaces, and the first two
                // parts are joined without the space. This step reads index 1, so the text must
                // contain a space.
                var endTimeParts = $"{vm.Phone.maintenanceEndTime}".Split(' ');
                VToastViewModel.Show("设备维护中，预计" + endTimeParts[0] + endTimeParts[1] + "维护结束");

                return;
            }
            var confirmd = VMessageDialogViewModel.ShowDialog(
                $"重启设备",
                "重启设备预计需要1-3分钟，是否开始重启？");
            // Both false and null from the dialog cancel the reboot.
            if (confirmd != true) return;


            var api = await VLogic.Reboot(new long[] { vm.Phone.id });
            if (api?.success == true)
            {
                VToastBox.ShowSuccess("重启成功");
                // On success the card enters a waiting state: its wait text is set, businessStatus
                // becomes 8 and sn is cleared until the refresh below.
                if(phoneItemMap != null && phoneItemMap.TryGetValue(vm.Phone.id, out var item)) {
                    item.PhoneVM.IsWaiting = true;
                    item.PhoneVM.WaitText = "设备重启中\n预计需要1-3分钟";
                    item.PhoneVM.Phone.businessStatus = 8;
                    item.PhoneVM.Phone.sn = "";
                    // Waits 60 000 ms. If by then the card already shows status 0 and is no longer
                    // waiting, the method returns without changes. Otherwise it forces status 0,
                    // ends the waiting state and refreshes the card from its source.
                    await Task.Delay(1000 * 60);
                    if (item.PhoneVM.Phone.businessStatus == 0 && !item.PhoneVM.IsWaiting)
                        return;
                    item.PhoneVM.Phone.businessStatus = 0;
                    item.PhoneVM.IsWaiting = false;
                    await item.Refresh();
                }
            }
            else
            {
                // Shows the API message when there is one. When the API result is null or has no
                // message, it shows the default text.
                VToastBox.ShowError(api?.msg ?? "重启失败");
            }
        }

        /// <summary>
        /// 投屏云机
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="e"></param>
        public void PhoneOpen(PhoneItemViewModel vm, MouseButtonEventArgs e)
        {
            IsSingleDevicePopup = false;
            // If a stream window is already open for this phone, the window is brought forward on
            // its own dispatcher: a minimized window is restored, any other state is shown, and
            // then the window is activated. No new stream is opened.
            if (V.OpenedWindows.TryGetValue(vm.Phone.id, out var window))
            {
                window.Dispatcher.Invoke(new Action(() =>
                {
                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;
                    else
                        window.Show();
                    window.Activate();
                }));
                return;
            }
            if (phoneItemMap == null || !phoneItemMap.TryGetValue(vm.Phone.id, out var item))
            {
                return;
            }

            // Synchronized cards go to SetMainSyncOp instead of opening their own stream window.
            if (item.IsSynchronize)
            {
                SetMainSyncOp(item, true);
                return;
            }

            item.ClickOpenStreamWindow(e);
        }

        /// <summary>
        /// 双击打开
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="e"></param>
        public void PhoneDoubleClickOpen(PhoneItemViewModel vm, MouseButtonEventArgs e)
        {
            // ClickCount counts clicks in quick succession, so a second click or any later one
            // opens the phone, and a single click does nothing.
            if (e.ClickCount < 2)
                return;
            PhoneOpen(vm,e);
        }

        /// <summary>
        /// 修改云机名称
        /// </summary>
        /// <param name="vm"></param>
        public void PhoneUpdateName(PhoneItemViewModel vm)
        {
            IsSingleDevicePopup = false;
            // Only phones whose authPhone is "0" can be renamed. Other values get the toast.
            if (vm.Phone.authPhone != "0")
            {
                VToastViewModel.Show("获取的云机不能修改名称");
                return;
            }
            var updateView = new UpdateDiskNameView(new UpdateDiskNameViewModel()
            {
                Item = vm,
                DiskName = vm.Phone.diskName
            });
            // Only a true dialog result copies the name now held in vm.Phone.diskName into the
            // mapped card's Phone and its DiskName property.
            var openRes = VDialogPageView.ShowDialog(updateView);
            if (openRes == true)
            {
                if (phoneItemMap != null && phoneItemMap.TryGetValue(vm.Phone.id, out var item))
                {
                    item.PhoneVM.DiskName = item.PhoneVM.Phone.diskName = vm.Phone.diskName;
                }
                // Runs after a confirmed rename even when the map lookup failed.
                ReGetPhoneName();
            }
        }

        /// <summary>
        /// 更换设备
        /// </summary>
        /// <param name="vm"></param>
        public async void PhoneChangeDevice(PhoneItemViewModel vm)
        {
            IsSingleDevicePopup = false;
            var confirmd = VMessageDialogViewModel.ShowDialog(
            "更换设备",
            "更换设备将会清理该云手机的所有数据，并更换IP\n地址");
            if (confirmd != true) return;
            
            // 关闭对应窗体
            if(V.OpenedWindows.TryGetValue(vm.Phone.id, out var window)) {
                // Any open stream window for the phone is closed on its dispatcher before the
                // change request is sent.
                window?.Dispatcher.Invoke(new Action(window.Close));
            }

            // Posts the phone id with empty brand, model and imei as JSON and sends the
            // authorization header.
            var result = await Http.PostAsync(ApiUri.ChangePhone, new { id = vm.Phone.id, brand = "", model = "", imei = "" }.Json(), V.AuthorizationHeader);

            // A null parse result or an unsuccessful result leads to the error toast.
            var api = result.Json<ApiResult>();
            if (api != null && api.IsSuccess)
            {
                VToastBox.ShowSuccess("更换成功");
                // Waits one second before fetching the phone again.
                await Task.Delay(1000);
                if(phoneItemMap != null && phoneItemMap.TryGetValue(vm.Phone.id, out var item)) {
                    // 重新拉取
                    var model = await VLogic.GetPhoneObj(vm.Phone.id);
                    // The property pattern requires a non-null result whose IsSuccess is true. The
                    // following As() match also requires a non-null phone.
                    if (model is { IsSuccess: true })
                    {
                        if (model.As() is { } phone)
                        {
                            // Deletes the local cloud_phone_mount2 row for this phone id, then
                            // refreshes the card from the fetched phone and sets the visibility of
                            // the status-11 and status-12 buttons.
                            await VSQLite.ExecuteNonQueryAsync($"delete from cloud_phone_mount2 where id='{phone.id}'");
                            vm.Refresh(phone);
                            item.BusinessStatus11Button = phone.businessStatus == 11 ? Visibility.Visible : Visibility.Collapsed;
                            item.BusinessStatus12Button = phone.businessStatus == 12 ? Visibility.Visible : Visibility.Collapsed;
                        }
                        // Any media stream client registered under the card's userCardId is
                        // disposed, detached from the card and removed from
                        // PaaSMediaStream.Clients.
                        if(PaaSMediaStream.Clients.TryGetValue(item.PhoneVM.Phone.userCardId, out var stream)) {
                            stream.Dispose();
                            item.MediaStreamClient = null;
                            PaaSMediaStream.Clients.TryRemove(item.PhoneVM.Phone.userCardId, out _);
                        }
                        // Runs whenever the fetch succeeded, even if As() produced no phone.
                        await item.Refresh();
                    }
                }
            }
            else
            {
                WindowViews.VToastBox.ShowError(api?.msg ?? "更换失败");
            }
        }

        /// <summary>
        /// 设备授权
        /// </summary>
        /// <param name="vm"></param>
        public void PhoneAuthDevice(PhoneItemViewModel vm)
        {
            IsSingleDevicePopup = false;
            // Auth.DefaultId must be set before navigating so the authorization page has the phone
            // id.
            Auth.DefaultId = vm.Phone.id;
            V.MainWindow.VM.ToDeviceAuth();
        }

        /// <summary>
        /// 安装APK
        /// </summary>
        /// <param name="vm"></param>
        public void PhoneInstallApk(PhoneItemViewModel vm)
        {
            IsSingleDevicePopup = false;
            // Opens the file push dialog for this single phone, with FileType set to 1.
            VDialogPageView.ShowDialog(new ZalveLix.Views.CloudPhone.BatchFilePushView(new BatchFilePushViewModel()
            {
                CardIds = new(1) { vm.Phone.id },
                FileType = 1,
            }));
        }

        /// <summary>
        /// 恢复出厂
        /// </summary>
        /// <param name="vm"></param>
        public async void PhoneReset(PhoneItemViewModel vm)
        {
            // Uses the same three guards as PhoneRestart, in the same order, before asking for
            // confirmation.
            IsSingleDevicePopup = false;
            if (SyncOperateSelected)
            {
                VToastViewModel.Show("同步中，请关闭同步后在操作");
                return;
            }    
            if (vm.Phone.businessStatus == 11)
            {
                VToastViewModel.Show("数据迁移中，请稍后再试");

                return;
            }
            if (vm.Phone.resourceStatus == 1)
            {
                var endTimeParts = $"{vm.Phone.maintenanceEndTime}".Split(' ');
                VToastViewModel.Show("设备维护中，预计" + endTimeParts[0] + endTimeParts[1] + "维护结束");

                return;
            }
            var confirmd = VMessageDialogViewModel.ShowDialog(
                $"恢复出厂",
                "即将对你选择的1台云手机进行恢复出厂设置，将会\n清空云手机的所有数据，是否开始恢复");
            if (confirmd != true) return;

            var api = await VLogic.RestoreFactory(new long[] { vm.Phone.id });
            if (api?.success == true)
            {
                VToastBox.ShowSuccess("恢复出厂成功");
                if (phoneItemMap != null && phoneItemMap.TryGetValue(vm.Phone.id, out var item))
                {
                    // Same waiting pattern as a reboot, but with businessStatus 9 and the reset
                    // wait text, followed by a 60 s wait and the same early return.
                    item.PhoneVM.IsWaiting = true;
                    item.PhoneVM.WaitText = $"设备重置中\n预计需要1-3分钟";
                    item.PhoneVM.Phone.businessStatus = 9;
                    item.PhoneVM.Phone.sn = "";
                    await Task.Delay(1000 * 60);
                    if (item.PhoneVM.Phone.businessStatus == 0 && !item.PhoneVM.IsWaiting)
                        return;
                    // For PaaS phones, the status and waiting flag are left for Refresh to update.
                    // Other phones are forced back to status 0 first.
                    if (!item.PhoneVM.Phone.IsPaaS)
                    {
                        item.PhoneVM.Phone.businessStatus = 0;
                        item.PhoneVM.IsWaiting = false;
                    }
                    await item.Refresh();
                }
            }
            else
            {
                VToastBox.ShowError(api?.msg ?? "恢复出厂失败");
            }
        }
        /// <summary>
        /// 分组列表（点击
        /// </summary>
        /// <param name="vm"></param>
        public void PhoneOpenGroupList(PhoneItemViewModel vm, Border menu)
        {
            // Single-card move: MovePhoneList is cleared and now holds just this phone. The popup
            // opens at offset 155, 34 from the menu.
            MoveGroupTargetPopup = menu;
            MovePhoneList.Clear();
            MovePhoneList.Add(vm.Phone);
            GroupHorizontalOffset = 155;
            GroupVerticalOffset = 34;
            IsMoveGroupPopup = true;
        }

        /// <summary>
        /// 分组列表(批量
        /// </summary>
        public void PhoneOpenGroupList(Border menu)
        {
            // Batch move: runs only if SelectTipsAndBatch returns true. MovePhoneList is replaced
            // with the phones of all selected items, and the popup opens at offset 132, 30.
            if (!SelectTipsAndBatch()) return;
            MoveGroupTargetPopup = menu;
            GroupHorizontalOffset = 132;
            GroupVerticalOffset = 30;
            MovePhoneList = PhoneSelectedList.Values.Select(x => x.PhoneVM.Phone).ToList();
            IsMoveGroupPopup = true;
        }

        /// <summary>
        /// 移动到组
        /// </summary>
        public async void MoveDeviceGroup(MultiWinMonitorGroupViewModel vm)
        {
            // All three popups close before any check, so they are closed even when the method
            // returns early.
            IsSingleDevicePopup = false;
            IsMoveGroupPopup = false;
            BatchOpPopup = false;
            if (MovePhoneList.Count == 0)
            {
                return;
            }

            // The sync check comes after the empty-list check, so an empty list returns without a
            // toast.
            if (SyncOperateSelected)
            {
                VToastViewModel.Show("同步中，请关闭同步后在操作");
                return;
            }

            // Sends the target group id and the ids of every phone in MovePhoneList.
            var api = await VLogic.MoveMultiWindowMonitorGroupData(vm.GroupId, MovePhoneList.Select(x => x.id).ToList());
            // On failure the toast shows the API message on a new line, and MovePhoneList is left
            // as it is.
            if (api is not { IsSuccess: true })
            {
                VToastViewModel.Show($"移动到分组【{vm.GroupName}】失败！{Environment.NewLine}{api?.msg}");
                return;
            }
            VToastViewModel.Show($"移动到分组【{vm.GroupName}】成功！");
            MovePhoneList.ForEach(x =>
            {
                // The old group is looked up by x.groupId before that field is overwritten at the
                // next step. Reversing these steps would search the target group instead.
                if (groupItemMap.TryGetValue(x.groupId, out var oldGroup))
                {
                    var itemChild = oldGroup.UserCards.FirstOrDefault(y => y.Phone.id == x.id);
                    if (itemChild is not null)
                    {
                        oldGroup.UserCards.Remove(itemChild);
                    }

                    // A second search removes one more card with the same phone id, so up to two
                    // matching entries leave the old group.
                    var itemChild2 = oldGroup.UserCards.FirstOrDefault(y => y.Phone.id == x.id);
                    if (itemChild2 is not null)
                    {
                        oldGroup.UserCards.Remove(itemChild2);
                    }
                }

                x.groupId = vm.GroupId;
                x.groupName = vm.GroupName;
                // Each moved phone is removed from the selection, and its mapped card is marked
                // unselected.
                PhoneSelectedList.TryRemove(x.id, out var item);
                if(phoneItemMap != null && phoneItemMap.TryGetValue(x.id, out var itemx)) {
                    itemx.Selected = false;
                }
            });
            // The list is cleared only after every phone has been handled. The selection count is
            // read after the data reload has been awaited.
            MovePhoneList.Clear();

            await ReGetPhoneData();
            SelectedItemCount = PhoneSelectedList.Count;
        }


        /// <summary>
        /// 移除分组
        /// </summary>
        /// <param name="model"></param>
        public async void RemoveGroup(MultiWinMonitorGroupViewModel model)
        {
            var title = @"移除分组";
            // Asks for confirmation with a three-part message whose middle word is colored
            // #FE5C5B.
            var confirmd = VMessageDialogViewModel.ShowDialog(
                title,
                new List<Inline>()
                {
                    new Run("是否要"),
                    new Run("删除") { Foreground = "#FE5C5B".Brush() },
                    new Run("这个分组"),
                }
            );

            if (confirmd != true) return;
            var api = await VLogic.DelMultiWindowMonitorGroupOp(model.GroupId);
            if (api is { IsSuccess: true })
            {
                // On success the whole view is reloaded through ReLoadData before the toast
                // appears.
                ReLoadData();
                VToastBox.ShowSuccess("移除成功");
            }
            else
            {
                VToastBox.ShowError(api?.msg ?? "移除失败");
            }
        }

        /// <summary>
        /// 添加分组
        /// </summary>
        public async void AddGroup()
        {
            // The group list is fetched again only when the add dialog returns true.
            var openRes = VDialogPageView.ShowDialog(new EditGroupView(new EditGroupViewModel()
            {
                Title = "添加分组"
            }));
            if (openRes == true)
            {
                await ReGetPhoneGroupList();
            }
        }

        /// <summary>
        /// 修改分组名称
        /// </summary>
        /// <param name="model"></param>
        public void UpdateGroupName(MultiWinMonitorGroupViewModel model)
        {
            // A null GroupName is shown as an empty string. This method does not reload anything
            // after the dialog closes.
            VDialogPageView.ShowDialog(new EditGroupView(new EditGroupViewModel()
            {
                Group = model,
                Title = "修改分组名称",
                Name = model.GroupName ?? ""
            }));
        }

        /// <summary>
        /// 复制分组ids
        /// </summary>
        /// <param name="vm"></param>
        public void BatchCopyId(MultiWinMonitorGroupViewModel vm)
        {
            // A null or empty card list shows a warning. Otherwise the resource IDs are joined
            // with commas, so cards "a", "b" and "c" copy as "a,b,c".
            if (vm.UserCards == null || vm.UserCards.Count == 0)
            {
                WindowViews.VToastBox.ShowWarning("当前分组没有云机");
                return;
            }
            Clipboard.SetDataObject(string.Join(',', vm.UserCards.Select(x => x.Phone.resourceId).ToList()));
            WindowViews.VToastBox.ShowSuccess("复制成功");
        }

        /// <summary>
        /// 批量复制ids
        /// </summary>
        public void BatchCopyId()
        {
            // Copies the resource IDs of all selected items, joined with commas, once the
            // selection check passes.
            if (!SelectTipsAndBatch()) return;
            Clipboard.SetDataObject(string.Join(',', PhoneSelectedList.Values.Select(x => x.PhoneVM.Phone.resourceId).ToList()));
            WindowViews.VToastBox.ShowSuccess("复制成功");
        }

        /// <summary>
        /// Collects the ids of the group's cards whose authPhone is "0". A null UserCards gives an
        /// empty list and the warning. Mode "1" opens the id-based batch dialog and mode "2" opens
        /// the per-card dialog. Any other mode opens no dialog.
        /// </summary>
        public void BatchUpdateDiskName(MultiWinMonitorGroupViewModel item, string mode)
        {
            var ids = item.UserCards?
                .Where(x => x.Phone.authPhone == "0").Select(x => x.Phone.id)
                .ToList() ?? new List<long>();
            if (ids.Count == 0)
            {
                VToastBox.ShowWarning( "当前分组没有云机");
                return;
            }

            if (mode == "1" && VDialogPageView.ShowDialog(
                    new UpdateDiskNameBatchView(
                        new UpdateDiskNameBatchViewModel() { IdList = ids })) ==
                true)
            {
                ReGetPhoneName();
            }

            // Mode "2" passes the same authPhone "0" cards as view models. UserCards cannot be
            // null here, because the id list was not empty.
            if (mode == "2" && VDialogPageView.ShowDialog(
                    new BatchUpdateDiskNameView(
                        new BatchUpdateDiskNameViewModel(item.UserCards.Where(x => x.Phone.authPhone == "0").ToList()))) ==
                true)
            {
                ReGetPhoneName();
            }
        }

        /// <summary>
        /// Works on the current selection instead of a group. Unlike the group overload, it opens
        /// the dialog even when no selected phone has authPhone "0".
        /// </summary>
        public void BatchUpdateDiskName(string mode)
        {
            if (!SelectTipsAndBatch()) return;

            if (mode == "1")
            {
                var ids = PhoneSelectedList.Values.Where(x => x.PhoneVM.Phone.authPhone == "0").Select(x => x.PhoneVM.Phone.id).ToList() ??
                          new List<long>();
                if (VDialogPageView.ShowDialog(
                        new UpdateDiskNameBatchView(
                            new UpdateDiskNameBatchViewModel() { IdList = ids })) ==
                    true)
                {
                    ReGetPhoneName();
                }
            }

            if (mode == "2")
            {
                // Mode "2" takes its cards from OrderPhoneSelectedList, while mode "1" reads
                // PhoneSelectedList.Values directly.
                if (VDialogPageView.ShowDialog(
                        new BatchUpdateDiskNameView(
                            new BatchUpdateDiskNameViewModel(OrderPhoneSelectedList()
                                .Where(x => x.PhoneVM.Phone.authPhone == "0").Select(x => x.PhoneVM)
                                .ToList()))) == true)
                {
                    ReGetPhoneName();
                }
            }
        }
        #endregion
    }
}
