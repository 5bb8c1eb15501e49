using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.ViewModels
{
    /// <summary>The base of the view models: observable, and knows the view that shows it.</summary>
    public abstract class ViewModelBase : ObservableObject
    {
        public FrameworkElement View { get; set; }
    }
}
