namespace Common.Model
{
    /// <summary>
    /// An item's line in a take-and-pay promotion (take Take, pay Buy).
    /// </summary>
    public class SellPromoTakeBuyModel : SellPromoChild
    {
        public int Take { get; set; }

        public int Buy { get; set; }

        /// <summary>
        /// Whether the promotion applies once per sale.
        /// </summary>
        public bool OnlyOne { get; set; }
    }
}
