namespace Common.Enum
{
    /// <summary>
    /// What moved an item's stock in a ledger entry.
    /// </summary>
    public enum EntryType
    {
        Buy = 0,
        Sell,
        SellReversal,
        PositiveAdjust,
        NegativeAdjust,
        BuyReturned,
        SellReturned,
    }
}
