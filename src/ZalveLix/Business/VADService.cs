using System;
using Serilog;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.Business
{
    /// <summary>Ad placements (the adPlace of getAdInfoByAdPlace).</summary>
    public enum AdPlacement
    {
        _2 = 2,
        _23 = 23,
        _25 = 25,
    }

    /// <summary>Ad tracking events: 1001 shown, 1002 clicked.</summary>
    public enum AdTrackType
    {
        _1001 = 1001,
        _1002 = 1002,
    }

    /// <summary>The activity state of an ad; its value is the index of the ad in the answer.</summary>
    public enum AdActivityStatus
    {
        state０ = 0,
    }

    /// <summary>Fetches ads by placement, reports their impressions and clicks, and carries out their click action.</summary>
    public static class VADService
    {
        public static async Task<ApiResult> GetAdInfoByAdPlace(AdPlacement adPlace, int width, int height)
        {
            try
            {
                return await Http.GetAsync<ApiResult>($"{ApiUri.GetAdInfoByAdPlace}?adPlace={(int)adPlace}&width={width}&height={height}", V.AuthorizationHeader);
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(GetAdInfoByAdPlace));
                return null;
            }
        }

        public static void ADDataReporting(ApiResult api, AdTrackType type, AdActivityStatus status)
        {
            ADDataReporting(api, type, (int)status);
        }

        public static async void ADDataReporting(ApiResult api, AdTrackType type, int index = 0)
        {
            if (api == null || api.IsSuccess != true) return;
            try
            {
                await Http.PostAsync<ApiResult>(ApiUri.DataReporting, new
                {
                    adId = api.As<long>($"[{index}].id"),
                    trackType = (int)type,
                    client = 3
                }.ToJson(), V.AuthorizationHeader);
            }
            catch (Exception ex)
            {
                Log.Error(ex, nameof(ADDataReporting));
            }
        }

        public static void ADOperating(ApiResult api, AdActivityStatus status, Action<string> playVideo)
        {
            ADOperating(api, (int)status, playVideo);
        }

        /// <summary>actionType 6 plays the clickUrl video in place; other actions open clickUrl (with the user's token) in the browser.</summary>
        public static void ADOperating(ApiResult api, int index, Action<string> playVideo)
        {
            if (api == null || api.IsSuccess != true) return;
            var clickUrl = api.As<string>($"[{index}].clickUrl");
            if (string.IsNullOrWhiteSpace(clickUrl)) return;
            if (api.As<int>($"[{index}].actionType") == 6)
            {
                playVideo?.Invoke(clickUrl);
                return;
            }
            if (V.User?.token != null)
                clickUrl = clickUrl.Replace("needToken", V.User.token);
            WindowsShell.Start(clickUrl);
        }
    }
}
