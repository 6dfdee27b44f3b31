namespace StandardHelper.Enum
{
    /// <summary>
    /// The kind of a till operation that is not a sale (money put in or taken out, counts...).
    /// The first commit names none of its values: the till sale wizard only shows them.
    /// </summary>
    public enum CashOperationType
    {
    }
}
