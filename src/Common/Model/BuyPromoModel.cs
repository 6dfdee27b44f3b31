namespace Common.Model
{
    /// <summary>
    /// An item's line in a supplier's (buy) promotion.
    /// </summary>
    public class BuyPromoModel : SellPromoChild
    {
        public string Supplier { get; set; }

        public double PriceDiscount { get; set; }
    }
}
