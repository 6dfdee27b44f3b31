using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The gift cards that match the page's filter.
    /// </summary>
    public class GiftCardsProvider : ServiceProvider<GiftCardsModel, GiftCardsFilter>
    {
        public GiftCardsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetGiftCardsCount, service.GetGiftCards)
        {
        }
    }
}
