using System;

namespace Common.Model
{
    /// <summary>
    /// An order to a supplier for a warehouse: its code and dates, whether it has been sent (or
    /// is to be sent, or failed to be), its lines and their totals.
    /// </summary>
    public class OrderModel : Models
    {
        public string OrderCode { get; set; }

        public DateTime? DateOrder { get; set; }

        public SupplierModel Supplier { get; set; }

        /// <summary>
        /// The supplier's ID, as the supplier combo box binds to it; 0 for none yet.
        /// </summary>
        public long _suppId { get; set; }

        /// <summary>
        /// The supplier's name, as the list shows it.
        /// </summary>
        public string _SupplierLocal
        {
            get { return Supplier?.Society; }
        }

        public WarehouseModel Warehouse { get; set; }

        /// <summary>
        /// The warehouse's ID, as the warehouse combo box binds to it; 0 for none yet.
        /// </summary>
        public long _warehouseId { get; set; }

        /// <summary>
        /// True once the order has been sent to the supplier.
        /// </summary>
        public bool Sent { get; set; }

        /// <summary>
        /// True for an order waiting to be sent.
        /// </summary>
        public bool ToSend { get; set; }

        /// <summary>
        /// True when the last sending failed.
        /// </summary>
        public bool InError { get; set; }

        public DateTime? DateSent { get; set; }

        /// <summary>
        /// The day the goods are expected (the order's day plus the supplier's lead time).
        /// </summary>
        public DateTime? DateRecivedExp { get; set; }

        /// <summary>
        /// The day the goods arrived.
        /// </summary>
        public DateTime? DateRecived { get; set; }

        /// <summary>
        /// DateSent, as the order wizard's box shows it.
        /// </summary>
        public DateTime? _DateSent
        {
            get { return DateSent; }
            set { DateSent = value; }
        }

        /// <summary>
        /// DateRecived, as the order wizard's box shows it.
        /// </summary>
        public DateTime? _DateRecived
        {
            get { return DateRecived; }
            set { DateRecived = value; }
        }

        /// <summary>
        /// The pieces ordered.
        /// </summary>
        public int TotalItems { get; set; }

        /// <summary>
        /// The weight ordered of the weighed items.
        /// </summary>
        public double TotalItemsWeight { get; set; }

        public double TotalNoVat { get; set; }

        /// <summary>
        /// The total with VAT.
        /// </summary>
        public double TotalVat { get; set; }

        public OrderLineItemModel[] OrderLinesItem { get; set; } = new OrderLineItemModel[0];
    }
}
