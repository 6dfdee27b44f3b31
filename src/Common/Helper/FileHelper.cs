using Microsoft.Win32;

namespace Common.Helper
{
    /// <summary>
    /// Asks the user for a file or a folder with the system's dialogs.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// The file chosen in an open-file dialog showing <paramref name="filter"/> (its
        /// <paramref name="filterIndex"/>-th entry first, counted from 1), or null when the dialog
        /// is cancelled.
        /// </summary>
        public static string GetFileName(string filter, int filterIndex = 1)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = filter, FilterIndex = filterIndex };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>
        /// The folder chosen in a folder dialog, or null when the dialog is cancelled.
        /// </summary>
        public static string GetDirectoryName()
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            return dialog.ShowDialog() == true ? dialog.FolderName : null;
        }
    }
}
