/*
 * An editing layer for key and joystick mappings, bound to VMediaChannelViewModel. Its buttons add
 * controls at Area's centre, save, or leave the mode. A press on an item starts a drag that
 * changes the item's Margin until the button is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.ViewModels;
using ZalveLix.ViewModels.Controls;
using WPoint = System.Windows.Point;

namespace ZalveLix.Views.Controls;

/// <summary>
/// 按键设置：盖在画面上的按键/摇杆编辑区
/// </summary>
public partial class VirtualKeyMappingView : Grid
{
    private readonly VMediaChannelViewModel vm;
    private VirtualKeyMappingViewModel dragItem;
    private WPoint dragStart;

    public VirtualKeyMappingView(VMediaChannelViewModel vm)
    {
        this.vm = vm;
        InitializeComponent();
        DataContext = vm;
    }

    private WPoint AreaCenter => new(Area.ActualWidth / 2, Area.ActualHeight / 2);

    private void Grid_Loaded(object sender, RoutedEventArgs e) => vm.LoadKeyMappingItems(Area.ActualWidth, Area.ActualHeight);

    private void AddKey_Click(object sender, RoutedEventArgs e) => vm.AddKeyControl(AreaCenter);

    private void AddJoystick_Click(object sender, RoutedEventArgs e) => vm.AddJoystickControl(AreaCenter);

    private void Save_Click(object sender, RoutedEventArgs e) => vm.SaveKeyMapping(Area);

    private void Cancel_Click(object sender, RoutedEventArgs e) => vm.IsButtonConfig = false;

    private void Area_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        Keyboard.ClearFocus();
        // Keyboard focus is cleared first so an open key input box loses it. The press is matched
        // to an item through the DataContext of the element under the pointer; empty space yields
        // null and starts no drag.
        dragItem = (e.OriginalSource as FrameworkElement)?.DataContext as VirtualKeyMappingViewModel;
        if (dragItem == null)
            return;

        dragStart = e.GetPosition(Area);
        Area.CaptureMouse();
    }

    private void Area_MouseMove(object sender, MouseEventArgs e)
    {
        if (dragItem == null)
            return;

        var point = e.GetPosition(Area);
        // Moves the item by the change since the last event. For example, going from (100, 50) to
        // (110, 45) adds 10 to Left and −5 to Top. dragStart then advances so each delta counts
        // only once.
        dragItem.Margin = new Thickness(dragItem.Margin.Left + point.X - dragStart.X, dragItem.Margin.Top + point.Y - dragStart.Y, 0, 0);
        dragStart = point;
    }

    private void Area_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        dragItem = null;
        Area.ReleaseMouseCapture();
    }
}
