/*
 * Formats a document's header as text for the document layouts. The date uses the YearMonthDay
 * pattern, the item count uses the numeric pattern, and the amounts use the currency pattern. The
 * warehouse, destination and customer are reduced to their names.
 */
using Common.Model;
using Common.StringFormat;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// The header of a document as the document layouts print it.
    /// </summary>
    public class DocumentsReportModel
    {
        /// <summary>
        /// The document itself must not be null. Its warehouse, destination and customer may be
        /// null, and each then gives null text.
        /// </summary>
        public DocumentsReportModel(DocumentsModel document)
        {
            DocumentCode = document.DocumentCode;
            Date = document.Date.ToString(LR_StringFormat.YearMonthDay);
            Warehouse = document.Warehouse?.Warehouse;
            WarehouseDestination = document.WarehouseDestination?.Warehouse;
            Customer = document.Customer?.Customer;
            Info = document.Info;
            // The row count takes the default ToString, not a pattern from LR_StringFormat as the
            // other totals do.
            TotalRow = document.TotalRow.ToString();
            TotalItems = document.TotalItems.ToString(LR_StringFormat.Numeric);
            TotalNoVat = document.TotalNoVat.ToString(LR_StringFormat.CurrencyToString);
            Total = document.Total.ToString(LR_StringFormat.CurrencyToString);
        }

        public string DocumentCode { get; set; }

        public string Date { get; set; }

        public string Warehouse { get; set; }

        public string WarehouseDestination { get; set; }

        public string Customer { get; set; }

        public string Info { get; set; }

        public string TotalRow { get; set; }

        public string TotalItems { get; set; }

        public string TotalNoVat { get; set; }

        public string Total { get; set; }
    }
}
