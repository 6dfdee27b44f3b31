using System;
using System.Collections.Generic;

namespace Common.Helper
{
    /// <summary>
    /// One invoice (a body) of an electronic invoice file.
    /// </summary>
    public class ElectronicInvoice
    {
        /// <summary>
        /// TipoDocumento: "TD01" invoice, "TD04" credit note, ...
        /// </summary>
        public string DocumentType { get; set; }

        public string Number { get; set; }

        public DateTime? Date { get; set; }

        /// <summary>
        /// ImportoTotaleDocumento; null when the file does not state it.
        /// </summary>
        public double? Total { get; set; }

        /// <summary>
        /// The IBAN of the first payment detail that has one.
        /// </summary>
        public string Iban { get; set; }

        public List<ElectronicInvoiceLine> Lines { get; } = new List<ElectronicInvoiceLine>();

        /// <summary>
        /// The packing slips (DDT) the invoice refers to.
        /// </summary>
        public List<ElectronicInvoiceDdt> Ddts { get; } = new List<ElectronicInvoiceDdt>();

        /// <summary>
        /// The taxable and tax per VAT rate (DatiRiepilogo).
        /// </summary>
        public List<ElectronicInvoiceVatSummary> VatSummaries { get; } = new List<ElectronicInvoiceVatSummary>();
    }
}
