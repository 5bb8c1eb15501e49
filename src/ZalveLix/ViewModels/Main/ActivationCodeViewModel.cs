/*
 * Runs an activation-code redemption screen, in two modes. In add mode the codes are redeemed with
 * no devices. In renewal mode the user first picks cloud phones through a group filter and a
 * meal-type filter, and the picks are kept in a dictionary keyed by phone id. Codes are typed one
 * per paragraph into a code FlowDocument, and a parallel state FlowDocument holds one paragraph
 * per code line, paired by index, for per-code results. Loaded fetches the daily limit and builds
 * the groups. The two Get...FlowDocument accessors must be assigned before editing, clearing or
 * redeeming, because those paths read both documents through them. Redemption rejects duplicate
 * codes, sends all codes in one batch call, then colors each code paragraph and writes its status
 * into the paired state paragraph.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Business;
using static ZalveLix.Business.VLogic;
using System.Text.Json.Nodes;
using ZalveLix.WindowViews;
using Newtonsoft.Json;
using Serilog;

namespace ZalveLix.ViewModels.Main
{
    partial class ActivationCodeViewModel : ViewModelBase
    {
        /// <summary>
        /// Reassigned by every constructor call, so it refers to the most recently created
        /// instance.
        /// </summary>
        public static ActivationCodeViewModel Self { get; private set; }
        [ObservableProperty] private bool deviceRenewalChecked = true;
        [ObservableProperty] private int rows;
        [ObservableProperty] private int successCount;
        [ObservableProperty] private int failCount;
        [ObservableProperty] private bool deviceAddChecked;
        [ObservableProperty] private bool deviceRenewalNextStep;
        [ObservableProperty] private Visibility desc1Showed = Visibility.Hidden;
        [ObservableProperty] private bool desc2Showed;
        [ObservableProperty] private bool deviceRenewalPanelShowed = true;
        [ObservableProperty] private bool groupPopupOpened;
        [ObservableProperty] private bool mealTypePopupOpened;
        [ObservableProperty] private bool expiring;
        /// <summary>
        /// Tri-state header value: true when every visible card is selected, null when only some
        /// are, false when none are.
        /// </summary>
        [ObservableProperty] private bool? allSelected = false;
        [ObservableProperty] private int selectCount = 0;
        [ObservableProperty] private string groupName = "请选择";
        [ObservableProperty] private string mealTypeName = "请选择";
        [ObservableProperty] private MealIconInfoModel mealType;
        [ObservableProperty] private SolidColorBrush groupComboBoxTextColor = "#999999".Brush();
        [ObservableProperty] private SolidColorBrush mealTypeComboBoxTextColor = "#999999".Brush();
        [ObservableProperty] private Visibility topVisibility = Visibility.Collapsed;
        [ObservableProperty] private ObservableCollection<MultiWinMonitorGroupViewModel> groupListViewModel = new ObservableCollection<MultiWinMonitorGroupViewModel>();
        [ObservableProperty] private ObservableCollection<PhoneItemViewModel> cards = new ObservableCollection<PhoneItemViewModel>();
        /// <summary>
        /// Distinct (buyVipTypeString, androidVersion) pairs of the current group, rebuilt on each
        /// group change.
        /// </summary>
        [ObservableProperty] private List<MealIconInfoModel> mealTypes = new List<MealIconInfoModel>();
        [ObservableProperty] private MultiWinMonitorGroupViewModel currentGroup;
        [ObservableProperty] private bool isNextOk = true;
        [ObservableProperty] private bool isCodeEmpty = true;
        [ObservableProperty] private double webHeight = 210;
        /// <summary>
        /// Daily redemption limit from QueryUpperLimitFrequency. In add mode, once useLimit reaches
        /// it, UseCode demands a captcha first.
        /// </summary>
        int Limit = 0;
        /// <summary>
        /// Submissions counted for the current server day. It is loaded from and saved to
        /// V.UserSettings.ActiveionCode.
        /// </summary>
        int useLimit = 0;
        /// <summary>
        /// Selected devices across all groups, keyed by Phone.id. A card hidden by the group or
        /// meal-type filter stays selected here, and these keys are the ids sent for renewal.
        /// </summary>
        private Dictionary<long, PhoneItemViewModel> models = new Dictionary<long, PhoneItemViewModel>();

        const int MaxLines = 100;
        /// <summary>
        /// Set while EditableRichTextBoxTextChanged edits the document itself. TextChanged events
        /// raised by its own trimming and removals then return at once instead of re-entering.
        /// </summary>
        bool _suppressTextChanged;
        /// <summary>
        /// Entry i is the state paragraph paired with code paragraph i. GetLineCount keeps the
        /// count equal to the code paragraph count, with a minimum of one.
        /// </summary>
        readonly List<Paragraph> _stateParagraphs = new List<Paragraph>();
        /// <summary>
        /// Lets the first GetLineCount clear the state document once, so blocks already in it
        /// cannot shift the index pairing.
        /// </summary>
        bool _stateInitialized;

        public Func<FlowDocument> GetCodeFlowDocument { get; set; }
        public Func<FlowDocument> GetStateFlowDocument { get; set; }

        public ActivationCodeViewModel()
        {
            Self = this;
        }

        /// <summary>
        /// Toggles the near-expiry filter. It then reapplies the current meal type, so Cards
        /// narrows to phones with ExpiredLessThan7Day or widens again.
        /// </summary>
        public void SetExpiring()
        {
            Expiring = !Expiring;
            if (CurrentGroup != null)
            {
                MealTypeItemClick(MealType);
            }
        }

        public async void Loaded()
        {
            var upperLimitFrequency = await VLogic.QueryUpperLimitFrequency();
            Limit = upperLimitFrequency;
            var result = await VLogic.GetMultiWindowMonitorGroupList();
            var now = V.ServerTime.ToString("yyyy-MM-dd");
            // Dates are compared as yyyy-MM-dd strings from server time. If the stored date
            // differs from today, the counter restarts at 0 and is saved; otherwise the stored
            // count carries on.
            if (V.UserSettings.ActiveionCodeDate != now)
            {
                useLimit = 0;
                V.UserSettings.ActiveionCode = 0;
                V.UserSettings.ActiveionCodeDate = now;
                V.UserSettings.Save();
            }
            else
            {
                useLimit = V.UserSettings.ActiveionCode;
            }
            // A pseudo group with id -999 is put first and receives every eligible phone.
            var list = result?.As<List<PhoneGroupModel>>("data")??new List<PhoneGroupModel>();
            list.Insert(0, new PhoneGroupModel { groupName = "全部设备", id = -999 });

            var mResult = await VLogic.GetCloudPhoneListAll();
            var phones = mResult?.As()?.diskInfo ?? new List<CloudPhoneModel>();
            // Only phones that are not IsTimePhone, whose authPhone is not "1" and whose sign is 0
            // are offered.
            phones = phones.Where(x => !x.IsTimePhone && x.authPhone != "1").Where(x => x.sign == 0).ToList();
            list.ForEach(x =>
            {
                // The -999 group is added even when empty, while real groups are added only if at
                // least one phone is left. Each group builds its own PhoneItemViewModel instances,
                // so one phone appears as separate objects in two groups.
                if (x.id == -999)
                {
                    GroupListViewModel.Add(new MultiWinMonitorGroupViewModel
                    {
                        GroupId = x.id,
                        GroupName = x.groupName,
                        UserCards = phones.Select(a => new PhoneItemViewModel(a)).ToObservableCollection()
                    });
                }
                else
                {
                    ObservableCollection<PhoneItemViewModel> pm = phones.Where(y => y.groupId == x.id)
                    .Select(c => new PhoneItemViewModel(c)).ToObservableCollection();
                    if (pm.Count > 0)
                    {
                        GroupListViewModel.Add(new MultiWinMonitorGroupViewModel
                        {
                            GroupId = x.id,
                            GroupName = x.groupName,
                            UserCards = pm
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Clears every card's IsSelected and the models dictionary, and resets the counters and
        /// header state. Add mode uses this because it sends no devices.
        /// </summary>
        void Index()
        {
            TopVisibility = Visibility.Collapsed;
            Desc2Showed = false;
            SelectCount = 0;
            AllSelected = false;
            DeviceRenewalNextStep = false;
            GroupListViewModel.ForEach(x =>
            {
                x.UserCards ??= new ObservableCollection<PhoneItemViewModel>();
                x.UserCards.ForEach(y =>
                {
                    y.IsSelected = false;
                });
            });
            models.Clear();
        }

        public void OpenGroupPopup()
        {
            GroupPopupOpened = true;
        }

        public void CloseGroupPopup()
        {
            GroupPopupOpened = false;
        }

        public void OpenMealTypePopup()
        {
            MealTypePopupOpened = true;
        }

        public void CloseMealTypePopup()
        {
            MealTypePopupOpened = false;
        }

        /// <summary>
        /// Refuses to go on when the selected devices span more than one (buyVipType,
        /// androidVersion) pair. For example, two phones of the same type on different Android
        /// versions make two groups, a toast is shown and the layout stays. Otherwise the
        /// code-entry layout opens with WebHeight 90.
        /// </summary>
        public void ToRenewal()
        {
            var phonetypes = models.Values.GroupBy(x => new { x.Phone.buyVipType, x.Phone.androidVersion });
            if (phonetypes.Count() >= 2)
            {
                VToastViewModel.Show("当前选中云机有多个套餐类型，不支持续费");
                return;
            }
            TopVisibility = Visibility.Visible;
            Desc1Showed = Visibility.Visible;
            Desc2Showed = true;
            DeviceRenewalPanelShowed = false;
            WebHeight = 90;
        }

        /// <summary>
        /// Empties both documents and returns to the device panel. The selections in models are
        /// left untouched.
        /// </summary>
        public void BackRenewal()
        {
            ClearAll();
            Desc2Showed = false;
            Desc1Showed = Visibility.Hidden;
            DeviceRenewalPanelShowed = true;
        }

        /// <summary>
        /// The group comes from the DataContext of the clicked element. Clicking the group that is
        /// already current only closes the popup.
        /// </summary>
        public void GroupItemClick(System.Windows.RoutedEventArgs e)
        {
            ZalveLix.ViewModels.CloudPhone.MultiWinMonitorGroupViewModel m = (e?.OriginalSource as System.Windows.FrameworkElement)?.DataContext as ZalveLix.ViewModels.CloudPhone.MultiWinMonitorGroupViewModel;
            if (m == null)
            {
                return;
            }

            if (CurrentGroup == m)
            {
                GroupPopupOpened = false;
                return;
            }

            CurrentGroup = m;
            m.UserCards ??= new ObservableCollection<PhoneItemViewModel>();
            // IsSelected is rebuilt from models, because the same phone has a different view model
            // in each group.
            m.UserCards.ForEach(x =>
            {
                x.IsSelected = false;
                if (models.ContainsKey(x.Phone.id))
                {
                    x.IsSelected = true;
                }
            });
            // Meal types follow group order, and the first one is applied at once so Cards fills
            // right after the group is chosen. For an empty group FirstOrDefault gives null, and
            // MealTypeItemClick leaves Cards as it was.
            var mealTypes = m.UserCards.GroupBy(x => new { x.Phone.buyVipTypeString, x.Phone.androidVersion })
            .Select(xx => new MealIconInfoModel { phoneType = xx.Key.buyVipTypeString, androidVersion = xx.Key.androidVersion }).ToList() ?? new List<MealIconInfoModel>();
            MealTypes = mealTypes;
            GroupName = m.GroupName;
            GroupPopupOpened = false;
            MealTypeItemClick(mealTypes.FirstOrDefault());
            MealTypeComboBoxTextColor = GroupComboBoxTextColor = "#0A132B".Brush();
        }

        public void MealTypeItemClick(MealIconInfoModel m)
        {
            if (CurrentGroup == null || m == null) return;
            MealType = m;
            var source = (CurrentGroup.UserCards ?? new ObservableCollection<PhoneItemViewModel>());
            // Cards holds the current group's phones matching both the type string and the Android
            // version, and with Expiring set also needing ExpiredLessThan7Day.
            Cards = Expiring ?
                source.Where(x => x.Phone.buyVipTypeString == m.phoneType && x.Phone.androidVersion == m.androidVersion && x.Phone.ExpiredLessThan7Day).AddRange() :
                source.Where(x => x.Phone.buyVipTypeString == m.phoneType && x.Phone.androidVersion == m.androidVersion).AddRange();
            // The display name joins phoneType and androidVersion with no separator.
            MealTypeName = m.phoneType + m.androidVersion;
            MealTypePopupOpened = false;
            // All is true on an empty sequence, so an empty Cards list shows the header as fully
            // checked.
            if (Cards.All(x => x.IsSelected))
            {
                AllSelected = true;
            }
            else if (Cards.Any(x => x.IsSelected))
            {
                AllSelected = null;
            }
            else
            {
                AllSelected = false;
            }
        }

        //选中一个
        public void ItemSelected(PhoneItemViewModel model)
        {
            // Toggles the card, then mirrors it into models: a newly selected card is added, a
            // deselected one is removed.
            model.IsSelected = !model.IsSelected;
            if (model.IsSelected && !models.ContainsKey(model.Phone.id))
            {
                models.Add(model.Phone.id, model);
            }
            else if (models.ContainsKey(model.Phone.id))
            {
                models.Remove(model.Phone.id);
            }
            // SelectCount counts selections in every group, not just the visible Cards. The next
            // step is enabled once one device is picked.
            SelectCount = models.Count;
            DeviceRenewalNextStep = models.Count > 0;
            if (Cards.All(x => x.IsSelected))
            {
                AllSelected = true;
            }
            else if (Cards.Any(x => x.IsSelected))
            {
                AllSelected = null;
            }
            else
            {
                AllSelected = false;
            }
        }

        public void ChbAllSelected()
        {
            // An indeterminate header is treated as false, so clicking it clears the visible
            // cards. Only Cards are changed, and picks in other groups or filters remain.
            if (AllSelected == null)
            {
                AllSelected = false;
            }
            foreach (var item in Cards)
            {
                item.IsSelected = AllSelected.Value;
                if (item.IsSelected && !models.ContainsKey(item.Phone.id))
                {
                    models.Add(item.Phone.id, item);
                }
                else if (!item.IsSelected && models.ContainsKey(item.Phone.id))
                {
                    models.Remove(item.Phone.id);
                }
            }
            SelectCount = models.Count;
            DeviceRenewalNextStep = models.Count > 0;
        }

        /// <summary>
        /// Asks for confirmation because a redemption cannot be undone. In add mode, at or past the
        /// daily limit, a cancelled captcha aborts the whole call.
        /// </summary>
        public async void UseCode()
        {
             if (VMessageDialogViewModel.ShowDialog(V.MainWindow, "提示", $"您确定要兑换此激活码吗？{Environment.NewLine}兑换成功无法撤销") == true)
             {
                 if (DeviceAddChecked && useLimit >= Limit)
                 {
                     if (VCaptchaDialogViewModel.ShowDialog(V.MainWindow) != true)
                        return;
                 }
                 await DoUseCode();
             }
        }

        private async Task DoUseCode()
        {
            // IsNextOk blocks overlapping runs while the batch call is awaited. The finally block
            // restores it and saves useLimit.
            if (!IsNextOk) return;
            IsNextOk = false;
            try
            {

                var ed = GetCodeFlowDocument.Invoke();
                var sd = GetStateFlowDocument.Invoke();
                var codeParas = ed.Blocks.OfType<Paragraph>().ToList();

                // Statuses from the previous run are wiped before the new run fills them in.
                foreach (var p in _stateParagraphs)
                    p.Inlines.Clear();

                var seenCodes = new Dictionary<string, Paragraph>();
                var indexMap = new List<(string Code, Paragraph CodeP, Paragraph StateP)>();
                int dupeCount = 0;

                // Trimmed text is compared to find duplicates. For codes A, B, A, dupeCount is 1
                // and both A paragraphs get the duplicate color, so nothing is sent. Unique codes
                // go back to the normal color, which erases earlier error coloring.
                for (int i = 0; i < codeParas.Count; i++)
                {
                    var p = codeParas[i];
                    var range = new TextRange(p.ContentStart, p.ContentEnd);
                    var txt = range.Text.Trim();
                    Log.Information("{length}", txt.Length);
                    if (string.IsNullOrWhiteSpace(txt)) continue;

                    // Pairing is by paragraph index. Blank paragraphs are skipped but still take
                    // up an index, so later codes keep matching their state lines.
                    var stateP = i < _stateParagraphs.Count ? _stateParagraphs[i] : null;

                    if (seenCodes.ContainsKey(txt))
                    {
                        seenCodes[txt].Foreground = "#3048FF".Brush();
                        p.Foreground = "#3048FF".Brush();
                        dupeCount++;
                    }
                    else
                    {
                        p.Foreground = "#0A132B".Brush();
                        seenCodes.Add(txt, p);
                    }

                    if (stateP != null)
                        indexMap.Add((txt, p, stateP));
                }

                if (dupeCount > 0)
                {
                    VToastViewModel.Show("兑换失败，激活码重复");
                    return;
                }

                // Counted once for each submission that passes the duplicate check, and it stays
                // counted even when a later check returns early.
                useLimit++;
                var selectedIds = models.Keys.ToList();
                var raw = new TextRange(ed.ContentStart, ed.ContentEnd).Text.Trim();
                if (string.IsNullOrWhiteSpace(raw)) return;

                // The code list is built from the whole document text, separately from indexMap,
                // which is used only for coloring.
                var codeList = raw.Split(Environment.NewLine)
                                  .Where(x => !string.IsNullOrWhiteSpace(x))
                                  .Select(x => x.Trim())
                                  .ToList();

                // With several devices selected, the code count must equal the device count: 3
                // devices and 2 codes gives a toast. One device with several codes needs an extra
                // confirmation. Add mode skips both checks.
                if (DeviceRenewalChecked && selectedIds.Count > 1 && codeList.Count != selectedIds.Count)
                {
                    VToastViewModel.Show("兑换失败，兑换码数量需匹配已选台数");
                    return;
                }

                if (DeviceRenewalChecked && selectedIds.Count == 1 && codeList.Count > 1)
                {
                    if (!WindowViews.VDialogBox.Show($"确认多个激活码续费在{models.Values.First().Phone.diskName}云手机吗？", "系统消息", MessageBoxButton.OKCancel))
                        return;
                }

                if (codeList.Count == 0) return;

                // Passes 1 with no ids when DeviceAddChecked is set, otherwise 2 with the selected
                // ids.
                var result = await VLogic.BatchExchangeActivationCode(
                    DeviceAddChecked ? 1 : 2,
                    codeList,
                    DeviceAddChecked ? null : selectedIds);

                // On full success every indexed code gets the success color and the "激活码正常"
                // status, and all codes count as succeeded.
                if (result?.IsSuccess == true)
                {
                    VToastViewModel.Show(result?.msg ?? "");
                    foreach (var item in indexMap)
                    {
                        item.CodeP.Foreground = "#52C41A".Brush();
                        item.StateP.Inlines.Clear();
                        item.StateP.Inlines.Add(new Run("激活码正常") { Foreground = "#52C41A".Brush() });
                    }
                    SuccessCount = codeList.Count;
                    FailCount = 0;
                }
                else if (result?.status == 2400)
                {
                    var errors = result.As<Dictionary<string, string>>("data") ?? new Dictionary<string, string>();

                    foreach (var code in errors)
                    {
                        foreach (var item in indexMap.Where(x => x.Code == code.Key))
                        {
                            // This error color is what RemoveErrorCodes and CopyErrorCodes later
                            // look for.
                            item.CodeP.Foreground = "#F04646".Brush();
                            item.StateP.Inlines.Clear();
                            item.StateP.Inlines.Add(new Run(code.Value) { Foreground = "#F04646".Brush() });
                        }
                    }

                    // Codes missing from the error map are treated as redeemed.
                    var failedSet = new HashSet<string>(errors.Keys);
                    foreach (var item in indexMap.Where(x => !failedSet.Contains(x.Code)))
                    {
                        item.CodeP.Foreground = "#52C41A".Brush();
                        item.StateP.Inlines.Clear();
                        item.StateP.Inlines.Add(new Run("激活码正常") { Foreground = "#52C41A".Brush() });
                    }

                    SuccessCount = codeList.Count - errors.Count;
                    FailCount = errors.Count;
                    VToastViewModel.Show(result.msg ?? "");
                }
                else
                {
                    // Any other outcome counts every code as failed and leaves the paragraph
                    // colors unchanged.
                    VToastViewModel.Show(result?.msg ?? "");
                    SuccessCount = 0;
                    FailCount = codeList.Count;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and shown as a generic failure, and the finally block
                // still runs.
                Log.Error(ex, "ActivationCodeViewModel.UseCode");
                VToastViewModel.Show("兑换失败");
            }
            finally
            {
                IsNextOk = true;
                V.UserSettings.ActiveionCode = useLimit;
                V.UserSettings.Save();
            }
        }

        /// <summary>
        /// Syncs the state paragraphs first, then removes every paragraph past the 100th, so
        /// pasting 120 lines drops the last 20 with a toast. Next it trims each paragraph and
        /// recounts.
        /// </summary>
        public void EditableRichTextBoxTextChanged()
        {
            if (_suppressTextChanged) return;
            Rows = GetLineCount();
            var ed = GetCodeFlowDocument?.Invoke();
            if (ed == null) return;
            _suppressTextChanged = true;
            try
            {
                var codeParas = ed.Blocks.OfType<Paragraph>().ToList();
                if (codeParas.Count > MaxLines)
                {
                    VToastBoxNew.Show("单次兑换最大限制为100个激活码", 60, 170);
                }
                for (int i = MaxLines; i < codeParas.Count; i++)
                    ed.Blocks.Remove(codeParas[i]);

                foreach (var p in ed.Blocks.OfType<Paragraph>().ToList())
                {
                    var range = new TextRange(p.ContentStart, p.ContentEnd);
                    var raw = range.Text;
                    // Text is written back only when trimming changes it, which avoids needless
                    // edits.
                    if (raw.Length > 0 && raw != raw.Trim())
                        range.Text = raw.Trim();
                }
                Rows = GetLineCount();
            }
            finally
            {
                _suppressTextChanged = false;
            }
        }

        /// <summary>
        /// Resizes _stateParagraphs to match the code paragraphs, at least one, by appending or
        /// removing from the end. It returns the number of non-blank paragraphs: three paragraphs
        /// with one blank give three state lines and return 2. It returns 0 if either accessor is
        /// unset.
        /// </summary>
        int GetLineCount()
        {
            if (GetCodeFlowDocument == null || GetStateFlowDocument == null) return 0;
            var ed = GetCodeFlowDocument.Invoke();
            var sd = GetStateFlowDocument.Invoke();
            if (!_stateInitialized)
            {
                sd.Blocks.Clear();
                _stateInitialized = true;
            }
            var paras = ed.Blocks.OfType<Paragraph>().ToList();
            int targetCount = Math.Max(paras.Count, 1);
            int currentCount = _stateParagraphs.Count;

            if (targetCount > currentCount)
            {
                for (int i = currentCount; i < targetCount; i++)
                {
                    var np = new Paragraph();
                    sd.Blocks.Add(np);
                    _stateParagraphs.Add(np);
                }
            }
            else if (targetCount < currentCount)
            {
                for (int i = currentCount - 1; i >= targetCount; i--)
                {
                    sd.Blocks.Remove(_stateParagraphs[i]);
                    _stateParagraphs.RemoveAt(i);
                }
            }

            return paras.Count(p => !string.IsNullOrWhiteSpace(new TextRange(p.ContentStart, p.ContentEnd).Text));
        }

        /// <summary>
        /// Resets both documents to a single empty paragraph, which keeps the index pairing intact.
        /// Setting Rows to 0 makes IsCodeEmpty true through OnRowsChanged.
        /// </summary>
        public void ClearAll()
        {
            if (GetCodeFlowDocument == null || GetStateFlowDocument == null) return;
            var ed = GetCodeFlowDocument.Invoke();
            var sd = GetStateFlowDocument.Invoke();

            ed.Blocks.Clear();
            ed.Blocks.Add(new Paragraph());

            sd.Blocks.Clear();
            _stateParagraphs.Clear();
            var np = new Paragraph();
            sd.Blocks.Add(np);
            _stateParagraphs.Add(np);

            SuccessCount = 0;
            FailCount = 0;
            Rows = 0;
        }

        /// <summary>
        /// Failed codes are found by their error foreground, and the paired state paragraph at the
        /// same index is removed too.
        /// </summary>
        public void RemoveErrorCodes()
        {
            if (GetCodeFlowDocument == null || GetStateFlowDocument == null) return;
            var ed = GetCodeFlowDocument.Invoke();
            var sd = GetStateFlowDocument.Invoke();
            var paras = ed.Blocks.OfType<Paragraph>().ToList();
            var errorBrush = "#F04646".Brush();
            int removed = 0;

            // The loop walks backwards so removals do not shift indices it has yet to visit.
            for (int i = paras.Count - 1; i >= 0; i--)
            {
                var p = paras[i];
                // Brushes are compared by their ToString output rather than by reference.
                if (p.Foreground?.ToString() == errorBrush.ToString())
                {
                    ed.Blocks.Remove(p);
                    removed++;
                    if (i < _stateParagraphs.Count)
                    {
                        sd.Blocks.Remove(_stateParagraphs[i]);
                        _stateParagraphs.RemoveAt(i);
                    }
                }
            }

            // An empty editor gets one blank paragraph plus a paired state paragraph.
            if (!ed.Blocks.OfType<Paragraph>().Any())
            {
                ed.Blocks.Add(new Paragraph());
                var np = new Paragraph();
                sd.Blocks.Add(np);
                _stateParagraphs.Add(np);
            }

            if (removed > 0)
                FailCount = 0;

            Rows = GetLineCount();
        }

        /// <summary>
        /// Collects the trimmed, non-blank text of paragraphs in the error color and copies it to
        /// the clipboard, one code per line.
        /// </summary>
        public void CopyErrorCodes()
        {
            if (GetCodeFlowDocument == null) return;
            var ed = GetCodeFlowDocument.Invoke();
            var errorBrush = "#F04646".Brush();
            var codes = ed.Blocks.OfType<Paragraph>()
                .Where(p => p.Foreground?.ToString() == errorBrush.ToString())
                .Select(p => new TextRange(p.ContentStart, p.ContentEnd).Text.Trim())
                .Where(txt => !string.IsNullOrWhiteSpace(txt))
                .ToList();

            if (codes.Count == 0)
            {
                VToastViewModel.Show("没有错误的激活码");
                return;
            }

            System.Windows.Clipboard.SetText(string.Join(Environment.NewLine, codes));
            VToastViewModel.Show($"已复制 {codes.Count} 条错误激活码");
        }

        partial void OnRowsChanged(int value)
        {
            // IsCodeEmpty follows Rows, which counts only non-blank lines.
            IsCodeEmpty = value == 0;
        }

        partial void OnDeviceAddCheckedChanged(bool value)
        {
            // Entering add mode clears the codes, widens the web area and resets every device
            // selection. Leaving add mode does nothing here.
            if (value)
            {
                ClearAll();
                WebHeight = 210;
                Desc1Showed = Visibility.Visible;
                Index();
            }
        }

        /// <summary>
        /// Checking renewal clears the codes and hides the first description. The device panel's
        /// visibility follows the value in both directions.
        /// </summary>
        partial void OnDeviceRenewalCheckedChanged(bool value)
        {
            if (value)
            {
                ClearAll();
            }
            if (value)
            {
                Desc1Showed = Visibility.Hidden;
            }
            DeviceRenewalPanelShowed = value;
        }
    }
}
