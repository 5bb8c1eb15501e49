using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace ZalveLix.ViewModels
{
    public partial class ClipboardTextItemViewModel : ViewModelBase
    {
        #region 属性
        /// <summary>
        /// 行数
        /// </summary>
        [ObservableProperty] int lineNumber;
        /// <summary>
        /// 是否选中
        /// </summary>
        [ObservableProperty] bool isSelected;
        /// <summary>
        /// 是否锁定
        /// </summary>
        [ObservableProperty] bool isLock;
        /// <summary>
        /// 文本
        /// </summary>
        [ObservableProperty] string text;
        #endregion 属性
        #region 逻辑代码
        /// <summary>
        /// 选择
        /// </summary>
        [RelayCommand]
        public void Select()
        {
            IsSelected = true;
        }
        #endregion 逻辑代码
    }
}
