using System.Windows;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>Offers the new client version; a forced upgrade has no cancel.</summary>
    public partial class AppUpgradeView : Window
    {
        private readonly AppUpgradeViewModel vm;

        public AppUpgradeView(AppUpgradeViewModel vm)
        {
            this.vm = vm;
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
            if (vm.Info?.necessary == true)
            {
                btnCancel.Visibility = Visibility.Collapsed;
                WindowStyle = WindowStyle.None;
                ShowInTaskbar = false;
            }
        }

        private void Upgrade_Click(object sender, RoutedEventArgs e) => vm.Upgrade();

        private void Close_Click(object sender, RoutedEventArgs e) => vm.Close();
    }
}
