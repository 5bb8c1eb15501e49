/*
 * Cloud-phone endpoints: listing, single lookup, connection details, reboot and reset, naming,
 * transfer, app operations, data migration, monitor groups and multi-control sessions. Most calls
 * go through the shared Get, Post, Put and Delete helpers with the main authorization header. A
 * few return only a bool or an unwrapped model, which reports both failure and no reply as false
 * or null. MultiControlStart takes a master phone, and the other multi-control calls take a
 * sessionId.
 */
using ZalveLix.Models;

namespace ZalveLix.Business
{
    public static partial class VLogic
    {
        /// <summary>
        /// Same URL as GetCloudPhoneList but with no query parameters, so the server's defaults
        /// apply.
        /// </summary>
        public static ValueTask<ApiResult<DataEx<CloudPhoneModel>>> GetCloudPhoneListAll() => new(Get<DataEx<CloudPhoneModel>>(ApiUri.CPhoneListGet));

        /// <summary>
        /// Query drops null values, so a null filter means no filter. For example, pageNum 1 and
        /// pageSize 20 with every string null gives ?pageNum=1&amp;pageSize=20.
        /// </summary>
        public static Task<ApiResult<DataEx<CloudPhoneModel>>> GetCloudPhoneList(int pageNum, int pageSize, string diskName, string buyVipType, string groupId, string androidVersion) =>
            Get<DataEx<CloudPhoneModel>>(Query(ApiUri.CPhoneListGet, ("pageNum", pageNum), ("pageSize", pageSize), ("diskName", diskName), ("buyVipType", buyVipType), ("groupId", groupId), ("androidVersion", androidVersion)));

        public static Task<ApiResult<CloudPhoneModel>> GetPhoneObj(long userCardId) => Get<CloudPhoneModel>(Query(ApiUri.CPhoneSingleGet, ("userCardId", userCardId)));

        public static Task<ApiResult<RbdModel>> GetRbd2(long userCardId) => Get<RbdModel>(Query(ApiUri.CPhoneGetRbd2, ("userCardId", userCardId)));

        /// <summary>填入手机的连接 token 和地址，服务器拒绝时返回 false</summary>
        public static async Task<bool> GetCloudPhoneTokenAndIp(CloudPhoneModel phone)
        {
            // Only cardToken, internetHttp and localIp are copied onto the phone; its other fields
            // are not touched.
            var rbd = (await Get<RbdModel>(Query(ApiUri.GetCloudPhoneToken, ("userCardId", phone.id))))?.As();
            // A null model leaves the phone unchanged and returns false.
            if (rbd == null) return false;
            phone.cardToken = rbd.cardToken;
            phone.internetHttp = rbd.internetHttp;
            phone.localIp = rbd.localIp;
            return true;
        }

        public static Task<ApiResult> GetUserCardStatusList() => Get(ApiUri.GetUserCardStatusList);

        public static Task<ApiResult<List<CloudPhoneModel>>> GetCommonUserCard() => Get<List<CloudPhoneModel>>(ApiUri.GetCommonUserCard);

        /// <summary>
        /// The id array itself is the JSON body, for both Reboot and RestoreFactory.
        /// </summary>
        public static Task<ApiResult> Reboot(long[] ids) => Post(ApiUri.ResourcesReboot, ids);

        public static Task<ApiResult> RestoreFactory(long[] ids) => Post(ApiUri.ResourcesReset, ids);

        public static Task<ApiResult> UpdateName(long id, string sn, string diskName, string oldDiskName) => Put(ApiUri.CPhoneUpdateName, new { id, sn, diskName, oldDiskName });

        public static Task<ApiResult> BatchDiskName(string diskName, List<long> ids) => Post(ApiUri.BatchDiskName, new { diskName, ids });

        public static Task<ApiResult> TransferOperate(string phone, List<long> userCardIds, string secondaryPassword, int isClear) =>
            Post(ApiUri.TransferOperate, new { phone, userCardIds, secondaryPassword, isClear });

        public static Task<ApiResult<DataEx<TransferRecodeModel>>> GetTransferRecodeByClient(int pageNum, int pageSize) =>
            Get<DataEx<TransferRecodeModel>>(Query(ApiUri.GetTransferRecodeByClient, ("pageNum", pageNum), ("pageSize", pageSize)));

        public static Task<ApiResult> SyncWifi(object wifi) => Post(ApiUri.VirtualWifiSave, wifi);

