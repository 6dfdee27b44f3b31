using System;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A line of the accounting ledger: a value entered on an account by a document of a customer
    /// or a supplier.
    /// </summary>
    public class AccountingLeadgerEntryModel : Models
    {
        public DateTime? EntryDate { get; set; }

        /// <summary>
        /// The account's name.
        /// </summary>
        public string AccountingAccount { get; set; }

        public long DocumentId { get; set; }

        public DocumentType DocumentType { get; set; }

        public string DocumentCode { get; set; }

        /// <summary>
        /// The supplier's name, for a supplier's document.
        /// </summary>
        public string Supplier { get; set; }

        /// <summary>
        /// The customer's name, for a customer's document.
        /// </summary>
        public string Customer { get; set; }

        public double ValueLine { get; set; }

        /// <summary>
        /// True once the entry is closed.
        /// </summary>
        public bool Closed { get; set; }
    }
}
