namespace Common.Enum
{
    /// <summary>
    /// The electronic shelf label system the server sends prices to; None sends none.
    /// </summary>
    public enum ElectronicPriceType
    {
        None
    }
}
