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
        [UMsAttribute(true, true)]
        KG = 4,
        [UMsAttribute(true, false)]
        GR = 5,
        CT = 6,
        BL = 7,
        CL = 8,
        ES = 9,
    }
}
