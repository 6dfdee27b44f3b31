using Common.Model.Filter;
using Common.Service.ServiceModel.Restaurant.Response;
using ServiceStack;

namespace Common.Service.ServiceModel.Restaurant.Request
{
    /// <summary>
    /// Asks for the kitchen devices that match the filter, one page of them when the filter carries one.
    /// </summary>
    public class GetRestaurantKitchenDevicesRequest : IReturn<GetRestaurantKitchenDevicesResponse>
    {
        public GetRestaurantKitchenDevicesRequest(RestaurantKitchenDevicesFilter filter)
        {
            Filter = filter;
        }

        public RestaurantKitchenDevicesFilter Filter { get; set; }
    }
}
