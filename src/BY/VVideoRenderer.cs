/*
 * Streams live video and optional audio from a device over a WebSocket and paints the decoded
 * video into a WPF WriteableBitmap. VVideoWebSocket connects, sends a verification code and sorts
 * each incoming message into video, audio or a control frame, raising callbacks for each. The
 * constructor wires those callbacks into two bounded channels. Run connects and then starts one
 * consumer task per channel, and the video task decodes each packet and copies the BGRA result
 * into the bitmap on the UI dispatcher. Dispose closes the socket, completes both channels, waits
 * briefly for the consumers and then frees the decoders.
 */
using FFmpeg.AutoGen;
using Serilog;
using System;
using System.Buffers;
using System.Net.WebSockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ZalveLix.Foundation;
using VGlobal.Foundation;
using WatsonWebsocket;

namespace BY
{
    public partial class VVideoRenderer : IDisposable
    {
        /// <summary>
        /// Owns one WatsonWsClient connection and turns its connect, disconnect and message events
        /// into the three callbacks below.
        /// </summary>
        public class VVideoWebSocket
        {
            private readonly WatsonWsClient client;
            /// <summary>
            /// Passed to every VVideoCommand.ExecuteFrame call so each outgoing command frame
            /// carries it.
            /// </summary>
            private string sn;

            /// <summary>
            /// True between the connect and disconnect events; it is both the IsConnected answer
            /// and the condition that keeps LoopHeartbeat running.
            /// </summary>
            private bool isHeartbeat;
            /// <summary>
            /// Starts as NotVerify; the message handler sets Success or Failed when a 0x5c reply
            /// arrives, and ConnectServerAsync polls it or sets TimeOut.
            /// </summary>
            private VVideoVerifyStatus verifyStatus;
            public bool IsConnected => isHeartbeat;
            public Action<VVideoCode, string> VideoStatusChanged { get; set; }
            public Action<ArraySegment<byte>> VideoDataChanged { get; set; }
            public Action<ArraySegment<byte>> AudioDataChanged { get; set; }

            public VVideoWebSocket(string sn, string ip, int port)
            {
                this.verifyStatus = VVideoVerifyStatus.NotVerify;
                this.sn = sn;
                // The false argument selects a plain connection without TLS.
                client = new WatsonWsClient(ip, port, false);
                client.EnableStatistics = false;
                client.ServerConnected += Client_ServerConnected;
                client.ServerDisconnected += Client_ServerDisconnected;
                client.MessageReceived += Client_MessageReceived;
            }

            private void Client_MessageReceived(object sender, MessageReceivedEventArgs e)
            {
                // Empty messages are dropped. A message starting with 00 00 00 01 is video, one
                // starting with 0xFF is audio, and anything else, including a message of fewer
                // than four bytes that starts with zero, is passed on as unknown and later checked
                // for the control header.
                if (e.Data.Count == 0) return;
                VVideoMessageType msgType = e.Data.Count >= 4 && e.Data[0] == 0 && e.Data[1] == 0 && e.Data[2] == 0 && e.Data[3] == 1 ? VVideoMessageType.VideoID :
                   e.Data[0] == 255 ? VVideoMessageType.AudioID : VVideoMessageType.UnKnowID;
                ProcessData(msgType, e.Data);

            }

            private void Client_ServerConnected(object sender, EventArgs e)
            {
                isHeartbeat = true;
                this.VideoStatusChanged?.Invoke(VVideoCode.NetConnect, "connect");
            }

            private void Client_ServerDisconnected(object sender, EventArgs e)
            {
                isHeartbeat = false;
                this.VideoStatusChanged?.Invoke(VVideoCode.NetDisconnect, "disconnect");
            }

