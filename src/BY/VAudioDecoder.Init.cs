using FFmpeg.AutoGen;

namespace BY
{
    public partial class VAudioDecoder
    {
        /// <summary>
        /// 打开视频连接 ADTS 包的 AAC 解码器，准备转换为播放器格式
        /// （16 位 PCM，播放器的采样率与声道）并开始播放
        /// </summary>
        public unsafe void Init()
        {
            audioCodec = ffmpeg.avcodec_find_decoder(AVCodecID.AV_CODEC_ID_AAC);
            audioCtx = ffmpeg.avcodec_alloc_context3(audioCodec);
            // If no AAC decoder exists or it fails to open, audioCodec is cleared so Decode does
            // nothing; packet and frames then stay unallocated.
            if (audioCodec == null || ffmpeg.avcodec_open2(audioCtx, audioCodec, null) < 0)
            {
                audioCodec = null;
                return;
            }

            packet = ffmpeg.av_packet_alloc();
            frame = ffmpeg.av_frame_alloc();
            outframe = ffmpeg.av_frame_alloc();

            var waveFormat = bufferedWaveProvider.WaveFormat;
            outputSampleFmt = AVSampleFormat.AV_SAMPLE_FMT_S16;
            outPutSample_rate = waveFormat.SampleRate;
            AVChannelLayout layout;
            ffmpeg.av_channel_layout_default(&layout, waveFormat.Channels);
            outframe->ch_layout = layout;
            outframe->format = (int)outputSampleFmt;
            outframe->sample_rate = outPutSample_rate;

            // Left unconfigured on purpose: swr_convert_frame configures it from the first input
            // frame and the output frame it is given.
            swrCtx = ffmpeg.swr_alloc();
            waveOut.Play();
        }
    }
}
