/*
 * Feeds a grid with waiter devices, counted and fetched a page at a time through the Service.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The waiter devices that match the page's filter.
    /// </summary>
    public class RestaurantWaiterDevicesProvider : ServiceProvider<RestaurantWaiterDeviceModel, RestaurantWaiterDevicesFilter>
    {
        /// <summary>
        /// The Service methods pass straight in, since they already return the count and the row
        /// array.
        /// </summary>
        public RestaurantWaiterDevicesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantWaiterDevicesCount, service.GetRestaurantWaiterDevices)
        {
        }
    }
}
