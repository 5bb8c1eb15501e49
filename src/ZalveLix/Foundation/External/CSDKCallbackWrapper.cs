/*
 * Owns one native cloud phone handle for its whole lifetime. The constructor creates the handle
 * and registers the instance with ClientManager. Each command first checks that the object is not
 * disposed and then forwards the call to NativeMethods: text that the native side takes as byte*
 * is converted to UTF-8 buffers scoped by using, and native byte results become bool by testing
 * against 0. Results that the native library reports later arrive at the empty virtual On*
 * methods, which derived types override. Dispose unregisters the instance and frees the handle
 * exactly once, and the finalizer repeats that work if Dispose was never called.
 */
using System;
using System.Collections.Concurrent;
using ZalveLix.Foundation.Helpers;

namespace ZalveLix.Foundation.External;

public unsafe partial class PaaSSdk
{
    /// <summary>
    /// PaaS SDK客户端包装类
    /// </summary>
    public partial class PaaSClient : IClient, IDisposable
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is created or any static
        /// member such as GetSdkVersion is used. That makes the manager call here run before any
        /// RegisterClient call from an instance constructor.
        /// </summary>
        static PaaSClient()
        {
            // 在类型初始化时设置回调
            ClientManager.UnregisterClient(IntPtr.Zero); // 触发初始化
        }

        /// <summary>
        /// Assigned only in the constructor and never changed afterwards. It is passed to every
        /// native call and, cast to IntPtr, is the value under which this instance is registered
        /// with and unregistered from ClientManager.
        /// </summary>
        private readonly void* handle;
        /// <summary>
        /// Becomes true only at the end of the first Dispose(bool). ThrowIfDisposed reads it before
        /// any native use of handle.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// 创建新的PaaSSdk客户端句柄
        /// </summary>
        public PaaSClient()
        {
            // If creation yields null, the exception is thrown before RegisterClient, so a failed
            // client is never registered.
            handle = NativeMethods.createCloudPhoneHandle();
            if (handle == null)
                throw new InvalidOperationException("Failed to create CloudPhone handle");

            // 注册到客户端管理器
            ClientManager.RegisterClient((IntPtr)handle, this);
        }

        /// <summary>
        /// 获取SDK版本信息
        /// </summary>
        public static string GetSdkVersion()
        {
            // If the conversion of the native version string gives null, callers get an empty
            // string instead.
            return Utf8String.ToString(NativeMethods.getSdkVersion()) ?? "";
        }

        /// <summary>
        /// 获取设备ID
        /// </summary>
        public static string GetDeviceId()
        {
            // Same pattern as GetSdkVersion: a static call that needs no handle, with a null
            // conversion result mapped to an empty string.
            byte* deviceIdPtr = NativeMethods.getDeviceId();
            return Utf8String.ToString(deviceIdPtr) ?? "";
        }

        /// <summary>
        /// 显示应用窗口
        /// </summary>
        protected bool DisplayApp(string instanceId, string host, string internalIp, string token, List<string> packageNames, int timeout = 10)
        {
            ThrowIfDisposed();
            // Builds a native char** from the list. The out handles are whatever must be released
            // together with the pointer array.
            sbyte** packageNamesPtr = UnsafeStringArrayConverter.ConvertToSBytePtrArrayUnsafe(packageNames, out var handles);
            // The entry count comes from packageNames.Count, so an empty list sends 0 entries. The
            // native byte result is not read.
            NativeMethods.displayApp(handle, instanceId, host, internalIp, token, packageNamesPtr, packageNames.Count, timeout);
            // Runs after displayApp has returned, so the native side never sees freed strings
            // during the call.
            UnsafeStringArrayConverter.FreeSBytePtrArrayUnsafe(packageNamesPtr, handles);
            return true; // SDK can't Tell user the result
        }

