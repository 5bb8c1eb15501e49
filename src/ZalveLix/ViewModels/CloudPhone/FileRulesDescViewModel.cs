/*
 * Loads agreement HTML for the view: on load it fetches the agreement with a fixed coding and
 * shows the returned content in the view's wv2 control. Close shuts the open VDialogPageView.
 */
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Views;
using ZalveLix.Views.CloudPhone;

namespace ZalveLix.ViewModels.CloudPhone
{
    public partial class FileRulesDescViewModel : ViewModelBase
    {
        [ObservableProperty]
        private string desc;

        public async void Loaded(RoutedEventArgs e)
        {
            // The cast requires the Loaded event to come from a FileRulesDescView; any other
            // source throws InvalidCastException.
            FileRulesDescView view = (FileRulesDescView)e.Source;
            ApiResult apiResult = await Http.GetAsync<ApiResult>(ApiUri.Agreement + "?agreementCoding=TCGZSJ2024FU");
            if (apiResult.IsSuccess)
            {
                // A missing content field shows an empty page instead of passing null on.
                string content = apiResult.As<string>("content");
                view.wv2.NavigateToHtml(content ?? "");
            }
        }

        public void Close()
        {
            VWindow.Get<VDialogPageView>()?.Close();
        }
    }
}
