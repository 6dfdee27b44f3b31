using System;
using Common.Enum;

namespace Common.Model.Filter
{
    public class RatesFilter : GenericFilter
    {
        public RatesFilter(CycleType cycleType, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            CycleType = cycleType;
        }

        /// <summary>
        /// The customers' rates (Active) or the suppliers' ones (Passive).
        /// </summary>
        public CycleType CycleType { get; set; }

        public string DocumentCode { get; set; }

        public long? CustomerId { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// The other place (destination) of the documents.
        /// </summary>
        public long? OtherDestinationId { get; set; }

        public long? PaymentMethodsId { get; set; }

        /// <summary>
        /// True only paid rates, false only the open ones, null both.
        /// </summary>
        public bool? Closed { get; set; }

        /// <summary>
        /// The first due date.
        /// </summary>
        public DateTime? ExpFrom { get; set; }

        /// <summary>
        /// The last due date.
        /// </summary>
        public DateTime? ExpTo { get; set; }

        /// <summary>
        /// The first document date.
        /// </summary>
        public DateTime? DocFrom { get; set; }

        /// <summary>
        /// The last document date.
        /// </summary>
        public DateTime? DocTo { get; set; }
    }
}
