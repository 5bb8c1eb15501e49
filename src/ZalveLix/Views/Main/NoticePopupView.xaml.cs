using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>The notice pop-up after login: the notice's HTML, its target page and "don't show again".</summary>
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
