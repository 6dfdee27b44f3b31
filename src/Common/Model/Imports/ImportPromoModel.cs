using System;
using Common.Enum;

namespace Common.Model.Imports
{
    /// <summary>
    /// An imported promotion line of a supplier's item reference.
    /// </summary>
    public class ImportPromoModel : ImportModel
    {
        public PromoType PromoType { get; set; }

        public PromoCategory PromoCategory { get; set; }

        public long SupplierId { get; set; }

        public string Reference { get; set; }

        public string Description { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public double Price { get; set; }

        public double PricePromo { get; set; }

        public string PromoCode { get; set; }

        /// <summary>
        /// With Buy: take this many, pay for Buy of them.
        /// </summary>
        public int Take { get; set; }

        public int Buy { get; set; }

        /// <summary>
        /// The fidelity points the promotion adds.
        /// </summary>
        public int ExtraPoint { get; set; }
    }
}
