namespace Common.Model.Imports
{
    /// <summary>
    /// An imported item with its new price; OldPrice is the item's price before the import
    /// (null for an item that is not in the records yet).
    /// </summary>
    public class ImportItemModel : ImportModel
    {
        public string Reference { get; set; }

        public string Description { get; set; }

        public double Price { get; set; }

        public double? OldPrice { get; set; }

        /// <summary>
        /// Pieces per package.
        /// </summary>
        public double PxC { get; set; }

        public string UM { get; set; }

        /// <summary>
        /// The VAT rate as a fraction: 0.22 is 22%.
        /// </summary>
        public double VatValue { get; set; }

        public string Department { get; set; }

        public double LastCost { get; set; }

        public double MarginPerc { get; set; }
    }
}
