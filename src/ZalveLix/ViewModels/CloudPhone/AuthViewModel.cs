/*
 * Drives a cloud-phone authorization page with two modes: a settings form that grants another
 * account access to selected phones for a number of days, and a record list of existing grants.
 * The settings mode loads phones and groups, filters out phones that cannot be granted, and
 * arranges them into groups with tri-state check boxes. Every check change flows through the group
 * state, then the select-all state, then the selected count and form validation, in that order.
 * Submission calls the grant API once per selected phone, and the record mode queries, filters and
 * revokes grants.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Business;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;
using ZalveLix.Views;
using ZalveLix.Views.Main;


namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class AuthViewModel : ViewModelBase
    {
        /// <summary>
        /// Id of a phone to preselect on the next phone load; LoadPhoneObjs resets it to 0 after
        /// applying it, so the preselection happens only once.
        /// </summary>
        public static long DefaultId = 0;
        [ObservableProperty]
        private ObservableCollection<MultiWinMonitorGroupViewModel> groups = new();
        [ObservableProperty]
        private bool? isAllChecked = false;
        [ObservableProperty]
        private string account = "";
        [ObservableProperty]
        private string days = "";
        [ObservableProperty]
        private string password = "";
        [ObservableProperty]
        private int selectedCount;
        [ObservableProperty]
        private bool isSubmitEnabled;
        [ObservableProperty]
        private Visibility headVisibility = Visibility.Collapsed;
        [ObservableProperty]
        private Visibility defaultVisibility;
        [ObservableProperty]
        private Visibility settingVisibility = Visibility.Collapsed;
        [ObservableProperty]
        private Visibility recordVisibility = Visibility.Collapsed;
        [ObservableProperty]
        private ObservableCollection<AuthRecordModel> records = new();
        [ObservableProperty]
        private Visibility recordGridVisibility;
        [ObservableProperty]
        private Visibility emptyVisibility = Visibility.Visible;
        [ObservableProperty]
        private string searchText = "";
        [ObservableProperty]
        private string authTypeText = "全部";
        [ObservableProperty]
        private bool isAuthTypePopupOpen;

        /// <summary>
        /// Holds the most recently constructed instance, since the constructor overwrites it each
        /// time.
        /// </summary>
        public static AuthViewModel Self { get; private set; }
        /// <summary>
        /// 页面标识
        /// </summary>
        public int IndexPage { get; set; } = 1; // 3 记录，其它是设置

        public AuthViewModel()
        {
            Self = this;
        }

        partial void OnAccountChanged(string value) => ValidateForm();

        partial void OnDaysChanged(string value) => ValidateForm();

        partial void OnPasswordChanged(string value) => ValidateForm();

        /// <summary>
        /// Recomputes IsSubmitEnabled from three conditions: the account passes IsPhone, the days
        /// text parses as an integer within every selected phone's validTime, and at least one
        /// phone is selected. Days are compared as minutes, so with Days "2" (2880) a selected
        /// phone whose validTime is 2000 fails and shows the warning toast; this runs on every edit
        /// of the three fields and on every selection change.
        /// </summary>
        private void ValidateForm()
        {
            var isValidAccount = Account.IsPhone();
            var isValidDays = false;
            if (int.TryParse(Days, out var days))
            {
                var selectedPhones = GetSelectedPhones();
                // With no phones selected any parsed number is accepted here, and the form stays
                // disabled through hasSelection instead.
                if (selectedPhones.Count > 0 &&
                    selectedPhones.Any(p => days * 1440 > p.Phone.validTime))
                {
                    VToastBox.ShowWarning("授权天数不可超过部分云手机的有效期");
                }
                else
                {
                    isValidDays = true;
                }
            }
            var hasSelection = SelectedCount > 0;
            IsSubmitEnabled = isValidAccount && isValidDays && hasSelection;
        }

        private List<PhoneItemViewModel> GetSelectedPhones() =>
            Groups.SelectMany(g => g.UserCards).Where(p => p.IsSelected).ToList();

        private void UpdateSelectedCount()
        {
            SelectedCount = Groups.SelectMany(g => g.UserCards).Count(p => p.IsSelected);
            ValidateForm();
        }

        /// <summary>
        /// Resets every panel to the default view before choosing a mode, so the record mode starts
        /// from a known layout.
        /// </summary>
        public void Loaded()
        {
            HeadVisibility = Visibility.Collapsed;
            DefaultVisibility = Visibility.Visible;
            SettingVisibility = Visibility.Collapsed;
            RecordVisibility = Visibility.Collapsed;
            if (IndexPage == 3)
            {
                this.ReportChecked();
                return;
            }
            this.SetChecked();
        }

        public void SetChecked()
        {
            LoadPhoneObjs();
        }

        public void ReportChecked()
        {
            DefaultVisibility = Visibility.Collapsed;
            SettingVisibility = Visibility.Collapsed;
            RecordVisibility = Visibility.Visible;
            RefreshAuthRecordList();
        }

        /// <summary>
        /// Fetches phones and groups concurrently and waits for both before using either result. If
        /// the phone call fails or returns nothing, it returns before switching panels, so the
        /// default view set by Loaded stays visible.
        /// </summary>
        public async void LoadPhoneObjs()
        {
            VLoding.Loading(true);

            // Fetch phones and groups in parallel
            var apiPhones = VLogic.GetCloudPhoneListAll();
            var apiGroups = VLogic.GetMultiWindowMonitorGroupList();
            await Task.WhenAll(apiPhones.AsTask(), apiGroups.AsTask());

            VLoding.Loading(false);

            ApiResult<DataEx<CloudPhoneModel>> apiResult = apiPhones.Result;
            ApiResult apiGroupResult = apiGroups.Result;
            if (apiResult == null || !apiResult.IsSuccess)
            {
                return;
            }

            List<CloudPhoneModel> phones = apiResult.As().diskInfo;
            if (phones == null || phones.Count == 0)
            {
                return;
            }

            this.HeadVisibility = Visibility.Visible;
            this.DefaultVisibility = Visibility.Collapsed;
            this.SettingVisibility = Visibility.Visible;
            this.RecordVisibility = Visibility.Collapsed;

            // Drops phones that cannot be granted: the listed trial and source types, time-based
            // phones, phones already authorized by flag, and phones with less than one day (1440
            // minutes) of validTime.
            phones.RemoveAll(x => x.freeTrial == "10" ||
                                  x.sourceType == 1 ||
                                  x.sourceType == 2 ||
                                  x.IsTimePhone ||
                                  x.validTime < 24 * 60 ||
                                  x.authPhone == "1" ||
                                  x.phoneAuthStatus == "1");
            if (phones.Count == 0) return;

            // 分组信息
            var groupList = apiGroupResult?.As<List<PhoneGroupModel>>("data") ?? new List<PhoneGroupModel>();

            var allGroups = new ObservableCollection<MultiWinMonitorGroupViewModel>();

            // 按 groupId 分组
            foreach (var gm in groupList)
            {
                var groupPhones = phones.Where(p => p.groupId == gm.id).ToList();
                // Groups with no remaining phones are skipped entirely rather than shown empty.
                if (groupPhones.Count == 0) continue;

                var vm = new MultiWinMonitorGroupViewModel
                {
                    GroupName = gm.groupName ?? "未分组",
                    GroupId = gm.id
                };

                foreach (var phone in groupPhones)
                {
                    vm.UserCards.Add(new PhoneItemViewModel(phone));
                }

                vm.Count = vm.UserCards.Count;
                allGroups.Add(vm);
            }

            // 不属于任何分组的手机归到“未分组”
            var assignedIds = allGroups.SelectMany(g => g.UserCards).Select(p => p.Phone.id).ToHashSet();
            var ungroupedPhones = phones.Where(p => !assignedIds.Contains(p.id)).ToList();
            if (ungroupedPhones.Count > 0)
            {
                var ungroupedVm = new MultiWinMonitorGroupViewModel { GroupName = "未分组", GroupId = 0 };
                foreach (var phone in ungroupedPhones)
                {
                    ungroupedVm.UserCards.Add(new PhoneItemViewModel(phone));
                }

                ungroupedVm.Count = ungroupedVm.UserCards.Count;
                // The ungrouped bucket is inserted at index 0, so it always appears first.
                allGroups.Insert(0, ungroupedVm);
            }

            // Groups is replaced as a whole collection, so any previous selection is discarded on
            // each load.
            this.Groups = allGroups;

            // 预选默认手机
            if (DefaultId != 0)
            {
                // Marks the matching card, then lets each group recompute its own checked state
                // before the select-all state is derived from the groups.
                foreach (var g in Groups)
                    foreach (var c in g.UserCards)
                        if (c.Phone.id == DefaultId)
                            c.IsSelected = true;
                DefaultId = 0;
                foreach (var g in Groups)
                    g.CheckedState();
                SyncAllCheckState();
            }
            // Runs even without a default id, so SelectedCount and the submit state always reflect
            // the freshly loaded groups.
            UpdateSelectedCount();
        }

        public void SelectAllClick()
        {
            // An indeterminate (null) select-all is treated as unchecked, so clicking from a
            // partial state clears everything.
            var newValue = IsAllChecked == true;
            foreach (var group in Groups)
            {
                group.IsChecked = newValue;
                foreach (var card in group.UserCards)
                    card.IsSelected = newValue;
            }
            UpdateSelectedCount();
        }

        public void GroupCheckChanged(MultiWinMonitorGroupViewModel group)
        {
            var val = group.IsChecked == true;
            foreach (var card in group.UserCards)
                card.IsSelected = val;
            SyncAllCheckState();
            UpdateSelectedCount();
        }

        /// <summary>
        /// Callers change item.IsSelected first; this then propagates the change upward to the
        /// owning group, then to the select-all box, then to the count and validation.
        /// </summary>
        public void PhoneCheckChanged(PhoneItemViewModel item)
        {
            var group = Groups.FirstOrDefault(g => g.UserCards.Contains(item));
            group?.CheckedState();
            SyncAllCheckState();
            UpdateSelectedCount();
        }

        public void PhoneItemClick(PhoneItemViewModel item)
        {
            item.IsSelected = !item.IsSelected;
            PhoneCheckChanged(item);
        }

        /// <summary>
        /// For example, with three groups where one is checked and two are unchecked, the All test
        /// fails and the Any test finds the checked one, so the result is null.
        /// </summary>
        private void SyncAllCheckState()
        {
            if (Groups.Count == 0) { IsAllChecked = false; return; }
            if (Groups.All(g => g.IsChecked == true)) { IsAllChecked = true; return; }
            if (Groups.Any(g => g.IsChecked != false)) { IsAllChecked = null; return; }
            IsAllChecked = false;
        }

        /// <summary>
        /// Disables the submit button and the main window for the whole run, and the finally block
        /// restores both and hides the loading indicator even if a call throws.
        /// </summary>
        public async void SubmitAuth()
        {
            IsSubmitEnabled = false;
            V.MainWindow.IsEnabled = false;
            VLoding.Loading(true);
            try
            {
                var subUser = Account.Trim();
                var authDays = Days.Trim().ToInt32();
                // The password is encrypted once and reused for every phone in the loop.
                var pwd = await V.GetRsaPassword(Password);

                var selectedPhones = GetSelectedPhones();
                int success = 0, fail = 0;

                // Phones are granted one at a time; a null or unsuccessful result counts as a
                // failure and does not stop the remaining phones.
                foreach (var p in selectedPhones)
                {
                    var res = await VLogic.SetPhoneAuthUserPhone(subUser, pwd, p.Phone.id, authDays);
                    if (res?.IsSuccess == true)
                        success++;
                    else
                        fail++;
                }

                if (fail == 0)
                    VToastBox.Show($"授权成功，共{success}台", VToastState.Success);
                else
                    VToastBox.Show($"完成{success}台，失败{fail}台", VToastState.Warning);
            }
            finally
            {
                VLoding.Loading(false);
                V.MainWindow.IsEnabled = true;
                IsSubmitEnabled = true;
            }
        }

        #region 授权记录

        public async void RefreshAuthRecordList()
        {
            // Maps the selected filter label to the API code: "1" for one label, "2" for the
            // other, and an empty string for any other label such as the default. A null list
            // becomes empty, so Records is never null.
            var list = (await VLogic.GetAuthRecords(SearchText, AuthTypeText == "授权" ? "1" : AuthTypeText == "被授权" ? "2" : "")).As() ?? new List<AuthRecordModel>();
            Records = new ObservableCollection<AuthRecordModel>(list);
            // The grid stays visible in both cases; only the empty-state overlay changes.
            if (list.Count <= 0)
            {
                RecordGridVisibility = Visibility.Visible;
                EmptyVisibility = Visibility.Visible;
            }
            else
            {
                RecordGridVisibility = Visibility.Visible;
                EmptyVisibility = Visibility.Collapsed;
            }
        }

        public void SearchClick()
        {
            RefreshAuthRecordList();
        }

        public void AuthTypePopupOpen()
        {
            IsAuthTypePopupOpen = true;
        }

        public void AuthTypeChanged(string type)
        {
            AuthTypeText = type;
            IsAuthTypePopupOpen = false;
            RefreshAuthRecordList();
        }

        /// <summary>
        /// Asks for confirmation with the phone name highlighted. Only when the user confirms does
        /// it call the API, show the returned message whether or not the call succeeded, and reload
        /// the list.
        /// </summary>
        public async void RevokeAuth(AuthRecordModel record)
        {
            var dialogResult = VDialogBox.Show(new System.Windows.Documents.Run[]
                    {
                        new System.Windows.Documents.Run { Text = "确定取消 " },
                        new System.Windows.Documents.Run
                        {
                            Text = record.phoneName,
                            Foreground = "#3666F2".Brush()
                        },
                        new System.Windows.Documents.Run { Text = " 云手机的授权?" }
                    }, "系统消息", MessageBoxButton.OKCancel, null);
            if (dialogResult)
            {
                VToastBox.Show((await VLogic.RevokeAuth(record.id)).msg);
                RefreshAuthRecordList();
            }
        }

        public void ViewAuthDetail(AuthRecordModel record)
        {
            V.MainWindow.VM.ToAuthDetails(record.id, record.authType);
        }

        public void BuyPhone()
        {
            V.MainWindow.VM.ToBuy();
        }

        public void SetSecondaryPassword()
        {
            VDialogPageView.ShowDialog(new UserSecondaryPasswordView());
        }

        #endregion
    }
}
