/*
 * Implements the batch commands of the multi-window phone monitor. These commands tile stream
 * windows, reboot or factory-reset selected phones, open dialogs for app operations, file pushes,
 * transfers and device changes, and reload the list. The selection-based commands first pass
 * through SelectTipsAndBatch, which requires selection mode and at least one selected item in
 * PhoneSelectedList. Reboot and reset close any open stream window and call the server. They then
 * put each phone into a waiting state that a later PhoneBusinessStatus notification or a
 * one-minute delayed refresh clears. Group control sends one command over WebSocket links from a
 * server session, while AddWsCommand and AddPaasCommand only queue commands while synchronized
 * operation is on.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Flurl.Http;
using GongSolutions.Wpf.DragDrop;
using Newtonsoft.Json;
using QRCoder;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Controls;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Controls;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.External;
using ZalveLix.Foundation.Helpers;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.WindowViews;
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Net.WebSockets;
using WatsonWebsocket;
using System.Text.Encodings;
using AngleSharp.Common;
using AngleSharp.Dom;
using QRCoder.Exceptions;
using Serilog;
using Visibility = System.Windows.Visibility;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class MultiWinMonitorViewModel : ViewModelBase
{
    /// <summary>
    /// Tiles up to 25 selected stream windows in a grid of five columns from the work area's
    /// top-left corner, opening any that are not yet open. Example: 7 phones on a 1920x1040 work
    /// area give cols 5, rows 2, width 384 and height 682.7; two rows of that height (1365) exceed
    /// 1040, so height becomes 520 and width 292.5, keeping the 9:16 ratio.
    /// </summary>
    [RelayCommand]
    public void BatchOpenWindow(MouseButtonEventArgs e)
    {
        if (!SelectTipsAndBatch())
        {
            return;
        }

        // The batch popup is closed only after the selection check has passed.
        BatchOpPopup = false;
        
        var items = PhoneSelectedList.Values.Take(25).ToList();
        int count = items.Count;
        if (count == 0) return;
        
        int cols = Math.Min(count, 5);
        // Ceiling division by five, so 5 items give one row and 6 give two.
        int rows = (count + 5 - 1) / 5;
        
        var workArea = SystemParameters.WorkArea;
        var screenW = workArea.Width;
        var screenH = workArea.Height;
        
        double winW, winH;
        // With three or fewer windows each gets a third of the width and the full height, so two
        // windows fill the left two thirds of the work area; cols is not used in this case.
        if (count <= 3)
        {
            winW = screenW / 3;
            winH = screenH;
        }
        else
        {
            winW = screenW / cols;
            winH = winW * 16.0 / 9.0;
            
            // When the rows would overflow the work area, height is fitted to the rows and width
            // derived from it, so the portrait 9:16 shape is kept.
            if (winH * rows > screenH)
            {
                winH = screenH / rows;
                winW = winH * 9.0 / 16.0;
            }
        }
        
        var startX = 0.0;
        var startY = 0.0;
        
        for (int i = 0; i < count; i++)
        {
            var item = items[i];
            long id = item.PhoneVM.Phone.id;
            
            VMediaChannelView window;
            // A missing or null entry triggers CreateStreamWindow and a second lookup; if the
            // window is still not found it is skipped.
            if (!V.OpenedWindows.TryGetValue(id, out window) || window == null)
            {
                // 触发打开窗口
                item.CreateStreamWindow(item.PhoneVM.Phone, true);
                V.OpenedWindows.TryGetValue(id, out window);
            }
            
            if (window == null) continue;
            
            // Grid position comes from the index in items, not from a count of windows placed, so
            // a skipped window leaves its cell empty.
            int row = i / 5;
            int col = i % 5;
            
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            
            // Maximized or minimized windows are returned to Normal before they are given their
            // tile size and position.
            if (window.WindowState == WindowState.Maximized || window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            
            // 平铺模式
            if (window.ViewModel != null)
            {
                window.ViewModel.IsTileMode = true;
            }
            
            window.Width = winW;
            window.Height = winH;
            window.Left = startX + col * winW;
            window.Top = startY + row * winH;
            
            // Only visible windows are activated; hidden ones are still sized and positioned.
            if (window.IsVisible)
            {
                window.Activate();
            }
        }
    }

    /// <summary>
    /// 批量关闭窗口
    /// </summary>
    [RelayCommand]
    public void BatchCloseWindow()
    {
        var result = VMessageDialogViewModel.ShowDialog("提示", "确定关闭全部窗口吗？");
        // ShowDialog returns a nullable bool, so only an explicit confirmation closes the windows;
        // cancel or dismissal does nothing.
        if (result == true)
        {
            VWindow.CloseWindows<VMediaChannelView>();
        }
    }

    /// <summary>
    /// 批量操作软件
    /// </summary>
    [RelayCommand]
    public void BatchOperate(string suffix)
    {
        if (!SelectTipsAndBatch())
        {
            return;
        }
        
        // The suffix is passed on unchanged, and the phones are given in the order that
        // OrderPhoneSelectedList returns.
        VDialogPageView.ShowDialog(new CloudPhoneAppOperateView(new CloudPhoneAppOperateViewModel
        {
            Suffix = suffix,
            CloudPhones = OrderPhoneSelectedList()
        }));
    }

    /// <summary>
    /// 批量重启
    /// </summary>
    [RelayCommand]
    public void BatchReboot()
    {
        if (!SelectTipsAndBatch())
        {
            return;
        }
        
        // This check runs after the selection check, so the command is refused while synchronized
        // operation is on.
        if (SyncOperateSelected)
        {
            VToastViewModel.Show("同步中，请关闭同步后在操作");
            return;
        }

        var list = PhoneSelectedList.Values.ToList();

        // Only phones with resourceStatus 0 and businessStatus 0 are eligible; the dialog reports
        // the rest, e.g. 10 selected with 3 busy shows 3.
        var rebootDeviceList = list.Where(x =>
            x.PhoneVM.Phone.resourceStatus == 0 && x.PhoneVM.Phone.businessStatus == 0).ToList()!;

        if (
            VMessageDialogViewModel.ShowDialogForRedTipsShow(V.MainWindow, "重启设备",
                "重启设备预计需要1-3分钟，是否开始重启？", $"提示：{list.Count - rebootDeviceList.Count}台设备不支持重启") !=
            true)
        {
            return;
        }

        // The confirmation comes before this check, so with no eligible phones the user still
        // confirms and then nothing is sent.
        if (rebootDeviceList.Count == 0)
        {
            return;
        }

        // Reboot is async void, so this command returns before the server call finishes.
        Reboot(rebootDeviceList);
    }

    /// <summary>
    /// 批量恢复出厂
    /// </summary>
    [RelayCommand]
    public void BatchRecovery()
    {
        if (!SelectTipsAndBatch())
        {
            return;
        }
        
        if (SyncOperateSelected)
        {
            VToastViewModel.Show("同步中，请关闭同步后在操作");
            return;
        }

        var list = PhoneSelectedList.Values.ToList();

        // Same eligibility rule and dialog order as BatchReboot, ending in Recovery instead of
        // Reboot.
        var recoveryDeviceList = list.Where(x =>
            x.PhoneVM.Phone.resourceStatus == 0 && x.PhoneVM.Phone.businessStatus == 0).ToList()!;

        if (
            VMessageDialogViewModel.ShowDialogForRedTipsShow(V.MainWindow, "恢复出厂",
                "恢复出厂将清除云手机上的所有数据，建议谨慎使用。", $"提示：{list.Count - recoveryDeviceList.Count}台设备不支持恢复出厂") !=
            true)
        {
            return;
        }

        if (recoveryDeviceList.Count == 0)
        {
            return;
        }

        Recovery(recoveryDeviceList);
    }

    /// <summary>
    /// 批量停止操作
    /// </summary>
    [RelayCommand]
    public void BatchStop()
    {
        if (!SelectTipsAndBatch())
        {
            return;
        }
        
        VDialogPageView.ShowDialog(new BatchStopView(new BatchStopViewModel
        {
            CloudPhones = OrderPhoneSelectedList()
        }));
    }
    
    [RelayCommand]
    public void ToDeviceAuth()
    {
        V.MainWindow.VM.ToDeviceAuth();
    }
    
    [RelayCommand]
    public void DeviceChange()
    {
        if (SyncOperateSelected)
        {
            VToastViewModel.Show("正在同步中，请关闭后在操作");
            return;
        }
        // On success the dialog passes changed phone ids; each one found in phoneItemMap is
        // refetched, its cloud_phone_mount2 row deleted, its view model refreshed and its media
        // stream client disposed.
        VDialogPageView.ShowDialog(new DeviceChangeView(new DeviceChangeViewModel
        {
            SuccessCallback = async ids =>
            {
                foreach (var id in ids)
                {
                    // A null phoneItemMap makes every id be skipped.
                    if (phoneItemMap?.TryGetValue(id, out var vm) ?? false)
                    {
                        var apiResult = await VLogic.GetPhoneObj(id);
                        if (apiResult is
                            {
                                IsSuccess: true
                            })
                        {
                            var model = apiResult.As();
                            if (model != null)
                            {
                                await VSQLite.ExecuteNonQueryAsync($"delete from cloud_phone_mount2 where id='{model.id}'");
                                vm.PhoneVM.Refresh(model);
                                vm.BusinessStatus11Button = model.businessStatus == 11 ? Visibility.Visible : Visibility.Collapsed;
                                vm.BusinessStatus12Button = model.businessStatus == 12 ? Visibility.Visible : Visibility.Collapsed;
                            }
                            // The client is looked up by the phone's userCardId, disposed,
                            // detached from the item and removed from PaaSMediaStream.Clients;
                            // this step runs even when the fetched model was null.
                            if (PaaSMediaStream.Clients.TryGetValue(vm.PhoneVM.Phone.userCardId, out var client))
                            {
                                client.Dispose();
                                vm.MediaStreamClient = null;
                                PaaSMediaStream.Clients.TryRemove(vm.PhoneVM.Phone.userCardId, out _);
                            }
                            // The item is refreshed for every successful fetch, whether or not a
                            // model was returned.
                            await vm.Refresh(false);
                        }
                    }
                }
            }
        }));
    }
    
    [RelayCommand]
    public void DeviceTransfer()
    {
        VDialogPageView.ShowDialog(new TransferPhoneView(new TransferPhoneViewModel
        {
            DefaultSelectIdList = PhoneSelectedList.Values.Select(x => x.PhoneVM.Phone.id).ToList()
        }));
    }
    
    [RelayCommand]
    public void ToDeviceTransfer(MultiWinMonitorGroupViewModel vm)
    {
        VDialogPageView.ShowDialog(new TransferPhoneView(new TransferPhoneViewModel
        {
            DefaultSelectIdList = vm.UserCards?.Select(x=>x.Phone.id).ToList()
        }));
    }
    
    [RelayCommand]
    public void PushApk()
    {
        // The popup is closed before validation, so it also closes when the command stops early.
        FileTransferPopup = false;
        if (!SelectTipsAndBatch())
        {
            return;
        }
        
        VDialogPageView.ShowDialog(new BatchFilePushView(new BatchFilePushViewModel
        {
            FileType = 1,
            CardIds = PhoneSelectedList.Values.Select(x => x.PhoneVM.Phone.id).ToList()
        }));
    }
    
    [RelayCommand]
    public void PushFile()
    {
        FileTransferPopup = false;
        if (!SelectTipsAndBatch())
        {
            return;
        }
        
        VDialogPageView.ShowDialog(new BatchFilePushView(new BatchFilePushViewModel
        {
            FileType = 2,
            CardIds = PhoneSelectedList.Values.Select(x => x.PhoneVM.Phone.id).ToList()
        }));
    }
    
    [RelayCommand]
    public async void Refresh()
    {
        // isRefresh stops overlapping runs: a second call while one is awaiting returns at once,
        // and finally clears the flag even after a failure.
        if (isRefresh)
        {
            return;
        }

        isRefresh = true;
        try
        {
            // Synchronized ids and the main sync id are captured before the awaits so they can be
            // reapplied by id to the items present after the reload; ids no longer returned are
            // dropped.
            var syncItemIds = PhoneItemList.Where(x => x.IsSynchronize).Select(x => x.PhoneVM.Phone.id).ToHashSet();
            var mainSyncId = MainMonitorSyncVM?.PhoneVM.Phone.id;
            bool hasSyncState = syncItemIds.Count > 0;

            var cardStatusList = await VLogic.GetUserCardStatusList();
            // A missing status response yields zero for all three counters.
            ExpiringCount = cardStatusList?.As<int>("dueNumber") ?? 0;
            MaintainCount = cardStatusList?.As<int>("maintenanceNumber") ?? 0;
            FaultCount = cardStatusList?.As<int>("faultNumber") ?? 0;

            await ReGetPhoneGroupList();
            await ReGetPhoneData();

            // 恢复同步状态：服务端拉到的设备列表里同步设备仍然在，按 id 反向打 true
            if (hasSyncState)
            {
                foreach (var it in PhoneItemList)
                {
                    if (syncItemIds.Contains(it.PhoneVM.Phone.id))
                    {
                        it.IsSynchronize = true;
                        // MainMonitorSyncVM is reassigned only if its id is still among the
                        // synchronized items; otherwise it keeps its previous reference.
                        if (mainSyncId.HasValue && it.PhoneVM.Phone.id == mainSyncId.Value)
                        {
                            MainMonitorSyncVM = it;
                        }
                    }
                }
            }
            VToastBox.ShowSuccess("刷新成功");
        }
        catch (Exception e)
        {
            Log.Error(e, "MultiWinMonitorViewModel Refresh");
            VToastBox.ShowWarning("刷新失败");
        }
        finally
        {
            isRefresh = false;
        }
    }

    [RelayCommand]
    public async void RefreshData()
    {
        // ReLoadData is async void, so it returns at its first await and the status counts below
        // are fetched while the reload is still running.
        ReLoadData();
        var dtoList = await VLogic.GetUserCardStatusList();
        ExpiringCount = dtoList?.As<int>("dueNumber") ?? 0;
        MaintainCount = dtoList?.As<int>("maintenanceNumber") ?? 0;
        FaultCount = dtoList?.As<int>("faultNumber") ?? 0;
    }
    
    /// <summary>
    /// WS通知(收到)云手机正在扩容/迁移/或者扩容/迁移失败/重启中/恢复出厂中 业务状态(11/12/8/9/0)
    /// </summary>
    /// <param name="id"></param>
    /// <param name="operateStatus">//操作状态: -1操作失败 2操作中 3操作成功；4临时成功离线时超时 5升级任务  </param>
    /// <param name="businessStatus">业务状态： 0 闲置 1 使用中 2挂载中 3 挂载中 4 设备初始化中 5 资源包同步中 6 游戏同步中 7 删除挂载中 8 设备重启中 9 恢复出厂中 10维护中 11扩容中 12迁移中 </param>
    public async void PhoneBusinessStatus(long id, int operateStatus, int businessStatus)
    {
        // Ids not in phoneItemMap, or a null map, are ignored.
        if (phoneItemMap?.TryGetValue(id, out var vm) ?? false)
        {
            // A failed expansion or migration (11 or 12) keeps the phone waiting with the matching
            // text and shows only the matching button.
            if (operateStatus == -1 && businessStatus is 11 or 12)
            {
                vm.MountState = 1;
                vm.PhoneVM.IsWaiting = true;
                vm.PhoneVM.WaitText = businessStatus == 12 ? "设备故障\r\n数据迁移未完成" : "设备更换中\r\n数据迁移预计10-30分钟完成";
                vm.PhoneVM.Phone.businessStatus = businessStatus;
                vm.BusinessStatus11Button = businessStatus == 11 ? Visibility.Visible : Visibility.Collapsed;
                vm.BusinessStatus12Button = businessStatus == 12 ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (operateStatus != 2)
            {
                if (vm.PhoneVM.Phone.businessStatus == 0 && !vm.PhoneVM.IsWaiting)
                {
                    return;
                }

                await Task.Delay(3000);
                
                vm.PhoneVM.Phone.businessStatus = 0;
                vm.PhoneVM.IsWaiting = false;
                
                await vm.Refresh(true);
                vm.BusinessStatus11Button = Visibility.Collapsed;
                vm.BusinessStatus12Button = Visibility.Collapsed;
            }
            else
            {
                // In-progress notices that repeat the current status while the phone is already
                // waiting are ignored; status 8 shows the restart text and any other status the
                // reset text.
                if (vm.PhoneVM.IsWaiting && vm.PhoneVM.Phone.businessStatus == businessStatus)
                {
                    return;
                }

                vm.BusinessStatus11Button = Visibility.Collapsed;
                vm.BusinessStatus12Button = Visibility.Collapsed;
                vm.MountState = 1;
                vm.PhoneVM.IsWaiting = true;
                vm.PhoneVM.WaitText = businessStatus == 8 ? "设备重启中\n预计需要1-3分钟" : "设备重置中\n预计需要1-3分钟";
                vm.PhoneVM.Phone.businessStatus = businessStatus;
                vm.BusinessStatus11Button = Visibility.Collapsed;
                vm.BusinessStatus12Button = Visibility.Collapsed;
            }
        }
    }
    /// <summary>
    /// Loads the group list before the phone data, awaiting each in turn; callers do not wait for
    /// it because it is async void.
    /// </summary>
    public async void ReLoadData()
    {
        await ReGetPhoneGroupList();
        await ReGetPhoneData();
    }

    /// <summary>
    /// 批量处理tips
    /// </summary>
    /// <returns></returns>
    private bool SelectTipsAndBatch()
    {
        // Returns true only when selection mode is on and ItemListSelected holds; switching
        // selection mode on still returns false, so the user selects devices and runs the command
        // again.
        if (!BatchModeChecked)
        {
            if (VMessageDialogViewModel.ShowDialog("提示", "未选择设备是否切换到选择模式选择设备") == true)
            {
                BatchModeChecked = true;
                PhoneItemBatchMode();
                return false;
            }
            else
            {
                return false;
            }
        }

        if(!ItemListSelected)
        {
            VMessageDialogViewModel.ShowDialog("提示", "请至少选择一个设备！");
            return false;
        }

        return true;
    }
    
    #region 批量popup相关属性
    
    /// <summary>
    /// 打开列表屏幕方向选择窗
    /// </summary>
    [RelayCommand]
    public void OpenFileTransferPopup()
    {
        FileTransferPopup = true;
    }
    
    /// <summary>
    /// 打开批量操作
    /// </summary>
    [RelayCommand]
    public void OpenBatchOpPopup()
    {
        BatchOpPopup = true;
    }

    /// <summary>
    /// 打开批量设备管理
    /// </summary>
    [RelayCommand]
    public void OpenBatchDeviceMgrPopup()
    {
        BatchDeviceMgrPopup = true;
    }

    /// <summary>
    /// 打开批量布局模式popup
    /// </summary>
    [RelayCommand]
    public void OpenViewModePopup()
    {
        ViewModePopup = true;
    }
    
    /// <summary>
    /// 打开列表尺寸选择窗
    /// </summary>
    [RelayCommand]
    public void OpenViewSizePopup()
    {
        ViewSizePopup = true;
    }
    #endregion


    /// <summary>
    /// 列表屏幕方向切换，同时改变展示的宽高比
    /// </summary>
    [RelayCommand]
    public void PhoneItemScreenDirectionChanged()
    {
        ViewModePopup = false;
        // The toggled direction is saved to user settings at once, so it persists even if the
        // resize below fails.
        screenDirection = screenDirection == VScreenDirection.Horizontal ? VScreenDirection.Vertical : VScreenDirection.Horizontal;
        V.UserSettings.MultiWinScreenDirection = (int)screenDirection;
        V.UserSettings.Save();
        
        // lastSizeConfig is reset to its default before GetItemViewSize runs; only width and
        // height of the six returned values are used.
        lastSizeConfig = default;
        var (width, height, _, _, _, _) = GetItemViewSize(ItemViewSizeMode);
        VirItemWidth = width;
        VirItemHeight = height;
        ShowItems();
    }

    /// <summary>
    /// 恢复出厂
    /// </summary>
    private async void Recovery(List<MachineMonitorItemViewModel> list)
    {
        foreach (var item in list)
        {
            if (V.OpenedWindows.TryGetValue(item.PhoneVM.Phone.id, out var window))
            {
                // Open windows are closed on their own dispatcher for every listed phone,
                // including those later excluded by validTime.
                window.Dispatcher.Invoke(window.Close);
            }
        }

        // Only phones with validTime above zero are sent to the server and put into the waiting
        // state.
        var ls = list.Where(item => item.PhoneVM.Phone.validTime > 0).ToList();
        var result = await VLogic.RestoreFactory(ls.Select(x => x.PhoneVM.Phone.id).ToArray());
        if(result is {success: true})
        {
            // Each lambda is async void, so ForEach returns at once and all per-phone one-minute
            // waits run at the same time.
            ls.ForEach(async x =>
            {
                x.MountState = 1;
                x.PhoneVM.IsWaiting = true;
                x.PhoneVM.Phone.businessStatus = 9;
                x.PhoneVM.WaitText = "设备重置中\n预计需要1-3分钟";
                await Task.Delay(1000 * 60);

                // If a notification already set the phone idle and not waiting during the minute,
                // no refresh is made.
                if (x.PhoneVM.Phone.businessStatus == 0 && !x.PhoneVM.IsWaiting)
                {
                    return;
                }

                // PaaS phones keep status 9 and the waiting flag here and are only refreshed,
                // leaving the reset to a later notification.
                if (!x.PhoneVM.Phone.IsPaaS)
                {
                    x.PhoneVM.Phone.businessStatus = 0;
                    x.PhoneVM.IsWaiting = false;
                }

                await x.Refresh(false);
            });
        }
        else
        {
            VToastBox.ShowError(result?.msg ?? "操作失败");
        }
    }

    /// <summary>
    /// 重启
    /// </summary>
    private async void Reboot(List<MachineMonitorItemViewModel> list)
    {
        foreach (var item in list)
        {
            if (V.OpenedWindows.TryGetValue(item.PhoneVM.Phone.id, out var window))
            {
                window.Dispatcher.Invoke(window.Close);
            }
        }

        // Same filter and flow as Recovery, except that every phone, PaaS or not, is reset to idle
        // after the minute.
        var ls = list.Where(item => item.PhoneVM.Phone.validTime > 0).ToList();
        var result = await VLogic.Reboot(ls.Select(x => x.PhoneVM.Phone.id).ToArray());
        if(result is {success: true})
        {
            ls.ForEach(async x =>
            {
                x.MountState = 1;
                x.PhoneVM.IsWaiting = true;
                x.PhoneVM.Phone.businessStatus = 8;
                x.PhoneVM.WaitText = "设备重启中\n预计需要1-3分钟";
                await Task.Delay(60 * 1000);
                
                if (x.PhoneVM.Phone.businessStatus == 0 && !x.PhoneVM.IsWaiting)
                {
                    return;
                }

                x.PhoneVM.Phone.businessStatus = 0;
                x.PhoneVM.IsWaiting = false;

                await x.Refresh(false);
            });
        }
        else
        {
            VToastBox.ShowError(result?.msg ?? "操作失败");
        }
    }
    
    /// <summary>
    /// 切换列表尺寸模式，重新计算view尺寸
    /// </summary>
    public void ItemViewSizeChange(string mode)
    {
        ViewModePopup = false;
        ViewSizePopup = false;
        ItemViewSizeMode = mode;
        V.UserSettings.ItemViewSizeMode = ItemViewSizeMode;
        V.UserSettings.Save();
        
        var (width, height, _, _, _, _) = GetItemViewSize(mode);
        
        VirItemWidth = width;
        VirItemHeight = height;
        ShowItems();

        // The list is scrolled back to the top after resizing; nothing happens if no panel is
        // found.
        var panel = V.FindVisualChild<VVirtualizingWrapPanel>(View);
        panel?.SetVerticalOffset(0);
    }

    /// <summary>
    /// 分组控制框
    /// </summary>
    /// <param name="userCardIds"></param>
    /// <param name="masterId"></param>
    /// <returns></returns>
    public async ValueTask<bool> OneGroupControl(IList<long> userCardIds, long masterId, string command)
    {
        // Starts a server multi-control session for the cards with masterId and connects a
        // WebSocket client to each returned link. Over each connection it sends command as the
        // data of an "fd" message, then stops the session after one second. command is inserted
        // verbatim, so it must already be a JSON value.
        List<WatsonWsClient> clients = null;
        try
        {
            var result = await VLogic.MultiControlStart(userCardIds, masterId);
            if (result?.IsSuccess != true)
            {
                Log.Error("OneGroupControl Fail：{0}", result?.msg ?? "");
                return false;
            }

            var model = result.As();
            if (string.IsNullOrWhiteSpace(model?.sessionId))
                return false;

            clients = new List<WatsonWsClient>();
            foreach (var link in model.links)
            {
                var client = new WatsonWsClient(new Uri(link))
                {
                    EnableStatistics = false
                };
                
                client.ConfigureOptions(options =>
                {
                    options.Proxy = null;
                    // Server certificates are accepted only when there are no SSL policy errors.
                    options.RemoteCertificateValidationCallback = (_, _, _, errors) => errors == System.Net.Security.SslPolicyErrors.None;
                    options.DangerousDeflateOptions = null;
                    options.UseDefaultCredentials = false;
                    options.KeepAliveInterval = TimeSpan.FromSeconds(2);
                });

                await client.StartAsync();
                // Connection is checked 500 ms after StartAsync; a link not connected by then is
                // logged and skipped, not retried.
                await Task.Delay(500);

                if (client.Connected)
                {
                    clients.Add(client);

                    Log.Information("OneGroupControl WebSocket发送：{0}", command);
                    await client.SendAsync("{\r\n    \"type\":\"fd\",\r\n    \"data\":" + command + "\r\n}");
                }
                else
                {
                    Log.Error("OneGroupControl WebSocket连接失败：{0}", link);
                }
            }

            // The one-second pause comes before MultiControlStop; true is returned even if no link
            // connected.
            await Task.Delay(1000);
            await VLogic.MultiControlStop(model.sessionId);
            return true;
        }
        catch (Exception e)
        {
            Log.Error(e, "OneGroupControl");
            return false;
        }
        finally
        {
            // Runs on success and on exception, stopping every client that connected.
            clients?.ForEach(client => client.Stop());
            clients?.Clear();
            clients = null;
        }
    }

    
    /// <summary>
    /// Type 0, 1 and 2 map to operation codes 3, 1 and 2; any other type, or an empty list, returns
    /// false without a server call.
    /// </summary>
    public async ValueTask<bool> OneGroupControl(IList<MachineMonitorItemViewModel> vms, int type,
        AppPackageViewModel appPackage)
    {
        if (vms.Count == 0)
        {
            return false;
        }

        var op = type switch
        {
            0 => 3,
            1 => 1,
            2 => 2,
            _ => 0
        };
        
        if (op == 0)
        {
            return false;
        }

        var userCardIds = vms.Select(x => x.PhoneVM.Phone.userCardId).ToList();
        // A null package name is sent as an empty string.
        var packageName = appPackage.AppPackage.PackageName ?? "";
        var result = await VLogic.ClientBatchOperationApp(userCardIds, packageName, op);

        if (result == null || !result.IsSuccess)
        {
            Log.Error("ClientBatchOperationApp Fail：{0}", result?.msg ?? "调用失败");
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// 发送控制指令到当前打开关在且未断开的窗口
    /// </summary>
    /// <param name="command"></param>
    public static void AddWsCommand(string command)
    {
        // Commands are queued only while an instance exists in Self and SyncOperateSelected is on;
        // otherwise they are dropped.
        if (Self == null)
            return;

        if (Self.SyncOperateSelected)
            Commands.Enqueue(command);
    }

    public static void AddPaasCommand(int op, int keyCode = 0, string text = null, int action = 0, int x = 0, int y = 0, int w = 0,
        int h = 0,
        int id = 0, [CallerMemberName] string name = null)
    {
        // The caller's name comes from CallerMemberName and is logged before the checks, so
        // dropped calls are logged too.
        Log.Warning("AddPaasCommand -> {name}", name);
        
        if (Self == null)
            return;

        if (Self.SyncOperateSelected)
            PaasCommands.Enqueue((op, keyCode, text, action, x, y, w, h, id));
    }
}
