/*
 * Panel for phone parameters, bound to a caller-supplied view model. Clicking one area opens a
 * detail dialog for the same user card. Clicking a brand entry stores that brand and runs the view
 * model's Ok.
 */
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.ViewModels.CloudPhone;


namespace ZalveLix.Views.CloudPhone;
public partial class PhoneParameterView : UserControl
{
    public PhoneParameterViewModel ViewModel { get; set; }
    public PhoneParameterView(PhoneParameterViewModel vm)
    {

        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }

    private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {

        // A new detail view model is built on each click and given only the current userCardId.
        VDialogPageView.Show(new PhoneParameterDetailView(new PhoneParameterDetailViewModel() { UserCardId = ViewModel.userCardId }));
    }

    private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The clicked Grid's DataContext is taken as the brand string; a null result or any
        // non-string value ends the handler.
        var brand = (sender as Grid)?.DataContext as string;
        if (brand is null) return;
        ViewModel.Brand = brand;
        ViewModel.m.brand = brand;
        // Brand and executeType 4 are set on m before Ok runs.
        ViewModel.m.executeType = 4;
        ViewModel.Ok();
    }
}
