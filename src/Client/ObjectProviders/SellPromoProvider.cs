using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The promotions (of the filter's kind) that match the page's filter.
    /// </summary>
    public class SellPromoProvider : ServiceProvider<SellPromoModel, SellPromoFilter>
    {
        public SellPromoProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetSellPromosCount, filter => service.GetSellPromos(filter)?.SellPromoModels)
        {
        }
    }
}
