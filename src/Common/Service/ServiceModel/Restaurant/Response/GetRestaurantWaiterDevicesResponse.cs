/*
 * Answer to GetRestaurantWaiterDevicesRequest, holding the matching waiter devices, paged as its
 * filter says.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantWaiterDevicesResponse : ResponseBase
    {
        public RestaurantWaiterDeviceModel[] RestaurantWaiterDevices { get; set; }
    }
}
