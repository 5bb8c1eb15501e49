/*
 * Builds every server endpoint URL the client uses, as static read-only string properties that
 * keep no state of their own. Most properties join a relative path onto ApiServer through the
 * public ApiCombine. File-service properties join onto FileServer, which prefers a non-blank
 * VConst.FileServer over ApiServer. Cloud-disk properties join onto an http base built from
 * V.User.nextCloudIp, and a few return fixed absolute URLs. Each getter recomputes its string on
 * every read, so a new VConst.FileServer or nextCloudIp value shows up on the next access without
 * any reset. IPServer and WSServer derive host-only text from ApiServer.
 */
using System;
using System.Linq;
using ZalveLix;

namespace ZalveLix
{
    /***
    * 约定规则：
    * 客服端与server端交互URL由三段组成，由"/" 分割：如"/api/user/xxxx"。
    * api 字符串为固定值。
    * user 字符串为模块名，其种类已经约定，其中模块包括：user,storage,resources,pay,message,push 等，如需新添加模块需要相关负责人约定
    * xxxx 即为具体的方法（接口）名
    */
    public class ApiUri
    {
        /// <summary>
        /// Root of every URL built by the one-argument ApiCombine and the fallback for FileServer.
        /// Its trailing slash matters for two reasons: Path.Combine then adds no separator of its
        /// own, and IPServer and WSServer trim it off to get a bare host.
        /// </summary>
        public static string ApiServer
        {
            get
            {
                // Changing this literal moves every ApiCombine-based endpoint at once, and it also
                // changes IsHttps if the scheme changes. The nextCloudIp-based URLs and the fixed
                // absolute URLs near the end of the class are not affected.
                return "https://api.hostsvc.example/";
            }
        }

        /// <summary>
        /// 是否启用https加密检测 
        /// </summary>
        public static bool IsHttps
        {
            get
            {
                return ApiServer.Contains("https://");
            }
        }

        /// <summary>
        /// Base for the file-center and document endpoints. IsNullOrWhiteSpace treats null, "" and
        /// whitespace-only text alike, so any of these falls back to ApiServer. Any other value is
        /// returned exactly as configured, with no trimming and no slash added.
        /// </summary>
        public static string FileServer
        {
            get
            {
                if(!string.IsNullOrWhiteSpace(VConst.FileServer))
                {
                    return VConst.FileServer;
                }
                // With no separate file host configured, the file endpoints resolve on the main
                // API host and share its scheme and trailing slash.
                return ApiServer;
            }
        }

        public static string IPServer
        {
            get
            {
                // The order of the port replacements matters. ":80" runs after ":8087", ":8011"
                // and ":8044"; if it ran first it would turn ":8087" into "87" and ":8011" into
                // "11". Each Replace removes every occurrence anywhere in the string, not only at
                // its end.
                return ApiServer.Replace("https://", "").Replace("http://", "").Trim('/').Replace(":9326", "").Replace(":8087", "").
                    Replace(":8011", "").Replace(":8044", "").Replace(":80", "").Replace(":2221", "").Replace(":24380","");
            }
        }

        /// <summary>
        /// Uses the same scheme stripping and slash trimming as IPServer but keeps any port, so a
        /// base of the form "host:8087/" keeps ":8087". With the current base it returns the same
        /// text as IPServer.
        /// </summary>
        public static string WSServer
        {
            get
            {
                return ApiServer.Replace("https://", "").Replace("http://", "").Trim('/');
            }
        }

        /// <summary>
        /// Entry point for most properties. uri must be relative with no leading slash:
        /// Path.Combine returns its second argument alone when that argument is rooted, which would
        /// drop the host. The join is plain text, with no URL encoding, and a null uri makes
        /// Path.Combine throw ArgumentNullException.
        /// </summary>
        public static string ApiCombine(string uri)
        {
            // ApiServer ends in '/', so Path.Combine concatenates the two parts directly. Example:
            // "api/user/v1/client/login" becomes the base followed by that path, with nothing
            // between them.
            return System.IO.Path.Combine(ApiServer, uri);
        }

        /// <summary>
        /// Overload for bases other than ApiServer, meaning FileServer or the nextCloudIp http
        /// base. If ip ends in '/', the parts are concatenated directly. If it does not,
        /// Path.Combine inserts the platform directory separator between them.
        /// </summary>
        private static string ApiCombine(string ip, string uri)
        {
            return System.IO.Path.Combine(ip, uri);
        }

        /// <summary>
        /// Upload endpoint under the file-center prefix of FileServer. FileServerDownload below
        /// uses the same base, so the pair always moves together when VConst.FileServer is set.
        /// </summary>
        public static string FileServerUpload
        {
            get
            {
                // Path and base are read fresh on each call, so a FileServer value configured
                // after startup is picked up the next time this property is read.
                return ApiCombine(FileServer, "file-center/fileOperate/uploadFile");
            }
        } 
        public static string FileServerDownload
        {
            get
            {
                return ApiCombine(FileServer, "file-center/fileOperate/downloadFile");
            }
        }
        /// <summary>
        /// The document/... group also resolves on FileServer, so a configured VConst.FileServer
        /// moves it together with the file-center endpoints. The file/ and newFile/ segments are
        /// distinct server paths and cannot be swapped.
        /// </summary>
        public static string FileCenterBreakpointUpload
        {
            get
            {
                return ApiCombine(FileServer, "document/file/breakUpload");
            }
        }
        /// <summary>
        /// Resolves on FileServer. FileGetByMd5 near the end of the class sits under api/file on
        /// ApiServer, so the two MD5 lookups are different URLs even when FileServer falls back to
        /// ApiServer.
        /// </summary>
        public static string FileCenterGetFileByMd5
        {
            get
            {
                return ApiCombine(FileServer, "document/newFile/getFileByMd5");
            }
        }
        public static string FileCenterUpload
        {
            get
            {
                // The multipart upload and the breakpoint upload above share the document/file
                // prefix but end in different method names. Each caller must use the property that
                // matches its upload mode.
                return ApiCombine(FileServer, "document/file/lowLevelMultipartUpload");
            }
        }
        public static string FileCenterBreakpointDownload
        {
            get
            {
                // The breakpoint download and the plain download below both sit under
                // document/file. FileCenterDirectDownload uses document/newFile instead.
                return ApiCombine(FileServer, "document/file/breakpointDownloadFile");
            }
        }
        public static string FileCenterDownload
        {
            get
            {
                return ApiCombine(FileServer, "document/file/download");
            }
        }
        public static string FileCenterDirectDownload
        {
            get
            {
                // The newFile segment ties this endpoint to the same path family as
                // FileCenterGetFileByMd5.
                return ApiCombine(FileServer, "document/newFile/download");
            }
        }
        public static string FileServerPreview
        {
            get
            {
                // The preview path sits under file-center/fileOperate on FileServer. The photo
                // property further down uses the same previewPicture tail under api/push/v3 on
                // ApiServer.
                return ApiCombine(FileServer, "file-center/fileOperate/im/previewPicture"); //im图片预览（im这块单独写了）
            }
        }
        public static string DuanDianXuchuan2
        {
            get
            {
                // Pairs with DuanDianXuchuanGetsize2 under file-center/fileOrigin on FileServer.
                // The unsuffixed DuanDianXuchuan and DuanDianXuchuanGetsize further down resolve
                // on ApiServer instead.
                return ApiCombine(FileServer, "file-center/fileOrigin/break/upload"); //断点续传预留接口
            }
        }
        public static string DuanDianXuchuanGetsize2 //获取断点续传size
        {
            get
            {
                // A resumable upload that reads its starting size here must send its chunks to
                // DuanDianXuchuan2, because that property shares this file host.
                return ApiCombine(FileServer, "file-center/fileOrigin/get/size"); 
            }
        }
        /// <summary>
        /// 上传文件到网盘（并发送）  如果云端本身特殊需求 文件在网盘的哪个位置时，会调用
        /// </summary>
        public static string cloudDiskFileSend  //网页端走上面原有的接口 ， 在APP端 调用该接口，文件到网盘，并发送 先传到web-show服务，再走nextcloud接口
        {
            get
            {
                return ApiCombine("http://" + V.User.nextCloudIp + "/", "nextcloud/ocs/v2.php/v3/files/imsendout"); //发送到网盘中
            }
        }
        /// <summary>
        /// 发送到网盘的文件ip
        /// 如果云端本身没有特殊需求 只是单纯的传文件 不知道应该放到哪里 则会走该接口 该接口 后台进行了文件目录的配置
        /// 上传文件到文件中心，再保存到网盘中，发到会话
        /// </summary>
        public static string sendFile   //如果上传接口创建时本身没有特殊需求 并且文件中心userId:anonymous 这时候调该接口
        {
            get
            {
                // Unlike cloudDiskFileSend, this resolves on FileServer, so it needs no
                // nextCloudIp value to produce a full URL.
                return ApiCombine(FileServer, "file-center/v1/im/sendFile"); 
            }
        }

        public static string FeedBackDelImg
        {
            get
            {
                // Also resolves on FileServer, so removing feedback images follows
                // VConst.FileServer rather than ApiServer, while FeedBack itself posts to
                // ApiServer.
                return ApiCombine(FileServer, "file-center/fileOperate/deleteFile/array/idList"); 
            }
        }

        /// <summary>
        /// 获取升级版本   
        /// </summary>
        public static string GetUpgradeVerison
        {
            get
            {
                // The query os=windows is part of the literal, so every caller gets a URL that
                // already carries a '?'. Any further parameter has to be appended with '&'.
                return ApiCombine("api/public/v2/client/upgrade/version?os=windows");
            }
        }

        public static string DownloadUpgrade
        {
            get
            {
                // This sits under api/upgrade while the version check above is under api/public,
                // so the two URLs differ in module even though both carry os=windows.
                return ApiCombine("api/upgrade/v1/client/upgrade/down?os=windows");
            }
        }

        /// <summary>
        /// 用户访问上报
        /// </summary>
        public static string VisitReport
        {
            get
            {
                // Uses the user module with a v5 segment. The visit report goes to the main API
                // host, like every other ApiCombine property.
                return ApiCombine("api/user/v5/operateApi/addUserVisit");
            }
        }

        #region ====================== 个人账户 ========================
        /// <summary>
        /// 获取个人账户云机列表
        /// </summary>
        public static string CPhoneListGet
        {
            get
            {
                // Both this list endpoint and CPhoneSingleGet sit under
                // resources/v6/client/device/info. UpdateDiskNameList and BatchDiskName further
                // down extend the same prefix.
                return ApiCombine("api/resources/v6/client/device/info/getDeviceList");
            }
        }

        public static string CPhoneSingleGet
        {
            get
            {
                return ApiCombine("api/resources/v6/client/device/info/userCard/singleDevice");
            }
        }

