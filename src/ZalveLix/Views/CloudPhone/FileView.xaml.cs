/*
 * Code-behind that only loads this panel's XAML and adds no behavior.
 */
using System.Windows.Controls;

namespace ZalveLix.Views.CloudPhone;

public partial class FileView : UserControl
{
    public FileView()
    {
        InitializeComponent();
    }
}
