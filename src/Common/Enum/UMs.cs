namespace Common.Enum
{
    /// <summary>
    /// Units of measure, with the values the item import file uses.
    /// </summary>
    public enum UMs
    {
        PZ = 0,
        BT = 1,
        LT = 2,
        BU = 3,
        KG = 4,
        GR = 5,
        CT = 6,
        BL = 7,
        CL = 8,
        ES = 9,
    }
}
