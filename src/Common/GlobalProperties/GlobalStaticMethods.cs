using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Common.GlobalProperties
{
    /// <summary>
    /// The application-wide helpers the pages call around their long work: the wait cursor while
    /// it runs and the arrow again after it.
    /// </summary>
    public static class GlobalStaticMethods
    {
        /// <summary>
        /// Shows the wait cursor over the whole application.
        /// </summary>
        public static void MouseStateWait()
        {
            setCursor(Cursors.Wait);
        }

        /// <summary>
        /// Gives the application back its own cursors.
        /// </summary>
        public static void MouseStateArrow()
        {
            setCursor(null);
        }

        /// <summary>
        /// The cursor belongs to the UI thread: a call from another thread is passed to it.
        /// </summary>
        private static void setCursor(Cursor cursor)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return;
            if (dispatcher.CheckAccess())
                Mouse.OverrideCursor = cursor;
            else
                dispatcher.BeginInvoke(new System.Action(() => Mouse.OverrideCursor = cursor));
        }
    }
}
