/*
 * Lets the user pick cloud phones, filter, sort and group them, and send the chosen ones to a
 * target phone number after a verification code and a confirmation dialog. Loaded hooks the
 * PasswordBox and calls LoadPhones, which fills rawPhoneList and the group list from VLogic.
 * Search and order changes rebuild PhoneList and PhoneGroupList from rawPhoneList. Every selection
 * path recomputes SelectedCount and the three-state IsAllSelected, then calls Verify to set IsBtn.
 * Ok sends the selected ids through VLogic.TransferOperate and reloads. Transfer records load
 * separately, 500 per page, through LoadRecord and ScrollChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ZalveLix.Business;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Enums;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.ViewModels.Main;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;
using ZalveLix.Views.Main;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone
{
    ///<summary>
    ///机型数据传输
    ///</summary>
    public partial class TransferPhoneViewModel : ViewModelBase
    {
        /// <summary>
        /// Each constructor call overwrites this static, so it points at the most recently created
        /// instance.
        /// </summary>
        public static TransferPhoneViewModel Self { get; private set; }

        public TransferPhoneViewModel()
        {
            Self = this;
        }

        /// <summary>
        /// Loaded only hooks password changes if this is set before Loaded runs, and Ok reads it
        /// without a null check.
        /// </summary>
        public PasswordBox? PasswordBox { get; set; }

        [ObservableProperty]
        private string toPhone = "";

        [ObservableProperty]
        private string searchText = "";

        /// <summary>
        /// Three-state: true when every shown phone is selected, null when some are, false when
        /// none are.
        /// </summary>
        [ObservableProperty]
        private bool? isAllSelected = false;

        [ObservableProperty]
        private bool isBtn;

        [ObservableProperty]
        private bool isRecord;

        [ObservableProperty]
        private bool isClear;

        [ObservableProperty]
        private bool isNoClear;

        [ObservableProperty]
        private bool isOrderPopup;

        [ObservableProperty]
        private bool isTimeAsc;

        [ObservableProperty]
        private bool isTimeDesc;

        [ObservableProperty]
        private bool isNameDesc;

        [ObservableProperty]
        private bool isCreateTimeAsc;

        [ObservableProperty]
        private bool isCreateTimeDesc;

        [ObservableProperty]
        private int selectedCount;

        [ObservableProperty]
        private bool isNoRecord = true;

        [ObservableProperty]
        private bool isNameAsc = true;

        [ObservableProperty]
        private ObservableCollection<PhoneItemViewModel> phoneList = [];

        [ObservableProperty]
        private ObservableCollection<PhoneGroupViewModel> phoneGroupList = [];

        [ObservableProperty]
        private ObservableCollection<TransferRecodeModel> recordList = [];

        /// <summary>
        /// PhoneList and the groups hold these same PhoneItemViewModel instances, so an IsSelected
        /// change made through any of them is seen by all.
        /// </summary>
        List<PhoneItemViewModel> rawPhoneList = [];
        List<PhoneGroupModel> phoneGroupModels = [];
        /// <summary>
        /// Kept so that a later search reuses the last order chosen in PhoneListOrder.
        /// </summary>
        PhoneItemOrder itemOrder;

        /// <summary>
        /// 默认选中ID
        /// </summary>
        public List<long>? DefaultSelectIdList { get; init; }

        public void Loaded()
        {
            if (PasswordBox != null)
            {
                PasswordBox.PasswordChanged += (_, e) =>
                {
                    Verify();
                };
            }

            LoadPhones();
        }

        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        public void OpenListOrderPopup()
        {
            IsOrderPopup = true;
        }

		/// <summary>
		/// 筛选整理
		/// </summary>
		ObservableCollection<PhoneItemViewModel> GetPhoneList(string nameOrId, PhoneItemOrder order)
        {
            // Blank input returns rawPhoneList itself. Otherwise a phone matches if its diskName
            // contains the term, ignoring case, or its resourceId text contains the lowercased
            // term. For example, "lab" matches diskName "MyLabPhone".
            var filtered = string.IsNullOrWhiteSpace(nameOrId)
                ? rawPhoneList
                : rawPhoneList.Where(x =>
                {
                    if (x.Phone.diskName?.ToLower().Contains(nameOrId.ToLower()) ?? false)
                    {
                        return true;
                    }
                    if (x.Phone.resourceId.ToString().Contains(nameOrId.ToLower()))
                    {
                        return true;
                    }
                    return false;
                }).ToList();

            // Orders not listed here fall through to the default branch and keep rawPhoneList
            // order.
            return order switch
            {
                PhoneItemOrder.NameDesc => filtered.OrderByDescending(x => x.Phone.diskName).ToObservableCollection(),
                PhoneItemOrder.TimeAsc => filtered.OrderBy(x => x.Phone.validTime).ToObservableCollection(),
                PhoneItemOrder.TimeDesc => filtered.OrderByDescending(x => x.Phone.validTime).ToObservableCollection(),
                PhoneItemOrder.CreateTimeAsc => filtered.OrderBy(x => x.Phone.ctime).ToObservableCollection(),
                PhoneItemOrder.CreateTimeDesc => filtered.OrderByDescending(x => x.Phone.ctime).ToObservableCollection(),
                _ => filtered.ToObservableCollection()
            };
        }

        /// <summary>
        /// 验证按钮是否开启
        /// </summary>
        void Verify()
        {
            // All three must hold: at least one phone selected, a valid phone number, and a
            // password that passes IsVerifyCode.
            IsBtn = SelectedCount > 0
                && ToPhone.IsPhone()
                && (PasswordBox?.Password.IsVerifyCode() ?? false);
        }

        public void PhoneListOrder(int mode)
        {
            IsOrderPopup = false;
            // The int is cast without a range check; a value outside the listed orders takes the
            // default, unsorted branch.
            itemOrder = (PhoneItemOrder)mode;
            PhoneList = GetPhoneList(SearchText, itemOrder);
            // Unlike a search, reordering keeps the current selections.
            BuildPhoneGroupList([.. PhoneList]);
        }

		/// <summary>
		/// 加载手机数据
		/// </summary>
		async void LoadPhones()
        {
            // Selection state is reset before the awaits, so the counters read zero while loading.
            rawPhoneList.Clear();
            SelectedCount = 0;
            IsAllSelected = false;

            var api = await VLogic.GetCommonUserCard();
            // On failure, the method returns before PhoneList and the groups are rebuilt.
            if (api is null || !api.IsSuccess)
            {
                return;
            }

            var group = await VLogic.GetMultiWindowMonitorGroupList();
            // If the group request fails, the list is empty, so no groups are built but PhoneList
            // is still filled.
            phoneGroupModels = group?.As<List<PhoneGroupModel>>("data") ?? [];

            int count = 0;
            api.As()?.ForEach(x =>
            {
                var pvm = new PhoneItemViewModel(x);
                rawPhoneList.Add(pvm);
                // A matched id is removed from DefaultSelectIdList, so a later reload, such as the
                // one after a transfer, does not preselect it again.
                if (DefaultSelectIdList != null && DefaultSelectIdList.Any(c => c == x.id))
                {
                    count++;
                    pvm.IsSelected = true;
                    DefaultSelectIdList.Remove(x.id);
                }
            });

            // For example, 3 phones with 1 preselected gives null. With no phones, count and Count
            // are both 0, so the result is true.
            if (rawPhoneList.Count == count)
            {
                IsAllSelected = true;
            }
            else if (count > 0)
            {
                IsAllSelected = null;
            }


            // The list is shown in load order, without the current SearchText or itemOrder
            // applied.
            PhoneList = rawPhoneList.ToObservableCollection();
            BuildPhoneGroupList(rawPhoneList);

            foreach (var item in PhoneGroupList)
            {
                item.CheckedState();
            }

            // Verify is not called here, so IsBtn keeps its earlier value until the next selection
            // or input change.
            SelectedCount = count;
        }

        async void LoadRecord()
        {
            // Paging restarts at page 1; ScrollChanged continues from this pageIndex.
            pageIndex = 1;
            RecordList?.Clear();

            var api = await VLogic.GetTransferRecodeByClient(pageIndex, 500);
            var lst = api?.As()?.list ?? [];
            foreach (var item in lst)
            {
                RecordList.Add(item);
            }
        }

        int pageIndex = 1;
        bool isLoadingPage;

        public async void ScrollChanged(ScrollViewer sv)
        {
            // The isLoadingPage flag blocks a second request while one is awaited.
            if (!V.IsBootomScrollView(sv) || isLoadingPage)
            {
                return;
            }

            isLoadingPage = true;
            pageIndex++;
            var api = await VLogic.GetTransferRecodeByClient(pageIndex, 500);
            isLoadingPage = false;
            var lst = api?.As()?.list ?? [];
            if (lst.Count > 0)
            {
                foreach (var item in lst)
                {
                    RecordList.Add(item);
                }
            }
            else
            {
                // An empty page steps the index back, so the next scroll to the bottom asks for
                // the same page again. For example, if page 3 is empty, pageIndex returns to 2.
                pageIndex--;
            }
        }

		/// <summary>
		/// 全选
		/// </summary>
		public void PhoneItemAllSelected()
        {
            // A null (partly selected) state counts as false, so clicking the box in that state
            // clears every selection.
            var selected = IsAllSelected ?? false;
            IsAllSelected = selected;
            PhoneList.ForEach(x => x.IsSelected = selected);
            foreach (var item in PhoneGroupList)
            {
                item.IsChecked = selected;
            }
            // The count covers only PhoneList; phones hidden by the search keep their flags but
            // are not counted.
            SelectedCount = selected == true ? PhoneList.Count : PhoneList.Count(x => x.IsSelected);
            Verify();
        }

		/// <summary>
		/// 选中手机
		/// </summary>
		public void PhoneItemSelected(PhoneItemViewModel vm)
        {
            vm.IsSelected = !vm.IsSelected;
            // Only the group that contains this phone recomputes its state.
            PhoneGroupList.FirstOrDefault(g => g.UserCards.Contains(vm))?.CheckedState();
            SelectedCount = PhoneList.Count(x => x.IsSelected);
            // For example, with 5 phones shown and 2 selected, the state becomes null.
            IsAllSelected = SelectedCount == PhoneList.Count
                ? true
                : SelectedCount > 0
                    ? null
                    : false;
            Verify();
        }

        /// <summary>
        /// Groups follow phoneGroupModels order, and groups with no matching phone are skipped. A
        /// phone whose groupId matches no group stays in PhoneList but appears in no group.
        /// </summary>
        private void BuildPhoneGroupList(List<PhoneItemViewModel> filteredList)
        {
            PhoneGroupList.Clear();

            foreach (var group in phoneGroupModels)
            {
                var matched = filteredList.Where(x => x.Phone.groupId == group.id).ToList();
                if (matched.Count == 0)
                {
                    continue;
                }

                var groupVM = new PhoneGroupViewModel
                {
                    GroupId = group.id,
                    GroupName = group.groupName
                };
                groupVM.UserCards.AddRange(matched);
                groupVM.Count = matched.Count;
                PhoneGroupList.Add(groupVM);
            }
        }

        public void GroupStateChanged(PhoneGroupViewModel group)
        {
            // A null group state is treated as unchecked, so every phone in the group is
            // deselected.
            bool state = group.IsChecked ?? false;
            foreach (var item in group.UserCards)
            {
                item.IsSelected = state;
            }
            SelectedCount = PhoneList.Count(x => x.IsSelected);
            IsAllSelected = SelectedCount == PhoneList.Count ? true : SelectedCount > 0 ? null : false;
            Verify();
        }


        partial void OnToPhoneChanged(string value)
        {
            Verify();
        }

        /// <summary>
        /// Each new search rebuilds the lists, then clears every visible selection and the
        /// counters.
        /// </summary>
        partial void OnSearchTextChanged(string value)
        {
            PhoneList = GetPhoneList(value, itemOrder);
            BuildPhoneGroupList([.. PhoneList]);
            PhoneList.ForEach(x => x.IsSelected = false);
            foreach (var group in PhoneGroupList)
            {
                group.IsChecked = false;
            }
            SelectedCount = 0;
            IsAllSelected = false;
            Verify();
        }

        public void PreviewKeyDown(KeyEventArgs e)
        {
            // Marking Space as handled keeps it from reaching the focused control.
            e.Handled = e.Key == Key.Space;
        }

        public void PhonePreviewTextInput(TextCompositionEventArgs e)
        {
            var ch = e.Text;
            // Only one character at a time is accepted: a letter, a digit, or one of @ . _ % + -.
            // Longer compositions, such as a paste, are rejected.
            e.Handled = !(ch.Length == 1 && (char.IsLetterOrDigit(ch[0]) || ch[0] == '@' || ch[0] == '.' || ch[0] == '_' || ch[0] == '%' || ch[0] == '+' || ch[0] == '-'));
        }

        public void PreviewTextInput(TextCompositionEventArgs e)
        {
            if (!e.Text.IsNumber())
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Records reload on any change of IsRecord, both on and off.
        /// </summary>
        partial void OnIsRecordChanged(bool value)
        {
            LoadRecord();
        }

        /// <summary>
        /// The phone list reloads whenever IsNoRecord changes either way.
        /// </summary>
        partial void OnIsNoRecordChanged(bool value)
        {
            LoadPhones();
        }

        public void SelectedNoClear()
        {
            IsNoClear = !IsNoClear;
        }

        public void SelectedClear()
        {
            IsClear = !IsClear;
        }

        public void UserSecondaryPassword()
        {
            VDialogPageView.ShowDialog(new UserSecondaryPasswordView());
        }

        public async void Ok()
        {
            var win = VDialogPageView.Get(View);

            // A clear-or-keep choice is required. The two flags toggle independently, so both can
            // be true; in that case IsClear wins and 1 is sent.
            if (!IsClear && !IsNoClear)
            {
                VToastBox.Show(win, "是否要清除数据", state: VToastState.Warning);
                return;
            }

            // Any dialog result other than true, including null, cancels the transfer.
            if (VDialogPageView.ShowDialog(win, new TransferConfirmView(new()
            {
                Phone = ToPhone,
                Count = SelectedCount
            })) is not true)
            {
                return;
            }

            // The password is RSA-encrypted before it is sent.
            var pwd = await V.GetRsaPassword(PasswordBox.Password);
            // Only selected phones in the visible PhoneList are sent; the last argument is 1 to
            // clear data and 0 to keep it.
            var api = await VLogic.TransferOperate(ToPhone, [.. PhoneList.Where(x => x.IsSelected).Select(x => x.Phone.id)], pwd, IsClear ? 1 : 0);
            if (api != null && api.IsSuccess)
            {
                VDialogPageView.ShowDialog(win, new TransferResultView());

                LoadPhones();
                // If the main window currently shows the multi-window monitor view, that view
                // reloads its data to reflect the transfer.
                if (V.MainWindow.VM.ContentView is MultiWinMonitorView mwmv && mwmv.ViewModel != null)
                {
                    mwmv.ViewModel.ReLoadData();
                }
            }
            else
            {
                // Uses the server message when one is present, otherwise the fallback text.
                VToastBox.Show(win, api?.msg ?? "操作失败", state: VToastState.Error);
            }
        }
    }
}
