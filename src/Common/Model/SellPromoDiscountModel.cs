namespace Common.Model
{
    /// <summary>
    /// An item's line in a discount promotion.
    /// </summary>
    public class SellPromoDiscountModel : SellPromoChild
    {
        public double PriceDiscount { get; set; }
    }
}
