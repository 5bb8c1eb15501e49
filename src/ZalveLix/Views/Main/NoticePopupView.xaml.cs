/*
 * Binds a NoticePopupViewModel and hands it this view. Loading, the jump-to-page button and
 * closing each call the matching view model method, and Loaded can fire again if the control is
 * re-attached.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>登录后的公告弹窗：公告内容、跳转页面与不再提示</summary>
    public partial class NoticePopupView : UserControl
    {
        private readonly NoticePopupViewModel vm;

        public NoticePopupView(NoticePopupViewModel vm)
        {
            this.vm = vm;
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) => vm.Loaded();

        private void ToPage_Click(object sender, RoutedEventArgs e) => vm.ToPage();

        private void Close_Click(object sender, RoutedEventArgs e) => vm.Close();
    }
}
