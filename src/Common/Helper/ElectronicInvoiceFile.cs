using System.Collections.Generic;

namespace Common.Helper
{
    /// <summary>
    /// An electronic invoice file as read: its supplier (the header's seller) and the invoices
    /// of its bodies (a file may hold several).
    /// </summary>
    public class ElectronicInvoiceFile
    {
        public ElectronicInvoiceSupplier Supplier { get; set; }

        public List<ElectronicInvoice> Invoices { get; } = new List<ElectronicInvoice>();
    }
}
