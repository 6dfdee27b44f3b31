namespace Common.Enum
{
    /// <summary>
    /// How a share of a split bill was made: an amount (equal parts or a typed amount) or chosen
    /// order rows.
    /// </summary>
    public enum SplitType
    {
        Parts = 0,
        ByRows = 1
    }
}
