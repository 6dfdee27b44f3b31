using Common.Helper;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;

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
            return bytes.ToBitmapImage();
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
