using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A document's header with its lines: inventories, packing slips, invoices, warehouse
    /// adjustments, till sales and the other kinds of DocumentType.
    /// </summary>
    public class DocumentsModel : Models
    {
        public DocumentsModel()
        {
        }

        public DocumentsModel(DocumentType documentType)
        {
            DocumentType = documentType;
        }

        public DocumentType DocumentType { get; set; }

        public string DocumentCode { get; set; }

        public System.DateTime Date { get; set; }

        public bool Confirmed { get; set; }

        public bool Closed { get; set; }

        /// <summary>
        /// Set on a packing slip once it has been merged into an invoice.
        /// </summary>
        public bool Associated { get; set; }

        /// <summary>
        /// Set on a till sale that a counter-document has cancelled.
        /// </summary>
        public bool Reverted { get; set; }

        public bool Paid { get; set; }

        /// <summary>
        /// How many lines the document has.
        /// </summary>
        public int TotalRow { get; set; }

        /// <summary>
        /// The quantity of all the lines.
        /// </summary>
        public double TotalItems { get; set; }

        public double TotalNoVat { get; set; }

        public double Total { get; set; }

        public double TotalDiscount { get; set; }

        /// <summary>
        /// What the goods of the document cost.
        /// </summary>
        public double TotalCost { get; set; }

        /// <summary>
        /// The margin of the document: its amount without VAT less what its goods cost.
        /// </summary>
        public double _totalMargin => TotalNoVat - TotalCost;

        /// <summary>
        /// What is left to pay of Total (filled when the documents are asked for payments).
        /// </summary>
        public double TotalToPaid { get; set; }

        /// <summary>
        /// The document's warehouse.
        /// </summary>
        public long? _warehouseId { get; set; }

        /// <summary>
        /// The supplier's name, as the lists show it.
        /// </summary>
        public string _supplierLocal { get; set; }

        /// <summary>
        /// The customer's name, as the lists show it.
        /// </summary>
        public string _customerLocal { get; set; }

        public System.Collections.Generic.List<DocumentLinesModel> DocLinesModel { get; set; }

        /// <summary>
        /// The restaurant table of the order; null for an order without a table (takeaway).
        /// </summary>
        public long? TableId { get; set; }
    }
}
