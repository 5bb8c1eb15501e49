/*
 * Backs a transfer confirmation dialog: Ok and Close find the window hosting View, set its
 * DialogResult to true or false, then close it.
 */
using CommunityToolkit.Mvvm.Input;
using System.Windows;
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone
{
    public class TransferConfirmViewModel : ViewModelBase
    {
        public string Phone { get; init; }
        public int Count { get; init; }

        public void Close()
        {
            var window = VDialogPageView.Get(View);
            // False reports the dialog as declined to the caller that opened it.
            window.DialogResult = false;
            window.Close();
        }

        public void Ok()
        {
            var window = VDialogPageView.Get(View);
            window.DialogResult = true;
            window.Close();
        }

    }
}
