/*
 * Closes its host dialog window or hands off to the main window's buy flow.
 */
using ZalveLix.Views;

namespace ZalveLix.ViewModels.Main;

public class UserCoupon5ViewModel : ViewModelBase
{
    private System.Windows.Window Window => VDialogPageView.Get(View);

    public void Close() => Window.Close();

    public void ToBuy() => V.MainWindow.VM.ToBuy();
}