        /// <summary>
        /// 启动应用
        /// </summary>
        protected bool StartApp(string instanceId, string host, string internalIp, string token, string packageName, int timeout = 10)
        {
            ThrowIfDisposed();
            // A nonzero native byte becomes true. For example, a return of 1 gives true and 0
            // gives false.
            return NativeMethods.startApp(handle, instanceId, host, internalIp, token, packageName, timeout) != 0;
        }

        /// <summary>
        /// 停止应用
        /// </summary>
        protected bool StopApp(string instanceId, string host, string internalIp, string token, string packageName, int timeout = 10)
        {
            ThrowIfDisposed();
            return NativeMethods.stopApp(handle, instanceId, host, internalIp, token, packageName, timeout) != 0;
        }

        /// <summary>
        /// 安装应用（由于文件安装是耗时操作，SDK设计为返回true代表启动安装，实际安装结果通过回调返回）
        /// </summary>
        protected Task<bool> InstallAppAsync(string instanceId, string host, string internalIp, string token, string filePath)
        {
            ThrowIfDisposed();
            // ThrowIfDisposed runs on the caller's thread. The native install then runs on a
            // thread-pool thread, so the caller is not blocked. The lambda captures handle and the
            // strings as they were at call time.
            return Task.Run(() =>
            {
                // The task's result is the native byte compared with 0.
                return NativeMethods.appInstall(handle, instanceId, host, internalIp, token, filePath) != 0;
            });
        }

        /// <summary>
        /// 卸载应用
        /// </summary>
        protected bool UninstallApp(string instanceId, string host, string internalIp, string token, string packageName, int timeout = 10)
        {
            ThrowIfDisposed();
            return NativeMethods.unInstallApp(handle, instanceId, host, internalIp, token, packageName, timeout) != 0;
        }

        protected bool SubscribeTopicMessageTransmission(string instanceId, string host, string internalIp, string token)
        {
            ThrowIfDisposed();
            // Only the topic name differs from SubscribeTopicClipboardTransmission, and both names
            // are fixed strings. The result is true when the native byte is nonzero.
            return NativeMethods.subscribeTopic(handle, instanceId, host, internalIp, token, "message_transmission") != 0;
        }

        protected bool SubscribeTopicClipboardTransmission(string instanceId, string host, string internalIp, string token)
        {
            ThrowIfDisposed();
            return NativeMethods.subscribeTopic(handle, instanceId, host, internalIp, token, "clipboard_transmission") != 0;
        }

        protected bool AppMessageTransmission(string instanceId, string host, string internalIp, string token, string packageName, string messgae)
        {
            ThrowIfDisposed();
            // Package name and message go out as explicit UTF-8 buffers because the native
            // signature takes byte*. The instance strings, by contrast, go through default ANSI
            // string marshaling.
            using var packageNamePtr = packageName.ToUtf8();
            using var messagePtr = messgae.ToUtf8();
            // Both buffers stay alive through this call and are disposed when the method returns.
            return NativeMethods.appMessageTransmission(handle, instanceId, host, internalIp, token, packageNamePtr.Pointer, messagePtr.Pointer) != 0;
        }

        /// <summary>
        /// 开始视频流
        /// </summary>
        protected int StartStream(string uri, IceAddressInfo iceInfo, string instanceId, StreamFormat format,
                                          int videoWidth, int videoHeight, int fps,
                                          int pictureQuality, int cardWidth, int cardHeight, int cardDensity, string authToken,
                                          IntPtr windowHandle, string host, string internalIp, string controlToken)
        {
            ThrowIfDisposed();
            // The address strings must outlive startPullStream because iceAddress stores only
            // their pointers. Declaring them with using here keeps them alive until the method
            // exits.
            using var ipPtr = iceInfo.Address.ToUtf8();
            using var ipPortPtr = iceInfo.InternalIpPort.ToUtf8();
            // A single struct on the stack. Its address is valid only during this method, which
            // covers the native call.
            CIceAddressInfo iceAddress = new()
            {
                address = ipPtr.Pointer,
                internalIpPort = ipPortPtr.Pointer,
                type = iceInfo.Type,
            };
            using var uriPtr = uri.ToUtf8();
            using var instanceIdPtr = instanceId.ToUtf8();
            using var authTokenPtr = authToken.ToUtf8();
            using var hostPtr = host.ToUtf8();
            using var internalIpPtr = internalIp.ToUtf8();
            using var ctrlTokenPtr = controlToken.ToUtf8();
            // Passes &iceAddress with count 1, so exactly one ICE entry reaches native code. The
            // format enum is cast to its int value, and the window handle is widened with ToInt64
            // for the int64_t parameter. The raw int result is returned without converting it to
            // bool.
            return NativeMethods.startPullStream(handle, uriPtr.Pointer, &iceAddress, 1, instanceIdPtr.Pointer, (int)format,
                                videoWidth, videoHeight, fps,
                                pictureQuality, cardWidth, cardHeight, cardDensity, authTokenPtr.Pointer, windowHandle.ToInt64(), hostPtr.Pointer, internalIpPtr.Pointer, ctrlTokenPtr.Pointer);
        }


