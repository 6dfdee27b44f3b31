using Common.Enum;

namespace Common.Model.Filter
{
    public class SellPromoFilter : GenericFilter
    {
        public SellPromoFilter(PromoType x, bool isExport = false, bool fillServers = false) : base(isExport, fillServers)
        {
        }
    }
}
