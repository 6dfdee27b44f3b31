namespace Common.Enum
{
    /// <summary>
    /// The cultures the client describes its fields in (the member's name is the culture's name).
    /// </summary>
    public enum CultureSupported
    {
        it,
    }
}
