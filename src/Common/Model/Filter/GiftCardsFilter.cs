using System;

namespace Common.Model.Filter
{
    public class GiftCardsFilter : GenericFilter
    {
        public GiftCardsFilter(bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Every gift card, not one page of them.
        /// </summary>
        public bool All { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string CardCode { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Closed { get; set; }

        /// <summary>
        /// Null does not filter.
        /// </summary>
        public bool? Expired { get; set; }

        public DateTime? CreationDateFrom { get; set; }

        public DateTime? CreationDateTo { get; set; }

        public DateTime? ValidityFrom { get; set; }

        public DateTime? ValidityTo { get; set; }

        /// <summary>
        /// Only the cards of this customer; null does not filter.
        /// </summary>
        public long? CustomerID { get; set; }

        /// <summary>
        /// Null or empty does not filter.
        /// </summary>
        public string Info { get; set; }
    }
}
