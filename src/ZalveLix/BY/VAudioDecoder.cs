using FFmpeg.AutoGen;

namespace BY
{
    public partial class VAudioDecoder
    {
        /// <summary>
        /// Opens the AAC decoder for the ADTS packets of the video socket, prepares the conversion to the
        /// player's format (16-bit PCM, its rate and channels) and starts playback.
        /// </summary>
        public unsafe void Init()
        {
            audioCodec = ffmpeg.avcodec_find_decoder(AVCodecID.AV_CODEC_ID_AAC);
            audioCtx = ffmpeg.avcodec_alloc_context3(audioCodec);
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

            swrCtx = ffmpeg.swr_alloc();
            waveOut.Play();
        }
    }
}
