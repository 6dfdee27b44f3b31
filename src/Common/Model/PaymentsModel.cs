using System;
using System.Collections.Generic;
using Common.Enum;

namespace Common.Model
{
    /// <summary>
    /// A payment received from a customer (active cycle) or made to a supplier (passive cycle),
    /// with its lines: the documents it pays and how much of each.
    /// </summary>
    public class PaymentsModel : Models
    {
        public PaymentsModel()
        {
        }

        /// <summary>
        /// A new payment of the given cycle.
        /// </summary>
        public PaymentsModel(CycleType cycleType)
        {
            CycleType = cycleType;
        }

        public CycleType CycleType { get; set; }

        public string PaymentCode { get; set; }

        public DateTime? PaymentDate { get; set; }

        public long? PaymentMethodId { get; set; }

        /// <summary>
        /// The payment method's name, as the list shows it.
        /// </summary>
        public string PaymentMethod { get; set; }

        public long? CustomerId { get; set; }

        /// <summary>
        /// The customer's name (customer payments).
        /// </summary>
        public string Customer { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// The supplier's name (supplier payments).
        /// </summary>
        public string Supplier { get; set; }

        /// <summary>
        /// The sum of the lines' values.
        /// </summary>
        public double Total { get; set; }

        public string Info { get; set; }

        public bool Confirmed { get; set; }

        public bool Closed { get; set; }

        public List<PaymentLineModel> PaymentLines { get; set; } = new List<PaymentLineModel>();
    }
}