        /// <summary>
        /// 获取免费试玩卡
        /// </summary>
        public static string CPhoneCardTrial
        {
            get
            {
                // Differs from CPhoneCardTrialX only by the extra user/ segment after v1. Keeping
                // both lets a caller choose either route; they are separate literals.
                return ApiCombine("api/user/v1/user/card/trial");
            }
        }

        /// <summary>
        /// 获取免费试玩卡  5.9.0后版本
        /// </summary>
        public static string CPhoneCardTrialX
        {
            get
            {
                return ApiCombine("api/user/v1/card/trial");
            }
        }

        /// <summary>
        /// 获取订单信息
        /// </summary>
        public static string CPhoneOrderList
        {
            get
            {
                // Same URL as DelOrder near the end of the class. They are separate literals, so
                // editing one leaves the other as it is. GetOrderInfoByOrderNum and CancelOrder
                // extend this path.
                return ApiCombine("api/pay/v1/order/info");
            }
        }

        /// <summary>
        /// 重置云机
        /// </summary>
        public static string CPhoneReset
        {
            get
            {
                // Reaches the usercard reset route under resources/api. ResourcesReset further
                // down reaches card/resources/reset, which is a distinct URL.
                return ApiCombine("api/resources/api/usercard/reset");
            }
        }

        /// <summary>
        /// 重启云机 
        /// </summary>
        public static string CPhoneReboot
        {
            get
            {
                // Same usercard prefix as CPhoneReset. ResourcesReboot is the card/resources
                // counterpart and a different URL.
                return ApiCombine("api/resources/api/usercard/reboot");
            }
        }

        /// <summary>
        /// 手机向服务器上传文件
        /// </summary>
        public static string CPhoneUplaodFile
        {
            get
            {
                // Starts with zuul/ rather than api/, so it falls outside the api/module/method
                // pattern described above the class. It is still joined onto ApiServer.
                return ApiCombine("zuul/api/wsi/v1/android/upload");
            }
        }

        /// <summary>
        /// 分享开始
        /// </summary>
        public static string CPhoneShareON
        {
            get
            {
                // Share start and stop sit under api/game/wsi/v1/cloudGame/share and differ only
                // in their last segment.
                return ApiCombine("api/game/wsi/v1/cloudGame/share/start");
            }
        }

        /// <summary>
        /// 分享结束
        /// </summary>
        public static string CPhoneShareOFF
        {
            get
            {
                return ApiCombine("api/game/wsi/v1/cloudGame/share/stop");
            }
        }

        /// <summary>
        /// 云机向服务器上传文件记录
        /// </summary>
        public static string CPhoneUplaodRecord
        {
            get
            {
                // The doubled resources/resources segment is part of the server path and recurs in
                // several file-record endpoints below. Collapsing it to one segment would produce
                // a different URL.
                return ApiCombine("api/resources/resources/cloud/card/file/info");
            }
        }
        public static string GetPhoneFileRecords
        {
            get
            {
                // Shares the cloud/user/file prefix with UploadFileRecords, DeleteFileRecords,
                // GetFilePushRecord, CardPushFile and GetFileSpaceSize. None of them is built from
                // the others.
                return ApiCombine("api/resources/resources/cloud/user/file/getFileRecords");
            }
        }

        /// <summary>
        /// 修改云机名称 
        /// </summary>
        public static string CPhoneUpdateName
        {
            get
            {
                // Renaming goes through the v5 disk/info route. UpdateDiskNameList and
                // BatchDiskName further down use the v6 device/info prefix instead.
                return ApiCombine("api/resources/v5/client/disk/info");
            }
        }
        /// <summary>
        /// 刷新配置接口
        /// </summary>
        public static string CPhoneRefresh
        {
            get
            {
                // Same URL as Getrefresh further down. Both are independent literals.
                return ApiCombine("api/wsi/v1/config/refresh");
            }
        }
        /// <summary>
        /// 配置复制
        /// </summary>
        public static string CPhoneConfigCopy
        {
            get
            {
                // Shares the api/wsi/v1/config prefix with the refresh endpoints, GetreadImg and
                // RefreshList.
                return ApiCombine("api/wsi/v1/config/cut");
            }
        }
        /// <summary>
        /// 获取用户月卡云机套餐信息
        /// </summary>
        public static string CPhoneGetMealInfo
        {
            get
            {
                // Reads meal information from the user module. CPhoneGetMealInfoV3 below reads
                // from the pay module's v2 meal info, which is a different service path.
                return ApiCombine("api/user/v1/meal/info");
            }
        }

        public static string CPhoneGetMealInfoV3
        {
            get
            {
                // GetTimeMenuRule, GetMealIconInfo, MealInfoRewrite, GetBatchMealRulesInfo and
                // GetPhoneMealBatchSwitch each append one segment to this path.
                return ApiCombine("api/pay/v2/meal/info");
            }
        }

        public static string GetTimeMenuRule
        {
            get
            {
                return ApiCombine("api/pay/v2/meal/info/getTimeMenuRule");
            }
        }

        /// <summary>
        /// 获取网盘套餐信息
        /// </summary>
        public static string CDiskGetMealInfo
        {
            get
            {
                // Both cloud-disk meal endpoints sit under pay/v2/cloudDiskClient/info.
                // DiskCapacityPcBuyList and CPhoneDiskDetails use the same cloudDiskClient/info
                // tail under other modules.
                return ApiCombine("api/pay/v2/cloudDiskClient/info/findCloudDiskMealInfo");
            }
        }
        public static string CDiskGetMealRenewByIdInfo
        {
            get
            {
                return ApiCombine("api/pay/v2/cloudDiskClient/info/getCloudDiskMealRenewById");
            }
        }
       
        /// <summary>
        /// 网盘提交订单
        /// </summary>
        public static string CDiskOrderCreate
        {
            get
            {
                return ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudDCapacityDetailsById");
            }
        }

        /// <summary>
        /// 云机提交订单
        /// </summary>
        public static string CPhoneOrderCreate
        {
            get
            {
                // Orders are created under pay/v1/order. The result and info endpoints use the
                // same order prefix, in the user module for CPhoneGetPayResult and in the pay
                // module for the others.
                return ApiCombine("api/pay/v1/order/create");
            }
        }
        /// <summary>
        /// 轮询支付结果
        /// </summary>
        public static string CPhoneGetPayResult
        {
            get
            {
                // Lives under the user module. MoneyOrderResult further down uses the pay module
                // with the same order/result tail, so the two are different URLs.
                return ApiCombine("api/user/v1/order/result");
            }
        }
        /// <summary>
        /// 微信支付
        /// </summary>
        public static string CPhoneWeChatPay
        {
            get
            {
                // Same URL as MoneyWechatPay in the payment region. Each literal is independent of
                // the other.
                return ApiCombine("api/pay/v1/wxpay/pc/spend");
            }
        }
        /// <summary>
        /// 支付宝支付
        /// </summary>
        public static string CPhoneAliPay
        {
            get
            {
                // Same URL as MoneyAlipayPay. AlipayPrecreate near the end uses the same
                // pay/v1/alipay prefix with a different last segment.
                return ApiCombine("api/pay/v1/alipay/pc/spend");
            }
        }
        /// <summary>
        /// 钱包支付
        /// </summary>
        public static string CPhoneWalletPay
        {
            get
            {
                // Wallet spending goes to the user module, unlike the other spend endpoints here,
                // which sit under pay.
                return ApiCombine("api/user/v1/money/spend");
            }
        }
        /// <summary>
        /// 星币支付
        /// </summary>
        public static string CPhoneStarcoin
        {
            get
            {
                // Star-coin spending uses pay/v2. StarcoinCount reads the balance from pay/v5.
                return ApiCombine("api/pay/v2/starCoins/spend");
            }
        }

        /// <summary>
        /// 获取用户当前的rbd锁资源
        /// </summary>
        public static string CPhoneGetRbd
        {
            get
            {
                // CPhoneGetRbd1 appends /restart to this path. CPhoneGetRbd2 points at a separate
                // resources route, so the three are not numbered versions of one URL.
                return ApiCombine("api/storage/v1/cardStatus/getRbd");
            }
        }
        public static string CPhoneGetRbd1
        {
            get
            {
                return ApiCombine("api/storage/v1/cardStatus/getRbd/restart");
            }
        }
        public static string CPhoneGetRbd2
        {
            get
            {
                return ApiCombine("api/resources/user/cloud/connect");
            }
        }

        /// <summary>
        /// 获取用户的令牌锁 
        /// </summary>
        public static string GetCloudPhoneToken
        {
            get
            {
                // The token, isMount, connect, queue and operator-network endpoints all share the
                // resources/user/cloud prefix.
                return ApiCombine("api/resources/user/cloud/token");
            }
        }

        public static string GetCloudPhoneIsMount
        {
            get
            {
                return ApiCombine("api/resources/user/cloud/isMount");
            }
        }

        /// <summary>
        /// 获取公告列表
        /// </summary>
        public static string CPhonePromote
        {
            get
            {
                // Reads from activity/v1/promote. WebHelp and getImPromoteUrl extend the same
                // promote path.
                return ApiCombine("api/activity/v1/promote");
            }
        }

        /// <summary>
        /// 获取公共链接地址 
        /// </summary>
        public static string CPhoneCusUrl
        {
            get
            {
                return ApiCombine("api/public/v1/custom/cusUrl");
            }
        }

        public static string CPhoneGetAuthRecordList
        {
            get
            {
                // The list ends in getPhoneAuthNewRecord, while the details and cancel properties
                // below both end in details.
                return ApiCombine("api/resources/v5/client/phoneAuth/getPhoneAuthNewRecord");
            }
        }

        public static string CPhoneGetAuthRecordDetails
        {
            get
            {
                return ApiCombine("api/resources/v5/client/phoneAuth/details");
            }
        }
        public static string CPhoneGetAuthCancel
        {
            get
            {
                // Returns the same URL as CPhoneGetAuthRecordDetails above. The two literals are
                // independent.
                return ApiCombine("api/resources/v5/client/phoneAuth/details");
            }
        }

        public static string CPhoneGetAuthList
        {
            get
            {
                return ApiCombine("api/resources/v5/client/phoneAuth/bySubUser");
            }
        }

        public static string CPhoneGetAuth
        {
            get
            {
                // Bare phoneAuth path. The other phoneAuth properties each append a segment to it
                // as their own literal, so moving the group means editing every one of them.
                return ApiCombine("api/resources/v5/client/phoneAuth");
            }
        }

        public static string CPhoneSetAuth
        {
            get
            {
                return ApiCombine("api/resources/v5/client/phoneAuth/setAuth");
            }
        }

