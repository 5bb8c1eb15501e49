/*
 * Backs a dialog where the user types how many items to multi-select in the multi-window monitor
 * view. Keystrokes are filtered as they are typed, leading zeros are stripped, and Ok closes the
 * dialog before passing a positive parsed count on to the monitor view model.
 */
using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class MultiSelectCountViewModel: ViewModelBase
    {
        [ObservableProperty] string count = "0";
        public void PreviewTextInput(TextCompositionEventArgs e)
        {
            // Marking the event handled stops WPF from inserting text that fails IsNumber.
            if (!e.Text.IsNumber())
            {
                e.Handled = true;
            }
        }

        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        public void Ok()
        {
            Close();
            if (V.MainWindow.VM.ContentView is MultiWinMonitorView contentView && contentView.ViewModel != null)
            {
                // Text that does not parse, such as an empty box, or a value of 0 is ignored
                // silently after the dialog has already closed.
                if (int.TryParse(Count, out int result) && result > 0)
                {
                    contentView.ViewModel.MultiSelect(result);
                }
            }
        }

        partial void OnCountChanged(string value)
        {
            // Setting Count re-enters this handler, so "007" becomes "07" and then "7", while a
            // lone "0" is kept.
            if(value.Length > 1 && value.StartsWith('0'))
            {
                Count = value.Substring(1);
            }
        }
    }
}
