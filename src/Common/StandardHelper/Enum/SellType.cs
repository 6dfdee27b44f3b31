namespace StandardHelper.Enum
{
    /// <summary>
    /// How an item is sold, with the values the item import file uses (0 normal, 1 weighed,
    /// 2 valued, 3 with description). The other names are the callers' names for the same types:
    /// a weighed item is sold through the scale PLUs and in increasing quantities, a normal one by
    /// the piece.
    /// </summary>
    public enum SellType
    {
        Normal = 0,
        PIECES = Normal,
        Decremental = Normal,

        Weighted = 1,
        PLU = Weighted,
        Increased = Weighted,

        Valued = 2,

        WithDescr = 3,
    }
}