            private void ProcessData(VVideoMessageType msgType, ArraySegment<byte> data)
            {
                // Returns byte 5 of the payload only when the declared length is exactly 8 and the
                // payload starts with 00 00 00 01; any other case gives 0, which matches neither
                // subtype handled below.
                static int GetVideoType(Span<byte> m, int len)
                {
                    int ret = 0;
                    if ((len == 8) && m.Length >= 8 && (m[0] == 0x00 && m[1] == 0x00 && m[2] == 0x00 && m[3] == 0x01))
                    {
                        ret = m[5];
                    }
                    return ret;
                }
                // Also requires bytes 4 to 6 to be 01. A payload of 00 00 00 01 01 01 01 02
                // returns 2. Any payload that fails the checks returns -1, and that value is still
                // reported.
                static int GetScreenDirection(Span<byte> m, int len)
                {
                    int ret = -1;
                    if (len == 8 && m.Length >= 8 && (m[0] == 0x00 && m[1] == 0x00 && m[2] == 0x00 && m[3] == 0x01) && (m[4] == 0x01 && m[5] == 0x01 && m[6] == 0x01))
                    {
                        ret = m[7];
                    }
                    return ret;
                }
                // A verification reply is accepted when its result byte is 0x01 or 0x03; every
                // other value counts as failure.
                static bool CheckVeifyResult(byte l)
                {
                    if (l == 0x03 || l == 0x01) return true;
                    return false;
                }

                if (msgType == VVideoMessageType.VideoID || msgType == VVideoMessageType.AudioID)
                {
                    if (msgType == VVideoMessageType.VideoID)
                    {
                        VideoDataChanged?.Invoke(data);
                    }
                    else
                    {
                        // Audio is forwarded only when VAudioDecoder.CanPlayAudio holds; otherwise
                        // those messages are dropped here.
                        if (VAudioDecoder.CanPlayAudio)
                            AudioDataChanged?.Invoke(data);
                    }
                    
                }
                else if (msgType == VVideoMessageType.UnKnowID && data.Count >= 24 && data[0] == 0x68)
                {
                    // Big-endian length, so header bytes 00 00 00 08 give 8; it is only passed to
                    // the helper functions, which compare it with 8.
                    int realDataLen = data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4];
                    // The slice shares the received array and runs to the end of the message.
                    ArraySegment<byte> realData = data[24..];
                    int msgId = -1;
                    byte command = data[23];
                    // Only the three doorbell commands get a status code; other commands keep -1
                    // and are either handled by the byte checks below or ignored.
                    switch (command)
                    {
                        case 0x0b: msgId = (int)VVideoCode.DisDoorbellBeingCalled; break;
                        case 0x0f: msgId = (int)VVideoCode.DisDoorbellConnect; break;
                        case 0x10: msgId = (int)VVideoCode.DisDoorbellHangup; break;
                    }

                    if (data[23] == 0x5c)
                    {
                        // A reply without a fourth payload byte counts as Failed, which also ends
                        // the wait in ConnectServerAsync.
                        if (realData.Count > 3 && CheckVeifyResult(realData[3]))
                        {
                            this.verifyStatus = VVideoVerifyStatus.Success;
                        }
                        else
                        {
                            this.verifyStatus = VVideoVerifyStatus.Failed;
                        }
                    }
                    else if (data[23] == 0x05)
                    {
                        // Command 0x05 carries a subtype in payload byte 5: 0x01 reports screen
                        // direction and 0x03 reports camera state.
                        int videoType = GetVideoType(realData, realDataLen);
                        if (videoType == 0x01)
                        {
                            int screenDir = GetScreenDirection(realData, realDataLen);
                            this.VideoStatusChanged?.Invoke(VVideoCode.ScreenDirChanged, screenDir.ToString());
                        }
                        else if (videoType == 0x03)
                        {
                            byte status = realData[7];
                            string[] cameraStatus = { "cameraClose", "backCameraOpen", "frontCameraOpen" };
                            // Status values 0, 1 and 2 map to the three names in order; any larger
                            // value is ignored.
                            if (status >= 0 && status < 3)
                            {
                                this.VideoStatusChanged?.Invoke(VVideoCode.CameraStatus, cameraStatus[status]);
                            }
                        }
                    }
                    else if (msgId != -1)
                    {
                        // The status text is the enum member's name, so command 0x10 is reported
                        // as "DisDoorbellHangup".
                        VVideoCode code = (VVideoCode)msgId;
                        this.VideoStatusChanged?.Invoke(code, code.ToString());
                    }
                }
            }
            /// <summary>
            /// Sends command byte 0x20 in a frame built by VVideoCommand.ExecuteFrame. Because the
            /// method is async void, callers cannot await the send and never see its exceptions.
            /// </summary>
            public async void RequestIFrame()
            {
                byte[] cmd = new byte[] { 0x20 };
                byte[] buff = VVideoCommand.ExecuteFrame(sn, cmd, 0, 6);
                await client.SendAsync(buff, WebSocketMessageType.Binary);
            }

