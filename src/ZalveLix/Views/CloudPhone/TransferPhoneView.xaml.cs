/*
 * Builds the transfer view and hands the view model this view and its password box. This happens
 * after InitializeComponent, because that call creates PwdBox.
 */
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

public partial class TransferPhoneView : UserControl
{
    public TransferPhoneView(TransferPhoneViewModel vm)
    {
        InitializeComponent();

        vm.View = this;
        vm.PasswordBox = PwdBox;
        DataContext = vm;
    }
}
