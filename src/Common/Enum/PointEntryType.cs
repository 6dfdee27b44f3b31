namespace Common.Enum
{
    /// <summary>
    /// What moved a customer's fidelity points in a ledger entry.
    /// </summary>
    public enum PointEntryType
    {
        Collected = 0,
        Consuming,
        PositiveAdjust,
        NegativeAdjust,
        Expired,
    }
}
