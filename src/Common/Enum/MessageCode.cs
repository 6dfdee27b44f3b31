namespace Common.Enum
{
    /// <summary>
    /// The code of a message the server sends with its answer; the message dictionary turns it
    /// into text.
    /// </summary>
    public enum MessageCode
    {
        Nothing = 0,
    }
}
