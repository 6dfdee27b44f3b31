using Common.Enum;

namespace Common.Model.Filter
{
    public class CashBarrierFilter : GenericFilter
    {
        public CashBarrierFilter(bool isExport = false, bool fillServers = false)
            : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Every cash barrier, not one page of them.
        /// </summary>
        public bool All { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string CashName { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public CashType? CashType { get; set; }

        /// <summary>
        /// Only the tills of this warehouse; null does not filter.
        /// </summary>
        public long? WarehouseID { get; set; }
    }
}
