/*
 * Page confirming account deregistration: it closes its host window on either button, and on OK
 * opens UnUserPhone in a new dialog.
 */
using System.Windows;
using System.Windows.Controls;
using ZalveLix.WindowViews;

namespace ZalveLix.Pages.User;

public partial class UnUser : Page
{
    Window pwindow;

    public UnUser()
    {
        InitializeComponent();
        Loaded += UnUser_Loaded;
    }
    private void UnUser_Loaded(object sender, RoutedEventArgs e)
    {
        // pwindow stays null until Loaded, so earlier clicks close nothing.
        pwindow = UI.GetTag(this) as Window;

    }
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        pwindow?.Close();
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        pwindow?.Close();
        VDialogPage.ShowDialog(new UnUserPhone(), "注销账号", isCloseVisible: Visibility.Visible);
    }
}
