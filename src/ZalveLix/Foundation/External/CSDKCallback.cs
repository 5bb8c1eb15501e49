/*
 * Routes every callback from the native SDK to the managed object that owns the handle it names.
 * One CloudPhoneCallback table of function pointers is registered with cloudPhoneSetCallback. Each
 * [UnmanagedCallersOnly] method here receives the SDK handle as its first argument, looks up the
 * IClient registered under that pointer, converts any UTF-8 pointers with Utf8String.ToString, and
 * calls the matching IClient method. PaaSClient adds itself to the shared `_clients` map in its
 * constructor and removes itself in Dispose. A callback for a handle that is not in the map is
 * dropped without error.
 */
using Serilog;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZalveLix.Foundation.Helpers;

namespace ZalveLix.Foundation.External;

public unsafe partial class PaaSSdk
{

    /// <summary>
    /// 客户端管理器 - 处理回调路由
    /// </summary>
    public static unsafe partial class ClientManager
    {
        /// <summary>
        /// The map is keyed by the raw handle pointer that createCloudPhoneHandle returned. A
        /// concurrent dictionary lets callback lookups and the register/unregister calls from
        /// constructors and Dispose run on different threads without a shared lock.
        /// </summary>
        private static readonly ConcurrentDictionary<nint, IClient> _clients = new();
        /// <summary>
        /// This lock is taken only by Initialize, and only until the callback table has been
        /// registered once.
        /// </summary>
        private static readonly object _initLock = new();
        /// <summary>
        /// Once this flag is true, Initialize returns without taking the lock.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// 回调委托指针（预分配内存）
        /// </summary>
        private static readonly CloudPhoneCallback* callbacks;
        /// <summary>
        /// Paired with `callbacks`. cloudPhoneSetCallback receives only a raw address to the table,
        /// not a managed object.
        /// </summary>
        private static readonly IntPtr callbacksMemory;

        /// <summary>
        /// 初始化回调函数
        /// </summary>
        private static void Initialize()
        {
            // This fast path skips the lock on every call after the first successful registration.
            if (_initialized)
                return;

            // Several threads can pass the first check together, so the lock makes exactly one of
            // them perform the registration.
            lock (_initLock)
            {
                // The check is repeated inside the lock because another thread may have finished
                // registration while this one waited. Without it, cloudPhoneSetCallback would run
                // a second time.
                if (_initialized)
                    return;

                // 设置全局回调
                NativeMethods.cloudPhoneSetCallback(callbacks);
                // The flag is set only after the native call returns. If cloudPhoneSetCallback
                // throws, the flag stays false and the next call tries the registration again.
                _initialized = true;
            }
        }

        /// <summary>
        /// 注册客户端实例
        /// </summary>
        /// <param name="handle">客户端句柄</param>
        /// <param name="client">CloudPhone客户端实例</param>
        public static void RegisterClient(IntPtr handle, IClient client)
        { 
            // TryAdd leaves an existing entry in place, so a second registration of the same
            // handle value is silently ignored. PaaSClient.Dispose removes the entry before
            // freeing the handle, so an address that the SDK reuses later can be registered again.
            _clients.TryAdd(handle, client);
        }

        /// <summary>
        /// 注销客户端实例
        /// </summary>
        /// <param name="handle">客户端句柄</param>
        public static void UnregisterClient(IntPtr handle)
        {
            // Removing a key that is not present is a no-op. PaaSClient's static constructor
            // relies on this when it passes IntPtr.Zero only to touch this class.
            _clients.TryRemove(handle, out _);
        }

        /// <summary>
        /// 根据句柄获取客户端实例
        /// </summary>
        /// <param name="handle">客户端句柄</param>
        /// <returns>客户端实例或null</returns>
        public static IClient? GetClient(IntPtr handle)
        {
            // Returning null rather than throwing lets every callback below ignore events for
            // handles that were never registered, that were disposed, or that were cleared by
            // Shutdown.
            return _clients.TryGetValue(handle, out var client) ? client : null;
        }

        /// <summary>
        /// 获取已注册客户端数量
        /// </summary>
        public static int ClientCount => _clients.Count;