            /// <summary>
            /// The resolution and rate commands send ASCII text built by VVideoCommand, wrapped by
            /// the same framing helper with different trailing arguments than the single-byte
            /// commands.
            /// </summary>
            public async void Resolution(uint bit)
            {
                byte[] buff = VVideoCommand.ExecuteFrame(sn, Encoding.ASCII.GetBytes(VVideoCommand.Resolution(bit)), 0, 13);
                await client.SendAsync(buff, WebSocketMessageType.Binary);
            }
            public async void Rate(int bit)
            {
                byte[] buff = VVideoCommand.ExecuteFrame(sn, Encoding.ASCII.GetBytes(VVideoCommand.Rate(bit)), 0, 13);
                await client.SendAsync(buff, WebSocketMessageType.Binary);
            }

            /// <summary>
            /// The eight-byte body has the same 00 00 00 01 01 01 01 prefix that GetScreenDirection
            /// checks in incoming payloads.
            /// </summary>
            private async void SendSearchScreenStatus()
            {
                byte[] buff = new byte[] { 0x00, 0x00, 0x00, 0x01, 0x01, 0x01, 0x01, 0x02 };
                buff = VVideoCommand.ExecuteFrame(sn, buff, 1, 5);
                await client.SendAsync(buff, WebSocketMessageType.Binary);
            }

            private async void SendConfigChannel()
            {
                byte[] buff = new byte[] { 0x07 };
                buff = VVideoCommand.ExecuteFrame(sn, buff, 0, 6);
                await client.SendAsync(buff, WebSocketMessageType.Binary);
            }

            private async void SendIFrameConfigChannel()
            {
                byte[] buff = new byte[] { 0x07, 0x01 };
                buff = VVideoCommand.ExecuteFrame(sn, buff, 0, 6);
                await client.SendAsync(buff, WebSocketMessageType.Binary);
            }

            /// <summary>
            /// The body is 0x04 followed by the code's ASCII bytes, so "1234" becomes 04 31 32 33
            /// 34. Failures, including a null code, are logged instead of thrown, and
            /// ConnectServerAsync then waits until its timeout.
            /// </summary>
            private async void SendVerifyCode(string verifyCode)
            {
                try
                {
                    var codeBytes = System.Text.Encoding.ASCII.GetBytes(verifyCode);
                    var body = new byte[codeBytes.Length + 1];
                    body[0] = 0x04;
                    System.Buffer.BlockCopy(codeBytes, 0, body, 1, codeBytes.Length);
                    var buff = VVideoCommand.ExecuteFrame(sn, body, 0, 6);
                    await client.SendAsync(buff, WebSocketMessageType.Binary);
                }
                catch (Exception e)
                {
                    Log.Error(e, "SendVerifyCode");
                }
            }

            /// <summary>
            /// Sends a text "ping" every three seconds while isHeartbeat is true; a failed send is
            /// logged and the loop keeps going, so only the disconnect event stops it.
            /// </summary>
            private async void LoopHeartbeat()
            {
                while (isHeartbeat)
                {
                    try
                    {
                        await client.SendAsync("ping", WebSocketMessageType.Text);
                        await Task.Delay(3000);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "LoopHeartbeat");
                    }
                }
            }

            private unsafe bool IS_NAL_SPS(byte* buf)
            {
                return buf[0] == 0 && buf[1] == 0 && buf[2] == 0 && buf[3] == 1 && (buf[4] & 0x1f) == VConstant.NAL_SPS;
            }

            private unsafe bool IS_NAL_PPS(byte* buf)
            {
                return buf[0] == 0 && buf[1] == 0 && buf[2] == 0 && buf[3] == 1 && (buf[4] & 0x1f) == VConstant.NAL_PPS;
            }

            private unsafe bool IsSPS(byte* data, int videoEncodeType = 0)
            {
                if (videoEncodeType == 1) // H265
                {
                    var nal_unit_type = (data[4] & 0x7F) >> 1;
                    if (nal_unit_type == 33)
                    {
                        return true;
                    }
                    return false;
                }
                return IS_NAL_SPS(data);
            }

            private unsafe bool IsPPS(byte* data, int videoEncodeType = 0)
            {
                if (videoEncodeType == 1)
                {
                    var nal_unit_type = (data[4] & 0x7F) >> 1;
                    if (nal_unit_type == 34)
                    {
                        return true;
                    }
                    return false;
                }
                return IS_NAL_PPS(data);
            }

