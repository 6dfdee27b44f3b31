namespace Common.Enum
{
    /// <summary>
    /// The kind of a till.
    /// </summary>
    public enum CashType
    {
        None = 0
    }
}
