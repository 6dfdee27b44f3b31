namespace Common.Enum
{
    /// <summary>
    /// The kind of operation whose numeration series a list's document codes come from.
    /// </summary>
    public enum VirtualNumerationType : short
    {
        InventoryOperation = 1,
    }
}
