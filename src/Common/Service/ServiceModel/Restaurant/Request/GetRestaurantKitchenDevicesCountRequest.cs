using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks how many kitchen devices match the filter (its page is not applied).
    /// </summary>
    public class GetRestaurantKitchenDevicesCountRequest : IReturn<GetRestaurantKitchenDevicesCountResponse>
    {
        public GetRestaurantKitchenDevicesCountRequest(RestaurantKitchenDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantKitchenDevicesFilter Filter { get; set; }
    }
}
