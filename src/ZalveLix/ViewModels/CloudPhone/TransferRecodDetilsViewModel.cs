/*
 * View model whose only action closes the dialog hosting its view, if one is found.
 */
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone
{
    public class TransferRecodDetilsViewModel : ViewModelBase
    {
        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }
    }
}
