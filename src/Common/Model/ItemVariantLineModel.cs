namespace Common.Model
{
    /// <summary>
    /// One value of a variant (for example one size of the variant "size"): its code and
    /// description, and, where a list shows stock, the warehouse and quantity of it.
    /// </summary>
    public class ItemVariantLineModel : Models
    {
        public string VariantCode { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The warehouse whose stock _quantity is, where a list shows stock.
        /// </summary>
        public string _warehouse { get; set; }

        /// <summary>
        /// The stock of this value in _warehouse, where a list shows stock.
        /// </summary>
        public double _quantity { get; set; }
    }
}
