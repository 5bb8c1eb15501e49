/*
 * A draggable lottery float on the main window that passes its lifecycle and mouse events to its
 * view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.ViewModels.Main;

namespace ZalveLix.Pages.Main
{
    /// <summary>主窗口上可拖动的抽奖浮窗，双击打开推广</summary>
    public partial class MemberLuckDrawInfoView : UserControl
    {
        private readonly MemberLuckDrawInfoViewModel vm;

        public MemberLuckDrawInfoView(MemberLuckDrawInfoViewModel vm)
        {
            // The view model gets its View reference and becomes DataContext before
            // InitializeComponent, so bindings resolve as soon as the XAML loads.
            this.vm = vm;
            vm.View = this;
            DataContext = vm;
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e) => vm.Loaded(e);

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) => vm.Unloaded();

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            vm.MouseLeftButtonDown(e);
            // Capturing after the view model records the press keeps MouseMove events coming while
            // the drag leaves the control.
            CaptureMouse();
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            vm.MouseLeftButtonUp();
            // Releases the capture taken on mouse-down, so other elements get mouse input again.
            ReleaseMouseCapture();
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e) => vm.MouseMove(e);
    }
}
