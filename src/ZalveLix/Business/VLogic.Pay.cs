/*
 * Endpoints for orders, payment, coupons, star coins, activation codes, phone authorization and
 * added-value services. Several kinds of order share the CPhoneOrderCreate URL and differ only in
 * body fields such as createType or buyType, and each order body carries client = 3. The payment
 * calls, the result poll and the order list are keyed by myOrderNum or by buyType.
 */
using ZalveLix.Models;
using ZalveLix.Models.VCodes;

namespace ZalveLix.Business
{
    public static partial class VLogic
    {
        /// <summary>创建云手机订单（购买、续费、批量、更换设备）</summary>
        public static Task<ApiResult> CloudPhoneOrder(long mealId, int createType, string mealType, int count, string diskNames, int payType, int couponId, long phoneId,
            string userCardIds, string sourcePage, string androidVersion, int? batchPurchaseId = null, int reasonForReplacement = 0) =>
            Post(ApiUri.CPhoneOrderCreate, new { mealId, createType, mealType, count, diskNames, payType, couponId, phoneId, userCardIds, sourcePage, androidVersion, batchPurchaseId, reasonForReplacement, client = 3 });

        /// <summary>
        /// Posts to the same order URL as CloudPhoneOrder, but with buyType in place of createType.
        /// </summary>
        public static Task<ApiResult> CloudDiskOrder(int mealId, int buyType, int couponId) => Post(ApiUri.CPhoneOrderCreate, new { mealId, buyType, couponId, client = 3 });

        public static Task<ApiResult<List<CouponModel>>> QrySellCoupon() => Get<List<CouponModel>>(ApiUri.QrySellCoupon);

        /// <summary>
        /// buyType is sent as its OrderBuyType number.
        /// </summary>
        public static Task<ApiResult> CouponOrder(string couponId, OrderBuyType buyType) => Post(ApiUri.CPhoneOrderCreate, new { couponId, buyType = (int)buyType, client = 3 });

        public static Task<ApiResult> AddedVulaeServiceOrder(int mealId, string sn, string diskNames, int count, OrderBuyType buyType) =>
            Post(ApiUri.CPhoneOrderCreate, new { mealId, sn, diskNames, count, buyType = (int)buyType, client = 3 });

        /// <summary>
        /// buyType is fixed at 2 here. The typed reply's data is read as an OrderModel.
        /// </summary>
        public static Task<ApiResult<OrderModel>> StarCoinsPayOrder(int mealId, int couponId) => Post<OrderModel>(ApiUri.CPhoneOrderCreate, new { mealId, couponId, buyType = 2, client = 3 });

        /// <summary>订单支付结果，支付中时 status 为 5002</summary>
        public static Task<ApiResult<PayResultModel>> GetOrderResult(string myOrderNum) => Get<PayResultModel>(Query(ApiUri.CPhoneGetPayResult, ("myOrderNum", myOrderNum)));

        public static Task<ApiResult> PayStarCoin(string myOrderNum) => Post(ApiUri.CPhoneStarcoin, new { myOrderNum });

        public static Task<ApiResult> AlipayPrecreate(string myOrderNum) => Post(ApiUri.AlipayPrecreate, new { myOrderNum });

        /// <summary>
        /// Reads data as a number; no reply gives 0.
        /// </summary>
        public static async Task<int> StarcoinCount2() => (await Get(ApiUri.StarcoinCount))?.As<int>("data") ?? 0;

        public static Task<ApiResult<DataEx<dynamic>>> QryDegreeOrder(int buyType, int finishPay, int pageNum, int pageSize) =>
            Get<DataEx<dynamic>>(Query(ApiUri.QryDegreeOrder, ("buyType", buyType), ("finishPay", finishPay), ("pageNum", pageNum), ("pageSize", pageSize)));

        public static Task<ApiResult> GetMealList(bool isBatch) => Get(Query(ApiUri.GetMealList, ("isBatch", isBatch)));

        public static Task<ApiResult<MealModel>> MealInfoRewrite(string cloudSetMealType, int buyType, string androidVersion, string mealType) =>
            Get<MealModel>(Query(ApiUri.MealInfoRewrite, ("cloudSetMealType", cloudSetMealType), ("buyType", buyType), ("androidVersion", androidVersion), ("mealType", mealType)));

        public static Task<ApiResult<MealModel>> GetBatchMealRulesInfo(string cloudSetMealType, int buyType, string androidVersion, string mealType) =>
            Get<MealModel>(Query(ApiUri.GetBatchMealRulesInfo, ("cloudSetMealType", cloudSetMealType), ("buyType", buyType), ("androidVersion", androidVersion), ("mealType", mealType)));

        public static Task<ApiResult> GetPhoneMealBatchSwitch() => Get(ApiUri.GetPhoneMealBatchSwitch);

        public static Task<ApiResult> GetDiskMealInfo() => Get(ApiUri.CDiskGetMealInfo);

        /// <summary>
        /// Null when no reply arrives.
        /// </summary>
        public static async Task<List<ChangePackageModel>> GetChangePackageList(List<long> userCardIds) =>
            (await Post<List<ChangePackageModel>>(ApiUri.GetChangePackageListClient, new { userCardIds }))?.As();

