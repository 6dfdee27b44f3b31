namespace Common.Model
{
    /// <summary>
    /// A take-and-buy line: take Take pieces, pay Buy.
    /// </summary>
    public class SellPromoTakeBuyModel : SellPromoChild
    {
        public int Take { get; set; }

        public int Buy { get; set; }

        /// <summary>
        /// True: once per receipt.
        /// </summary>
        public bool OnlyOne { get; set; }
    }
}
