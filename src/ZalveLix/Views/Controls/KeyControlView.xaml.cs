/*
 * Gets a KeyControlViewModel through DataContext and links itself to each new one. Clicking the
 * text hands both DisplayText and InputBox to the view model, which edits the key there until
 * focus leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.ViewModels.Controls;

namespace ZalveLix.Views.Controls;

/// <summary>
/// 按键设置中的一个按键：点文字后按下要映射的键
/// </summary>
public partial class KeyControlView : UserControl
{
    public KeyControlView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (DataContext is KeyControlViewModel vm)
                vm.View = this;
        };
    }

    private KeyControlViewModel ViewModel => (KeyControlViewModel)DataContext;

    private void DisplayText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        ViewModel.DisplayTextDown(DisplayText, InputBox);
        // Marking the press handled stops it bubbling to ancestor elements, so they don't also
        // react to the click that opened the input box.
        e.Handled = true;
    }

    private void InputBox_PreviewKeyDown(object sender, KeyEventArgs e) => ViewModel.InputBoxPreviewKey(e);

    private void InputBox_PreviewTextInput(object sender, TextCompositionEventArgs e) => ViewModel.InputBoxPreviewInput(e);

    private void InputBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => ViewModel.InputBoxLostFocus(DisplayText, InputBox);

    private void Remove_Click(object sender, RoutedEventArgs e) => ViewModel.RemoveSelf();
}
