using System;

namespace Common.Model.Filter
{
    public class OrdersFilter : GenericFilter
    {
        public OrdersFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        public string OrderCode { get; set; }

        /// <summary>
        /// The supplier's ID; null does not filter.
        /// </summary>
        public long? Supplier { get; set; }

        /// <summary>
        /// The warehouse's ID; null does not filter.
        /// </summary>
        public long? Warehouse { get; set; }

        public DateTime? DateOrderFrom { get; set; }

        public DateTime? DateOrderTo { get; set; }

        public DateTime? DateSentFrom { get; set; }

        public DateTime? DateSentTo { get; set; }

        public DateTime? DateRecivedExpFrom { get; set; }

        public DateTime? DateRecivedExpTo { get; set; }

        public DateTime? DateRecivedFrom { get; set; }

        public DateTime? DateRecivedTo { get; set; }

        /// <summary>
        /// True only the orders sent; null does not filter.
        /// </summary>
        public bool? Sent { get; set; }

        /// <summary>
        /// True only the orders to send; null does not filter.
        /// </summary>
        public bool? ToSend { get; set; }

        /// <summary>
        /// True only the orders whose sending failed; null does not filter.
        /// </summary>
        public bool? InError { get; set; }
    }
}
