using System;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Which valued stock movements the item value ledger asks for; a null or empty criterion does not filter.
    /// </summary>
    public class ItemValueLeadgerEntryFilter : GenericFilter
    {
        public ItemValueLeadgerEntryFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        public string DocumentCode { get; set; }

        public long? WarehouseId { get; set; }

        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        public string Lot { get; set; }

        /// <summary>
        /// Only the entries of the item with this key.
        /// </summary>
        public long? ItemId { get; set; }

        public long? SupplierId { get; set; }

        public EntryType? EntryType { get; set; }

        /// <summary>
        /// True asks for every entry, whatever the other criteria.
        /// </summary>
        public bool All { get; set; }

        /// <summary>
        /// The page asked for (0 is the first), of ItemsPerPage entries.
        /// </summary>
        public int? CurrentPage { get; set; }

        public int? ItemsPerPage { get; set; }

        /// <summary>
        /// Only the entries the server has applied (true) or only the others (false).
        /// </summary>
        public bool? Processed { get; set; }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }
    }
}
