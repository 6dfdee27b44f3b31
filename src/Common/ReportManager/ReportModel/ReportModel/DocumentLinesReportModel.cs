using Common.Model;
using Common.StringFormat;
using ReportManager.Enum;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// One line of a document as the document layouts print it. Every field is text, so a
    /// caller can blank one (a separator row, a row that names another document).
    /// </summary>
    public class DocumentLinesReportModel
    {
        public DocumentLinesReportModel()
        {
        }

        /// <param name="layout">The layout the line is printed with (all layouts print the same fields).</param>
        public DocumentLinesReportModel(DocumentLinesModel line, ReportsLayout layout)
        {
            DocLineType = line.DocLineType.ToString();
            ItemCode = line.ItemCode;
            Description = line.Description;
            UM = line.UM?.ToString();
            Lot = line.Lot;
            Expiration = line.Expiration?.ToString(LR_StringFormat.YearMonthDay);
            Quantity = line.Quantity.ToString(LR_StringFormat.Numeric);
            UnitPrice = line.UnitPrice.ToString(LR_StringFormat.CurrencyToString);
            Discount = line.DiscountApplyed;
            VatValue = line.VatValue.ToString(LR_StringFormat.Percentage);
            TotalLineNoVat = line.TotalLineNoVat.ToString(LR_StringFormat.CurrencyToString);
            TotalLineVat = line.TotalLineVat.ToString(LR_StringFormat.CurrencyToString);
            Info = line.Info;
        }

        public string DocLineType { get; set; }

        public string ItemCode { get; set; }

        public string Description { get; set; }

        public string UM { get; set; }

        public string Lot { get; set; }

        public string Expiration { get; set; }

        public string Quantity { get; set; }

        public string UnitPrice { get; set; }

        public string Discount { get; set; }

        public string VatValue { get; set; }

        public string TotalLineNoVat { get; set; }

        public string TotalLineVat { get; set; }

        public string Info { get; set; }
    }
}
