/*
 * Tip dialog whose button closes the hosting window and, when the checkbox is ticked, writes the
 * choice to the local SQLite tips table.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.Foundation;

namespace ZalveLix.Views.CloudPhone;

public partial class SyncOperaTipsView : UserControl
{
    /// <summary>
    /// Looked up on each access from the VDialogPageView window that hosts this view.
    /// </summary>
    private Window Window => VDialogPageView.Get(this);

    public SyncOperaTipsView()
    {
        InitializeComponent();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        Window.Close();
        if (ckSelected.IsChecked.Value)
            VSQLite.ExecuteNonQuery("replace into tips(id,sync_op) values('1','1')");
    }
}
