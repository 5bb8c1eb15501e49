/*
 * Keeps the signed-in session as static state: the user whose token feeds both header builders, a
 * clock offset that turns local time into server time, and configuration loaded after login.
 * LoadConfigInfo needs User to be set first, because each of its requests sends
 * AuthorizationHeader. It sets ServerTime, then the storage info and the link log switch, and
 * finally the meal icons. Each meal icon view is rebuilt from MealIconList on every read, so it
 * reflects the latest LoadMealIcon.
 */
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ZalveLix.Business;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;

namespace ZalveLix
{
    /// <summary>V 的会话部分：登录用户及携带它的请求头、服务器时间、登录后加载的数据</summary>
    public static partial class V
    {
        static TimeSpan serverTimeOffset;

        public static UserModel User { get; set; }

        public static bool IsLogin { get; set; }

        public static LoginMethod LoginMethod { get; set; }

        /// <summary>
        /// A new dictionary is built on each read. With no user, the header is still sent, with an
        /// empty value.
        /// </summary>
        public static Dictionary<string, string> AuthorizationHeader => new() { ["Authorization"] = User?.token ?? "" };

        /// <summary>
        /// Same token with a Bearer prefix, plus the OCS-APIRequest flag.
        /// </summary>
        public static Dictionary<string, string> CloundAuthorizationHeader => new() { ["Authorization"] = "Bearer " + (User?.token ?? ""), ["OCS-APIRequest"] = "true" };

        public static DateTime ServerTime
        {
            // Only the offset is stored. Setting 10:00:05 while the local clock reads 10:00:00
            // stores +5 s, and later reads add those 5 s to the running local clock.
            get => DateTime.Now + serverTimeOffset;
            set => serverTimeOffset = value - DateTime.Now;
        }

        public static TencentCosInfoModel TencentCosInfo { get; set; }

        public static bool CardLinkRodeSwitch { get; set; }

        public static JsonElement? Citys { get; set; }

        public static List<string> Educations { get; } = ["初中及以下", "高中/中专", "大专", "本科", "硕士", "博士及以上"];

        public static List<string> Occupations { get; } = ["学生", "上班族", "自由职业", "个体经营", "游戏工作室", "其他"];

        public static List<MealIconInfoModel> MealIconList { get; private set; } = [];

        /// <summary>
        /// DistinctBy keeps the first model for each phoneType, giving one view model per type in
        /// list order.
        /// </summary>
        public static List<MealIconInfoViewModel> MealIconListDistinct => MealIconList.DistinctBy(x => x.phoneType).Select(x => new MealIconInfoViewModel(x)).ToList();

        /// <summary>
        /// Models with a null phoneType are grouped under the empty-string key.
        /// </summary>
        public static Dictionary<string, List<MealIconInfoModel>> MealIconDictionary => MealIconList.GroupBy(x => x.phoneType ?? "").ToDictionary(x => x.Key, x => x.ToList());

        /// <summary>
        /// Maps each phoneType to the name of the first model that has it.
        /// </summary>
        public static Dictionary<string, string> MealIconName => MealIconList.DistinctBy(x => x.phoneType).ToDictionary(x => x.phoneType ?? "", x => x.phoneTypeName);

        /// <summary>
        /// Keyed by phoneType and androidVersion together; the first model wins when a pair
        /// repeats.
        /// </summary>
        public static Dictionary<(string, string), MealIconInfoModel> MealIcon => MealIconList.DistinctBy(x => (x.phoneType, x.androidVersion)).ToDictionary(x => (x.phoneType, x.androidVersion));

        /// <summary>用户上传文件的云存储路径</summary>
        public static string TencentCosPath(string fileName) => $"{User?.username}/{DateTime.Now:yyyyMMdd}/{Guid.NewGuid():N}{Path.GetExtension(fileName)}";

        /// <summary>用服务器 RSA 公钥（PKCS#1）加密的密码，base64</summary>
        public static async Task<string> GetRsaPassword(this string password)
        {
            // The public key is fetched on every call. A failed request or a blank key yields null
            // instead of ciphertext.
            var key = (await Http.GetAsync<ApiResult>(ApiUri.RSAPublic))?.As<string>("data");
            if (string.IsNullOrWhiteSpace(key)) return null;
            using var rsa = RSA.Create();
            // The key text is read as base64 of a SubjectPublicKeyInfo structure; Pkcs1 below
            // names only the padding scheme.
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(key), out _);
            // A null password is encrypted as the empty string.
            return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(password ?? ""), RSAEncryptionPadding.Pkcs1));
        }

        /// <summary>登录后加载会话所需：服务器时间、存储密钥、连接日志开关、套餐图标</summary>
        public static async Task LoadConfigInfo()
        {
            ServerTime = await VLogic.GetServerSystemTime2();
            TencentCosInfo = (await Http.GetAsync<ApiResult<TencentCosInfoModel>>(ApiUri.FileConfigTencent, AuthorizationHeader))?.As();
            // A failed request or a missing data field turns the switch off.
            CardLinkRodeSwitch = (await Http.GetAsync<ApiResult>(ApiUri.GetLinkLogReportSwitch, AuthorizationHeader))?.As<bool>("data") == true;
            await LoadMealIcon();
        }

        /// <summary>加载套餐（机型）列表，图标存到 AppDataDir</summary>
        public static async Task LoadMealIcon()
        {
            var list = (await Http.GetAsync<ApiResult<List<MealIconInfoModel>>>(ApiUri.GetMealIconInfo, AuthorizationHeader))?.As();
            // On a failed request the previous list stays in place.
            if (list == null) return;
            var dir = Path.Combine(AppDataDir, "MealIcon");
            Directory.CreateDirectory(dir);
            foreach (var icon in list.Where(x => !string.IsNullOrWhiteSpace(x.fileId)))
            {
                var file = Path.Combine(dir, icon.fileId + ".png");
                // Icons already saved under their fileId are reused without downloading.
                if (!File.Exists(file))
                {
                    await using var stream = await Http.DownloadAsStreamAsync(VLogic.FileCenterDirectUrl(icon.fileId), HttpMethod.Get);
                    // When a download fails, that icon keeps no IconPath but still stays in the
                    // list.
                    if (stream == null) continue;
                    await using var fs = File.Create(file);
                    await stream.CopyToAsync(fs);
                }
                icon.IconPath = file;
            }
            // The new list is assigned only after all downloads finish, so readers see either the
            // old list or the complete new one.
            MealIconList = list;
        }
    }
}
