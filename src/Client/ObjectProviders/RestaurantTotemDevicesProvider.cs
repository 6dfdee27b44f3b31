/*
 * Lists totem devices for a page's grid through the Service's count and page calls.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The totem devices that match the page's filter.
    /// </summary>
    public class RestaurantTotemDevicesProvider : ServiceProvider<RestaurantTotemDeviceModel, RestaurantTotemDevicesFilter>
    {
        /// <summary>
        /// FetchRange sets the filter's Skip and Take before calling GetRestaurantTotemDevices.
        /// </summary>
        public RestaurantTotemDevicesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantTotemDevicesCount, service.GetRestaurantTotemDevices)
        {
        }
    }
}
