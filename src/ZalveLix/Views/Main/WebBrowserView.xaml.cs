using System.Windows;
using System.Windows.Controls;
using ZalveLix.Foundation.Extensions;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>An activity page (WebBrowserViewModel.Address) shown inside the main window.</summary>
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
