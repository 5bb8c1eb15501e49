/*
 * Links a CloudPhoneTimeExpiredViewModel to this view both ways and exposes it as ViewModel, so
 * all behaviour comes through bindings to it.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix.Views.CloudPhone;

/// <summary>计时云手机到期：续费或下机</summary>
public partial class CloudPhoneTimeExpiredView : UserControl
{
    public CloudPhoneTimeExpiredViewModel ViewModel { get; }

    public CloudPhoneTimeExpiredView(CloudPhoneTimeExpiredViewModel vm)
    {
        DataContext = ViewModel = vm;
        vm.View = this;
        InitializeComponent();
    }
}
