using Common.Model;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Stores the record: a new one when its ID is 0, otherwise the one with its ID.
    /// </summary>
    public class AddOrUpdateRestaurantKitchenDeviceRequest : IReturn<AddOrUpdateRestaurantKitchenDeviceResponse>
    {
        public AddOrUpdateRestaurantKitchenDeviceRequest(RestaurantKitchenDeviceModel restaurantKitchenDeviceModel)
        {
            RestaurantKitchenDeviceModel = restaurantKitchenDeviceModel;
        }

        public RestaurantKitchenDeviceModel RestaurantKitchenDeviceModel { get; set; }
    }
}
