namespace Common.Model
{
    /// <summary>
    /// An item with its price history, as the item information wizard shows it.
    /// </summary>
    public class ItemInfoModel : Models
    {
        public string ItemCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The changes of the item's prices, in every price group.
        /// </summary>
        public PriceItemHistoryModel[] PriceItemHistoryModels { get; set; }

        /// <summary>
        /// The item's prices as they stand now.
        /// </summary>
        public PriceTableModel[] Prices { get; set; }
    }
}
