using System;
using Common.Enum;

namespace Common.Model.Filter
{
    public class PaymentsFilter : GenericFilter
    {
        /// <param name="cycleType">The customers' payments (Active) or the suppliers' ones (Passive).</param>
        /// <param name="withLines">True asks for the payments with their lines.</param>
        public PaymentsFilter(CycleType cycleType, bool withLines = false, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            CycleType = cycleType;
            WithLines = withLines;
        }

        public CycleType CycleType { get; set; }

        public bool WithLines { get; set; }

        public string PaymentCode { get; set; }

        public long? CustomerId { get; set; }

        public long? SupplierId { get; set; }

        public long? PaymentMethodId { get; set; }

        /// <summary>
        /// True only confirmed payments, false only the others, null both.
        /// </summary>
        public bool? Confirmed { get; set; }

        /// <summary>
        /// True only closed payments, false only the open ones, null both.
        /// </summary>
        public bool? Closed { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }
    }
}
