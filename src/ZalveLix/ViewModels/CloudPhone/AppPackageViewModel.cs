/*
 * Pairs an app package model with a checked flag, so bound views can mark individual packages as
 * checked.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class AppPackageViewModel : ViewModelBase
{
    [ObservableProperty]
    private bool isChecked;
    [ObservableProperty]
    private AppPackageModel appPackage;

    public AppPackageViewModel(AppPackageModel package)
    {
        this.AppPackage = package;
    }
}