        /// <summary>
        /// 启动应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnStartAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            // Every router here follows the same steps: look up the client by the handle value,
            // return if none is found, otherwise convert the arguments and call the client. The
            // client method runs directly on the thread the SDK calls from. An exception that
            // escapes an [UnmanagedCallersOnly] method terminates the process, so IClient
            // implementations must not throw.
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The instance id and message are copied into managed strings before the client
                // sees them. The client therefore never holds the SDK's native buffers.
                client.OnAppStarted(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 停止应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnStopAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppStopped(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 卸载应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnUninstallAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppUninstalled(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 隐藏应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnHideAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppHidden(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 显示应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnDisplayAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppDisplayed(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 应用Root响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnRootAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppRooted(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 禁用应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnDisableAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppDisabled(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 启用应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnEnableAppResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppEnabled(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 安装应用响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnAppInstallResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppInstalled(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 清理应用数据响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnCleanAppDataResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppDataCleaned(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 设备Root响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSystemRootResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnSystemRooted(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 虚拟位置响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnVirtualLocationResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnVirtualLocationSet(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 分辨率修改响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSysResolutionResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnResolutionChanged(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// DPI修改响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSysDpiResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnDpiChanged(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 设置系统属性响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetSysPropResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnSystemPropertySet(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 获取分辨率响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnGetResolutionResponse(void* handle, byte* instanceId, int code, byte* message, int width, int height)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnResolutionReceived(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), width, height);
            }

        }

        /// <summary>
        /// 设置输入法响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        unsafe static void OnSetInputMethodResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnInputMethodSet(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 超时回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnTimeOutResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnTimeoutOccurred(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 图片预览启动回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSysPreviewStartResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnPreviewStarted(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 图片预览停止回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSysPreviewStopResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnPreviewStopped(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 图片预览响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnPreviewResponse(void* handle, byte* instanceId, int code, byte* message, byte* imageData, int imageSize)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // Unlike the text arguments, the image bytes are passed on as a raw pointer with
                // its size, and no copy is made here. A client that needs the data after returning
                // must copy `imageSize` bytes itself.
                client.OnPreviewResponse(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), imageData, imageSize);
            }

        }

        /// <summary>
        /// 截图响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnScreenshotResponse(void* handle, byte* instanceId, int code, byte* message, byte* imageData)
        {
            // Logging happens before the lookup, so screenshot responses are logged even when no
            // client is registered for the handle. The instance id and message are converted
            // twice, once for the log and once for the client.
            Log.Information("OnScreenshotResponse called with instanceId={0}, code={1}, message={2}", Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // Here the image arrives as text and is converted with the same UTF-8 helper as
                // the message, so the client receives it as a string, not as bytes.
                client.OnScreenshotTaken(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), Utf8String.ToString(imageData));
            }
        }

        /// <summary>
        /// 流统计信息回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnStreamStats(void* handle, int videoWidth, int videoHeight, float frameRate, int bitrate, int packetLoss, int latency, int jitter)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // Statistics are forwarded unchanged as plain values, with no instance id and no
                // string conversion.
                client.OnStreamStats(videoWidth, videoHeight, frameRate, bitrate, packetLoss, latency, jitter);
            }

        }

        /// <summary>
        /// 流连接状态回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnStreamConnectionStatus(void* handle, int status, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The raw int is cast straight to CloudPhoneConnectState. A status without a named
                // member still passes through as an unnamed enum value rather than failing, so
                // handlers should allow for values outside the listed names.
                client.OnConnectionStatusChanged((CloudPhoneConnectState)status, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 首帧渲染回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnFirstFrameRendered(void* handle)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This callback carries only the handle, so the client learns which stream
                // rendered its first frame by which instance it is.
                client.OnFirstFrameRendered();
            }

        }

        /// <summary>
        /// 视频帧分辨率变化回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnFrameResolutionChanged(void* handle, int width, int height)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The new frame size is passed through as is. Any resizing of the render target is
                // left to the client.
                client.OnFrameResolutionChanged(width, height);
            }

        }

        /// <summary>
        /// 最大码率设置响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetMaxBitrateResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnMaxBitrateSet(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 暂停流响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnPauseStreamResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // All the bool-only stream responses share OnStreamOperationCompleted, and a fixed
                // operation name tells them apart. Here that name is "PauseStream". Handlers that
                // switch on the name must use exactly the literals passed by these routers.
                client.OnStreamOperationCompleted("PauseStream", success);
            }

        }

