/*
 * Binds a RealNameViewModel before the markup loads, so bindings resolve during loading, and hands
 * it this view. Loaded, verify and close each call the matching view model method.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Views.Main
{
    /// <summary>实名认证（姓名与身份证号），认证后不可修改</summary>
    public partial class RealNameView : UserControl
    {
        private readonly RealNameViewModel vm;

        public RealNameView(RealNameViewModel vm)
        {
            this.vm = vm;
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) => vm.Loaded();

        private void Verify_Click(object sender, RoutedEventArgs e) => vm.Verify();

        private void Close_Click(object sender, RoutedEventArgs e) => vm.Close();
    }
}
