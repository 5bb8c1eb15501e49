/*
 * Captures text copied anywhere on the system while its window is open and keeps up to ten
 * entries, saved as JSON in the user data directory. The constructor loads the list and clears
 * selections. Loaded hooks WndProc and registers the window as a clipboard format listener, so no
 * updates arrive before Loaded runs. Unloaded undoes both and writes the list back. WndProc
 * filters out repeated and too-frequent updates, then either appends an entry or overwrites one.
 * The send commands pass text to the media channel view model: one selected entry, all text-box
 * lines joined, or one line per synchronized device through the multi-window monitor.
 */
using System.Collections.ObjectModel;
using System.IO;
using Serilog;
using Windows.Win32;
using Windows.Win32.Foundation;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.Foundation.Controls;
using ZalveLix.Services;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels
{
    public partial class ClipboardViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// 自身
        /// </summary>
        public static ClipboardViewModel Self { get; private set; }
        /// <summary>
        /// 剪切板数据存储文件
        /// </summary>
        string ClipboardFile => Path.Combine(V.UserDataDir, "Clipboard.json");
        /// <summary>
        /// 窗口
        /// </summary>
        System.Windows.Window Window => VDialogPageView.Get(View);
        /// <summary>
        /// 窗口句柄
        /// </summary>
        HWND windowHandle = HWND.Null;
        /// <summary>
        /// Holds the text WndProc last accepted, so a repeated notification carrying the same text
        /// adds nothing.
        /// </summary>
        private string _lastClipboardContent = string.Empty; // 上一次的剪切板内容
        /// <summary>
        /// Updated only when new text is accepted, so the 100 ms throttle in WndProc counts from
        /// the last real change; MinValue lets the first notification through.
        /// </summary>
        private DateTime _lastUpdateTime = DateTime.MinValue; // 上一次更新时间
        /// <summary>
        /// 媒体通道视图模型
        /// </summary>
        private VMediaChannelViewModel mediaChannelViewModel;
        /// <summary>
        /// 消息窗口
        /// </summary>
        System.Windows.Interop.HwndSource source;
        /// <summary>
        /// 复制内容列表
        /// </summary>
        [ObservableProperty] ObservableCollection<ClipboardTextItemViewModel> clipboardItems;
        /// <summary>
        /// 同步操作设备数量
        /// </summary>
        [ObservableProperty] int syncOpDeviceCount = 1;
        /// <summary>
        /// 批量操作文本行数
        /// </summary>
        [ObservableProperty] int batchTextLines = 1;
        /// <summary>
        /// 批量列表复制发送按钮启用状态
        /// </summary>
        [ObservableProperty] bool clipboardListBtnEnabled;
        #endregion 属性
        #region 构造函数
        /// <summary>
        /// Stores itself in the static Self, so the most recently constructed instance is the one
        /// other code reaches.
        /// </summary>
        public ClipboardViewModel(VMediaChannelViewModel viewModel)
        {
            Self = this;
            this.mediaChannelViewModel = viewModel;

            // 1. 确保文件存在（否则会读取异常报错）
            if (!File.Exists(ClipboardFile))
                File.Create(ClipboardFile).Close();

            // 2. 读取文件
            var json = File.ReadAllText(ClipboardFile);

            // 3. 尝试反序列化，失败则初始化空集合
            var clipboardItem = !string.IsNullOrWhiteSpace(json)
                ? json.Json<ObservableCollection<ClipboardTextItemViewModel>>() ?? new ObservableCollection<ClipboardTextItemViewModel>()
                : new ObservableCollection<ClipboardTextItemViewModel>();
            
            // 4. 清除选中的item
            clipboardItem.ForEach(item=>item.IsSelected =false);
            
            // 5. 赋值
            ClipboardItems = clipboardItem ?? [];
        }
        #endregion 构造函数
        #region 逻辑代码
        /// <summary>
        /// 关闭
        /// </summary>
        [RelayCommand]
        public void Close()
        {
            // Clears the media channel's reproduce-text flag and brings its view back to the front
            // before this window closes.
            mediaChannelViewModel.isReProduceText = false;
            mediaChannelViewModel.View?.Activate();
            Window?.Close();
        }
        /// <summary>
        /// 视图关闭
        /// </summary>
        public void Unloaded()
        {
            // Removes the listener only if Loaded obtained a handle, so calling Unloaded without
            // Loaded just saves the list.
            if (windowHandle != HWND.Null)
                PInvoke.RemoveClipboardFormatListener(windowHandle);
            source?.RemoveHook(WndProc);
            // Writes the whole list, locked and unlocked entries alike; the list is saved only
            // here.
            File.WriteAllText(ClipboardFile, ClipboardItems.Json());
        }
        /// <summary>
        /// 视图加载
        /// </summary>
        public void Loaded()
        {
            // Owner is set to zero on the interop helper before Handle is read; the resulting
            // handle is both hooked and registered as the listener.
            windowHandle = (HWND)new System.Windows.Interop.WindowInteropHelper(Window)
            {
                Owner = IntPtr.Zero
            }.Handle;
            source = System.Windows.Interop.HwndSource.FromHwnd(windowHandle);
            // The hook is attached before the listener is registered, so the first
            // WM_CLIPBOARDUPDATE already reaches WndProc.
            source.AddHook(WndProc);
            PInvoke.AddClipboardFormatListener(windowHandle);
            // 统计当前选中的设备
            if(V.MainWindow.VM.ContentView is MultiWinMonitorView monitor && monitor.ViewModel != null && monitor.ViewModel.SyncOperateSelected)
                SyncOpDeviceCount = monitor.ViewModel.PhoneSelectedList.Count;
        }
        /// <summary>
        /// 移动窗口
        /// </summary>
        /// <param name="e"></param>
        [RelayCommand]
        public void WindowMove(System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF's DragMove throws if the left button is not pressed, so other buttons and a
            // missing window are ignored.
            if (Window == null || e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
                return;
            Window.DragMove();
        }
        #region 剪贴板数据
        // 窗口消息处理
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == PInvoke.WM_CLIPBOARDUPDATE)
            {
                var now = DateTime.Now;
                // Example: a change accepted at t=0 makes a notification at 50 ms be swallowed as
                // handled, while one at 150 ms is read.
                if ((now - _lastUpdateTime).TotalMilliseconds < 100)
                {
                    handled = true;
                    return IntPtr.Zero;
                }

                // Invoke runs synchronously on the UI thread, which WPF's Clipboard class
                // requires.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (System.Windows.Clipboard.ContainsText())
                        {
                            var text = System.Windows.Clipboard.GetText();

                            if (text != _lastClipboardContent)
                            {
                                _lastClipboardContent = text;
                                _lastUpdateTime = now;

                                // Once ten entries exist, new text overwrites the first unlocked
                                // entry in place; if every entry is locked the text is dropped. It
                                // still counts as the last content, so copying the same text again
                                // is not retried.
                                if (ClipboardItems.Count >= 10)
                                {
                                    if(ClipboardItems.All(x => x.IsLock))
                                        return;
                                    // First cannot fail here because the All check above
                                    // guarantees that an unlocked entry exists.
                                    var firstUnlocked = ClipboardItems.First(x=>x.IsLock == false);
                                    firstUnlocked.Text = text;
                                }
                                else
                                    ClipboardItems.Add(new ClipboardTextItemViewModel { Text = text});
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors raised while reading the clipboard are logged, and the message is
                        // still marked handled below.
                        Log.Error(ex, "ProcessClipboardData");
                    }
                });

                // The update is marked handled whether it was stored, ignored or failed.
                handled = true;
            }

            return IntPtr.Zero;
        }
        #endregion 剪贴板数据
        #region 数据列表
        /// <summary>
        /// 列表文字数量变更
        /// </summary>
        /// <param name="args"></param>
        public void ListLineChanged(NumberedTextBoxLineChangedArgs args)
        {
            BatchTextLines = args.Lines;
        }
        /// <summary>
        /// 数字编辑框 文本变化
        /// </summary>
        /// <param name="args"></param>
        public void ListTextBoxTextChanged(NumberedTextBoxTextChangedArgs args)
        {
            // If View is not a ClipboardView, the list is empty and the batch button is disabled.
            var textList = (View as ClipboardView)?.TxtNumberedTextBox.GetTextList() ?? [];
            ClipboardListBtnEnabled = textList.Count > 0;
        }
        #endregion 数据列表
        #region 操作
        /// <summary>
        /// 删除选中的处理项
        /// </summary>
        /// <param name="item"></param>
        [RelayCommand]
        public void DeleteItem(ClipboardTextItemViewModel item)
        {
            // Locked items are never removed; a dialog result of false or null also cancels the
            // deletion.
            if (item.IsLock)
                return;
            if(!VMessageDialogViewModel.ShowDialog(VDialogPageView.Get(View), "提示", "删除剪贴板信息将无法恢复").GetValueOrDefault())
                return;
            ClipboardItems.Remove(item);
        }
        /// <summary>
        /// 删除全部
        /// </summary>
        [RelayCommand]
        public void DeleteAll()
        {
            // Three cases: if unlocked items exist, the user is asked to confirm; if only locked
            // items exist, a notice is shown and nothing is removed; an empty list does nothing.
            // Example: five items with two locked gives a confirmation, then three are removed.
            var items = ClipboardItems.Where(x => !x.IsLock).ToList();
            if (items.Count > 0)
            {
                if(!VMessageDialogViewModel.ShowDialog(VDialogPageView.Get(View), "提示", "是否要清空未锁定内容").GetValueOrDefault())
                    return;
            }
            
            if (items.Count == 0)
            {
                if (ClipboardItems.Any(x => x.IsLock))
                {
                    VMessageDialogViewModel.ShowDialog(VDialogPageView.Get(View), "提示", "请先解锁被锁定内容");
                    return;
                }
            }
            
            // Removes from a snapshot, because removing from the collection while enumerating it
            // directly would throw.
            foreach (var item in ClipboardItems.Where(x=>!x.IsLock).ToList())
            {
                ClipboardItems.Remove(item);
            }
        }
        /// <summary>
        /// 发送选中的数据
        /// </summary>
        [RelayCommand]
        public void SendSelectedItem()
        {
            // Only the first selected item in list order is sent, even when several are selected.
            var selected = ClipboardItems.Where(x => x.IsSelected).FirstOrDefault();
            if (string.IsNullOrWhiteSpace(selected?.Text))
                return;
            mediaChannelViewModel.SendClipboardData(selected.Text);
        }
        /// <summary>
        /// 发送列表数据 粘贴
        /// </summary>
        [RelayCommand]
        public void SendListData()
        {
            // 发送全部编码
            var textList = (View as ClipboardView)?.TxtNumberedTextBox.GetTextList() ?? [];
            if (textList.Count == 0)
                return;
            
            // The "don't show again" choice is saved even when the dialog is cancelled.
            if (!V.UserSettings.ClipboardSendAllTextNoTips)
            {
                var result = VMessageDialogViewModel.ShowDialogForNotTipsShow(VDialogPageView.Get(View), "提示", "系统会将输入的内容全部粘贴到所选云手机");
                if (result.IsNotTips)
                {
                    V.UserSettings.ClipboardSendAllTextNoTips = true;
                    V.UserSettings.Save();
                }
                if (result.DialogResult != true)
                    return;
            }
            
            // Lines are joined with single spaces, for example ["a", "b"] becomes "a b", and sent
            // as one paste.
            string concatenatedString = string.Join(" ", textList);
            if (string.IsNullOrWhiteSpace(concatenatedString))
                return;
            mediaChannelViewModel.SendClipboardData(concatenatedString);
        }
        /// <summary>
        /// 按序粘贴
        /// </summary>
        [RelayCommand]
        public async void SendListOrderData()
        {
            // Each line is meant for a different device, in the order the selected devices have on
            // the client page.
            var textList = (View as ClipboardView)?.TxtNumberedTextBox.GetTextList() ?? [];
            if (textList.Count == 0)
                return;
            
            if (!V.UserSettings.ClipboardSendOrderTextNoTips)
            {
                var result = VMessageDialogViewModel.ShowDialogForNotTipsShow(VDialogPageView.Get(View), "提示", "根据所选同步操作云手机在客户端页面的\r\n排序，依次将第一行内容粘贴到排序第一\r\n的云手机中，第二行内容粘贴到排序第二\r\n的云手机中，直至内容粘贴完毕。");
                if (result.IsNotTips)
                {
                    V.UserSettings.ClipboardSendOrderTextNoTips = true;
                    V.UserSettings.Save();
                }
                if (result.DialogResult != true)
                    return;
            }
            
            // Without sync operation only the first line is sent, and it goes to the current
            // device.
            if (MultiWinMonitorViewModel.Self?.SyncOperateSelected != true)
            {
                mediaChannelViewModel.SendClipboardData(textList[0]);
                return;
            }

            // Both sync flags must be on; otherwise the command returns without sending or telling
            // the user.
            if (!mediaChannelViewModel.IsSynchronize || !mediaChannelViewModel.IsSync)
            {
                return;
            }

            if (textList.Count <= 0)
            {
                return;
            }

            var isAgentInput = mediaChannelViewModel.GetAgentInput();

            // The group send returns per-device results; a status list is shown only when it
            // returns at least one.
            var copys = await MultiWinMonitorViewModel.GroupControlSendListOrderText(textList, isAgentInput, start);
            if (copys?.Count > 0)
                VDialogPageView.Show(VDialogPageView.Get(View), new ClipboardStatusListView(new ClipboardStatusListViewModel(copys)));
        }
        
        /// <summary>
        /// Passed unchanged to GroupControlSendListOrderText; nothing in this class modifies it.
        /// </summary>
        int start = 100000;
        /// <summary>
        /// 设备列表
        /// </summary>
        [RelayCommand]
        public void DeviceListView()
        {
            // Numbers the devices from 1 in the monitor's ordering. Example: three selected phones
            // get NumberOrder 1, 2 and 3, written onto their shared PhoneVM objects. Without sync
            // operation, a single new item for the current phone gets NumberOrder 1.
            List<PhoneItemViewModel> phones = [];
            if (MultiWinMonitorViewModel.Self?.SyncOperateSelected == true)
            {
                var index = 1;
                var phoneList = MultiWinMonitorViewModel.Self.OrderPhoneSelectedList();
                foreach (var machine in phoneList)
                {
                    machine.PhoneVM.NumberOrder = index;
                    phones.Add(machine.PhoneVM);
                    index++;
                }
            }
            else
            {
                phones = [new PhoneItemViewModel(mediaChannelViewModel.Phone){NumberOrder = 1}];
            }
            // Shown modally over the same dialog window as this view.
            VDialogPageView.ShowDialog(VDialogPageView.Get(View), new ClipboardDeviceListView(new ClipboardDeviceListViewModel{Items = phones}));
        }
        #endregion 操作
        #endregion 逻辑代码
    }
}
