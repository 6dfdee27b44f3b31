namespace Common.Enum
{
    /// <summary>
    /// The currency a price group's prices are in.
    /// </summary>
    public enum Currencies
    {
        EUR = 0,
        Euro = EUR
    }
}
