/*
 * Receives a device's video stream over a WebSocket and turns its binary messages into decoded
 * frames and status events. The connect methods first set up the decoder and start the client.
 * They then start the ping loop, send the verification code and poll verifyStatus until the
 * receive handler sets it from the device's reply. After that they send channel setup commands.
 * Each incoming message is classified by its leading bytes. Video payloads are copied into an
 * FFmpeg packet, decoded and passed to VideoRender. Messages starting with 0x68 are parsed as
 * control frames that update verifyStatus or raise VideoStatusChanged.
 */
using System;
using System.Buffers;
using FFmpeg.AutoGen;
using NAudio.Wave;
using Serilog;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using ZalveLix.Foundation;
using VGlobal.Foundation;
using WatsonWebsocket;

namespace BY
{
    public class VVideoWebsocket
    {
        private readonly WatsonWsClient client;
        /// <summary>
        /// Stays null when VAudioDecoder.CanPlayAudio is false, which is why every use goes through
        /// the ?. operator.
        /// </summary>
        private readonly VAudioDecoder audio;
        private VVideoDecoder video;

        private string sn;

        /// <summary>
        /// Set true and false by the connect and disconnect events. It backs IsConnected and keeps
        /// LoopHeartbeat running.
        /// </summary>
        private bool isHeartbeat;
        /// <summary>
        /// Shared between the receive handler, which writes the device's verification result, and
        /// the connect methods, which poll it.
        /// </summary>
        private VVideoVerifyStatus verifyStatus;
        /// <summary>
        /// When this is true and isRender is also true, each heartbeat round also requests an
        /// I-frame.
        /// </summary>
        public bool isIFrame=false;

        public bool IsConnected => isHeartbeat;
        public AVPixelFormat PixelFormat { get; set; }

        public Action<VVideoCode, string>? VideoStatusChanged { get; set; }

        /// <summary>
        /// Receives width, height, the frame's plane pointers and width*height*4. For example,
        /// 640x480 gives 1,228,800.
        /// </summary>
        public Action<int, int, byte_ptrArray8, int>? VideoRender { get; set; }

        /// <summary>
        /// While false and the decoder is initialized, the receive handler drops every message,
        /// control frames included.
        /// </summary>
        public bool isRender = true;
        /// <summary>
        /// Heartbeat interval in milliseconds. A value of zero or less falls back to 1000.
        /// </summary>
        public int loopTime = 3000;

        public VVideoWebsocket(string sn, string ip, int port)
        {
            verifyStatus = VVideoVerifyStatus.NotVerify;
            this.sn = sn;
            client = new WatsonWsClient(ip, port);
            client.EnableStatistics = false;
            client.ServerConnected += Client_ServerConnected;
            client.ServerDisconnected += Client_ServerDisconnected;
            client.MessageReceived += Client_MessageReceived;

            video = new();
            if (VAudioDecoder.CanPlayAudio)
            {
                audio = new();
            }
           
        }

        private void Client_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            // ConnectFrameServerAsync clears isRender only after verification, so the verify reply
            // still gets through.
            if (!this.isRender && video.isInit) { 
                return; 
            }
            if (e.Data.Count == 0) { return; }
            VVideoMessageType msgType;
            // A leading 00 00 00 01 Annex B start code marks video. A first byte of 0xFF marks
            // audio. Anything else goes through the control-frame parser.
            if (e.Data.Count >= 4 && e.Data[0] == 0 && e.Data[1] == 0 && e.Data[2] == 0 && e.Data[3] == 1)
            {
                msgType = VVideoMessageType.VideoID;
            }
            else if (e.Data[0] == 255)
            {
                msgType = VVideoMessageType.AudioID;
            }
            else
            {
                msgType = VVideoMessageType.UnKnowID;
            }
            ProcessData(msgType, e.Data);
        }

        private void Client_ServerConnected(object? sender, EventArgs e)
        {
            isHeartbeat = true;
            VideoStatusChanged?.Invoke(VVideoCode.NetConnect, "connect");
        }

