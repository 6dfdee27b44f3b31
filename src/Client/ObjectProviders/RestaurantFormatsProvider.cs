using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The restaurant formats that match the page's filter.
    /// </summary>
    public class RestaurantFormatsProvider : ServiceProvider<RestaurantFormatModel, RestaurantFormatsFilter>
    {
        public RestaurantFormatsProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantFormatsCount, service.GetRestaurantFormats)
        {
        }
    }
}
