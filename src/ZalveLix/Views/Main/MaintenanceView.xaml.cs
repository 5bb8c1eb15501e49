/*
 * Shows the maintenance window. Ok goes to the view model's Ok, and Closed calls Close however the
 * window ends up closed, whether by its own button or by the system.
 */
using System;
using System.Windows;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>维护公告：确定或关闭都退出程序</summary>
    public partial class MaintenanceView : Window
    {
        private readonly MaintenanceViewModel vm;

        public MaintenanceView(MaintenanceViewModel vm)
        {
            this.vm = vm;
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e) => vm.Ok();

        private void Window_Closed(object sender, EventArgs e) => vm.Close();
    }
}
