/*
 * Feeds a grid with kitchen devices, counted and fetched a page at a time through the Service.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The kitchen devices that match the page's filter.
    /// </summary>
    public class RestaurantKitchenDevicesProvider : ServiceProvider<RestaurantKitchenDeviceModel, RestaurantKitchenDevicesFilter>
    {
        /// <summary>
        /// The Service methods pass straight in, since they already return the count and the row
        /// array.
        /// </summary>
        public RestaurantKitchenDevicesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantKitchenDevicesCount, service.GetRestaurantKitchenDevices)
        {
        }
    }
}
