/*
 * Decodes H.264 packets with FFmpeg and converts each decoded picture into PixelFormat (BGRA by
 * default) through swscale. Initialize must succeed before Decode is called, and Release frees the
 * codec, both working frames and every cached conversion. Decode sends one packet and takes at
 * most one frame back. When the codec context has a hardware device, it copies that frame out of
 * device memory. It then scales the frame with a converter chosen by frame size. Converters and
 * their output frames are cached per width and height and live until Release.
 */
using FFmpeg.AutoGen;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace BY
{
    public class VVideoDecoder
    {

        /// <summary>
        /// Read only when a converter is first built for a frame size, so changing it later affects
        /// only sizes that are not cached yet.
        /// </summary>
        public AVPixelFormat PixelFormat { get; set; } = AVPixelFormat.AV_PIX_FMT_BGRA;
        private unsafe AVCodec* videoCodec;
        private unsafe AVCodecContext* videoCodecCtx;
        private unsafe AVFrame* inputFrame;
        private unsafe AVFrame* receivedFrame;
        /// <summary>
        /// Set only after avcodec_open2 succeeds; Release uses it to decide whether to send the
        /// null packet before freeing the context.
        /// </summary>
        private bool isAvcodecOpen2;
        public bool isInit;

        /// <summary>
        /// Maps a frame size to its swscale context and output frame; each entry is reused by every
        /// later frame of that size.
        /// </summary>
        private readonly Dictionary<(int w, int h), SwsContextEx> swsContext_dic = new Dictionary<(int w, int h), SwsContextEx>(new SwsContextComparer());

        private static unsafe AVBufferRef* get_av_hw_device_ctx()
        {
            int[,,,,] type = new int[2, 5, 11, 4, 7];

            AVBufferRef* bufferRef = null;
            foreach (int e in type)
            {
                if (ffmpeg.av_hwdevice_ctx_create(&bufferRef, (AVHWDeviceType)e, null, null, 0) == 0)
                {
                    break;
                }
            }

            return bufferRef;
        }
        /// <summary>
        /// Returns false when avcodec_open2 fails; the context and both frames allocated before
        /// that stay allocated until Release frees them.
        /// </summary>
        public unsafe bool Initialize()
        {
            videoCodec = ffmpeg.avcodec_find_decoder(AVCodecID.AV_CODEC_ID_H264);
            videoCodecCtx = ffmpeg.avcodec_alloc_context3(videoCodec);
            inputFrame = ffmpeg.av_frame_alloc();
            receivedFrame = ffmpeg.av_frame_alloc();
            if (ffmpeg.avcodec_open2(videoCodecCtx, videoCodec, null) < 0)
                return false;
            this.isAvcodecOpen2 = true;
            ffmpeg.av_frame_unref(this.receivedFrame);

            return true;
        }

        public unsafe void Release()
        {
            // Frames are unreferenced before av_frame_free, which takes the address of the field
            // so FFmpeg can set it to null.
            ffmpeg.av_frame_unref(this.inputFrame);
            ffmpeg.av_frame_unref(this.receivedFrame);

            fixed (AVFrame** inputFramePtr = &inputFrame)
            {
                ffmpeg.av_frame_free(inputFramePtr);
            }

            fixed (AVFrame** receivedFramePtr = &receivedFrame)
            {
                ffmpeg.av_frame_free(receivedFramePtr);
            }

            // Each cached output frame and converter is freed here, so a frame returned by Decode
            // must not be used after Release.
            foreach (var i in this.swsContext_dic.Values)
            {
                SwsContextEx swsFramePair = i;
                ffmpeg.av_frame_unref(swsFramePair.frame);
                ffmpeg.av_frame_free(&swsFramePair.frame);
                ffmpeg.sws_freeContext(swsFramePair.Context);
            }
            this.swsContext_dic.Clear();

            if (videoCodecCtx != null)
            {
                if (this.isAvcodecOpen2)
                {
                    // A null packet tells the opened decoder that input has ended, putting it into
                    // draining mode before the context is freed.
                    ffmpeg.avcodec_send_packet(videoCodecCtx, null);
                    fixed (AVCodecContext** videoCodecCtxPtr = &videoCodecCtx)
                        ffmpeg.avcodec_free_context(videoCodecCtxPtr);
                }
                else
                {
                    fixed (AVCodecContext** videoCodecCtxPtr = &videoCodecCtx)
                        ffmpeg.avcodec_free_context(videoCodecCtxPtr);
                }
            }
        }


        /// <summary>
        /// Takes ownership of packet and frees it whether or not a frame comes back. Returns null
        /// when the decoder has no frame ready yet, which is normal while it still needs more
        /// input, or when scaling fails. The returned frame belongs to the cache and is overwritten
        /// by the next frame of the same size.
        /// </summary>
        public unsafe AVFrame* Decode(AVPacket* packet)
        {
            ffmpeg.avcodec_send_packet(videoCodecCtx, packet);
            ffmpeg.av_packet_free(&packet);
            if (ffmpeg.avcodec_receive_frame(videoCodecCtx, inputFrame) == 0)
            {
                AVFrame* frame = null;
                // With a hardware device the decoded picture lives in device memory, so it is
                // copied into receivedFrame before swscale reads it.
                if (videoCodecCtx->hw_device_ctx != null)
                {
                    ffmpeg.av_hwframe_transfer_data(receivedFrame, inputFrame, 0);
                    frame = receivedFrame;
                }
                else
                {
                    frame = inputFrame;
                }
                var swsFrame = GetConvertContext(frame);
                if (ffmpeg.sws_scale(swsFrame.Context, frame->data, frame->linesize
                    , 0, frame->height, swsFrame.frame->data, swsFrame.frame->linesize) >= 0)
                    return swsFrame.frame;
            }
            return null;
        }

        /// <summary>
        /// The cache key holds only width and height, so the source format and PixelFormat are
        /// fixed into a converter when its size is first seen. For a 1280x720 frame, the first call
        /// builds a 1280x720 output frame, and later calls for that size return the same pair.
        /// </summary>
        private unsafe SwsContextEx GetConvertContext(AVFrame* frame)
        {
            if (swsContext_dic.TryGetValue((frame->width, frame->height), out var cached))
                return cached;
            AVFrame* outputFrame = ffmpeg.av_frame_alloc();
            outputFrame->width = frame->width;
            outputFrame->height = frame->height;
            outputFrame->format = (int)PixelFormat;
            // Alignment 1 asks for no extra padding at the end of each row.
            ffmpeg.av_frame_get_buffer(outputFrame, 1);
            var context = ffmpeg.sws_getContext(frame->width, frame->height, (AVPixelFormat)frame->format,
            outputFrame->width, outputFrame->height, PixelFormat, ffmpeg.SWS_FAST_BILINEAR, null, null, null);
            var swsFramePair = new SwsContextEx() { Context = context, frame = outputFrame };
            // The lookup above just missed this key, so the add succeeds when calls come from one
            // thread.
            swsContext_dic.TryAdd((frame->width, frame->height), swsFramePair);
            return swsFramePair;
        }

        /// <summary>
        /// Keys are equal only when width matches width and height matches height, so (1280, 720)
        /// and (720, 1280) are different sizes; the hash is the tuple's own, which agrees with that
        /// rule.
        /// </summary>
        private class SwsContextComparer : IEqualityComparer<(int, int)>
        {
            public bool Equals((int, int) x, (int, int) y)
            {
                ref var a = ref x;
                ref var b = ref y;
                if (a.Item1 == b.Item1 && a.Item2 == b.Item2)
                    return true;
                if (a.Item2 == b.Item2 && a.Item1 == b.Item1)
                    return true;
                return false;
            }
            public int GetHashCode([DisallowNull] (int, int) obj)
            {
                return obj.GetHashCode();
            }

        }
    }
}
