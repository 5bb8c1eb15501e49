/*
 * Account endpoints: registration, activation by code, QR-code login and its polling, identity
 * verification, and the secondary password. Registration, activation and both QR-code calls go out
 * without the authorization header. The last two calls use the shared Post helper, which adds that
 * header.
 */
using ZalveLix.Models;

namespace ZalveLix.Business
{
    public static partial class VLogic
    {
        public static Task<ApiResult> UserRegistEncryption(string phone, string password, string code) =>
            Http.PostAsync<ApiResult>(ApiUri.UserRegistEncryption, new { phone, password, code, type = "pc", channel = V.ChannelCode }.Json());

        public static Task<ApiResult<UserModel>> ActivationUser(string phone, string code) =>
            Http.PostAsync<ApiResult<UserModel>>(ApiUri.ActivationUser, new { phone, code, uuid = V.DeviceId, client = "3" }.Json());

        public static Task<ApiResult<LoginQrCodeResultModel>> GetScanTheCodeLoginParameter() =>
            Http.GetAsync<ApiResult<LoginQrCodeResultModel>>(Query(ApiUri.GetScanTheCodeLoginParameter, ("uuid", V.DeviceId)));

        /// <summary>轮询扫码登录结果，status 0 时带回用户</summary>
        public static Task<ApiResult<UserModel>> GetScanTheCodeLoginResult(LoginQrCodeResultModel model) =>
            Http.PostAsync<ApiResult<UserModel>>(ApiUri.GetScanTheCodeLoginResult, model.Json());

        public static Task<ApiResult> IdentityVerification(string identityCode, string identityName) => Post(ApiUri.IdentityVerification, new { identityCode, identityName });

        public static Task<ApiResult> UpdateUserSecondaryPassword(string code, string password, string confirmPassword) =>
            Post(ApiUri.UpdateUserSecondaryPassword, new { code, password, confirmPassword });
    }
}
