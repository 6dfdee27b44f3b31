using System;
using Common.Enum;

namespace Common.Helper
{
    /// <summary>
    /// The path of one of the client's folders.
    /// </summary>
    public class Folder
    {
        public Folder(FolderType folderType)
        {
            FolderType = folderType;
            Path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        public FolderType FolderType { get; }

        /// <summary>
        /// The folder's path, without a separator at its end.
        /// </summary>
        public string Path { get; }
    }
}
