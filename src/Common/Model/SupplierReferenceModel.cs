namespace Common.Model
{
    /// <summary>
    /// A supplier's code for an item, with the prices of that supplier.
    /// </summary>
    public class SupplierReferenceModel : Models
    {
        public long ItemID { get; set; }

        public string ItemCode { get; set; }

        /// <summary>
        /// The item's description.
        /// </summary>
        public string Description { get; set; }

        public long SupplierId { get; set; }

        /// <summary>
        /// The supplier's name (the import file names the supplier this way).
        /// </summary>
        public string Supplier { get; set; }

        public string Reference { get; set; }

        public double ListPrice { get; set; }

        public double LastPrice { get; set; }

        public double AvgPrice { get; set; }

        public bool InPromo { get; set; }

        public double PricePromo { get; set; }
    }
}