        /// <summary>
        /// 停止视频流
        /// </summary>
        public bool DisconnectStream()
        {
            ThrowIfDisposed();
            // Returns true when the native byte is nonzero.
            return NativeMethods.disconnectStream(handle) != 0;
        }

        /// <summary>
        /// 暂停流
        /// </summary>
        public bool PauseStream()
        {
            ThrowIfDisposed();
            // Returns true when the native byte is nonzero.
            return NativeMethods.pauseStream(handle) != 0;
        }

        /// <summary>
        /// 恢复流
        /// </summary>
        public bool ResumeStream()
        {
            ThrowIfDisposed();
            // Returns true when the native byte is nonzero.
            return NativeMethods.resumeStream(handle) != 0;
        }

        public void SetPauseSendControl(bool pause)
        {
            ThrowIfDisposed();
            // The bool is encoded as a C bool byte, 1 for true and 0 for false. The native result
            // is not read.
            NativeMethods.setPauseSendControl(handle, (byte)(pause ? 1 : 0));
        }

        /// <summary>
        /// 获取统计信息
        /// </summary>
        protected byte GetStats()
        {
            ThrowIfDisposed();
            // Unlike the neighbouring wrappers, this returns the raw native byte without comparing
            // it with 0.
            return NativeMethods.getStats(handle);
        }

        /// <summary>
        /// 切换视频渲染窗口
        /// </summary>
        public bool SwitchWindowRender(nint hwnd)
        {
            ThrowIfDisposed();
            // The nint window handle is passed straight through to the native int64_t parameter.
            return NativeMethods.switchWindowRender(handle, hwnd) != 0;
        }

        public bool SubscribeVirtualMicrophoneCamera(bool microphone, bool camera, string userData)
        {
            ThrowIfDisposed();
            // The flags and userData use default marshaling. The result is true when the native
            // byte is nonzero.
            return NativeMethods.subscribeVirtualMicrophoneCamera(handle, microphone, camera, userData) != 0;
        }

        /// <summary>
        /// 发送按键
        /// </summary>
        public bool SendKey(int keyCode)
        {
            ThrowIfDisposed();
            // Handle-level key send that needs no instance strings. Returns true when the native
            // byte is nonzero.
            return NativeMethods.sendKey(handle, keyCode) != 0;
        }

        /// <summary>
        /// 分组控制中发送按键
        /// </summary>
        protected bool SendKeyGroupControl(string instanceId, string host, string internalIp, string token, int keyCode)
        {
            ThrowIfDisposed();
            // This overload sends only the key code, through sendKeyForGroupControl.
            return NativeMethods.sendKeyForGroupControl(handle, instanceId, host, internalIp, token, keyCode) != 0;
        }

        /// <summary>
        /// 组控按键操作（支持ACTION_DOWN/ACTION_UP）
        /// </summary>
        protected bool SendKeyGroupControl(string instanceId, string host, string internalIp, string token, int keyCode, int action)
        {
            ThrowIfDisposed();
            // Chosen over the other overload when an action is supplied; it routes to
            // sendKeyCodeForGroupControl instead.
            return NativeMethods.sendKeyCodeForGroupControl(handle, instanceId, host, internalIp, token, keyCode, action) != 0;
        }

