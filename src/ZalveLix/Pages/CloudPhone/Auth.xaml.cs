/*
 * Lets the user grant another account time-limited access to their cloud phones, and lists grant
 * records so they can be filtered, opened or revoked. Loading fetches the phone list and the group
 * list at the same time. It drops phones that cannot be granted, builds group rows with per-phone
 * view items, and binds them to the grant list. Checkbox and row clicks change the shared
 * groupItems selection in place, then rebind the list and recount, and the recount re-runs Checked
 * to enable or disable the OK button. Granting sends one request per selected phone, one after
 * another. The records tab reloads through ReflushAuthRecordList after every filter change, revoke
 * or manual refresh.
 */
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ZalveLix.Business;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.Views;
using ZalveLix.Views.Main;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.CloudPhone
{
    /// <summary>
    /// Auth.xaml 的交互逻辑
    /// </summary>
    public partial class Auth : UserControl
    {
        /// <summary>
        /// Id of a phone to preselect after the next load; 0 means none. LoadPhoneObjs resets it to
        /// 0 after one use, so it must be set before that load runs.
        /// </summary>
        public static long DefaultId;
        /// <summary>
        /// Selection model shared by every checkbox handler. Its items raise no change
        /// notifications, so each change is followed by RefreshList to redraw.
        /// </summary>
        List<AuthGroupItem> groupItems = new List<AuthGroupItem>();
        /// <summary>
        /// Read by Page_Loaded: 3 opens the records tab, and any other value opens the grant tab.
        /// </summary>
        public int indexPage = 1;
        public Auth()
        {
            InitializeComponent();

            // All three inputs re-run the validation on each edit, so the OK button tracks the
            // form live.
            this.txtNameStr.TextChanged += Txt_TextChanged;
            this.txtAccount.TextChanged += Txt_TextChanged;
            this.txtPwdStr.PasswordChanged += Txt_TextChanged;
        }

        void Txt_TextChanged(object sender, RoutedEventArgs e)
        {
            Checked();
        }

        /// <summary>获取选中的云手机数量</summary>
        int GetSelectedCount() => groupItems.SelectMany(g => g.Phones).Count(p => p.IsSelected);

        /// <summary>获取选中的云手机列表</summary>
        List<AuthPhoneItem> GetSelectedPhones() => groupItems.SelectMany(g => g.Phones).Where(p => p.IsSelected).ToList();

        /// <summary>
        /// Enables OK only when the account is a phone number, the day count parses as an int, and
        /// at least one phone is selected. validTime is in minutes, so days are converted with 1440
        /// minutes per day.
        /// </summary>
        void Checked()
        {
            bool isPhoneValid = this.txtAccount.Text.IsPhone();
            bool isDaysValid = false;
            bool hasSelected = GetSelectedCount() > 0;

            if (int.TryParse(txtNameStr.Text, out int day))
            {
                var selected = GetSelectedPhones();
                // Any one selected phone with too little time left blocks the whole batch. For
                // example, 3 days is 4320 minutes, so a phone with validTime 2880 fails, shows the
                // warning and keeps OK disabled. The warning repeats on every edit or selection
                // change while the input stays invalid.
                if (selected.Count > 0 && selected.Any(p => day * 1440 > p.Phone.validTime))
                {
                    VToastBox.ShowWarning("授权天数不可超过部分云手机的有效期");
                }
                else
                {
                    isDaysValid = true;
                }
            }

            this.btnOK.IsEnabled = isPhoneValid && isDaysValid && hasSelected;
        }

        /// <summary>
        /// The count feeds the OK button, so validation runs again right after the label is
        /// updated.
        /// </summary>
        void UpdateSelectedCount()
        {
            txtSelectedCount.Text = $"（已选{GetSelectedCount()}台）";
            Checked();
        }

        /// <summary>
        /// A group counts as checked only when all of its phones are selected. Groups are only
        /// built with at least one phone, so All never sees an empty list here.
        /// </summary>
        void UpdateGroupCheckState(AuthGroupItem group)
        {
            group.IsGroupChecked = group.Phones.All(p => p.IsSelected);
        }

        public string phone { get; set; }

        /// <summary>
        /// Both requests start before either is awaited, so they run concurrently. Reading Result
        /// after WhenAll does not block.
        /// </summary>
        public async void LoadPhoneObjs()
        {
            VLoding.Loading(true);

            var apiPhones = VLogic.GetCloudPhoneListAll();
            var apiGroups = VLogic.GetMultiWindowMonitorGroupList();

            await Task.WhenAll(apiPhones.AsTask(), apiGroups.AsTask());

            // The loading indicator is hidden before the results are checked, so it is also
            // cleared on the early-return paths.
            VLoding.Loading(false);

            var pr = apiPhones.Result;
            var gr = apiGroups.Result;

            // A failed phone request leaves the panels as Page_Loaded set them and keeps the
            // previous groupItems.
            if (pr == null || !pr.IsSuccess) return;

            // This list is narrowed in place by RemoveAll below.
            var allPhones = pr.As().diskInfo;
            if (allPhones == null || allPhones.Count == 0) return;

            // 初始化显示
            ghead.Visibility = Visibility.Visible;
            // Switches from the panel Page_Loaded shows to the grant list; the early return after
            // filtering happens after this switch, leaving the old list bound.
            g0.Visibility = Visibility.Collapsed;
            g1.Visibility = Visibility.Visible;
            g3.Visibility = Visibility.Collapsed;

            // ★★关键：过滤掉不可授权的手机★★
            // 1. freeTrial == "10" 体验手机
            // 2. sourceType == 1/2 共享手机
            // 3. 不足1天的限时手机
            // 4. authPhone == "1" 授权手机(从platform-list授权列表返回的1表示这台是'授权给我'的手机，不能再继续授权)
            // 5. phoneAuthStatus == "1" 已被授权的手机
            allPhones.RemoveAll(x => x.freeTrial == "10" 
                || x.sourceType == 1 || x.sourceType == 2 
                || x.IsTimePhone || x.validTime < 1440
                || x.authPhone == "1" || x.phoneAuthStatus == "1");

            // 过滤后没有可授权的手机则直接返回
            if (allPhones.Count == 0)
            {
                return;
            }

            // 获取分组列表
            var groupList = gr?.As<List<PhoneGroupModel>>("data") ?? new List<PhoneGroupModel>();

            // 构建分组数据
            var newGroupItems = new List<AuthGroupItem>();

            // Each group keeps only the phones whose groupId matches its id, and groups with no
            // grantable phone are skipped.
            foreach (var gm in groupList)
            {
                var phones = allPhones.Where(p => p.groupId == gm.id).ToList();
                if (phones.Count == 0) continue;

                // LeftTimeStr shows whole days: both arms of the remainder test yield validTime /
                // 1440, so partial days are dropped. For example, 2000 minutes shows 1 day and
                // 4320 shows 3. A zero result would show 1, though the filter already removed
                // phones under 1440 minutes. A phone is shown as expired unless overdue is false.
                newGroupItems.Add(new AuthGroupItem
                {
                    GroupName = gm.groupName ?? "未分组",
                    GroupId = gm.id,
                    Phones = phones.Select(p => new AuthPhoneItem
                    {
                        Phone = p,
                        LeftTimeStr = p.overdue == false
                    ? $"剩{(p.validTime / 1440 == 0
                    ? 1
                    : p.validTime % 1440 > 0
                    ? p.validTime / 1440
                    : p.validTime / 1440)}天"
                    : $"已过期"
                    }).ToList(),
                });
            }

            // 加入未分组的手机
            var assignedIds = newGroupItems.SelectMany(g => g.Phones).Select(p => p.Phone.id).ToHashSet();
            // Phones whose groupId matched no returned group go into a group with id 0 that is
            // inserted first. This includes every phone when the group request failed, because the
            // group list then defaults to empty.
            var unassigned = allPhones.Where(p => !assignedIds.Contains(p.id)).ToList();
            if (unassigned.Count > 0)
            {
                newGroupItems.Insert(0, new AuthGroupItem
                {
                    GroupName = "未分组",
                    GroupId = 0,
                    Phones = unassigned.Select(p => new AuthPhoneItem
                    {
                        Phone = p,
                        LeftTimeStr = p.overdue == false ? $"剩{(p.validTime / 1440 == 0 ? 1 : p.validTime % 1440 > 0 ? p.validTime / 1440 : p.validTime / 1440)}天" : $"已过期"
                    }).ToList()
                });
            }

            // Replacing the list drops any earlier selection.
            groupItems = newGroupItems;
            icGroupList.ItemsSource = groupItems;

            // 有默认选中的手机，自动回显授权信息
            if (DefaultId != 0)
            {
                // Only the matching phone's IsSelected is set; the count label and the OK button
                // are updated by the call after the loop.
                foreach (var g in groupItems)
                    foreach (var p in g.Phones)
                    {
                        if (p.Phone.id == DefaultId)
                            p.IsSelected = true;
                    }
            }
            DefaultId = 0;
            UpdateSelectedCount();
        }

        /// <summary>
        /// Resets the panels, then checks a radio whose Checked handler loads the data. Checked
        /// fires only when IsChecked actually changes, so a radio that is already checked does not
        /// reload.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.ghead.Visibility = Visibility.Collapsed;
            this.g0.Visibility = Visibility.Visible;
            this.g1.Visibility = Visibility.Collapsed;
            this.g3.Visibility = Visibility.Collapsed;

            if (indexPage == 3)
            {
                this.ReportRadio.IsChecked = true;
            }
            else
            {
                this.SetRadio.IsChecked = true;
            }
        }

        private void xAutoReport_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so adding 1 numbers the rows from 1.
            e.Row.Header = e.Row.GetIndex() + 1;// 为每一行添加编号
        }

        private void SetRadio_Checked(object sender, RoutedEventArgs e)
        {
            LoadPhoneObjs();
        }

        private void ReportRadio_Checked(object sender, RoutedEventArgs e)
        {
            g0.Visibility = Visibility.Collapsed;
            g1.Visibility = Visibility.Collapsed;
            g3.Visibility = Visibility.Visible;

            ReflushAuthRecordList();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _ = (AuthRecordModel)((FrameworkElement)sender).DataContext;
        }
        private async void Button_Click_1(object sender, RoutedEventArgs e) // 取消授权
        {
            // Asks for confirmation, revokes by record id, shows the server message and reloads
            // the records whatever the result.
            var d = (AuthRecordModel)((FrameworkElement)sender).DataContext;
            if (VDialogBox.Show(new Run[]{
                new Run { Text = $"确定取消 " },
                new Run { Text = d.phoneName, Foreground = "#3666F2".Brush() },
                new Run { Text = $" 云手机的授权?" }
            }, "系统消息", MessageBoxButton.OKCancel, null))
            {
                ApiResult r = await VLogic.RevokeAuth(d.id);
                VToastBox.Show(this,r.msg);
                ReflushAuthRecordList();
            }
        }
        /// <summary>
        /// Space does not reach PreviewTextInput in a WPF TextBox, so it has to be stopped here.
        /// </summary>
        private void txtCode_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Allows digits only and rejects a leading zero while the box is empty. For example,
        /// typing 0 first is refused, while 10 is accepted.
        /// </summary>
        private void txtCode_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is TextBox tx)
            {
                if (tx.Text.Length == 0 && e.Text == "0")
                {
                    e.Handled = true;
                }
            }

            if (!e.Text.IsNumber())
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// OK is disabled for the whole run to stop repeat submits. The password is encrypted once
        /// and reused for every phone.
        /// </summary>
        private async void btnAuth_Click(object sender, RoutedEventArgs e)
        {
            this.btnOK.IsEnabled = false;

            string subUser = this.txtAccount.Text.Trim();
            var Days = this.txtNameStr.Text.Trim().ToInt32();
            var pwd = await V.GetRsaPassword(this.txtPwdStr.Password);
            var phonesToAuth = GetSelectedPhones();
            int success = 0, fail = 0;

            // Requests run one after another and a failure does not stop the loop; a null result
            // counts as a failure.
            foreach (var p in phonesToAuth)
            {
                var r = await VLogic.SetPhoneAuthUserPhone(subUser, pwd, p.Phone.id, Days);
                if (r?.IsSuccess == true) success++;
                else fail++;
            }

            if (fail == 0)
            {
                VToastBox.Show(this, $"授权成功，共{success}台", state: VToastState.Success);
            }
            else
            {
                VToastBox.Show(this, $"完成{success}台，失败{fail}台", state: VToastState.Warning);
            }
            this.btnOK.IsEnabled = true;
        }

        /// <summary>
        /// The filter label is mapped to a type code: 授权 gives "1", 被授权 gives "2", and any other
        /// label sends an empty string.
        /// </summary>
        private async void ReflushAuthRecordList()
        {
            var api = await VLogic.GetAuthRecords(txtSerach.Text, txtAuthTypeStr.Text == "授权" ? "1" : (txtAuthTypeStr.Text == "被授权" ? "2" : ""));

            var list = api.As();
            // A null result is treated as an empty list, so the empty hint shows instead of a
            // crash.
            if (list == null) list = new List<AuthRecordModel>();

            if (list.Count <= 0)
            {
                // The grid stays visible in both branches; only the empty hint toggles.
                xAutoReport.Visibility = Visibility.Visible;
                spEmpty.Visibility = Visibility.Visible; // 为空显示
            }
            else
            {
                xAutoReport.Visibility = Visibility.Visible;
                spEmpty.Visibility = Visibility.Collapsed; // 为空隐藏
            }
            xAutoReport.ItemsSource = list;
        }

        private void btnbuyPhone_Click(object sender, RoutedEventArgs e)
        {
            V.MainWindow.VM.ToBuy();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ReflushAuthRecordList();
        }

        private void txtSerach_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Blocks a leading space only; spaces after other text are still allowed.
            if (txtSerach.Text.Length == 0 && e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VDialogPageView.ShowDialog(new UserSecondaryPasswordView());
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.popAuthType.IsOpen = true;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The radio's content becomes the filter label, which ReflushAuthRecordList maps to a
            // type code.
            txtAuthTypeStr.Text = $"{(sender as RadioButton)?.Content}";
            this.popAuthType.IsOpen = false;

            ReflushAuthRecordList();
        }

        private void Button_Click(object sender, MouseButtonEventArgs e) // 详情
        {
            var item = (AuthRecordModel)((FrameworkElement)sender).DataContext;

            // Opens the details page with the record id and its grant type.
            V.MainWindow.VM.ToAuthDetails(item.id, item.authType);
        }

        void RefreshList()
        {
            // Setting the same list reference again would not redraw, so the source is cleared
            // first to force the items to regenerate.
            icGroupList.ItemsSource = null;
            icGroupList.ItemsSource = groupItems;
        }

        void SyncAllCheckState()
        {
            // The Count guard is needed because All on an empty list returns true.
            ckSelectAll.IsChecked = groupItems.Count > 0 && groupItems.All(g => g.IsGroupChecked);
        }

        private void ckSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Sets both the group flags and the phone flags, so the group headers match without a
            // separate sync.
            bool chk = ckSelectAll.IsChecked == true;
            foreach (var g in groupItems)
            {
                g.IsGroupChecked = chk;
                foreach (var p in g.Phones)
                    p.IsSelected = chk;
            }
            RefreshList();
            UpdateSelectedCount();
        }

        /// <summary>分组复选框点击事件</summary>
        void GroupCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The Tag carries the bound item, and the handler does nothing for any other sender.
            if (sender is CheckBox cb && cb.Tag is AuthGroupItem group)
            {
                bool chk = cb.IsChecked == true;
                foreach (var p in group.Phones)
                    p.IsSelected = chk;
                SyncAllCheckState();
                RefreshList();
                UpdateSelectedCount();
            }
        }

        /// <summary> 手机行checkbox点击事件</summary>
        void PhoneCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox cb && cb.Tag is AuthPhoneItem item)
            {
                item.IsSelected = cb.IsChecked == true;
                // 更新所属分组的选中状态
                var group = groupItems.FirstOrDefault(g => g.Phones.Contains(item));
                if (group != null) UpdateGroupCheckState(group);

                SyncAllCheckState();
                RefreshList();
                UpdateSelectedCount();
            }
        }

        /// <summary>手机行点击事件 - 点击整行切换选中状态</summary>
        void PhoneItem_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border b && b.DataContext is AuthPhoneItem item)
            {
                // Clicking the row toggles the selection on its own, then follows the same update
                // steps as the checkbox path.
                item.IsSelected = !item.IsSelected;
                var group = groupItems.FirstOrDefault(g => g.Phones.Contains(item));
                if (group != null) UpdateGroupCheckState(group);

                SyncAllCheckState();
                RefreshList();
                UpdateSelectedCount();
            }
        }

        /// <summary>分组头点击事件</summary>
        void GroupHeader_Click(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border b && b.DataContext is AuthGroupItem group)
            {
                // Only expansion changes, so the selection count is left alone.
                group.IsExpand = !group.IsExpand;
                RefreshList();
            }
        }

        /// <summary>分组ViewModel</summary>
        class AuthGroupItem
        {
            public string GroupName { get; set; }
            public int GroupId { get; set; }
            public bool IsExpand { get; set; } = true;
            public bool IsGroupChecked { get; set; }
            /// <summary>
            /// Computed on read, so the icon changes only once the list is rebound.
            /// </summary>
            public string ExpandIcon => IsExpand ? "▼" : "▶";
            public List<AuthPhoneItem> Phones { get; set; } = new();
        }

        /// <summary>手机行ViewModel</summary>
        class AuthPhoneItem
        {
            public CloudPhoneModel Phone { get; set; }
            /// <summary>
            /// Returns null instead of throwing while Phone is unset.
            /// </summary>
            public string diskName => Phone?.diskName;
            public string LeftTimeStr { get; set; }
            public bool IsSelected { get; set; }
        }
    }
}
