using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZalveLix.ViewModels
{
    /// <summary>The base of the view models: observable, and knows the view that shows it.</summary>
    public abstract class ViewModelBase : ObservableObject
    {
        public FrameworkElement View { get; set; }

        /// <summary>Tells the bindings that every property may have changed (after a model was changed in place).</summary>
        public void OnPropertyChanged() => OnPropertyChanged(string.Empty);
    }
}
