using System;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Which fidelity point movements the point ledger asks for; a null or empty criterion does not filter.
    /// </summary>
    public class PointFidelityLeadgerEntryFilter : GenericFilter
    {
        public PointFidelityLeadgerEntryFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        public string DocumentCode { get; set; }

        public long? WarehouseId { get; set; }

        public long? CustomerId { get; set; }

        public PointEntryType? PointEntryType { get; set; }

        /// <summary>
        /// Only the entries the server has applied (true) or only the others (false).
        /// </summary>
        public bool? Processed { get; set; }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }
    }
}
