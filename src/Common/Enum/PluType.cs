namespace Common.Enum
{
    /// <summary>
    /// How a scale sells a PLU: by weight or at a fixed price.
    /// </summary>
    public enum PluType
    {
        Weight = 0,
        WEIGHT = Weight,
        Price = 1
    }
}
