/*
 * Wraps the table devices to delete; the ServiceStack client reads the answer as
 * DeleteRestaurantTableDevicesResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the table devices given.
    /// </summary>
    public class DeleteRestaurantTableDevicesRequest : IReturn<DeleteRestaurantTableDevicesResponse>
    {
        /// <summary>
        /// The caller's array is kept by reference, not copied, and null or empty input passes
        /// unchecked.
        /// </summary>
        public DeleteRestaurantTableDevicesRequest(RestaurantTableDeviceModel[] restaurantTableDevices)
        {
            RestaurantTableDevices = restaurantTableDevices;
        }

        public RestaurantTableDeviceModel[] RestaurantTableDevices { get; set; }
    }
}
