/*
 * Defines the enums, data types, client contract and callback table shared by PaaSClient and
 * ClientManager. IClient lists the handlers that ClientManager calls after it looks up a handle,
 * and PaaSClient gives each one an empty virtual body. CloudPhoneCallback is the function-pointer
 * table handed to cloudPhoneSetCallback. It is laid out sequentially, so its field order is its
 * binary layout, and the order must not change. IceAddressInfo is the managed form of an ICE
 * address, and StartStream copies it into the native CIceAddressInfo for startPullStream.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZalveLix.Foundation.Attributes;
using ZalveLix.Foundation.Helpers;

namespace ZalveLix.Foundation.External;

/// <summary>
/// CloudPhone SDK 的 C# 封装
/// 基于 CloudPhoneToolbox64.dll 的 P/Invoke 调用
/// </summary>
public unsafe partial class PaaSSdk
{
    #region 额外超时类型
    /// <summary>
    /// Each member has an explicit int value, so reordering or inserting members does not change
    /// the numbers exchanged as ints.
    /// </summary>
    public enum CallTimeoutType : int
    {
        app_start_c = 0,
        app_stop_c  = 1,
        app_uninstall_c  = 2,

        app_hide_c = 3,
        app_display_c = 4,
        app_root_c = 5,
        app_disable_c = 6,
        app_enable_c = 7,
        sys_root_c  = 8,
        virtual_location_c  = 9,
        sys_clipboard_c = 10,
        sys_resolution_c = 11,

        sys_dpi_c = 12,
        app_data_clean_c = 13,
        sys_new_device_c = 14,
        sys_preview_start_c = 15,
    }
    #endregion
    /// <summary>
    /// OnStreamConnectionStatus casts the SDK's raw status int to this type. A value without a
    /// member here still comes through as an unnamed enum value.
    /// </summary>
    public enum CloudPhoneConnectState : int
    {
        kConnectionNew         = 0,
        kConnectionChecking    = 1,
        kConnectionConnected   = 2,
        kConnectionCompleted   = 3,
        kConnectionFailed      = 4,
        kConnectionDisconnected= 5,
        kConnectionClosed      = 6,
        kChannelConnected      = 7,
        kChannelFailed         = 8,
        kChannelTimeout        = 9,
        /// <summary>
        /// The failure states start at 1000, a separate range above the ordinary states 0 to 9.
        /// </summary>
        kInitializeFailed      = 1000,
        kCreatePeerFailed      = 1001,
        kConnectionMax         = 1002,
    }

    /// <summary>
    /// 鼠标消息类型
    /// </summary>
    public enum MouseMessage : int
    {
        /// <summary>
        /// Each member has an explicit value, so the listed order, with Move after the button
        /// values, does not affect what is sent as the `msg` int.
        /// </summary>
        LeftDown = 0x0201,
        LeftUp = 0x0202,
        RightDown = 0x0204,
        RightUp = 0x0205,
        Move = 0x0200,
        Wheel = 0x020A
    }

    /// <summary>
    /// 触摸事件类型
    /// </summary>
    public enum TouchAction : int
    {
        /// <summary>
        /// Down, Up and Move are fixed at 0, 1 and 2.
        /// </summary>
        Down = 0,
        Up = 1,
        Move = 2
    }

    /// <summary>
    /// 流媒体格式
    /// </summary>
    public enum StreamFormat : int
    {
        /// <summary>
        /// StartStream passes `(int)format`, so H264 sends 1 and H265 sends 5.
        /// </summary>
        H264 = 1,
        H265 = 5
    }

    /// <summary>
    /// ICE服务器地址信息
    /// </summary>
    public class IceAddressInfo
    {
        /// <summary>
        /// The empty-string defaults are replaced by the constructor, which is the only
        /// constructor. Passing null to it leaves null in place.
        /// </summary>
        public string Address { get; set; } = "";
        public string InternalIpPort { get; set; } = "";
        public int Type { get; set; }

        /// <summary>
        /// Arguments are stored in the order address, internal IP and port, type, which is the same
        /// order as the native struct.
        /// </summary>
        public IceAddressInfo(string address, string internalIpPort, int type)
        {
            Address = address;
            InternalIpPort = internalIpPort;
            Type = type;
        }
    }

    /// <summary>
    /// ICE服务器地址信息（原生结构）
    /// </summary>
    public struct CIceAddressInfo
    {
        /// <summary>
        /// The fields are borrowed pointers and the struct owns no memory. Whoever fills it, such
        /// as StartStream, must keep the buffers alive until the native call that reads them
        /// returns.
        /// </summary>
        [NativeTypeName("const char *")]
        public byte* address;

        [NativeTypeName("const char *")]
        public byte* internalIpPort;

        /// <summary>
        /// `type` is copied straight from IceAddressInfo.Type.
        /// </summary>
        public int type;
    }

    /// <summary>
    /// 屏幕方向枚举
    /// </summary>
    public enum ScreenOrientation : int
    {
        /// <summary>
        /// Landscape is 0 and Portrait is 1.
        /// </summary>
        Landscape = 0,  // 横屏
        Portrait = 1    // 竖屏
    }

    /// <summary>
    /// 客户端接口 - 用于回调路由
    /// </summary>
    public interface IClient
    {
        /// <summary>
        /// ClientManager calls every handler on the thread the SDK calls back on. An exception that
        /// escapes one ends the process, because the routers are [UnmanagedCallersOnly].
        /// Implementations must return without throwing.
        /// </summary>
        void OnAppStarted(string instanceId, int code, string message);
        void OnAppStopped(string instanceId, int code, string message);
        void OnAppInstalled(string instanceId, int code, string message);
        void OnAppUninstalled(string instanceId, int code, string message);
        void OnAppHidden(string instanceId, int code, string message);
        void OnAppDisplayed(string instanceId, int code, string message);
        void OnAppRooted(string instanceId, int code, string message);
        void OnAppDisabled(string instanceId, int code, string message);
        void OnAppEnabled(string instanceId, int code, string message);
        void OnAppDataCleaned(string instanceId, int code, string message);
        void OnSystemRooted(string instanceId, int code, string message);
        void OnVirtualLocationSet(string instanceId, int code, string message);
        void OnResolutionChanged(string instanceId, int code, string message);
        void OnDpiChanged(string instanceId, int code, string message);
        void OnSystemPropertySet(string instanceId, int code, string message);
        void OnInputMethodSet(string instanceId, int code, string message);
        void OnResolutionReceived(string instanceId, int code, string message, int width, int height);
        void OnTimeoutOccurred(string instanceId, int code, string message);
        void OnPreviewStarted(string instanceId, int code, string message);
        void OnPreviewStopped(string instanceId, int code, string message);
        /// <summary>
        /// This handler receives a raw pointer to the SDK's image bytes, which is why this member
        /// is marked unsafe.
        /// </summary>
        unsafe void OnPreviewResponse(string instanceId, int code, string message, byte* imageData, int imageSize);
        void OnScreenshotTaken(string instanceId, int code, string message, string imageData);
        void OnStreamStats(int videoWidth, int videoHeight, float frameRate, int bitrate, int packetLoss, int latency, int jitter);
        void OnConnectionStatusChanged(CloudPhoneConnectState status, string message);
        void OnFirstFrameRendered();
        void OnFrameResolutionChanged(int width, int height);
        void OnMaxBitrateSet(string instanceId, int code, string message);
        /// <summary>
        /// This one handler serves every bool-only stream response, and `operation` carries the
        /// fixed name that ClientManager assigns to each.
        /// </summary>
        void OnStreamOperationCompleted(string operation, byte success);
        void OnSendKeyResponse(int keyCode, byte success);
        void OnMouseChanged(int type, int x, int y, int width, int height, int hScroll, int vScroll);
        void OnKeyboardTypeChanged(int keyboardType);
        /// <summary>
        /// `isUpload` distinguishes uploads (1) from downloads (0) sharing this handler.
        /// </summary>
        void OnFileTransferProgress(long taskId, string filePath, int code, int progress, byte isUpload);
        void OnClipboardSet(string instanceId, int code, string message);
        void OnClipboardChanged(string instanceId, string content);
        void OnTopicSubscribed(string instanceId, int code, string message);
        void OnTopicUnsubscribed(string instanceId, int code, string message);
        void OnAppMessageTransmitted(string instanceId, int code, string message);
        void OnAppMessageReceived(string instanceId, int code, string message, string appMessage);
        void OnBlowCompleted(string instanceId, int code, string message);
        void OnShakeCompleted(string instanceId, int code, string message);
        void OnScreenOrientationChanged(string instanceId, int code, string message, int orientation);
        void OnNavBarVisibilitySet(string instanceId, int code, string message);
        void OnNavBarStatusReceived(string instanceId, int code, string message, int status);
        void OnAuthResult(int result, string message);
        /// <summary>
        /// Both occupancy flags are raw native bool bytes.
        /// </summary>
        void OnVirtualMicrophoneCameraOccupiedNotify(byte microphoneOccupied, byte cameraOccupied, string message);
        void OnRealKeyboardWindowHidden();
        void OnRealKeyboardWindowShow(float y);
        void OnRealKeyboardStatus(int action);
        void OnGetAllAppListResponse(string instanceId, int code, string message, string appList);
        void OnSendToClipboardPasteResponse(string instanceId, int code, string message);
        void OnServerMsgNotice(string data);
        /// <summary>
        /// `enable` is already converted from the native byte with `!= 0` before this handler is
        /// called.
        /// </summary>
        void OnCameraNotify(bool enable, int width, int height, int fps);
        void OnCustomMessage(string pusher, string userData);
        void OnGetSystemRootResponse(string instanceId, int code, string message, int root);
        void OnGpsVariationChange(string instanceId, int code, string longitude, string latitude);
    }

    /// <summary>
    /// CloudPhone回调函数结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CloudPhoneCallback
    {
        /// <summary>
        /// 启动应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> startAppResponse;

        /// <summary>
        /// 停止应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> stopAppResponse;

        /// <summary>
        /// 卸载应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> unInstallAppResponse;

        /// <summary>
        /// 隐藏应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> hideAppResponse;

        /// <summary>
        /// 显示应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> displayAppResponse;

        /// <summary>
        /// 应用Root响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> rootAppResponse;

        /// <summary>
        /// 禁用应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> disableAppResponse;

        /// <summary>
        /// 启用应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> enableAppResponse;

        /// <summary>
        /// 设备Root响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> systemRootResponse;

        /// <summary>
        /// 图片预览启动回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> sysPreviewStartResponse;

        /// <summary>
        /// 图片预览停止回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> sysPreviewStopResponse;

        /// <summary>
        /// 虚拟位置响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> virtualLocationResponse;

        /// <summary>
        /// 分辨率修改响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> sysResolutionResponse;

        /// <summary>
        /// DPI修改响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> sysDpiResponse;

        /// <summary>
        /// 图片预览响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *, const char *, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, byte*, int, void> previewResponse;

        /// <summary>
        /// 清理应用数据响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> cleanAppDataResponse;

        /// <summary>
        /// 安装应用响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> appInstallResponse;

        /// <summary>
        /// 设置系统属性响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> setSysPropResponse;

        /// <summary>
        /// 超时回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> onTimeOutResponse;

        /// <summary>
        /// 设置输入法响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> onSetInputMethodResponse;

        /// <summary>
        /// 获取分辨率响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *, int, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, int, int, void> onGetResolutionResponse;

        /// <summary>
        /// 文件下载响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int64_t, const char *, int, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, long, byte*, int, int, void> downloadResponse;

        /// <summary>
        /// 文件上传响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int64_t, const char *, int, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, long, byte*, int, int, void> uploadResponse;

        /// <summary>
        /// 设置系统剪贴板响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> clipBoardResponse;

        /// <summary>
        /// 订阅话题响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> subscribeTopicResponse;

        /// <summary>
        /// 取消订阅话题响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> unsubscribeTopicResponse;

        /// <summary>
        /// 应用内消息通信响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> appMessageTransmissionResponse;

        /// <summary>
        /// 订阅应用内消息响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, byte*, void> subscribeAppMessageResponse;

        /// <summary>
        /// 订阅剪贴板响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, byte*, void> subscribeClipboardResponse;

        /// <summary>
        /// 截图响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, byte*, void> screenshotResponse;

        /// <summary>
        /// 键盘类型回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, int, void> keyboardTypeResponse;

        /// <summary>
        /// 吹气设备响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> onBlowResponse;

        /// <summary>
        /// 摇一摇设备响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> onShakeResponse;

        /// <summary>
        /// 获取屏幕方向响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, int, void> onScreenOrientationResponse;

        /// <summary>
        /// 设置导航栏状态响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> onSetNavBarVisableResponse;

        /// <summary>
        /// 获取导航栏状态响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, int, void> onGetNavBarStatusResponse;

        /// <summary>
        /// 获取全部应用列表响应回调
        /// </summary>
        [NativeTypeName("void (CloudPhone_CALL* onGetAllAppListResponse)(CloudPhoneHandle handle, const char* instanceId, int code, const char* message, const char* appList);")]
        public unsafe delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, byte*, void> onGetAllAppListResponse;

        /// <summary>
        /// 发送文字到剪贴板响应回调
        /// </summary>
        [NativeTypeName("void (CloudPhone_CALL* onSendToClipboardPasteResponse)(CloudPhoneHandle handle, const char* instanceId, int code, const char* message);")]
        public unsafe delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> onSendToClipboardPasteResponse;

        /// <summary>
        /// 云手机spt虚拟Gps变化通知
        /// </summary>
        [NativeTypeName("void (CloudPhone_CALL* onGpsVariationChange)(CloudPhoneHandle handle, const char* instanceId, int code, const char* longitude, const char* latitude);")]
        public unsafe delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, byte*, void> onGpsVariationChange;

        /// <summary>
        /// 设备ROOT响应回调
        /// </summary>
        public unsafe delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, int, void> getSystemRootResponse;

        /// <summary>
        /// 流统计信息回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int, int, float, int, int, int, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, int, int, float, int, int, int, int, void> onStreamStats;

        /// <summary>
        /// 流连接状态回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int, const char *) __attribute__((stdcall))")]
        public unsafe delegate* unmanaged[Stdcall]<void*, int, byte*, void> onStreamConnectionStatus;

        /// <summary>
        /// 按键响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, int, byte, void> sendKeyResponse;

        /// <summary>
        /// 最大码率设置响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, const char *, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte*, int, byte*, void> setMaxBitrateResponse;

        /// <summary>
        /// 暂停流响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> pauseStreamResponse;

        /// <summary>
        /// 恢复流响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> resumeStreamResponse;

        /// <summary>
        /// 设置卡片尺寸响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setCardSizeResponse;

        /// <summary>
        /// 打开音频响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setAudioOpenResponse;

        /// <summary>
        /// 关闭音频响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setAudioCloseResponse;

        /// <summary>
        /// 设置视频尺寸响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setVideoSizeResponse;

        /// <summary>
        /// 设置画质响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setPictureQualityResponse;

        /// <summary>
        /// 设置视频编解码器硬件加速响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setVideoCodecHwResponse;

        /// <summary>
        /// 键盘透传响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setKeyboardPassResponse;

        /// <summary>
        /// 视频帧分辨率变化回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, int, int, void> onFrameResultionChanned;

        /// <summary>
        /// 首帧渲染回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, void> onFirstFrameRendered;

        /// <summary>
        /// 设置屏幕方向响应回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, void> setScreenOrientationResponse;

        /// <summary>
        /// 鼠标状态变化回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int, int, int, int, int, int, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, int, int, int, int, int, int, int, void> onMouseChanned;

        /// <summary>
        /// 认证结果回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, int, byte*, void> onAuthResult;

        /// <summary>
        /// 麦克风摄像头虚拟占用通知回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, bool, bool, const char *) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, byte, byte, byte*, void> virtualMicrophoneCameraOccupiedNotify;

        /// <summary>
        /// 真实键盘窗口隐藏回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, void> onRealKeyboardWindowHidden;

        /// <summary>
        /// 真实键盘窗口显示回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, float) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, float, void> onRealKeyboardWindowShow;

        /// <summary>
        /// 真实键盘状态回调
        /// </summary>
        [NativeTypeName("void (*)(CloudPhoneHandle, int) __attribute__((stdcall))")]
        public delegate* unmanaged[Stdcall]<void*, int, void> onRealKeyboardStaus;

        /// <summary>
        /// 文本消息通知
        /// </summary>
        [NativeTypeName("void (CloudPhone_CALL* customMsgNotify)(CloudPhoneHandle handle, const char* pusher, const char* userData);")]
        public unsafe delegate* unmanaged[Stdcall]<void*, byte*, byte*, void> customMsgNotify;

        /// <summary>
        /// 服务器端消息通知
        /// </summary>
        [NativeTypeName("void (CloudPhone_CALL* serverMsgNotice)(CloudPhoneHandle handle, const char* data);")]
        public unsafe delegate* unmanaged[Stdcall]<void*, byte*, void> serverMsgNotice;

        /// <summary>
        /// 相机状态变化通知
        /// </summary>
        [NativeTypeName("void (CloudPhone_CALL* onCameraNotify)(CloudPhoneHandle handle, bool enable, int width, int height, int fps);")]
        public unsafe delegate* unmanaged[Stdcall]<void*, byte, int, int, int, void> onCameraNotify;
    }
}
