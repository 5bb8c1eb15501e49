/*
 * Shows a grid of phone monitor items with a rubber-band selection box drawn over it. On Loaded it
 * attaches mouse handlers to MainGrid, finds the ScrollViewer and VVirtualizingWrapPanel inside
 * VItemsControl, and links the view model from the DataContext. Unloaded detaches the same
 * handlers and forces a garbage collection. The mouse handlers do no selection work themselves:
 * each passes its event to the view model, together with the canvas, grid or scroll viewer that
 * call needs. ScrollToTop lets callers reset the panel and the scroll position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.Foundation.Controls;
using ZalveLix.Foundation.Extensions;
using ZalveLix.ViewModels.CloudPhone;


namespace ZalveLix.Views.CloudPhone
{
    /// <summary>
    /// MultiWinMonitorView.xaml 的交互逻辑
    /// </summary>  
    public partial class MultiWinMonitorView : UserControl
    {
        /// <summary>
        /// The delegates are created once in the constructor and kept, so RemoveHandler on Unloaded
        /// gets the same instances that AddHandler registered on Loaded.
        /// </summary>
        MouseButtonEventHandler leftDownHandler, leftUpHandler = null;
        MouseEventHandler moveHandler, leaveHandler = null;
        public MultiWinMonitorViewModel ViewModel { get; set; }
        /// <summary>
        /// Resets the virtualizing panel, then scrolls to the top; both are null until Loaded has
        /// found them, and the call then does nothing.
        /// </summary>
        public void ScrollToTop()
        {
            _VirtualizingPanel?.Reset();
            _ScrollViewer?.ScrollToTop();
        }
        /// <summary>
        /// Both are found in VItemsControl's visual tree on Loaded and stay null before that.
        /// </summary>
        ScrollViewer _ScrollViewer;
        VVirtualizingWrapPanel _VirtualizingPanel;
        public MultiWinMonitorView()
        {
            InitializeComponent();

            this.Loaded += MultiWinMonitorView_Loaded;
            this.Unloaded += MultiWinMonitorView_Unloaded;
            this.SizeChanged += MultiWinMonitorView_SizeChanged;
            leftDownHandler = MainGrid_MouseLeftButtonDown;
            leftUpHandler = MainGrid_MouseLeftButtonUp;
            moveHandler = MainGrid_MouseMove;
            leaveHandler = MainGrid_MouseLeave;
        }

        private void MainGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a selection only when the press lands on empty space: the original source
            // must be the ScrollViewer named SVPhoneMonitorItem or MainGrid itself, so a press on
            // a phone item does not begin a box.
            if ((e.OriginalSource as ScrollViewer is not null && (e.OriginalSource as ScrollViewer)?.Name == "SVPhoneMonitorItem") ||
                (e.OriginalSource as Grid is not null && (e.OriginalSource as Grid)?.Name == "MainGrid"))
            {
                ViewModel?.SelectionBoxMouseDown(e, SelectionCanvas);
            }
        }

        private void MainGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Up, move and leave are forwarded without the source check that mouse-down applies.
            ViewModel?.SelectionBoxMouseUp(e, SelectionCanvas);
        }

        private void MainGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // Move passes MainGrid and the cached ScrollViewer instead of the selection canvas.
            ViewModel?.SelectionBoxMouseMove(e, MainGrid, _ScrollViewer);
        }
        private void MainGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            ViewModel?.SelectionBoxMouseLeave(e, SelectionCanvas);
        }

        private void MultiWinMonitorView_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void MultiWinMonitorView_Loaded(object sender, RoutedEventArgs e)
        {
            // 在此添加MainGrid_MouseLeftButtonDown与MainGrid_MouseLeftButtonUp及Move事件
            MainGrid.AddHandler(MouseLeftButtonDownEvent, leftDownHandler, true);
            // handledEventsToo is true, so these handlers still run when a child control, such as
            // a ScrollViewer, marks the mouse event handled.
            MainGrid.AddHandler(MouseLeftButtonUpEvent, leftUpHandler, true);
            MainGrid.AddHandler(MouseMoveEvent, moveHandler, true);
            MainGrid.AddHandler(MouseLeaveEvent, leaveHandler, true);

            // Looked up here because the templated visual tree exists only once the control is
            // loaded.
            _ScrollViewer = VItemsControl.FindVisualChild<ScrollViewer>();
            _VirtualizingPanel = VItemsControl.FindVisualChild<VVirtualizingWrapPanel>();

            // A DataContext of any other type leaves ViewModel null, and every mouse handler then
            // does nothing.
            ViewModel = DataContext as MultiWinMonitorViewModel;
            if(ViewModel is not null)ViewModel.View = this;
        }

        private void MultiWinMonitorView_Unloaded(object sender, RoutedEventArgs e)
        {
            // 移除MainGrid_MouseLeftButtonDown与MainGrid_MouseLeftButtonUp及Move事件
            MainGrid.RemoveHandler(MouseLeftButtonDownEvent, leftDownHandler);
            // Removing the same stored delegates undoes the registrations from Loaded, so a later
            // reload does not attach them twice.
            MainGrid.RemoveHandler(MouseLeftButtonUpEvent, leftUpHandler);
            MainGrid.RemoveHandler(MouseMoveEvent, moveHandler);
            MainGrid.RemoveHandler(MouseLeaveEvent, leaveHandler);

            // Runs a full collection, waits for pending finalizers, then collects again so objects
            // released by those finalizers are reclaimed as well.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        private void PhoneList_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        private void SearchPhoneList_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        private void Group_ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }
    }
}