        private void Client_ServerDisconnected(object? sender, EventArgs e)
        {
            isHeartbeat = false;
            VideoStatusChanged?.Invoke(VVideoCode.NetDisconnect, "disconnect");
        }

        private unsafe void ProcessData(VVideoMessageType msgType, Span<byte> data)
        {
            if (msgType == VVideoMessageType.AudioID || msgType == VVideoMessageType.VideoID)
            {
                if (msgType == VVideoMessageType.VideoID)
                {
                    // The packet is sized to the whole message, and the message bytes are copied
                    // in unchanged, start code included.
                    var packet = ffmpeg.av_packet_alloc();
                    ffmpeg.av_new_packet(packet, data.Length);
                    // Pins the span so its address stays fixed during the raw block copy.
                    fixed (byte* ptr = &data.GetPinnableReference())
                    {
                        Unsafe.CopyBlock(packet->data, ptr, (uint)data.Length);
                    }

                    // A null result means no frame came out of this packet, so nothing is
                    // rendered.
                    var frame = video.Decode(packet);
                    if (frame != null && VideoRender != null)
                    {
                        VideoRender(frame->width, frame->height, frame->data, frame->width * frame->height * 4);
                    }
                }
                return;
            }

            // Control frame layout: byte 0 is 0x68, bytes 1 to 4 hold a big-endian length, byte 23
            // holds the status, and the payload starts at byte 24.
            if (msgType == VVideoMessageType.UnKnowID && data.Length >= 24 && data[0] == 0x68)
            {
                // Big-endian assembly. For example, bytes 00 00 00 08 give 8.
                int datatLen = (int)(((uint)data[1] << 0x18) | ((uint)data[2] << 0x10) | (uint)data[3] << 8 | data[4]);
                byte status = data[23];
                Span<byte> datap = data.Slice(24);
                // Maps the three doorbell status bytes to event codes. Every other status maps to
                // -1, which means no event.
                int code = status switch
                {
                    0x0b => (int)VVideoCode.DisDoorbellBeingCalled,
                    0x0f => (int)VVideoCode.DisDoorbellConnect,
                    0x10 => (int)VVideoCode.DisDoorbellHangup,
                    _ => -1,
                };
                if (status == 0x5c)
                {
                    // A reply payload shorter than four bytes counts as a failure. Byte 3 equal to
                    // 0x01 or 0x03 counts as success.
                    if (datap.Length > 3 && CheckVeifyResult(datap[3]))
                    {
                        verifyStatus = VVideoVerifyStatus.Success;
                    }
                    else
                    {
                        verifyStatus = VVideoVerifyStatus.Failed;
                    }
                }
                else if (status == 0x05)
                {
                    // Status 0x05 carries a subtype in payload byte 5: 1 is a heartbeat with an
                    // RTT value, and 3 is the camera state.
                    int type = ParseStatusType(datap, datatLen);
                    if (type == 1)
                    {
                        var heartbeat = ParseRtt(datap, datatLen);
                        VideoStatusChanged?.Invoke(VVideoCode.Heartbeat, heartbeat.ToString());
                    }
                    else if (type == 3)
                    {
                        // Reading index 7 is in range because ParseStatusType returns 3 only when
                        // the payload has at least 8 bytes.
                        byte cameraStatus = datap[7];
                        var states = new string[] { "cameraClose", "backCameraOpen", "frontCameraOpen" };
                        // Only values 0, 1 and 2 have names. Higher values raise no event.
                        if (cameraStatus >= 0 && cameraStatus < 3)
                        {
                            VideoStatusChanged?.Invoke(VVideoCode.CameraStatus, states[cameraStatus]);
                        }
                    }
                }
                else if (code != -1)
                {
                    var info = (VVideoCode)code;
                    VideoStatusChanged?.Invoke(info, info.ToString());
                }
            }
        }

