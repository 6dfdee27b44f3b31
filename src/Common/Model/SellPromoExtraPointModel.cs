namespace Common.Model
{
    /// <summary>
    /// An extra point line: the item gives loyalty points.
    /// </summary>
    public class SellPromoExtraPointModel : SellPromoChild
    {
        public int ExtraPoint { get; set; }
    }
}
