using System.Windows;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Where the framework's dialogs open.
    /// </summary>
    internal static class WindowPlacement
    {
        /// <summary>
        /// Centres the window on its owner; a window that has never been shown cannot be an
        /// owner, so without a shown owner the window opens in the centre of the screen.
        /// </summary>
        internal static void CenterOn(Window window, Window owner)
        {
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
    }
}
