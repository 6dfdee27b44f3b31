namespace Common.Model
{
    /// <summary>
    /// A discount line: the item sells (or is bought) at a lower price.
    /// </summary>
    public class SellPromoDiscountModel : SellPromoChild
    {
        public double PriceDiscount { get; set; }

        /// <summary>
        /// The margin at the discounted price, as a percentage.
        /// </summary>
        public double MarginPerc { get; set; }

        /// <summary>
        /// The most pieces sold at the discounted price.
        /// </summary>
        public double MaxQuantity { get; set; }
    }
}
