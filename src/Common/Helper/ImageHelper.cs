using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace Common.Helper
{
    /// <summary>
    /// Turns the pictures the records carry (the bytes of an image file) into WPF images and
    /// bitmaps into such bytes, and shrinks a picture before it is stored.
    /// </summary>
    public static class ImageHelper
    {
        /// <summary>
        /// The bitmap as the bytes of a PNG file; null for no bitmap.
        /// </summary>
        public static byte[] ToPngBytes(this Bitmap bitmap)
        {
            if (bitmap == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The picture scaled down by factor, again and again, until its JPEG bytes take at most
        /// maxBytes; a picture already that small is returned as it is.
        /// </summary>
        public static byte[] ReduceImage(this byte[] bytes, double factor = 0.75, int maxBytes = 102400)
        {
            if (bytes == null || bytes.Length <= maxBytes)
                return bytes;

            using (MemoryStream input = new MemoryStream(bytes))
            using (Image original = Image.FromStream(input))
            {
                int width = original.Width;
                int height = original.Height;
                byte[] result = bytes;
                while (result.Length > maxBytes && width > 1 && height > 1)
                {
                    width = Math.Max(1, (int)(width * factor));
                    height = Math.Max(1, (int)(height * factor));
                    using (Bitmap scaled = new Bitmap(width, height))
                    {
                        using (Graphics graphics = Graphics.FromImage(scaled))
                        {
                            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            graphics.DrawImage(original, 0, 0, width, height);
                        }
                        using (MemoryStream output = new MemoryStream())
                        {
                            scaled.Save(output, ImageFormat.Jpeg);
                            result = output.ToArray();
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// The picture as a WPF image; null for no bytes.
        /// </summary>
        public static BitmapImage ToBitmapImage(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;

            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The picture as a WPF image source; null for no bytes.
        /// </summary>
        public static BitmapSource ToBitmapSource(this byte[] bytes)
        {
            return ToBitmapImage(bytes);
        }
    }
}
