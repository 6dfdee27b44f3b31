namespace StandardHelper.Enum
{
    /// <summary>
    /// The kind of a till operation that is not a sale (money put in or taken out, counts...).
    /// No caller names any of its values: the till sale wizard only shows them.
    /// </summary>
    public enum CashOperationType
    {
    }
}
