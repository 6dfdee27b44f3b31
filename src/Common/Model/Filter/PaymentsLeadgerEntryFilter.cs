using System;
using Common.Enum;

namespace Common.Model.Filter
{
    public class PaymentsLeadgerEntryFilter : GenericFilter
    {
        public PaymentsLeadgerEntryFilter(CycleType cycleType, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            CycleType = cycleType;
        }

        /// <summary>
        /// The customers' ledger (Active) or the suppliers' one (Passive).
        /// </summary>
        public CycleType CycleType { get; set; }

        public string PaymentCode { get; set; }

        public string DocumentCode { get; set; }

        public long? CustomerId { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// True only processed entries, false only the others, null both.
        /// </summary>
        public bool? Closed { get; set; }

        public DateTime? FromDatePayment { get; set; }

        public DateTime? ToDatePayment { get; set; }

        public DateTime? FromDateDocument { get; set; }

        public DateTime? ToDateDocument { get; set; }
    }
}