        protected bool SendCombinationKeyGroupControl(string instanceId, string host, string internalIp, string token, int keyCode, int action, int metaState)
        {
            ThrowIfDisposed();
            // Adds metaState to the instance-addressed key send and forwards it to
            // sendCombinationKeyForGroupControl.
            return NativeMethods.sendCombinationKeyForGroupControl(handle, instanceId, host, internalIp, token, keyCode, action, metaState) != 0;
        }

        /// <summary>
        /// 发送按键代码
        /// </summary>
        protected bool SendKeyCode(int keyCode, int action, int metaState = 0)
        {
            ThrowIfDisposed();
            // metaState defaults to 0, which sends the key with no modifier state.
            return NativeMethods.sendKeyCode(handle, keyCode, action, metaState) != 0;
        }

        /// <summary>
        /// 发送鼠标事件
        /// </summary>
        protected bool SendMouse(int message, int x, int y, int width, int height, int horizontalScroll = 0, int verticalScroll = 0)
        {
            ThrowIfDisposed();
            // Both scroll amounts default to 0, so a plain move or click sends no scroll.
            return NativeMethods.sendMouse(handle, message, x, y, width, height, horizontalScroll, verticalScroll) != 0;
        }

        /// <summary>
        /// 组控 发送多点触控事件
        /// </summary>
        protected bool SendMultiTouchGroupControl(string instanceId, string host, string internalIp, string token, int action, int x, int y, int width, int height, int id)
        {
            ThrowIfDisposed();
            // Instance-addressed counterpart of SendMultiTouch; all coordinates and the touch id
            // are forwarded unchanged.
            return NativeMethods.sendMultiTouchForGroupControl(handle, instanceId, host, internalIp, token, action, x, y, width, height, id) != 0;
        }

        /// <summary>
        /// 发送多点触控事件
        /// </summary>
        public bool SendMultiTouch(int action, int x, int y, int width, int height, int id)
        {
            ThrowIfDisposed();
            // Uses the handle's own session, with no instance strings, through
            // injectMultiTouchEvent.
            return NativeMethods.injectMultiTouchEvent(handle, action, x, y, width, height, id) != 0;
        }

        /// <summary>
        /// 发送文本
        /// </summary>
        protected bool SendText(string instanceId, string host, string internalIp, string token, string text, int position)
        {
            ThrowIfDisposed();
            // The text is sent as a UTF-8 buffer, so characters outside the ANSI code page survive
            // the call. The buffer is disposed when the method returns.
            using var textPtr = text.ToUtf8();
            return NativeMethods.sendText(handle, instanceId, host, internalIp, token, textPtr.Pointer, position) != 0;
        }

        /// <summary>
        /// 粘贴剪贴板
        /// </summary>
        protected bool ClipBoard(string instanceId, string host, string internalIp, string token, string text, int position)
        {
            ThrowIfDisposed();
            // The content goes to clipBoard as UTF-8. clipBoard's default timeout of 10 is written
            // into the call.
            using var textPtr = text.ToUtf8();

            return NativeMethods.clipBoard(handle, instanceId, host, internalIp, token, textPtr.Pointer) != 0;
        }

        /// <summary>
        /// 获取安装应用列表（返回值代表请求发送结果，结果通过回调通知）
        /// </summary>
        protected void GetAllAppList(string instanceId, string host, string instanceIp, string token)
        {
            ThrowIfDisposed();
            // Passes a fixed timeout of 5 rather than the native default of 10. The native byte
            // result is discarded, so callers get no success flag.
            NativeMethods.getAllAppList(handle, instanceId, host, instanceIp, token, 5);
        }

