namespace Common.Enum
{
    /// <summary>
    /// The folders of the client that Folder gives the path of.
    /// </summary>
    public enum FolderType
    {
        /// <summary>
        /// The folder the client runs from, which holds its Resources folder.
        /// </summary>
        Resources = 0,
    }
}
