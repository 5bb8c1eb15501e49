/*
 * Decodes compressed audio packets with FFmpeg, converts each decoded frame through a SwrContext,
 * and queues the resulting PCM bytes into an NAudio BufferedWaveProvider that a WasapiOut device
 * plays. The static constructor decides once per process whether any active render endpoint
 * exists, and VVideoWebsocket only creates an instance when one does. Decode does nothing until
 * the codec and packet pointers are set, and it reuses one pooled byte array across calls.
 * CleanupResources runs from Dispose or the finalizer, frees the native FFmpeg objects and
 * disposes the output device.
 */
using System;
using FFmpeg.AutoGen;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Serilog;
using System.Buffers;

namespace BY
{

    public partial class VAudioDecoder : IDisposable
    {
        private readonly ArrayPool<byte> arrayPool = ArrayPool<byte>.Shared;
        private readonly WasapiOut waveOut;
        private readonly BufferedWaveProvider bufferedWaveProvider;
        /// <summary>
        /// Grows only when a frame needs more bytes than it holds. A rented array can be longer
        /// than requested, so Decode passes bufferSize rather than the array length.
        /// </summary>
        private byte[] reusableBuffer;
        /// <summary>
        /// Holds the last avcodec_receive_frame result; a negative value ends Decode early.
        /// </summary>
        private int error;
        private AVSampleFormat inputSampleFmt = 0;
        private AVSampleFormat outputSampleFmt;
        private int inputSampleRate;
        private int outPutSample_rate;

        public static bool CanPlayAudio { get; private set; }

        /// <summary>
        /// CanPlayAudio is true when at least one active render endpoint exists, and each
        /// endpoint's friendly name is logged.
        /// </summary>
        static VAudioDecoder()
        {
            var enumerator = new MMDeviceEnumerator();
            var devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
            CanPlayAudio = devices.Count > 0;
            foreach (var device in devices)
            {
                Log.Information(device.FriendlyName);
            }
        }

        public unsafe VAudioDecoder()
        {
            waveOut = new();  
            // new WaveFormat() is NAudio's default of 44.1 kHz, 16-bit stereo, and the bytes
            // Decode adds are played as that format.
            bufferedWaveProvider = new(new WaveFormat());
            waveOut.Init(bufferedWaveProvider);
        }

        private unsafe SwrContext* swrCtx = null;
        private unsafe AVFrame* frame;
        private unsafe AVFrame* outframe;
        private unsafe AVPacket* packet;
        private unsafe AVCodec* audioCodec = null;
        private unsafe AVCodecContext* audioCtx = null;
        private int maxOutputBufferSize;

        public unsafe void Decode(Span<byte> data)
        {
            if (audioCodec == null || packet == null) { return; }
            fixed (byte* pData = data)
            {
                packet->data = pData;
                packet->size = data.Length;
                ffmpeg.avcodec_send_packet(audioCtx, packet);
                // Only one frame is pulled per packet. A negative result, such as the decoder
                // needing more input, ends the call without queuing anything.
                error = ffmpeg.avcodec_receive_frame(audioCtx, frame);
                if (error < 0) { 
                    return; 
                }

                if (ffmpeg.swr_convert_frame(swrCtx, outframe, frame) < 0) { 
                    return; 
                }

                // With align 1 the size is channels × samples × bytes per sample. For example, 2
                // channels × 1024 samples × 2 bytes for 16-bit gives 4096, and that many bytes are
                // copied from the first data plane only.
                int bufferSize = ffmpeg.av_samples_get_buffer_size(null, audioCtx->ch_layout.nb_channels, outframe->nb_samples, this.outputSampleFmt, 1);
                if (bufferSize <= 0) { 
                    return; 
                }

                if (reusableBuffer == null || reusableBuffer.Length < bufferSize)
                {
                    reusableBuffer = arrayPool.Rent(bufferSize);
                }
                fixed (byte* pData2 = reusableBuffer)
                {
                    Buffer.MemoryCopy(outframe->data[0], (void*)pData2, bufferSize, bufferSize);
                }
                bufferedWaveProvider.AddSamples(reusableBuffer, 0, bufferSize);
            }
        
        }

        public void Dispose()
        {
            CleanupResources();
            GC.SuppressFinalize(this);
        }

        private unsafe void CleanupResources()
        {
            if (reusableBuffer != null)
            {
                arrayPool.Return(reusableBuffer);
                reusableBuffer = null;
            }

            // Each free function takes a pointer to the pointer and nulls that local copy. The
            // field is cleared as well, so a second call skips it.
            if (packet != null)
            {
                AVPacket* pPacket = packet;
                ffmpeg.av_packet_free(&pPacket);
                packet = null;
            }

            if (frame != null)
            {
                AVFrame* pFrame = frame;
                ffmpeg.av_frame_free(&pFrame);
                frame = null;
            }
            if (outframe != null)
            {
                AVFrame* pOutFrame = outframe;
                ffmpeg.av_frame_free(&pOutFrame);
                outframe = null;
            }

            if (swrCtx != null)
            {
                SwrContext* pSwrCtx = swrCtx;
                ffmpeg.swr_free(&pSwrCtx);
                swrCtx = null;
            }

            if (audioCtx != null)
            {
                AVCodecContext* pAudioCtx = audioCtx;
                ffmpeg.avcodec_free_context(&pAudioCtx);
                audioCtx = null;
            }

            bufferedWaveProvider?.ClearBuffer();
            waveOut?.Dispose();
        }

        /// <summary>
        /// Tries the hardware device types in FFmpeg's iteration order, starting from NONE, and
        /// returns the first context that is created successfully, or null; the caller owns the
        /// returned reference.
        /// </summary>
        private unsafe static AVBufferRef* GetAvHwDeviceCtx()
        {

            AVHWDeviceType type = AVHWDeviceType.AV_HWDEVICE_TYPE_NONE;
            AVBufferRef* ctx = null;
            while ((type = ffmpeg.av_hwdevice_iterate_types(type)) != AVHWDeviceType.AV_HWDEVICE_TYPE_NONE)
            {
                if (ffmpeg.av_hwdevice_ctx_create(&ctx, type, null, null, 0) == 0)
                {
                    return ctx;
                }
            }
            return null;
        }

        /// <summary>
        /// Dispose suppresses finalization, so this runs CleanupResources only when Dispose was not
        /// called.
        /// </summary>
        ~VAudioDecoder()
        {
            CleanupResources();
        }

    }
}
