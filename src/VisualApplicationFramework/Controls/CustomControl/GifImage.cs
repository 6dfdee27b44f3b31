using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace VisualApplicationFramework.Controls.CustomControl
{
    /// <summary>
    /// An image that plays the frames of an animated image (a GIF) over and over while it is
    /// visible, e.g. the loading animation over a page; a still image shows as it is.
    /// </summary>
    public class GifImage : Image
    {
        #region Members

        private readonly BitmapFrame[] _frames;
        private readonly DispatcherTimer _timer;
        private int _frame;

        #endregion Members

        #region Constructors

        /// <param name="image">The bytes of the image file.</param>
        /// <param name="autoStart">True plays the frames as soon as the image is shown.</param>
        /// <param name="speedRatio">How many times faster than one frame every 100 ms it plays.</param>
        public GifImage(byte[] image, bool autoStart = true, int speedRatio = 1)
        {
            _frames = decode(image);
            if (_frames.Length > 0)
                Source = _frames[0];

            Stretch = System.Windows.Media.Stretch.None;

            if (autoStart && _frames.Length > 1)
            {
                _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100.0 / Math.Max(1, speedRatio)) };
                _timer.Tick += nextFrame;
                IsVisibleChanged += (sender, e) =>
                {
                    if (IsVisible)
                        _timer.Start();
                    else
                        _timer.Stop();
                };
            }
        }

        #endregion Constructors

        #region Private

        private void nextFrame(object sender, EventArgs e)
        {
            _frame = (_frame + 1) % _frames.Length;
            Source = _frames[_frame];
        }

        private static BitmapFrame[] decode(byte[] image)
        {
            if (image == null || image.Length == 0)
                return new BitmapFrame[0];

            using (MemoryStream stream = new MemoryStream(image))
            {
                BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                BitmapFrame[] frames = new BitmapFrame[decoder.Frames.Count];
                decoder.Frames.CopyTo(frames, 0);
                return frames;
            }
        }

        #endregion Private
    }
}
