using System;
using System.Collections.Generic;

namespace Common.Helper
{
    /// <summary>
    /// A line of an electronic invoice (DettaglioLinee). Amounts are as in the file (a credit
    /// note's lines are positive); VatRate is a percentage (22 is 22%).
    /// </summary>
    public class ElectronicInvoiceLine
    {
        public int LineNumber { get; set; }

        /// <summary>
        /// TipoCessionePrestazione: set on discount, premium, rebate and charge lines (SC, PR, AB,
        /// AC); empty on the lines of goods and services.
        /// </summary>
        public string ServiceType { get; set; }

        /// <summary>
        /// The item codes of the line (CodiceArticolo): the supplier's code, barcodes...
        /// </summary>
        public List<ElectronicInvoiceCode> Codes { get; } = new List<ElectronicInvoiceCode>();

        public string Description { get; set; }

        /// <summary>
        /// Null when the line states no quantity.
        /// </summary>
        public double? Quantity { get; set; }

        public string UM { get; set; }

        public double UnitPrice { get; set; }

        /// <summary>
        /// The discounts and increases of the line, in the file's order.
        /// </summary>
        public List<ElectronicInvoiceDiscount> Discounts { get; } = new List<ElectronicInvoiceDiscount>();

        /// <summary>
        /// PrezzoTotale: the line's taxable amount; 0 when the file leaves it out.
        /// </summary>
        public double TotalPrice { get; set; }

        public double VatRate { get; set; }

        /// <summary>
        /// The lot of the goods (AltriDatiGestionali LOTTO); the first one when there are several.
        /// </summary>
        public string Lot { get; set; }

        /// <summary>
        /// Set when the line names more than one lot.
        /// </summary>
        public bool MixedLots { get; set; }

        /// <summary>
        /// The expiry of the goods (AltriDatiGestionali SCADENZA).
        /// </summary>
        public DateTime? Expiration { get; set; }
    }
}
