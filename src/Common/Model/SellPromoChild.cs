using System;

namespace Common.Model
{
    /// <summary>
    /// A line of a promotion: the item (or supplier reference) it is on, with the item's price and
    /// costs, and the promotion it belongs to (as the item's pages list it).
    /// </summary>
    public class SellPromoChild : Models
    {
        /// <summary>
        /// The promotion the line belongs to.
        /// </summary>
        public long SellPromoID { get; set; }

        /// <summary>
        /// The promotion's code.
        /// </summary>
        public string PromoCode { get; set; }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }

        public bool Confirmed { get; set; }

        public bool Active { get; set; }

        public bool Expired { get; set; }

        public bool OnlyFidelity { get; set; }

        public long ItemId { get; set; }

        public string ItemCode { get; set; }

        public string ItemDescription { get; set; }

        /// <summary>
        /// The supplier reference of a purchase promotion's line.
        /// </summary>
        public long? ReferenceId { get; set; }

        /// <summary>
        /// The supplier of a purchase promotion's line.
        /// </summary>
        public long? SupplierId { get; set; }

        /// <summary>
        /// The supplier's name.
        /// </summary>
        public string Supplier { get; set; }

        public string Reference { get; set; }

        public double Quantity { get; set; }

        /// <summary>
        /// The item's sale price.
        /// </summary>
        public double ItemPrice { get; set; }

        public double ListCost { get; set; }

        public double LastCost { get; set; }

        public double AvgCost { get; set; }

        /// <summary>
        /// The cost of the item at the central warehouse.
        /// </summary>
        public double CediCost { get; set; }
    }
}