        public static string CPhoneGetAuthLim
        {
            get
            {
                // getAuth and reGetAuth below differ only by the re prefix in the last segment and
                // share the client/phoneAuth prefix.
                return ApiCombine("api/resources/v5/client/phoneAuth/getAuth");
            }
        }

        public static string CPhoneReGetAuthLim
        {
            get
            {
                return ApiCombine("api/resources/v5/client/phoneAuth/reGetAuth");
            }
        }

        public static string CPhoneUploadAuthState
        {
            get
            {
                // Upload of authorization state sits under v5/detection rather than v5/client,
                // unlike the rest of the phoneAuth group.
                return ApiCombine("api/resources/v5/detection/phoneAuth");
            }
        }

        public static string CPhoneGetBackUpsList
        {
            get
            {
                // The backup list, backup, recovery, recovery status and authorization check all
                // sit under storage/v1/starDisk.
                return ApiCombine("api/storage/v1/starDisk/backup/list");
            }
        }

        public static string CPhoneRecovery
        {
            get
            {
                return ApiCombine("api/storage/v1/starDisk/recovery");
            }
        }

        public static string CPhoneBackUp
        {
            get
            {
                return ApiCombine("api/storage/v1/starDisk/backup");
            }
        }

        public static string CPhoneRecoveryState
        {
            get
            {
                // Recovery status appends /status to CPhoneRecovery's path and is read separately
                // from starting a recovery.
                return ApiCombine("api/storage/v1/starDisk/recovery/status");
            }
        }

        public static string CPhoneHasAuthorization
        {
            get
            {
                return ApiCombine("api/storage/v1/starDisk/hasAuthorization");
            }
        }

        public static string SigninStatus
        {
            get
            {
                // Sign-in status, click and query share activity/v1/sign/move and differ only in
                // their last segment.
                return ApiCombine("api/activity/v1/sign/move/status");
            }
        }

        public static string SigninClick
        {
            get
            {
                return ApiCombine("api/activity/v1/sign/move/click");
            }
        }

        public static string SigninQuery
        {
            get
            {
                return ApiCombine("api/activity/v1/sign/move/query");
            }
        }

        public static string DailyTaskList
        {
            get
            {
                // The daily task list and a single daily task share activity/v1/daily.
                // AddUserTaskDaily further down also sits under this prefix.
                return ApiCombine("api/activity/v1/daily/starNoteList");
            }
        }

        public static string DailyTaskStarGet
        {
            get
            {
                return ApiCombine("api/activity/v1/daily/starNote");
            }
        }

        public static string BannerJumpAddress
        {
            get
            {
                // Resolves under the user module's promote/extension path, separate from the
                // activity promote endpoints.
                return ApiCombine("api/user/promote/extension");
            }
        }

        public static string BannerJumpAddress2
        {
            get
            {
                // An h5 page path rather than an api/ route, yet it is still joined onto
                // ApiServer, so the page resolves on the API host. H5Guide further down follows
                // the same pattern.
                return ApiCombine("h5/microserviceUserH5/vcloud/invite.html");
            }
        }


        #endregion ==========================================


        #region ====================== 活动中心活动 ========================
        /// <summary>
        /// 获取活动信息 
        /// </summary>
        public static string ActivityGetInfos
        {
            get
            {
                // The evant segment is used exactly as written by every activity information
                // endpoint here, including ActivityInformationPraise and InformationGetModule
                // further down.
                return ApiCombine("api/activity/v1/evant/information/get/evant");
            }
        }

        /// <summary>
        /// 活动是否点赞 
        /// </summary>
        public static string ActivityInfoCheck
        {
            get
            {
                // The check and read endpoints share the evant/information prefix with different
                // tails.
                return ApiCombine("api/activity/v1/evant/information/evant/check");
            }
        }

        /// <summary>
        /// 活动已读  
        /// </summary>
        public static string ActivityInfoRead
        {
            get
            {
                return ApiCombine("api/activity/v1/evant/information/read/evant");
            }
        }
        #endregion


        #region ====================== 验证码 ========================

        /// <summary>
        /// 手机验证码 
        /// </summary>
        public static string VCodePhone
        {
            get
            {
                // Sending uses message/v5/phone/send. VCodePhoneCheck uses v1 with a v_code
                // segment, and VCodePhoneCheck2 uses v5 again, so each step must take its own
                // property rather than a path inferred from a neighbour.
                return ApiCombine("api/message/v5/phone/send");
            }
        }
        /// <summary>
        /// 邮箱验证码
        /// </summary>
        public static string VCodeEmail
        {
            get
            {
                // Email codes use the v_code segment for both sending and checking.
                // VCodeEmailCheck swaps send for check.
                return ApiCombine("api/message/v1/email/v_code/send");
            }
        }

        /// <summary>
        /// 验证码校验 
        /// </summary>
        public static string VCodePhoneCheck
        {
            get
            {
                return ApiCombine("api/message/v1/phone/v_code/check");
            }
        }
        public static string UpdateUserPhone //原手机校验
        {
            get
            {
                // Phone update sits under user/v1/client/personalInfo, the same prefix as UserInfo
                // and UpdatePersonalInfo.
                return ApiCombine("api/user/v1/client/personalInfo/updateUserPhone");
            }
        }

        public static string VCodePhoneCheck2 //绑定验证码校验
        {
            get
            {
                // Checking under message/v5/phone/check is a different route from
                // VCodePhoneCheckCode below, which sits under the user module.
                return ApiCombine("api/message/v5/phone/check");
            }
        }
        public static string VCodePhoneCheckCode //绑定验证码校验
        {
            get
            {
                return ApiCombine("api/user/v5/user/checkPhoneCode");
            }
        }

        public static string VCodeBangPhone //边登录 边绑定
        {
            get
            {
                // Ends in pc/second, matching wxLogin's pc/first in the payment region. Both share
                // user/v5/client/Wechat.
                return ApiCombine("api/user/v5/client/Wechat/pc/second");
            }
        }

        /// <summary>
        /// 邮箱验证码校验
        /// </summary>
        public static string VCodeEmailCheck
        {
            get
            {
                return ApiCombine("api/message/v1/email/v_code/check");
            }
        }

        public static string WebHelp
        {
            get
            {
                // Help content is served from the promote path of the activity module, not from
                // the verification modules around it.
                return ApiCombine("api/activity/v1/promote/webHelp");
            }
        }

        #endregion

