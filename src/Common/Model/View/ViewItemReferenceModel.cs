using Common.Enum;

namespace Common.Model.View
{
    /// <summary>
    /// An item reference (a code that points at an item) as the lists show it.
    /// </summary>
    public class ViewItemReferenceModel : Models
    {
        public long? ItemId { get; set; }

        public ItemsType ItemType { get; set; }

        /// <summary>
        /// The supplier's code of the item.
        /// </summary>
        public string Reference { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The stock (of the warehouse the list asked for).
        /// </summary>
        public double Quantity { get; set; }

        public double ListPrice { get; set; }

        /// <summary>
        /// The price of the last purchase from the supplier.
        /// </summary>
        public double LastPrice { get; set; }

        /// <summary>
        /// True while a buy promotion of the supplier runs on the item.
        /// </summary>
        public bool InPromoBuy { get; set; }

        public double PricePromoBuy { get; set; }
    }
}
