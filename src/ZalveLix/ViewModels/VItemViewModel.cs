/*
 * An observable name/value pair with a selection flag, used to bind choice lists.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.ViewModels;

/// <summary>名称/值选项（下拉框、清晰度列表等）</summary>
public partial class VItemViewModel<T> : ObservableObject
{
    [ObservableProperty]
    private string name;
    [ObservableProperty]
    private T value;
    [ObservableProperty]
    private bool isSelected;
}
