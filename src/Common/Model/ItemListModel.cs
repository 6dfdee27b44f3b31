namespace Common.Model
{
    /// <summary>
    /// A list of items (for a price change, labels, a promotion ...) with its lines.
    /// </summary>
    public class ItemListModel : Models
    {
        public string ItemListCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// How many lines the list has.
        /// </summary>
        public int ItemCount { get; set; }

        /// <summary>
        /// The price group whose prices the list shows and sets; 0 until one is chosen.
        /// </summary>
        public long PriceGroupID { get; set; }

        public ItemListLineModel[] ItemListLine { get; set; } = new ItemListLineModel[0];
    }
}
