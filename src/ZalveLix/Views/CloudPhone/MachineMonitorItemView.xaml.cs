/*
 * Forwards one monitor item's lifecycle, resize and left-click events to its view model. The view
 * model is not injected: Loaded reads it from whatever DataContext the control has by then, hands
 * it this view and calls its Loaded hook. Unloaded, SizeChanged and mouse-down do nothing until
 * Loaded has set ViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalveLix.ViewModels.CloudPhone;


namespace ZalveLix.Views.CloudPhone;
public partial class MachineMonitorItemView : UserControl
{
    public MachineMonitorItemViewModel ViewModel { get; set; }
    public MachineMonitorItemView()
    {

        InitializeComponent();

        Loaded += MachineMonitorItemView_Loaded;
        Unloaded += MachineMonitorItemView_Unloaded;
        SizeChanged += MachineMonitorItemView_SizeChanged;
        this.MouseLeftButtonDown += MachineMonitorItemView_MouseDown;

    }

    private void MachineMonitorItemView_Loaded(object sender, RoutedEventArgs e)
    {
        // Read here rather than in the constructor, where the DataContext may not be assigned yet.
        ViewModel = DataContext as MachineMonitorItemViewModel;
        ViewModel.View = this;
        ViewModel.Loaded();
    }

    private void MachineMonitorItemView_Unloaded(object sender, RoutedEventArgs e)
    {
        // Guards against events that arrive before Loaded has set ViewModel, such as a size change
        // during first layout.
        if (ViewModel is null)
        {
            return;
        }
        ViewModel?.Unloaded();
    }

    private void MachineMonitorItemView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (ViewModel is null)
        {
            return;
        }
        ViewModel?.SizeChanged();
    }

    private void MachineMonitorItemView_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (ViewModel is null)
        {
            return;
        }
        // The raw mouse event args are passed through so the view model can read the click details
        // itself.
        ViewModel?.ClickOpenStreamWindow(e);
    }
}