        bool CheckVeifyResult(byte d) {
            if (d == 0x03 || d == 0x01)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fire-and-forget: callers cannot await the send or observe its failure.
        /// </summary>
        public async void RequestIFrame()
        {
            var data = VVideoCommand.ExecuteFrame(sn, new byte[] { 32 }, 0, 6);
            await client.SendAsync(data);
        }

        public async void Resolution(uint bit)
        {
            // The resolution and rate commands are ASCII strings built by VVideoCommand, wrapped
            // with the same frame arguments.
            var data = VVideoCommand.ExecuteFrame(sn, Encoding.ASCII.GetBytes(VVideoCommand.Resolution(bit)), 0, 13);
            await client.SendAsync(data);
        }

        public async void Rate(int bit)
        {
            var data = VVideoCommand.ExecuteFrame(sn, Encoding.ASCII.GetBytes(VVideoCommand.Rate(bit)), 0, 13);
            await client.SendAsync(data);
        }
        private async void SendSearchScreenStatus()
        {
            var data = VVideoCommand.ExecuteFrame(sn, new byte[] { 0x00, 0x00, 0x00, 0x01, 0x01, 0x01, 0x01, 0x02 }, 1, 0x05);
            await client.SendAsync(data);
        }
        private async void SendConfigChannel()
        {
            // Payload 0x07 enables the full stream. SendIFrameConfigChannel adds 0x01 for the
            // I-frame-only setup used by ConnectFrameServerAsync.
            var data = VVideoCommand.ExecuteFrame(sn, new byte[] { 0x07 }, 0, 6);
            await client.SendAsync(data);
        }
        private async void SendIFrameConfigChannel()
        {
            var data = VVideoCommand.ExecuteFrame(sn, new byte[] { 0x07, 0x01 }, 0, 6);
            await client.SendAsync(data);
        }

        private async void SendVerifyCode(string verifyCode)
        {
            try
            {
                byte[] vBytes = Encoding.ASCII.GetBytes(verifyCode);
                // The payload is 0x04 followed by the ASCII code. For example, "1234" becomes 04
                // 31 32 33 34.
                byte[] cBytes = new byte[vBytes.Length + 1];
                cBytes[0] = 0x04;
                Buffer.BlockCopy(vBytes, 0, cBytes, 1, vBytes.Length);
                var data = VVideoCommand.ExecuteFrame(sn, cBytes, 0, 6);
                await client.SendAsync(data);
            }
            catch (Exception e)
            {
                Log.Error(e, "SendVerifyCode");
            }

        }

        /// <summary>
        /// Started without awaiting. It runs until the disconnect event clears isHeartbeat. An
        /// exception in one round is logged and the loop continues.
        /// </summary>
        private async void LoopHeartbeat()
        {
            while (isHeartbeat)
            {
                try
                {
                    // In frame mode isRender starts false, so I-frames are requested only while a
                    // caller has turned rendering on.
                    if (isIFrame && isRender)
                    {
                        RequestIFrame();
                    }

                    await client.SendAsync("ping");
                    await Task.Delay(loopTime <= 0 ? 1000 : loopTime);
                }
                catch (Exception e)
                {
                    Log.Error(e, "LoopHeartbeat");
                }
            }
        }

        /// <summary>
        /// These read five bytes from buf, so the caller must supply at least that many. For H.264
        /// the NAL type is the low five bits after the 4-byte start code.
        /// </summary>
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
            if (videoEncodeType == 1)
            {
                // In H.265 the NAL type occupies bits 1 to 6 of the header byte. For example, 0x42
                // gives (0x42 & 0x7E) >> 1 = 33, which is SPS. PPS is 34.
                if (((data[4] & 0x7E) >> 1) == 33)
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
                if (((data[4] & 0x7E) >> 1) == 34)
                {
                    return true;
                }
                return false;
            }
            return IS_NAL_PPS(data);
        }
        /// <summary>
        /// RTT 连接
        /// </summary>
        public async ValueTask<VVideoCode> ConnectServerAsync(string verifyCode)
        {
            // PixelFormat must be set before connecting, because it is copied into the decoder
            // here.
            video.PixelFormat = PixelFormat;
            video.Initialize();
            audio?.Init();
            
            await client.StartAsync();
            // Gives the connection a short moment before Connected is checked. If it is still
            // false, the method returns Errors.
            await Task.Delay(100);
            if (client.Connected)
            {
                // The ping loop starts before verification, so the connection is kept alive while
                // the code is checked.
                LoopHeartbeat();
                verifyStatus = VVideoVerifyStatus.NotVerify;
                SendVerifyCode(verifyCode);
                // The limit counts loop passes, not measured time. Each Task.Delay(1) can take
                // longer than a millisecond, so the real wait may exceed three seconds.
                int ms = 0;
                while (verifyStatus == VVideoVerifyStatus.NotVerify)
                {
                    if (ms > 3000)
                    {
                        verifyStatus = VVideoVerifyStatus.TimeOut;
                        return VVideoCode.VerifyFailed;
                    }
                    await Task.Delay(1);
                    ms++;
                }

              
                if (verifyStatus != VVideoVerifyStatus.Success)
                {
                    return VVideoCode.VerifyFailed;
                }
                //开启所有帧
                isRender = true;
                // After verification, the full stream is enabled, an I-frame is requested, and the
                // screen status is queried, in that order.
                SendConfigChannel();
                RequestIFrame();
                SendSearchScreenStatus();
                return VVideoCode.Success;
            }
            return VVideoCode.Errors;
        }
        /// <summary>
        /// 只支持I帧，不会读取音频
        /// </summary>
        public async ValueTask<VVideoCode> ConnectFrameServerAsync(string verifyCode)
        {
            // Audio is never initialized on this path.
            video.PixelFormat = PixelFormat;
            video.Initialize();
            await client.StartAsync();
            await Task.Delay(1000);
            if (client.Connected)
            {

                LoopHeartbeat();
                verifyStatus = VVideoVerifyStatus.NotVerify;
                SendVerifyCode(verifyCode);
                // Polls once a second. The timeout fires when seconds reaches 4, so the wait is
                // about four seconds.
                int seconds = 0;
                while (verifyStatus == VVideoVerifyStatus.NotVerify)
                {
                    if (seconds > 3)
                    {
                        verifyStatus = VVideoVerifyStatus.TimeOut;
                        return VVideoCode.VerifyFailed;
                    }
                    await Task.Delay(1000);
                    seconds++;
                }

                
                if (verifyStatus != VVideoVerifyStatus.Success)
                {
                    return VVideoCode.VerifyFailed;
                }
                //开启I帧模式
                SendIFrameConfigChannel();
                SendSearchScreenStatus();
                // Leaves the stream paused: incoming messages are dropped and no I-frames are
                // requested until a caller sets isRender to true.
                isIFrame = true;
                //关闭所有帧
                isRender = false;
                return VVideoCode.Success;
            }
            return VVideoCode.Errors;
        }

