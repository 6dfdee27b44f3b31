namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// One VAT rate of a document as the document layouts print it: the rate, the amount
    /// without VAT, the tax and the amount with VAT.
    /// </summary>
    public class DocumentVatsReportModel
    {
        public string VatCode { get; set; }

        public string ValueNoVat { get; set; }

        public string Tax { get; set; }

        public string ValueTotal { get; set; }
    }
}
