namespace Common.Model
{
    /// <summary>
    /// A last-call line: the last Pieces of the item sell at PriceDiscount.
    /// </summary>
    public class SellPromoLastCallModel : SellPromoChild
    {
        public int Pieces { get; set; }

        /// <summary>
        /// The code printed on the last-call labels of the item.
        /// </summary>
        public string Code { get; set; }

        public double PriceDiscount { get; set; }
    }
}
