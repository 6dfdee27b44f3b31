using System;
using System.Collections.Generic;
using System.Linq;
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
        public bool? Associated { get; set; }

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
        /// What is left to pay of Total (filled when the documents are asked for payments); null
        /// when the server did not fill it.
        /// </summary>
        public double? TotalToPaid { get; set; }

        /// <summary>
        /// The document's warehouse.
        /// </summary>
        public long _warehouseId { get; set; }

        /// <summary>
        /// The supplier's name, as the lists show it.
        /// </summary>
        public string _supplierLocal { get; set; }

        /// <summary>
        /// The customer's name, as the lists show it.
        /// </summary>
        public string _customerLocal { get; set; }

        /// <summary>
        /// The warehouse's name, as the lists show it.
        /// </summary>
        public string _WarehouseLocal { get; set; }

        public System.Collections.Generic.List<DocumentLinesModel> DocLinesModel { get; set; } = new List<DocumentLinesModel>();

        /// <summary>
        /// The restaurant table of the order; null for an order without a table (takeaway).
        /// </summary>
        public long? TableId { get; set; }

        #region Document wizards

        /// <summary>
        /// The numeration the code was taken from; null once the code is typed by hand.
        /// </summary>
        public long? NumerationID { get; set; }

        /// <summary>
        /// The payment type of a supplier invoice; null until one is chosen.
        /// </summary>
        public long? PaymentTypeId { get; set; }

        /// <summary>
        /// The meat traceability records that came with a purchase document.
        /// </summary>
        public List<MeatControlModel> MeatControls { get; set; } = new List<MeatControlModel>();

        /// <summary>
        /// The VAT of the document: its total less its total without VAT.
        /// </summary>
        public double _totalTax => Total - TotalNoVat;

        public string Info { get; set; }

        public WarehouseModel Warehouse { get; set; }

        /// <summary>
        /// The warehouse a transfer moves the goods to; null for a plain adjustment.
        /// </summary>
        public WarehouseModel WarehouseDestination { get; set; }

        public long? _warehouseDestinationId { get; set; }

        public CustomerModel Customer { get; set; }

        public SupplierModel Supplier { get; set; }

        /// <summary>
        /// The supplier's ID, as the supplier combo box sets it; 0 for none.
        /// </summary>
        public long _suppId { get; set; }

        /// <summary>
        /// The customer's ID, as the customer combo box sets it; 0 for none.
        /// </summary>
        public long _custId { get; set; }

        /// <summary>
        /// The customer's other location the goods go to.
        /// </summary>
        public long? OtherLocationID { get; set; }

        /// <summary>
        /// Whether the inventory counts only some items; null until the user has chosen.
        /// </summary>
        public bool? PartialInventory { get; set; }

        /// <summary>
        /// The margin as a fraction of the amount without VAT: 0.2 is 20%.
        /// </summary>
        public double _totalMarginPerc => TotalNoVat == 0 ? 0 : _totalMargin / TotalNoVat;

        #endregion Document wizards

        #region Till sales

        /// <summary>
        /// The name of the till (on the takings rows of GetPaymentsTotal and GetUsersTotal the
        /// till's or the user's name stands in DocumentCode).
        /// </summary>
        public string _cashName { get; set; }

        /// <summary>
        /// The average amount of a ticket.
        /// </summary>
        public double AvgTicket { get; set; }

        /// <summary>
        /// The average number of items in a ticket.
        /// </summary>
        public double AvgBag { get; set; }

        /// <summary>
        /// Whether the sales have been sent on (to the CeDi).
        /// </summary>
        public bool Sended { get; set; }

        public double PaymentCash { get; set; }

        public double PaymentPos { get; set; }

        public double PaymentTicket { get; set; }

        public double PaymentFidelity { get; set; }

        public double PaymentCoupon { get; set; }

        /// <summary>
        /// The part of the tickets paid with quotations (customers' prepaid orders).
        /// </summary>
        public double Quotation { get; set; }

        /// <summary>
        /// What the tickets left on the customers' credit.
        /// </summary>
        public double Credits { get; set; }

        /// <summary>
        /// The part of the tickets that was invoiced.
        /// </summary>
        public double TotalTicketInvoice { get; set; }

        /// <summary>
        /// The till operations that are not sales (money put in or taken out...).
        /// </summary>
        public StandardHelper.Models.CashOperationModel[] CashOperationModels { get; set; }

        /// <summary>
        /// The takings of each till: one row per till, from the document's ticket lines, with the
        /// till's name in DocumentCode and _cashName.
        /// </summary>
        public List<DocumentsModel> GetPaymentsTotal()
        {
            List<DocumentsModel> totals = ticketTotals(line => line._cashName);
            totals.ForEach(f => f._cashName = f.DocumentCode);
            return totals;
        }

        /// <summary>
        /// The takings of each user: one row per user, from the document's ticket lines, with the
        /// user's name in DocumentCode.
        /// </summary>
        public List<DocumentsModel> GetUsersTotal()
        {
            return ticketTotals(line => line.CreatedBy);
        }

        private List<DocumentsModel> ticketTotals(Func<DocumentLinesModel, string> key)
        {
            return (DocLinesModel ?? new List<DocumentLinesModel>())
                .Where(w => w.DocLineType == DocumentLineType.SellCashBarrierTickets)
                .GroupBy(key)
                .Select(g => new DocumentsModel(DocumentType)
                {
                    DocumentCode = g.Key,
                    AvgTicket = g.Average(s => s.TotalLineVat),
                    PaymentCash = g.Sum(s => s.PaymentCash),
                    PaymentPos = g.Sum(s => s.PaymentPos),
                    PaymentTicket = g.Sum(s => s.PaymentTicket ?? 0),
                    PaymentFidelity = g.Sum(s => s.PaymentFidelity),
                    PaymentCoupon = g.Sum(s => s.PaymentCoupon),
                    Credits = g.Sum(s => s.Credits),
                    TotalTicketInvoice = g.Sum(s => s.TotalTicketInvoice),
                    Total = g.Sum(s => s.TotalLineVat),
                })
                .ToList();
        }

        #endregion Till sales
    }
}
