namespace Common.Model
{
    /// <summary>
    /// An item's line in a promotion that gives extra loyalty points.
    /// </summary>
    public class SellPromoExtraPointModel : SellPromoChild
    {
        public double ExtraPoint { get; set; }
    }
}
