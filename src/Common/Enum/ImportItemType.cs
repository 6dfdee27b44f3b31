namespace Common.Enum
{
    /// <summary>
    /// The kind of change an imported item row makes (the buffer page filters on it). The first
    /// commit names none of its values.
    /// </summary>
    public enum ImportItemType
    {
    }
}