        #region ====================== 个人信息 ========================
         public static string UserRegistEncryption
        {
            get
            {
                // Registration with encryption uses user/v5/client/register. ActivationUser
                // further down extends the same prefix.
                return ApiCombine("api/user/v5/client/register/encryption");
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public static string UserPasswordNew
        {
            get
            {
                // Changing and checking a password both use user/v5/user. UserPasswordBack below
                // uses the older v1 client path.
                return ApiCombine("api/user/v5/user/changePassword");
            }
        }
        public static string CheckUpdatePsw
        {
            get
            {
                return ApiCombine("api/user/v5/user/checkUpdatePsw");
            }
        }

        /// <summary>
        /// 密码找回
        /// </summary>
        public static string UserPasswordBack
        {
            get
            {
                // The password-back route keeps the underscore in passwd_back.
                // UserPasswordBackEncryption below uses v5 with a different method name.
                return ApiCombine("api/user/v1/client/passwd_back");
            }
        }

        /// <summary>
        /// 三方登录加密密码
        /// </summary>
        public static string UserPasswordThirdPartyEncryption
        {
            get
            {
                // The third-party encrypted password path sits under clientLogin, the same prefix
                // as ThreePartiesLogin and ClientVisitorsToLogin.
                return ApiCombine("api/user/v5/clientLogin/set/EncryptionPassword");
            }
        }

        /// <summary>
        /// 找回密码加密密码
        /// </summary>
        public static string UserPasswordBackEncryption
        {
            get
            {
                return ApiCombine("api/user/v5/user/passwordBackNew");
            }
        }

        /// <summary>
        /// 用户登录 
        /// </summary>
        public static string UserLogin
        {
            get
            {
                // Login sits under user/v1/client/login. RSAPublic, AddActiveRecord and the
                // scan-code login endpoints append further segments to this path.
                return ApiCombine("api/user/v1/client/login");
            }
        }

        public static string UserInfo
        {
            get
            {
                // UserInfo, UpdatePersonalInfo and UpdateUserPhone all share the personalInfo
                // prefix.
                return ApiCombine("api/user/v1/client/personalInfo");
            }
        }
        /// <summary>
        /// 更新个人信息
        /// </summary>
        public static string UpdatePersonalInfo
        {
            get
            {
                return ApiCombine("api/user/v1/client/personalInfo/updatePersonalInfo");
            }
        }

        /// <summary>
        /// 用户通知 
        /// </summary>
        public static string UserNotify
        {
            get
            {
                // The notify endpoint extends the email v_code check path, so it resolves under
                // the message module.
                return ApiCombine("api/message/v1/email/v_code/check/clientNotify");
            }
        }

        /// <summary>
        /// 获取用户头像 
        /// </summary>
        public static string UserHeadImgGet
        {
            get
            {
                // Head-image fetch and upload share user/v5/user. Headphoto further down uses a
                // separate v1 head/img/im route.
                return ApiCombine("api/user/v5/user/getHeadPortrait");
            }
        }

        /// <summary>
        /// 上传用户头像 
        /// </summary>
        public static string UserHeadImgUpload
        {
            get
            {
                return ApiCombine("api/user/v5/user/headPortrait/upload");
            }
        }
        #endregion

        #region ====================== 公告 ========================
        /// <summary>
        /// 获取公告通知数目 
        /// </summary>
        public static string AnnounceCountpc
        {
            get
            {
                // Announcement count, publish, detail and softDel share activity/v1/announce.
                // NoticeAllRead further down adds all/read.
                return ApiCombine("api/activity/v1/announce/count/pc");
            }
        }

        /// <summary>
        /// 获取公告列表 
        /// </summary>
        public static string AnnouncePublish
        {
            get
            {
                return ApiCombine("api/activity/v1/announce/publish");
            }
        }

        /// <summary>
        /// 查看公告详情 
        /// </summary>
        public static string AnnounceDetail
        {
            get
            {
                return ApiCombine("api/activity/v1/announce/detail");
            }
        }

        /// <summary>
        /// 公告删除 
        /// </summary>
        public static string AnnounceSoftDel
        {
            get
            {
                return ApiCombine("api/activity/v1/announce/softDel");
            }
        }

        #endregion

        #region ====================== 消息 ========================

        /// <summary>
        /// 通知消息列表 
        /// </summary>
        public static string NoticeMessageAll
        {
            get
            {
                // Notice list, delete, read and unread total share message/v1/message/notice.
                // MessageAllRead and GetNoticePopUpPush further down extend it.
                return ApiCombine("api/message/v1/message/notice/all");
            }
        }

        /// <summary>
        /// 通知消息删除
        /// </summary>
        public static string NoticeMessageDel
        {
            get
            {
                // Ends in deleteList, while NoticeMessageSoftDel below ends in delete. They are
                // different URLs.
                return ApiCombine("api/message/v1/message/notice/deleteList");
            }
        }

        public static string CustomerInfo
        {
            get
            {
                // Sits in the message region but resolves under the public module's custom path,
                // next to CPhoneCusUrl and GetSlogan.
                return ApiCombine("api/public/v1/custom/info");
            }
        }

        public static string NoticeMessageSoftDel
        {
            get
            {
                return ApiCombine("api/message/v1/message/notice/delete");
            }
        }

        /// <summary>
        /// 已读通知 
        /// </summary>
        public static string NoticeMessageAlreadyRead
        {
            get
            {
                return ApiCombine("api/message/v1/message/notice/read");
            }
        }

        /// <summary>
        /// 通知消息未读数量 
        /// </summary>
        public static string NoticeMessageGetUnread
        {
            get
            {
                // The unread total is a separate request from the list and ends in unread/total.
                return ApiCombine("api/message/v1/message/notice/unread/total");
            }
        }


        #endregion

        #region ====================== 支付 ========================

        /// <summary>
        /// 微信支付 
        /// </summary>
        public static string MoneyWechatPay
        {
            get
            {
                // Same URL as CPhoneWeChatPay. Either property can be read, but each literal must
                // be edited on its own.
                return ApiCombine("api/pay/v1/wxpay/pc/spend");
            }
        }

        /// <summary>
        /// 支付宝支付
        /// </summary>
        public static string MoneyAlipayPay
        {
            get
            {
                return ApiCombine("api/pay/v1/alipay/pc/spend");
            }
        }

        /// <summary>
        /// 支付结果轮询接口 
        /// </summary>
        public static string MoneyOrderResult
        {
            get
            {
                // The pay-module result route, distinct from CPhoneGetPayResult, which uses the
                // user module.
                return ApiCombine("api/pay/v1/order/result");
            }
        }

        /// <summary>
        /// 根据订单编号获取订单信息
        /// </summary>
        public static string GetOrderInfoByOrderNum
        {
            get
            {
                // Extends the order/info path that CPhoneOrderList and DelOrder return.
                return ApiCombine("api/pay/v1/order/info/getOrderInfoByOrderNum");
            }
        }

        /// <summary>
        /// 获取用户星币信息 
        /// </summary>
        public static string StarcoinCount
        {
            get
            {
                // The balance read uses pay/v5/starCoins. Record and set-meal queries use
                // pay/v1/starCoins/info.
                return ApiCombine("api/pay/v5/starCoins");
            }
        }

        /// <summary>
        /// 星币充值 
        /// </summary>
        public static string StarcoinBuy2InfoList
        {
            get
            {
                return ApiCombine("api/pay/v1/starCoins/info/selectStarCoinsSetMeal");
            }
        }

        public static string StarcoinRecord5_1
        {
            get
            {
                // Purchase, earned and used record queries each end in page, in the starCoins/info
                // path family.
                return ApiCombine("api/pay/v1/starCoins/info/selectStarCoinsBuyRecode/page");
            }
        }


        public static string StarcoinRecordGet_1
        {
            get
            {
                return ApiCombine("api/pay/v1/starCoins/info/get/coin/page");
            }
        }

        public static string StarcoinRecordUse_1
        {
            get
            {
                return ApiCombine("api/pay/v1/starCoins/info/use/coin/page");
            }
        }

        public static string StarcoinRecordDelete
        {
            get
            {
                // Deleting a coin record and deleting a purchase record are separate routes under
                // starCoins/info/delete.
                return ApiCombine("api/pay/v1/starCoins/info/delete/coin");
            }
        }

        public static string StarcoinRecordBuyDelete
        {
            get
            {
                return ApiCombine("api/pay/v1/starCoins/info/delete/starCoins/buyRecord");
            }
        }

        /// <summary>
        /// 第三方登录 
        /// </summary>
        public static string ThreePartiesLogin
        {
            get
            {
                // Third-party login sits under user/v5/clientLogin, separate from the Wechat and
                // QQ page routes below.
                return ApiCombine("api/user/v5/clientLogin/thirdParty/login");
            }
        }

        public static string wxLogin
        {
            get
            {
                // First step of the pc login pair. VCodeBangPhone holds the matching pc/second
                // path.
                return ApiCombine("api/user/v5/client/Wechat/pc/first");
            }
        }

        public static string wxLoginPage
        {
            get
            {
                return ApiCombine("api/user/v5/client/Wechat/wxLoginPage");
            }
        }

        public static string WxjianT
        {
            get
            {
                // The Wechat getInfoJson route uses v5, while the QQ one below uses v1. Both end
                // in getInfoJson.
                return ApiCombine("api/user/v5/client/Wechat/getInfoJson");
            }
        }

        public static string QQjianT
        {
            get
            {
                return ApiCombine("api/user/v1/client/QQ/getInfoJson");
            }
        }

        public static string QQLoginPage
        {
            get
            {
                // QQ login page and info sit under user/v1/client/QQ.
                return ApiCombine("api/user/v1/client/QQ/qqLoginPage");
            }
        }

        #endregion
        public static string GetCloudServerPath(string url)
        {
            return ApiCombine("http://" + V.User.nextCloudIp + "/", url);
        }

        #region ====================== 云盘 ========================
        public static string GetCloundList
        {
            get
            {
                // Every property in this region rebuilds its http base from nextCloudIp on each
                // read, so a changed address takes effect immediately. The scheme is always http.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/list");
            }
        }

        public static string SearchCloundFile
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/search");
            }
        }


        public static string CloundDirectory
        {
            get
            {
                // Directory and file-operation calls use the ocs/v2.php/v1 path. List and search
                // above use ocs/v2.php/v2.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/directory");
            }
        }


        public static string CloundFile
        {
            get
            {
                // This base ends at files, with no user or file segment. DownCloundFile,
                // UploadCloundFile and ImUploadFile return exactly the same URL as separate
                // literals.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");
            }
        }


