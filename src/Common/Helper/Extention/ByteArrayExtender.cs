using System.Drawing;
using System.IO;

namespace Common.Helper.Extention
{
    public static class ByteArrayExtender
    {
        public static bool IsNullOrEmpty(this byte[] bytes)
        {
            return bytes == null || bytes.Length == 0;
        }

        /// <summary>
        /// The image that the bytes (a PNG, JPEG, BMP...) hold.
        /// </summary>
        public static Bitmap ToBitmap(this byte[] bytes)
        {
            // The copy does not depend on the stream, which GDI+ would otherwise keep reading.
            using (MemoryStream stream = new MemoryStream(bytes))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
