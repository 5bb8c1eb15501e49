/*
 * Forwards the phone window's markup events to ViewModel one-to-one: window lifecycle and
 * geometry, title-bar dragging, the window buttons, pointer activity on the Rgb element, and the
 * phone toolbar. Handlers that pass their event arguments let the view model read pointer
 * positions or sizes, or set Handled; the others only trigger an action.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace ZalveLix.Views;

/// <summary>
/// VMediaChannelView.xaml 的事件转交给视图模型
/// </summary>
public partial class VMediaChannelView
{
    private void Window_Loaded(object sender, RoutedEventArgs e) => ViewModel.Loaded();
    private void Window_Unloaded(object sender, RoutedEventArgs e) => ViewModel.Unloaded();
    /// <summary>
    /// The CancelEventArgs reach the view model, which can set Cancel to keep the window open.
    /// </summary>
    private void Window_Closing(object sender, CancelEventArgs e) => ViewModel.Closing(e);
    private void Window_SizeChanged(object sender, SizeChangedEventArgs e) => ViewModel.WinSizeChanged(e);
    private void Window_LocationChanged(object sender, EventArgs e) => ViewModel.WinLocationChanged();
    private void Window_Activated(object sender, EventArgs e) => ViewModel.WinActivated();
    private void Window_Deactivated(object sender, EventArgs e) => ViewModel.WinDeactivated();
    private void Window_StateChanged(object sender, EventArgs e) => ViewModel.WindowStateChanged();
    private void Video_SizeChanged(object sender, SizeChangedEventArgs e) => ViewModel.PanelSizeChanged(e);
    /// <summary>
    /// Press, move and release on the title bar are forwarded together so the view model can run
    /// its whole drag sequence from them.
    /// </summary>
    private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ViewModel.WindowLeftButtonDown(e);
    private void Title_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.WindowLeftButtonUp(e);
    private void Title_MouseMove(object sender, MouseEventArgs e) => ViewModel.WindowMove(e);
    private void Pin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.TogglePinned();
    private void Min_Click(object sender, RoutedEventArgs e) => ViewModel.Minimized();
    private void Max_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ViewModel.Maximized(e);
    private void Close_Click(object sender, RoutedEventArgs e) => ViewModel.Close();
    /// <summary>
    /// The four Rgb handlers give the view model press, release, movement and leave on that
    /// element, so it can follow a press until release or until the pointer leaves.
    /// </summary>
    private void Rgb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) => ViewModel.RgbMouseLeftButtonDown(e);
    private void Rgb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.RgbMouseLeftButtonUp(e);
    private void Rgb_MouseMove(object sender, MouseEventArgs e) => ViewModel.RgbMouseMove(e);
    private void Rgb_MouseLeave(object sender, MouseEventArgs e) => ViewModel.RgbMouseLeave(e);
    private void More_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.More();
    private void Home_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.Home(e);
    private void Back_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.Back(e);
    private void Switch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.Switch(e);
    private void VolumeUp_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.VolumeUp(e);
    private void VolumeDown_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.VolumeDown(e);
    private void PreviousPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.PreviousPhone(e);
    private void NextPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.NextPhone(e);
    private void ScreenShot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.ScreenShot();
    private void Clipboard_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.OpenClipboard();
    /// <summary>
    /// Sets the flag directly instead of calling a method. VirtualKeyMappingView's cancel button
    /// sets a flag of the same name back to false.
    /// </summary>
    private void ButtonConfig_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.IsButtonConfig = true;
    private void SwitchPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) => ViewModel.SwitchPopupClose();
}
