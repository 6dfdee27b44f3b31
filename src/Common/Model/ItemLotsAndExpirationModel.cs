using System;

namespace Common.Model
{
    /// <summary>
    /// A lot of an item in a warehouse, with its expiry and the quantity still left of it.
    /// </summary>
    public class ItemLotsAndExpirationModel : Models
    {
        public string ItemCode { get; set; }

        public string ItemDescription { get; set; }

        /// <summary>
        /// The name of the supplier the lot came from, as the lists show it.
        /// </summary>
        public string _supplierNameLocal { get; set; }

        public string _warehouseNameLocal { get; set; }

        /// <summary>
        /// The day the lot was received.
        /// </summary>
        public DateTime? DataRecived { get; set; }

        public DateTime? Expiration { get; set; }

        public string Lots { get; set; }

        public double Quantity { get; set; }

        public double QuantityRemains { get; set; }

        public bool Closed { get; set; }
    }
}