        /// <summary>更换或升级云手机：2300 表示需先支付订单，0 表示已完成</summary>
        public static Task<ApiResult<DeviceChangeOrderModel>> SelectReplaceCloud(List<long> userCardIds, int mealId, int isSyncData, int reasonForReplacement) =>
            Post<DeviceChangeOrderModel>(ApiUri.SelectReplaceCloud, new { userCardIds, mealId, isSyncData, reasonForReplacement });

        public static Task<ApiResult<Coupons>> GetCouponList(int productType) => Get<Coupons>(Query(ApiUri.getUserCouponSort, ("productType", productType)));

        /// <summary>
        /// PayPageReport and SystemBuriedPointStat use the untyped PostAsync, and their replies are
        /// not parsed.
        /// </summary>
        public static Task PayPageReport(int type) => Http.PostAsync(ApiUri.PayPageReport, new { type, client = 3 }.Json(), Auth);

        public static Task SystemBuriedPointStat(string name) => Http.PostAsync(ApiUri.SystemBuriedPointStat, new { name, client = 3 }.Json(), Auth);

        public static Task<DataEx<VRecord>> GetStarCoinGetList(int pageNum, int pageSize) => StarCoinRecords(ApiUri.StarcoinRecordGet_1, pageNum, pageSize);

        public static Task<DataEx<VRecord>> GetStarCoinUseList(int pageNum, int pageSize) => StarCoinRecords(ApiUri.StarcoinRecordUse_1, pageNum, pageSize);

        public static Task<DataEx<VRecord>> GetStarCoinBuyList(int pageNum, int pageSize) => StarCoinRecords(ApiUri.StarcoinRecord5_1, pageNum, pageSize);

        /// <summary>
        /// Shared by the three star-coin record lists. No reply yields an empty page rather than
        /// null.
        /// </summary>
        static async Task<DataEx<VRecord>> StarCoinRecords(string url, int pageNum, int pageSize) =>
            (await Get<DataEx<VRecord>>(Query(url, ("pageNum", pageNum), ("pageSize", pageSize))))?.As() ?? new DataEx<VRecord>();

        /// <summary>
        /// ActivationCodeUse and ActivationCodeExchange share a URL. The first sends GET with the
        /// code in the query; the second sends POST with the code, an optional userCardId and
        /// buyType in the body.
        /// </summary>
        public static Task<ApiResult<ActivationCodeModel<CloudPhoneModel>>> ActivationCodeUse(string code) => Get<ActivationCodeModel<CloudPhoneModel>>(Query(ApiUri.ExchangeActivationCode, ("code", code)));

        public static Task<ApiResult<ActivationCodeModel<CloudPhoneModel>>> ActivationCodeExchange(string code, long? userCardId, int buyType) =>
            Post<ActivationCodeModel<CloudPhoneModel>>(ApiUri.ExchangeActivationCode, new { code, userCardId, buyType });

        public static Task<ApiResult<List<CloudPhoneModel>>> GetActivationCodeUserCardIdList(string code) => Get<List<CloudPhoneModel>>(Query(ApiUri.GetActivationCodeUserCardIdList, ("code", code)));

        /// <summary>批量兑换激活码（type 1 新机，2 续费 userCardIds）；2400 时 data 返回兑换失败的码</summary>
        public static Task<ApiResult> BatchExchangeActivationCode(int type, List<string> codes, List<long> userCardIds) =>
            Post(ApiUri.BatchExchangeActivationCode, new { type, codes, userCardIds });

        /// <summary>
        /// No reply gives 0.
        /// </summary>
        public static async Task<int> QueryUpperLimitFrequency() => (await Get(ApiUri.QueryUpperLimitFrequency))?.As<int>("data") ?? 0;

        public static Task<ApiResult> SetPhoneAuthUserPhone(string subUser, string password, long userCardId, int days) =>
            Post(ApiUri.SetPhoneAuthUserPhone, new { subUser, password, userCardId, days });

        public static Task<ApiResult<List<AuthRecordModel>>> GetAuthRecords(string search, string authType) =>
            Get<List<AuthRecordModel>>(Query(ApiUri.CPhoneGetAuthRecordList, ("search", search), ("authType", authType)));

        public static async Task<AuthRecordDetailsModel> GetAuthRecordDetails(long id) => (await Get<AuthRecordDetailsModel>(Query(ApiUri.CPhoneGetAuthRecordDetails, ("id", id))))?.As();

        /// <summary>
        /// The id goes in the path, and the body is null.
        /// </summary>
        public static Task<ApiResult> RevokeAuth(long id) => Delete($"{ApiUri.CPhoneGetAuth}/{id}", null);

        public static Task<ApiResult<DataEx<AddedValueServiceRecordModel>>> AppAddedServicePage(int pageNum, int pageSize, long? userCardId) =>
            Get<DataEx<AddedValueServiceRecordModel>>(Query(ApiUri.AppAddedServicePage, ("pageNum", pageNum), ("pageSize", pageSize), ("userCardId", userCardId)));

        /// <summary>
        /// The id list itself is sent as the DELETE request body.
        /// </summary>
        public static Task<ApiResult> AppDelAddedService(List<long> ids) => Delete(ApiUri.AppDelAddedService, ids);

        public static Task<ApiResult<CustomerInfoModel>> CustomerInfo() => Get<CustomerInfoModel>(ApiUri.CustomerInfo);
    }
}
