/*
 * Adds a line number and a select command to the clipboard text item.
 */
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
        #endregion 属性
        #region 逻辑代码
        /// <summary>
        /// 选择
        /// </summary>
        [RelayCommand]
        public void Select()
        {
            // Only ever sets IsSelected to true, so several items can end up selected at once.
            IsSelected = true;
        }
        #endregion 逻辑代码
    }
}