        public async Task DisconnectAsync(int ms = 3000)
        {
            // Clearing isRender first makes the receive handler drop messages before the decoder
            // is released. The wait of ms milliseconds happens before Release and Dispose.
            isRender = false;
            if (client.Connected)
            {
                await client.StopAsync();
            }
            await Task.Delay(ms);
            video.Release();
            audio?.Dispose();
        }

        #region 帧解析

        /// <summary>
        /// Returns payload byte 5 only when the declared length is 8 and the payload starts with 00
        /// 00 00 01. Otherwise it returns 0.
        /// </summary>
        internal static int ParseStatusType(Span<byte> data, int len)
        {
            int type = 0;
            if (len == 8 && data.Length >= 8 && data[0] == 0x00 && data[1] == 0x00 && data[2] == 0x00 && data[3] == 0x01)
            {
                type = data[5];
            }
            return type;
        }

        /// <summary>
        /// Requires bytes 4 to 6 to be 01 01 01 and returns byte 7. For example, 00 00 00 01 01 01
        /// 01 2A gives 42. Otherwise it returns -1.
        /// </summary>
        internal static int ParseRtt(Span<byte> data, int len)
        {
            int rtt = -1;
            if (len == 8 && data.Length >= 8 && data[0] == 0x00 && data[1] == 0x00 && data[2] == 0x00 && data[3] == 0x01 && data[4] == 0x01 && data[5] == 0x01 && data[6] == 0x01)
            {
                rtt = data[7];
            }
            return rtt;
        }

        #endregion
    }
}
