/*
 * Handles batch and synchronized operations on the selected cloud phones for the multi-window
 * monitor view model. BatchMount fetches each selected phone's state, turns on mixed audio, takes
 * screenshots, then opens the screenshot folder. GetUserCardStatusList pulls card counts and
 * passes the expiring count to the main window. SyncOperate starts or stops a multi-control
 * session and calls SetMainSyncOp to make one phone the controller. They share MainMonitorSyncVM,
 * MainMediaSyncVM and V.OpenedWindows, which is keyed by phone id; SyncOperateSelected and
 * BtnSyncOpText decide whether a call starts or stops syncing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MultiWinMonitorViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs the selected items in three passes: sequential mount fetches, then mixed audio in
        /// parallel, then screenshot requests; each screenshot that comes back downloads under the
        /// phone's diskName.
        /// </summary>
        [RelayCommand]
        private async void BatchMount()
        {
            this.BatchOpPopup = false;
            if (!SelectTipsAndBatch()) return;

            List<MachineMonitorItemViewModel> list = this.PhoneSelectedList.Values.ToList();
            foreach (var item in list)
            {
                // Awaited one at a time, so the MachineOpenSuccess filters below read each item
                // only after its fetch has finished.
                await item.GetCloudPhoneMount();
            }

            await Parallel.ForEachAsync(list.Where(x => x.MachineOpenSuccess), async (vm, cancellationToken) =>
            {
                // A missing client gives a completed task, so the parallel loop does not await
                // null.
                await (vm.MediaStreamClient?.GroupMixedAudio(true) ?? Task.CompletedTask);
            });

            foreach (var item in list.Where(x => x.MachineOpenSuccess))
            {
                if (item.MediaStreamClient != null)
                {
                    // Set before ScreenShot so the reply is caught; plain assignment replaces any
                    // handler set on an earlier run. A file is downloaded only when the status
                    // code is 0 and the path is not blank.
                    item.MediaStreamClient.ScreenShotStatus = (e, s) =>
                    {
                        if (e == 0 && !string.IsNullOrWhiteSpace(s))
                            item.MediaStreamClient?.DownloadFile(s, item.PhoneVM.Phone.diskName ?? "");
                    };
                }
                item.MediaStreamClient?.ScreenShot();
            }

            // Shown once the requests are issued, without waiting for the callbacks or downloads.
            VToastBox.ShowSuccess("截图成功");
            await Task.Delay(1000);
            // The folder under the system temp path is created if missing, so the open-and-select
            // call always has a target.
            var path = Path.Combine(Path.GetTempPath(), "cutscreen");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            VWindowsApi.OpenFolderAndSelectItem(path);
        }

        /// <summary>
        /// 设置用户角色的卡片使用状态
        /// </summary>
        public async void GetUserCardStatusList()
        {
            // When the result is null, each count below falls back to 0.
            var res = await VLogic.GetUserCardStatusList();

            this.ExpiringCount = res?.As<int>("dueNumber") ?? 0; 
            this.MaintainCount = res?.As<int>("maintenanceNumber") ?? 0;
            this.FaultCount = res?.As<int>("faultNumber") ?? 0;

            // The renewal tip is shown only for a positive count: 3 gives Visible, 0 gives
            // Collapsed.
            if (V.MainWindow.VM != null)
                V.MainWindow.VM.IsRenewalTip = this.ExpiringCount <= 0 ? Visibility.Collapsed : Visibility.Visible;
            if (V.MainWindow.VM != null)
                V.MainWindow.VM.RenewalCount = this.ExpiringCount;
        }

        /// <summary>
        /// Main模式中设置主视图
        /// </summary>
        /// <param name="vm"></param>
        public async void SetMainSyncOp(MachineMonitorItemViewModel vm, bool isCheckPaas = true)
        {
            // Does nothing when vm is already the controller, so repeated calls are harmless.
            if (vm != this.MainMonitorSyncVM)
            {
                Windows.Win32.PInvoke.FindWindow(null, vm.PhoneVM.Phone.diskName);
                // A window already open for this phone is reused: restored if minimized, otherwise
                // shown, then activated.
                if (V.OpenedWindows.TryGetValue(vm.PhoneVM.Phone.id, out var value))
                {
                    if (value.WindowState == WindowState.Minimized)
                    {
                        value.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        value.Show();
                    }

                    value.Activate();
                    if (value is VMediaChannelView winPushFlow)
                    {
                        // Marks the reused window as the sync controller and records its view
                        // model as MainMediaSyncVM; only non-PaaS phones get send control paused.
                        winPushFlow.ViewModel.IsSynchronize = true;
                        winPushFlow.ViewModel.IsMainSynchronize = true;
                        winPushFlow.ViewModel.UpdateIsSync();

                        this.MainMediaSyncVM = winPushFlow.ViewModel;
                        if (!winPushFlow.ViewModel.Phone.IsPaaS)
                        {
                            this.MainMediaSyncVM.SetPauseSendControl(true);
                        }
                    }
                }
                else
                {
                    if (this.MainMonitorSyncVM != null)
                    {
                        // With no window open yet, the current controller's saved window rectangle
                        // is copied to this phone's record, so the new window takes the same
                        // place. Nothing is copied when the controller has no saved record.
                        var syncPhoneRect = VSQLite.Select<PhoneWindowDataModel, long>(this.MainMonitorSyncVM.PhoneVM.Phone.id);
                        var thisPhoneRect = VSQLite.Select<PhoneWindowDataModel, long>(vm.PhoneVM.Phone.id);

                        if (syncPhoneRect != null)
                        {
                            if (thisPhoneRect == null)
                            {
                                thisPhoneRect = new PhoneWindowDataModel();
                            }

                            thisPhoneRect.Id = vm.PhoneVM.Phone.id;
                            thisPhoneRect.X = syncPhoneRect.X;
                            thisPhoneRect.Y = syncPhoneRect.Y;
                            thisPhoneRect.Width = syncPhoneRect.Width;
                            thisPhoneRect.Height = syncPhoneRect.Height;

                            VSQLite.Insert<PhoneWindowDataModel>(thisPhoneRect);
                        }
                    }


                    try
                    {
                        var vm2 = new VMediaChannelViewModel(vm.PhoneVM.Phone)
                        {
                            IsSynchronize = true,
                            PhoneList = Self?.OrderPhoneList().Select(x => x.Phone).ToList() ??
                                        new List<CloudPhoneModel>(),
                        };

                        var winPushFlow = new VMediaChannelView(vm2);
                        // When the view model closes, the window content is disposed if it
                        // implements IDisposable.
                        vm2.Closed = () =>
                        {
                            if (winPushFlow.Content is IDisposable disposable)
                                disposable.Dispose();
                        };
                        vm2.IsMainSynchronize = true;

                        // TryAdd keeps any entry that already exists for this id instead of
                        // replacing it.
                        V.OpenedWindows.TryAdd(vm.PhoneVM.Phone.id, winPushFlow);
                        VMediaChannelViewModel.Set(winPushFlow, vm.PhoneVM.Phone.id, true);
                        this.MainMediaSyncVM = winPushFlow.ViewModel;
                        winPushFlow.Show();

                        // SyncOperate passes false here because no session exists yet. Otherwise,
                        // when the server-side master card differs from this phone's card, the
                        // server is asked to switch it; a null reply keeps the old master id.
                        if (isCheckPaas)
                        {
                            var masterId = this.multiControlModel?.paasMasterId;
                            if (masterId != vm.PhoneVM.Phone.userCardId)
                            {
                                var res = await VLogic.MultiControlChangeMaster(this.multiControlModel.sessionId, vm.PhoneVM.Phone.userCardId);
                                this.multiControlModel.paasMasterId = res?.masterId ?? this.multiControlModel.paasMasterId;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures while opening are only logged, and the controller swap below
                        // still runs.
                        Log.Error(e, "VMediaChannelView Thread");
                    }
                }

                // Swaps the controller: the new one stops its preview and is marked master. The
                // old one resumes its preview, loses the master mark, and has its window closed on
                // that window's dispatcher.
                var oldMain = this.MainMonitorSyncVM;
                this.MainMonitorSyncVM = vm;
                vm.PhoneVM.IsOperating = true;
                vm.SetMaster(true);
                vm.StopPreviewImage(isRefsh: false);
                if (oldMain != null)
                {
                    oldMain.StartPreviewImage();
                    oldMain.SetMaster(null);
                    if (V.OpenedWindows.TryGetValue(oldMain.PhoneVM.Phone.id, out var oldWin))
                    {
                        oldWin.Dispatcher.Invoke(oldWin.Close);
                    }
                }
            }
        }

        /// <summary>
        /// 多设备同步操作
        /// </summary>
        [RelayCommand]
        public async void SyncOperate(int m)
        {
            // m is 0 for a user call; the internal calls pass 1 and skip both checks. Outside
            // batch mode the user is offered a switch to it, and the call returns whichever answer
            // is given.
            if (!this.BatchModeChecked && m == 0)
            {
                bool? result = VMessageDialogViewModel.ShowDialog("提示", "未选择设备是否切换到选择模式选择设备");
                if (result == true)
                {
                    this.BatchModeChecked = true;
                    PhoneItemBatchMode();
                }

                return;
            }

            var list = this.OrderPhoneSelectedList();
            // A user call needs at least two selected devices.
            if (list.Count <= 1 && m == 0)
            {
                VMessageDialogViewModel.ShowDialog("提示", "选中两台以上的设备才能进行同步操作");
                return;
            }

            //开启
            if (!this.SyncOperateSelected)
            {

                // Start branch: every item is first disabled and unsynced, then only the selected
                // items in the ordered list are enabled again.
                this.SyncOperateSelected = true;
                this.SyncOperateAllEnabled = false;
                this.BtnSyncOpText = "关闭同步";
                VStatic.ForEach(this.PhoneItemList, x =>
                {
                    x.IsSynchronize = false;
                    x.IsEnabled = false;
                });

                foreach (var item in list)
                {
                    if (!item.Selected) continue;
                    item.IsSynchronize = true;
                    item.IsEnabled = true;
                }

                // The first item of the ordered selection becomes the controller, and every other
                // open window is closed through its view model.
                var mainVm = list.First();
                var list2 = V.OpenedWindows
                    .Where(x => x.Key != mainVm.PhoneVM.Phone.id)
                    .Select(k => k.Value).ToList();
                foreach (var pw in list2) //关闭主控设备外开启的窗口
                    pw.Dispatcher.Invoke(pw.ViewModel.Close);
                // Not awaited, so the session request below can run before the controller window's
                // work is done.
                this.SetMainSyncOp(mainVm, false);

                try
                {
                    var userCardIds = list.Select(record => record.PhoneVM.Phone.userCardId).ToList();
                    var res = await VLogic.MultiControlStart(userCardIds, mainVm.PhoneVM.Phone.userCardId);

                    // On failure, SyncOperate(1) reaches the stop branch: SyncOperateSelected is
                    // now true and the button text is no longer the start text, so the UI changes
                    // are undone.
                    if (res is not { IsSuccess: true })
                    {
                        Log.Error("MultiControlStart Fail：{0}", res?.msg ?? "");
                        SyncOperate(1);
                        return;
                    }

                    var model = res.As();
                    if (model == null)
                    {
                        Log.Error("MultiControlStart Fail：{0}", "model is null");
                        SyncOperate(1);
                        return;
                    }

                    // Not awaited; the session id is written to MultiControlSessionFile right
                    // after.
                    this.LoopSendWsCommandAsync(model);
                    File.WriteAllText(MultiControlSessionFile, model.sessionId);
                    // Items that are not the dispatcher start their preview image again.
                    list.Where(x => !x.IsDispatcher).ToList().ForEach(x => { x.StartPreviewImage(); });
                }
                catch (Exception e)
                {
                    Log.Error(e, "LoopSendWsCommandAsync");
                }
            }
            //关闭
            else if (this.BtnSyncOpText != "同步操作")
            {
                // Stop branch. The else-if test blocks a second stop, because this line sets the
                // text it checks.
                this.SyncOperateAllEnabled = true;
                this.SyncOperateSelected = false;
                this.BtnSyncOpText = "同步操作";
                this.MultiControlStop();

                foreach (var vm in list)
                {
                    vm.IsSynchronize = false;
                    // Called with no argument, unlike SetMaster(true) and SetMaster(null) in
                    // SetMainSyncOp.
                    vm.SetMaster();
                    vm.StartPreviewImage();
                }

                // Unlike the start branch, which enables only selected items, this enables every
                // item.
                VStatic.ForEach(this.PhoneItemList, x =>
                {
                    x.IsSynchronize = false;
                    x.IsEnabled = true;
                });

                if (this.MainMonitorSyncVM != null)
                {
                    this.MainMonitorSyncVM.StartPreviewImage();
                    // The id is taken before the fields are cleared, so the controller's window
                    // can still be found in V.OpenedWindows.
                    var mainId = this.MainMonitorSyncVM.PhoneVM.Phone.id;

                    // 先清空主控：主控窗口关闭(Closing)时调用到这里，再Close会抛异常
                    if (this.MainMediaSyncVM?.ClipboardViewModel != null)
                        this.MainMediaSyncVM.ClipboardViewModel.SyncOpDeviceCount = 1;
                    this.MainMediaSyncVM = null;
                    this.MainMonitorSyncVM = null;

                    // Close runs on the window's own dispatcher, as the other close calls here do.
                    if (V.OpenedWindows.TryGetValue(mainId, out var window))
                    {
                        window.Dispatcher.Invoke(window.Close);
                    }
                }
            }
        }
    }
}
