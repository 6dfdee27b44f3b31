using System;

namespace Common.Model.Filter
{
    /// <summary>
    /// Which lots of items the lots and expirations page asks for; a null or empty criterion
    /// does not filter.
    /// </summary>
    public class ItemLotsAndExpirationsFilter : GenericFilter
    {
        public string ItemCode { get; set; }

        public string Barcode { get; set; }

        public string ItemDescr { get; set; }

        public string Lots { get; set; }

        public long? WarehouseId { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// Only the lots that expire on this day or later.
        /// </summary>
        public DateTime? FromExp { get; set; }

        /// <summary>
        /// Only the lots that expire within this span from now.
        /// </summary>
        public TimeSpan? ExpNext { get; set; }

        /// <summary>
        /// Only the expired lots (true) or only the others (false).
        /// </summary>
        public bool? Expired { get; set; }

        /// <summary>
        /// Only the closed lots (true) or only the open ones (false).
        /// </summary>
        public bool? Closed { get; set; }
    }
}
