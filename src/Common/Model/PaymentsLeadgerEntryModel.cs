using System;

namespace Common.Model
{
    /// <summary>
    /// A line of the payments ledger: a payment (or part of one) entered against a document of a
    /// customer or a supplier.
    /// </summary>
    public class PaymentsLeadgerEntryModel : Models
    {
        public DateTime? EntryDate { get; set; }

        public string PaymentCode { get; set; }

        public long? CustomerId { get; set; }

        /// <summary>
        /// The customer's name (customer ledger).
        /// </summary>
        public string Customer { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// The supplier's name (supplier ledger).
        /// </summary>
        public string Supplier { get; set; }

        public long DocumentId { get; set; }

        public string DocumentCode { get; set; }

        public DateTime? DocumentDate { get; set; }

        /// <summary>
        /// The value paid.
        /// </summary>
        public double ValueLine { get; set; }

        /// <summary>
        /// True once the entry has been processed.
        /// </summary>
        public bool Closed { get; set; }
    }
}
