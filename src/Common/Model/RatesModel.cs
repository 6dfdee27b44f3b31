using System;

namespace Common.Model
{
    /// <summary>
    /// A rate (instalment) of an invoice: when it falls due, its value, what of it is still to be
    /// paid, and the document and counterparty it belongs to.
    /// </summary>
    public class RatesModel : Models
    {
        /// <summary>
        /// The day the rate falls due.
        /// </summary>
        public DateTime RateExp { get; set; }

        public long? CustomerId { get; set; }

        /// <summary>
        /// The customer's name (customer rates).
        /// </summary>
        public string Customer { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// The supplier's name (supplier rates).
        /// </summary>
        public string Supplier { get; set; }

        /// <summary>
        /// The name of the other place (destination) of the document, if any.
        /// </summary>
        public string OtherLocation { get; set; }

        public long DocumentId { get; set; }

        public string DocumentCode { get; set; }

        public DateTime? DocumentDate { get; set; }

        /// <summary>
        /// The payment method's name.
        /// </summary>
        public string PaymentMethods { get; set; }

        /// <summary>
        /// The rate's number among the document's rates (1 for the first).
        /// </summary>
        public int NRate { get; set; }

        /// <summary>
        /// How many rates the document has.
        /// </summary>
        public int TotalRates { get; set; }

        public double RateValue { get; set; }

        /// <summary>
        /// What of the rate is still to be paid.
        /// </summary>
        public double RateRemains { get; set; }

        /// <summary>
        /// True once the rate has been paid.
        /// </summary>
        public bool Closed { get; set; }
    }
}
