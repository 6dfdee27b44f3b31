using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Turns the images the pages are given (the labels' PNG bytes, System.Drawing bitmaps) into
    /// WPF image sources for window icons and title bars.
    /// </summary>
    internal static class ImageSourceFactory
    {
        /// <summary>
        /// The image the bytes hold, or null for no bytes.
        /// </summary>
        public static ImageSource FromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return null;

            BitmapImage image = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                // OnLoad reads the whole stream now, so it can be closed at once.
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The bitmap as a WPF image, or null for no bitmap.
        /// </summary>
        public static ImageSource FromBitmap(System.Drawing.Bitmap bitmap)
        {
            if (bitmap == null)
                return null;

            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return FromBytes(stream.ToArray());
            }
        }
    }
}