        public static Task<ApiResult> ClientBatchOperationApp(List<long> userCardIds, string packageName, int operationType) =>
            Post(ApiUri.ClientBatchOperationApp, new { userCardIds, packageName, operationType });

        public static Task<ApiResult> GetApplicationOperationType() => Get(ApiUri.GetApplicationOperationType);

        /// <summary>
        /// Only an explicit true in data gives true; no reply gives false.
        /// </summary>
        public static async Task<bool> GetPushFlowPopup() => (await Get(ApiUri.GetPushFlowPopup))?.As<bool>("data") == true;

        public static Task<ApiResult> DataMigrationFail(long userCardId, int type, int operationType) => Post(ApiUri.DataMigrationFail, new { userCardId, type, operationType });

        /// <summary>
        /// isBatch is sent as 1 or 0.
        /// </summary>
        public static Task<ApiResult> CancelDataMigrateByClient(long userCardId, bool isBatch) => Post(ApiUri.CancelDataMigrateByClient, new { userCardId, isBatch = isBatch ? 1 : 0 });

        public static Task<ApiResult> GetUserCardOfflineRecordClient(string diskName, int pageNum, int pageSize) =>
            Get(Query(ApiUri.GetUserCardOfflineRecordClient, ("diskName", diskName), ("pageNum", pageNum), ("pageSize", pageSize)));

        /// <summary>从手机自身的网络分析地址获取中转地址和信令主机</summary>
        public static async Task<ApiResult<WebRtcNetAnalysisModel>> WebRtcNetworkAnalysisNew(CloudPhoneModel phone) =>
            await Http.GetAsync<ApiResult<WebRtcNetAnalysisModel>>(phone.webrtcNetworkAnalysis ?? "", Auth) ?? new ApiResult<WebRtcNetAnalysisModel> { status = -1 };

        /// <summary>
        /// Relies on WebRtcNetworkAnalysisNew never returning null. The result is the model's
        /// OutIpPort, or null when the model is null.
        /// </summary>
        public static async Task<string> PaaSNetworkAnalysis(CloudPhoneModel phone) => (await WebRtcNetworkAnalysisNew(phone)).As()?.OutIpPort;

        /// <summary>
        /// The reply is not parsed.
        /// </summary>
        public static Task ReportCardLinkLog(CardLinkLogModel model) => Http.PostAsync(ApiUri.ReportCardLinkLog, model.Json(), Auth);

        public static ValueTask<ApiResult> GetMultiWindowMonitorGroupList() => new(Get(ApiUri.GetMultiWindowMonitorGroupList));

        public static Task<ApiResult> AddMultiWindowMonitorGroupOp(string groupName) => Post(ApiUri.MultiWindowMonitorGroupOp, new { groupName });

        public static Task<ApiResult> UpdateMultiWindowMonitorGroupOp(int id, string groupName) => Put(ApiUri.MultiWindowMonitorGroupOp, new { id, groupName });

        /// <summary>
        /// The group id goes in the path, and the body is null.
        /// </summary>
        public static Task<ApiResult> DelMultiWindowMonitorGroupOp(int id) => Delete($"{ApiUri.MultiWindowMonitorGroupOp}/{id}", null);

        public static Task<ApiResult> MoveMultiWindowMonitorGroupData(int groupId, List<long> userCardIds) => Post(ApiUri.MultiWindowMonitorGroupDataOp, new { groupId, userCardIds });

        public static Task<ApiResult<MultiControlModel>> MultiControlStart(IList<long> userCardIds, long masterUserCardId) =>
            Post<MultiControlModel>(ApiUri.MultiControlStart, new { userCardIds, masterUserCardId });

        public static Task<ApiResult> MultiControlStop(string sessionId) => Post(ApiUri.MultiControlStop, new { sessionId });

        public static Task<ApiResult<MultiControlModel>> MultiControlAdd(List<long> userCardIds, string sessionId) => Post<MultiControlModel>(ApiUri.MultiControlAdd, new { userCardIds, sessionId });

        public static Task<ApiResult> MultiControlReduce(List<long> userCardIds, string sessionId) => Post(ApiUri.MultiControlReduce, new { userCardIds, sessionId });

        /// <summary>
        /// Returns the updated model, or null when no reply arrives.
        /// </summary>
        public static async Task<MultiControlModel> MultiControlChangeMaster(string sessionId, long masterUserCardId) =>
            (await Post<MultiControlModel>(ApiUri.MultiControlChangeMaster, new { sessionId, masterUserCardId }))?.As();
    }
}
