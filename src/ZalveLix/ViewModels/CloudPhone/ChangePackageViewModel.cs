/*
 * Pairs a package model with a selection flag so a list of choices can bind to it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Models;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class ChangePackageViewModel : ViewModelBase
{
    [ObservableProperty]
    private ChangePackageModel model;

    [ObservableProperty]
    private bool isSelected;
}