        /// <summary>
        /// send to clipboard and execute paste
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="host"></param>
        /// <param name="instanceIp"></param>
        /// <param name="token"></param>
        /// <param name="content"></param>
        protected void SendToClipboardAndExecutePaste(string instanceId, string host, string instanceIp, string token, string content)
        {
            ThrowIfDisposed();
            // The content is converted to UTF-8 for the byte* parameter. The native default
            // timeout of 10 applies, and the result is discarded.
            using var contentPtr = content.ToUtf8();
            NativeMethods.sendToClipboardAndExecutePaste(handle, instanceId, host, instanceIp, token, contentPtr.Pointer);
        }

        /// <summary>
        /// 设置分辨率
        /// </summary>
        protected bool SetResolution(string instanceId, string host, string internalIp, string token, int width, int height, int timeout = 10)
        {
            ThrowIfDisposed();
            // The timeout is forwarded and defaults to 10, matching the native default.
            return NativeMethods.setCardResolution(handle, instanceId, host, internalIp, token, width, height, timeout) != 0;
        }

        /// <summary>
        /// 设置DPI
        /// </summary>
        protected bool SetDpi(string instanceId, string host, string internalIp, string token, int dpi, int timeout = 10)
        {
            ThrowIfDisposed();
            // Same pattern as SetResolution, with a single DPI value.
            return NativeMethods.setCardDpi(handle, instanceId, host, internalIp, token, dpi, timeout) != 0;
        }

        /// <summary>
        /// 设置横竖屏方向（直接设置，无回调）
        /// </summary>
        protected bool SetScreenOrientation(int orientation)
        {
            ThrowIfDisposed();
            // A handle-level call that needs no instance strings.
            return NativeMethods.setScreenOrientation(handle, orientation) != 0;
        }

        /// <summary>
        /// 设置最大码率
        /// </summary>
        protected bool SetMaxBitrate(int bitrate)
        {
            ThrowIfDisposed();
            // The bitrate is forwarded unchanged, with no range check here.
            return NativeMethods.setMaxBitrate(handle, bitrate) != 0;
        }

        /// <summary>
        /// 设置卡片尺寸和密度
        /// </summary>
        protected bool SetCardSize(int cardWidth, int cardHeight, int cardDensity)
        {
            ThrowIfDisposed();
            // Width, height and density are forwarded unchanged to setCardSize.
            return NativeMethods.setCardSize(handle, cardWidth, cardHeight, cardDensity) != 0;
        }

        /// <summary>
        /// 设置视频尺寸（仅在视频播放前调用）
        /// </summary>
        protected bool SetVideoSize(int videoWidth, int videoHeight, int fps = 60)
        {
            ThrowIfDisposed();
            // fps defaults to 60 when the caller gives no frame rate.
            return NativeMethods.setVideoSize(handle, videoWidth, videoHeight, fps) != 0;
        }

        protected bool UploadFile(long taskId, string filePath, int uploadType, string ip, string host, string auth)
        {
            ThrowIfDisposed();
            // uploadFile takes string parameters, so these go through default ANSI marshaling
            // without UTF-8 conversion.
            return NativeMethods.uploadFile(handle, taskId, filePath, uploadType, ip, host, auth) != 0;
        }

        protected bool DownloadFile(long taskId, string filePath, string ip, string host, string auth)
        {
            ThrowIfDisposed();
            // All four strings become UTF-8 buffers for the byte* parameters and stay alive
            // through the native call.
            using var filePathPtr = filePath.ToUtf8();
            using var ipPtr = ip.ToUtf8();
            using var hostPtr = host.ToUtf8();
            using var authPtr = auth.ToUtf8();
            return NativeMethods.downloadFile(handle, taskId, filePathPtr.Pointer, ipPtr.Pointer, hostPtr.Pointer, authPtr.Pointer) != 0;
        }

