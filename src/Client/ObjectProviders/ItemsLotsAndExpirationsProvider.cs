using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The lots of items that match the page's filter.
    /// </summary>
    public class ItemsLotsAndExpirationsProvider : ServiceProvider<ItemLotsAndExpirationModel, ItemLotsAndExpirationsFilter>
    {
        public ItemsLotsAndExpirationsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetItemLotsAndExpirationsCount, f => service.GetItemLotsAndExpirations(f)?.LotsAndExpirationModels)
        {
        }
    }
}
