/*
 * Declares the P/Invoke surface of the native cloud phone toolbox library and holds no logic or
 * state of its own. Every entry point uses StdCall with ExactSpelling, so the runtime binds the
 * exact export name without trying A or W suffixed variants. Most functions take, as their first
 * argument, the handle returned by createCloudPhoneHandle, and that handle stays usable until
 * freeCreateCloudHandle releases it. Native bool results come back as a byte where 0 means false
 * and any other value true. PaaSClient is the wrapper that owns a handle and calls these
 * functions.
 */
using System.Runtime.InteropServices;
using ZalveLix.Foundation.Attributes;
namespace ZalveLix.Foundation.External;

/// <summary>
/// CloudPhone SDK 的 C# 封装
/// 基于 CloudPhoneToolbox64.dll 的 P/Invoke 调用
/// </summary>
public unsafe partial class PaaSSdk
{
    /// <summary>
    /// Static holder of extern declarations, so it keeps no fields and the native library is loaded
    /// by the runtime on the first call into it. Parameters declared as string are marshaled by
    /// default DllImport rules, which with no CharSet given send ANSI text. Parameters declared as
    /// byte* expect a null-terminated buffer that the caller prepares and keeps alive until the
    /// call returns. The NativeTypeName attributes only record the C types; a custom attribute does
    /// not change how the marshaler converts arguments. Defaults such as timeout = 10 are C#
    /// optional parameters, so the compiler writes the value into each call site and native code
    /// receives it.
    /// </summary>
    public static unsafe class NativeMethods
    {
        /// <summary>
        /// use this one if you need to access custom path without HsSDK.dll in the directory
        /// </summary>
        /// <param name="logPath"></param>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void initSdkLogFolderPath(byte* logPath);

        /// <summary>
        /// 设置全局回调函数
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void cloudPhoneSetCallback(CloudPhoneCallback* callback);

        /// <summary>
        /// 创建CloudPhone句柄
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("CloudPhoneHandle")]
        public static extern void* createCloudPhoneHandle();

        /// <summary>
        /// 释放CloudPhone句柄
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void freeCreateCloudHandle([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 启动应用
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte startApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string packageName, int timeout = 10);

        /// <summary>
        /// 停止（置顶）APP
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte stopApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string packageName, int timeout = 10);