        protected bool DownloadFileEx(long taskId, string filePath, string localFilePath, string ip, string host, string auth, string name)
        {
            ThrowIfDisposed();
            using var filePathPtr = filePath.ToUtf8();
            using var localFilePathPtr = localFilePath.ToUtf8();
            using var ipPtr = ip.ToUtf8();
            using var hostPtr = host.ToUtf8();
            using var authPtr = auth.ToUtf8();
            using var namePtr = name.ToUtf8();
            // enableRename is always passed as 1, so the native side always renames the file to
            // name instead of keeping the original file name.
            return NativeMethods.downloadFileEx(handle, taskId, filePathPtr.Pointer, localFilePathPtr.Pointer, ipPtr.Pointer, hostPtr.Pointer, authPtr.Pointer, 1, namePtr.Pointer) != 0;
        }

        protected void ScreenShot(string instanceId, string host, string internalIp, string token, int quality)
        {
            ThrowIfDisposed();
            // The native result is discarded. quality is forwarded unchanged.
            NativeMethods.screenShot(handle, instanceId, host, internalIp, token, quality);
        }

        protected void Shake(string instanceId, string host, string internalIp, string token, int time = 5)
        {
            ThrowIfDisposed();
            // time defaults to 5, the same as the native default. The result is discarded.
            NativeMethods.shake(handle, instanceId, host, internalIp, token, time);
        }

        protected void Blow(string instanceId, string host, string internalIp, string token, int time = 5)
        {
            ThrowIfDisposed();
            // Same shape as Shake but calls blow.
            NativeMethods.blow(handle, instanceId, host, internalIp, token, time);
        }

        protected void SwitchKeyboardPassthrough(int action)
        {
            ThrowIfDisposed();
            // The handle-level variant; the native result is discarded.
            NativeMethods.switchKeyboardPassthrough(handle, action);
        }

        protected void SwitchKeyboardPassthrough(string instanceId, string host, string internalIp, string token, int action)
        {
            ThrowIfDisposed();
            // This overload forwards action as the type argument of setInputMethod for the
            // addressed instance.
            NativeMethods.setInputMethod(handle, instanceId, host, internalIp, token, action);
        }

        protected void SendKeyboardPassthroughValue(string text)
        {
            ThrowIfDisposed();
            using var textPtr = text.ToUtf8();
            // Sends the text with fixed values: metaState 0, keyCode 0 and action 1.
            NativeMethods.sendKeyboardPassthroughValue(handle, textPtr.Pointer, 0, 0, 1);
        }

        protected void PreviewImageStart(string instanceId, string host, string instanceIp, string token, int w, int h, int q, int ms = 1)
        {
            ThrowIfDisposed();
            // The numbers are formatted into strings in the order interval, width, height,
            // quality. For example, w=720, h=1280, q=80 and ms=1 become "1", "720", "1280", "80".
            // The timeout is fixed at 5.
            NativeMethods.sysPreviewStart(handle, instanceId, host, instanceIp, token, $"{ms}", $"{w}", $"{h}", $"{q}", 5);
        }

        protected void PreviewImageStop(string instanceId, string host, string instanceIp, string token)
        {
            ThrowIfDisposed();
            // sysPreviewStop takes no timeout. Its result is discarded.
            NativeMethods.sysPreviewStop(handle, instanceId, host, instanceIp, token);
        }

        public void InitSignalServer(string signalUrl)
        {
            ThrowIfDisposed();
            // initSignalServer takes no handle, so it acts process-wide, but this method still
            // refuses to run on a disposed client.
            NativeMethods.initSignalServer(signalUrl);
        }

        protected void SetScale(bool sacle)
        {
            ThrowIfDisposed();
            // The flag is forwarded as a C# bool using default marshaling.
            NativeMethods.setScale(handle, sacle);
        }

        /// <summary>
        /// 设置拉流成功后是否自动播放音频
        /// </summary>
        /// <param name="playout"></param>
        public void SetAudioPlayout(bool playout)
        {
            ThrowIfDisposed();
            // The flag is forwarded as a C# bool. setAudioPlayout returns nothing.
            NativeMethods.setAudioPlayout(handle, playout);
        }

