/*
 * Builds a four-character captcha and returns both the text, through code, and a 100×36 frozen
 * bitmap of it. The characters come from a fixed 32-character set. A new Random then drives
 * everything else: the six noise lines in random colours, the darker per-character colours, and a
 * rotation of each glyph about its own slot.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZalveLix.Modules.DataEntry
{
    /// <summary>生成随机四位图形验证码</summary>
    public static class VerifyCodeImage
    {
        private const string Chars = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        public static ImageSource GetImage(out string code)
        {
            // A new, time-seeded Random on each call; two calls very close together may share a
            // seed.
            var random = new Random();
            var chars = new char[4];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = Chars[random.Next(Chars.Length)];
            code = new string(chars);

            const int width = 100, height = 36;
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                // Six lines in full-range colours, drawn before the text so the glyphs sit on top
                // of them.
                for (int i = 0; i < 6; i++)
                {
                    var pen = new Pen(new SolidColorBrush(Color.FromRgb((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256))), 1);
                    dc.DrawLine(pen, new Point(random.Next(width), random.Next(height)), new Point(random.Next(width), random.Next(height)));
                }
                for (int i = 0; i < chars.Length; i++)
                {
                    // Each channel is Next(160), so 0–159, which keeps the text darker than a
                    // white background.
                    var text = new FormattedText(chars[i].ToString(), CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                        new Typeface("Arial"), 22, new SolidColorBrush(Color.FromRgb((byte)random.Next(160), (byte)random.Next(160), (byte)random.Next(160))), 1.0);
                    // Next(-20, 20) gives −20..19 degrees about (12 + 22i, 18). For i = 2 the
                    // glyph turns about (56, 18) and is drawn at x = 4 + 46 = 50.
                    dc.PushTransform(new RotateTransform(random.Next(-20, 20), 12 + i * 22, 18));
                    dc.DrawText(text, new Point(4 + i * 23, 4));
                    // Pop undoes the rotation so it does not build up over the following glyphs.
                    dc.Pop();
                }
            }
            // 96 DPI makes one unit one pixel, so the bitmap is exactly 100×36.
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            // A frozen bitmap is read-only and can be used from other threads.
            bitmap.Freeze();
            return bitmap;
        }
    }
}
