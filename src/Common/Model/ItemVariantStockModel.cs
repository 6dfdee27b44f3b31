namespace Common.Model
{
    /// <summary>
    /// The stock of one variant of an item (first and, when the item has one, second variant) in
    /// one warehouse.
    /// </summary>
    public class ItemVariantStockModel : Models
    {
        public long ItemID { get; set; }

        public string ItemDescription { get; set; }

        /// <summary>
        /// What the variant pickers show and filter on: the item's description.
        /// </summary>
        public string Description
        {
            get { return ItemDescription; }
        }

        public long? ItemVariantLine1ID { get; set; }

        public long? ItemVariant1ID { get; set; }

        public string VariantCode1 { get; set; }

        public string VariantDescription1 { get; set; }

        public long? ItemVariantLine2ID { get; set; }

        /// <summary>
        /// Null when the item has only one level of variants.
        /// </summary>
        public long? ItemVariant2ID { get; set; }

        public string VariantCode2 { get; set; }

        public string VariantDescription2 { get; set; }

        public string Warehouse { get; set; }

        public double Quantity { get; set; }
    }
}