        public bool PushCustomMessages(string pusher, string userData)
        {
            ThrowIfDisposed();
            // Both strings become UTF-8 buffers. The result is true when the native byte is
            // nonzero.
            using var pusherPtr = pusher.ToUtf8();
            using var userDataPtr = userData.ToUtf8();
            return NativeMethods.pushCustomMessages(handle, pusherPtr.Pointer, userDataPtr.Pointer) != 0;
        }

        /// <summary>
        /// 设置模式
        /// </summary>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="fps">帧率</param>
        /// <param name="mode">0: 流畅模式, 1: 色彩优先模式, 2: 极速模式</param>
        /// <param name="isAutoBitrate">自适应码率</param>
        public void SetPictureQuality(int width, int height, int fps, int mode, bool isAutoBitrate)
        {
            ThrowIfDisposed();
            // isAutoBitrate is encoded as a C bool byte, 1 or 0. The native result is discarded.
            NativeMethods.setVideoQuality(handle, width, height, fps, mode, (byte)(isAutoBitrate ? 1 : 0));
        }

        #region IClient Interface Implementation

        // 这些方法将被 ClientManager 通过回调调用
        // 如果 PaaSClient 本身不需要处理这些回调，可以保持为空
        // 具体的回调处理由各个功能类（如 CServerDevice）实现

        public virtual void OnAppStarted(string instanceId, int code, string message) { }
        public virtual void OnAppStopped(string instanceId, int code, string message) { }
        public virtual void OnAppInstalled(string instanceId, int code, string message) { }
        public virtual void OnAppUninstalled(string instanceId, int code, string message) { }
        public virtual void OnAppHidden(string instanceId, int code, string message) { }
        public virtual void OnAppDisplayed(string instanceId, int code, string message) { }
        public virtual void OnAppRooted(string instanceId, int code, string message) { }
        public virtual void OnAppDisabled(string instanceId, int code, string message) { }
        public virtual void OnAppEnabled(string instanceId, int code, string message) { }
        public virtual void OnAppDataCleaned(string instanceId, int code, string message) { }
        public virtual void OnSystemRooted(string instanceId, int code, string message) { }
        public virtual void OnVirtualLocationSet(string instanceId, int code, string message) { }
        public virtual void OnResolutionChanged(string instanceId, int code, string message) { }
        public virtual void OnDpiChanged(string instanceId, int code, string message) { }
        public virtual void OnSystemPropertySet(string instanceId, int code, string message) { }
        public virtual void OnInputMethodSet(string instanceId, int code, string message) { }
        public virtual void OnResolutionReceived(string instanceId, int code, string message, int width, int height) { }
        public virtual void OnTimeoutOccurred(string instanceId, int code, string message) { }
        public virtual void OnPreviewStarted(string instanceId, int code, string message) { }
        public virtual void OnPreviewStopped(string instanceId, int code, string message) { }
        /// <summary>
        /// Image data arrives as a raw pointer plus a byte count rather than a managed array, so an
        /// override reads imageSize bytes starting at imageData.
        /// </summary>
        public virtual unsafe void OnPreviewResponse(string instanceId, int code, string message, byte* imageData, int imageSize) { }
        public virtual void OnScreenshotTaken(string instanceId, int code, string message, string imageData) { }
        public virtual void OnStreamStats(int videoWidth, int videoHeight, float frameRate, int bitrate, int packetLoss, int latency, int jitter) { }
        public virtual void OnConnectionStatusChanged(CloudPhoneConnectState status, string message) { }
        public virtual void OnFirstFrameRendered() { }
        public virtual void OnFrameResolutionChanged(int width, int height) { }
        public virtual void OnMaxBitrateSet(string instanceId, int code, string message) { }
        public virtual void OnStreamOperationCompleted(string operation, byte success) { }
        public virtual void OnSendKeyResponse(int keyCode, byte success) { }
        public virtual void OnMouseChanged(int type, int x, int y, int width, int height, int hScroll, int vScroll) { }
        public virtual void OnKeyboardTypeChanged(int keyboardType) { }
        public virtual void OnFileTransferProgress(long taskId, string filePath, int code, int progress, byte isUpload) { }
        public virtual void OnClipboardSet(string instanceId, int code, string message) { }
        public virtual void OnClipboardChanged(string instanceId, string content) { }
        public virtual void OnTopicSubscribed(string instanceId, int code, string message) { }
        public virtual void OnTopicUnsubscribed(string instanceId, int code, string message) { }
        public virtual void OnAppMessageTransmitted(string instanceId, int code, string message) { }
        public virtual void OnAppMessageReceived(string instanceId, int code, string message, string appMessage) { }
        public virtual void OnBlowCompleted(string instanceId, int code, string message) { }
        public virtual void OnShakeCompleted(string instanceId, int code, string message) { }
        public virtual void OnScreenOrientationChanged(string instanceId, int code, string message, int orientation) { }
        public virtual void OnNavBarVisibilitySet(string instanceId, int code, string message) { }
        public virtual void OnNavBarStatusReceived(string instanceId, int code, string message, int status) { }
        public virtual void OnAuthResult(int result, string message) { }
        public virtual void OnVirtualMicrophoneCameraOccupiedNotify(byte microphoneOccupied, byte cameraOccupied, string message) { }
        public virtual void OnRealKeyboardWindowHidden() { }
        public virtual void OnRealKeyboardWindowShow(float y) { }
        public virtual void OnRealKeyboardStatus(int action) { }
        public virtual void OnGetAllAppListResponse(string instanceId, int code, string message, string appList) { }
        public virtual void OnSendToClipboardPasteResponse(string instanceId, int code, string message) { }
        public virtual void OnServerMsgNotice(string data) { }
        public virtual void OnCameraNotify(bool enable, int width, int height, int fps) { }
        public virtual void OnCustomMessage(string pusher, string userData) { }
        public virtual void OnGetSystemRootResponse(string instanceId, int code, string message, int root) { }
        public virtual void OnGpsVariationChange(string instanceId, int code, string longitude, string latitude) { }

