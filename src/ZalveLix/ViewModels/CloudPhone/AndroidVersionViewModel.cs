/*
 * Wraps one Android version string as a selectable item, holding the raw version, a display name
 * built from it, a checked flag and a visibility.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class AndroidVersionViewModel : ViewModelBase
{
    [ObservableProperty]
    private string version;
    [ObservableProperty]
    private string versionName;
    [ObservableProperty]
    private bool isChecked;
    [ObservableProperty]
    private Visibility visible;

    public AndroidVersionViewModel(string v)
    {
        Version = v;
        VersionName = $"安卓{v}";
    }
}
