/*
 * Shows the upgrade prompt window. When Info.necessary is true, the cancel button, the window
 * chrome and the taskbar entry are removed.
 */
using System.Windows;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>客户端升级，强制升级时不能取消</summary>
    public partial class AppUpgradeView : Window
    {
        private readonly AppUpgradeViewModel vm;

        public AppUpgradeView(AppUpgradeViewModel vm)
        {
            this.vm = vm;
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
            // Runs after InitializeComponent because btnCancel exists only then, and so that these
            // settings override any values set in the markup. A null Info or a null necessary
            // counts as optional.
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
