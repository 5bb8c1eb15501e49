/*
 * Loads recommended apps for one cloud phone and asks that phone to download and install a chosen
 * one. Search requests the list by the phone's id with the authorization header, and stores the
 * response's data field in AppRecommendList, whose setter raises change notification. The
 * constructor captures the phone and socket in DownloadImpl, which Download invokes. DownloadImpl
 * sends the URL and phone id as JSON under the downAndInstallApk topic, and does nothing while the
 * socket is disconnected.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.Json.Serialization;
using ZalveLix.Foundation;
using ZalveLix.Models;
using ZalveLix.Views;

namespace ZalveLix.ViewModels.CloudPhone;

public class AppRecommendViewModel: ViewModelBase
{
    private long id;

    public void Loaded() 
    {
        this.Search();
    }

    public void Close() 
    {
        VDialogPageView.Get(this.View)?.Close();
    }

    /// <summary>
    /// Being async void, callers such as Loaded cannot await this method, and an exception from the
    /// request does not reach them.
    /// </summary>
    public async void Search()
    {
        var res = await Http.GetAsync<ApiResult>(
            $"{ApiUri.GetRecommend}?userCardId={id}",
            V.AuthorizationHeader
        );

        this.AppRecommendList = res.As<ObservableCollection<AppRecommend>>("data");
    }

    public ObservableCollection<AppRecommend> appRecommendList;
    public ObservableCollection<AppRecommend> AppRecommendList { get => appRecommendList; set => base.SetProperty(ref appRecommendList, value); }

    Action<string> DownloadImpl;

    public AppRecommendViewModel(CloudPhoneModel phoneObj, VWebSocket wsClient)
    {
        id = phoneObj.id;
        DownloadImpl = async (string apkUrl) => 
        {
            if (!wsClient.IsConnected)
            {
                return;
            }
            var payload = new
            {
                topic = "downAndInstallApk",
                parameter = new { url = apkUrl, userIds = $"{phoneObj.id}" }
            };
            await wsClient.SendAsync(payload.ToJson());
        };
    }

    public void Download(string apkUrl) 
    {
        DownloadImpl?.Invoke(apkUrl);
    }

}

public class AppRecommend 
{
    public int id { get; set; }
    public string documentId { get; set; }
    public string imageUrl { get; set; }
    public string md5 { get; set; }
    public string totalSize { get; set; }
    public string filename { get; set; }
    public string imageId { get; set; }
    public int type { get; set; }
    public string versionName { get; set; }
    public string introduction { get; set; }
    public string downloadUrl { get; set; }
    public string detailImages { get; set; }
    public int bannerEnable { get; set; }
    public int phoneModel { get; set; }
    public int installNum { get; set; }

}