            /// <summary>
            /// Returns Errors if the client is not connected 100 ms after StartAsync. Otherwise it
            /// starts the heartbeat, sends the code and polls verifyStatus with short delays,
            /// because the reply is handled by the message event. No reply within 3000 ms sets
            /// TimeOut and returns VerifyFailed, as does a Failed reply. On success it fires,
            /// without waiting, the channel config, the I-frame request and the screen status
            /// query.
            /// </summary>
            public async ValueTask<VVideoCode> ConnectServerAsync(string verifyCode)
            {
                await client.StartAsync();
                await Task.Delay(100);
                if (client.Connected)
                {
                    LoopHeartbeat();
                    SendVerifyCode(verifyCode);
                    long start = Environment.TickCount64;
                    while (verifyStatus == VVideoVerifyStatus.NotVerify)
                    {
                        if (Environment.TickCount64 - start > 3000)
                        {
                            this.verifyStatus = VVideoVerifyStatus.TimeOut;
                            return VVideoCode.VerifyFailed;
                        }
                        await Task.Delay(1);
                    }
                    if (verifyStatus != VVideoVerifyStatus.Success)
                        return VVideoCode.VerifyFailed;
                    SendConfigChannel();
                    this.RequestIFrame();
                    SendSearchScreenStatus();
                    return VVideoCode.Success;
                }
                else
                {
                    return VVideoCode.Errors;
                }
            }