        #endregion

        /// <summary>
        /// 转换Ice地址信息，地址字符串在原生调用之后由调用方以 Marshal.FreeCoTaskMem 释放
        /// </summary>
        unsafe CIceAddressInfo[] ConvertIceAddressInfo(IceAddressInfo[] iceInfo)
        {
            // Builds one native struct per input, in the same order as the input array. An empty
            // input yields an empty array.
            var cInfo = new CIceAddressInfo[iceInfo.Length];
            for (int i = 0; i < iceInfo.Length; i++)
            {
                // These UTF-8 buffers are not declared with using, so this method does not dispose
                // them. Their pointers remain in the returned structs after it returns.
                var ipPtr = iceInfo[i].Address.ToUtf8();
                var ipPortPtr = iceInfo[i].InternalIpPort.ToUtf8();
                cInfo[i] = new CIceAddressInfo
                {
                    address = ipPtr.Pointer,
                    internalIpPort = ipPortPtr.Pointer,
                    type = iceInfo[i].Type
                };
            }
            return cInfo;
        }

        private void ThrowIfDisposed()
        {
            // Every wrapper calls this first, so no native call is made with a handle that Dispose
            // has already released.
            if (disposed)
                throw new ObjectDisposedException(nameof(PaaSClient));
        }

        public void Dispose()
        {
            // Releases resources on the explicit path. SuppressFinalize then stops the finalizer
            // from running Dispose(false) later.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Makes a repeat call a no-op, so the handle is never freed twice.
            if (!disposed)
            {
                // 从客户端管理器中注销
                ClientManager.UnregisterClient((IntPtr)handle);

                // handle can be null here when the constructor threw after a failed native create,
                // because the runtime still runs the finalizer for such an object.
                if (handle != null)
                {
                    NativeMethods.freeCreateCloudHandle(handle);
                }
                // Set only after the unregister and free steps, and set regardless of the
                // disposing flag.
                disposed = true;
            }
        }

        ~PaaSClient()
        {
            // Runs only when Dispose was never called, and performs the same unregister and free
            // steps.
            Dispose(false);
        }
    }
}
