/*
 * Binds a native media-streaming library to managed code at run time, exposing each native
 * function as a static delegate field. The static constructor loads "mediastream.dll" once, looks
 * up every named export and wraps it with Marshal.GetDelegateForFunctionPointer into the matching
 * Cdecl delegate type. Callers go only through these static fields: a handle returned by
 * CreateMediaStream is passed as the first nint argument of per-stream calls such as Start, Stop,
 * SendData or GetStats, and managed callbacks are handed to native code through the Set* fields.
 * An export that is not found leaves its field null, and if the library does not load, every field
 * stays null, so each field should be checked before it is invoked.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Serilog;
using static ZalveLix.Media.VMediaStream;

namespace ZalveLix.Media
{
    [SuppressMessage("Performance", "CA1806:Do not ignore method results")]
    public class VMediaStream
    {
        /// <summary>
        /// Every delegate type here carries the Cdecl attribute so the marshaller matches the
        /// calling convention of the native exports; a mismatch would unbalance the stack on 32-bit
        /// x86 when the function returns.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate nint CreateMediaStreamDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DeleteMediaStreamDelegate(nint mediaStream);

        /// <summary>
        /// The data pointer is passed through unchanged, so the caller must keep the buffer pinned
        /// (for example inside a fixed block) for the whole call, with size as its byte count; the
        /// bool is marshalled as one byte (I1) instead of the default four-byte Win32 BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate void SendDataDelegate(nint ptr, byte* data, int size, [MarshalAs(UnmanagedType.I1)] bool binary);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetPauseSendControlDelegate(nint ptr, [MarshalAs(UnmanagedType.I1)] bool enable);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DeleteDelegate();

        /// <summary>
        /// Takes no stream handle, so it acts on the library as a whole; with no CharSet given,
        /// each string is passed as a null-terminated ANSI copy that exists only for the duration
        /// of the call.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SendNatsDataDelegate(string url, string sub, string data, int timeout);


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SendKeyDelegate(nint ptr, int keyCode);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SendKeyCodeDelegate(nint ptr, int keyCode, int action, int metadata);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetBitRateDelegate(nint ptr, int bitrate);

        /// <summary>
        /// The On* delegate types describe callbacks that native code invokes; ptr identifies the
        /// stream the event belongs to.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnIceConnected(nint ptr);

        /// <summary>
        /// Only the address and length of the bytes arrive here; a handler that needs the data must
        /// copy it, for example with Marshal.Copy into a new byte array of length bytes.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnChannelData(nint ptr, nint data, int length, [MarshalAs(UnmanagedType.I1)] bool binary);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnIceDisConnected(nint ptr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnChannelConnect(nint ptr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnFrameResolutionChannel(nint ptr, int width, int height);

        /// <summary>
        /// Carries no stream handle, unlike the other callbacks, so a handler cannot tell which
        /// stream (if any) the message relates to except through room.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnNatsData(string room, string message);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnDisConnected(nint ptr);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnStatsDeliverd(nint ptr, string json);
        
        /// <summary>
        /// Returns nothing, so any statistics produced cannot come back through this call itself.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void GetStatsDelegate(nint mediaStream);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnMouseChanged(nint ptr, int type, int x, int y, int w, int h);

        /// <summary>
        /// The Set* registration delegates pass a managed delegate to native code as a function
        /// pointer. The managed code must keep that delegate instance referenced, for example in a
        /// static field, for as long as native code may call it; otherwise the garbage collector
        /// can reclaim it and the next callback jumps into freed memory.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetIceConnectedDelegate(OnIceConnected callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetChannelDataDelegate(OnChannelData callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetIceDisConnectedDelegate(OnIceDisConnected callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetChannelConnectDelegate(OnChannelConnect callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetOnFrameResolutionChannelDelegate(OnFrameResolutionChannel callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetNatsDataDelegate(OnNatsData callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetDisConnectedDelegate(OnDisConnected callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetStatsDeliverdDelegate(OnStatsDeliverd callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetMouseChangedDelegate(OnMouseChanged callback);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void InitDelegate();

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetLandscapeRenderingDelegate(nint ptr, [MarshalAs(UnmanagedType.I1)] bool enable);

        /// <summary>
        /// p1 and p2 are passed along as received; the two strings arrive as ANSI char* converted
        /// to managed strings.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnIceSelectedCandidatePairChangedDelegate(nint ptr, string local, string remote, int p1, string p2);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetIceSelectedCandidatePairChangedDelegate(OnIceSelectedCandidatePairChangedDelegate onIceSelectedCandidatePairChanged);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetLogMessageDelegate(OnLogMessageDelegate onLogMessage);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnLogMessageDelegate(nint ptr, string message);

        /// <summary>
        /// Differs from SetLogMessage: that registers the callback for the library, while this one
        /// takes a stream handle, a level and a one-byte enable flag.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetLogMessageCallbackDelegate(nint mediaStream, int level, [MarshalAs(UnmanagedType.I1)] bool enable);

        /// <summary>
        /// The parameter order and types must match the native Start signature exactly, since
        /// marshalling is positional; the int result is returned to the caller unchanged. The info
        /// array is marshalled as a pointer to its first struct, so the native side learns its
        /// length only from iceInfoCount: for two ICE entries, info has length 2 and iceInfoCount
        /// is 2. hwnd is a native window handle passed through as is.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int StartDelegate(
            nint mediaStream,
            string uri, 
            string room,
            string videoCode,
            int fps,
            int bitrate,
            int width,
            int height,
            [MarshalAs(UnmanagedType.I1)] bool localVideoCallEnable,
            [MarshalAs(UnmanagedType.I1)] bool localAudioCallEnabled,
            [MarshalAs(UnmanagedType.I1)] bool localVideoReceiveEnable,
            [MarshalAs(UnmanagedType.I1)] bool localAudioReceiveEnabled,
            [MarshalAs(UnmanagedType.I1)] bool remoteVideoCallEnable,
            [MarshalAs(UnmanagedType.I1)] bool remoteAudioCallEnabled,
            [MarshalAs(UnmanagedType.I1)] bool remoteVideoReceiveEnable,
            [MarshalAs(UnmanagedType.I1)] bool remoteAudioReceiveEnabled,
            int cardWidth,
            int cardHeight,
            int cardDensity,
            string authToken,
            nint hwnd,
            VIceInfo[] info,
            int iceInfoCount
            );


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void StopDelegate(nint mediaStream);

        /// <summary>
        /// The static fields start out null and are filled only by the static constructor, one per
        /// export that was found.
        /// </summary>
        public static SetIceConnectedDelegate SetIceConnected;
        public static SetChannelDataDelegate SetChannelData;
        public static SetIceDisConnectedDelegate SetIceDisConnected;
        public static SetChannelConnectDelegate SetChannelConnect;
        public static SetOnFrameResolutionChannelDelegate SetFrameResolutionChannel;
        public static SetNatsDataDelegate SetNatsData;
        public static SetDisConnectedDelegate SetDisConnected;
        public static CreateMediaStreamDelegate CreateMediaStream;
        public static DeleteMediaStreamDelegate DeleteMediaStream;
        public static InitDelegate Init;
        public static StartDelegate Start;
        public static StopDelegate Stop;
        public static SendDataDelegate SendData;
        public static DeleteDelegate Delete;
        public static SendNatsDataDelegate SendNatsData;
        public static SendKeyDelegate SendKey;
        public static SendKeyCodeDelegate SendKeyCode;
        public static SetBitRateDelegate SetBitRate;
        public static SetStatsDeliverdDelegate SetStatsDeliverd;
        public static SetMouseChangedDelegate SetMouseChanged;
        public static GetStatsDelegate GetStats;
        public static SetLandscapeRenderingDelegate SetLandscapeRendering;
        public static SetPauseSendControlDelegate SetPauseSendControl;
        public static SetIceSelectedCandidatePairChangedDelegate SetIceSelectedCandidatePairChanged;
        public static SetLogMessageDelegate SetLogMessage;
        public static SetLogMessageCallbackDelegate SetLogMessageCallback;

        /// <summary>
        /// The bool here has no MarshalAs attribute, so it is marshalled as a four-byte Win32 BOOL
        /// rather than the one-byte form used by the other delegates in this class.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetPrelinkEnableDelegate(
            nint mediaStream,
            bool enable
            );

        public static SetPrelinkEnableDelegate SetPrelinkEnable;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnIceConnectStatusDelegate(nint ptr, int iceConnectionState);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetIceConnectStatusDelegate(OnIceConnectStatusDelegate onIceConnectStatus);

        public static SetIceConnectStatusDelegate SetIceConnectStatus;

        /// <summary>
        /// Unlike Start, takes only a stream handle and a window handle, and returns the native int
        /// result.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int StartPrelinkPlayDelegate(
            nint mediaStream,
            nint hwnd           
            );

        public static StartPrelinkPlayDelegate StartPrelinkPlay;

        /// <summary>
        /// Returns a native sink handle that is meant to be passed back to LogDeleteSink; the
        /// managed side treats it as an opaque value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate nint LogAddSinkDelegate(string dirPath, int maxFileSize);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LogDeleteSinkDelegate(nint sink);
        

        public static LogAddSinkDelegate LogAddSink;
        public static LogDeleteSinkDelegate LogDeleteSink;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetVideoRotationDelegate(
            nint mediaStream,
            int rotation
            );

        public static SetVideoRotationDelegate SetVideoRotation;

        /// <summary>
        /// As with SetPrelinkEnable, this bool has no MarshalAs attribute and so goes as a
        /// four-byte value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetScaleDelegate(
            nint mediaStream,
            bool scale
            );

        public static SetScaleDelegate SetScale;


        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnAuthResultDelegate(nint handle, int code, string msg);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetAuthResultDelegate(OnAuthResultDelegate onAuth);

        public static SetAuthResultDelegate SetAuthResult;

        /// <summary>
        /// Without a StructLayout attribute a C# struct is laid out sequentially, so the field
        /// order here must match the native struct; the two strings are marshalled as ANSI char*
        /// pointers inside each element.
        /// </summary>
        public struct VIceInfo
        {
            public string ip;
            public string internalIpPort;
            public int type;
            public VIceInfo(string ip, string internalIpPort, int type)
            {
                this.ip = ip;
                this.internalIpPort = internalIpPort;
                this.type = type;
            }
        }


        /// <summary>
        /// Like the other NATS entries, this takes no stream handle and acts on the library as a
        /// whole.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void AddNatsUrlDelegate(string msg);
        public static AddNatsUrlDelegate AddNatsUrl;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DisconnectAllNatsDelegate();
        public static DisconnectAllNatsDelegate DisconnectAllNats;



        /// <summary>
        /// data is a raw native pointer whose layout is not described here; a handler must read it
        /// with Marshal methods rather than as a managed object.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OnMicrophoneCameraOccupiedNotifyDelegate(nint handle, nint data);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SetMcOccupiedNotifyDelegate(OnMicrophoneCameraOccupiedNotifyDelegate onMicrophoneCameraOccupiedNotify);

        public static SetMcOccupiedNotifyDelegate SetMcOccupiedNotify;

        /// <summary>
        /// microphone and camera are passed as single bytes; userData goes as an ANSI string copy.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void SubscribeVirtualMicrophoneCameraDelegate(nint handle,byte microphone, byte camera,string userData);

        public static SubscribeVirtualMicrophoneCameraDelegate SubscribeVirtualMicrophoneCamera;


        /// <summary>
        /// The private constructor stops instances from being created, so the class is used only
        /// through its static members.
        /// </summary>
        private VMediaStream()
        {

        }

        /// <summary>
        /// The runtime runs this static constructor once, thread-safely, before the first access to
        /// any static member, so the loading below happens at most once per process and is never
        /// retried.
        /// </summary>
        static VMediaStream()
        {
            try
            {
                 // A bare file name makes the loader search the platform's default library paths,
                 // starting with the application directory; TryLoad reports failure by returning
                 // false rather than throwing.
                 var success = NativeLibrary.TryLoad("mediastream.dll", out var nativelibrary_pointer);
                if (!success)
                {
                    Log.Error("DllImport mediastream.dll not load");
                    // Returning here leaves every delegate field null for the lifetime of the
                    // process, because the static constructor will not run again.
                    return;
                    
                }

                // Each lookup follows one pattern: TryGetExport returns false for an export the
                // library lacks, so that field stays null and the remaining lookups still run.
                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetIceConnected", out var SetIceConnectedPointer))
                {
                    SetIceConnected = Marshal.GetDelegateForFunctionPointer<SetIceConnectedDelegate>(SetIceConnectedPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetChannelData", out var SetChannelDataPointer))
                {
                    SetChannelData = Marshal.GetDelegateForFunctionPointer<SetChannelDataDelegate>(SetChannelDataPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetIceDisConnected", out var SetIceDisConnectedPointer))
                {
                    SetIceDisConnected = Marshal.GetDelegateForFunctionPointer<SetIceDisConnectedDelegate>(SetIceDisConnectedPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetChannelConnect", out var SetChannelConnectPointer))
                {
                    SetChannelConnect = Marshal.GetDelegateForFunctionPointer<SetChannelConnectDelegate>(SetChannelConnectPointer);
                }

                // The export name string is spelled differently from the field name; the lookup
                // matches the native symbol exactly, so this string must stay as it is or the
                // field will remain null.
                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetFrameResultionChanned", out var SetFrameResolutionChannelDelegatePointer))
                {
                    SetFrameResolutionChannel = Marshal.GetDelegateForFunctionPointer<SetOnFrameResolutionChannelDelegate>(SetFrameResolutionChannelDelegatePointer);
                }


                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetNatsData", out var SetNatsDataPointer))
                {
                    SetNatsData = Marshal.GetDelegateForFunctionPointer<SetNatsDataDelegate>(SetNatsDataPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetDisConnected", out var SetDisConnectedPointer))
                {
                    SetDisConnected = Marshal.GetDelegateForFunctionPointer<SetDisConnectedDelegate>(SetDisConnectedPointer);
                }    


                // CreateMediaStream supplies the handle that the per-stream delegates take as
                // their first argument; DeleteMediaStream is the call that takes that handle back.
                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "CreateMediaStream", out var CreateMediaStreamPointer))
                {
                    CreateMediaStream = Marshal.GetDelegateForFunctionPointer<CreateMediaStreamDelegate>(CreateMediaStreamPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "DeleteMediaStream", out var DeleteMediaStreamPointer))
                {
                    DeleteMediaStream = Marshal.GetDelegateForFunctionPointer<DeleteMediaStreamDelegate>(DeleteMediaStreamPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "Start", out var StartPointer))
                {
                    Start = Marshal.GetDelegateForFunctionPointer<StartDelegate>(StartPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "Stop", out var StopPointer))
                {
                    Stop = Marshal.GetDelegateForFunctionPointer<StopDelegate>(StopPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SendData", out var SendDataPointer))
                {
                    SendData = Marshal.GetDelegateForFunctionPointer<SendDataDelegate>(SendDataPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SendNatsData", out var SendNatsDataPointer))
                {
                    SendNatsData = Marshal.GetDelegateForFunctionPointer<SendNatsDataDelegate>(SendNatsDataPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "Delete", out var DeletePointer))
                {
                    Delete = Marshal.GetDelegateForFunctionPointer<DeleteDelegate>(DeletePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SendKey", out var SendKeyPointer))
                {
                    SendKey = Marshal.GetDelegateForFunctionPointer<SendKeyDelegate>(SendKeyPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SendKeyCode", out var SendKeyCodePointer))
                {
                    SendKeyCode = Marshal.GetDelegateForFunctionPointer<SendKeyCodeDelegate>(SendKeyCodePointer);
                }

                // The native symbol is "SetBitrate" with a lower-case r, while the field is
                // SetBitRate; the string must match the export exactly.
                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetBitrate", out var SetBitRatePointer))
                {
                    SetBitRate = Marshal.GetDelegateForFunctionPointer<SetBitRateDelegate>(SetBitRatePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetStatsDeliverd", out var SetStatsDeliverdDelegatePointer))
                {
                    SetStatsDeliverd = Marshal.GetDelegateForFunctionPointer<SetStatsDeliverdDelegate>(SetStatsDeliverdDelegatePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "GetStats", out var GetStatsDelegatePointer))
                {
                    GetStats = Marshal.GetDelegateForFunctionPointer<GetStatsDelegate>(GetStatsDelegatePointer);
                }



                // As with the frame-resolution export, the native symbol name differs from the
                // field name and must be kept as written.
                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetMouseChanned", out var SetMouseChangedDelegatePointer))
                {
                    SetMouseChanged = Marshal.GetDelegateForFunctionPointer<SetMouseChangedDelegate>(SetMouseChangedDelegatePointer);
                }

                // Init and Delete take no handle, so they act on the library as a whole rather
                // than on one stream.
                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "Init", out var InitDelegatePointer))
                {
                    Init = Marshal.GetDelegateForFunctionPointer<InitDelegate>(InitDelegatePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetLandscapeRendering", out var SetLandscapeRenderingDelegatePointer))
                {
                    SetLandscapeRendering = Marshal.GetDelegateForFunctionPointer<SetLandscapeRenderingDelegate>(SetLandscapeRenderingDelegatePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetPauseSendControl", out var SetPauseSendControlPointer))
                {
                    SetPauseSendControl = Marshal.GetDelegateForFunctionPointer<SetPauseSendControlDelegate>(SetPauseSendControlPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetIceSelectedCandidatePairChanged", out var SetIceSelectedCandidatePairChangedDelegatePointer))
                {
                    SetIceSelectedCandidatePairChanged = Marshal.GetDelegateForFunctionPointer<SetIceSelectedCandidatePairChangedDelegate>(SetIceSelectedCandidatePairChangedDelegatePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetLogMessage", out var SetLogMessageDelegatePointer))
                {
                    SetLogMessage = Marshal.GetDelegateForFunctionPointer<SetLogMessageDelegate>(SetLogMessageDelegatePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetLogMessageCallback", out var SetLogMessageCallbackDelegatePointer))
                {
                    SetLogMessageCallback = Marshal.GetDelegateForFunctionPointer<SetLogMessageCallbackDelegate>(SetLogMessageCallbackDelegatePointer);
                }

               
                // From here on the lookups fill the fields declared after the main block of
                // delegates; their order does not matter, because each export is resolved on its
                // own.
                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetPrelinkEnable", out var SetPrelinkEnablePointer))
                {
                    SetPrelinkEnable = Marshal.GetDelegateForFunctionPointer<SetPrelinkEnableDelegate>(SetPrelinkEnablePointer);
                }


                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetIceConnectStatus", out var SetIceConnectStatusPointer))
                {
                    SetIceConnectStatus = Marshal.GetDelegateForFunctionPointer<SetIceConnectStatusDelegate>(SetIceConnectStatusPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "StartPrelinkPlay", out var StartPrelinkPlayPointer))
                {
                    StartPrelinkPlay = Marshal.GetDelegateForFunctionPointer<StartPrelinkPlayDelegate>(StartPrelinkPlayPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "LogAddSink", out var LogAddSinkPointer))
                {
                    LogAddSink = Marshal.GetDelegateForFunctionPointer<LogAddSinkDelegate>(LogAddSinkPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "LogDeleteSink", out var LogDeleteSinkPointer))
                {
                    LogDeleteSink = Marshal.GetDelegateForFunctionPointer<LogDeleteSinkDelegate>(LogDeleteSinkPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetVideoRotation", out var SetVideoRotationPointer))
                {
                    SetVideoRotation = Marshal.GetDelegateForFunctionPointer<SetVideoRotationDelegate>(SetVideoRotationPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetScale", out var SetScalePointer))
                {
                    SetScale = Marshal.GetDelegateForFunctionPointer<SetScaleDelegate>(SetScalePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetAuthResult", out var SetAuthResultPointer))
                {
                    SetAuthResult = Marshal.GetDelegateForFunctionPointer<SetAuthResultDelegate>(SetAuthResultPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "AddNatsUrl", out var AddNatsUrlDelegatePointer))
                {
                    AddNatsUrl = Marshal.GetDelegateForFunctionPointer<AddNatsUrlDelegate>(AddNatsUrlDelegatePointer);
                }


                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "DisconnectAllNats", out var DisconnectAllNatsDelegatePointer))
                {
                    DisconnectAllNats = Marshal.GetDelegateForFunctionPointer<DisconnectAllNatsDelegate>(DisconnectAllNatsDelegatePointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SetMcOccupiedNotify", out var SetMcOccupiedNotifyPointer))
                {
                    SetMcOccupiedNotify = Marshal.GetDelegateForFunctionPointer<SetMcOccupiedNotifyDelegate>(SetMcOccupiedNotifyPointer);
                }

                if (NativeLibrary.TryGetExport(nativelibrary_pointer, "SubscribeVirtualMicrophoneCamera", out var SubscribeVirtualMicrophoneCameraPointer))
                {
                    SubscribeVirtualMicrophoneCamera = Marshal.GetDelegateForFunctionPointer<SubscribeVirtualMicrophoneCameraDelegate>(SubscribeVirtualMicrophoneCameraPointer);
                }
            }
            catch (Exception ex) {
                // An exception thrown part way through is logged and swallowed: fields assigned
                // before it keep their delegates, later ones stay null, and nothing is rethrown to
                // the first caller of the class.
                Log.Error(ex, "ZalveLix");
            }
        }
    }
}
