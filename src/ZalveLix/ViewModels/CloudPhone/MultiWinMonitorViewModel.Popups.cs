using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;

namespace ZalveLix.ViewModels.CloudPhone;

/// <summary>
/// 多路监控
/// </summary>
public partial class MultiWinMonitorViewModel : ViewModelBase
{
    /// <summary>
    /// 文件传输弹框
    /// </summary>
    [ObservableProperty]
    private bool fileTransferPopup;

    /// <summary>
    /// 批量操作弹框
    /// </summary>
    [ObservableProperty]
    private bool batchOpPopup;

    /// <summary>
    /// 批量管理设备弹框
    /// </summary>
    [ObservableProperty]
    private bool batchDeviceMgrPopup;

    /// <summary>
    /// 视图模式弹框
    /// </summary>
    [ObservableProperty]
    private bool viewModePopup;


    /// <summary>
    /// 视图模式垂直角度
    /// </summary>
    [ObservableProperty]
    private int viewModePopupAngle;

    #region 底部面板弹框

    /// <summary>
    /// 是否全部设备
    /// </summary>
    [ObservableProperty]
    private bool isPhoneAll;

    /// <summary>
    /// 是否分组设备
    /// </summary>
    [ObservableProperty]
    private bool isPhoneGroup;

    /// <summary>
    /// 是否搜索框
    /// </summary>
    [ObservableProperty]
    private bool isSearchArea;

    /// <summary>
    /// 排序-时间升序
    /// </summary>
    [ObservableProperty]
    private bool isTimeAsc;
    /// <summary>
    /// 排序-时间降序
    /// </summary>
    [ObservableProperty]
    private bool isTimeDesc;

    /// <summary>
    /// 排序-名称升序
    /// </summary>
    [ObservableProperty]
    private bool isNameAsc;

    /// <summary>
    /// 排序-名称降序
    /// </summary>
    [ObservableProperty]
    private bool isNameDesc;

    /// <summary>
    /// 排序-添加时间升序
    /// </summary>
    [ObservableProperty]
    private bool isCreateTimeAsc;

    /// <summary>
    /// 排序-添加时间降序
    /// </summary>
    [ObservableProperty]
    private bool isCreateTimeDesc;

    /// <summary>
    /// 设备状态-即将到期
    /// </summary>
    [ObservableProperty]
    private bool isExpiring;

    /// <summary>
    /// 设备状态-维护
    /// </summary>
    [ObservableProperty]
    private bool isMaintain;

    /// <summary>
    /// 设备状态-设备故障
    /// </summary>
    [ObservableProperty]
    private bool isFault;

    /// <summary>
    /// 设备状态-设备获取中
    /// </summary>
    [ObservableProperty]
    private bool isDataLoading;

    /// <summary>
    /// No initializer, so the generated BtnSyncOpText stays null until first assigned, and a bound
    /// button shows no text before then. The toolkit setter raises PropertyChanged only when the
    /// new string differs, so assigning the same text again does not refresh the binding.
    /// </summary>
    [ObservableProperty]
    private string btnSyncOpText;

    /// <summary>
    /// 搜索框文本
    /// </summary>
    [ObservableProperty]
    private string searchText;

    /// <summary>
    /// 是否多点搜索
    /// </summary>
    [ObservableProperty]
    private bool isMultipleSearch;

    /// <summary>
    /// 无云机具提示
    /// </summary>
    [ObservableProperty]
    private bool isNoTips;

    /// <summary>
    /// 无云机具提示(弹框里的)
    /// </summary>
    [ObservableProperty]
    private bool isNoTipsPopup;

    /// <summary>
    /// 选中多少个设备了
    /// </summary>
    [ObservableProperty]
    private int selectedItemCount = 0;
    #endregion


    #region **Popup WrapBox面板自己的逻辑**
    /// <summary>
    /// 操作栏弹框
    /// </summary>
    [ObservableProperty]
    private bool isMultiPopup;

    /// <summary>
    /// 顺序选择框
    /// </summary>
    [ObservableProperty]
    private bool isOrderPopup;

    /// <summary>
    /// 移动到分组
    /// </summary>
    [ObservableProperty]
    private bool isMoveGroupPopup;

    /// <summary>
    /// 设备管理
    /// </summary>
    [ObservableProperty]
    private bool isSingleDevicePopup;

    /// <summary>
    /// 顺序选择目标
    /// </summary>
    [ObservableProperty]
    private FrameworkElement? orderTargetPopup;

    /// <summary>
    /// 设备管理目标
    /// </summary>
    [ObservableProperty]
    private FrameworkElement? singleDeviceTargetPopup;

    /// <summary>
    /// 移动分组目标
    /// </summary>
    [ObservableProperty]
    private FrameworkElement? moveGroupTargetPopup;

    /// <summary>
    /// 分组面板宽度
    /// </summary>
    [ObservableProperty]
    private GridLength groupPanelWidth;

    /// <summary>
    /// Starts at 0.0 until assigned. The generated GroupPanelAngle is a double, unlike the int
    /// ViewModePopupAngle, so fractional values pass to bindings unrounded. Its setter notifies
    /// only when the value actually changes, so writing the same number again does not refresh the
    /// panel.
    /// </summary>
    [ObservableProperty]
    private double groupPanelAngle;

    /// <summary>
    /// 弹框的视图模型，从主界面传过去的
    /// </summary>
    [ObservableProperty]
    private PhoneItemViewModel? popupViewModel;

    /// <summary>
    /// 垂直的Offset数值
    /// </summary>
    [ObservableProperty]
    private double groupVerticalOffset;

    /// <summary>
    /// 水平的Offset数值
    /// </summary>
    [ObservableProperty]
    private double groupHorizontalOffset;

    /// <summary>
    /// 虚拟的，监控拖动分组面板的改变大小（正确的不要了，需要降低难度）
    /// </summary>
    [ObservableProperty]
    private double virItemWidth;
    #endregion

}
