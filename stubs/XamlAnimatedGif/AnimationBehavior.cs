// 替代 NuGet 包 "XamlAnimatedGif"：AnimationBehavior.SetSourceUri 用 WPF 的 GifBitmapDecoder 解出的帧在 Image 中播放 GIF
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace XamlAnimatedGif
{
    public static class AnimationBehavior
    {
        private static readonly HttpClient client = new();

        public static readonly DependencyProperty SourceUriProperty =
            DependencyProperty.RegisterAttached("SourceUri", typeof(Uri), typeof(AnimationBehavior), new PropertyMetadata(null, OnSourceUriChanged));

        public static Uri GetSourceUri(Image image) => (Uri)image.GetValue(SourceUriProperty);

        public static void SetSourceUri(Image image, Uri value) => image.SetValue(SourceUriProperty, value);

        private static async void OnSourceUriChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Image image) return;
            image.BeginAnimation(Image.SourceProperty, null);
            image.Source = null;
            if (e.NewValue is not Uri uri) return;
            try
            {
                Stream stream;
                if (uri.IsAbsoluteUri && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                    stream = new MemoryStream(await client.GetByteArrayAsync(uri));
                else if (uri.IsAbsoluteUri && uri.IsFile)
                    stream = File.OpenRead(uri.LocalPath);
                else
                    stream = Application.GetResourceStream(uri).Stream;
                if (GetSourceUri(image) != uri) return;
                Play(image, stream);
            }
            catch (Exception)
            {
                // Any failure to load or decode only clears the image in this stub, whereas the
                // library raises its Error event.
                image.Source = null;
            }
        }

        private static void Play(Image image, Stream stream)
        {
            var decoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
            if (decoder.Frames.Count == 0) return;
            var width = decoder.Frames.Max(f => FrameLeft(f) + f.PixelWidth);
            var height = decoder.Frames.Max(f => FrameTop(f) + f.PixelHeight);
            // This always repeats forever and ignores the GIF's loop count. The library's
            // RepeatBehavior attached property can set the repetition instead.
            var animation = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            var time = TimeSpan.Zero;
            BitmapSource previous = null;
            foreach (var frame in decoder.Frames)
            {
                var visual = new DrawingVisual();
                using (var dc = visual.RenderOpen())
                {
                    if (previous != null)
                        dc.DrawImage(previous, new Rect(0, 0, width, height));
                    dc.DrawImage(frame, new Rect(FrameLeft(frame), FrameTop(frame), frame.PixelWidth, frame.PixelHeight));
                }
                var composed = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                composed.Render(visual);
                composed.Freeze();
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(composed, KeyTime.FromTimeSpan(time)));
                time += FrameDelay(frame);
                previous = composed;
            }
            animation.Duration = time;
            image.Source = (ImageSource)animation.KeyFrames[0].Value;
            if (decoder.Frames.Count > 1)
                image.BeginAnimation(Image.SourceProperty, animation);
        }

        private static int FrameLeft(BitmapFrame frame) => Convert.ToInt32(Query(frame, "/imgdesc/Left") ?? 0);

        private static int FrameTop(BitmapFrame frame) => Convert.ToInt32(Query(frame, "/imgdesc/Top") ?? 0);

        private static TimeSpan FrameDelay(BitmapFrame frame)
        {
            var delay = Convert.ToInt32(Query(frame, "/grctlext/Delay") ?? 10);
            return TimeSpan.FromMilliseconds(Math.Max(2, delay) * 10);
        }

        private static object Query(BitmapFrame frame, string query)
        {
            try
            {
                return (frame.Metadata as BitmapMetadata)?.GetQuery(query);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
