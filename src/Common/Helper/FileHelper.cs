using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace Common.Helper
{
    /// <summary>
    /// Asks the user for a file or a folder with the system's dialogs, and reads the files an
    /// import was given.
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

        /// <summary>
        /// The lines of the files whose paths are joined with '|', read in turn; only the first
        /// file keeps its header line, so the importers skip one header for all of them.
        /// </summary>
        public static string[] ReadImportFiles(string joinedPaths)
        {
            return joinedPaths.Split('|')
                .SelectMany((path, k) => k == 0 ? File.ReadAllLines(path) : File.ReadAllLines(path).Skip(1))
                .ToArray();
        }
    }
}
