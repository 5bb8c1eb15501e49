using FFmpeg.AutoGen;
using System.Runtime.InteropServices;

namespace BY
{
    public partial class VVideoRenderer
    {
        public unsafe partial class H264Decoder
        {
            /// <summary>
            /// 解码一个 H.264 访问单元为 BGRA，帧数据是解码器自己的缓冲区，
            /// 下次 Decode 前有效；该包未解出画面时返回 null
            /// </summary>
            public VideoFrame? Decode(ArraySegment<byte> data)
            {
                fixed (byte* pData = data.AsSpan())
                {
                    _packet->data = pData;
                    _packet->size = data.Count;
                    // The packet only points into the pinned array, so data and size are cleared
                    // right after sending and no pointer outlives the pin.
                    int sent = ffmpeg.avcodec_send_packet(_codecContext, _packet);
                    _packet->data = null;
                    _packet->size = 0;
                    if (sent < 0)
                    {
                        return null;
                    }
                }

                if (ffmpeg.avcodec_receive_frame(_codecContext, _frame) < 0)
                {
                    return null;
                }

                try
                {
                    // Converter and BGRA frame are rebuilt whenever size or source pixel format
                    // changes, e.g. after a mid-stream resolution switch.
                    if (_swsContext == null || _frame->width != _width || _frame->height != _height || _codecContext->pix_fmt != _lastPixFmt)
                    {
                        _width = _frame->width;
                        _height = _frame->height;
                        _lastPixFmt = _codecContext->pix_fmt;
                        InitializeColorSpaceConverter();
                    }

                    if (ffmpeg.sws_scale(_swsContext, _frame->data, _frame->linesize, 0, _height, _rgbFrame->data, _rgbFrame->linesize) <= 0)
                    {
                        return null;
                    }

                    int size = _width * _height * 4;
                    // Reallocated only when the byte size changes, e.g. 1920×1080×4 = 8,294,400;
                    // otherwise the previous frame's memory is overwritten.
                    if (_convertBuffer == null || _convertBufferSize != size)
                    {
                        Marshal.FreeHGlobal((IntPtr)_convertBuffer);
                        _convertBuffer = (byte*)Marshal.AllocHGlobal(size);
                        _convertBufferSize = size;
                    }

                    CopyFrameData(_rgbFrame, _convertBuffer, _width, _height);
                    return new VideoFrame { Data = _convertBuffer, Width = _width, Height = _height, Size = size };
                }
                finally
                {
                    // Runs even when conversion returns early or throws, so the decoder's frame
                    // reference is always released.
                    ffmpeg.av_frame_unref(_frame);
                }
            }

            public void Dispose()
            {
                ffmpeg.sws_freeContext(_swsContext);
                _swsContext = null;

                AVPacket* packet = _packet;
                ffmpeg.av_packet_free(&packet);
                _packet = null;

                AVFrame* frame = _frame;
                ffmpeg.av_frame_free(&frame);
                _frame = null;

                AVFrame* rgbFrame = _rgbFrame;
                ffmpeg.av_frame_free(&rgbFrame);
                _rgbFrame = null;

                AVCodecContext* codecContext = _codecContext;
                ffmpeg.avcodec_free_context(&codecContext);
                _codecContext = null;

                // Marshal.FreeHGlobal ignores IntPtr.Zero, so this also runs when no frame was
                // ever converted.
                Marshal.FreeHGlobal((IntPtr)_convertBuffer);
                _convertBuffer = null;
                _convertBufferSize = 0;
                GC.SuppressFinalize(this);
            }
        }
    }
}
