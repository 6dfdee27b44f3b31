using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The price groups that match the page's filter.
    /// </summary>
    public class PriceGroupsProvider : ServiceProvider<PriceGroupsModel, PriceGroupsFilter>
    {
        public PriceGroupsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetPriceGroupsCount, service.GetPriceGroups)
        {
        }
    }
}
