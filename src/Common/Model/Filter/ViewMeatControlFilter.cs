using System;
using Common.Enum;

namespace Common.Model.Filter
{
    /// <summary>
    /// Which meat traceability records the meat controls list asks for; a null or empty
    /// criterion does not filter.
    /// </summary>
    public class ViewMeatControlFilter : GenericFilter
    {
        public string DocumentCode { get; set; }

        public string Lot { get; set; }

        public long? WarehouseId { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// Only the records of documents dated on this day or later.
        /// </summary>
        public DateTime? FromDate { get; set; }

        /// <summary>
        /// Only the records of documents dated on this day or earlier.
        /// </summary>
        public DateTime? ToDate { get; set; }

        public DocumentType? DocumentType { get; set; }

        public MeatType? MeatType { get; set; }
    }
}
