/*
 * Returns the kitchen devices found, one RestaurantKitchenDeviceModel each, in an array.
 */
using Common.Model;

namespace Common.Service.ServiceModel.Restaurant.Response
{
    public class GetRestaurantKitchenDevicesResponse : ResponseBase
    {
        public RestaurantKitchenDeviceModel[] RestaurantKitchenDevices { get; set; }
    }
}
