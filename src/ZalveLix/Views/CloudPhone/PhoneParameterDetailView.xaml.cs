/*
 * Detail panel bound to a caller-supplied view model, which is stored both in ViewModel and as
 * DataContext and also receives this view.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;


namespace ZalveLix.Views.CloudPhone;
public partial class PhoneParameterDetailView : UserControl
{
    public PhoneParameterDetailViewModel ViewModel { get; set; }
    public PhoneParameterDetailView(PhoneParameterDetailViewModel vm)
    {

        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }
}
