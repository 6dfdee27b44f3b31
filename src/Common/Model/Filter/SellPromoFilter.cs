using System;
using Common.Enum;

namespace Common.Model.Filter
{
    public class SellPromoFilter : GenericFilter
    {
        /// <param name="promoType">Sale promotions (Sell) or purchase ones (Buy).</param>
        public SellPromoFilter(PromoType promoType, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
            PromoType = promoType;
        }

        public PromoType PromoType { get; set; }

        /// <summary>
        /// True asks for the promotions with their lines.
        /// </summary>
        public bool WithLine { get; set; }

        /// <summary>
        /// True: a promotion matches when any one criterion matches; false: when all do.
        /// </summary>
        public bool IsOrLogic { get; set; }

        public string SellPromoCode { get; set; }

        public string Description { get; set; }

        public long? SupplierId { get; set; }

        /// <summary>
        /// The first day of validity.
        /// </summary>
        public DateTime? FromDateTime { get; set; }

        /// <summary>
        /// The last day of validity.
        /// </summary>
        public DateTime? ToDateTime { get; set; }

        /// <summary>
        /// True only confirmed promotions, false only the others, null both.
        /// </summary>
        public bool? Confirmed { get; set; }

        /// <summary>
        /// True only the promotions in force today, false only the others, null both.
        /// </summary>
        public bool? Active { get; set; }

        /// <summary>
        /// True only the promotions past their last day, false only the others, null both.
        /// </summary>
        public bool? Expired { get; set; }
    }
}
