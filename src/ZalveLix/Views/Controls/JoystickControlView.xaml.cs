/*
 * Has a parameterless constructor and gets its model only through DataContext. Whenever a
 * JoystickControlViewModel arrives, it is handed this view, and key and remove events go to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.ViewModels.Controls;

namespace ZalveLix.Views.Controls;

/// <summary>
/// 按键设置中的摇杆：四个方向各按下要映射的键
/// </summary>
public partial class JoystickControlView : UserControl
{
    public JoystickControlView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (DataContext is JoystickControlViewModel vm)
                vm.View = this;
        };
    }

    /// <summary>
    /// Casts on every use. An event raised while DataContext is null or of another type therefore
    /// throws.
    /// </summary>
    private JoystickControlViewModel ViewModel => (JoystickControlViewModel)DataContext;

    private void Key_PreviewKeyDown(object sender, KeyEventArgs e) => ViewModel.InputBoxPreviewKey(e);

    private void Remove_Click(object sender, RoutedEventArgs e) => ViewModel.RemoveSelf();
}