        public static string DeleteCloundFile
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/delete");
            }
        }

        public static string ModifyCloundFile
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/rename");
            }
        }

        public static string GetDiskVolume
        {
            get
            {
                // The volume query uses ocs/v1.php, unlike the v2.php paths around it.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v1.php/cloud/user");
            }
        }

        public static string GetTest
        {
            get
            {
                // Points at a standalone php script under the nextcloud path, not an ocs route.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/test.php");
            }
        }

        public static string CloundFileOCC
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/occ");
            }
        }

        public static string MoveCloundFile
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v1/files/move");
            }
        }



        public static string DownCloundFile
        {
            get
            {
                // Same URL as CloundFile and UploadCloundFile. Changing any one of them leaves the
                // others unchanged.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");
            }
        }

        public static string UploadCloundFile
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");
            }

        }

        public static string CloundUploadFile
        {
            get
            {
                // Upload through an apps/rcapi ajax script under index.php, a different route from
                // the dav base used by UploadCloundFile.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/index.php/apps/rcapi/ajax/upload.php");
            }
        }

        public static string DiskActivity
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/activity");
            }
        }

        public static string DiskLastRecord
        {
            get
            {
                // Same URL as AddDiskRecord below. Reading and adding the record share one path.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/open/record");
            }
        }

        public static string AddDiskRecord
        {
            get
            {
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/open/record");
            }
        }


        public static string StarDiskGetBuyRbdDetails
        {
            get
            {
                // The star-disk rule endpoints return to ApiServer under user/v1/client, unlike
                // the nextCloudIp ones above.
                return ApiCombine("api/user/v1/client/starDiskRule/getBuyRbdDetails");
            }
        }

        public static string StarDiskGetDetails
        {
            get
            {
                return ApiCombine("api/user/v1/client/starDiskRule");
            }
        }

        public static string StarDiskRenewDiskRule
        {
            get
            {
                return ApiCombine("api/user/v1/client/renewDiskRule");
            }
        }

        public static string DiskCapacityPcBuyList
        {
            get
            {
                // Same URL as CPhoneDiskSpaceDetails below. Both are independent literals.
                return ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudCapacityPcBuyList");
            }
        }

        /// <summary>
        /// 个人账户-统计-云机本月用量
        /// </summary>
        public static string CPhoneDiskSpaceDetails
        {
            get
            {
                // Returns the same path as DiskCapacityPcBuyList above.
                return ApiCombine("api/user/v2/cloudDiskClient/info/findUserCloudCapacityPcBuyList");
            }
        }

        /// <summary>
        /// 个人账户-统计-网盘本月用量
        /// </summary>
        public static string CPhoneDiskDetails
        {
            get
            {
                // Uses the public module's v2 cloudDiskClient/info, a different module from the
                // user module used above.
                return ApiCombine("api/public/v2/cloudDiskClient/info/findUserCloudCapacityDetails");
            }
        }

        /// <summary>
        /// 个人账户-统计-本月用量
        /// </summary>
        public static string CPhoneDiskVolum
        {
            get
            {
                // Monthly usage sits under public/v2/cloudMeal/info, separate from the
                // cloudDiskClient routes above.
                return ApiCombine("api/public/v2/cloudMeal/info/findUserCloudCapacity");
            }
        }

        #endregion



        #region ========================= 区域切换 ==========================


        /// <summary>
        /// 查询当前用户切换区域列表以及当前区域
        /// </summary>
        public static string GetSite
        {
            get
            {
                // Current-area and all-area lookups share user/v1/site/switch/get. Cancel uses
                // cancel/switch under the same prefix.
                return ApiCombine("api/user/v1/site/switch/get/area");
            }
        }


        public static string GetAllSite
        {
            get
            {
                return ApiCombine("api/user/v1/site/switch/get/allArea");
            }
        }

        /// <summary>
        /// 取消切换
        /// </summary>
        public static string CancelSwitchSite
        {
            get
            {
                return ApiCombine("api/user/v1/site/switch/cancel/switch");
            }
        }



        #region ======================== 区域操作(卡实例区域操作) ========================


        public static string GetAreaSiteList
        {
            get
            {
                // Card-instance area operations use the storage module's site/switch, not the user
                // module used by the region above.
                return ApiCombine("api/storage/v1/site/switch/area/list");
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public static string AreaSiteSwitchStart
        {
            get
            {
                // Start, suspend and delete all share storage/v1/site/switch and differ only in
                // their last segment.
                return ApiCombine("api/storage/v1/site/switch/start");
                
            }
        }

        /// <summary>
        /// 暂停切换云机
        /// </summary>
        public static string AreaSiteSwitchSuspend
        {
            get
            {
                return ApiCombine("api/storage/v1/site/switch/suspend");
            }
        }

        /// <summary>
        /// 暂停切换删除云机
        /// </summary>
        public static string AreaSiteSwitchSuspenddel
        {
            get
            {
                return ApiCombine("api/storage/v1/site/switch/delete");
            }
        }
        #endregion




        #endregion ==================== 区域切换区域结束 ===============================

        /// <summary>
        /// 刷新
        /// </summary>
        public static string Getrefresh
        {
            get
            {
                // Same URL as CPhoneRefresh. Each literal stands alone.
                return ApiCombine("api/wsi/v1/config/refresh");
            }
        }
        /// <summary>
        /// 是否已读
        /// </summary>
        public static string GetreadImg
        {
            get
            {
                // The read-state check sits under the same wsi config prefix as refresh.
                return ApiCombine("api/wsi/v1/config/readImg");
            }
        }

        /// <summary>
        /// 老的断点续传 paas服务器上
        /// </summary>
        public static string DuanDianXuchuan  //断点续传接口
        {
            get
            {
                // Resolves on ApiServer under the cloud/card/file path. DuanDianXuchuan2 near the
                // top resolves on FileServer instead.
                return ApiCombine("api/resources/resources/cloud/card/file/break/upload"); 
            }
        }


        /// <summary>
        /// 手机向服务器上传文件
        /// </summary>
        public static string UploadFileRecords //上传文件之后记录
        {
            get
            {
                // Shares the cloud/user/file prefix with GetPhoneFileRecords and
                // DeleteFileRecords.
                return ApiCombine("api/resources/resources/cloud/user/file/uploadFileRecords"); 
            }
        }

        public static string DuanDianXuchuanGetsize //小文件传大小
        {
            get
            {
                // The size query sits under wsi/v1/android. CloudPhoneUploadFile further down uses
                // wsi/v1/android/break/upload.
                return ApiCombine("api/wsi/v1/android/get/size");
            }
        }

        public static string AllFriendInfo //消息记录
        {
            get
            {
                // Message-record endpoints sit under push/v5/msg. Friend endpoints below sit under
                // push/v5/friend.
                return ApiCombine("api/push/v5/msg/info");
            }
        }

        public static string delFriendRecodeById //消息记录删除
        {
            get
            {
                return ApiCombine("api/push/v5/msg/delFriendRecodeById");
            }
        }

        public static string findUserMsgById
        {
            get
            {
                // findUserMsgALLById ends in findUserAllMsgById with different letter case from
                // the property name. The literal decides the URL.
                return ApiCombine("api/push/v5/msg/findUserMsgById");
            }
        }
        public static string findUserMsgALLById
        {
            get
            {
                return ApiCombine("api/push/v5/msg/findUserAllMsgById");
            }
        }
        public static string findUserMailList
        {
            get
            {
                // The friend list, new friends, details and lookup endpoints each append one
                // method name to push/v5/friend.
                return ApiCombine("api/push/v5/friend/findUserMailList");
            }
        }
        public static string findNewFriends
        {
            get
            {
                return ApiCombine("api/push/v5/friend/findNewFriends");
            }
        }
        public static string findFriendDetails
        {
            get
            {
                return ApiCombine("api/push/v5/friend/findFriendDetails");
            }
        }
        public static string delFriend
        {
            get
            {
                // Deleting a friend and deleting a friend record are different routes.
                // delFriendRecodeById above uses the msg prefix instead.
                return ApiCombine("api/push/v5/friend/delFriend");
            }
        }
        public static string delFriendRecode
        {
            get
            {
                return ApiCombine("api/push/v5/friend/delFriendRecode");
            }
        }
        public static string findPhoneFriend
        {
            get
            {
                return ApiCombine("api/push/v5/friend/findPhoneFriend"); 
            }
        }

        public static string findFriendByPhone
        {
            get
            {
                return ApiCombine("api/push/v5/friend/findFriendByPhone"); 
            }
        }

        public static string addFriend
        {
            get
            {
                // addFriend, applyAddFriend and agreeFriendApply are three separate methods under
                // the same friend prefix.
                return ApiCombine("api/push/v5/friend/addFriend"); 
            }
        }

        public static string sendStarCoins
        {
            get
            {
                // Sending star coins goes through the push msg module, not the pay module that
                // handles star-coin purchases.
                return ApiCombine("api/push/v5/msg/sendStarCoins"); 
            }
        }

        public static string applyAddFriend
        {
            get
            {
                return ApiCombine("api/push/v5/friend/applyAddFriend");
            }
        }

        public static string agreeFriendApply
        {
            get
            {
                return ApiCombine("api/push/v5/friend/agreeFriendApply");
            }
        }

        public static string delMsgByIds
        {
            get
            {
                return ApiCombine("api/push/v5/msg/delMsgByIds");
            }
        }

        public static string delJlu
        {
            get
            {
                // Deletes under cloud/card/file. DeleteFileRecords below deletes under
                // cloud/user/file.
                return ApiCombine("api/resources/resources/cloud/card/file/del"); 
            }
        }

        public static string DeleteFileRecords
        {
            get
            {
                return ApiCombine("api/resources/resources/cloud/user/file/deleteFileRecords");
            }
        }

        public static string GetFilePushRecord //文件接受信息
        {
            get
            {
                return ApiCombine("api/resources/resources/cloud/user/file/getFilePushRecord");
            }
        }

        public static string CardPushFile //上传文件 到云机
        {
            get
            {
                // The batch variant below appends /batch to this exact path.
                return ApiCombine("api/resources/resources/cloud/user/file/cardPushFile");
            }
        }

        public static string CardPushFileBatch
        {
            get
            {
                return ApiCombine("api/resources/resources/cloud/user/file/cardPushFile/batch");
            }
        }

        public static string findWhetherFriend
        { 
            get
            {
                return ApiCombine("api/push/v5/friend/findWhetherFriend"); 
            } 
        }

        /// <summary>
        /// 旧的im文件上传
        /// </summary>
        public static string uploadLocal  //小文件上传
        {
            get
            {
                // The older im upload and download use push/v3/file. cloudFileUpload and
                // saveFileReachCloud share that prefix.
                return ApiCombine("api/push/v3/file/uploadLocal");
            }
        }

        /// <summary>
        /// 旧的im文件下载
        /// </summary>
        public static string downloadLocalFile   //小文件下载
        {
            get
            {
                // The literal ends in downloadLocalFileByte, which is longer than the property
                // name suggests.
                return ApiCombine("api/push/v3/file/downloadLocalFileByte");
            }
        }

        public static string cloudFileUpload  //大文件上传
        {
            get
            {
                return ApiCombine("api/push/v3/file/cloudFileUpload");
            }
        }

        public static string saveFileReachCloud
        {
            get
            {
                return ApiCombine("api/push/v3/file/saveFileReachCloud");
            }
        }

        public static string oneKeyRead
        {
            get
            {
                // Marks all messages read under push/v5/msg. findMsgAndNewFriendCount reads counts
                // from the same prefix.
                return ApiCombine("api/push/v5/msg/oneKeyRead");
            }
        }
        

        public static string findMsgAndNewFriendCount //散下来用户新朋友数量
        {
            get
            {
                // The literal's method is findMsgCountAndNewFriendCount, which differs in word
                // order from the property name.
                return ApiCombine("api/push/v5/msg/findMsgCountAndNewFriendCount");
            }
        }

        public static string selectFriendListByName
        {
            get
            {
                return ApiCombine("api/push/v5/friend/selectFriendListByName");
            }
        }

        public static string GetFileList
        {
            get
            {
                // The im file list resolves on the nextCloudIp base, unlike the other IM endpoints
                // in this stretch, which use ApiServer.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/im/list");
            }
        }

        public static string Headphoto
        {
            get
            {
                // The im head image uses user/v1/client/head/img/im, separate from
                // UserHeadImgGet's v5 path.
                return ApiCombine("api/user/v1/client/head/img/im"); 
            }
        }

        public static string photo
        {
            get
            {
                // Same previewPicture tail as FileServerPreview, but under api/push/v3 on
                // ApiServer instead of file-center on FileServer.
                return ApiCombine("api/push/v3/file/previewPicture"); 
            }
        }


 
        /// <summary>
        /// 获取IM宣传链接
        /// </summary>
        public static string getImPromoteUrl
        {
            get
            {
                return ApiCombine("api/activity/v1/promote/getImPromoteUrl"); 
            }
        }

        /// <summary>
        /// 修改备注请求接口
        /// </summary>
        public static string updateRemark
        {
            get
            {
                return ApiCombine("api/push/v5/friend/updateRemark"); 
            }
        }

        /// <summary>
        /// IM获取网盘空间  
        /// </summary>
        public static string selectCloudDiskSpace
        {
            get
            {
                // Reads disk space from the public module on ApiServer, while ImUploadFile below
                // resolves on the nextCloudIp base.
                return ApiCombine("api/public/v2/cloudDiskClient/info/selectCloudDiskSpace"); 
            }
        }

        /// <summary>
        /// 调用网盘接口获取使用情况（处理前已经请求server获取到token和user）
        /// </summary>
        public static string ImUploadFile
        {
            get
            {
                // Same URL as CloundFile, DownCloundFile and UploadCloundFile.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/remote.php/dav/files");
            }
        }


        public static string getEffectiveCoupon
        {
            get
            {
                // Effective and invalid coupon lists sit under user/v3/invitation/client.
                // getAllCoupon and getUserCouponSort sit under pay/v3.
                return ApiCombine("api/user/v3/invitation/client/getEffectiveCoupon");
            }
        }

        /// <summary>
        /// 获取无效优惠券列表
        /// </summary>
        public static string getInvalidCoupon
        {
            get
            {
                return ApiCombine("api/user/v3/invitation/client/getInvalidCoupon");
            }
        }

        /// <summary>
        /// 获取优惠券
        /// </summary>
        public static string getAllCoupon
        {
            get
            {
                return ApiCombine("api/pay/v3/invitation/client/getNewCoupon");
            }
        }

        /// <summary>
        /// 优惠券匹配套餐
        /// </summary>
        public static string getCoupon
        {
            get
            {
                // Package matching uses the older user/v1/client/coupon path, distinct from the v3
                // invitation routes.
                return ApiCombine("api/user/v1/client/coupon");
            }
        }

        /// <summary>
        /// 优惠券排序
        /// </summary>
        public static string getUserCouponSort
        {
            get
            {
                return ApiCombine("api/pay/v3/invitation/client/getNewUserCouponSort");
            }
        }


        /// <summary>
        /// 优惠券转星币兑换
        /// </summary>
        public static string ExchangeActivationCode
        {
            get
            {
                // BatchExchangeActivationCode further down uses the same activation prefix with a
                // batch method.
                return ApiCombine("api/pay/v1/activation/exchangeActivationCode");
            }
        }

        /// <summary>
        /// 云机的同步
        /// </summary>
        public static string CloudPhoneAddSyncConfig
        {
            get
            {
                // Sync configuration sits under push/v3/sync, separate from the other cloud-phone
                // routes.
                return ApiCombine("api/push/v3/sync/addSyncConfig");
            }
        }

        public static string CloudPhoneUploadFile
        {
            get
            {
                // Chunked upload under wsi/v1/android/break. DuanDianXuchuanGetsize reads the size
                // from the same android prefix.
                return ApiCombine("api/wsi/v1/android/break/upload");
            }
        }


        /// <summary>
        /// 账户注销
        /// </summary>
        public static string ApplyLogoutUser
        {
            get
            {
                // Account cancellation uses user/logout with no version segment.
                return ApiCombine("api/user/logout/applyLogoutUser");
            }
        }

        /// <summary>
        /// 获取云机剩余空间
        /// </summary>
        public static string CloudPhoneLeftSpace
        {
            get
            {
                // Remaining space sits under cloud/card/file. GetFileSpaceSize further down sits
                // under cloud/user/file.
                return ApiCombine("api/resources/resources/cloud/card/file/space");
            }
        }
        /// <summary>
        /// 获取user_star_note 的数组
        /// </summary>
        public static string GetUserStarNote
        {
            get
            {
                return ApiCombine("api/push/v5/give/starNote/getUserStarNote");
            }
        }
        /// <summary>
        /// 系统配置
        /// </summary>
        public static string SystemConfigSwitch
        {
            get
            {
                // The system switch uses public/v4/system/config. IMSwitch and Feedbacktype use
                // public/config with no version segment.
                return ApiCombine("api/public/v4/system/config/switch");
            }
        }
        /// <summary>
        /// IM开关
        /// </summary>
        public static string IMSwitch
        {
            get
            {
                return ApiCombine("api/public/config/switchControl");
            }
        }

        /// <summary>
        /// 包下载完成行为日志上报接口
        /// </summary>
        public static string UserAddBehaviorInfo
        {
            get
            {
                return ApiCombine("api/user/v1/designjet/user/addBehaviorInfo");
            }
        }
        /// <summary>
        /// 数据上报
        /// </summary>
        public static string DataReporting
        {
            get
            {
                // Data reports go to public/v4/access/user. PayPageReport ends in statistics under
                // the same prefix.
                return ApiCombine("api/public/v4/access/user/burialSiteLog");
            }
        }

        /// <summary>
        /// 获取服务器IP  cp 主用
        /// </summary>
        public static string ServiceIP
        {
            get
            {
                // The service IP lookup is an ordinary ApiCombine endpoint; its result does not
                // feed IPServer, which is derived only from ApiServer.
                return ApiCombine("api/public/v1/mappingInfo/service/ip");
            }
        }
        /// <summary>
        /// 意见反馈
        /// </summary>
        public static string FeedBack
        {
            get
            {
                // Feedback is posted to ApiServer, while FeedBackDelImg removes images on
                // FileServer.
                return ApiCombine("api/public/v4/problem/feedback");
            }
        }

        /// <summary>
        /// 反馈开关
        /// </summary>
        public static string Feedbacktype
        {
            get
            {
                return ApiCombine("api/public/config/switch/getValue/toJSONObject");
            }
        }

        /// <summary>
        /// 数据上报
        /// </summary>
        public static string PayPageReport
        {
            get
            {
                return ApiCombine("api/public/v4/access/user/statistics");
            }
        }

        /// <summary>
        /// 协议接口
        /// </summary>
        public static string Agreement
        {
            get
            {
                return ApiCombine("api/public/v4/agreement/content");
            }
        }
        /// <summary>
        /// RSA加密
        /// </summary>
        public static string RSAPublic
        {
            get
            {
                // The public-key fetch extends the v1 client login path.
                return ApiCombine("api/user/v1/client/login/getPbKey");
            }
        }

        /// <summary>
        /// 获取广告图
        /// </summary>
        public static string GetSlogan
        {
            get
            {
                return ApiCombine("api/public/v1/custom/getSlogan");
            }
        }

        public static string GetAdInfoByAdPlace
        {
            get
            {
                // Ad placement lookup uses public/v5/advertising, a different module path from
                // GetSlogan.
                return ApiCombine("api/public/v5/advertising/getAdInfoByAdPlace");
            }
        }

        /// <summary>
        /// p2p上报链接日志
        /// </summary>
        public static string NetworkQuality
        {
            get
            {
                // Network quality logs go to resources/v5/networkQuality, not to the public
                // logging routes.
                return ApiCombine("api/resources/v5/networkQuality/addNetworkQualityLog");
            }
        }

        public static string RefreshList
        {
            get
            {
                // Extends the wsi config prefix with refreshList.
                return ApiCombine("api/wsi/v1/config/refreshList");
            }
        }

        #region  ================IM接口======================
        /// <summary>
        /// IM网盘 文件分享 
        /// </summary>
        public static string Redbotlist
        {
            get
            {
                // The IM share list resolves on the nextCloudIp base and, like the rest of that
                // group, always uses http.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/redbotlist");
            }

        }

        /// <summary>
        /// IM网盘 文件分享 
        /// </summary>
        public static string Redbotclear
        {
            get
            {
                // Same URL as Botclear below. The two literals are maintained separately.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/redbotclear");
            }

        }



        public static string Botclear
        {
            get
            {
                // Returns exactly the Redbotclear URL.
                return ApiCombine($"http://{V.User.nextCloudIp}/", "nextcloud/ocs/v2.php/v2/files/redbotclear");
            }
        }

        #endregion ============================db



        #region 收银台


        /// <summary>
        /// 根据订单编号取消订单
        /// </summary>
        public static string CancelOrder
        {
            get
            {
                // Ends in cancelOrder. CancelOrderHandle below ends in cancelOrderHandle, and both
                // extend order/info under pay/v1.
                return ApiCombine("api/pay/v1/order/info/cancelOrder");
            }
        }


        /// <summary>
        /// 取消订单
        /// </summary>
        public static string CancelOrderHandle
        {
            get
            {
                return ApiCombine("api/pay/v1/order/info/cancelOrderHandle");
            }
        }

        /// <summary>
        /// 获取系统时间
        /// </summary>
        public static string GetSystemTime
        {
            get
            {
                // Time under public/v1/order. GetServerSystemTime further down reads it under
                // pay/v1/order, a different URL.
                return ApiCombine("api/public/v1/order/getSystemTime");
            }
        }


        #endregion

        /// <summary>
        /// 个人账户-查询计费方式套餐列表 pc端
        /// </summary>
        public static string GetComputerMeal
        {
            get
            {
                // The computer meal, config and region queries share user/v2/meal/info.
                return ApiCombine("api/user/v2/meal/info/computerMeal");
            }
        }

        /// <summary>
        /// 个人账户-查询计费方式套餐配置
        /// </summary>
        public static string GetComputerConfig
        {
            get
            {
                return ApiCombine("api/user/v2/meal/info/computerConfig");
            }
        }

        /// <summary>
        /// 个人账户-查询计费方式套餐区域列，以及当前区域
        /// </summary>
        public static string GetComputerRegion
        {
            get
            {
                return ApiCombine("api/user/v2/meal/info/computerRegion");
            }
        }

        /// <summary>
        /// 获取计费方式的订单详情
        /// </summary>
        public static string GetComputerOrderDetils
        {
            get
            {
                // Computer order details use user/v1/order/info/computer under the user module,
                // not the pay module used for most orders.
                return ApiCombine("api/user/v1/order/info/computer");
            }
        }

        /// <summary>
        /// 获取计费方式的云电脑列表
        /// </summary>
        public static string GetComputerList
        {
            get
            {
                // The list, rename, delete and cost endpoints share user/v1/usercomputer.
                return ApiCombine("api/user/v1/usercomputer/getAppUserComputerList");
            }
        }

        /// <summary>
        /// 修改云电脑名称
        /// </summary>
        public static string UpdateComputerName
        {
            get
            {
                return ApiCombine("api/user/v1/usercomputer/updateDesktopName");
            }
        }


        /// <summary>
        /// 删除云电脑信息
        /// </summary>
        public static string DeleteComputer
        {
            get
            {
                return ApiCombine("api/user/v1/usercomputer/deletePlanComputer");
            }
        }

        /// <summary>
        /// 购买云电脑(计费方式)
        /// </summary>
        public static string CreatePlanComputer
        {
            get
            {
                // Plan purchase and plan-time renewal below share user/v1/computerplan.
                return ApiCombine("api/user/v1/computerplan/createPlanComputer");
            }
        }

        /// <summary>
        /// 获取比特桌面连接参数
        /// </summary>
        public static string GetDesktopConnectionParam
        {
            get
            {
                // Connection parameters and desktop operations share user/v1/operationqjy.
                return ApiCombine("api/user/v1/operationqjy/desktopconnection");
            }
        }

        /// <summary>
        /// 云电脑操作(关机，重启，重置)
        /// </summary>
        public static string OperationDesktop
        {
            get
            {
                return ApiCombine("api/user/v1/operationqjy/operationdesktop");
            }
        }

        /// <summary>
        /// 获取云电脑计费方式下预计费用(使用开始到结束的用量)
        /// </summary>
        public static string GetComputerUseCost
        {
            get
            {
                return ApiCombine("api/user/v1/usercomputer/getComputerUseCost");
            }
        }

        /// <summary>
        /// 继续使用计费方式的云电脑
        /// </summary>
        public static string CreateOrderPlantime
        {
            get
            {
                return ApiCombine("api/user/v1/computerplan/createOrderPlantime");
            }
        }

        /// <summary>
        /// 公告消息 全部已读
        /// </summary>
        public static string NoticeAllRead
        {
            get
            {
                // All-read for announcements uses the activity module. MessageAllRead below uses
                // the message module's notice path.
                return ApiCombine("api/activity/v1/announce/all/read");
            }
        }

        /// <summary>
        /// 通知消息全部已读
        /// </summary>
        public static string MessageAllRead
        {
            get
            {
                return ApiCombine("api/message/v1/message/notice/readAll");
            }
        }

        public static string DelOrder
        {
            get
            {
                // Same URL as CPhoneOrderList. Both literals must be edited separately.
                return ApiCombine("api/pay/v1/order/info");
            }
        }


        public static string Freetrial
        {
            get
            {
                // The four free-trial endpoints share resources/v4/freetrial and differ in their
                // middle and last segments.
                return ApiCombine("api/resources/v4/freetrial/query/qualification");
            }
        }

        public static string FreetrialGain
        {
            get
            {
                return ApiCombine("api/resources/v4/freetrial/gain/qualification");
            }
        }

        public static string AllocationCard
        {
            get
            {
                return ApiCombine("api/resources/v4/freetrial/allocationCard/qualification");
            }
        }

        public static string CancelfreeTrial
        {
            get
            {
                return ApiCombine("api/resources/v4/freetrial/cancel/freeTrial");
            }
        }
        public static string ReceiveStarCoin
        {
            get
            {
                // Star-coin receiving sits under activity/v5/giveNoteRecord, separate from the
                // push msg sendStarCoins route.
                return ApiCombine("api/activity/v5/giveNoteRecord/receiveStarCoin");
            }
        }

        public static string ReceiveAuthPhone
        {
            get
            {
                return ApiCombine("api/resources/v5/client/phoneAuth/receiveAuthPhone");
            }
        }

        public static string ChangePhone
        {
            get
            {
                // Phone change goes through resources/v1/cardStatus, the same prefix as
                // GetUserCardStatusList.
                return ApiCombine("api/resources/v1/cardStatus/change/mobilephone");
            }
        }

        public static string RbdGetTaskCount
        {
            get
            {
                // Task count, location count, task time, add task, record info and LogoutMove all
                // share storage/v1/rbdMove.
                return ApiCombine("api/storage/v1/rbdMove/getTaskCount");
            }
        }

        public static string RbdGetLocationCount
        {
            get
            {
                return ApiCombine("api/storage/v1/rbdMove/getLocationCount");
            }
        }

        public static string RbdGetTaskTime
        {
            get
            {
                return ApiCombine("api/storage/v1/rbdMove/getTaskTime");
            }
        }

        public static string RbdAddTask
        {
            get
            {
                return ApiCombine("api/storage/v1/rbdMove/addTask");
            }
        }

        public static string RbdMoveRecordInfo
        {
            get
            {
                return ApiCombine("api/storage/v1/rbdMove/rbdMoveRecordInfo");
            }
        }

        public static string QryAddedService
        {
            get
            {
                // Added-service queries and app variants share pay/v4/addedServiceClient.
                return ApiCombine("api/pay/v4/addedServiceClient/qryAddedService");
            }
        }

        public static string QryAddedServiceCount
        {
            get
            {
                return ApiCombine("api/pay/v4/addedServiceClient/qryAddedServiceCount");
            }
        }

        public static string QryAddedServiceMeal
        {
            get
            {
                return ApiCombine("api/pay/v4/addedServiceClient/qryAddedServiceMeal");
            }
        }

        public static string AddUserTaskDaily
        {
            get
            {
                return ApiCombine("api/activity/v1/daily/addUserTaskDaily");
            }
        }

        public static string QryDegreeOrder
        {
            get
            {
                return ApiCombine("api/pay/v1/order/info/qryDegreeOrder");
            }
        }

        public static string QrySellCoupon
        {
            get
            {
                // Sell coupons use pay/v4/coupon, not the invitation coupon paths.
                return ApiCombine("api/pay/v4/coupon/qrySellCoupon");
            }
        }

        public static string ReportedUserApk
        {
            get
            {
                // Apk reports go through push/v3/file, the same prefix as the older im file
                // endpoints.
                return ApiCombine("api/push/v3/file/reportedUserApk");
            }
        }

        public static string LogoutMove
        {
            get
            {
                return ApiCombine("api/storage/v1/rbdMove/logoutMove");
            }
        }

        public static string UpdateNewFriendInfo
        {
            get
            {
                return ApiCombine("api/push/v5/msg/updateNewFriendInfo");
            }
        }

        public static string GetServerSystemTime
        {
            get
            {
                // Pay-module system time, distinct from GetSystemTime's public path.
                return ApiCombine("api/pay/v1/order/getSystemTime");
            }
        }

        public static string AddChannelAppInstalls
        {
            get
            {
                return ApiCombine("api/public/v1/ditchClient/addChannelAppInstalls");
            }
        }

        public static string VirtualWifiSave
        {
            get
            {
                // Virtual wifi saving sits under resources/v4.
                return ApiCombine("api/resources/v4/virtualWifi/save");
            }
        }

        public static string AppAddedServicePage
        {
            get
            {
                return ApiCombine("api/pay/v4/addedServiceClient/appAddedServicePage");
            }
        }

        public static string AppDelAddedService
        {
            get
            {
                return ApiCombine("api/pay/v4/addedServiceClient/appDelAddedService");
            }
        }

        public static string ActivationUser
        {
            get
            {
                return ApiCombine("api/user/v5/client/register/activationUser");
            }
        }

        public static string GetMealList
        {
            get
            {
                // The doubled pay/pay segment is part of the literal, so it resolves under
                // pay/pay/phoneMenuRule.
                return ApiCombine("api/pay/pay/phoneMenuRule/getMealList");
            }
        }

        public static string TrialConfig
        {
            get
            {
                // Trial advert config sits under the freetrial prefix. The trial code endpoints
                // below sit under pay/v5/trialCodeConfig.
                return ApiCombine("api/resources/v4/freetrial/advert/config");
            }
        }

        public static string TrialActiveCodeConfig
        {
            get
            {
                return ApiCombine("api/pay/v5/trialCodeConfig/getConfigByPhoneType");
            }
        }
        public static string TrialActiveCodeGetWaitTime
        {
            get
            {
                return ApiCombine("api/pay/v5/trialCodeConfig/getWaitTime");
            }
        }

        public static string TrialReenterTime
        {
            get
            {
                // Reenter time and the ad report share resources/v1/trial.
                return ApiCombine("api/resources/v1/trial/reenterTime");
            }
        }

        public static string TrialAdReport
        {
            get
            {
                return ApiCombine("api/resources/v1/trial/report");
            }
        }

        public static string AddActiveRecord
        {
            get
            {
                return ApiCombine("api/user/v1/client/login/addActiveRecord");
            }
        }


        public static string SystemBuriedPointStat
        {
            get
            {
                // The stat and common buried-point routes share public/v1/systemBuriedPoint.
                return ApiCombine("api/public/v1/systemBuriedPoint/stat");
            }
        }


        public static string SystemUpgradeExecute
        {
            get
            {
                // System upgrade execution goes to pay/v5, unrelated to the client upgrade
                // endpoints near the top.
                return ApiCombine("api/pay/v5/system/upgrade/execute");
            }
        }

        public static string CommonBuriedPoint
        {
            get
            {
                return ApiCombine("api/public/v1/systemBuriedPoint/commonBuriedPoint");
            }
        }

        public static string GetSubscriber
        {
            get
            {
                // Uses pay/api/order/info, where api appears twice in the full path.
                return ApiCombine("api/pay/api/order/info/getSubscriber");
            }
        }

        public static string GetResolvingPower
        {
            get
            {
                // Reading and changing resolution share resources/v5/machine/resolution.
                return ApiCombine("api/resources/v5/machine/resolution/getResolvingPower");
            }
        }

        public static string OperationResolvingPower
        {
            get
            {
                return ApiCombine("api/resources/v5/machine/resolution/operationResolvingPower");
            }
        }

        public static string OverdueReminderStatus
        {
            get
            {
                return ApiCombine("api/user/v5/user/card/overdue/reminder");
            }
        }

        public static string GetMultiWindowMonitorGroupList
        {
            get
            {
                // The group list uses v6, while group card data and group operations below use v5
                // under resources/client/group.
                return ApiCombine("api/resources/v6/client/group/list");
            }
        }

        public static string MultiWindowMonitorGroupDataOp
        {
            get
            {
                return ApiCombine("api/resources/v5/client/group/card");
            }
        }

        public static string MultiWindowMonitorGroupOp
        {
            get
            {
                return ApiCombine("api/resources/v5/client/group");
            }
        }

        public static string H5Guide
        {
            get
            {
                // An h5 path joined onto ApiServer, like BannerJumpAddress2.
                return ApiCombine("h5/activity/invite-user/guide-pc");
            }
        }

        public static string GetResidueTime
        {
            get
            {
                // Residue time, downline, close remind, start time and offline records share
                // resources/yearMember.
                return ApiCombine("api/resources/yearMember/getResidueTime");
            }
        }

        public static string DownlineTime
        {
            get
            {
                return ApiCombine("api/resources/yearMember/downline");
            }
        }

        public static string CloseRemind
        {
            get
            {
                return ApiCombine("api/resources/yearMember/closeRemind");
            }
        }

        public static string GetRecommend
        {
            get
            {
                return ApiCombine("api/public/v1/market/get/recommend");
            }
        }

        public static string UpStartTime
        {
            get
            {
                return ApiCombine("api/resources/yearMember/startTime");
            }
        }

        public static string MemberLuckDrawInfo
        {
            get
            {
                return ApiCombine("api/activity/v1/member/memberLuckDrawInfo");
            }
        }

        public static string GetConnectQueuePosition
        {
            get
            {
                // The queue position and cancel endpoints share the resources/user/cloud prefix
                // with the connect and token routes above.
                return ApiCombine("api/resources/user/cloud/getConnectQueuePosition");
            }
        }

        public static string CancelConnectQueue
        {
            get
            {
                return ApiCombine("api/resources/user/cloud/cancelConnectQueue");
            }
        }

        public static string ActivityInformationPraise
        {
            get
            {
                return ApiCombine("api/activity/v1/evant/information/praise");
            }
        }

        public static string GetUserCardOfflineRecordClient
        {
            get
            {
                return ApiCombine("api/resources/yearMember/getUserCardOfflineRecordClient");
            }
        }

        public static string GetAppGameGiftActivityList
        {
            get
            {
                // The three gift activity endpoints share activity/game/giftActivity.
                return ApiCombine("api/activity/game/giftActivity/getAppGameGiftActivityList");
            }
        }

        public static string GetAppGameGiftActivityDetailsList
        {
            get
            {
                return ApiCombine("api/activity/game/giftActivity/getAppGameGiftActivityDetailsList");
            }
        }

        public static string ReceiveGameGift
        {
            get
            {
                return ApiCombine("api/activity/game/giftActivity/receiveGameGift");
            }
        }

        public static string InformationGetModule
        {
            get
            {
                return ApiCombine("api/activity/v1/evant/information/get/module");
            }
        }

        public static string GuideVideoList
        {
            get
            {
                // Guide videos use activity/videoCourse/client with no version segment.
                return ApiCombine("api/activity/videoCourse/client/list");
            }
        }



        public static string ClientVisitorsToLogin
        {
            get
            {
                // Visitor-to-login conversion sits under user/v5/clientLogin.
                return ApiCombine("api/user/v5/clientLogin/visitorsToLogin");
            }
        }

        public static string ResourcesReset
        {
            get
            {
                // The card/resources reset route. CPhoneReset uses the usercard path instead.
                return ApiCombine("api/resources/card/resources/reset");
            }
        }

        public static string ResourcesReboot
        {
            get
            {
                return ApiCombine("api/resources/card/resources/reboot");
            }
        }

        public static string SetPhoneAuthUserPhone
        {
            get
            {
                return ApiCombine("api/resources/v5/client/phoneAuth/setPhoneAuthUserPhone");
            }
        }

        public static string GetUserCardModelParameters
        {
            get
            {
                // The model parameter endpoints share resources/v5/model/parameters and differ
                // only in their method name.
                return ApiCombine("api/resources/v5/model/parameters/getUserCardModelParameters");
            }
        }

        public static string GetManufacturer
        {
            get
            {
                return ApiCombine("api/resources/v5/model/parameters/getManufacturer");
            }
        }

        public static string GetModelParameters
        {
            get
            {
                return ApiCombine("api/resources/v5/model/parameters/getModelParameters");
            }
        }

        public static string UpdateUserCardModelParameters
        {
            get
            {
                return ApiCombine("api/resources/v5/model/parameters/updateUserCardModelParameters");
            }
        }

        public static string GetUserCardModelParametersList
        {
            get
            {
                return ApiCombine("api/resources/v5/model/parameters/getUserCardModelParametersList");
            }
        }

        public static string RestoreUserCardModelParameters
        {
            get
            {
                return ApiCombine("api/resources/v5/model/parameters/restoreUserCardModelParameters");
            }
        }

        public static string UpdateDiskNameList
        {
            get
            {
                // Batch renaming sits under the v6 device/info prefix used by CPhoneListGet.
                return ApiCombine("api/resources/v6/client/device/info/updateDiskNameList");
            }
        }

        public static string GetUserCardStatusList
        {
            get
            {
                return ApiCombine("api/resources/v1/cardStatus/getUserCardStatusList");
            }
        }

        public static string UpdateUserSecondaryPassword
        {
            get
            {
                // The secondary password update uses user/v5/user, like the password change
                // endpoints.
                return ApiCombine("api/user/v5/user/updateUserSecondaryPassword");
            }
        }

        public static string GetNoticePopUpPush
        {
            get
            {
                return ApiCombine("api/message/v1/message/notice/getNoticePopUpPush");
            }
        }

        public static string GetPushFlowPopup
        {
            get
            {
                // Push-flow popups use public/v5, separate from the message module's notice popup.
                return ApiCombine("api/public/v5/pushflow/popup");
            }
        }

        public static string BatchExchangeActivationCode
        {
            get
            {
                return ApiCombine("api/pay/v1/activation/batchExchangeActivationCode");
            }
        }

        public static string CheckIdentityVerification
        {
            get
            {
                // Identity verification and its check share user/v5/user.
                return ApiCombine("api/user/v5/user/checkIdentityVerification");
            }
        }

        public static string IdentityVerification
        {
            get
            {
                return ApiCombine("api/user/v5/user/identityVerification");
            }
        }

        public static string GetMealIconInfo
        { 
            get
            {
                return ApiCombine("api/pay/v2/meal/info/getMealIconInfo");
            }
        }

        public static string GetChangePackageList
        {
            get
            {
                // The change-package list and its client variant differ only by the trailing
                // /client. SelectReplaceCloud shares pay/v1/meal/upgrade.
                return ApiCombine("api/pay/v1/meal/upgrade/getChangePackageList");
            }
        }

        public static string GetChangePackageListClient
        {
            get
            {
                return ApiCombine("api/pay/v1/meal/upgrade/getChangePackageList/client");
            }
        }

        public static string SelectReplaceCloud
        {
            get
            {
                return ApiCombine("api/pay/v1/meal/upgrade/selectReplaceCloud");
            }
        }

        public static string MealInfoRewrite
        {
            get
            {
                return ApiCombine("api/pay/v2/meal/info/rewrite");
            }
        }

        public static string GetBatchMealRulesInfo
        {
            get
            {
                return ApiCombine("api/pay/v2/meal/info/getBatchMealRulesInfo");
            }
        }

        public static string GetOperatorNetworkByIp
        {
            get
            {
                // Operator lookup by IP sits under resources/user/cloud. It is unrelated to
                // IPServer.
                return ApiCombine("api/resources/user/cloud/getOperatorNetworkByIp");
            }
        }

        public static string UserCheckRoster
        {
            get
            {
                return ApiCombine("api/user/v5/user/check/roster");
            }
        }

        public static string GetScanTheCodeLoginParameter
        {
            get
            {
                // Scan-code login parameter and result extend the client login path.
                return ApiCombine("api/user/v1/client/login/getScanTheCodeLoginParameter");
            }
        }

        public static string GetScanTheCodeLoginResult
        {
            get
            {
                return ApiCombine("api/user/v1/client/login/getScanTheCodeLoginResult");
            }
        }

        public static string BatchDiskName
        {
            get
            {
                return ApiCombine("api/resources/v6/client/device/info/batchDiskName");
            }
        }

        public static string GetCommonUserCard
        {
            get
            {
                return ApiCombine("api/resources/user/cloud/getCommonUserCard");
            }
        }

        public static string TransferOperate
        {
            get
            {
                // Transfer operations and records share resources/v5/cloudMachine/transfer.
                return ApiCombine("api/resources/v5/cloudMachine/transfer/operate");
            }
        }

        public static string GetTransferRecodeByClient
        {
            get
            {
                return ApiCombine("api/resources/v5/cloudMachine/transfer/getTransferRecodeByClient");
            }
        }

        public static string GetFileSpaceSize
        {
            get
            {
                return ApiCombine("api/resources/resources/cloud/user/file/getFileSpaceSize");
            }
        }

        public static string AlipayPrecreate
        {
            get
            {
                // Precreate shares pay/v1/alipay with CPhoneAliPay's spend route.
                return ApiCombine("api/pay/v1/alipay/precreate");
            }
        }

        public static string ReportCardLinkLog
        {
            get
            {
                // Fixed absolute http URL with its own host and port. It bypasses ApiServer and
                // ApiCombine, so changing the base does not move it, and IsHttps says nothing
                // about it.
                return "http://www.reportsvc.example:8002/api/public/v5/log/card/reportCardLinkLog";
            }
        }

        public static string GetLinkLogReportSwitch
        {
            get
            {
                // Same host and port as ReportCardLinkLog, also independent of ApiServer.
                return "http://www.reportsvc.example:8002/api/public/v5/log/card/getLinkLogReportSwitch";
            }
        }

        public static string GetPhoneMealBatchSwitch
        {
            get
            {
                // Appends getPhoneMealBatchSwitch to the pay v2 meal info path.
                return ApiCombine("api/pay/v2/meal/info/getPhoneMealBatchSwitch");
            }
        }

        public static string MultiControlStart
        {
            get
            {
                // Multi-control start, stop, add, reduce and changeMaster share
                // resources/v6/multi/control.
                return ApiCombine("api/resources/v6/multi/control/start");
            }
        }

        public static string MultiControlStop
        {
            get
            {
                return ApiCombine("api/resources/v6/multi/control/stop");
            }
        }

        public static string MultiControlAdd
        {
            get
            {
                return ApiCombine("api/resources/v6/multi/control/add");
            }
        }
        public static string MultiControlReduce
        {
            get
            {
                return ApiCombine("api/resources/v6/multi/control/reduce");
            }
        }

        /// <summary>
        /// 通过md5获取文件信息
        /// </summary>
        public static string FileGetByMd5
        {
            get
            {
                // The api/file group on ApiServer, distinct from the FileServer document and
                // file-center routes near the top.
                return ApiCombine("api/file/getByMd5");
            }
        }

        /// <summary>
        /// 上传文件配置信息
        /// </summary>
        public static string FileConfigTencent
        {
            get
            {
                // Upload configuration is read from the api/file/config path.
                return ApiCombine("api/file/config/tencent");
            }
        }

        /// <summary>
        /// 上传文件发送给云机文件上报
        /// </summary>
        public static string FileUploadRecord
        {
            get
            {
                // Upload records go to api/file/uploadRecord, separate from the older resources
                // file-record routes.
                return ApiCombine("api/file/uploadRecord");
            }
        }

        public static string GetStorageTypeConfigure
        {
            get
            {
                // Storage type configuration sits under cloud/user/file with the doubled resources
                // segment.
                return ApiCombine("api/resources/resources/cloud/user/file/getStorageTypeConfigure");
            }
        }

        public static string Maintenance
        {
            get
            {
                // Fixed absolute https URL on its own host and port, independent of ApiServer,
                // IsHttps and ApiCombine.
                return "https://maintenance.hostsvc.example:8443/api/config/maintenance";
            }
        }

        /// <summary>
        /// 获取订单中的云机列表 表格模式，带更多云机信息
        /// </summary>
        public static string GetActivationCodeUserCardIdList
        {
            get
            {
                // Reads activation-code card ids under pay/v1/activation.
                return ApiCombine("api/pay/v1/activation/getActivationCodeUserCardIdList");
            }
        }

        /// <summary>
        /// 数据迁移失败
        /// </summary>
        public static string DataMigrationFail
        {
            get
            {
                // The migration failure report and CancelDataMigrateByClient share
                // resources/card/migrateData.
                return ApiCombine("api/resources/card/migrateData/dataMigrationFail");
            }
        }

        /// <summary>
        /// 首次安装
        /// </summary>
        public static string FirstInstallation
        {
            get
            {
                // First-install reports go to user/firstInstallation with no version segment.
                return ApiCombine("api/user/firstInstallation/create");
            }
        }

        public static string MultiControlChangeMaster
        {
            get
            {
                return ApiCombine("api/resources/v6/multi/control/changeMaster");
            }
        }

        public static string GetApplicationOperationType
        {
            get
            {
                // The operation type lookup sits under resources/user/cloud. Batch app operations
                // use card/resources.
                return ApiCombine("api/resources/user/cloud/getApplicationOperationType");
            }
        }

        public static string ClientBatchOperationApp
        {
            get
            {
                return ApiCombine("api/resources/card/resources/clientBatchOperationApp");
            }
        }

        /// <summary>
        /// 客户端取消应用数据迁移中的任务
        /// </summary>
        public static string CancelDataMigrateByClient
        {
            get
            {
                return ApiCombine("api/resources/card/migrateData/cancelDataMigrateByClient");
            }
        }

        /// <summary>
        /// 查询优惠券使用频率上限
        /// </summary>
        public static string QueryUpperLimitFrequency
        {
            get
            {
                // The frequency-limit query shares pay/v1/activation with the exchange endpoints.
                return ApiCombine("api/pay/v1/activation/queryUpperLimitFrequency");
            }
        }
    }
}
