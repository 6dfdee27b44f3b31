using Common.Enum;

namespace Common.Model.Filter
{
    public class SellPromoFilter : GenericFilter
    {
        public SellPromoFilter(PromoType x, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }

        /// <summary>
        /// Whether the server fills in the promotions' lines.
        /// </summary>
        public bool WithLine { get; set; }

        /// <summary>
        /// True matches a promotion that meets any criterion, false one that meets all of them.
        /// </summary>
        public bool IsOrLogic { get; set; }
    }
}
