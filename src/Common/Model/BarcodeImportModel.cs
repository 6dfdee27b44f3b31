namespace Common.Model
{
    /// <summary>
    /// A barcode read from the barcode import file, tied to its item by the item code.
    /// </summary>
    public class BarcodeImportModel : Models
    {
        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        public int Multiplier { get; set; }
    }
}