            /// <summary>
            /// Stops the client only while it is connected; being async void, it returns to the
            /// caller before StopAsync finishes.
            /// </summary>
            public async void Dispose()
            {
                if (!client.Connected) return;
                if (client.Connected)
                {
                    await client.StopAsync();
                }
            }
        }

        /// <summary>
        /// Holds one decoded picture in unmanaged memory; Size is the byte count of Data and is the
        /// copy length used by UpdateBitmapData.
        /// </summary>
        public struct VideoFrame
        {
            public unsafe byte* Data;

            public int Width;

            public int Height;

            public int Size;

            /// <summary>
            /// Data must come from Marshal.AllocHGlobal. Because VideoFrame is a struct, setting
            /// Data to null affects only the copy Release runs on, and other copies still hold the
            /// freed address.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public unsafe void Release()
            {
                if (Data != null)
                {
                    Marshal.FreeHGlobal((IntPtr)Data);
                    Data = null;
                }
            }
        }

        public unsafe partial class H264Decoder : IDisposable
        {
            public int Width => _width;
            public int Height => _height;

            private AVCodec* _codec;
            private AVCodecContext* _codecContext;
            private AVFrame* _frame;
            private AVFrame* _rgbFrame;
            private AVPacket* _packet;
            private SwsContext* _swsContext;
            private int _width;
            private int _height;
            private AVPixelFormat _lastPixFmt;
            private int _convertBufferSize;
            private byte* _convertBuffer = null;

            /// <summary>
            /// Constructing the decoder opens the codec at once, so it throws if the FFmpeg
            /// libraries or the H.264 decoder cannot be found.
            /// </summary>
            public H264Decoder()
            {
                Initialize();
            }

            /// <summary>
            /// Each failed step throws a plain Exception naming that step, since every later step
            /// uses the pointers set by the earlier ones.
            /// </summary>
            private void Initialize()
            {
                // Initialize FFmpeg
                ffmpeg.RootPath = AppContext.BaseDirectory;

                // Find and allocate H264 codec
                _codec = ffmpeg.avcodec_find_decoder(AVCodecID.AV_CODEC_ID_H264);
                if (_codec == null)
                {
                    throw new Exception("H264 codec not found");
                }

                // Allocate codec context
                _codecContext = ffmpeg.avcodec_alloc_context3(_codec);
                if (_codecContext == null)
                {
                    throw new Exception("Could not allocate codec context");
                }

                // Configure for peak performance
                _codecContext->thread_count = Math.Min(Environment.ProcessorCount, 16);
                // Low-delay mode asks the decoder to output frames without holding them for
                // reordering, and the fast flag allows speed shortcuts that are not strictly spec
                // compliant.
                _codecContext->flags |= ffmpeg.AV_CODEC_FLAG_LOW_DELAY;
                _codecContext->flags2 |= ffmpeg.AV_CODEC_FLAG2_FAST;

                // Open codec
                if (ffmpeg.avcodec_open2(_codecContext, _codec, null) < 0)
                {
                    throw new Exception("Could not open codec");
                }

                // Allocate frames and packet
                _frame = ffmpeg.av_frame_alloc();
                _rgbFrame = ffmpeg.av_frame_alloc();
                _packet = ffmpeg.av_packet_alloc();
                if (_frame == null || _rgbFrame == null || _packet == null)
                {
                    throw new Exception("Could not allocate frame or packet");
                }
            }

            /// <summary>
            /// Copies plane 0 of a BGRA frame into dst as tightly packed rows, so dst must hold
            /// width × 4 × height bytes. When the source stride equals the row width, the whole
            /// image is one copy; for 1280 × 720 that is 5120 bytes per row and 3,686,400 bytes in
            /// total. Otherwise each row is copied separately, so the padding at the end of source
            /// rows is skipped.
            /// </summary>
            private void CopyFrameData(AVFrame* srcFrame, byte* dst, int width, int height)
            {
                if (srcFrame->data[0] == null)
                    throw new InvalidOperationException("Source frame data is null");

                // BGRA has 4 bytes per pixel and no padding
                const int bytesPerPixel = 4;
                int actualWidth = width * bytesPerPixel;
                int srcLineSize = srcFrame->linesize[0];
                byte* src = srcFrame->data[0];

                if (srcLineSize == actualWidth)
                {
                    int size = actualWidth * height;
                    Buffer.MemoryCopy(src, dst, size, size);
                }
                else
                {
                    // Rows go in groups of up to four, and the second loop copies the rest; a
                    // height of 7 gives one group of four, then three single rows.
                    int rowsPerIteration = Math.Min(4, height);
                    int y = 0;
                    for (; y <= height - rowsPerIteration; y += rowsPerIteration)
                    {
                        for (int i = 0; i < rowsPerIteration; i++)
                        {
                            Buffer.MemoryCopy(
                                src + (i * srcLineSize),
                                dst + (i * actualWidth),
                                actualWidth,
                                actualWidth);
                        }
                        src += srcLineSize * rowsPerIteration;
                        dst += actualWidth * rowsPerIteration;
                    }
                    for (; y < height; y++)
                    {
                        Buffer.MemoryCopy(src, dst, actualWidth, actualWidth);
                        src += srcLineSize;
                        dst += actualWidth;
                    }
                }
            }

            /// <summary>
            /// Must run after _width and _height hold the new size. It replaces the swscale
            /// context, converting from the codec's current pixel format to BGRA at the same size,
            /// and gives _rgbFrame a new buffer.
            /// </summary>
            private void InitializeColorSpaceConverter()
            {
                // sws_freeContext does nothing for null, so this also works on the first call.
                ffmpeg.sws_freeContext(_swsContext);
                _swsContext = null;

                _swsContext = ffmpeg.sws_getContext(
                    _width,
                    _height,
                    _codecContext->pix_fmt,
                    _width,
                    _height,
                    AVPixelFormat.AV_PIX_FMT_BGRA,
                    ffmpeg.SWS_FAST_BILINEAR,
                    null,
                    null,
                    null);

                if (_swsContext == null)
                {
                    throw new Exception("Could not initialize color space converter");
                }

                // Reset and reallocate RGB frame with new dimensions
                ffmpeg.av_frame_unref(_rgbFrame);
                _rgbFrame->width = _width;
                _rgbFrame->height = _height;
                _rgbFrame->format = (int)AVPixelFormat.AV_PIX_FMT_BGRA;

                // 32-byte alignment can make linesize larger than width × 4, which is the padded
                // case CopyFrameData handles row by row.
                int ret = ffmpeg.av_frame_get_buffer(_rgbFrame, 32);
                if (ret < 0)
                {
                    throw new Exception($"Could not allocate RGB frame buffer: {ret}");
                }
            }

        }

        private readonly VVideoWebSocket webSocket;
        private readonly H264Decoder videoDecoder;
        /// <summary>
        /// Receives each newly created bitmap on the UI thread, so the view can switch to it after
        /// a size change.
        /// </summary>
        private readonly Action<WriteableBitmap> renderer;
        /// <summary>
        /// Guards writableBitmap, currentWidth and currentHeight, which the video task and the
        /// dispatcher callbacks both touch.
        /// </summary>
        private readonly object bitmapLock = new();

        /// <summary>
        /// Both channels hold up to 50 messages; when full, writers wait for the reader instead of
        /// dropping data.
        /// </summary>
        private readonly Channel<ArraySegment<byte>> videoFrameChannel;
        private readonly Channel<ArraySegment<byte>> audioFrameChannel;

        /// <summary>
        /// Null when audio is disabled or cannot play; every audio path checks this first.
        /// </summary>
        private VAudioDecoder audioDecoder;
        private CancellationTokenSource cancellationTokenSource;
        private Task videoProcessTask;
        private Task audioProcessTask;
        private WriteableBitmap writableBitmap;
        /// <summary>
        /// Cleared after the first decoded frame, so FirstFrame is reported once.
        /// </summary>
        private bool firstFrame = true;
        private int currentWidth;
        private int currentHeight;

        public VVideoWebSocket WebSocket => webSocket;

        /// <summary>
        /// Builds the decoder and channels and wires the socket callbacks, but does not connect;
        /// Run does that.
        /// </summary>
        public VVideoRenderer(string sn, string ip, int port, Action<WriteableBitmap> renderer, Action<VVideoCode, string> videoStatusChanged, bool enableAudio = true)
        {
            videoDecoder = new H264Decoder();
            this.renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));

            // The options are shared by both channels, each with one writer (its socket callback)
            // and one reader (its consumer task).
            var channelOptions = new BoundedChannelOptions(50)
            {
                FullMode = BoundedChannelFullMode.Wait,
                SingleWriter = true,
                SingleReader = true
            };

            videoFrameChannel = Channel.CreateBounded<ArraySegment<byte>>(channelOptions);
            audioFrameChannel = Channel.CreateBounded<ArraySegment<byte>>(channelOptions);

            webSocket = new VVideoWebSocket(sn, ip, port);
            webSocket.VideoStatusChanged = videoStatusChanged;

            // The delegate type is Action, so this lambda is async void, and the socket handler
            // continues as soon as a write has to wait. Frames are dropped when there is no audio
            // decoder. Errors are swallowed, such as writing after Dispose completed the channel.
            webSocket.AudioDataChanged = async frame =>
            {
                try
                {
                    if (this.audioDecoder is null) return;
                    await this.audioFrameChannel.Writer.WriteAsync(frame);
                }
                catch { }
            };

            // The video callback follows the same pattern, and every video message is queued.
            webSocket.VideoDataChanged = async frame =>
            {
                try
                {
                    await this.videoFrameChannel.Writer.WriteAsync(frame);
                }
                catch { }
            };

            // Audio needs both the caller's flag and VAudioDecoder.CanPlayAudio; without a
            // decoder, audio messages are dropped by the callback above.
            if (enableAudio && VAudioDecoder.CanPlayAudio)
            {
                this.audioDecoder = new VAudioDecoder();
                this.audioDecoder.Init();
            }
        }

        /// <summary>
        /// On any connect or verify failure the code is returned and no task starts, which sends
        /// Dispose down its short path. On success both consumers share one cancellation token.
        /// </summary>
        public async ValueTask<VVideoCode> Run(string verifyCode)
        {
            var code = await webSocket.ConnectServerAsync(verifyCode);
            if (code != VVideoCode.Success) return code;
            cancellationTokenSource = new CancellationTokenSource();
            videoProcessTask = ProcessVideoFramesAsync(cancellationTokenSource.Token);
            if (audioDecoder is not null)
                audioProcessTask = ProcessAudioFramesAsync(cancellationTokenSource.Token);
            return VVideoCode.Success;
        }

        /// <summary>
        /// Runs until the audio channel is completed and drained; a decode error is logged and only
        /// that frame is lost.
        /// </summary>
        private async Task ProcessAudioFramesAsync(CancellationToken cancellationToken)
        {
            if (this.audioDecoder is null) return;
            await foreach (var frame in this.audioFrameChannel.Reader.ReadAllAsync(cancellationToken))
            {
                try
                {
                    this.audioDecoder.Decode(frame);

                }
                catch (Exception e)
                {
                    Log.Error("Decode error: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Unlike the audio loop, any exception here is logged once and ends the whole video loop.
        /// </summary>
        private async Task ProcessVideoFramesAsync(CancellationToken cancellationToken)
        {
            try
            {
                await foreach (var frame in this.videoFrameChannel.Reader.ReadAllAsync(cancellationToken))
                {
                    // A null result means the decoder produced no picture for this packet, and it
                    // is only logged.
                    VideoFrame? videoFrame = videoDecoder.Decode(frame);

                    if (videoFrame != null)
                    {
                        UpdateBitmapData(videoFrame.Value);
                        if (firstFrame)
                        {
                            firstFrame = false;
                            webSocket.VideoStatusChanged?.Invoke(VVideoCode.FirstFrame, "firstFrame");
                        }
                    }
                    else
                    {
                        Log.Information("Decode failed");
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(e, "ProcessFrameTask");
            }
        }

        /// <summary>
        /// Decides under the lock whether the size changed, then does all bitmap work on the UI
        /// thread through Dispatcher.Invoke. That call blocks this task until the UI thread
        /// finishes, which paces decoding to painting. If there is no current Application, nothing
        /// is drawn.
        /// </summary>
        private unsafe void UpdateBitmapData(VideoFrame videoFrame)
        {
            WriteableBitmap bitmap = null;
            bool needsNewBitmap = false;

            lock (bitmapLock)
            {
                // A first frame or a new size records the new dimensions here, and the bitmap is
                // rebuilt below; for example, 1280 × 720 followed by 720 × 1280 creates a new
                // bitmap.
                if (writableBitmap == null || currentWidth != videoFrame.Width || currentHeight != videoFrame.Height)
                {
                    needsNewBitmap = true;
                    currentWidth = videoFrame.Width;
                    currentHeight = videoFrame.Height;
                }
                else
                {
                    bitmap = writableBitmap;
                }
            }

            if (needsNewBitmap)
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    lock (bitmapLock)
                    {
                        // The bitmap is created on the UI thread because WPF objects belong to the
                        // thread that created them; 96 DPI maps one pixel to one
                        // device-independent unit.
                        writableBitmap = new WriteableBitmap(
                            currentWidth,
                            currentHeight,
                            96, 96,
                            System.Windows.Media.PixelFormats.Bgra32,
                            null);
                        renderer(writableBitmap);
                        bitmap = writableBitmap;
                    }
                });
            }
            if (bitmap != null && videoFrame.Data != null)
            {
                Application.Current?.Dispatcher.Invoke(() =>
                {
                    // Lock gives write access to BackBuffer, and Unlock in finally releases it
                    // even if the copy throws.
                    bitmap.Lock();
                    try
                    {
                        // The destination capacity is stride × height, and MemoryCopy throws if
                        // Size is larger. With a stride of 5120 for a 1280 × 720 bitmap, the
                        // capacity is 3,686,400 bytes, matching a packed frame of that size.
                        Buffer.MemoryCopy(
                            videoFrame.Data,
                            (void*)bitmap.BackBuffer,
                            bitmap.BackBufferStride * bitmap.PixelHeight,
                            videoFrame.Size);
                        // Marks the whole frame as changed so WPF redraws it after Unlock.
                        bitmap.AddDirtyRect(new Int32Rect(0, 0, currentWidth, currentHeight));
                    }
                    finally
                    {
                        bitmap.Unlock();
                    }
                });
            }
        }

        /// <summary>
        /// If Run never started the tasks, it only disposes the socket and decoders. Otherwise it
        /// closes the socket and completes both channel writers, so the consumer loops finish after
        /// draining. It waits up to two seconds for each task and ignores timeouts and task errors
        /// before freeing the decoders and the token source. Being async void, it returns to the
        /// caller at the first await.
        /// </summary>
        public async void Dispose()
        {
            if (videoProcessTask == null || cancellationTokenSource == null)
            {
                webSocket?.Dispose();
                this.audioDecoder?.Dispose();
                videoDecoder?.Dispose();
                return;
            }
            webSocket?.Dispose();
            videoFrameChannel.Writer.TryComplete();
            audioFrameChannel.Writer.TryComplete();
            try
            {
                await videoProcessTask.WaitAsync(TimeSpan.FromSeconds(2));
                if (audioDecoder is not null && audioProcessTask is not null)
                    await audioProcessTask.WaitAsync(TimeSpan.FromSeconds(2));
            }
            catch { }
            this.audioDecoder?.Dispose();
            videoDecoder?.Dispose();
            cancellationTokenSource?.Dispose();
        }
    }
}
