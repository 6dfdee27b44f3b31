using System;
using System.IO;

namespace Common.Helper
{
    /// <summary>
    /// The folders of the installed client: Current.Path is the folder the program runs from (the
    /// report layouts lie under it).
    /// </summary>
    public class FolderHelper
    {
        private static readonly FolderHelper _current = new FolderHelper(AppDomain.CurrentDomain.BaseDirectory);

        private FolderHelper(string path)
        {
            Path = path.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
        }

        public static FolderHelper Current
        {
            get { return _current; }
        }

        /// <summary>
        /// The folder, without a separator at its end.
        /// </summary>
        public string Path { get; private set; }
    }
}
