namespace Common.Enum
{
    /// <summary>
    /// The kind of meat a traceability record (ear tag, slaughter, breeding) is about.
    /// </summary>
    public enum MeatType
    {
        Bovine = 0,
        Swine,
        Ovine,
        Poultry,
        Other,
    }
}
