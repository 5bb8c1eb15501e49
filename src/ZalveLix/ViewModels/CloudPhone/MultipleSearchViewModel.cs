/*
 * Backs a search dialog that takes comma-separated terms. It enables searching only when the text
 * has non-blank content, and it sends the split terms to the multi-window monitor view model.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone
{
	public partial class MultipleSearchViewModel: ViewModelBase
	{
        [ObservableProperty] string searchText = "";

        [ObservableProperty] bool isSearch;

        /// <summary>
        /// Unlike the count dialog, Search does not call Close, so the dialog stays open after a
        /// search.
        /// </summary>
        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        public void Search()
        {
            if (V.MainWindow.VM.ContentView is MultiWinMonitorView contentView && contentView.ViewModel != null)
            {
                if (IsSearch)
                {                
                    // For example, "a, ,b," becomes ["a","b"], because empty and whitespace-only
                    // entries are dropped.
                    var searchTexts = SearchText.Trim().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                    contentView.ViewModel.MultipleSearch(searchTexts);
                }
            }
        }

        partial void OnSearchTextChanged(string value)
        {
            // IsSearch gates Search, so whitespace-only text does nothing.
            IsSearch = !string.IsNullOrWhiteSpace(value.Trim());
        }
    }
}
