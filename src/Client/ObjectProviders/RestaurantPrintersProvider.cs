using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The restaurant printers that match the page's filter.
    /// </summary>
    public class RestaurantPrintersProvider : ServiceProvider<RestaurantPrinterModel, RestaurantPrintersFilter>
    {
        public RestaurantPrintersProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantPrintersCount, service.GetRestaurantPrinters)
        {
        }
    }
}
