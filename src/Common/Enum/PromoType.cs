namespace Common.Enum
{
    /// <summary>
    /// The kind of a promotion: a sale promotion to customers, or a purchase promotion (supplier reference promotion).
    /// </summary>
    public enum PromoType
    {
        Sell,
        Buy,
        Sells = Sell,
        DISCOUNT = Sell,
        BUY = Buy,
    }
}
