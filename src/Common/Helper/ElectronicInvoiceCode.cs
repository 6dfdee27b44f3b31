namespace Common.Helper
{
    /// <summary>
    /// An item code of an electronic invoice line: its kind as the supplier names it (CodiceTipo:
    /// "EAN", "SKU", ...) and its value.
    /// </summary>
    public class ElectronicInvoiceCode
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }
}
