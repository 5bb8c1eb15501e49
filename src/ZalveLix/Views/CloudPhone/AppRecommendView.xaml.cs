/*
 * Links the app recommendation view to its view model before the XAML is loaded.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>
/// 首次连接的应用推荐
/// </summary>
public partial class AppRecommendView : UserControl
{
    public AppRecommendView(AppRecommendViewModel vm)
    {
        vm.View = this;
        DataContext = vm;
        InitializeComponent();
    }
}
