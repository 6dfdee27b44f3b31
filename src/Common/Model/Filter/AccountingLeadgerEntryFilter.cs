using System;
using Common.Enum;

namespace Common.Model.Filter
{
    public class AccountingLeadgerEntryFilter : GenericFilter
    {
        public AccountingLeadgerEntryFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        public string DocumentCode { get; set; }

        public long? SupplierId { get; set; }

        public long? CustomerId { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public DocumentType? DocumentType { get; set; }

        /// <summary>
        /// True only closed entries, false only the open ones, null both.
        /// </summary>
        public bool? Closed { get; set; }

        public DateTime? FromDatetime { get; set; }

        public DateTime? ToDatetime { get; set; }
    }
}
