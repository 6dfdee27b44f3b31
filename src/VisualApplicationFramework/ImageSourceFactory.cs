using Common.Helper;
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
            return FromBytes(bitmap.ToPngBytes());
        }
    }
}
