namespace Common.Model.Imports
{
    /// <summary>
    /// An imported barcode of an item reference.
    /// </summary>
    public class ImportBarcodeModel : ImportModel
    {
        public string Barcode { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// How many pieces one scan of the barcode counts.
        /// </summary>
        public double Multiplier { get; set; }

        public string UM { get; set; }
    }
}
