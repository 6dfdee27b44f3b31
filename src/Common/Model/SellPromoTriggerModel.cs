namespace Common.Model
{
    /// <summary>
    /// A trigger line: the item sells at DiscountPrice when the receipt holds TriggerQuantity of
    /// the trigger item (or group) or TriggerValue of it.
    /// </summary>
    public class SellPromoTriggerModel : SellPromoChild
    {
        public long? TriggerItemId { get; set; }

        public string TriggerItemCode { get; set; }

        public long? TriggerGroupId { get; set; }

        public string TriggerGroupCode { get; set; }

        public string TriggerDescription { get; set; }

        public int TriggerQuantity { get; set; }

        public double TriggerValue { get; set; }

        public double DiscountPrice { get; set; }
    }
}