        /// <summary>
        /// 卸载APP
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte unInstallApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string packageName, int timeout = 10);

        /// <summary>
        /// 隐藏APP
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte hideApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("char **")] sbyte** data, int count, int timeout = 10);

        /// <summary>
        /// Mirror of hideApp: takes a C array of C string pointers plus its length instead of a
        /// single package name. count must equal the number of entries behind data, and the array
        /// and every string it points to must stay allocated until the call returns.
        /// PaaSClient.DisplayApp builds that array from a List&lt;string&gt; and frees it
        /// afterwards.
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte displayApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("char **")] sbyte** data, int count, int timeout = 10);

        /// <summary>
        /// 对APP授予ROOT权限
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte rootApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int rootSwitch, [NativeTypeName("char *")] sbyte* packageList, int len, int timeout = 10);

        /// <summary>
        /// 禁用App
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="packageName"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte disabelApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string packageName, int timeout = 10);

        /// <summary>
        /// 启用App
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="packageName"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte enabelApp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string packageName, int timeout = 10);

        /// <summary>
        /// 对云手机ROOT权限
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="rootSwitch"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte systemRoot([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int rootSwitch, int timeout = 10);

        /// <summary>
        /// 图片预览启动
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="interval"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="quality"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sysPreviewStart([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string interval, [NativeTypeName("const char *")] string width, [NativeTypeName("const char *")] string height, [NativeTypeName("const char *")] string quality, int timeout = 5);

        /// <summary>
        /// 图片预览停止
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sysPreviewStop([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token);

        /// <summary>
        /// 虚拟位置
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte virtualLocation([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string longitude, [NativeTypeName("const char *")] string latitude, int timeout = 10);

        /// <summary>
        /// 粘贴到剪切板
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte clipBoard([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] byte* content, int timeout = 10);

        /// <summary>
        /// 修改分辨率
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setCardResolution([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int width, int height, int timeout = 10);

        /// <summary>
        /// 修改DPI
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="dpi"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setCardDpi([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int dpi, int timeout = 10);

        /// <summary>
        /// 清理应用数据
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="pkgName"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte cleanAppData([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string pkgName, int timeout = 5);

        /// <summary>
        /// 安装apk应用
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="filePath">文件地址</param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte appInstall([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string filePath);

        /// <summary>
        /// 设置系统系统属性
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="brand"></param>
        /// <param name="model"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setSysProp([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string brand, [NativeTypeName("const char *")] string model, int timeout = 5);

        /// <summary>
        /// 上传文件 都是一次性加载所有的文件数据到内存中
        /// WARNING: 如果加载的文件超过1个G会导致加载失败
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="taskId"></param>
        /// <param name="filePath"></param>
        /// <param name="uploadType"></param>
        /// <param name="ip"></param>
        /// <param name="host"></param>
        /// <param name="auth"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte uploadFile([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("int64_t")] long taskId, [NativeTypeName("const char *")] string filePath, int uploadType, [NativeTypeName("const char *")] string ip, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string auth);

        /// <summary>
        /// 下载文件        /// </summary>
        /// <param name="handle"></param>
        /// <param name="taskId">任务ID，需要保证全局唯一，客户需要记录自己的taskId用于区分各个任务</param>
        /// <param name="filePath">cos下载路径</param>
        /// <param name="ip">内网地址，这个是用于替代host的，防止DNS无法解析domain的情况</param>
        /// <param name="host">加上云手机的域名地址（akm.cn-shenzhen.dmp.volces.com）</param>
        /// <param name="auth">合法身份认证的AccessKey</param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte downloadFile([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("int64_t")] long taskId, [NativeTypeName("const char *")] byte* filePath, [NativeTypeName("const char *")] byte* ip, [NativeTypeName("const char *")] byte* host, [NativeTypeName("const char *")] byte* auth);

        /// <summary>
        /// 下载文件
        /// 原下载接口只能将文件下载到云手机的 ScreenCast/files 目录下，此接口可以自定义本地保存目录，重命名
        /// </summary>
        /// <param name="handle">引擎句柄</param>
        /// <param name="taskId">任务ID，需要保证全局唯一，客户需要记录自己的taskId用于区分各个任务</param>
        /// <param name="filePath">cos下载路径</param>
        /// <param name="localFilePath">云手机本地保存路径（路径需要包含文件名，且只兼容Android路径）</param>
        /// <param name="ip">内网地址，这个是用于替代host的，防止DNS无法解析domain的情况</param>
        /// <param name="host">加上云手机的域名地址（akm.cn-shenzhen.dmp.volces.com）</param>
        /// <param name="auth">合法身份认证的AccessKey</param>
        /// <param name="enableRename">是否启用重命名：0-不启用，保持原文件名；非0-启用</param>
        /// <param name="rename">重命名文件名（禁止包含特殊字符：\/:*?"&lt;&gt;|，需要加文件后缀名），仅当enableRename非零时有效</param>
        /// <returns>成功返回true，失败返回false</returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte downloadFileEx([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("int64_t")] long taskId, [NativeTypeName("const char *")] byte* filePath, [NativeTypeName("const char *")] byte* localFilePath, [NativeTypeName("const char *")] byte* ip, [NativeTypeName("const char *")] byte* host, [NativeTypeName("const char *")] byte* auth, int enableRename, byte* rename);

        /// <summary>
        /// 设置横竖屏方向
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setScreenOrientation([NativeTypeName("CloudPhoneHandle")] void* handle, int ori);

        /// <summary>
        /// 截图
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte screenShot([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int quality);

        /// <summary>
        /// 订阅话题
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte subscribeTopic([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string topic);

        /// <summary>
        /// 取消订阅话题
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="topic"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte unsubscribeTopic([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] string topic);

        /// <summary>
        /// 应用内通信（需要先定义通信规则）
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="package_name"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte appMessageTransmission([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] byte* package_name, [NativeTypeName("const char *")] byte* message);

        /// <summary>
        /// 设备吹气
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte blow([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int time = 5);

        /// <summary>
        /// 设备摇一摇
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="internalIp"></param>
        /// <param name="token"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte shake([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int time = 5);

        /// <summary>
        /// 获取屏幕方向
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte getScreenOrientation([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token);

        /// <summary>
        /// 发送按键
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendKeyForGroupControl([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int keycode);

        /// <summary>
        /// 发送按键（指定ACTION_DOWN/ACTION_UP）
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendKeyCodeForGroupControl([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int keycode, int action);

        /// <summary>
        /// 发送组合按键
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendCombinationKeyForGroupControl([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int keycode, int action, int metaState);

        /// <summary>
        /// 发送鼠标操作
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendMouseForGroupControl([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int msg, int x, int y, int width, int height, int hScroll, int vScroll);

        /// <summary>
        /// 设置导航栏显示状态
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setNavBarVisable([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("bool")] byte visable);

        /// <summary>
        /// 获取导航栏状态
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte getNavBarStatus([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token);

        /// <summary>
        /// 设置切换输入法
        /// type(1：外置键盘超出父消（app内虚拟键盘弹出时）；0：外置键盘弹起时不超出父消（app内虚拟键盘弹出时）
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setInputMethod([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int type);

        /// <summary>
        /// 发送文本
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendText([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] byte* text, int position);

        /// <summary>
        /// 查询分辨率
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte getResolution([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token);

        /// <summary>
        /// 发送多点触控
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendMultiTouchForGroupControl([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int action, int x, int y, int w, int h, int id);

        /// <summary>
        /// 获取SDK版本
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("const char *")]
        public static extern byte* getSdkVersion();

        /// <summary>
        /// 获取终端设备ID
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("const char *")]
        public static extern byte* getDeviceId();

        /// <summary>
        /// The enable flag is a C bool carried as a byte, so callers pass 1 to switch it on and 0
        /// to switch it off. Like the other handle-only calls it takes no instance, host or token
        /// strings and acts on the handle's own state. The result is a native bool, where 0 means
        /// false.
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setPrelinkEnable([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("bool")] byte enable);

        /// <summary>
        /// The window handle crosses as a 64-bit integer to match the native int64_t, the same way
        /// startPullStream receives hwnd. switchWindowRender declares its window parameter as nint
        /// instead, which is also 64 bits wide in a 64-bit process. Only the handle and the window
        /// are passed; any other playback settings are not parameters of this call.
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte startPrelinkPlay([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("int64_t")] long hwnd);

        /// <summary>
        /// 开始视频流
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int startPullStream([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] byte* uri, [NativeTypeName("const iceAddressInfo_c *")] void* iceInfo, int iceCount, [NativeTypeName("const char *")] byte* instanceId, int fmt, int videoWidth, int videoHeight, int fps, int pictureQuality, int cardWidth, int cardHeight, int cardDensity, [NativeTypeName("const char *")] byte* authToken, [NativeTypeName("int64_t")] long hwnd, [NativeTypeName("const char *")] byte* host, [NativeTypeName("const char *")] byte* internalIp, [NativeTypeName("const char *")] byte* ctrlToken);

        /// <summary>
        /// 停止视频流
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte disconnectStream([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 发送按键代码
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendKey([NativeTypeName("CloudPhoneHandle")] void* handle, int keyCode);

        /// <summary>
        /// Handle-level key injection that, unlike sendKey, also carries an action and a metaState.
        /// It needs no instance identity strings. PaaSClient.SendKeyCode calls it and defaults
        /// metaState to 0 when no modifier state is given. The *ForGroupControl variants instead
        /// address an instance through its id, host, internal IP and token.
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendKeyCode([NativeTypeName("CloudPhoneHandle")] void* handle, int keyCode, int action, int metaState);

        /// <summary>
        /// 发送鼠标事件
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendMouse([NativeTypeName("CloudPhoneHandle")] void* handle, int msg, int x, int y, int width, int height, int hScroll, int vScroll);

        /// <summary>
        /// 发送多点触控事件
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte injectMultiTouchEvent([NativeTypeName("CloudPhoneHandle")] void* handle, int action, int x, int y, int w, int h, int id);

        /// <summary>
        /// 设置暂停发送控制事件
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setPauseSendControl([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("bool")] byte @is);

        /// <summary>
        /// 切换键盘透传
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte switchKeyboardPassthrough([NativeTypeName("CloudPhoneHandle")] void* handle, int action);

        /// <summary>
        /// 发送键盘透传内容
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte sendKeyboardPassthroughValue([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] byte* value, int metaState, int keyCode, int action);

        /// <summary>
        /// 清除键盘透传内容
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte clearKeyboardPassthroughValue([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 设置最大码率
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setMaxBitrate([NativeTypeName("CloudPhoneHandle")] void* handle, int bitrate);

        /// <summary>
        /// 暂停流
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte pauseStream([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 恢复流
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte resumeStream([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 设置卡片尺寸和密度
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setCardSize([NativeTypeName("CloudPhoneHandle")] void* handle, int cardWidth, int cardHeight, int cardDensity);

        /// <summary>
        /// 设置视频尺寸
        /// 在PC端，视频弹框出来之后设置视频尺寸是没有意义的，因此强制要求必须在调用视频播放前设置视频尺寸
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setVideoSize([NativeTypeName("CloudPhoneHandle")] void* handle, int videoWidth, int videoHeight, int fps);

        /// <summary>
        /// 连接是否断开
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int getMediaConnectionStatus([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 获取统计信息
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte getStats([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 打开音频
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte audioOpen([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 关闭音频
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte audioClose([NativeTypeName("CloudPhoneHandle")] void* handle);

        /// <summary>
        /// 设置视频编解码器硬件加速
        /// 目前必须在上一个流关闭之前设定，否则无效
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setVideoCodecHw([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("bool")] byte isHw);

        /// <summary>
        /// 设置视频质量
        /// 获取还在拉流会生效，重新拉流之前设定生效
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="fps"></param>
        /// <param name="mode">0: 流畅模式, 1: 色彩优先模式, 2: 极速模式</param>
        /// <param name="isAutoBitrate">自适应码率</param>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setVideoQuality([NativeTypeName("CloudPhoneHandle")] void* handle, int width, int height, int fps, int mode, [NativeTypeName("bool")] byte isAutoBitrate);

        /// <summary>
        /// 获取流统计信息
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte getStreamStats([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("bool")] byte enable);

        /// <summary>
        /// 切换视频渲染窗口
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte switchWindowRender([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("int64_t")] nint hwnd);

        /// <summary>
        /// 设置监控类型
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setRendererType([NativeTypeName("CloudPhoneHandle")] void* handle, int type);

        /// <summary>
        /// 初始化信令服务
        /// </summary>
        /// <param name="signalUrl"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("void")]
        public static extern void initSignalServer([MarshalAs(UnmanagedType.LPStr)] string signalUrl);

        /// <summary>
        /// 视频帧是否进行格式转化
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="sacle">为true时,视频帧会转化为NV12供渲染，为否则转为YUV420P</param>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("void")]
        public static extern void setScale([NativeTypeName("CloudPhoneHandle")] void* handle, bool sacle);

        /// <summary>
        /// 获取全部应用列表
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte getAllAppList([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, int timeout = 10);

        /// <summary>
        /// 发送文字到剪贴板
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern byte sendToClipboardAndExecutePaste([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] string instanceId, [NativeTypeName("const char *")] string host, [NativeTypeName("const char *")] string internalIp, [NativeTypeName("const char *")] string token, [NativeTypeName("const char *")] byte* content, int timeout = 10);

        /// <summary>
        /// 设置拉流成功后是否自动播放音频
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="playout">为true时，presentLocalTracks内部调用playout，为否则需要手动调用playout函数</param>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern void setAudioPlayout([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("bool")] bool playout);

        /// <summary>
        /// 订阅麦克风摄像头虚拟占用通知
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="microphone"></param>
        /// <param name="camera"></param>
        /// <param name="userData"></param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        public static extern byte subscribeVirtualMicrophoneCamera([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("bool")] bool microphone, [NativeTypeName("bool")] bool camera, string userData);

        /// <summary>
        /// 推送自定义消息
        /// </summary>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte pushCustomMessages([NativeTypeName("CloudPhoneHandle")] void* handle, [NativeTypeName("const char *")] byte* pusher, [NativeTypeName("const char *")] byte* userData);

        /// <summary>
        /// 线路可用情况下，修改码率范围，修改码率只会在范围之内适配
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="minBitrateKbps">最小码率范围，kbps单位</param>
        /// <param name="maxBitrateKbps">最大码率范围，kbps单位</param>
        /// <returns></returns>
        [DllImport("CloudPhoneToolbox64.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        [return: NativeTypeName("bool")]
        public static extern byte setAutoBitrateRange([NativeTypeName("CloudPhoneHandle")] void* handle, int minBitrateKbps, int maxBitrateKbps);
    }
}
