using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.ViewModels
{
    /// <summary>视图模型基类</summary>
    public abstract class ViewModelBase : ObservableObject
    {
        /// <summary>
        /// Views assign themselves here when they load or are shown, so the view model can reach
        /// its control.
        /// </summary>
        public FrameworkElement View { get; set; }

        /// <summary>通知界面重读所有属性</summary>
        public void OnPropertyChanged() => OnPropertyChanged(string.Empty);
    }
}
