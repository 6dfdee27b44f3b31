/*
 * Wraps the totem devices to delete; the ServiceStack client reads the answer as
 * DeleteRestaurantTotemDevicesResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the totem devices given.
    /// </summary>
    public class DeleteRestaurantTotemDevicesRequest : IReturn<DeleteRestaurantTotemDevicesResponse>
    {
        /// <summary>
        /// Only the reference to the caller's array is kept, and null or empty input is not
        /// rejected.
        /// </summary>
        public DeleteRestaurantTotemDevicesRequest(RestaurantTotemDeviceModel[] restaurantTotemDevices)
        {
            RestaurantTotemDevices = restaurantTotemDevices;
        }

        public RestaurantTotemDeviceModel[] RestaurantTotemDevices { get; set; }
    }
}
