using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The restaurant halls that match the page's filter.
    /// </summary>
    public class RestaurantHallsProvider : ServiceProvider<RestaurantHallModel, RestaurantHallsFilter>
    {
        public RestaurantHallsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantHallsCount, service.GetRestaurantHalls)
        {
        }
    }
}
