using Common.Enum;

namespace Common.Model.View
{
    /// <summary>
    /// An item as the item lists show it.
    /// </summary>
    public class ViewItemModel : Models
    {
        public ItemsType ItemType { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public string VatCode { get; set; }

        /// <summary>
        /// The stock (of the warehouse the list asked for).
        /// </summary>
        public double Quantity { get; set; }

        /// <summary>
        /// The sell price (of the price group the list asked for).
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// True while a sell promotion runs on the item.
        /// </summary>
        public bool PromoSell { get; set; }

        public ItemsState State { get; set; }

        public StandardHelper.Enum.SellType SellType { get; set; }

        /// <summary>
        /// The price of the running sell promotion.
        /// </summary>
        public double? PricePromo { get; set; }

        public double CediCost { get; set; }

        public double LastCost { get; set; }

        public double ListCost { get; set; }

        /// <summary>
        /// The margin on the price as a fraction: 0.2 is 20%.
        /// </summary>
        public double MarginPerc { get; set; }

        public string Department { get; set; }

        public string Category { get; set; }

        public string MenuCategory { get; set; }
    }
}
