/*
 * Wraps the waiter devices to delete; the ServiceStack client reads the answer as
 * DeleteRestaurantWaiterDevicesResponse.
 */
using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Deletes the waiter devices given.
    /// </summary>
    public class DeleteRestaurantWaiterDevicesRequest : IReturn<DeleteRestaurantWaiterDevicesResponse>
    {
        /// <summary>
        /// The caller's array is held by reference, not copied, and a null or empty one is stored
        /// as is.
        /// </summary>
        public DeleteRestaurantWaiterDevicesRequest(RestaurantWaiterDeviceModel[] restaurantWaiterDevices)
        {
            RestaurantWaiterDevices = restaurantWaiterDevices;
        }

        public RestaurantWaiterDeviceModel[] RestaurantWaiterDevices { get; set; }
    }
}
