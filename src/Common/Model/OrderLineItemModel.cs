using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A line of an order: an item by its supplier reference, the packages and quantity ordered,
    /// its cost (list or promotion) and the line's totals.
    /// </summary>
    public class OrderLineItemModel : Models
    {
        public long ItemID { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The supplier's code of the item.
        /// </summary>
        public string SuppRef { get; set; }

        public long SuppRefID { get; set; }

        public string Department { get; set; }

        /// <summary>
        /// The unit of measure of the quantity.
        /// </summary>
        public UMs UM { get; set; }

        /// <summary>
        /// UM as the int value its grid combo box binds to.
        /// </summary>
        public int _UmToInt
        {
            get { return (int)UM; }
            set { UM = (UMs)value; }
        }

        /// <summary>
        /// The packages ordered.
        /// </summary>
        public int Packages { get; set; }

        /// <summary>
        /// The quantity ordered (packages times pieces per package for items not weighed).
        /// </summary>
        public double Quantity { get; set; }

        /// <summary>
        /// Pieces per package.
        /// </summary>
        public double PxC { get; set; }

        /// <summary>
        /// Packages per layer.
        /// </summary>
        public double CxS { get; set; }

        /// <summary>
        /// Layers per pallet.
        /// </summary>
        public double SxP { get; set; }

        /// <summary>
        /// The VAT rate as a fraction (0.22 is 22%).
        /// </summary>
        public double Vat { get; set; }

        /// <summary>
        /// The list cost of a unit.
        /// </summary>
        public double UnitCost { get; set; }

        /// <summary>
        /// The cost of a unit under the supplier's promotion.
        /// </summary>
        public double UnitCostPromo { get; set; }

        /// <summary>
        /// True when the supplier's promotion applies, so the line costs UnitCostPromo.
        /// </summary>
        public bool InPromo { get; set; }

        /// <summary>
        /// True when the item is in a sale promotion.
        /// </summary>
        public bool SellPromo { get; set; }

        public double SellPromoPrice { get; set; }

        /// <summary>
        /// The item's sale price.
        /// </summary>
        public double DefaultPrice { get; set; }

        /// <summary>
        /// The item's stock in the order's warehouse.
        /// </summary>
        public double? DefaultStock { get; set; }

        public double TotalCostNoVat { get; set; }

        public double TotalCostVat { get; set; }

        /// <summary>
        /// The margin between the sale price and the cost.
        /// </summary>
        public double Margin { get; set; }

        public double MarginPerc { get; set; }
    }
}
