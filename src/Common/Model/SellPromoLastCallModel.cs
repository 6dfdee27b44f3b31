namespace Common.Model
{
    /// <summary>
    /// An item's line in a last-call promotion, on the last pieces.
    /// </summary>
    public class SellPromoLastCallModel : SellPromoChild
    {
        public double PriceDiscount { get; set; }

        public int Pieces { get; set; }
    }
}
