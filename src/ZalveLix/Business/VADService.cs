/*
 * Fetches ads for a placement, reports impressions and clicks, and performs an ad's click action.
 * The fetched ApiResult holds a list of ads in data. Callers pass that result back with an index,
 * or an AdActivityStatus cast to one, to choose which ad to report or act on. Failures during
 * fetching and reporting are logged rather than thrown.
 */
using System;
using Serilog;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;

namespace ZalveLix.Business
{
    /// <summary>广告位（getAdInfoByAdPlace 的 adPlace）</summary>
    public enum AdPlacement
    {
        _2 = 2,
        _23 = 23,
        _25 = 25,
    }

    /// <summary>广告上报事件：1001 展示，1002 点击</summary>
    public enum AdTrackType
    {
        _1001 = 1001,
        _1002 = 1002,
    }

    /// <summary>广告的活动状态，值为广告在应答中的序号</summary>
    public enum AdActivityStatus
    {
        state０ = 0,
    }

    /// <summary>按广告位获取广告，上报展示和点击，执行点击动作</summary>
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
                // A failed fetch returns null, and the reporting and action methods treat null as
                // nothing to do.
                return null;
            }
        }

        public static void ADDataReporting(ApiResult api, AdTrackType type, AdActivityStatus status)
        {
            ADDataReporting(api, type, (int)status);
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and the report is fire-and-forget.
        /// Exceptions from reading the id and from posting are caught here.
        /// </summary>
        public static async void ADDataReporting(ApiResult api, AdTrackType type, int index = 0)
        {
            if (api == null || api.IsSuccess != true) return;
            try
            {
                // adId is read from data at [index].id; index 0 reads the first ad's id. client is
                // always sent as 3.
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

        /// <summary>actionType 6 就地播放 clickUrl 视频；其他动作在浏览器打开 clickUrl（带用户 token）</summary>
        public static void ADOperating(ApiResult api, int index, Action<string> playVideo)
        {
            if (api == null || api.IsSuccess != true) return;
            var clickUrl = api.As<string>($"[{index}].clickUrl");
            if (string.IsNullOrWhiteSpace(clickUrl)) return;
            // For actionType 6, the URL goes to playVideo. With no callback, nothing happens for
            // such an ad.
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
