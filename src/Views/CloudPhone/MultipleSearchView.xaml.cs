using System.Windows.Controls;

namespace ZalveLix.Views.CloudPhone;

public partial class MultipleSearchView : UserControl
{
    public MultipleSearchView()
    {
        InitializeComponent();
    }
}
