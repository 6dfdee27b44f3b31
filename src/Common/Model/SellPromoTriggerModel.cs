namespace Common.Model
{
    /// <summary>
    /// An item's line in a promotion set off by buying another item, a group or a value.
    /// </summary>
    public class SellPromoTriggerModel : SellPromoChild
    {
        public double DiscountPrice { get; set; }

        public string TriggerItemCode { get; set; }

        public string TriggerDescription { get; set; }

        public string TriggerGroupCode { get; set; }

        public double TriggerValue { get; set; }
    }
}
