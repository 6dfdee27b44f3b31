namespace Common.Helper
{
    /// <summary>
    /// A discount (SC) or increase (MG) of an electronic invoice line, as a percentage or an
    /// amount.
    /// </summary>
    public class ElectronicInvoiceDiscount
    {
        /// <summary>
        /// Set for an increase (MG).
        /// </summary>
        public bool Increase { get; set; }

        public double? Percent { get; set; }

        public double? Amount { get; set; }
    }
}
