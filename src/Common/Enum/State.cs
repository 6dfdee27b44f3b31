namespace Common.Enum
{
    /// <summary>
    /// The state a scale, a till or a slave server was left in by its last exchange with the
    /// server.
    /// </summary>
    public enum State
    {
        Active = 0,
        OnError = 1,
        InError = OnError
    }
}
