using System;

namespace Common.Model
{
    /// <summary>
    /// A line of a payment: a document it pays and the value paid on it.
    /// </summary>
    public class PaymentLineModel : Models
    {
        public long DocumentId { get; set; }

        public string DocumentCode { get; set; }

        public DateTime? DocumentDate { get; set; }

        /// <summary>
        /// The document's total.
        /// </summary>
        public double DocumentTotal { get; set; }

        /// <summary>
        /// What of the document was still to be paid.
        /// </summary>
        public double DocumentTotalToPaid { get; set; }

        /// <summary>
        /// The value paid on the document.
        /// </summary>
        public double ValueLine { get; set; }

        public bool Confirmed { get; set; }

        public bool Closed { get; set; }
    }
}
