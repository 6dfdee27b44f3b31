/*
 * Lists table devices for a page's grid through the Service's count and page calls.
 */
using Client.Services;
using Common.Model;
using Common.Model.Filter;
using VisualApplicationFramework;

namespace Client.ObjectProviders
{
    /// <summary>
    /// The table devices that match the page's filter.
    /// </summary>
    public class RestaurantTableDevicesProvider : ServiceProvider<RestaurantTableDeviceModel, RestaurantTableDevicesFilter>
    {
        /// <summary>
        /// FetchRange sets the filter's Skip and Take before calling GetRestaurantTableDevices.
        /// </summary>
        public RestaurantTableDevicesProvider(Service service, GetFilter getFilter) : base(getFilter, service.GetRestaurantTableDevicesCount, service.GetRestaurantTableDevices)
        {
        }
    }
}
