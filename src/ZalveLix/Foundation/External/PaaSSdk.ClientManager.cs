/*
 * Builds the table of native callback pointers that the SDK calls back into, and hands it over by
 * calling Initialize. A static constructor runs once per process, on first use of ClientManager,
 * so the table is built only once. The table lives in memory from AllocHGlobal, which the garbage
 * collector never moves, so its address stays fixed while the SDK keeps it. Every slot holds a raw
 * function pointer to a static handler taken with the address-of operator, so no delegate objects
 * are created that would have to be kept alive for the native side. A new handler needs both a
 * slot in the struct and an assignment here; a slot left out stays zero.
 */
using System.Runtime.InteropServices;

namespace ZalveLix.Foundation.External;

public unsafe partial class PaaSSdk
{
    public static unsafe partial class ClientManager
    {
        /// <summary>
        /// 在随进程常驻的非托管内存中建一次 SDK 回调表，并交给 SDK
        /// </summary>
        static ClientManager()
        {
            // Sized with sizeof of the callback struct so the block matches its native layout
            // exactly. The untyped handle and the typed pointer both refer to this one block.
            callbacksMemory = Marshal.AllocHGlobal(sizeof(CloudPhoneCallback));
            callbacks = (CloudPhoneCallback*)callbacksMemory;
            *callbacks = new CloudPhoneCallback
            {
                startAppResponse = &OnStartAppResponse,
                stopAppResponse = &OnStopAppResponse,
                unInstallAppResponse = &OnUninstallAppResponse,
                hideAppResponse = &OnHideAppResponse,
                displayAppResponse = &OnDisplayAppResponse,
                rootAppResponse = &OnRootAppResponse,
                disableAppResponse = &OnDisableAppResponse,
                enableAppResponse = &OnEnableAppResponse,
                systemRootResponse = &OnSystemRootResponse,
                sysPreviewStartResponse = &OnSysPreviewStartResponse,
                sysPreviewStopResponse = &OnSysPreviewStopResponse,
                virtualLocationResponse = &OnVirtualLocationResponse,
                sysResolutionResponse = &OnSysResolutionResponse,
                sysDpiResponse = &OnSysDpiResponse,
                previewResponse = &OnPreviewResponse,
                cleanAppDataResponse = &OnCleanAppDataResponse,
                appInstallResponse = &OnAppInstallResponse,
                setSysPropResponse = &OnSetSysPropResponse,
                onTimeOutResponse = &OnTimeOutResponse,
                onSetInputMethodResponse = &OnSetInputMethodResponse,
                onGetResolutionResponse = &OnGetResolutionResponse,
                downloadResponse = &OnDownloadResponse,
                uploadResponse = &OnUploadResponse,
                clipBoardResponse = &OnClipBoardResponse,
                subscribeTopicResponse = &OnSubscribeTopicResponse,
                unsubscribeTopicResponse = &OnUnsubscribeTopicResponse,
                appMessageTransmissionResponse = &OnAppMessageTransmissionResponse,
                subscribeAppMessageResponse = &OnSubscribeAppMessageResponse,
                subscribeClipboardResponse = &OnSubscribeClipboardResponse,
                screenshotResponse = &OnScreenshotResponse,
                keyboardTypeResponse = &OnKeyboardTypeResponse,
                onBlowResponse = &OnBlowResponse,
                onShakeResponse = &OnShakeResponse,
                onScreenOrientationResponse = &OnScreenOrientationResponse,
                onSetNavBarVisableResponse = &OnSetNavBarVisableResponse,
                onGetNavBarStatusResponse = &OnGetNavBarStatusResponse,
                onGetAllAppListResponse = &OnGetAllAppListResponse,
                onSendToClipboardPasteResponse = &OnSendToClipboardPasteResponse,
                onGpsVariationChange = &OnGpsVariationChange,
                getSystemRootResponse = &OnGetSystemRootResponse,
                onStreamStats = &OnStreamStats,
                onStreamConnectionStatus = &OnStreamConnectionStatus,
                sendKeyResponse = &OnSendKeyResponse,
                setMaxBitrateResponse = &OnSetMaxBitrateResponse,
                pauseStreamResponse = &OnPauseStreamResponse,
                resumeStreamResponse = &OnResumeStreamResponse,
                setCardSizeResponse = &OnSetCardSizeResponse,
                setAudioOpenResponse = &OnSetAudioOpenResponse,
                setAudioCloseResponse = &OnSetAudioCloseResponse,
                setVideoSizeResponse = &OnSetVideoSizeResponse,
                setPictureQualityResponse = &OnSetPictureQualityResponse,
                setVideoCodecHwResponse = &OnSetVideoCodecHwResponse,
                setKeyboardPassResponse = &OnSetKeyboardPassResponse,
                onFrameResultionChanned = &OnFrameResolutionChanged,
                onFirstFrameRendered = &OnFirstFrameRendered,
                setScreenOrientationResponse = &OnSetScreenOrientationResponse,
                onMouseChanned = &OnMouseChanged,
                onAuthResult = &OnAuthResult,
                virtualMicrophoneCameraOccupiedNotify = &OnVirtualMicrophoneCameraOccupiedNotify,
                onRealKeyboardWindowHidden = &OnRealKeyboardWindowHidden,
                onRealKeyboardWindowShow = &OnRealKeyboardWindowShow,
                onRealKeyboardStaus = &OnRealKeyboardStaus,
                customMsgNotify = &OnCustomMsgNotify,
                serverMsgNotice = &OnServerMsgNotice,
                onCameraNotify = &OnCameraNotify,
            };
            // Runs only after every slot has been written, so the table is complete before the SDK
            // is initialized.
            Initialize();
        }
    }
}
