namespace Common.Helper
{
    /// <summary>
    /// The taxable amount and the tax of one VAT rate of an electronic invoice (DatiRiepilogo);
    /// VatRate is a percentage (22 is 22%).
    /// </summary>
    public class ElectronicInvoiceVatSummary
    {
        public double VatRate { get; set; }

        public double Taxable { get; set; }

        public double Tax { get; set; }
    }
}
