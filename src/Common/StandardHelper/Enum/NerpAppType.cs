namespace StandardHelper.Enum
{
    /// <summary>
    /// The kind of program an update-checker file describes.
    /// </summary>
    public enum NerpAppType
    {
        Client = 0,
    }
}
