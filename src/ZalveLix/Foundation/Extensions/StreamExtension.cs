/*
 * Turns a stream into WPF bitmap frames or a byte array. The image helpers decode a BitmapFrame
 * from the stream, add it to a JPEG or PNG encoder and return that same frame. Save is never
 * called, so no encoding takes place and the frame holds the decoded pixels of the source. AsBytes
 * copies the whole stream and leaves it rewound.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace ZalveLix.Foundation.Extensions
{
    /// <summary>
    /// StreamExtension
    /// </summary>
    public static class StreamExtension
    {
        /// <summary>
        /// 转图片 jpg格式
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        public static BitmapSource AsJpeg(this Stream bitmapImage)
        {
            var encoder = new JpegBitmapEncoder();
            var frame = BitmapFrame.Create(bitmapImage);
            encoder.Frames.Add(frame);
            return encoder.Frames[0];
        }

        /// <summary>
        /// 转图片 png格式
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        public static BitmapSource AsPng(this Stream bitmapImage)
        {
            var encoder = new PngBitmapEncoder();
            var frame = BitmapFrame.Create(bitmapImage);
            encoder.Frames.Add(frame);
            return encoder.Frames[0];
        }

        /// <summary>
        /// 转bytes
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static byte[] AsBytes(this Stream stream)
        {
            // The stream must be seekable, because Length and Seek are used. The buffer is sized
            // from Length, and reading starts at 0 whatever the current position.
            var byteArray = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            var offset = 0;
            int read;
            // Read may return fewer bytes than requested, so offset advances until the buffer is
            // full or Read returns 0. A stream that ends early leaves zero bytes at the end of the
            // buffer.
            while (offset < byteArray.Length && (read = stream.Read(byteArray, offset, byteArray.Length - offset)) > 0)
            {
                offset += read;
            }
            // Rewinds again so the caller can read the same stream from the start.
            stream.Seek(0, SeekOrigin.Begin);
            return byteArray;
        }

        /// <summary>
        /// 转图片 Jpeg格式
        /// </summary>
        /// <param name="bitmapImage"></param>
        /// <returns></returns>
        public static BitmapSource Jpeg(this Stream bitmapImage)
        {
            var encoder = new JpegBitmapEncoder();
            try
            {
                // Produces the same frame as AsJpeg.
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                return encoder.Frames[0];
            }
            catch (Exception ex)
            {

                throw ex;
            }


        }
    }
}
