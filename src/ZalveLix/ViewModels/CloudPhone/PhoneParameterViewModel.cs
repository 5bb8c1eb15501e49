/*
 * Two dialog view models for a cloud phone's model parameters. PhoneParameterViewModel loads the
 * current brand and the manufacturer list, then posts its PhoneModelParameter to change the model.
 * PhoneParameterDetailViewModel reads the same parameters and shows them as key/value text pairs.
 * The card id must be set on each view model before Loaded runs.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using ZalveLix.Views;
using ZalveLix.WindowViews;

namespace ZalveLix.ViewModels.CloudPhone
{
    /// <summary>
    /// 机型参数：按品牌一键修改云手机机型
    /// </summary>
    public partial class PhoneParameterViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set before Loaded, which copies it into the request.
        /// </summary>
        public long userCardId { get; set; }

        [ObservableProperty]
        private string brand;

        [ObservableProperty]
        private ObservableCollection<string> brands = new();

        /// <summary>
        /// This is the request body that Ok posts. Loaded fills only its userCardId.
        /// </summary>
        public PhoneModelParameter m { get; } = new();

        public async void Loaded()
        {
            m.userCardId = userCardId;
            var current = await Http.GetAsync<ApiResult>($"{ApiUri.GetUserCardModelParameters}?userCardId={userCardId}", V.AuthorizationHeader);
            if (current?.IsSuccess == true)
            {
                // This sets only the displayed Brand; m.brand is not changed here.
                Brand = current.As<string>("brand");
            }
            var api = await Http.GetAsync<ApiResult>(ApiUri.GetManufacturer, V.AuthorizationHeader);
            // A failed request or missing data gives an empty list instead of null.
            Brands = new ObservableCollection<string>(api?.As<List<string>>("data") ?? new());
        }

        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }

        public async void Ok()
        {
            var api = await Http.PostAsync<ApiResult>(ApiUri.UpdateUserCardModelParameters, m.ToJson(), V.AuthorizationHeader);
            if (api?.IsSuccess == true)
            {
                // The server's message is shown if present; otherwise a fixed success text is
                // used.
                VToastBox.ShowSuccess(api.msg ?? "修改成功");
            }
            else
            {
                // The failure toast is shown on the dialog itself, with a fixed text when there is
                // no server message.
                VToastBox.Show(VDialogPageView.Get(View), api?.msg ?? "修改失败");
            }
        }
    }

    /// <summary>
    /// 修改机型参数的请求
    /// </summary>
    public class PhoneModelParameter
    {
        public long userCardId { get; set; }

        public string brand { get; set; }

        /// <summary>
        /// 4 按品牌修改
        /// </summary>
        public int executeType { get; set; }
    }

    /// <summary>
    /// 当前机型参数详情
    /// </summary>
    public partial class PhoneParameterDetailViewModel : ViewModelBase
    {
        public long UserCardId { get; set; }

        [ObservableProperty]
        private List<KeyValuePair<string, string>> items = new();

        public async void Loaded()
        {
            // The raw JSON is read here rather than an ApiResult, so no success check happens
            // before data is read.
            var json = await Http.GetAsync($"{ApiUri.GetUserCardModelParameters}?userCardId={UserCardId}", V.AuthorizationHeader);
            var data = json.As<Dictionary<string, object>>("data");
            // Every value is turned into text by interpolation. Missing data gives an empty list.
            Items = data?.Select(x => new KeyValuePair<string, string>(x.Key, $"{x.Value}")).ToList() ?? new();
        }

        public void Close()
        {
            VDialogPageView.Get(View)?.Close();
        }
    }
}