        /// <summary>
        /// 恢复流响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnResumeStreamResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This router shares OnStreamOperationCompleted and passes "ResumeStream" as the
                // operation name.
                client.OnStreamOperationCompleted("ResumeStream", success);
            }

        }

        /// <summary>
        /// 设置卡片尺寸响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetCardSizeResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This router shares OnStreamOperationCompleted and passes "SetCardSize" as the
                // operation name.
                client.OnStreamOperationCompleted("SetCardSize", success);
            }

        }

        /// <summary>
        /// 设置视频尺寸响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetVideoSizeResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This router shares OnStreamOperationCompleted and passes "SetVideoSize" as the
                // operation name.
                client.OnStreamOperationCompleted("SetVideoSize", success);
            }

        }

        /// <summary>
        /// 设置画质响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetPictureQualityResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The operation name passed here is "SetPictureQuality", although
                // PaaSClient.SetPictureQuality calls the native setVideoQuality.
                client.OnStreamOperationCompleted("SetPictureQuality", success);
            }

        }

        /// <summary>
        /// 设置视频编解码器硬件加速响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetVideoCodecHwResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This router shares OnStreamOperationCompleted and passes "SetVideoCodecHw" as
                // the operation name.
                client.OnStreamOperationCompleted("SetVideoCodecHw", success);
            }

        }

        /// <summary>
        /// 打开音频响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetAudioOpenResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The audio open and close responses are told apart only by the names
                // "SetAudioOpen" and "SetAudioClose".
                client.OnStreamOperationCompleted("SetAudioOpen", success);
            }

        }

        /// <summary>
        /// 关闭音频响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetAudioCloseResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnStreamOperationCompleted("SetAudioClose", success);
            }

        }

        /// <summary>
        /// 设置屏幕方向响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetScreenOrientationResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This router passes "SetScreenOrientation" as the operation name. It is the
                // response path for PaaSClient.SetScreenOrientation.
                client.OnStreamOperationCompleted("SetScreenOrientation", success);
            }

        }

        /// <summary>
        /// 键盘透传响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetKeyboardPassResponse(void* handle, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This router passes "SetKeyboardPass" as the operation name. The native function
                // table calls this entry setKeyboardPassResponse.
                client.OnStreamOperationCompleted("SetKeyboardPass", success);
            }

        }

        /// <summary>
        /// 认证结果回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnAuthResult(void* handle, int result, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The integer result is forwarded unchanged. Only the message is converted.
                client.OnAuthResult(result, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 麦克风摄像头虚拟占用通知回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnVirtualMicrophoneCameraOccupiedNotify(void* handle, byte microphoneOccupied, byte cameraOccupied, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // Both occupancy flags stay raw bytes here. OnCameraNotify, by contrast, converts
                // its flag to bool.
                client.OnVirtualMicrophoneCameraOccupiedNotify(microphoneOccupied, cameraOccupied, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// 真实键盘状态回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnRealKeyboardStaus(void* handle, int action)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnRealKeyboardStatus(action);
            }

        }

        /// <summary>
        /// 真实键盘窗口显示回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnRealKeyboardWindowShow(void* handle, float y)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnRealKeyboardWindowShow(y);
            }

        }

        /// <summary>
        /// 真实键盘窗口隐藏回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnRealKeyboardWindowHidden(void* handle)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnRealKeyboardWindowHidden();
            }
        }

        /// <summary>
        /// 按键响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSendKeyResponse(void* handle, int keyCode, byte success)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnSendKeyResponse(keyCode, success);
            }
        }

        /// <summary>
        /// 鼠标状态变化回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnMouseChanged(void* handle, int type, int x, int y, int w, int h, int hScroll, int vScroll)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The mouse type and coordinates are forwarded unchanged, including both scroll
                // amounts.
                client.OnMouseChanged(type, x, y, w, h,hScroll,vScroll);
            }
        }

        /// <summary>
        /// 键盘类型回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnKeyboardTypeResponse(void* handle, int keyboardType)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The keyboard type is forwarded as the raw int.
                client.OnKeyboardTypeChanged(keyboardType);
            }
        }

        /// <summary>
        /// 获取全部应用列表响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        public static unsafe void OnGetAllAppListResponse(void* handle, byte* instanceId, int code, byte* message, byte* appList)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The application list arrives as one UTF-8 string and reaches the client as a
                // single string. Any parsing is left to the client.
                client.OnGetAllAppListResponse(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), Utf8String.ToString(appList));
            }
        }

        /// <summary>
        /// 发送文字到剪贴板响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        public static unsafe void OnSendToClipboardPasteResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This is the response path for PaaSClient.SendToClipboardAndExecutePaste, whose
                // own return value is discarded.
                client.OnSendToClipboardPasteResponse(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }
        }

        /// <summary>
        /// Upload and download progress share one client method. The last argument, 1, marks this
        /// as an upload.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnUploadResponse(void* handle, long taskId, byte* filePath, int code, int progress)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The task id is passed back unchanged, so callers match progress to the `taskId`
                // they supplied to uploadFile.
                client.OnFileTransferProgress(taskId, Utf8String.ToString(filePath), code, progress, 1);
            }
        }

        /// <summary>
        /// 文件下载响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnDownloadResponse(void* handle, long taskId, byte* filePath, int code, int progress)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // Passing 0 as the last argument marks this progress as a download, in contrast to
                // the 1 used by OnUploadResponse.
                client.OnFileTransferProgress(taskId, Utf8String.ToString(filePath), code, progress, 0);
            }

        }

        /// <summary>
        /// 设置系统剪贴板响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnClipBoardResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The result of the clipboard set request is routed here.
                client.OnClipboardSet(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 订阅话题响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSubscribeTopicResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The topic subscription result carries no topic name, so a client that subscribes
                // to several topics cannot tell from this callback which one succeeded.
                client.OnTopicSubscribed(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 取消订阅话题响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnUnsubscribeTopicResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnTopicUnsubscribed(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 应用内消息通信响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnAppMessageTransmissionResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnAppMessageTransmitted(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 订阅应用内消息响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSubscribeAppMessageResponse(void* handle, byte* instanceId, int code, byte* message, byte* appMessage)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // Four UTF-8 pointers are converted, and the fourth carries the application's
                // message body.
                client.OnAppMessageReceived(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), Utf8String.ToString(appMessage));
            }

        }

        /// <summary>
        /// 订阅剪贴板响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSubscribeClipboardResponse(void* handle, byte* instanceId, byte* clipboardContent)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // This notification has no result code. Only the instance id and the clipboard
                // text are forwarded.
                client.OnClipboardChanged(Utf8String.ToString(instanceId), Utf8String.ToString(clipboardContent));
            }

        }

        /// <summary>
        /// 吹气设备响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnBlowResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The blow response is routed here.
                client.OnBlowCompleted(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 摇一摇设备响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnShakeResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The shake response is routed here.
                client.OnShakeCompleted(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 获取屏幕方向响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnScreenOrientationResponse(void* handle, byte* instanceId, int code, byte* message, int orientation)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The orientation value is forwarded as a raw int, without casting it to the
                // ScreenOrientation enum.
                client.OnScreenOrientationChanged(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), orientation);
            }

        }

        /// <summary>
        /// 设置导航栏状态响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnSetNavBarVisableResponse(void* handle, byte* instanceId, int code, byte* message)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                client.OnNavBarVisibilitySet(Utf8String.ToString(instanceId), code, Utf8String.ToString(message));
            }

        }

        /// <summary>
        /// 获取导航栏状态响应回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnGetNavBarStatusResponse(void* handle, byte* instanceId, int code, byte* message, int status)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The navigation bar status arrives as a raw int.
                client.OnNavBarStatusReceived(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), status);
            }

        }

        /// <summary>
        /// 服务端播报消息回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnServerMsgNotice(void* handle, byte* data)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // A server notice has only a data string. There is no instance id or result code.
                client.OnServerMsgNotice(Utf8String.ToString(data));
            }

        }

        /// <summary>
        /// 相机状态变化通知 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnCameraNotify(void* handle, byte enable, int width, int height, int fps)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The native `bool` arrives as a byte and is converted with `!= 0`, so any nonzero
                // value reads as true.
                client.OnCameraNotify(enable != 0, width, height, fps);
            }
        }

        /// <summary>
        /// 文本消息通知 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnCustomMsgNotify(void* handle, byte* pusher, byte* userData)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // Both pushed strings are converted here, and the pusher comes first.
                client.OnCustomMessage(Utf8String.ToString(pusher), Utf8String.ToString(userData));
            }
        }

        /// <summary>
        /// Root操作结果回调 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnGetSystemRootResponse(void* handle, byte* instanceId, int code, byte* message, int root)
        {
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The root state is forwarded as the raw int from the SDK.
                client.OnGetSystemRootResponse(Utf8String.ToString(instanceId), code, Utf8String.ToString(message), root);
            }
        }

        /// <summary>
        /// 云手机spt虚拟Gps变化通知 - 回调路由到对应客户端
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvStdcall) })]
        static unsafe void OnGpsVariationChange(void* handle, byte* instanceId, int code, byte* longitude, byte* latitude)
        {

            // The same lookup pattern applies. Longitude and latitude arrive as text, not as
            // numbers.
            var client = GetClient((IntPtr)handle);
            if (client is not null)
            {
                // The coordinates are passed on as strings, so any parsing to numbers is left to
                // the client.
                client.OnGpsVariationChange(Utf8String.ToString(instanceId), code, Utf8String.ToString(longitude), Utf8String.ToString(latitude));
            }
        }
        /// <summary>
        /// 清理所有客户端实例（仅在应用程序退出时使用）
        /// </summary>
        public static void Shutdown()
        {
            // Shutdown empties the map without disposing any client or freeing any native handle.
            // After it runs, every callback is dropped, and a later PaaSClient.Dispose only
            // performs a no-op removal before freeing its handle.
            _clients.Clear();
        }
    }
}
