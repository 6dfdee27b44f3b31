/*
 * Wraps the kitchen devices to delete; the ServiceStack client reads the answer as
 * DeleteRestaurantKitchenDevicesResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the kitchen devices given.
    /// </summary>
    public class DeleteRestaurantKitchenDevicesRequest : IReturn<DeleteRestaurantKitchenDevicesResponse>
    {
        /// <summary>
        /// Only the array reference is kept, so later edits to the caller's array reach this
        /// request, and null is not rejected.
        /// </summary>
        public DeleteRestaurantKitchenDevicesRequest(RestaurantKitchenDeviceModel[] restaurantKitchenDevices)
        {
            RestaurantKitchenDevices = restaurantKitchenDevices;
        }

        public RestaurantKitchenDeviceModel[] RestaurantKitchenDevices { get; set; }
    }
}
