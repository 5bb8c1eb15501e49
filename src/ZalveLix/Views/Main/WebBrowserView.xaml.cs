/*
 * Binds a WebBrowserViewModel. Each time Loaded fires, it runs LoadedCommand with this view as the
 * parameter and then navigates wv to the static WebBrowserViewModel.Address.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.Foundation.Extensions;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>主窗口内的活动网页</summary>
    public partial class WebBrowserView : UserControl
    {
        public WebBrowserView(WebBrowserViewModel vm)
        {
            DataContext = vm;
            vm.View = this;
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ((WebBrowserViewModel)DataContext).LoadedCommand.Execute(this);
            wv.Navigate(WebBrowserViewModel.Address);
        }
    }
}
