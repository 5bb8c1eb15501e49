/*
 * Wraps one CloudPhoneModel for display and turns its raw status codes into flags. authPhone and
 * phoneAuthStatus choose between the get and auth buttons, resourceStatus 1 or 2 marks repair or
 * error, and businessStatus 8, 9, 11 or 12 marks waiting with a message. The constructor and
 * Refresh apply the same mapping. ExceptTimeStr has no backing field: it is computed from Phone on
 * every read, and only Refresh or OnExceptTimeStrChanged announces that it changed. IsSelected,
 * NumberOrder, IsMonitorVisible, IsOperating and Visible are not set in this class.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Windows;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class PhoneItemViewModel : ViewModelBase
    {
        [ObservableProperty]
        private CloudPhoneModel phone;
        [ObservableProperty]
        private string diskName;
        [ObservableProperty]
        private string reDiskName;
        /// <summary>
        /// 当前云机号
        /// </summary>
        [ObservableProperty]
        private int numberOrder;
        /// <summary>
        /// 当前云机是否被选中
        /// </summary>
        [ObservableProperty]
        private bool isSelected = false;
        /// <summary>
        /// 是否显示监控按钮
        /// </summary>
        [ObservableProperty]
        private bool isMonitorVisible = false;
        /// <summary>
        /// 是否显示领取按钮
        /// </summary>
        [ObservableProperty]
        private bool isPhoneGet;
        /// <summary>
        /// 是否显示认证按钮
        /// </summary>
        [ObservableProperty]
        private bool isPhoneAuth;
        /// <summary>
        /// 是否检查中
        /// </summary>
        [ObservableProperty]
        private bool isPhoneRepair;
        [ObservableProperty]
        private bool isPhoneError;
        [ObservableProperty]
        private bool isResourceIdZero;
        [ObservableProperty]
        private bool isWaiting;
        [ObservableProperty]
        private bool isOperating;
        [ObservableProperty]
        private Visibility visible = Visibility.Visible;
        [ObservableProperty]
        private long resourceId;
        [ObservableProperty]
        private string waitText;
        public PhoneItemViewModel(CloudPhoneModel model)
        {
            Phone = model;
            // A null diskName becomes an empty string, so bindings never get null.
            DiskName = model.diskName ?? "";
            // Only the constructor clears ReDiskName; Refresh leaves it as it is.
            ReDiskName = "";
            // Both buttons need phoneAuthStatus "1". authPhone "1" shows get and "0" shows auth,
            // so at most one is true, and any other authPhone value hides both.
            IsPhoneGet = model.authPhone == "1" && model.phoneAuthStatus == "1";
            IsPhoneAuth = model.authPhone == "0" && model.phoneAuthStatus == "1";
            IsPhoneRepair = model.resourceStatus == 1;
            IsPhoneError = model.resourceStatus == 2;
            IsResourceIdZero = model.resourceId == 0;
            // These four codes are exactly the ones the switch below gives a non-empty WaitText.
            IsWaiting = model.businessStatus == 8 || model.businessStatus == 9 || model.businessStatus == 11 || model.businessStatus == 12;
            ResourceId = model.resourceId;
            WaitText = model.businessStatus switch
            {
                8 => "设备重启中\n预计需要1-3分钟",
                9 => "设备重置中\n预计需要1-3分钟",
                11 => "设备更换中\r\n数据迁移预计10-30分钟完成",
                12 => "设备故障\r\n数据迁移未完成",
                _ => ""
            };
        }
        /// <summary>
        /// Uses residueTime (seconds left) when it is positive. Otherwise, if validTime is
        /// positive, it parses exceptTime and subtracts V.ServerTime.
        /// </summary>
        public string ExceptTimeStr
        {
            get
            {
                TimeSpan ts = TimeSpan.Zero;
                string data = "";
                if (Phone.residueTime > 0)
                {
                    ts = TimeSpan.FromSeconds(Phone.residueTime);
                }
                else if (Phone.validTime > 0)
                {
                    // If parsing fails, dt stays DateTime.MinValue, ts stays zero, and the text
                    // falls through to the expired text at the end.
                    DateTime.TryParse(Phone.exceptTime, out DateTime dt);

                    if (dt != DateTime.MinValue)
                    {
                        ts = dt - V.ServerTime;
                    }
                }
                // A zero or negative span skips all formatting and uses the final return.
                if (ts > TimeSpan.Zero)
                {
                    // Card types 1–3 count in total hours. For example, residueTime 93784 is 1 day
                    // 2 h 3 min 4 s, which gives hour = 2 + 24 = 26 and "26小时3分钟".
                    if (Phone.userCardType == 1 || Phone.userCardType == 2 || Phone.userCardType == 3)
                    {
                        if (ts.TotalHours > 0)
                        {
                            int hour = ts.Hours + (ts.Days * 24);
                            // The minute part is dropped when it is zero, and seconds are never
                            // shown in this branch.
                            if (ts.Minutes > 0)
                            {
                                return $"{data}{hour}小时{ts.Minutes}分钟";
                            }
                            else
                            {
                                return $"{data}{hour}小时";
                            }
                        }
                        else if (ts.TotalMinutes > 0)
                        {
                            return $"{data}{ts.TotalMinutes}分钟";
                        }
                    }
                    else
                    {
                        // Other card types show days and hours once at least one day is left, so
                        // 93784 s gives "1天2小时". The ≥3 and >0 branches format the same way.
                        if (ts.Days >= 3)
                        {
                            return $"{data}{ts.Days}天{ts.Hours}小时";
                        }
                        else if (ts.Days > 0)
                        {
                            return $"{data}{ts.Days}天{ts.Hours}小时";
                        }
                        else
                        {
                            // Under one day the text falls back step by step: hours and minutes,
                            // then minutes alone, then seconds, so 45 s gives "45秒".
                            if (ts.Hours > 0)
                            {
                                return $"{data}{ts.Hours}小时{ts.Minutes}分钟";
                            }
                            else if (ts.Minutes > 0)
                            {
                                return $"{data}{Math.Abs(ts.Minutes)}分钟";
                            }
                            else
                            {
                                return $"{data}{Math.Abs(ts.Seconds)}秒";
                            }
                        }

                    }
                }

                // Reached when no time is left or none could be worked out: types 1–3 read "剩 0小时"
                // and all others read "已过期".
                return Phone.userCardType == 1 || Phone.userCardType == 2 || Phone.userCardType == 3 ? "剩 0小时" : "已过期";
            }
        }

        /// <summary>
        /// Raises PropertyChanged for ExceptTimeStr, which gets no generated notification. Its
        /// value moves with V.ServerTime, so a shown value goes stale unless this is called.
        /// </summary>
        public void OnExceptTimeStrChanged()
        {
            OnPropertyChanged("ExceptTimeStr");
        }
        /// <summary>
        /// Replaces the model and runs the constructor's mapping again, except for ReDiskName.
        /// Setting each generated property raises its own change notification.
        /// </summary>
        public void Refresh(CloudPhoneModel newModel)
        {
            Phone = newModel;
            DiskName = newModel.diskName ?? "";
            IsPhoneGet = newModel.authPhone == "1" && newModel.phoneAuthStatus == "1";
            IsPhoneAuth = newModel.authPhone == "0" && newModel.phoneAuthStatus == "1";
            IsPhoneRepair = newModel.resourceStatus == 1;
            IsPhoneError = newModel.resourceStatus == 2;
            IsResourceIdZero = newModel.resourceId == 0;
            IsWaiting = newModel.businessStatus == 8 || newModel.businessStatus == 9 || newModel.businessStatus == 11 || newModel.businessStatus == 12;
            ResourceId = newModel.resourceId;
            WaitText = newModel.businessStatus switch
            {
                8 => "设备重启中\n预计需要1-3分钟",
                9 => "设备重置中\n预计需要1-3分钟",
                11 => "设备更换中\r\n预计10-30分钟完成更换",
                12 => "设备故障\r\n数据迁移未完成",
                _ => ""
            };
            // Assigning Phone notifies only Phone, so the computed ExceptTimeStr must be announced
            // separately or the view keeps the old text.
            OnExceptTimeStrChanged();
        }
    }
}
